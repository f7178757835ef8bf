/*
 * Static server-side helpers: they read a server list from an XML file in the program folder, scan
 * a dlls folder tree, list registered .NET Remoting service types, and run many database lookups
 * and updates through a DbAccess object. Most database methods build SQL text with SqlText-quoted
 * literals, open a reader, read, then close and dispose it. Methods returning ExchData put their
 * results into odb.SendParam under fixed keys and return that same object, so one call's keys sit
 * beside those of earlier calls on the same odb. The methods that write several statements
 * (FormFilePathSet, RoleQuerySet, SeqReindex) run inside BeginTran/Commit and roll back on
 * exception. Many methods catch exceptions and still return SendParam, so a failed call simply
 * leaves its key unset.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Runtime.Remoting;

using System.Data;
using Obdalin.DBAccess;
using Obdalin.Framework;
using Obdalin.Tables;

namespace Obdalin.APCommon
{
	/// <summary>
	/// Serverlib 常用工具类.
	/// </summary>
	public class Serverlib
	{
		#region 服务器注册路径
		/// <summary>
		/// 从xml读取服务器连接列表
		/// </summary>
		/// <returns></returns>	
		public static ArrayList GetServerList()
		{
			// Holds at most one element, the ArrayList of server rows; it is returned empty when
			// anything in the try block throws.
			ArrayList list = new ArrayList();
			string path = System.AppDomain.CurrentDomain.BaseDirectory + "DBServer.xml";
			// Runs before the try block, so an exception here reaches the caller instead of
			// producing an empty list.
			WinFile.LineWrite(@"c:\temp", "path.txt", path);
			XmlDocument doc = new XmlDocument();
			try
			{
				//加载程序目录下的服务器配置xml文件
				doc.Load(path);
				//获得XML 文档的根节点   

				XmlNode xn = doc.GetElementsByTagName("APServer")[0];
				//获得某个具体的节点  

				XmlNode xn1 = xn.FirstChild;
				// Only the first APServer element is read; if there is none, indexing yields null,
				// xn.FirstChild throws, and the catch returns the empty list.
				XmlAttributeCollection att = xn1.Attributes;
				ArrayList alServer = new ArrayList();


				// Each server is a string[8] in fixed order: name, Description, DataBase, DBType,
				// Server, Username, Password, Language; a missing attribute makes att[...] null,
				// .Value throws and the whole read ends empty.
				string[] serverItem=new string[8];
				serverItem[0]=att["name"].Value;
				serverItem[1]=att["Description"].Value;				
				serverItem[2]=att["DataBase"].Value; 
				serverItem[3]=att["DBType"].Value;  
				serverItem[4]=att["Server"].Value; 
				serverItem[5]=att["Username"].Value; 
				serverItem[6]=att["Password"].Value; 
				serverItem[7]=att["Language"].Value; 
				alServer.Add(serverItem);

				// Repeats the first entry's extraction for every following sibling; a sibling node
				// with no attributes collection (for example an XML comment) also throws and
				// empties the result.
				for (XmlNode xnChild = xn1.NextSibling; xnChild != null; xnChild = xnChild.NextSibling)
				{   
					att = xnChild.Attributes;
					string[] varItem=new string[8];
					varItem[0]=att["name"].Value;
					varItem[1]=att["Description"].Value;				
					varItem[2]=att["DataBase"].Value;
					varItem[3]=att["DBType"].Value;
					varItem[4]=att["Server"].Value;
					varItem[5]=att["Username"].Value;
					varItem[6]=att["Password"].Value;
					varItem[7]=att["Language"].Value;
					alServer.Add(varItem); 
				}
				// Added only after every entry was read, so a partial server list is never
				// returned.
				list.Add(alServer);

			}
			catch(Exception ex)
			{
				//加载XML文件发生意外  
				System.Console.WriteLine(ex.Message); 
			}
			return list;
		}
		#endregion
			
		#region 系统分区 语言
		/// <summary>
		/// 分区列表
		/// </summary>
		/// <returns></returns>
		public static ArrayList GetIdentityNames()
		{
			// Only subdirectories of <base>dlls are scanned, so DLLs lying directly in dlls are
			// not listed; a missing dlls folder throws out of the method because nothing here
			// catches it.
			string path = System.AppDomain.CurrentDomain.BaseDirectory + "dlls";
			ArrayList list = new System.Collections.ArrayList();	
			DirectoryInfo root=new DirectoryInfo(path);
			foreach(DirectoryInfo d in root.GetDirectories())
			{
				list=GetFileList(list,d.FullName);
			}	
			return list;
		}

		/// <summary>
		/// Depth-first walk that appends to the caller's list and returns it: subfolders are
		/// visited before this folder's own files, so deeper DLLs appear ahead of their parent's.
		/// </summary>
		private static ArrayList GetFileList(ArrayList fileList,string folderFullName)
		{
			DirectoryInfo root=new DirectoryInfo(folderFullName);
			foreach(DirectoryInfo d in root.GetDirectories())
			{
				fileList=GetFileList(fileList,d.FullName);
			}	
			foreach(FileInfo f in root.GetFiles("*.dll"))
			{
				// Entry layout: [0] the name up to its first dot, [1] the file name, [2] the
				// folder holding it, [3] the full path; e.g. "Sales.Order.dll" in folder "Mod"
				// gives "Sales", "Sales.Order.dll", "Mod", then the path.
				String[] file={"","","",""};
				string tmp=f.Name;
				file[0]=tmp.Substring(0,tmp.IndexOf("."));
				file[1]=f.Name;
				file[2]=root.Name;
				file[3]=f.FullName;
				fileList.Add(file);
			}	
			return fileList;
		}
		#endregion

		#region 获取注册的WellKnownName和Activated 
		/// <summary> 
		/// 获取注册的WellKnownName服务 
		/// </summary> 
		/// <returns></returns> 
		public static string [] GetWellKnownServiceTypes() 
		{ 
			// Each entry becomes "TypeName,AssemblyName;ObjectUri"; with nothing registered the
			// result is an empty array.
			WellKnownServiceTypeEntry [] entries = RemotingConfiguration.GetRegisteredWellKnownServiceTypes(); 
			string [] serviceTypes = new string[entries.Length]; 
			for (int i=0; i < serviceTypes.Length; i++) 
			{ 
				WellKnownServiceTypeEntry item=entries[i]; 	
				serviceTypes[i] = item.TypeName+","+item.AssemblyName+";"+item.ObjectUri; 
			} 
			return serviceTypes; 
		} 

		/// <summary> 
		/// 获取注册的Activated服务 
		/// </summary> 
		/// <returns></returns> 
		public static string [] GetActivatedServiceTypes() 
		{ 			
			// Activated types are formatted "TypeName, AssemblyName" with a comma and space and no
			// URI, unlike the well-known format above.
			ArrayList list=new ArrayList();
			foreach(ActivatedServiceTypeEntry item in RemotingConfiguration.GetRegisteredActivatedServiceTypes())
			{
				list.Add(item.TypeName + ", " + item.AssemblyName);
			}

			string[] arr=new String[list.Count];
			for(int i=0;i<list.Count;i++)
			{
				arr[i]=(string)list[i];
			}
			return arr;
		} 
		#endregion

		#region 是否存在记录 
		/// <summary>
		/// Builds "select guid from Table where &lt;clause&gt; [and guid &lt;&gt; 'g']"; passing a
		/// guid excludes that row, so a record being edited is not counted as a duplicate of
		/// itself.
		/// </summary>
		public static RecordExist IsRecordExist(DbAccess odb,string TableName,string KeyList,string ValueList ,string guid)
		{
			RecordExist ret = new RecordExist();

			// The missing-argument case only records a message and does not return; a null
			// TableName or KeyList throws at Trim.
			if(TableName.Trim()=="" || KeyList.Trim()=="")
			{
				ret.MsgString="所传参不足：TableName=" + TableName + ";KeyList=" + KeyList;
			}

			//检查当前库存记录是否存在
			string	strSQL="select guid from " +  TableName + " ";
			// An empty clause from ValidateUtil.SqlAddWhere appends to MsgString and skips the
			// query, so IsRecordExist keeps whatever RecordExist's constructor set.
			string strWhere= ValidateUtil.SqlAddWhere("",KeyList,ValueList); 
			if(strWhere=="")
			{
				ret.MsgString +="; Keys与Values不同";
			}
			else
			{
				strSQL=strSQL + " where " + strWhere;
				if (guid!=null && guid.Length>0)
				{
					strSQL+=" and guid <>'" + SqlText(guid) + "'";
				}
				IDataReader IDR=odb.ExecuteReaderFast(strSQL);
				if (IDR.Read())
				{
					ret.IsRecordExist =true;
				}
				IDR.Close();
				IDR.Dispose();
			}
			return ret;

		}
		#endregion
		
		#region 自动生成单据编码
		/// <summary>
		/// Issues the next order number of one letter plus five digits: it starts from the value
		/// stored in mesodnoh (od_type 'OD'), increments until mesod01d1 has no order with that
		/// number, then saves it back; any exception returns "".
		/// </summary>
		public static string AutoODNO(DbAccess odb)
		{
			//生成新订单编码
			//编码规则 一位英文字+5位数字
			//分配表 mesodnoh 单据分配表
			string odno="";
			try
			{
				// IsNew means mesodnoh had no 'OD' row, so the number is inserted rather than
				// updated at the end.
				bool IsNew=false;
				bool IsUsable=true;
				// IsFirst means "increment before testing"; it is cleared only when starting from
				// scratch so that A00001 itself is tried first.
				bool IsFirst=true;

				string strSQL="select od_no from mesodnoh where od_type='OD'";
				IDataReader IDR=odb.ExecuteReaderFast(strSQL);
				if (IDR.Read())
				{
					odno = IDR.IsDBNull(0) ? "" : IDR.GetString(0);		
				}
				else
				{
					IsNew=true;				
				}
				IDR.Close();
				IDR.Dispose();
				// Upper-casing lets a stored lowercase letter continue the same series; a stored
				// value shorter than six characters makes Substring throw and the method return
				// "".
				odno=odno.ToUpper();
				if(odno.Length==0)
				{
					// A missing or null stored number restarts at A00001.
					odno="A00001";
					IsFirst=false;
				}
		
				while(IsUsable)
				{
					if(IsFirst)
					{
						//第一次、未访问mesodnoh、或第一次访问但不能用
						//取当前编号
						string one=odno.Substring(0,1);
						int num=Convert.ToInt32(odno.Substring(1,5));
						// Rollover advances the letter by one character code: "B99999" becomes
						// "C00001", while "B00123" becomes "B00124" through the else branch.
						if(num==99999)
						{
							char c=char.Parse(one);
							c++;
							one=c.ToString();
							odno=one + "00001";
						}
						else
						{
							num++;
							odno=one + num.ToString("00000");
						}
					}

					//判断订单是否已经使用
					strSQL="select od_no from mesod01d1 where od_no='" +  odno + "'";
					IDataReader IDR1=odb.ExecuteReaderFast(strSQL);
					if (IDR1.Read())
					{
						IsFirst=true;
						IsUsable =true;
					}
					else
					{
						IsUsable=false;
					}
					IDR1.Close();
					IDR1.Dispose();
				}

				// The table row is written only after a free number is found, so the saved value
				// is always the number returned.
				if (IsNew)
				{
					//mesodnoh
					string guid=Guid.NewGuid().ToString();
					odb.ExecuteNonQuery("insert into mesodnoh (od_no,od_type,guid) values ('" + odno  +"','OD','" + guid + "')");
				}
				else
				{
					//mesodnoh
					odb.ExecuteNonQuery("update mesodnoh set od_no='" + odno + "' where od_type='OD'" );
				}
			}
			catch
			{
				//新建订单时分配订编失败；
				odno="";
			}
			return odno;
		}
		#endregion

		#region 自动生成NOA
		public static string AutoNOA(DbAccess SQLdb,string Sys_Date,string Sys_Id,string Sys_Code, string TableName, string KeyCode, string ValueList)
		{
			// Passes every argument straight to DbAccess.AutoNOA and returns its result unchanged.
			return SQLdb.AutoNOA( Sys_Date, Sys_Id, Sys_Code,  TableName,  KeyCode,  ValueList);
		}
		#endregion

		#region 生成序号
		/// <summary>
		/// Returns the next four-digit sequence after the largest SeqField among rows matching the
		/// key/value clause.
		/// </summary>
		public static string  NoSEQ(DbAccess SQLdb, string SeqField,string TabName,string KeyList, string ValueList)
		{
			string sql;
			sql="select max(" + SeqField + ") from " + TabName;
			string strWhere= ValidateUtil.SqlAddWhere("",KeyList,ValueList); 
			sql=sql + " where " + strWhere;
			// Used when the table has no matching rows or the max is NULL.
			string seq="0001";
			IDataReader IDR=SQLdb.ExecuteReaderFast(sql);
			while(IDR.Read())
			{
				if(!IDR.IsDBNull(0))
				{
					int no=Convert.ToInt32(IDR.GetString(0));
					// Adding 10001 and dropping the first digit pads to four digits: a max of
					// "0007" gives 10008, then "0008"; a max of 9999 gives 20000, then "0000".
					seq=System.Convert.ToString(no+10001).Substring(1);
				}
			}
			IDR.Close();
			IDR.Dispose();
			return seq;
		}
		#endregion
		
		#region 取系统参数值
		/// <summary>
		/// Reads one pb_value from messys10h by pb_no; returns "" for both a missing row and a NULL
		/// value.
		/// </summary>
		public static string PBValueOne(DbAccess odb,string key)
		{
			string PbValue="";
			string sql="select pb_value from messys10h where pb_no='"+SqlText(key) +"'";
			IDataReader IDR=odb.ExecuteReaderFast(sql);
			if (IDR.Read())
			{
				PbValue=IDR.IsDBNull(0)?"":IDR.GetString(0);
			}
			IDR.Close();
			IDR.Dispose();

			return PbValue;
		}

		public static string[] PBValueList(DbAccess odb,string keys)
		{
			string[] arrKeys,ret;
			int i;
			string sql;
			IDataReader IDR;

			// Keys are split on commas without trimming, so "A, B" looks up " B"; slots whose key
			// has no row stay null rather than "".
			arrKeys=keys.Split(',');
			ret=new string[arrKeys.Length];
			for(i=0;i<arrKeys.Length;i++)
			{
				sql="select pb_value from messys10h where pb_no='"+SqlText(arrKeys[i]) +"'";
				IDR=odb.ExecuteReader(sql);
				if (IDR.Read())
				{
					ret[i]=IDR.IsDBNull(0)?"":IDR.GetString(0);
				}
				IDR.Close();
				IDR.Dispose();
			}
			return ret;
		}
		#endregion

		#region 取系统参数值 账号编码 客户编码
		/// <summary>
		/// Looks up ac_no in mesacnod1 by ac_id; "" when there is no row or the value is NULL.
		/// </summary>
		public static string ACValueOne(DbAccess odb,string key)
		{
			string AcValue="";
			string sql="select ac_no from mesacnod1 where ac_id='"+SqlText(key) +"'";
			IDataReader IDR=odb.ExecuteReaderFast(sql);
			if (IDR.Read())
			{
				AcValue=IDR.IsDBNull(0)?"":IDR.GetString(0);
			}
			IDR.Close();
			IDR.Dispose();

			return AcValue;
		}

		public static string[] ACValueList(DbAccess odb,string keys)
		{
			string[] arrKeys,ret;
			int i;
			string sql;
			IDataReader IDR;

			// Same splitting and null-for-missing rule as PBValueList, against mesacnod1.
			arrKeys=keys.Split(',');
			ret=new string[arrKeys.Length];
			for(i=0;i<arrKeys.Length;i++)
			{
				sql="select ac_no from mesacnod1 where ac_id='"+SqlText(arrKeys[i]) +"'";
				IDR=odb.ExecuteReader(sql);
				if (IDR.Read())
				{
					ret[i]=IDR.IsDBNull(0)?"":IDR.GetString(0);
				}
				IDR.Close();
				IDR.Dispose();
			}
			return ret;
		}
		#endregion

		#region 检查用户
		/// <summary>
		/// Login check: CheckPermit runs first and returns early on failure; otherwise the user row
		/// is read, the password compared, and org and alias lists collected into a dasys04h stored
		/// under "user".
		/// </summary>
		public static ExchData CheckUser(DbAccess odb, string User_No, string User_Pwd)
		{
			try
			{
				//用户检查必须同时检查角色权限
				string User_Name="";
				string User_Role="";
				string User_Org="";
				string User_P="";

				string Mail_Smtp="";
				string Mail_Addr="";
				string Mail_User="";
				string Mail_Pwd="";

				//客户端版本检查
				if(CheckPermit(odb)==false)
					return odb.SendParam;
				
				//检查用户基本权限
				string sqlacs="SELECT user_name,role_no,org_no,user_pwd,mail_smtp,mail_add,mail_user,mail_pwd FROM messys04h WHERE user_no='" + SqlText(User_No) + "'";
				// flg_login starts false and turns true only on a matching password; a wrong
				// password or unknown user still flows on and stores dr, so callers must check
				// flg_login or IsSuccess.
				dasys04h dr=new dasys04h();
				dr.flg_login=false;
				IDataReader IDR=odb.ExecuteReaderFast(sqlacs);
				//判断用户存在
				if (IDR.Read())
				{
					User_Name = IDR.IsDBNull(0) ? "" : IDR.GetString(0);
					User_Role = IDR.IsDBNull(1) ? "" : IDR.GetString(1);
					User_Org = IDR.IsDBNull(2) ? "" : IDR.GetString(2);
					User_P = IDR.IsDBNull(3) ? "" : IDR.GetString(3);

					Mail_Smtp = IDR.IsDBNull(4) ? "" : IDR.GetString(4);
					Mail_Addr = IDR.IsDBNull(5) ? "" : IDR.GetString(5);
					Mail_User = IDR.IsDBNull(6) ? "" : IDR.GetString(6);
					Mail_Pwd = IDR.IsDBNull(7) ? "" : IDR.GetString(7);
					
					//判断用户密码正确
					if(!User_Pwd.Equals(User_P))
					{
						odb.SendParam.IsSuccess=false;
						odb.SendParam["Msg"]=new FrameError("密码错误!");
					}
					else
					{
						dr.user_name=User_Name;
						dr.role_no=User_Role;	
						dr.org_no=User_Org;
						dr.flg_login=true;
						dr.mail_addr=Mail_Addr;
						dr.mail_user =Mail_User;
						dr.mail_pwd=Mail_Pwd;
						dr.mail_smtp=Mail_Smtp;
					}
				}
				else
				{
					odb.SendParam.IsSuccess=false;
					odb.SendParam["Msg"]=new FrameError("用户名不存在!");
				}

				IDR.Close();
				IDR.Dispose();

				//检查用户管理组织
				IDataReader Idr=odb.ExecuteReaderFast("Select org_no From messys04d1 where user_no='"+ SqlText(User_No) +"'");
				// Produces the primary org followed by the extra orgs from messys04d1, skipping
				// any equal to the primary: primary "A" with rows A, B, C gives "A,B,C".
				string strReturn=User_Org;
				string tmp;
				while(Idr.Read())
				{
					// A NULL org_no makes GetString throw, so the catch runs and "user" is never
					// stored.
					tmp=Idr.GetString(0);
					if(tmp!=User_Org)
					{
						strReturn=strReturn + "," + tmp;
					}
				}
				Idr.Close();
				Idr.Dispose();

				dr.user_org=strReturn;

				//检查用户（一人多工号）
				Idr=odb.ExecuteReaderFast("Select user_us From messys04d2 where user_no='"+ SqlText(User_No) +"'");
				// Same pattern for alternate user numbers in messys04d2: the login number first,
				// then the others.
				strReturn=User_No;
				while(Idr.Read())
				{
					tmp=Idr.GetString(0);
					if(tmp!=User_No)
					{
						strReturn=strReturn + "," + tmp;
					}
				}
				Idr.Close();
				Idr.Dispose();

				dr.user_use=strReturn;

				// Reached only if no query above threw; otherwise SendParam lacks "user".
				odb.SendParam["user"]=dr;
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("CheckUser",ex,"err");
			}
			return odb.SendParam;
		}

		/// <summary>
		/// Compares the server date from odb.APDateTime with a fixed cut-off; the result is false
		/// only once the server date is later than the cut-off, and it also sets IsSuccess false
		/// and a message on SendParam.
		/// </summary>
		private static bool CheckPermit(DbAccess odb)
		{
			//客户端版本检查
			bool PermitOk=true;
			// A DateYmd string DateTime.Parse cannot read throws here, and inside CheckUser that
			// lands in its catch.
			DateTime dtAPServer=DateTime.Parse(odb.APDateTime.DateYmd);
			//截至时间 2015-09-01
			DateTime dtDeadTime=DateTime.Parse("2015/09/01");
			if(DateTime.Compare(dtDeadTime,dtAPServer)<0)
			{
				PermitOk=false;
				odb.SendParam.IsSuccess=false;					
				odb.SendParam["Msg"]=new FrameError("用户版本已过使用期限!");
			}
			return PermitOk;
		}
		#endregion

		#region 获取菜单
		//--得当当前用户下菜单列表
		public static ExchData RoleMenuGet(DbAccess odb,string role_no)
		{
			try
			{
				string user_no=odb.UserInfo.UserNo;
			
				//返回当前用户下菜单
				odb.ClearParameters();
				odb.AddOutCursor();
				odb.AddParameter("user_no",user_no,20,TagDataType.INT);
				DataTable dt=odb.ExecuteProcedure("sp_right_user_menu");	
				odb.ClearParameters();
				ArrayList ret=new ArrayList();	
				darolemenuh dr;

				// DataRow values pass through ToString, so a DBNull column becomes "" on the menu
				// item.
				foreach(DataRow row in dt.Rows)
				{
					dr=new darolemenuh();
					dr.modul_no=row["modul_no"].ToString();
					dr.modul_nm=row["modul_nm"].ToString();
					dr.prog_no=row["prog_no"].ToString();	
					dr.prog_nm=row["prog_nm"].ToString();									
					dr.prog_ph=row["prog_ph"].ToString();
					dr.prog_app=row["prog_app"].ToString();
					dr.prog_cls=row["prog_cls"].ToString();
					dr.prog_st=row["prog_st"].ToString();
					dr.help_ph=row["help_ph"].ToString();
					ret.Add(dr);
				}
				odb.SendParam["roleMnus"]=(darolemenuh[])(ret.ToArray(typeof(darolemenuh)));		
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("GetPoleMenu",ex,"err");
			}
			return odb.SendParam;
		}
		#endregion
		
		#region	退出
		public void LogOut(UserInfo logUser )
		{	
			// Instance method, unlike the rest of the class; it only hands the user to
			// TrackUser.RemoveUser.
			TrackUser.RemoveUser(logUser);
		}
		#endregion

		#region 取得表单查询条件
		//--取得表单查询条件
		public static ExchData FormQueryFldGet(DbAccess odb,string prog_no,string form_no)
		{
			try
			{
				odb.ClearParameters();
				odb.AddParameter("prog_no",prog_no);
				odb.AddParameter("form_no",form_no);
				odb.AddOutCursor();
				DataTable dt=odb.ExecuteProcedure("sp_sys03h_getformquery");
				// The procedure's table is wrapped in an ExchTable and stored under the same
				// "SYS03D2" name used for the key.
				ExchTable et=new ExchTable("SYS03D2","");
				et.DataTable =dt;
				odb.SendParam["SYS03D2"]=et;	
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("GetFormQuery",ex,"err");
			}
			return odb.SendParam;
		}
		#endregion

		#region 审核操作
		public static ExchData LotDoSure(DbAccess odb,string tabName,string[] guids)
		{		
			// Every guid is confirmed (undo false) one after another, each through a separate
			// update with no transaction; each DoSure overwrites the same SendParam keys, so the
			// last row's stamp is what is returned, and a null guids array throws.
			foreach(string guid in guids)
			{
				DoSure(odb,tabName,guid,false);	
			}
			return odb.SendParam;
		}
		/// <summary>
		/// Marks one row confirmed ("Y") or undone ("U") with the current user, date and time, then
		/// echoes those values into SendParam; nothing is caught here, so SQL errors reach the
		/// caller.
		/// </summary>
		public static ExchData DoSure(DbAccess odb,string tabName,string guid,bool undo)
		{			
			string varSure="Y";
			string varUser="";
			APDateTime at;

			varUser=odb.UserInfo.UserNo;
			// The date and time are captured once, so the row and SendParam receive identical
			// values.
			at=odb.APDateTime;
			if(undo==true)
			{
				varSure="U";
			}
		
			string ssql=" update " + tabName + " Set rtd_sure='" + varSure +"',rtd_suser='" + SqlText(varUser) 
				+ "',rtd_symd='" + at.DateYmd + "',rtd_stime='" + at.TimeHms 
				+ "' where guid='" + SqlText(guid) + "'" ;

			odb.ExecuteNonQuery(ssql);

			odb.SendParam["rtd_sure"]=varSure;
			odb.SendParam["rtd_suser"]=varUser;
			odb.SendParam["rtd_symd"]=at.DateYmd;
			odb.SendParam["rtd_stime"]=at.TimeHms;
			return odb.SendParam;
		}
		#endregion

		#region 获取定时任务
		public static ExchData GetTasks(DbAccess odb)
		{
			// Only enabled tasks (ts_yn 'Y') are returned, ordered by seq_no.
			string sql="select guid,ts_no,seq_no,ts_repl,ts_retm,ts_time,ts_last,ts_next,ts_lstm,ts_lsmk,remark, " +
				" prog_app,prog_cls, prog_st, ts_mutex  " +
				" from messystsh " +
				" where ts_yn='Y' " +
				" order by seq_no";
			ArrayList ret=new ArrayList();
			// Read from DB
			IDataReader IDR=odb.ExecuteReaderFast(sql);	
			while(IDR.Read())
			{
				dasystsh dr=new dasystsh();		
				// The first four columns are read without a NULL check, so a NULL guid, ts_no,
				// seq_no or ts_repl throws out of the method.
				dr.guid=IDR.GetString(0);
				dr.ts_no=IDR.GetString(1);
				dr.seq_no=IDR.GetString(2);
				dr.ts_repl=IDR.GetString(3);
				// A NULL retry count becomes 0; the other optional columns become "".
				dr.ts_retm=IDR.IsDBNull(4)?0:IDR.GetInt32(4);
				dr.ts_time=IDR.IsDBNull(5)?"":IDR.GetString(5);
				dr.ts_last=IDR.IsDBNull(6)?"":IDR.GetString(6);
				dr.ts_next=IDR.IsDBNull(7)?"":IDR.GetString(7);
				dr.ts_lstm=IDR.IsDBNull(8)?"":IDR.GetString(8);
				dr.ts_lsmk=IDR.IsDBNull(9)?"":IDR.GetString(9);
				dr.remark=IDR.IsDBNull(10)?"":IDR.GetString(10);
				dr.prog_app=IDR.IsDBNull(11)?"":IDR.GetString(11);
				dr.prog_cls=IDR.IsDBNull(12)?"":IDR.GetString(12);
				dr.prog_st=IDR.IsDBNull(13)?"":IDR.GetString(13);
				dr.ts_mutex=IDR.IsDBNull(14)?"":IDR.GetString(14);
				
				ret.Add(dr);
			}
			IDR.Close();
			IDR.Dispose();
			odb.SendParam["da"]=(dasystsh[])(ret.ToArray(typeof(dasystsh)));
			
			return odb.SendParam;
		}
		#endregion

		#region 获取EDI_Export
		public static ExchData EdiExpGet(DbAccess odb)
		{
			// Only rows with ftp_yn 'Y' are returned; edi_list must not be NULL because it is read
			// without a check.
			string sql="select ruid,edi_list,temp_dir,ftp_host,ftp_port,ftp_user,ftp_pass,ftp_path " + 
				" from messys64h " +
				" where ftp_yn='Y' ";
			ArrayList ret=new ArrayList();
			// Read from DB
			IDataReader IDR=odb.ExecuteReaderFast(sql);	
			while(IDR.Read())
			{
				dasys64h dr=new dasys64h();		
				dr.edi_list=IDR.GetString(1);
				dr.temp_dir=IDR.IsDBNull(2)?"":IDR.GetString(2);
				dr.ftp_host=IDR.IsDBNull(3)?"":IDR.GetString(3);
				dr.ftp_port=IDR.IsDBNull(4)?"":IDR.GetString(4);
				dr.ftp_user=IDR.IsDBNull(5)?"":IDR.GetString(5);
				dr.ftp_pass=IDR.IsDBNull(6)?"":IDR.GetString(6);
				dr.ftp_path=IDR.IsDBNull(7)?"":IDR.GetString(7);
				ret.Add(dr);			
			}
			IDR.Close();
			IDR.Dispose();
			odb.SendParam["da"]=(dasys64h[])(ret.ToArray(typeof(dasys64h)));
			
			return odb.SendParam;
		}
		#endregion

		#region 获取EDI_Import
		public static ExchData EdiImpGet(DbAccess odb)
		{
			// Same FTP settings as EdiExpGet, taken from messys65h, with ruid read as an Int32.
			string sql="select ruid,edi_list,temp_dir,ftp_host,ftp_port,ftp_user,ftp_pass,ftp_path " + 
				" from messys65h " +
				" where ftp_yn='Y' ";
			ArrayList ret=new ArrayList();
			// Read from DB
			IDataReader IDR=odb.ExecuteReaderFast(sql);	
			while(IDR.Read())
			{
				dasys65h dr=new dasys65h();		
				dr.ruid=IDR.GetInt32(0);
				dr.edi_list=IDR.GetString(1);
				dr.temp_dir=IDR.IsDBNull(2)?"":IDR.GetString(2);
				dr.ftp_host=IDR.IsDBNull(3)?"":IDR.GetString(3);
				dr.ftp_port=IDR.IsDBNull(4)?"":IDR.GetString(4);
				dr.ftp_user=IDR.IsDBNull(5)?"":IDR.GetString(5);
				dr.ftp_pass=IDR.IsDBNull(6)?"":IDR.GetString(6);
				dr.ftp_path=IDR.IsDBNull(7)?"":IDR.GetString(7);
				ret.Add(dr);						
			}
			IDR.Close();
			IDR.Dispose();
			odb.SendParam["da"]=(dasys65h[])(ret.ToArray(typeof(dasys65h)));
			
			return odb.SendParam;
		}
		#endregion

		#region 获取参数值
		/// <summary>
		/// KeyList holds "number,default" pairs separated by ';': with "A,0;B,x", SendParam["A"]
		/// gets A's pb_value or "0", and likewise for B.
		/// </summary>
		public static ExchData PBValue(DbAccess odb,string KeyList) 
		{
			try
			{
	
				foreach(string expr in KeyList.Split(';'))
				{
					// A pair without a comma, such as one left by a trailing ';', throws here;
					// pairs processed before it stay set and the error goes under "apperror".
					string[] exprItem=expr.Split(',');
					string PBNo=exprItem[0];
					string retValue=exprItem[1];

					string sql="SELECT pb_value FROM messys10h where pb_no='"+SqlText(PBNo) +"'";
					DataTable dt=odb.ExecuteQuery(sql);
					if (dt.Rows.Count>0)
					{
						// A NULL pb_value becomes "" through ToString, not the default.
						retValue=dt.Rows[0][0].ToString();
					}
					odb.SendParam[PBNo]=retValue;
				}

			}		
			catch(Exception ex)
			{
				odb.SendParam["apperror"]=new FrameError(ex,ex.Message);
			}

			return odb.SendParam;
		}
		#endregion

		#region 取得单值或表格 NEW
		/// <summary>
		/// Adds the key/value clause to an arbitrary query, keeping any ORDER BY at the end; an
		/// empty clause returns null without querying.
		/// </summary>
		public static DataTable GetDataValue(DbAccess odb,string SQLString,string KeyList,string ValueList) 
		{
			DataTable ret=null;
			string strWhere= ValidateUtil.SqlAddWhere("",KeyList,ValueList); 
			if(strWhere.Length > 0)
			{
				string strOrderby="";
				// The search is case-insensitive and needs the spaces around "order by"; e.g.
				// "select a from t order by a" with clause x='1' becomes "select a from t where
				// x='1' order by a".
				int i= SQLString.ToLower().IndexOf(" order by ");
				if(i>0)
				{
					strOrderby=SQLString.Substring(i);
					SQLString=SQLString.Substring(0,i);
				}
				// A query already containing "where " gets the clause joined with "and" instead.
				if(SQLString.ToLower().IndexOf("where ")>0)
				{
					SQLString=SQLString + " and " + strWhere;
				}
				else
				{
					SQLString=SQLString + " where " + strWhere;
				}
		
				SQLString+=strOrderby;
				ret=odb.ExecuteQuery(SQLString);
			}
			return ret;
		}

		/// <summary>
		/// 取单值
		/// </summary>
		/// <param name="odb"></param>
		/// <param name="tabName"></param>
		/// <param name="FldList"></param>
		/// <param name="KeyList"></param>
		/// <param name="ValueList"></param>
		/// <returns></returns>
		public static object GetOneValue(DbAccess odb,string tabName,string FldList,string KeyList,string ValueList) 
		{
			// Returns the first column of the first row, or null when the clause is empty or
			// nothing matches.
			DataTable dt;
			dt=GetFldValue(  odb, tabName, FldList,KeyList, ValueList);
			object ret=null;
			if (dt!=null)
			{
				if (dt.Rows.Count>0)
				{
					ret= dt.Rows[0][0];
				}
				dt.Dispose();
			}
			return ret;
		}

		/// <summary>
		/// 获取显示表格
		/// </summary>
		/// <param name="odb"></param>
		/// <param name="tabName"></param>
		/// <param name="FldList"></param>
		/// <param name="KeyList"></param>
		/// <param name="ValueList"></param>
		/// <returns></returns>
		public static DataTable GetFldValue(DbAccess odb,string tabName,string FldList,string KeyList,string ValueList) 
		{
			DataTable ret=null;
			
			string strSQL;

			// Builds "select <FldList> from <tabName> where <clause>"; with an empty clause
			// nothing runs and null is returned.
			strSQL = " select " + FldList + " from " + tabName;

			string strWhere= ValidateUtil.SqlAddWhere("",KeyList,ValueList); 
			if(strWhere.Length   > 0)
			{
				strSQL=strSQL + " where " + strWhere;
				ret=odb.ExecuteQuery(strSQL);
			}
			return ret;
		}

		#endregion	
		
		#region 表单检查
		public static ExchData FormCheckGet(DbAccess odb,string prog_no)
		{	
			try
			{
				string varUser=odb.UserInfo.UserNo;

				// Loads this user's checked conditions for the program across all its forms and
				// stores the DataTable under "FormCheck".
				string sql="Select qu_lnk,qu_fld,qu_rem,qu_val " +
					" from messys06d2 " +
					" where user_no='" + SqlText(varUser) + "' " +
					"   and prog_no='" + SqlText(prog_no) + "' " +
					"   and qu_chk='Y'" ;

				DataTable dt=odb.ExecuteQuery(sql);	
				odb.SendParam["FormCheck"]=dt;
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("FormCheckGet",ex,"err");
			}
			return odb.SendParam;
		}
		#endregion
			
		#region 表单保存路径
		public static ExchData FormFilePathGet(DbAccess odb,string prog_no,string form_no,string file_ty)
		{	
			try
			{
				string varUser=odb.UserInfo.UserNo;

				string sql="Select file_ph " + 
					" from messys06d3 " +
					" where user_no='" + SqlText(varUser) + "' " +
					"   and prog_no='" + SqlText(prog_no) + "' "  +
					"   and form_no='" + SqlText(form_no) + "' "	+
					"   and file_ty='" + SqlText(file_ty) + "'";


				IDataReader IDR=odb.ExecuteReader(sql);				
				string fileName="";

				// "" is stored when no saved path exists or its value is NULL.
				if (IDR.Read())
				{
					fileName = IDR.IsDBNull(0) ? "" : IDR.GetString(0);		
				}
				IDR.Close();
				IDR.Dispose();
				odb.SendParam["file_ph"]=fileName;
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("FormFilePathGet",ex,"err");
			}
			return odb.SendParam;
		}

		public static ExchData FormFilePathSet(DbAccess odb,string prog_no,string form_no,string file_ty,string file_ph)
		{	
			try
			{
				odb.BeginTran();
                string varUser = odb.UserInfo.UserNo;

                // Looks up the row by its four key columns; Eof means there is none, so the keys
                // are set for an insert, otherwise the existing row is updated, and file_ph is
                // written in both cases.
                ExchTable et = odb.ExecuteExchTable("messys06d3", "user_no,prog_no,form_no,file_ty", varUser + "," + prog_no + "," + form_no + "," + file_ty, "");
				if(et.Eof)
				{
                    et.PreInsert();
                    et["user_no"] = varUser;
                    et["prog_no"] = prog_no;
                    et["form_no"] = form_no;
                    et["file_ty"] = file_ty;
				}
				else
				{
					et.PreUpdate();
				}

                et["file_ph"] = file_ph;
				odb.ExecuteUpdate(et);
				odb.Commit();
			}
			catch(Exception ex)
			{
				// Rollback precedes logging so the transaction is closed before the error is
				// recorded.
				odb.Rollback();
				odb.OnDBAccessErrorLog("FormFilePathSet",ex,"err");
			}
			return odb.SendParam;
		}
		#endregion
		
		#region 表单查询条件
		public static ExchData RoleQuerySet(DbAccess odb,string prog_no,string form_no,FormQueryObj[] QueryObj)
		{
			try
			{
				odb.BeginTran();
                string varUser = odb.UserInfo.UserNo;				
				
				// Unchecked conditions (qu_chk not 'Y' or NULL) are removed; checked ones survive
				// a save even when not sent again.
				string sql="DELETE FROM messys06d2 " +
					" where user_no='" + SqlText(varUser) + "' " +
					"   and prog_no='" + SqlText(prog_no) + "' " +
					"   and form_no='" + SqlText(form_no) + "' " +
					"   and (qu_chk<>'Y' " +
					"   or qu_chk is null)";

				odb.ExecuteNonQuery(sql);	

				if(QueryObj!=null)
				{
					foreach(FormQueryObj queryItem in QueryObj)
					{
						// A checked item that is sent again first deletes its identical checked
						// row, so it is stored once; coalesce makes a NULL column match the ""
						// that SqlText gives for null.
						if(queryItem.Quchk)
						{
							//勾选的条件上面未删除, 再次送来时先删除原有的一笔
							string twin="DELETE FROM messys06d2 " +
								" where user_no='" + SqlText(varUser) + "' " +
								"   and prog_no='" + SqlText(prog_no) + "' " +
								"   and form_no='" + SqlText(form_no) + "' " +
								"   and qu_chk='Y' " +
								"   and coalesce(qu_lnk,'')='" + SqlText(queryItem.Qulnk) + "' " +
								"   and coalesce(qu_fld,'')='" + SqlText(queryItem.Qufld) + "' " +
								"   and coalesce(qu_rem,'')='" + SqlText(queryItem.Qurem) + "' " +
								"   and coalesce(qu_val,'')='" + SqlText(queryItem.Quval) + "'";
							odb.ExecuteNonQuery(twin);
						}
						// Each item is inserted through a new ExchTable, all inside the same
						// transaction.
						ExchTable et=odb.ExecuteExchTable("messys06d2");

                        et.PreInsert();
                        et["user_no"] = varUser;
                        et["prog_no"] = prog_no;
                        et["form_no"] = form_no;
                        et["qu_lnk"] = queryItem.Qulnk;
                        et["qu_fld"] = queryItem.Qufld;
                        et["qu_rem"] = queryItem.Qurem;
                        et["qu_val"] = queryItem.Quval;
                        et["qu_chk"] = queryItem.Quchk;

						odb.ExecuteUpdate(et);
					}
				}

				odb.Commit();

			}
			catch(Exception ex)
			{
				odb.Rollback();
				odb.OnDBAccessErrorLog("RoleQuerySet",ex,"err");
			}
				
			return odb.SendParam;
		}
	
		public static ExchData RoleQueryGet(DbAccess odb,string prog_no,string form_no)
		{
			try
			{
				string varUser=odb.UserInfo.UserNo;				
				
				string sql="Select qu_lnk,qu_fld,qu_rem,qu_val ,qu_chk " +
					" from messys06d2 " +
					" where user_no='" + SqlText(varUser) + "' " +
					"   and prog_no='" + SqlText(prog_no) + "' " +
					"   and form_no='" + SqlText(form_no) + "'" ;


				IDataReader IDR=odb.ExecuteReaderFast(sql);				
				ArrayList list=new ArrayList();

				FormQueryObj queryItem;
				string chkValue;

				while(IDR.Read())
				{
					queryItem=new FormQueryObj();

					queryItem.Qulnk=IDR.IsDBNull(0)?"":IDR.GetString(0);
					queryItem.Qufld=IDR.IsDBNull(1)?"":IDR.GetString(1);
					queryItem.Qurem=IDR.IsDBNull(2)?"":IDR.GetString(2);
					queryItem.Quval=IDR.IsDBNull(3)?"":IDR.GetString(3);
					chkValue=IDR.IsDBNull(4)?"":IDR.GetString(4);
					// Only the exact value "Y" counts as checked; NULL or any other text is false.
					queryItem.Quchk=(chkValue=="Y");

					list.Add(queryItem);
				}
				IDR.Close();
				IDR.Dispose();

				odb.SendParam["FormQuery"]=(FormQueryObj[])(list.ToArray(typeof(FormQueryObj)));
			}
			catch(Exception ex)
			{
				odb.OnDBAccessErrorLog("FormQueryGet",ex,"err");
			}
			return odb.SendParam;
		}
		#endregion

		#region 表格设置
		/// <summary>
		/// 表格设置
		/// </summary>
		/// <param name="odb"></param>
		/// <param name="prog_no"></param>
		/// <param name="form_no"></param>
		/// <param name="dg_name"></param>
		/// <returns></returns>
		public static ExchData FormGridStyleGet(DbAccess odb,string prog_no,string form_no,string dg_name)
		{
			try
			{
				string user_no=odb.UserInfo.UserNo;
				string lang=odb.UserInfo.Language;
			
				//返回当前用户下功能
				odb.ClearParameters();
				odb.AddOutCursor();
				// Every parameter is passed with size 20; exceptions are swallowed silently,
				// leaving "dtsys03" unset.
				odb.AddParameter("user_no",user_no,20);
				odb.AddParameter("prog_no",prog_no,20);
				odb.AddParameter("form_no",form_no,20);
				odb.AddParameter("dg_name",dg_name,20);
				odb.AddParameter("lang",lang,20);

				DataTable dt=odb.ExecuteProcedure("sp_right_user_grid");		
				odb.ClearParameters();

				odb.SendParam["dtsys03"]=dt;		
			}
			catch
			{
			}
			
			return odb.SendParam;
		}
		/// <summary>
		/// 表单控件
		/// </summary>
		/// <param name="odb"></param>
		/// <param name="prog_no"></param>
		/// <param name="form_no"></param>
		/// <returns></returns>
		public static ExchData FormControlsGet(DbAccess odb,string prog_no,string form_no)
		{
			try
			{
				string strSQL="select guid,gb,tw,en, blank,  " +
					" cmdbtn, col_index, datadef, datatype,lowerupper,datadig,dsp_name, enable, form_no, heigth, " +
					" keyintype, lanauage, map_name, obj_bo, obj_left, obj_no, obj_top, obj_ty, prog_no, selectmode, " +
					" tabindex, width, winkey, winlist, winselectkey, winselectval, winsource, wintitle, winwidth ";
				
				string lang=odb.UserInfo.Language;

                // The caption column follows the user's language: "TW" adds ",tw caption";
                // anything outside GB, TW and EN, including lowercase "en", falls back to gb.
                switch (lang)
                {
                    case "GB":
                        strSQL += ",gb caption ";
                        break;
                    case "TW":
                        strSQL += ",tw caption ";
                        break;
                    case "EN":
                        strSQL += ",en caption";
                        break;
                    default:
                        strSQL += ",gb caption ";
                        break;
                }

				// This text starts with a space, which is why the EN case needs no trailing one.
				strSQL=strSQL + " from messys03h " +
					" where prog_no='" + SqlText(prog_no) + "' " +
					"   and form_no='" + SqlText(form_no) + "'";

				DataTable dt=odb.ExecuteQuery(strSQL);
				odb.SendParam["dTsys03h"]=dt;
			}
			catch
			{
			}
			return odb.SendParam;
		}
		#endregion

		#region 获取权限

		//--检查用户访问程序权限成功后setform程序	
		public static ExchData RoleRigthGet(DbAccess odb,string prog_no,string form_no,string role_no)
		{	
			try
			{
				string user_no=odb.UserInfo.UserNo;
			
				//返回当前用户下功能
				odb.ClearParameters();
				// Calls sp_right_user_form with user, program and form and stores the table under
				// "dtsys06"; errors are swallowed.
				odb.AddParameter("user_no",user_no,50,TagDataType.INT);
				odb.AddParameter("prog_no",prog_no,20,TagDataType.INT);
				odb.AddParameter("form_no",form_no,20,TagDataType.INT);
				DataTable dt=odb.ExecuteProcedure("sp_right_user_form");	
				odb.ClearParameters();
             
				odb.SendParam["dtsys06"]=dt;
			}
			catch
			{
			}
			return odb.SendParam;
		}
		#endregion
			
		#region 获取用户权限

		//--检查用户访问程序权限成功后setform程序	
		public static ExchData RoleUserProg(DbAccess odb,string prog_no,string user_no,string role_user)
		{	
			try
			{
				// ret is true only when the user has a role and messys06d4 holds that role with
				// this program and role_user; a user with no role gives false.
				bool ret=false;
				string aRoleNo="";
				//获取用户角色
				IDataReader IDR=odb.ExecuteReaderFast("select role_no from messys04h where user_no='"+ SqlText(user_no) +"'");	
				if(IDR.Read())
				{
					aRoleNo=IDR.GetString(0);
				}			
				IDR.Close();
				IDR.Dispose();
				if(!string.IsNullOrEmpty(aRoleNo))
				{
					//判断是否为角色权限
					IDR=odb.ExecuteReaderFast("select role_no from messys06d4 where role_no='"+ SqlText(aRoleNo) +"' AND prog_no='"+ SqlText(prog_no) +"' AND role_user='"+ SqlText(role_user) +"'");	
					if(IDR.Read())
					{
						ret=true;
					}			
					IDR.Close();
					IDR.Dispose();				
				}

				odb.SendParam["ret"]=ret;
			}
			catch
			{
			}

			return odb.SendParam;
		}
		#endregion

		#region 读取订单RT
		public static ExchData ODRTValue(DbAccess odb,string sys_Odid,string sys_Date,string sys_Id,string sys_Code,string sys_Reid) 
		{
			decimal ret=1;
			try
			{
				// When the requested id equals the SYS_ODID parameter, the rate stays 1 and no
				// lookup happens.
				string PBodid=PBValueOne(odb,"SYS_ODID");
				if (PBodid!=sys_Odid)
				{
					string Sys_Rate="1";

					string Sys_Rate1="1";
					string Sys_Rate2="1";

					string strSQL="select sys_rate1,sys_rate2 from messys14h where sys_id='"+ SqlText(sys_Id) +"' and sys_code='"+ SqlText(sys_Code) +"'";
					IDataReader IDR=odb.ExecuteReaderFast(strSQL);
					if (IDR.Read())
					{
						Sys_Rate1=IDR.GetString(0);
						Sys_Rate2=IDR.GetString(1);
					}
					IDR.Close();
					IDR.Dispose();

					// messys14h supplies two mode codes; sys_Reid "2" picks the second and
					// anything else the first.
					if (sys_Reid=="2")
					{
						Sys_Rate=Sys_Rate2;
					}
					else
					{
						Sys_Rate=Sys_Rate1;
					}
					
					strSQL="";
					// Mode picks the rate column or an average: "3" gives (od_bkin+od_bkou)/2 and
					// "6" gives (od_brin+od_brou)/2.
					switch (Sys_Rate)
					{
						case "1":
							strSQL="select od_bkin ";
							break;
						case "2":
							strSQL="select od_bkou ";
							break;
						case "3":
							strSQL="select (od_bkin+od_bkou)/2 ";
							break;
						case "4":
							strSQL="select od_brin ";
							break;
						case "5":
							strSQL="select od_brou ";
							break;
						case "6":
							strSQL="select (od_brin+od_brou)/2 ";
							break;
					}

					// Uses the latest od_ymd not after sys_Date; with no such row ret stays 1, and
					// an exception anywhere skips the assignment, leaving "RTValue" unset.
					strSQL=strSQL + "from mespb09d1 " +
						" where od_id='" + SqlText(sys_Odid) +"' " +
						"   and od_ymd=(select max(od_ymd) " +
						"  from mespb09d1  " +
						"  where od_id='" + SqlText(sys_Odid) +"' and od_ymd<='" + SqlText(sys_Date) +"')";

					IDR=odb.ExecuteReaderFast(strSQL);
					if (IDR.Read())
					{
						ret=IDR.GetDecimal(0);
					}
					IDR.Close();
					IDR.Dispose();

				}
					

				odb.SendParam["RTValue"]=ret;
			}
			catch
			{
			}
			return odb.SendParam;
					
		}

		#endregion

		#region 读取客户地址,
		/// <summary>
		/// 读取客户地址和
		/// </summary>
		/// <param name="odb"></param>
		/// <returns></returns>
		public static string[] CuchAddr(DbAccess odb) 
		{
			// The CH_ADDR parameter value is passed to CusuPoar as a customer number.
			string CH_ADDR=PBValueOne(odb,"CH_ADDR");
			return CusuPoar( odb, CH_ADDR);
		}
		public static string[] CusuIvar(DbAccess odb,string cu_no) 
		{
			// The customer's cu_ivar value serves as the address sequence for CusuAddr; CusuPoar
			// does the same with cu_poar.
			object obj=odb.ExecuteScalar("select cu_ivar from mescusuh where cu_no='" + SqlText(cu_no) + "'");
			string cu_ivar=ValidateUtil.ToString(obj);
	
			return CusuAddr( odb,  cu_no,  cu_ivar);
		}
		public static string[] CusuPoar(DbAccess odb,string cu_no) 
		{
			object obj=odb.ExecuteScalar("select cu_poar from mescusuh where cu_no='" + SqlText(cu_no) + "'");
			string cu_poar=ValidateUtil.ToString(obj);

			
			return CusuAddr( odb,  cu_no,  cu_poar);
		}
		
		public static string[] CusuAddr(DbAccess odb,string cu_no,string ad_oseq) 
		{			
			// Layout: [0]-[9] the address row fields, [10] cu_no, [11] and [12] both cu_name;
			// entries stay null when a lookup finds no row, and a NULL column makes GetString
			// throw.
			string[] ret=new string[13];

			// 得到客户默认送货地
			string strSQL="SELECT ad_oseq,ad_othena,ad_touch,ad_tel,ad_tel1,ad_fax,ad_email,ad_http,ad_zip,ad_addr " +	
				" FROM mespbaddh " + 
				" WHERE code_key='" + SqlText(cu_no) +"' and code_no='CU' AND ad_oseq='" + SqlText(ad_oseq) + "'";
			// 读客户表取联系人 lxr 
			IDataReader IDR=odb.ExecuteReader(strSQL);
			if (IDR.Read()){
				ret[0]=IDR.GetString(0); //送货地
				ret[1]=IDR.GetString(1); //联系人
				ret[2]=IDR.GetString(2); //职位
				ret[3]=IDR.GetString(3); //电话
				ret[4]=IDR.GetString(4); //移动电话
				ret[5]=IDR.GetString(5); //传真
				ret[6]=IDR.GetString(6); //邮件
				ret[7]=IDR.GetString(7); //公司网址
				ret[8]=IDR.GetString(8); //邮编
				ret[9]=IDR.GetString(9); //地址
				ret[10]=cu_no; 
			}
			IDR.Close();

			IDR=odb.ExecuteReader("select cu_name,cu_name from mescusuh where cu_no='" + SqlText(cu_no) +"'");
			if (IDR.Read()){
				ret[11]=IDR.GetString(0);
				ret[12]=IDR.GetString(1);
			}
			IDR.Close();
			return ret;
		}
		#endregion

		#region 计算唯一存量
		/// <summary>
		/// Scales el_qty1 by a ratio from the mesch01d1 line if it exists, otherwise from the
		/// mesel00h item, otherwise returns it unchanged; a zero denominator is treated as 1, e.g.
		/// 10 with ch_qty 12 and ch_qty1 4 gives 30.
		/// </summary>
		public static decimal QtyUnit(DbAccess odb,string el_no,decimal el_qty1,string ch_no,string ch_seq)
		{
			decimal retQty=el_qty1;//批量消耗数量
			bool flgcal=true;

			decimal el_rate,el_rate1;//入库规格
			decimal new_el_rate,new_el_rate1;//订单规格

			el_rate=1;el_rate1=1;
			new_el_rate=1;new_el_rate1=1;

			string strsql="select ch_qty,ch_qty1 FROM mesch01d1 " +
				"WHERE ch_no='" + SqlText(ch_no) + "' AND ch_seq='" + SqlText(ch_seq) + "'";
			IDataReader IDR=odb.ExecuteReader(strsql);
			if(IDR.Read())
			{
				new_el_rate=IDR.GetDecimal(0);
				new_el_rate1=IDR.GetDecimal(1);
				if(new_el_rate1==0)new_el_rate1=1;
				retQty=el_qty1*new_el_rate/new_el_rate1;
				flgcal=false;
			}
			IDR.Close();IDR.Dispose();
			
			if(flgcal)
			{
				strsql="select el_rate,el_rate1 FROM mesel00h WHERE el_no='" + SqlText(el_no) + "'";
				IDR=odb.ExecuteReader(strsql);
				if(IDR.Read())
				{
					el_rate=IDR.GetDecimal(0);
					el_rate1=IDR.GetDecimal(1);
					if(el_rate1==0)el_rate1=1;
					retQty=el_qty1*el_rate/el_rate1;
					flgcal=false;
				}
				IDR.Close();IDR.Dispose();
			}
			return retQty;
		}
		#endregion

		#region 重排序号
		/// <summary>
		/// 重排序号
		/// </summary>
		/// <param name="odb"></param>
		/// <param name="tabName"></param>
		/// <param name="seqList"></param>
		/// <returns></returns>
		public static ExchData SeqReindex(DbAccess odb,string tabName,string tabSeqno,ArrayList seqList)
		{
			// Each seqList item is a string[] whose [1] is the final value and [2] the row guid;
			// [0] is not read.
			try
			{
				odb.BeginTran();

				// The first pass parks rows on 9999, 9998, ... so the second pass writes final
				// values onto rows that no longer hold their old ones; three items get 9999, 9998,
				// 9997 first.
				int max=9999;
				for(int i=0;i<seqList.Count;i++)
				{
					//倒序更新
					int n=max - i;
					string[] seqItem=(string[])seqList[i];
					// The temporary value is formatted digits only, so it needs no quoting.
					string newval=n.ToString("0000");//新序号
					string guid=seqItem[2];//GUID  

					string sql="update " + tabName + " set " + tabSeqno + "='" + newval + "' where guid='" + SqlText(guid) + "'";
					odb.ExecuteNonQuery(sql);			

				}

				//正序更新
				for(int i=0;i<seqList.Count;i++)
				{
					string[] seqItem=(string[])seqList[i];
					string curval=seqItem[1]; //当前内码
					string guid=seqItem[2];//GUID  
					
					string sql="update " + tabName + " set " + tabSeqno + "='" + SqlText(curval) + "' where guid='" + SqlText(guid) + "'";
					odb.ExecuteNonQuery(sql);			

				}

				odb.Commit();

			}
			catch(Exception)
			{
				// Any failure undoes both passes and is not logged; SendParam is returned
				// unchanged.
				odb.Rollback();
			}
			return odb.SendParam;
		}
		#endregion

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal: it's becomes
		/// it''s; null becomes "".
		/// </summary>
		private static string SqlText(string value)
		{
			return value==null ? "" : value.Replace("'","''");
		}
	}
}
