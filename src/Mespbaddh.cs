/*
 * Binds TableBase to table mespbaddh with key code_no, code_key and ad_oseq, and adds AddrDataGet.
 * That method loads rows for one code_no and code_key pair, positioned on ad_oseq by a move
 * method.
 */
using System;
using System.Data;
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    internal class mespbaddh : TableBase
	{
		/// <summary>
		/// 用于修改进存储地址代码表（mespbaddh)的类
		/// </summary>
		/// <param name="odb"></param>
		public mespbaddh(DbAccess odb) : base(odb)
		{
			base.TableName = "mespbaddh";
			TableKeys      = "code_no,code_key,ad_oseq";
		}
		/// <summary>
		/// 根据条件获取数据
		/// </summary>
		/// <param name="CodeNo"></param>
		/// <param name="CodeKey"></param>
		/// <param name="ad_oseq"></param>
		/// <param name="LoadMethod"></param>
		/// <returns></returns>
		public ExchData AddrDataGet(string CodeNo,string CodeKey,string ad_oseq,TagDBMoveMethod LoadMethod)
		{
			string sql = "select * from mespbaddh "+
				" where code_no='"+(CodeNo ?? "").Replace("'", "''")+"'"+
				"   and code_key='"+(CodeKey ?? "").Replace("'", "''")+"'";
			SqlSplit ss = new SqlSplit(this.odb.DbType);
			ss.SqlSelect = sql;
			// SqlSplit adds the ad_oseq condition that LoadMethod selects to the quoted base
			// query; the same LoadMethod is passed on to ExecuteExchTable.
			ss.AddWhereForMove("ad_oseq",ad_oseq,LoadMethod);
			sql = ss.SqlStr;
			ExchTable et = odb.ExecuteExchTable(base.TableName,this.TableKeys,sql,LoadMethod);
			// The table is stored under mespbaddh, and the whole SendParam is returned.
			odb.SendParam[base.TableName] = et;
			return odb.SendParam;
		}
	}
}
