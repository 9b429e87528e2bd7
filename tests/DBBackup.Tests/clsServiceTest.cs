/*
 * Runs DBBackupService.exe as a daemon under mono-service. Its pid goes into a lock file, and its
 * event log is written as files under myEventDir_. Each test writes DBBackup.conf with 起動時刻 set to
 * the current minute, starts the service, and waits on DBBackup.log or the event files. Then it
 * kills the process by its pid. The constructor keeps the original DBBackup.conf; Dispose restores
 * it, or deletes the test's file when there was none.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Milazo.Lambda;
using Xunit;

namespace Milazo.LambdaDB.DBBackup.Tests
{
    /// <summary>
    /// The service under mono-service, started from the programs' folder as the README's command
    /// does. DBBackup.conf is put back afterwards.
    /// </summary>
    public class clsServiceTest : IDisposable
    {
        public clsServiceTest()
        {
            mySettings_ = File.Exists(mySettingsFile_) ? File.ReadAllBytes(mySettingsFile_) : null;
        }

        public void Dispose()
        {
            File.Delete(mySettingsFile_);
            if (mySettings_ != null) File.WriteAllBytes(mySettingsFile_, mySettings_);
        }

        [Fact]
        public void xStartsTheBackupAtItsTimeAndStoppingKillsIt()
        {
            // The view makes the run last long enough to be stopped.
            clsTestEnv.xSql("create or replace view slow as select 1 as s from pg_sleep(8)");
            // DayOfWeek counts from Sunday as 0, so on a Tuesday only "2" is written.
            _WriteSettings(Convert.ToInt32(DateTime.Now.DayOfWeek).ToString(), "App.slow");
            Int64 vLogStart = clsTestEnv.xLogLength();

            _Start();
            try
            {
                // Waits up to 40 seconds for the backup of the view to begin.
                Assert.True(clsTestEnv.xWaitFor(() => clsTestEnv.xLogSince(vLogStart).Contains("App.slowのバックアップを開始します。"), 40));
            }
            finally
            {
                // In finally, so the daemon is killed even when the wait fails.
                _Stop();
            }
            // Ten seconds outlast the view's 8-second sleep. A backup that went on after the stop
            // would have logged its end line by now.
            Thread.Sleep(10000);

            Assert.DoesNotContain("▲ DBBackupが", clsTestEnv.xLogSince(vLogStart));
            // The event files show the backup started, stopped, and the service ended.
            String vEvents = _Events();
            Assert.Contains("DBBackupを起動しました。", vEvents);
            Assert.Contains("DBBackupを停止しました。", vEvents);
            Assert.Contains("LambdaDBBackupServiceを終了しました。", vEvents);
        }

        [Fact]
        public void xDoesNotStartOnADayThatIsNotSet()
        {
            Int32 vToday = Convert.ToInt32(DateTime.Now.DayOfWeek);
            // Every day but today; on a Wednesday, 3, this gives "0;1;2;4;5;6".
            _WriteSettings(String.Join(";", Enumerable.Range(0, 7).Where(d => d != vToday)), "App.*");
            Int64 vLogStart = clsTestEnv.xLogLength();

            _Start();
            try
            {
                // After the service starts, 3 more seconds pass inside the minute of 起動時刻.
                Assert.True(clsTestEnv.xWaitFor(() => _Events().Contains("LambdaDBBackupServiceを起動しました。"), 40));
                Thread.Sleep(3000);
            }
            finally
            {
                _Stop();
            }

            Assert.DoesNotContain("DBBackupを起動しました。", _Events());
            // The log gains no lines at all.
            Assert.Equal("", clsTestEnv.xLogSince(vLogStart));
        }

        /// <summary>
        /// 起動時刻 is this minute, with time left in it for the service to start.
        /// </summary>
        private void _WriteSettings(String RunDays, String Tables)
        {
            while (DateTime.Now.Second > 45) Thread.Sleep(1000);
            // Reached with at least 15 seconds left in the minute, as the loop above waits out
            // seconds 46 to 59.
            clsSettingFileHandler vSettings = new clsSettingFileHandler();
            vSettings.xCreate();
            vSettings.xSetItem("BackupDirName", clsTestEnv.xNewDir());
            vSettings.xSetItem("TempDirName", clsTestEnv.xNewDir());
            vSettings.xSetItem("BackupTableNames", Tables);
            vSettings.xSetItem("起動曜日", RunDays);
            vSettings.xSetItem("起動時刻", DateTime.Now.ToString("HH:mm"));
            vSettings.xSave(mySettingsFile_);
        }

        private void _Start()
        {
            // -d sets the working folder and -l the lock file. mono-service returns once the
            // daemon is started, so the wait below is for the lock file.
            ProcessStartInfo vInfo = new ProcessStartInfo("mono-service", "-d:" + clsTestEnv.xDir + " -l:" + myLockFile_ + " DBBackupService.exe");
            vInfo.UseShellExecute = false;
            // Makes mono's EventLog write entries as files under myEventDir_, which _Events reads.
            vInfo.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + myEventDir_;
            Process.Start(vInfo).WaitForExit();
            Assert.True(clsTestEnv.xWaitFor(() => File.Exists(myLockFile_), 20));
        }

        private void _Stop()
        {
            Int32 vPid = Int32.Parse(File.ReadAllText(myLockFile_).Trim());
            // kill sends SIGTERM, which mono-service turns into a stop of the service, so its stop
            // handling logs events.
            Process.Start("kill", vPid.ToString()).WaitForExit();
            // Waits up to 20 seconds for the process to vanish from /proc; the result is not
            // checked.
            clsTestEnv.xWaitFor(() => Directory.Exists("/proc/" + vPid) == false, 20);
        }

        private String _Events()
        {
            // The text of every event file, joined together.
            return String.Concat(Directory.GetFiles(myEventDir_, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        private String mySettingsFile_ = Path.Combine(clsTestEnv.xDir, "DBBackup.conf");
        private Byte[] mySettings_;
        /// <summary>
        /// Each instance gets its own event folder and lock file folder.
        /// </summary>
        private String myEventDir_ = clsTestEnv.xNewDir();
        private String myLockFile_ = Path.Combine(clsTestEnv.xNewDir(), "service.lock");
    }
}
