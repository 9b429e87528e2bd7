/*
 * Runs the backup in this process through clsDBBackupStartup.Main, after setting the static
 * folders and table list of clsDBBackupInfo, then checks the result. It checks the zip left in the
 * backup folder, the emptied work folder and the lines that the run added to the shared
 * DBBackup.log. Each test notes the log's length first, so xLogSince returns only that run's
 * lines. The last test starts DBBackup.exe as a process of its own, with its own DBBackup.conf,
 * because settings loaded once cannot be changed within this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Milazo.Lambda;
using Xunit;

namespace Milazo.LambdaDB.DBBackup.Tests
{
    public class clsBackupTest
    {
        [Fact]
        public void xBackupZipsEveryTableAndDeletesTheWorkFolder()
        {
            // Recreating t1 and t2 gives every run the same known rows.
            clsTestEnv.xSql("drop table if exists t1, t2; create table t1 (id int, memo text); create table t2 (code text)");
            // The memo holds a tab, a LF, a CRLF and a CR, passed as @p0 so they reach the table
            // as they are.
            clsTestEnv.xSql("insert into t1 values (1, @p0), (2, null)", "a\tb\nc\r\nd\re");
            clsTestEnv.xSql("insert into t2 values ('x')");
            String vBackupDir = clsTestEnv.xNewDir();
            String vTempDir = clsTestEnv.xNewDir();
            clsDBBackupInfo.xBackupDirName = vBackupDir;
            clsDBBackupInfo.xTempDirName = vTempDir;
            // A table that doesn't exist is skipped, and the others are still backed up.
            clsDBBackupInfo.xBackupTableNames = new String[] { "App.nosuch", "App.*" };
            Int64 vLogStart = clsTestEnv.xLogLength();

            // The assertions below need the backup to be over when Main returns.
            clsDBBackupStartup.Main(new String[0]);

            // Exactly one zip per run, named with the DBBackup_ prefix.
            String[] vZips = Directory.GetFiles(vBackupDir, "DBBackup_*.zip");
            Assert.Single(vZips);
            // The work folder is emptied once the zip is written.
            Assert.Empty(Directory.GetFileSystemEntries(vTempDir));
            using (ZipArchive vZip = ZipFile.OpenRead(vZips[0]))
            {
                // Rows are lines and columns are tab-separated; a tab inside a value becomes
                // #!開始t終了!#, and all three line breaks become #!開始rn終了!#. So "a\tb\nc\r\nd\re"
                // turns into the marked text above. The null in row 2 gives an empty field, "2\t".
                Assert.Equal("1\ta#!開始t終了!#b#!開始rn終了!#c#!開始rn終了!#d#!開始rn終了!#e" + Environment.NewLine + "2\t" + Environment.NewLine, _ReadEntry(vZip, "App.t1"));
                Assert.Equal("x" + Environment.NewLine, _ReadEntry(vZip, "App.t2"));
                Assert.Null(vZip.GetEntry("App.nosuch"));
            }
            String vLog = clsTestEnv.xLogSince(vLogStart);
            // The log gives the row count of each table, 2 for t1.
            Assert.Contains("App.t1をバックアップしました。処理件数：2件", vLog);
            Assert.Contains("▲ DBBackupが正常終了しました。", vLog);
        }

        [Fact]
        public void xMissingBackupFolderEndsTheRunAbnormally()
        {
            // A folder that is never created.
            String vBackupDir = Path.Combine(clsTestEnv.xNewDir(), "missing");
            String vTempDir = clsTestEnv.xNewDir();
            clsDBBackupInfo.xBackupDirName = vBackupDir;
            clsDBBackupInfo.xTempDirName = vTempDir;
            clsDBBackupInfo.xBackupTableNames = new String[] { "App.*" };
            Int64 vLogStart = clsTestEnv.xLogLength();

            clsDBBackupStartup.Main(new String[0]);

            String vLog = clsTestEnv.xLogSince(vLogStart);
            Assert.Contains("バックアップディレクトリが存在しません。", vLog);
            Assert.Contains("▲ DBBackupが異常終了しました。", vLog);
            // The run doesn't create the missing backup folder.
            Assert.False(Directory.Exists(vBackupDir));
            // The work folder is left empty even on this failure.
            Assert.Empty(Directory.GetFileSystemEntries(vTempDir));
        }

        [Fact]
        public void xFailedCompressionEndsTheRunAbnormally()
        {
            // No file can be created in /proc, so the zip can't be written there.
            clsDBBackupInfo.xBackupDirName = "/proc";
            clsDBBackupInfo.xTempDirName = clsTestEnv.xNewDir();
            clsDBBackupInfo.xBackupTableNames = new String[] { "App.*" };
            Int64 vLogStart = clsTestEnv.xLogLength();

            clsDBBackupStartup.Main(new String[0]);

            String vLog = clsTestEnv.xLogSince(vLogStart);
            // The error from writing the zip is logged, and the run ends abnormally.
            Assert.Contains("圧縮に失敗しました。", vLog);
            Assert.Contains("▲ DBBackupが異常終了しました。", vLog);
        }

        /// <summary>
        /// A DBBackup.conf that lacks an item is logged as an error, and the run goes on (in a
        /// process of its own, since the settings are loaded once a process).
        /// </summary>
        [Fact]
        public void xSettingsThatLackAnItemAreLogged()
        {
            // A fresh folder with only the program and its library, so the copied exe reads this
            // DBBackup.conf and writes its own DBBackup.log.
            String vDir = clsTestEnv.xNewDir();
            File.Copy(Path.Combine(clsTestEnv.xDir, "DBBackup.exe"), Path.Combine(vDir, "DBBackup.exe"));
            File.Copy(Path.Combine(clsTestEnv.xDir, "Milazo.Lambda.dll"), Path.Combine(vDir, "Milazo.Lambda.dll"));
            clsSettingFileHandler vSettings = new clsSettingFileHandler();
            vSettings.xCreate();
            // 起動時刻 is left out on purpose, and the backup folder doesn't exist.
            vSettings.xSetItem("BackupDirName", Path.Combine(vDir, "missing"));
            vSettings.xSetItem("TempDirName", vDir);
            vSettings.xSetItem("BackupTableNames", "App.*");
            vSettings.xSetItem("起動曜日", "0;1;2;3;4;5;6");
            vSettings.xSave(Path.Combine(vDir, "DBBackup.conf"));

            // mono runs the exe with vDir as its working folder.
            Process vProcess = Process.Start(new ProcessStartInfo("mono", "DBBackup.exe") { WorkingDirectory = vDir, UseShellExecute = false });
            // The child gets at most 60 seconds.
            Assert.True(vProcess.WaitForExit(60000));

            // Exit code 0 even though the run ended abnormally.
            Assert.Equal(0, vProcess.ExitCode);
            String vLog = File.ReadAllText(Path.Combine(vDir, "DBBackup.log"));
            // The log line gives the caller, a tab and the message that names the missing item.
            Assert.Contains("clsDBBackupInfo._Load\t設定項目がありません。(起動時刻)", vLog);
            Assert.Contains("▲ DBBackupが異常終了しました。", vLog);
        }

        /// <summary>
        /// Reads a whole entry as text; a missing entry makes GetEntry return null, so the test
        /// fails with an exception.
        /// </summary>
        private static String _ReadEntry(ZipArchive Zip, String Name)
        {
            using (StreamReader vReader = new StreamReader(Zip.GetEntry(Name).Open()))
            {
                return vReader.ReadToEnd();
            }
        }
    }
}
