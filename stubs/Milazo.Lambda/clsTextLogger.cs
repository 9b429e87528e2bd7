// Replacement of the maker's support library, written from its callers: appends one dated line
// with the caller and the message to the given log file.
using System;
using System.IO;

namespace Milazo.Lambda
{
    public class clsTextLogger
    {
        public static void xWriteTextLog(String LogFile, String Caller, String Message)
        {
            lock (myLock_)
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + Caller + "\t" + Message + Environment.NewLine);
            }
        }

        private static readonly Object myLock_ = new Object();
    }
}
