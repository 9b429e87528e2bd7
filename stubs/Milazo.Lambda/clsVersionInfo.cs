// Replacement of the maker's support library, written from its callers: the version of the
// program that an enmSystemID names, read from that program's file in this program's folder.
using System;
using System.IO;
using System.Reflection;

namespace Milazo.Lambda
{
    public enum enmSystemID
    {
        DBBackupClient
    }

    public class clsVersionInfo
    {
        public static Version xGetVersion(enmSystemID SystemID)
        {
            return AssemblyName.GetAssemblyName(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SystemID.ToString() + ".exe")).Version;
        }
    }
}
