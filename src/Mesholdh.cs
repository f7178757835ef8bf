/*
 * Binds the generic TableBase operations to table mesholdh, keyed by hold code, number, date and
 * time, with hold_code and hold_no as TableHKey.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    internal class mesholdh : TableBase
	{
		/// <summary>
		/// 用于修改锁定表(mesholdh)的类
		/// </summary>
		/// <param name="odb"></param>
		public mesholdh(DbAccess odb) : base(odb)
		{
			base.TableName   = "mesholdh";
			TableKeys        = "hold_code,hold_no,hold_date,hold_time";
            TableHKey = "hold_code,hold_no";
		}
	}
}
