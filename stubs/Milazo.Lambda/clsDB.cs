// Replacement of the maker's support library, written from its callers: a PostgreSQL connection
// through Npgsql. The connection string of a DB name is the item of that name in Lambda.DB.conf
// in the program's folder.
using System;
using System.Data;
using System.IO;
using Milazo.Lambda;
using Npgsql;

namespace Milazo.LambdaDB
{
    public class clsDB
    {
        public clsDB(String DBName)
        {
            myDBName_ = DBName;
        }

        public clsRet xDBOpen()
        {
            clsRet vRet = new clsRet();
            try
            {
                clsSettingFileHandler vSettings = new clsSettingFileHandler();
                vSettings.xLoad(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lambda.DB.conf"));
                myConnection_ = new NpgsqlConnection(vSettings.xGetItem(myDBName_));
                myConnection_.Open();
            }
            catch (Exception ex)
            {
                vRet.xSetError(ex.Message);
            }
            return vRet;
        }

        /// <summary>
        /// The tables of the current schema whose names start with Filter ("" gives all), in the
        /// column テーブル名.
        /// </summary>
        public clsRet xGetTableList(String Filter)
        {
            clsRet vRet = new clsRet();
            try
            {
                NpgsqlCommand vCmd = new NpgsqlCommand("select table_name as \"テーブル名\" from information_schema.tables where table_schema = current_schema() and table_type = 'BASE TABLE' and table_name like @filter order by table_name", myConnection_);
                vCmd.Parameters.AddWithValue("filter", Filter + "%");
                DataTable vTables = new DataTable();
                using (NpgsqlDataReader vReader = vCmd.ExecuteReader())
                {
                    vTables.Load(vReader);
                }
                vRet.xAddDataTable(vTables);
            }
            catch (Exception ex)
            {
                vRet.xSetError(ex.Message);
            }
            return vRet;
        }

        public clsRet xReaderOpen(String SQL)
        {
            clsRet vRet = new clsRet();
            try
            {
                myReader_ = new NpgsqlCommand(SQL, myConnection_).ExecuteReader();
            }
            catch (Exception ex)
            {
                vRet.xSetError(ex.Message);
            }
            return vRet;
        }

        /// <summary>
        /// One row a call, as xGetDataTable(0), with the return value EOF "False"; past the last
        /// row EOF is "True".
        /// </summary>
        public clsRet xReaderRead()
        {
            clsRet vRet = new clsRet();
            try
            {
                if (myReader_.Read())
                {
                    DataTable vRow = new DataTable();
                    Object[] vValues = new Object[myReader_.FieldCount];
                    for (Int32 i = 0; i < myReader_.FieldCount; i++)
                    {
                        vRow.Columns.Add(myReader_.GetName(i), typeof(Object));
                    }
                    myReader_.GetValues(vValues);
                    vRow.Rows.Add(vValues);
                    vRet.xAddDataTable(vRow);
                    vRet.xSetReturn("EOF", "False");
                }
                else
                {
                    vRet.xSetReturn("EOF", "True");
                }
            }
            catch (Exception ex)
            {
                vRet.xSetError(ex.Message);
            }
            return vRet;
        }

        public clsRet xDBClose()
        {
            clsRet vRet = new clsRet();
            if (myReader_ != null) myReader_.Close();
            if (myConnection_ != null) myConnection_.Close();
            return vRet;
        }

        private String myDBName_ = "";
        private NpgsqlConnection myConnection_ = null;
        private NpgsqlDataReader myReader_ = null;
    }
}
