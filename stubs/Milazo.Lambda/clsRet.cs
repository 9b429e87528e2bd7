// Replacement of the maker's support library, written from its callers: the result of a call,
// with its error flag and message, its DataTables and its named return values.
using System;
using System.Collections.Generic;
using System.Data;

namespace Milazo.Lambda
{
    public class clsRet
    {
        public Boolean xIsError
        {
            get
            {
                return myIsError_;
            }
        }

        public void xSetError(String Message)
        {
            myIsError_ = true;
            myMessage_ = Message;
        }

        public String xGetMessage()
        {
            return myMessage_;
        }

        public DataTable xGetDataTable(Int32 Index)
        {
            return myDataTables_[Index];
        }

        public String xGetReturn(String Name)
        {
            return myReturns_[Name];
        }

        internal void xAddDataTable(DataTable Table)
        {
            myDataTables_.Add(Table);
        }

        internal void xSetReturn(String Name, String Value)
        {
            myReturns_[Name] = Value;
        }

        private Boolean myIsError_ = false;
        private String myMessage_ = "";
        private List<DataTable> myDataTables_ = new List<DataTable>();
        private Dictionary<String, String> myReturns_ = new Dictionary<String, String>();
    }
}
