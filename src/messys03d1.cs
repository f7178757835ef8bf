/*
 * Binds table messys03d1 to TableBase with four key columns; TableHKey reuses only prog_no, the
 * first.
 */
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    class messys03d1 : TableBase
    {
        public messys03d1(DbAccess odb)
            : base(odb)
        {
            TableName = "messys03d1";
            TableKeys = "prog_no,form_no,obj_no,col_index";
            TableHKey = "prog_no";
        }
    }
}
