/*
 * Two TableBase bindings: messys05h is keyed by role_no alone, and messys06h extends that key with
 * modul_no and prog_no.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    internal class messys05h : TableBase
	{
		/// <summary>
		/// 用于修改人员角色程序权限关系的类
		/// </summary>
		/// <param name="odb"></param>
		public messys05h(DbAccess odb):base(odb)
		{
            base.TableName = "messys05h";
            TableKeys = "role_no";
		}
	}

    internal class messys06h : TableBase
    {
        /// <summary>
        /// 用于修改人员角色程序权限关系的说细哦类
        /// </summary>
        /// <param name="odb"></param>
        public messys06h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys06h";
            TableKeys = "role_no,modul_no,prog_no";
        }
    }
}
