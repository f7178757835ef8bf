/*
 * Exposes database-backed operations to remote callers through a MarshalByRefObject, so clients
 * work with a proxy while the methods run on the server. Most methods follow one path:
 * InitilizeParam builds a fresh DbAccess from the login user stored in the request bag, the method
 * pulls named values out of that bag, hands them to Serverlib, a table class or the DbAccess
 * itself, and closes the connection in a finally block. Errors inside the try blocks are mostly
 * logged and swallowed, so the caller gets the method's starting value instead of an exception. No
 * instance fields are kept, so calls share no state through this object. The server-list methods
 * skip the database, and the SYS methods pass the bag straight to Appcommon.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Data;
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
	/// <summary>
	/// Defines Class AppProxy Deriving from Base Framework class MarshalByRefObject
	/// </summary>
	[PermissionSet(SecurityAction.InheritanceDemand, Name="FullTrust")]
	[PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
	public class AppProxy : MarshalByRefObject 
	{

		/// <summary>
		/// Builds the per-call DbAccess that nearly every method below uses and must close; it is
		/// called before each method's try block, so a failure here reaches the remote caller
		/// without being logged.
		/// </summary>
		private DbAccess InitilizeParam(ExchData Parameters)
		{

			// The login user must be stored in the bag under this exact key; if the entry is not a
			// UserInfo the cast throws.
			UserInfo info = (UserInfo)Parameters["__loginUser__"];
			// The provider and connection come from the login user, so every call runs against
			// that user's own database and type.
			DbAccess db = DbAccess.CreateDB(info.ConnString,info.DBType);
			// The whole request bag is handed to the DbAccess before any query runs; several
			// methods later read their inputs through db.GetParam instead of Parameters.
			db.InitilizeParam(Parameters);
			db.UserInfo = info;

			return db;
		}

		/// <summary>
		/// This and the next three methods return Serverlib's lists directly, without opening a
		/// database connection.
		/// </summary>
		public System.Collections.ArrayList GetServerList() 
		{
			return Serverlib.GetServerList();
		}

		public System.Collections.ArrayList GetIdentityNames()
		{
			return Serverlib.GetIdentityNames();
		}

		public string[] GetActivatedServiceTypes()
		{
			return Serverlib.GetActivatedServiceTypes();
		}

		public string[] GetWellKnownServiceTypes()
		{
			return Serverlib.GetWellKnownServiceTypes();
		}

		#region user
		/// <summary>
		/// Reads the user number and password from the bag and lets Serverlib check them on the
		/// login user's connection.
		/// </summary>
		public ExchData CheckUser(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string no = Parameters.GetString("user_no");
			string pd = Parameters.GetString("user_pwd");
			
			// Seeded with db.SendParam, so if the check throws, the caller still gets that bag
			// back instead of null; the error is only logged.
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.CheckUser(db,no,pd);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Returns the menu for the role number given under role_no, using the same seed, log and
		/// close pattern as CheckUser.
		/// </summary>
		public ExchData RoleMenuGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string rl = Parameters.GetString("role_no");

			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.RoleMenuGet(db,rl);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		#endregion
		
		
		/// <summary>
		/// Hands the sequence field, table name and the key and value lists to Serverlib. If that
		/// call throws, the method returns the initial value of SeqNo instead of a number.
		/// </summary>
		public string NoSEQ(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string seqF  = Parameters.GetString("SeqField");
			string tbN   = Parameters.GetString("TabName");
			string Fkeys = Parameters.GetString("KeyList");
			string Fvals = Parameters.GetString("ValueList");

			string SeqNo = "";
			try
			{
				SeqNo = Serverlib.NoSEQ(db, seqF, tbN, Fkeys, Fvals);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return SeqNo;
		}
			

		/// <summary>
		/// Passes the table name, row guid and unDo flag to Serverlib.DoSure. The unDo entry is
		/// unboxed before the try block, so an entry that is not a boxed bool throws before
		/// anything is logged.
		/// </summary>
		public ExchData DoSure(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string tbN   = Parameters.GetString("tabName");  
			string guid  = Parameters.GetString("guid");
			bool unDo    = (bool)Parameters["unDo"];
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.DoSure(db,tbN,guid,unDo);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Batch form of DoSure that takes an array of guids for one table; the casts run before
		/// the try block, so wrongly typed entries fail unlogged.
		/// </summary>
		public ExchData LotDoSure(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string tbN = (string)Parameters["tabName"];
			string[] guids = (string[])Parameters["guids"];
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.LotDoSure(db,tbN,guids);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Runs the SQL text from SQLString on the login user's connection and returns the first
		/// value, or null if execution throws.
		/// </summary>
		public object ExecuteScalar(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string sql = (string)Parameters["SQLString"];
			object ret = null;
			try
			{
				ret = db.ExecuteScalar(sql);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("ExecuteScalar",e,"err");
			}
			finally
			{
				db.Close();
			}
			return ret;
		}
		/// <summary>
		/// Returns the query result as a DataTable, or null if the query throws.
		/// </summary>
		public DataTable ExecuteQuery(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string sql = (string)Parameters["SQLString"];
			DataTable ret = null;
			try
			{
				ret = db.ExecuteQuery(sql);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return ret;
		}
		/// <summary>
		/// Returns the count reported by db.ExecuteNonQuery. A failure also returns 0, so the
		/// caller cannot tell an error from a statement that touched no rows.
		/// </summary>
		public int ExecuteNonQuery(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string sql = (string)Parameters["SQLString"];
			int ret = 0;
			try
			{
				ret = db.ExecuteNonQuery(sql);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return ret;
		}

		/// <summary>
		/// Fetches the query field settings for one program and form number.
		/// </summary>
		public ExchData FormQueryFldGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string pg = Parameters.GetString("progno");
			string fm = Parameters.GetString("formno");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormQueryFldGet(db,pg,fm);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}


		

		/// <summary>
		/// Passes a key list to Serverlib.PBValue and returns its bag.
		/// </summary>
		public ExchData PBValue(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string keys = (string)Parameters["KeyList"];
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.PBValue(db,keys);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Single-key form of PBValue that returns the value as a string; if the lookup throws, the
		/// caller gets the initial value of vl.
		/// </summary>
		public string PBValueOne(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string nk = (string)Parameters["key"];
			
			string vl = "";
			try
			{
				vl = Serverlib.PBValueOne(db,nk);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("PBValueOne",e,"err");
			}
			finally
			{
				db.Close();
			}
			return vl;
		}


		/// <summary>
		/// Runs the given SQL with the key and value lists through Serverlib and returns a
		/// DataTable, or null on failure.
		/// </summary>
		public DataTable GetDataValue(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string sql = (string)Parameters["SQLString"];
			string kys = (string)Parameters["KeyList"];
			string vls = (string)Parameters["ValueList"];
			
			DataTable rData = null;
			try
			{
				rData = Serverlib.GetDataValue(db,sql,kys,vls);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Reads the fields in FldList from tabName for the rows matched by the key and value
		/// lists; returns null on failure.
		/// </summary>
		public DataTable GetFldValue(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string tab = (string)Parameters["tabName"];
			string fld = (string)Parameters["FldList"];
			string kys = (string)Parameters["KeyList"];
			string vls = (string)Parameters["ValueList"];
			
			DataTable rData = null;
			try
			{
				rData = Serverlib.GetFldValue(db,tab,fld,kys,vls);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("GetFldValue",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}


		
		/// <summary>
		/// Checks whether a row with the given key values exists in the table and passes the guid
		/// along to Serverlib. A failure returns the freshly constructed RecordExist instead of
		/// null.
		/// </summary>
		public RecordExist IsRecordExist(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string tab  = Parameters.GetString("TableName");
			string kys  = Parameters.GetString("KeyList");
			string vls  = Parameters.GetString("ValueList");
			string guid = Parameters.GetString("guid");

			// Starting from a new instance means the caller always gets a RecordExist object back.
			RecordExist rData = new RecordExist();
			try
			{
				rData = Serverlib.IsRecordExist(db,tab,kys,vls,guid);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Returns the schema of one table straight from the DbAccess, or null on failure.
		/// </summary>
		public DataTable SchemaTable(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string tbn = Parameters.GetString("tabName");

			DataTable rData = null;
			try
			{
				rData = db.SchemaTable(tbn);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		
		/// <summary>
		/// Returns the grid style for one grid on a form; the three inputs are read with direct
		/// string casts, so an entry of another type throws before the try block.
		/// </summary>
		public ExchData FormGridStyleGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string pg = (string)Parameters["prog_no"];
			string fm = (string)Parameters["form_no"];
			string dg = (string)Parameters["dg_name"];
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormGridStyleGet(db,pg,fm,dg);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Returns the control settings for one program and form.
		/// </summary>
		public ExchData FormControlsGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string pg = Parameters.GetString("prog_no");
			string fm = Parameters.GetString("form_no");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormControlsGet(db,pg,fm);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Returns the program rights for the given program, user and role_user values.
		/// </summary>
		public ExchData RoleUserProg(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string prg = (string)Parameters["prog_no"];
			string usr = (string)Parameters["user_no"];
			string rle = (string)Parameters["role_user"]; 

			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.RoleUserProg(db,prg,usr,rle);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("RoleUserProg",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Returns the rights of one role on one program form.
		/// </summary>
		public ExchData RoleRigthGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string prg = (string)Parameters["prog_no"];
			string fom = (string)Parameters["form_no"];
			string rle = (string)Parameters["role_no"]; 

			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.RoleRigthGet(db,prg,fom,rle);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Stores an array of FormQueryObj query settings for a program form; the array cast runs
		/// before the try block.
		/// </summary>
		public ExchData RoleQuerySet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string progno = Parameters.GetString("prog_no");
			string formno = Parameters.GetString("form_no");
			FormQueryObj[] qobj = (FormQueryObj[])Parameters["QueryObj"]; 

			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.RoleQuerySet(db,progno,formno,qobj);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}


		/// <summary>
		/// Reads back the query settings stored by RoleQuerySet for the same program and form
		/// numbers.
		/// </summary>
		public ExchData RoleQueryGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string progno = Parameters.GetString("prog_no");
			string formno = Parameters.GetString("form_no");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.RoleQueryGet(db,progno,formno);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Returns the form check settings for one program number.
		/// </summary>
		public ExchData FormCheckGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string prg = Parameters.GetString("prog_no");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormCheckGet(db,prg);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Stores a file path of the given file type for a program form; FormFilePathGet reads it
		/// back with the same three keys.
		/// </summary>
		public ExchData FormFilePathSet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string progno = Parameters.GetString("prog_no");
			string formno = Parameters.GetString("form_no");
			string fileTy = Parameters.GetString("file_ty");
			string filePh = Parameters.GetString("file_ph");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormFilePathSet(db,progno,formno,fileTy,filePh);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		/// <summary>
		/// Looks up the path stored by FormFilePathSet for the same program, form and file type.
		/// </summary>
		public ExchData FormFilePathGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string progno = Parameters.GetString("prog_no");
			string formno = Parameters.GetString("form_no");
			string fileTy = Parameters.GetString("file_ty");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.FormFilePathGet(db,progno,formno,fileTy);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}

		#region ExtSys
		/// <summary>
		/// Passes the five sys_ values from the bag to Serverlib.ODRTValue and returns its bag.
		/// </summary>
		public ExchData ODRTValue(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			string SYSODID = Parameters.GetString("sys_Odid");
			string SYSDATE = Parameters.GetString("sys_Date");
			string SYSID   = Parameters.GetString("sys_Id");
			string SYSCODE = Parameters.GetString("sys_Code");
			string SYSREID = Parameters.GetString("sys_Reid");
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.ODRTValue(db,SYSODID, SYSDATE, SYSID, SYSCODE, SYSREID);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("ODRTValue",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Needs no inputs beyond the login user; lists tasks through Serverlib.GetTasks.
		/// </summary>
		public ExchData TasksGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.GetTasks(db);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Same pattern with no extra inputs; EdiImpGet below is its import counterpart.
		/// </summary>
		public ExchData EdiExpGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.EdiExpGet(db);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		public ExchData EdiImpGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			ExchData rData = db.SendParam;
			try
			{
				rData = Serverlib.EdiImpGet(db);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckUser",e,"err");
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		#endregion

		/// <summary>
		/// Reads db.APDateTime and then closes the connection. There is no try block here, so any
		/// failure goes to the caller.
		/// </summary>
		public APDateTime APDateTime(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			APDateTime rData  = db.APDateTime;
			db.Close();
			return rData;
		}


		#region Pb files
		/// <summary>
		/// The bare catch swallows every error without logging, so a failed read returns null while
		/// the matching save logs its error.
		/// </summary>
		public ExchData FilesDataGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			ExchData rData = null;
			try
			{
				string codeNo = (string)Parameters["CodeNo"];
				string codeKey = (string)Parameters["CodeKey"];

				// The file table object works on this call's DbAccess, so it must be created
				// before the finally block closes the connection.
				mespbfile pbfile = new mespbfile(db);
				rData = pbfile.FilesDataGet(codeNo,codeKey);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Finds the rows under the key given by pbfile.TableName, so the client must store its
		/// table under that same name. db.SendParam is returned whether or not the save succeeded.
		/// </summary>
		public ExchData FilesDataSave(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			try
			{
				 mespbfile  pbfile = new mespbfile(db);
				 ExchTable sv  = (ExchTable)Parameters[pbfile.TableName];
				 pbfile.SaveData(sv);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("FilesDataSave",e,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		/// <summary>
		/// Deletes the file row with the given guid. Errors are swallowed silently and db.SendParam
		/// is returned either way.
		/// </summary>
		public ExchData FilesDataDel(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			try
			{
				string guid = Parameters.GetString("guid");
				mespbfile pbfile = new mespbfile(db);
				pbfile.Delete(guid);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion

		#region PB addr
		/// <summary>
		/// Adds an AD_OSEQ value and a TagDBMoveMethod load method to the code keys. All casts run
		/// inside the try, so wrong input types return null silently.
		/// </summary>
		public ExchData AddrDataGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			ExchData rData = null;
			try
			{
				string codeNo  = (string)Parameters["CodeNo"];
				string codeKey = (string)Parameters["CodeKey"];
				string asq    = (string)Parameters["AD_OSEQ"];  
				TagDBMoveMethod ldm  = (TagDBMoveMethod)Parameters["LoadMethod"];   
		
				mespbaddh pbaddh = new mespbaddh(db);
				rData = pbaddh.AddrDataGet(codeNo,codeKey,asq,ldm);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Saves address rows read from the bag under pbaddh.TableName, logs any failure and
		/// returns db.SendParam.
		/// </summary>
		public ExchData AddrDataSave(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			try
			{
				mespbaddh pbaddh = new mespbaddh(db);
				ExchTable sv  = (ExchTable)Parameters[pbaddh.TableName];
				pbaddh.SaveData(sv);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("AddrDataSave",e,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		/// <summary>
		/// Deletes one address row by guid, swallowing errors like FilesDataDel.
		/// </summary>
		public ExchData AddrDataDel(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			try
			{
				string guid = Parameters.GetString("guid");
				mespbaddh pbaddh = new mespbaddh(db);
				pbaddh.Delete(guid);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion 

		#region PB rem
		/// <summary>
		/// Reads remark rows for a code number and key; any failure returns null without logging.
		/// </summary>
		public ExchData RemarkDataGet(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			ExchData rData = null;
			try
			{
				string codeNo  = (string)Parameters["CodeNo"];
				string codeKey = (string)Parameters["CodeKey"];

				mespbrem pbrem = new mespbrem(db);
				rData = pbrem.RemarkDataGet(codeNo, codeKey);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return rData;
		}
		/// <summary>
		/// Saves remark rows taken from the bag under pbrem.TableName and logs any failure.
		/// </summary>
		public ExchData RemarkDataSave(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			try
			{
				mespbrem pbrem = new mespbrem(db);
				ExchTable sv  = (ExchTable)Parameters[pbrem.TableName];
				pbrem.SaveData(sv);
			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("RemarkDataSave",e,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		/// <summary>
		/// Deletes one remark row by guid; errors are swallowed silently.
		/// </summary>
		public ExchData RemarkDataDel(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			try
			{
				string guid = Parameters.GetString("guid");
				mespbrem pbrem = new mespbrem(db);
				pbrem.Delete(guid);
			}
			catch
			{
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion 

		#region SYS system data
		/// <summary>
		/// The SYS methods create no DbAccess here; each one builds an Appcommon from the raw bag
		/// and returns whatever that object produces.
		/// </summary>
		public ExchData GetSYS02H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.GetSYS02H();
		}
		public ExchData SaveSYS02H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.SaveSYS02H();
		}
		public ExchData GetSYS03H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.GetSYS03H();
		}
		public ExchData SaveSYS03H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.SaveSYS03H();
		}
		public ExchData GetSYS14H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.GetSYS14H();
		}
		public ExchData SaveSYS14H(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.SaveSYS14H();
		}
		public ExchData GetSYS03D1(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.GetSYS03D1();
		}
		public ExchData SaveSYS03D1(ExchData exData)
		{
			Appcommon appcommon = new Appcommon(exData);
			return appcommon.SaveSYS03D1();
		}
		#endregion

		#region MT00D4_GetData
		/// <summary>
		/// Reads rows through mesmt00d4 and returns them in db.SendParam under the table's name.
		/// Unlike most methods there is no try block, so an exception from GetData goes to the
		/// caller.
		/// </summary>
		public ExchData MT00D4_GetData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			mesmt00d4 mt00d4 = new mesmt00d4(db);

			// The mark is read through db.GetParam, the bag handed to the DbAccess in
			// InitilizeParam.
			string mtmark = (string)db.GetParam["mt_asid"];
			
			string skey = "ABC";
			// The test passes when mt_asid occurs inside "ABC". For example, "B" gives IndexOf 1
			// and switches the keys, while "D" gives -1 and keeps the defaults.
			if(skey.IndexOf(mtmark) > -1)
			{
				// Both key lists are replaced with sa_ columns before GetData is called.
				mt00d4.TableKeys = "sa_asid,sa_odseq,sa_seq,mt_area,bin_no,lot_no";
				mt00d4.TableHKey = "sa_asid,sa_odseq,sa_seq";
			}

			ExchTable dat = mt00d4.GetData();
			db.SendParam[mt00d4.TableName] = dat;
			db.Close();
			return db.SendParam;
		}
		#endregion
		#region MT00D4_SaveData
		/// <summary>
		/// Saves one MT00D4 table read from db.GetParam under mt00d4.TableName and places the saved
		/// table back into db.SendParam under the same name.
		/// </summary>
		public ExchData MT00D4_SaveData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			try
			{
				mesmt00d4 mt00d4 = new mesmt00d4(db);
				ExchTable dat = (ExchTable)db.GetParam[mt00d4.TableName];
				
				// The same "ABC" substring test as MT00D4_GetData, but here the mark is read from
				// the table being saved.
				string mtmark = (string)dat["mt_asid"];
				string skey = "ABC";
				if(skey.IndexOf(mtmark) > -1)
				{
					// Copies the mt_ values into the sa_ columns, which are the key columns
					// MT00D4_GetData uses for these marks. For example, mt_asid "A" with mt_asno
					// 10 and mt_seq 2 sets sa_asid "A", sa_odseq 10 and sa_seq 2.
					dat["sa_asid"]  = mtmark;
					dat["sa_odseq"] = dat["mt_asno"];
					dat["sa_seq"]   = dat["mt_seq"];
				}
				
				// SaveData returns a table, and the method sends that table back to the client,
				// not the input.
				dat = mt00d4.SaveData(dat);
				db.SendParam[mt00d4.TableName] = dat;
			}
			catch(Exception ex)
			{
				db.OnDBAccessErrorLog("MT00D4_SaveData",ex,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion
		#region MT00D4_Delete
		/// <summary>
		/// Delete takes no arguments, so what it removes is decided inside mesmt00d4 from the
		/// DbAccess it was given. Errors go to LoggedError.EventLog instead of the DbAccess log.
		/// </summary>
		public ExchData MT00D4_Delete(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			try
			{
				mesmt00d4 mt00d4 = new mesmt00d4(db);
				
				mt00d4.Delete();
			}
			catch(Exception ex)
			{
				LoggedError.EventLog(ex);
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion

		#region HOLDH_GetData
		/// <summary>
		/// Reads hold rows and returns them under mholdh.TableName. There is no try block, so an
		/// exception from GetData goes to the caller.
		/// </summary>
		public ExchData HOLDH_GetData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			mesholdh mholdh = new mesholdh(db);

			ExchTable dat = mholdh.GetData();
			db.SendParam[mholdh.TableName] = dat;
			db.Close();
			return db.SendParam;
		}
		#endregion
		#region HOLDH_SaveData
		/// <summary>
		/// Sets the hold flag on one of five tables and saves the hold record within one
		/// transaction, so either both changes commit or the catch rolls both back.
		/// </summary>
		public ExchData HOLDH_SaveData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			try
			{
				mesholdh mholdh = new mesholdh(db);
				// Reads the table under the literal key "mesholdh", not mholdh.TableName as the
				// other save methods do.
				ExchTable dat = (ExchTable)db.GetParam["mesholdh"];

				string holdcode = dat["hold_code"].ToString();
				// Doubling single quotes keeps a value inside its SQL literal. For example,
				// hold_no O'B becomes 'O''B' in the statement, and hold_code is only compared in
				// the switch, never placed in SQL.
				string holdno   = dat["hold_no"].ToString().Replace("'", "''");
				string holdyn   = dat["hold_yn"].ToString().Replace("'", "''");
				string curSql = "";
				// The transaction starts before the update so that the update and SaveData commit
				// or roll back together.
				db.BeginTran();
				// Picks the table from hold_code. For example, "OS" with hold_no A1 and hold_yn Y
				// runs UPDATE mesos01h SET hold_yn='Y' WHERE os_odno='A1'; any other code skips
				// the update and only saves the hold record.
				switch(holdcode)
				{
					case "CH" :
						curSql = "UPDATE mesch01h SET hold_yn='"+holdyn+"' WHERE ch_no='"+holdno+"'";
						db.ExecuteNonQuery(curSql);
						break;
					case "OS" :
						curSql = "UPDATE mesos01h SET hold_yn='"+holdyn+"' WHERE os_odno='"+holdno+"'";
						db.ExecuteNonQuery(curSql);
						break;
					case "OD" :
						curSql = "UPDATE mesod01h SET hold_yn='"+holdyn+"' WHERE od_serno='"+holdno+"'";
						db.ExecuteNonQuery(curSql);
						break;
					// SC keys its table on od_serno, the same column as the OD case, but it
					// updates messc01h.
					case "SC" :
						curSql = "UPDATE messc01h SET hold_yn='"+holdyn+"' WHERE od_serno='"+holdno+"'";
						db.ExecuteNonQuery(curSql);
						break;
					case "CU" :
						curSql = "UPDATE mescusuh SET hold_yn='"+holdyn+"' WHERE cu_no='"+holdno+"'";
						db.ExecuteNonQuery(curSql);
						break;
				}
				// The hold record is saved inside the open transaction, after the flag update.
				dat = mholdh.SaveData(dat);
				db.SendParam[mholdh.TableName] = dat;
				// Commit is reached only after both the update and SaveData succeed.
				db.Commit();

			}
			catch(Exception ex)
			{
				// Undoes whatever part of the update or save already ran before the error is
				// logged.
				db.Rollback();
				db.OnDBAccessErrorLog("HOLDH_SaveData",ex,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion
		#region HOLDH_Delete
		/// <summary>
		/// Deletes through mesholdh with no arguments and logs any failure to LoggedError.EventLog.
		/// </summary>
		public ExchData HOLDH_Delete(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			try
			{
				mesholdh mholdh = new mesholdh(db);
				
				mholdh.Delete();
			}
			catch(Exception ex)
			{
				LoggedError.EventLog(ex);
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion

		#region Image Pb file

		/// <summary>
		/// Reads image rows and returns them under mpbimage.TableName, with no error handling.
		/// </summary>
		public ExchData IMAGE_GetData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			mespbimage mpbimage = new mespbimage(db);
			
			ExchTable dat = mpbimage.GetData();
			db.SendParam[mpbimage.TableName] = dat;
			db.Close();
			return db.SendParam;
		}
		#endregion
		#region IMAGE_SaveData
		/// <summary>
		/// SaveData takes no table argument, so it works from the mespbimage built on this
		/// DbAccess. The result is returned under mpbimage.TableName.
		/// </summary>
		public ExchData IMAGE_SaveData(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			try
			{
				mespbimage mpbimage = new mespbimage(db);
				ExchTable dat = mpbimage.SaveData();
				db.SendParam[mpbimage.TableName] = dat;

			}
			catch(Exception ex)
			{
				db.OnDBAccessErrorLog("IMAGE_SaveData",ex,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion
		#region IMAGE_Delete
		/// <summary>
		/// Deletes through mespbimage with no arguments and logs failures to LoggedError.EventLog.
		/// </summary>
		public ExchData IMAGE_Delete(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);
			
			try
			{
				mespbimage mpbimage = new mespbimage(db);
				
				mpbimage.Delete();
			}
			catch(Exception ex)
			{
				LoggedError.EventLog(ex);
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion

		#region QtyUnit
		/// <summary>
		/// Converts el_qty1 through Serverlib.QtyUnit for the given el_no, ch_no and ch_seq, and
		/// returns the result in db.SendParam under el_qty.
		/// </summary>
		public ExchData QtyUnit(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			string el_no  = Parameters.GetString("el_no");
			decimal el_qty1 = Parameters.GetDecimal("el_qty1");
			string ch_no  = Parameters.GetString("ch_no");
			string ch_seq = Parameters.GetString("ch_seq");

			decimal ElQty = 0m;
			try
			{
				ElQty = Serverlib.QtyUnit(db, el_no, el_qty1, ch_no, ch_seq);

			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("ODRTValue",e,"err");
			}
			finally
			{
				db.Close();
			}
			// Written after the finally block, so el_qty is present even when the conversion
			// failed; in that case it holds the initial 0.
			db.SendParam["el_qty"] = ElQty;
			return db.SendParam;
		}
		#endregion

		#region SeqReindex 
		/// <summary>
		/// Passes the table, its sequence column name and an ArrayList of sequences to
		/// Serverlib.SeqReindex. Nothing is added to the returned bag, so success shows only as the
		/// absence of a logged error.
		/// </summary>
		public ExchData SeqReindex(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			string tabName = Parameters.GetString("tabName");
			string tabSeqno = Parameters.GetString("tabSeqno");
			ArrayList seqList = (ArrayList)Parameters["seqList"];

			try
			{
				Serverlib.SeqReindex(db,tabName,tabSeqno,seqList);

			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("SeqReindex",e,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion

		#region ClsdCheck
		/// <summary>
		/// Runs the check on the shared Common.Instance with this call's DbAccess. Its outcome
		/// reaches the caller only through whatever it leaves in db.SendParam, and any error is
		/// logged.
		/// </summary>
		public ExchData CheckClsd(ExchData Parameters)
		{
			DbAccess db = this.InitilizeParam(Parameters);

			string hdSysid = Parameters.GetString("sys_id");
			string hdSysdate = Parameters.GetString("sys_date");

			try
			{
				Common.Instance.CheckClsd(db, hdSysid, hdSysdate);

			}
			catch(Exception e)
			{
				db.OnDBAccessErrorLog("CheckClsd",e,"err");
			}
			finally
			{
				db.Close();
			}
			return db.SendParam;
		}
		#endregion
	}//End of Class AppProxy
}//End of namespace Obdalin.APCommon
