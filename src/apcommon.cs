/*
 * Ties database tables to TableBase by giving each one a small subclass whose constructor sets
 * TableName and a comma-separated TableKeys list, and sometimes a TableHKey list. messys14h also
 * hooks TableBase's schema and row events to add three text columns and fill them, row by row,
 * with values looked up in messys17h. mespbfile and mespbrem add a query that loads the rows
 * matching a code_no and code_key pair. That query puts the result into the shared odb.SendParam
 * under the table name and returns that collection.
 */
using System;
using Obdalin.DBAccess;
using Obdalin.Framework;
using System.Data;

namespace Obdalin.APCommon
{
    internal class messys12d1 : TableBase
    {
        public messys12d1(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys12d1";
            base.TableKeys = "tab_name,fld_name";

        }
    }
    //[换程序表]
    
    internal class messys10h : TableBase
    {
        public messys10h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys10h";
            base.TableKeys = "pb_no";
        }
    }
    //[用户权限表]
    
    internal class mespbimage : TableBase
    {
        public mespbimage(DbAccess odb)
            : base(odb)
        {
            base.TableName = "mespbimage";
            base.TableKeys = "code_no,code_key,code_seq";
            // TableHKey is the first two of the three TableKeys columns, leaving code_seq out.
            base.TableHKey = "code_no,code_key";
        }
    }
    
    //[ 报批表头 ]
    
    
    internal class messys12h : TableBase
    {
        public messys12h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys12h";
            base.TableKeys = "tab_name";

        }
    }
    //[数据库换表表]
    internal class messys01h : TableBase
    {
        public messys01h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys01h";
            base.TableKeys = "modul_no";

        }
    }
    //[模块表]
    internal class messys02h : TableBase
    {
        public messys02h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys02h";
            base.TableKeys = "prog_no";

        }
    }
    //[程序表]
    internal class messys14h : TableBase
    {
        public messys14h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys14h";
            base.TableKeys = "sys_id,sys_code";

            // Here TableHKey holds the same two columns as TableKeys.
            base.TableHKey = "sys_id,sys_code";
            // The two handlers work as a pair: TableSchema adds the r_ columns that TableRowPack
            // writes to. A row whose table never went through the schema handler makes those
            // assignments throw for a missing column.
            base.TableRowPack += new TableRowPackEventHander(TableBase_TableRowPack);
            base.TableSchema += new TableSchemaEventHander(TableBase_TableSchema);
        }
        private void TableBase_TableSchema(object sender, ExchTable dt)
        {
            // A null table leaves the schema unchanged.
            if (dt != null)
            {
                ///查询字段
                //r_sys_type = 11  //收付类型
                DataColumn dc = new DataColumn("r_sys_type", Type.GetType("System.String"));
                // Each added column is typed string, the same as typeof(string).
                dt.DataTable.Columns.Add(dc);

                //r_sys_rate1 = 313 
                dc = new DataColumn("r_sys_rate1", Type.GetType("System.String"));
                dt.DataTable.Columns.Add(dc);

                //r_sys_rate2 = 313 
                dc = new DataColumn("r_sys_rate2", Type.GetType("System.String"));
                dt.DataTable.Columns.Add(dc);

            }
        }
        private void TableBase_TableRowPack(object sender, DataRow dr)
        {
            if (dr != null)
            {
                ///查询字段
                //r_sys_type  11  //收付类型
                string sys_type = dr["sys_type"].ToString().Replace("'", "''");
                IDataReader idr;
                idr = odb.ExecuteReaderFast("select enmvalue from messys17h " +
                    "Where enmkey='enmsys_yid' and enmcode='" + sys_type + "'");
                // Only the first matching row is read. With no match, r_sys_type keeps whatever it
                // held before, which is DBNull for a freshly added column.
                if (idr.Read())
                {
                    dr["r_sys_type"] = idr.GetValue(0);
                }
                // The reader is closed before the same variable takes the next query's reader.
                idr.Close();
                idr.Dispose();


                //r_sys_rate 313  //报价方式
                string sys_rate1 = dr["sys_rate1"].ToString().Replace("'", "''");
                // Both rate columns are looked up under the same enmkey, enmsys_rate.
                idr = odb.ExecuteReaderFast("select enmvalue from messys17h " +
                    "Where enmkey='enmsys_rate' and enmcode='" + sys_rate1 + "'");
                if (idr.Read())
                {
                    dr["r_sys_rate1"] = idr.GetValue(0);
                }
                idr.Close();
                idr.Dispose();

                //r_sys_rate 313  //报价方式
                string sys_rate2 = dr["sys_rate2"].ToString().Replace("'", "''");
                // Same lookup as the one above, applied to sys_rate2.
                idr = odb.ExecuteReaderFast("select enmvalue from messys17h " +
                    "Where enmkey='enmsys_rate' and enmcode='" + sys_rate2 + "'");
                if (idr.Read())
                {
                    dr["r_sys_rate2"] = idr.GetValue(0);
                }
                idr.Close();
                idr.Dispose();
            }
        }
    }
    //[系统表]
    internal class messys03h : TableBase
    {
        public messys03h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys03h";
            base.TableKeys = "prog_no,obj_ty,obj_bo";

            // The header key is only prog_no, the first of the three key columns.
            base.TableHKey = "prog_no";
        }
    }
    
    //[差错表] 
    internal class mespbfile : TableBase
    {
        public mespbfile(DbAccess odb)
            : base(odb)
        {
            base.TableName = "mespbfile";
            base.TableKeys = "code_no,code_key,file_name";
        }

        /// <summary>
        /// A null CodeNo or CodeKey is treated as an empty string. The result is stored in the
        /// shared SendParam under "mespbfile", so a later call replaces an earlier one's entry.
        /// </summary>
        public ExchData FilesDataGet(string CodeNo, string CodeKey)
        {
            string sql;
            ExchTable et;
            sql = " select * from mespbfile "+
                " where code_no='" + (CodeNo ?? "").Replace("'", "''") + "'   and code_key='" + (CodeKey ?? "").Replace("'", "''") + "'";
            et = odb.ExecuteExchTable(base.TableName, TableKeys, sql);
            // Callers get the whole SendParam collection back, including entries other tables
            // placed there.
            odb.SendParam[TableName] = et;
            return odb.SendParam;
        }
    }

    //[年月系统号表]
    internal class messys15h : TableBase
    {
        public messys15h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys15h";
            base.TableKeys = "sys_id,sys_code,sys_yy";

        }
    }
    //[用户表]
    internal class messys04h : TableBase
    {
        public messys04h(DbAccess odb)
            : base(odb)
        {
            base.TableName = "messys04h";
            base.TableKeys = "user_no";
        }
    }
    //[用户表]
    
    internal class mespbrem : TableBase
    {
        public mespbrem(DbAccess odb)
            : base(odb)
        {
            base.TableName = "mespbrem";
            base.TableKeys = "code_no,code_key";
        }

        /// <summary>
        /// Works like mespbfile.FilesDataGet, but the FROM clause uses TableName, so the result
        /// lands under "mespbrem".
        /// </summary>
        public ExchData RemarkDataGet(string CodeNo, string CodeKey)
        {
            string sql;
            ExchTable et;
            sql = " select * from " + TableName +
                " where code_no='" + (CodeNo ?? "").Replace("'", "''") + "'   and code_key='" + (CodeKey ?? "").Replace("'", "''") + "'";
            et = odb.ExecuteExchTable(base.TableName, TableKeys, sql);
            odb.SendParam[TableName] = et;
            return odb.SendParam;
        }
    }
   //[报批说明表] 

}
