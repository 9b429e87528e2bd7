/*
 * Holds the backup job's settings as static state shared by the whole process, and exports single
 * tables to text for clsDBBackup. Every settings property except xIsRun calls _Initialize on first
 * use. That fills the machine, address and folder values, then _Load reads DBBackup.conf from the
 * binary's folder, or writes one with defaults if it is absent, so whichever property is touched
 * first decides when the file is read. clsDBUtil streams one table, row by row, into a
 * tab-separated text file, and clsDBBackupStartup's Main runs a single backup immediately.
 */
using System;
using System.Text;
using Milazo.Lambda;
using System.IO;
using System.Data;

namespace Milazo.LambdaDB.DBBackup
{
    // DBBackupの情報クラス
    public class clsDBBackupInfo
    {
        /// <summary>
        /// This run flag sits outside the lazy initialization: reading or setting it, or calling
        /// xRequestStop, never loads the settings file.
        /// </summary>
        public static bool xIsRun
        {
            get
            {
                return myIsRun_;
            }
            set
            {
                myIsRun_ = value;
            }
        }

        public static void xRequestStop()
        {
            myIsRun_ = false;
        }

        public static String xJobID
        {
            get
            {
                // The same check precedes each access below. The first access to run it performs
                // _Initialize, which sets myIsCreated_ before loading, so all later accesses skip
                // it.
                if (myIsCreated_ == false) _Initialize();
                return myJobID_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myJobID_ = value;
            }
        }


