-- APCommon database (PostgreSQL): the tables the application server reads and writes,
-- and the functions it calls.

-- users, roles, programs
create table messys01h (modul_no varchar(20) primary key, modul_nm varchar(100));
create table messys02h (guid varchar(36), prog_no varchar(20) primary key, prog_nm varchar(100),
	prog_ph varchar(200), prog_app varchar(100), prog_cls varchar(100), prog_st varchar(20), help_ph varchar(200));
create table messys04h (user_no varchar(20) primary key, user_name varchar(50), role_no varchar(20), org_no varchar(20),
	user_pwd varchar(50), mail_smtp varchar(100), mail_add varchar(100), mail_user varchar(50), mail_pwd varchar(50));
create table messys04d1 (user_no varchar(20), org_no varchar(20));
create table messys04d2 (user_no varchar(20), user_us varchar(20));
create table messys06h (role_no varchar(20), modul_no varchar(20), prog_no varchar(20), primary key (role_no, modul_no, prog_no));
create table messys06d2 (guid varchar(36) primary key, user_no varchar(20), prog_no varchar(20), form_no varchar(50),
	qu_lnk varchar(20), qu_fld varchar(50), qu_rem varchar(100), qu_val varchar(200), qu_chk varchar(1));
create table messys06d3 (guid varchar(36) primary key, user_no varchar(20), prog_no varchar(20), form_no varchar(50),
	file_ty varchar(20), file_ph varchar(500));
create table messys06d4 (role_no varchar(20), prog_no varchar(20), role_user varchar(20));

-- forms and grids
create table messys03h (guid varchar(36) primary key, prog_no varchar(20), form_no varchar(50), obj_no varchar(50), obj_ty varchar(20),
	obj_bo varchar(50), gb varchar(100), tw varchar(100), en varchar(100), blank varchar(20), cmdbtn varchar(50), col_index integer,
	datadef varchar(100), datatype varchar(20), lowerupper varchar(20), datadig varchar(20), dsp_name varchar(100), enable varchar(20),
	heigth varchar(20), keyintype varchar(20), lanauage varchar(20), map_name varchar(50), obj_left varchar(20), obj_top varchar(20),
	selectmode varchar(20), tabindex varchar(20), width varchar(20), winkey varchar(100), winlist varchar(200),
	winselectkey varchar(100), winselectval varchar(100), winsource varchar(500), wintitle varchar(100), winwidth varchar(20));
create table messys03d1 (guid varchar(36) primary key, prog_no varchar(20), form_no varchar(50), dg_name varchar(50),
	obj_no varchar(50), col_index integer, gb varchar(100), tw varchar(100), en varchar(100));

-- system parameters, kinds, numbering, periods
create table messys10h (pb_no varchar(50) primary key, pb_value varchar(500));
create table messys14h (guid varchar(36) primary key, sys_id varchar(20), sys_code varchar(20), sys_type varchar(20),
	sys_rate1 varchar(20), sys_rate2 varchar(20));
create table messys16h (guid varchar(36) primary key, sys_id varchar(20), sys_code varchar(20), sys_yy varchar(4),
	sys_mm varchar(2), sys_seq integer);
create table messys17h (enmkey varchar(50), enmcode varchar(20), enmvalue varchar(100));
create table messys18h (sys_id varchar(20) primary key, sys_ym varchar(10), sys_end varchar(10));
create table mesacnod1 (ac_id varchar(50) primary key, ac_no varchar(50));
create table mesodnoh (guid varchar(36), od_no varchar(20), od_type varchar(20) primary key);

-- scheduled tasks, EDI
create table messystsh (guid varchar(36) primary key, ts_no varchar(20), seq_no varchar(10), ts_yn varchar(1), ts_repl varchar(20),
	ts_retm integer, ts_time varchar(20), ts_last varchar(20), ts_next varchar(20), ts_lstm varchar(20), ts_lsmk varchar(200),
	remark varchar(200), prog_app varchar(100), prog_cls varchar(100), prog_st varchar(20), ts_mutex varchar(20));
create table messys64h (ruid varchar(20), edi_list varchar(100), temp_dir varchar(200), ftp_host varchar(100), ftp_port varchar(10),
	ftp_user varchar(50), ftp_pass varchar(50), ftp_path varchar(200), ftp_yn varchar(1));
create table messys65h (ruid integer, edi_list varchar(100), temp_dir varchar(200), ftp_host varchar(100), ftp_port varchar(10),
	ftp_user varchar(50), ftp_pass varchar(50), ftp_path varchar(200), ftp_yn varchar(1));

