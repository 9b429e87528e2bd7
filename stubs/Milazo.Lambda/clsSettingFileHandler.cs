// Replacement of the maker's support library, written from its callers: a settings file holding
// the items as a table (設定名, 設定値), read and written as the DataTable's XML.
using System;
using System.Data;

namespace Milazo.Lambda
{
    public class clsSettingFileHandler
    {
        public void xCreate()
        {
            myData_ = new DataTable("Setting");
            myData_.Columns.Add("設定名");
            myData_.Columns.Add("設定値");
        }

        /// <summary>
        /// Returns false when the file can't be loaded; the path is still kept for xSave().
        /// </summary>
        public Boolean xLoad(String FilePath)
        {
            myFilePath_ = FilePath;
            xCreate();
            try
            {
                myData_.ReadXml(FilePath);
                return true;
            }
            catch (Exception)
            {
                xCreate();
                return false;
            }
        }

        public Boolean xSave(String FilePath)
        {
            myFilePath_ = FilePath;
            return xSave();
        }

        public Boolean xSave()
        {
            try
            {
                myData_.WriteXml(myFilePath_);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// An item that the file lacks is an error.
        /// </summary>
        public String xGetItem(String Name)
        {
            DataRow vRow = _FindItem(Name);
            if (vRow == null)
            {
                throw new ArgumentException("設定項目がありません。(" + Name + ")");
            }
            return vRow["設定値"].ToString();
        }

        public void xSetItem(String Name, String Value)
        {
            DataRow vRow = _FindItem(Name);
            if (vRow == null)
            {
                myData_.Rows.Add(Name, Value);
            }
            else
            {
                vRow["設定値"] = Value;
            }
        }

        public DataTable xGetData()
        {
            return myData_;
        }

        public void xSetData(DataTable Data)
        {
            myData_ = Data;
        }

        private DataRow _FindItem(String Name)
        {
            foreach (DataRow vRow in myData_.Rows)
            {
                if (vRow["設定名"].ToString() == Name)
                {
                    return vRow;
                }
            }
            return null;
        }

        private DataTable myData_ = null;
        private String myFilePath_ = "";
    }
}