        public static String xHomeDirName
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myHomeDirName_;
            }
        }

        public static String xBackupDirName
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myBackupDirName_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myBackupDirName_ = value;
            }
        }
        public static String xTempDirName
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myTempDirName_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myTempDirName_ = value;
            }
        }
        public static String[] xBackupTableNames
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myBackupTableNames_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myBackupTableNames_ = value;
            }
        }

        public static String[] xRunDays
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myRunDays_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myRunDays_ = value;
            }
        }


        public static String xLogFile
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                // The path is rebuilt on each read from the log folder and the file name. For
                // example, a binary folder of C:\App gives C:\App\DBBackup.log.
                return System.IO.Path.GetFullPath(System.IO.Path.Combine(myLogDirName_, myLogFileName_));
            }
        }

        public static String xRunTime
        {
            get
            {
                if (myIsCreated_ == false) _Initialize();
                return myRunTime_;
            }
            set
            {
                if (myIsCreated_ == false) _Initialize();
                myRunTime_ = value;
            }
        }

        /// <summary>
        /// Re-reads the settings file. It runs _Initialize even if that already happened, which
        /// itself calls _Load; it then calls _Load again and returns the result of that second
        /// read.
        /// </summary>
        public static clsRet xLoad()
        {
            // 初期化処理
            _Initialize();

            // ロードを行うか？
            return _Load();
        }

        /// <summary>
        /// Writes the current in-memory values back to DBBackup.conf. Initializing first ensures
        /// mySettings_ exists and that the file receives loaded values rather than the field
        /// defaults.
        /// </summary>
        public static Boolean xSave()
        {
            if (myIsCreated_ == false) _Initialize();

            // 設定のセーブ処理
            return _Save();
        }

        #region privateメソッド


        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        private static void _Initialize()
        {
            clsRet vRet = new clsRet();

            myMachineName_ = Environment.MachineName;


            try
            {
                // Keeps the first address the host name resolves to. If resolution throws or the
                // address list is empty, the exception is swallowed and the address stays empty.
                System.Net.IPHostEntry vEntry = System.Net.Dns.Resolve(System.Net.Dns.GetHostName());
                System.Net.IPAddress vIPAdrs = vEntry.AddressList[0];
                myIPAddress_ = vIPAdrs.ToString();
            }
            catch (Exception)
            {

            }


            // CodeBase is the assembly location as a file URI, so the scheme prefix is cut off by
            // length below.
            myHomeDirName_ = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;

            if (Environment.OSVersion.Platform.ToString().ToLower().StartsWith("win"))
            {
                myHomeDirName_ = myHomeDirName_.Substring(8);
            }
            else
            {
                myHomeDirName_ = myHomeDirName_.Substring(7);
            }
            // バイナリファイル名部分を除く
            myHomeDirName_ = System.IO.Path.GetDirectoryName(myHomeDirName_);

            // 設定ファイルもバイナリの置き場所に置いておく
            myConfDirName_ = myHomeDirName_;
            // ログファイル
            myLogDirName_ = myHomeDirName_;

            // Set before _Load, so that _Load's catch can log through xLogFile.
            myIsCreated_ = true;

            // 設定の読み込み処理 
            _Load();
        }

        private static clsRet _Load()
        {
            clsRet vRet = new Milazo.Lambda.clsRet();
            string vMsg = "";
            string vItemValue = "";
            // The settings file is looked up in the binary's folder, whatever the current
            // directory is.
            String vFullFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(myConfDirName_, myConfFileName_));
            try
            {
                mySettings_ = new Milazo.Lambda.clsSettingFileHandler();
                // mySettings_ is replaced on every load, and _Save later writes through whichever
                // handler this load created.
                if (System.IO.File.Exists(vFullFilePath) == true)
                {
                    // セッティングファイルのロード (設定ファイルはカレントフォルダ直下に保存する）
                    mySettings_.xLoad(vFullFilePath);

                    // 設定項目の読み込み
                    myBackupDirName_ = mySettings_.xGetItem("BackupDirName"); // MUST
                    myTempDirName_ = mySettings_.xGetItem("TempDirName"); // MUST
                    vItemValue = mySettings_.xGetItem("BackupTableNames");
                    // Semicolon-separated lists become arrays; for example, App.*;Log.Events gives
                    // two table entries. An empty item yields an array holding one empty string.
                    myBackupTableNames_ = vItemValue.Split(';');// MUST
                    vItemValue = mySettings_.xGetItem("起動曜日");
                    myRunDays_ = vItemValue.Split(';'); // MUST
                    myRunTime_ = mySettings_.xGetItem("起動時刻"); // MUST

                    myIsLoaded_ = true;

                }
                else
                {
                    // 設定ファイルがないので  新規に作成

                    // セッティングファイル作成
                    mySettings_.xCreate();

                    // A new file gets these defaults: relative ./Backup and ./Temp, all tables of
                    // database App, days 0 through 6 and time 03:00. The file is saved at once, so
                    // the next load takes the branch above.
                    myBackupDirName_ = "./Backup";
                    mySettings_.xSetItem("BackupDirName", myBackupDirName_);

                    myTempDirName_ = "./Temp";
                    mySettings_.xSetItem("TempDirName", myTempDirName_);

                    vItemValue = "App.*";
                    myBackupTableNames_ = vItemValue.Split(';');// MUST
                    mySettings_.xSetItem("BackupTableNames", vItemValue);

                    vItemValue = "0;1;2;3;4;5;6";
                    myRunDays_ = vItemValue.Split(';');// MUST
                    mySettings_.xSetItem("起動曜日", vItemValue);

                    myRunTime_ = "03:00";
                    mySettings_.xSetItem("起動時刻", myRunTime_);


                    mySettings_.xSave(vFullFilePath);

                    myIsLoaded_ = true;
                }
            }
            catch (Exception ex)
            {
                // On failure, fields keep whatever was assigned before the exception, and the
                // error is logged and returned. Callers that reach _Load through a property via
                // _Initialize never see that returned value.
                vMsg = ex.Message + ex.StackTrace;
                clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                vRet.xSetError(vMsg);
                return vRet;
            }

            return vRet;
        }  // private static clsRet _Load()

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        /// <returns></returns>
        private static Boolean _Save()
        {
            // The result is true whenever the method returns; a failure inside the save surfaces
            // as an exception to the caller.
            Boolean vRet = true;

            String vFullFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(myConfDirName_, myConfFileName_));

            mySettings_.xSetItem("BackupDirName", myBackupDirName_);
            mySettings_.xSetItem("TempDirName", myTempDirName_);
            String vTemp = "";
            // Joins the entries with semicolons to match the split in _Load; for example, App.*
            // and Log.Events become App.*;Log.Events.
            for (int i = 0; i < myBackupTableNames_.Length; i++)
            {
                if (i > 0)
                {
                    vTemp += ";";
                }
                vTemp += myBackupTableNames_[i];
            }
            mySettings_.xSetItem("BackupTableNames", vTemp);

            vTemp = "";
            for (int i = 0; i < myRunDays_.Length; i++)
            {
                if (i > 0)
                {
                    vTemp += ";";
                }
                vTemp += myRunDays_[i];
            }
            mySettings_.xSetItem("起動曜日", vTemp);
            mySettings_.xSetItem("起動時刻", myRunTime_);

            mySettings_.xSave(vFullFilePath);


            return vRet;
        }


        #endregion

        #region privateメンバ変数

        /// <summary>
        /// Set by _Initialize and never cleared, so the lazy check in each property starts
        /// initialization only once per process.
        /// </summary>
        private static Boolean myIsCreated_ = false;
        private static Boolean myIsRun_ = false;

        /// <summary>
        /// This matches the value xMain assigns, so the job ID is the same whether or not xMain
        /// sets it.
        /// </summary>
        private static String myJobID_ = "DBBackup";

        // マシン名
        private static String myMachineName_ = "";
        // IPアドレス(IPV4)
        private static String myIPAddress_ = "";
        // バイナリが配置されているフォルダ
        private static String myHomeDirName_ = "";
        // 設定ファイルを配置するフォルダ
        private static String myConfDirName_ = "";
        // ログファイルを配置するフォルダ
        private static String myLogDirName_ = "";
        // 設定ファイル名
        private static String myConfFileName_ = "DBBackup.conf";
        // ログファイル名
        private static String myLogFileName_ = "DBBackup.log";

        // 設定がロードされたか？
        private static Boolean myIsLoaded_ = false;

        // 設定ファイル制御用オブジェクト
        private static clsSettingFileHandler mySettings_ = null;

        // バックアップディレクトリ名
        private static string myBackupDirName_ = "";
        // 一時保管ディレクトリ名
        private static string myTempDirName_ = "";
        // バックアップを行うテーブル名
        private static string[] myBackupTableNames_ = null;
        // 起動曜日
        private static string[] myRunDays_ = null;
        // 起動時刻
        private static string myRunTime_ = "";

        #endregion
    }


    /// <summary>
    /// Exports tables for clsDBBackup. Each call opens and closes its own connection to the named
    /// database.
    /// </summary>
    class clsDBUtil
    {
        /// <summary>
        /// Writes every row of TableName to BackupDir/DBName.TableName, overwriting any existing
        /// file. Each row becomes one line, with columns joined by tabs in reader order and text in
        /// the system default encoding. If the connection or query cannot be opened, it returns
        /// that failing clsRet and writes no file. A read error stops the loop and is returned as
        /// the reader reported it, and an exception while writing becomes an error result.
        /// </summary>
        public clsRet xTableToText(String DBName, String TableName, String BackupDir)
        {
            clsRet vRet = new clsRet();

            String vMsg = "";
            String vOutFileName = "";
            String vSQL = "";

            System.IO.StreamWriter vSw = null;


            clsDB vDB = new clsDB(DBName);
            vRet = vDB.xDBOpen();
            if (vRet.xIsError)
            {
                return vRet;
            }
            // アウトファイルはBackup/DB名.テーブル名
            vOutFileName = System.IO.Path.Combine(BackupDir, DBName + "." + TableName);

            vMsg = DBName + "." + TableName + "のバックアップを開始します。";
            clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);

            vSQL = "Select * from " + TableName;
            vRet = vDB.xReaderOpen(vSQL);
            if (vRet.xIsError)
            {
                vDB.xDBClose();
                return vRet;
            }
            try
            {
                // Passing false for append truncates a file left by an earlier export of the same
                // table into this folder.
                vSw = new System.IO.StreamWriter(vOutFileName, false, Encoding.Default);

                long vCnt = 0;

                // Each xReaderRead call returns one row as a one-row DataTable. The loop ends on a
                // read error or when the result's EOF value is the text True.
                while (true)
                {
                    // Sleep(0) offers the rest of the time slice to other ready threads, once per
                    // row.
                    System.Threading.Thread.Sleep(0);
                    vRet = vDB.xReaderRead();
                    // エラー
                    if (vRet.xIsError)
                    {
                        vMsg = "バックアップに失敗しました。";
                        vMsg = vMsg + "(" + DBName + "." + TableName + ")";
                        clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                        break;
                    }
                    if (vRet.xGetReturn("EOF") == "True")
                    {
                        vMsg = DBName + "." + TableName + "をバックアップしました。";
                        vMsg = vMsg + "処理件数：" + vCnt.ToString("#,##0") + "件";
                        clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                        break;
                    }
                    // The count increases only after the EOF check, so the logged count equals the
                    // rows written. An empty table logs 0 and still leaves an empty file.
                    vCnt = vCnt + 1;

                    DataTable vDt = vRet.xGetDataTable(0);
                    StringBuilder vTxt = new StringBuilder();
                    for (Int32 i = 0; i < vDt.Columns.Count; i++)
                    {
                        if (i > 0)
                        {
                            vTxt.Append("\t");
                        }
                        // A database null converts to an empty string, so it is written the same
                        // way as empty text.
                        String vTmpVal = vDt.Rows[0][i].ToString();
                        // Line breaks and tabs are replaced with marker text so that each row
                        // stays one line and tabs only separate columns. "\r\n", and a lone "\n"
                        // or "\r", each become one line-break marker.
                        vTmpVal = vTmpVal.Replace("\r\n", "#!開始rn終了!#");
                        vTmpVal = vTmpVal.Replace("\n", "#!開始rn終了!#").Replace("\r", "#!開始rn終了!#");
                        vTmpVal = vTmpVal.Replace("\t", "#!開始t終了!#");
                        vTxt.Append(vTmpVal);
                    }

                    vSw.WriteLine(vTxt.ToString());

                }

            }
            catch (Exception)
            {
                // An exception while writing, such as the output file not being creatable, is
                // logged with the table name only, and it replaces vRet with an error.
                vMsg = "バックアップに失敗しました。";
                vMsg = vMsg + "(" + DBName + "." + TableName + ")";
                clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                vRet.xSetError(vMsg);
            }
            finally
            {
                // Closing flushes buffered rows to disk on success and failure alike, so rows
                // written before an error remain in the partial file.
                if (vSw != null) vSw.Close();
                vSw = null;
            }

            // Every path that got past opening the connection closes it here, except the
            // reader-open failure, which closes it above.
            if (vDB != null) vDB.xDBClose();
            vDB = null;

            return vRet;
        }
    }


    // 各dllとは直接関係ない処理
    public class clsDBBackupStartup
    {

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [System.STAThread]
        public static void Main(String[] args)
        {
            // Runs one backup immediately and exits; the configured run days and time are not
            // consulted on this path.
            clsDBBackup vTarget = new clsDBBackup();
            vTarget.xMain();
        }
    }


}