-- attachments, addresses, remarks, images, holds
create table mespbfile (guid varchar(36) primary key, code_no varchar(20), code_key varchar(50), file_name varchar(200), file_data bytea);
create table mespbaddh (guid varchar(36) primary key, code_no varchar(20), code_key varchar(50), ad_oseq varchar(10),
	ad_othena varchar(100), ad_touch varchar(50), ad_tel varchar(50), ad_tel1 varchar(50), ad_fax varchar(50),
	ad_email varchar(100), ad_http varchar(100), ad_zip varchar(20), ad_addr varchar(200));
create table mespbrem (guid varchar(36) primary key, code_no varchar(20), code_key varchar(50), remark varchar(2000));
create table mespbimage (guid varchar(36) primary key, code_no varchar(20), code_key varchar(50), code_seq varchar(10), image bytea);
create table mesholdh (guid varchar(36) primary key, hold_code varchar(10), hold_no varchar(50), hold_date varchar(10),
	hold_time varchar(10), hold_yn varchar(1));

-- business documents
create table mescusuh (cu_no varchar(20) primary key, cu_name varchar(100), cu_poar varchar(10), cu_ivar varchar(10), hold_yn varchar(1));
create table mesod01h (guid varchar(36) primary key, od_serno varchar(20), hold_yn varchar(1),
	rtd_sure varchar(1), rtd_suser varchar(20), rtd_symd varchar(10), rtd_stime varchar(8));
create table mesod01d1 (od_no varchar(20));
create table mesch01h (guid varchar(36) primary key, ch_no varchar(20), hold_yn varchar(1),
	rtd_sure varchar(1), rtd_suser varchar(20), rtd_symd varchar(10), rtd_stime varchar(8));
create table mesch01d1 (ch_no varchar(20), ch_seq varchar(10), ch_qty numeric(18,6), ch_qty1 numeric(18,6));
create table mesos01h (guid varchar(36) primary key, os_odno varchar(20), hold_yn varchar(1),
	rtd_sure varchar(1), rtd_suser varchar(20), rtd_symd varchar(10), rtd_stime varchar(8));
create table messc01h (guid varchar(36) primary key, od_serno varchar(20), hold_yn varchar(1),
	rtd_sure varchar(1), rtd_suser varchar(20), rtd_symd varchar(10), rtd_stime varchar(8));
create table mesel00h (el_no varchar(20) primary key, el_rate numeric(18,6), el_rate1 numeric(18,6));
create table mespb09d1 (od_id varchar(10), od_ymd varchar(10), od_bkin numeric(18,6), od_bkou numeric(18,6),
	od_brin numeric(18,6), od_brou numeric(18,6));
create table mesmt00d4 (guid varchar(36) primary key, mt_asid varchar(10), mt_asno varchar(20), mt_seq varchar(10),
	mt_area varchar(20), bin_no varchar(20), lot_no varchar(50), sa_asid varchar(10), sa_odseq varchar(20), sa_seq varchar(10));

-- the programs the user's role holds
create function sp_right_user_menu(p_user_no text)
returns table (modul_no varchar, modul_nm varchar, prog_no varchar, prog_nm varchar, prog_ph varchar,
	prog_app varchar, prog_cls varchar, prog_st varchar, help_ph varchar)
language sql stable as $$
	select r.modul_no, m.modul_nm, r.prog_no, p.prog_nm, p.prog_ph, p.prog_app, p.prog_cls, p.prog_st, p.help_ph
	from messys04h u
	join messys06h r on r.role_no = u.role_no
	join messys02h p on p.prog_no = r.prog_no
	left join messys01h m on m.modul_no = r.modul_no
	where u.user_no = p_user_no
	order by r.modul_no, r.prog_no
$$;

-- the form's query fields
create function sp_sys03h_getformquery(p_prog_no text, p_form_no text)
returns setof messys03h
language sql stable as $$
	select * from messys03h where prog_no = p_prog_no and form_no = p_form_no order by col_index
$$;

-- the grid's columns in order, caption in the language
create function sp_right_user_grid(p_user_no text, p_prog_no text, p_form_no text, p_dg_name text, p_lang text)
returns table (obj_no varchar, col_index integer, caption varchar)
language sql stable as $$
	select d.obj_no, d.col_index, case p_lang when 'TW' then d.tw when 'EN' then d.en else d.gb end
	from messys03d1 d
	where d.prog_no = p_prog_no and d.form_no = p_form_no and d.dg_name = p_dg_name
	order by d.col_index
$$;

-- the user's role's rights on the program
create function sp_right_user_form(p_user_no text, p_prog_no text, p_form_no text)
returns setof messys06h
language sql stable as $$
	select r.* from messys06h r join messys04h u on u.role_no = r.role_no
	where u.user_no = p_user_no and r.prog_no = p_prog_no
$$;
