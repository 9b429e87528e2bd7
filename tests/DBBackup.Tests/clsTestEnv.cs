using System;
using System.IO;
using System.Text;
using System.Threading;
using Milazo.Lambda;
using Npgsql;
using Xunit;

// The tests share the build folder's DBBackup.conf, DBBackup.log and Lambda.DB.conf, as the programs do.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milazo.LambdaDB.DBBackup.Tests
{
    /// <summary>
    /// The test folder, which holds the three programs as the build folder does, and the App database.
    /// </summary>
    internal static class clsTestEnv
    {
        public static readonly String xDir = AppDomain.CurrentDomain.BaseDirectory;

        public static String xNewDir()
        {
            String vDir = Path.Combine(Path.GetTempPath(), "DBBackupTest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(vDir);
            return vDir;
        }

        /// <summary>
        /// Runs SQL on the App database of Lambda.DB.conf, with Values as @p0, @p1, ...
        /// </summary>
        public static void xSql(String SQL, params Object[] Values)
        {
            clsSettingFileHandler vSettings = new clsSettingFileHandler();
            vSettings.xLoad(Path.Combine(xDir, "Lambda.DB.conf"));
            using (NpgsqlConnection vConnection = new NpgsqlConnection(vSettings.xGetItem("App")))
            {
                vConnection.Open();
                NpgsqlCommand vCmd = new NpgsqlCommand(SQL, vConnection);
                for (Int32 i = 0; i < Values.Length; i++)
                {
                    vCmd.Parameters.AddWithValue("p" + i, Values[i]);
                }
                vCmd.ExecuteNonQuery();
            }
        }

        public static Int64 xLogLength()
        {
            FileInfo vLog = new FileInfo(Path.Combine(xDir, "DBBackup.log"));
            return vLog.Exists ? vLog.Length : 0;
        }

        public static String xLogSince(Int64 Offset)
        {
            String vLog = Path.Combine(xDir, "DBBackup.log");
            if (File.Exists(vLog) == false) return "";
            Byte[] vBytes = File.ReadAllBytes(vLog);
            return Encoding.UTF8.GetString(vBytes, (Int32)Offset, vBytes.Length - (Int32)Offset);
        }

        public static Boolean xWaitFor(Func<Boolean> Condition, Int32 Seconds)
        {
            DateTime vEnd = DateTime.Now.AddSeconds(Seconds);
            while (Condition() == false)
            {
                if (DateTime.Now > vEnd) return false;
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
