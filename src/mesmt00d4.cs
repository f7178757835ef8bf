/*
 * Binds table mesmt00d4 to TableBase with six key columns; TableHKey reuses the first three.
 */
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    class mesmt00d4 : TableBase
    {
        public mesmt00d4(DbAccess odb)
            : base(odb)
        {
            TableName = "mesmt00d4";
            TableKeys = "mt_asid,mt_asno,mt_seq,mt_area,bin_no,lot_no";
            TableHKey = "mt_asid,mt_asno,mt_seq";
        }
    }
}
