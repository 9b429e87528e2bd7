/*
 * Runs as a Windows service that launches DBBackup.exe from clsDBBackupInfo.xHomeDirName whenever
 * the clock's HH:mm equals clsDBBackupInfo.xRunTime on a weekday listed in
 * clsDBBackupInfo.xRunDays. OnStart sets the shared run flag and enables a timer whose first tick
 * turns the timer off and then polls the clock in a loop until the flag clears. OnStop kills any
 * referenced backup process, releases it and clears the flag. Service start and stop, and each
 * launch's success or failure, are written to the event log.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Timers;
using System.Threading;
using Milazo.Lambda;
using Milazo.LambdaDB.DBBackup;

namespace Milazo.LambdaDB.DBBackupService
{
    public class clsService : ServiceBase
    {
        /// <summary>
        /// Shared between the service thread and the timer's polling loop: true from OnStart until
        /// OnStop's finally, and the loop exits once it reads false.
        /// </summary>
        private bool myIsRun_;

        /// <summary>
        /// Most recently launched backup process; replaced on each launch and released in _OnStop.
        /// </summary>
        private Process myProcess_;
        private System.Timers.Timer myTimer_;

        private IContainer components;

        public clsService()
        {
            InitializeComponent();

            myTimer_ = new System.Timers.Timer();
            myTimer_.Enabled = false;
            // Not enabled until _OnStart; the short 100 ms interval just gets the polling loop
            // running soon after start.
            myTimer_.Interval = 100;
            myTimer_.Elapsed += new ElapsedEventHandler(myTimer__Elapsed);
        }

        protected override void OnStart(string[] args)
        {
            _OnStart(args);
        }

        protected override void OnStop()
        {
            _OnStop();
        }

        private void _OnStart(string[] args)
        {
            String Msg = "";

            // Set before enabling the timer so the polling loop's while condition is already true
            // when the first tick arrives.
            myIsRun_ = true;

            // タイマを開始する
            myTimer_.Enabled = true;

            // ＤＢバックアップＳＶＣ起動メッセージ
            Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
            Msg = Msg + "LambdaDBBackupServiceを起動しました。";
            EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Information);
        }

        private void _OnStop()
        {
            String Msg = "";

            if (!myIsRun_)
            {
                return;
            }

            try
            {

                if (myProcess_ != null)
                {
                    // Ends the child only while a reference is held; any exception from Kill is
                    // logged as a warning below and shutdown still completes in finally.
                    myProcess_.Kill();
                }

                // ＤＢバックアップ停止メッセージ
                Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                Msg = Msg + "DBBackupを停止しました。";
                EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                Msg = Msg + "DBBackupの停止に失敗しました。";
                Msg = Msg + e.Message + e.StackTrace;

                EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Warning);
            }
            finally
            {
                // Clearing the flag stops the polling loop, but only after its current sleep of up
                // to 70 s ends.
                myIsRun_ = false;

                // プロセス参照を解除する
                if (myProcess_ != null) myProcess_.Dispose();
                myProcess_ = null;

                // ＤＢバックアップＳＶＣ停止メッセージ
                Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                Msg = Msg + "LambdaDBBackupServiceを終了しました。";
                EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Information);
            }
        }

        private void myTimer__Elapsed(object sender, ElapsedEventArgs e)
        {
            // 二重処理抑止フラグを立てる
            myTimer_.Enabled = false;

            String Msg = "";

            DateTime RunTime;
            bool IsTime;
            int ii;

            while (myIsRun_)
            {
                RunTime = System.DateTime.Now;

                // 現在時刻が実行可時刻ならば実行曜日かどうかチェックする
                IsTime = false;
                // Matches only when the formatted minute equals xRunTime exactly, e.g. a run time
                // of "02:30" matches any second from 02:30:00 to 02:30:59.
                if (clsDBBackupInfo.xRunTime == RunTime.ToString("HH:mm"))
                {
                    for (ii = 0; ii < clsDBBackupInfo.xRunDays.Length; ii++)
                    {
                        // 現在の曜日が実行可能曜日
                        if (Convert.ToInt32(RunTime.DayOfWeek).ToString() == clsDBBackupInfo.xRunDays[ii])
                        {
                            IsTime = true;
                            break;
                        }
                    }
                }

                // 実行可能時刻ならばＤＢバックアップ処理を起動する
                if (IsTime)
                {
                    // プロセスオブジェクトを作成する
                    if (myProcess_ != null) myProcess_.Dispose();
                    myProcess_ = new Process();

                    try
                    {
                        // ＤＢバックアッププロセス起動
                        myProcess_.StartInfo.FileName = Path.Combine(clsDBBackupInfo.xHomeDirName, "DBBackup.exe");

                        if (myProcess_.Start())
                        {
                            // ＤＢバックアップ起動メッセージ
                            Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                            Msg = Msg + "DBBackupを起動しました。";
                            EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Information);
                        }
                        else
                        {
                            // ＤＢバックアップ起動失敗メッセージ
                            Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                            Msg = Msg + "DBBackupの起動に失敗しました。";

                            EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        // ＤＢバックアップ起動失敗メッセージ
                        Msg = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss fff");
                        Msg = Msg + "DBBackupの起動に失敗しました。";
                        Msg = Msg + ex.Message + ex.StackTrace;

                        EventLog.WriteEntry("LambdaDBBackupService", Msg, EventLogEntryType.Warning);
                    }

                    // 処理が完了する待機時間
                    // 起動した処理が完了するのを待つ
                    Thread.Sleep(70000);
                }
                else
                {
                    // 実行可能時刻になるまで待機時間
                    // それ以外はじっと待つ
                    Thread.Sleep(10000);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "LambdaDBBackupService";
        }
    }
}
