/*
 * Binds TableBase to table messys16h, whose rows are keyed by sys_id, sys_code, sys_yy and sys_mm.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
	internal class messys16h : TableBase
	{
		/// <summary>
		/// 用于修改人员账户信息的类
		/// </summary>
		/// <param name="odb"></param>
		public messys16h(DbAccess odb) : base(odb)
		{
            base.TableName ="messys16h";
            TableKeys = "sys_id,sys_code,sys_yy,sys_mm";
		}
	}
}
