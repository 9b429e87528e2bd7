/*
 * Runs one database backup. It resolves the backup and work directories from the shared settings
 * in clsDBBackupInfo, creates a timestamped work folder, has each configured table written there
 * as a text file, zips that folder's files into the backup directory and then deletes the folder.
 * Every path through xMain, including the early returns for missing directories and unexpected
 * exceptions, ends in its finally block, which logs normal or abnormal completion from the clsRet
 * it holds. _Backup hands its own clsRet back, so a compression failure marks the run abnormal.
 */
using System;
using Milazo.Lambda;
using Milazo.LambdaDB;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Data;
using System.Threading;

namespace Milazo.LambdaDB.DBBackup
{
    /// <summary>
    /// Winサービス処理クラス
    /// </summary>
    public class clsDBBackup
    {

        /// <summary>
        /// Entry for one backup run. It returns nothing, so its outcome appears only in the log
        /// file: a start line, any error lines and one closing line.
        /// </summary>
        public void xMain()
        {
            String vMsg = "";
            clsRet vRet = new clsRet();
            // This is the first touch of clsDBBackupInfo here, so it triggers the lazy settings
            // load before any directory value below is read. That load also writes a settings file
            // with defaults when none exists.
            clsDBBackupInfo.xJobID = "DBBackup";
            // ○処理開始

            vMsg = "▼ DBBackupを開始しました。";
            clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
            try
            {
                //==▼処理開始==============================================================

                // バックアップディレクトリ
                clsDBBackupInfo.xBackupDirName = System.IO.Path.GetFullPath(clsDBBackupInfo.xBackupDirName);
                // GetFullPath resolves relative settings against the process's current directory,
                // not the binary's folder. With the defaults ./Backup and ./Temp, the folders are
                // looked up under wherever the process was started. The resolved paths are stored
                // back in the static settings, not in the file.
                clsDBBackupInfo.xTempDirName = System.IO.Path.GetFullPath(clsDBBackupInfo.xTempDirName);

                // Neither directory is created here. A missing one ends the run before anything is
                // exported, and the finally block still logs the run as abnormal.
                if (System.IO.Directory.Exists(clsDBBackupInfo.xBackupDirName) == false)
                {
                    vMsg = "バックアップディレクトリが存在しません。";
                    vMsg += "(" + clsDBBackupInfo.xBackupDirName + ")";
                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                    vRet.xSetError(vMsg);
                    return;
                }

                if (System.IO.Directory.Exists(clsDBBackupInfo.xTempDirName) == false)
                {
                    vMsg = "作業用ディレクトリが存在しません。";
                    vMsg += "(" + clsDBBackupInfo.xTempDirName + ")";
                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                    vRet.xSetError(vMsg);
                    return;
                }

                // バックアップディレクトリ
                DateTime NOW = DateTime.Now;
                // Both stamps come from one DateTime read, so the work folder and the archive name
                // always carry the same yyyyMMdd and HHmmss values.
                String vStrToday = NOW.ToString("yyyyMMdd");
                String vStrNow = NOW.ToString("HHmmss");
                // The work folder is named yyyyMMdd_HHmmss under the work directory, so runs
                // started in different seconds export into separate folders.
                String vTempDir = System.IO.Path.Combine(clsDBBackupInfo.xTempDirName, vStrToday + "_" + vStrNow);

                // A folder with this name already exists only when another run started in the same
                // second. Any files it holds are then zipped together with this run's exports.
                if (System.IO.Directory.Exists(vTempDir) == false)
                {
                    System.IO.Directory.CreateDirectory(vTempDir);
                }

                // The archive shares the same stamp as the work folder, e.g.
                // DBBackup_yyyyMMdd_HHmmss.zip. A failed compression ends the run as abnormal.
                vRet = this._Backup(vTempDir, System.IO.Path.Combine(clsDBBackupInfo.xBackupDirName, "DBBackup_" + vStrToday + "_" + vStrNow + ".zip"));

            }
            catch (Exception ex)
            {
                // Any exception from the steps above lands here and turns the run abnormal, for
                // example a table entry without a dot in _Backup.
                vMsg = "※ 予期せぬエラーが発生しました。";
                vMsg += ex.Message + System.Environment.NewLine;
                vMsg += ex.StackTrace;
                clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                vRet.xSetError(vMsg);
            }
            finally
            {
                // 終了メッセージ
                if (vRet.xIsError)
                {
                    vMsg = "▲ DBBackupが異常終了しました。";
                    // サービスログ書き込み

                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);

                }
                else
                {
                    vMsg = "▲ DBBackupが正常終了しました。";
                    // サービスログ書き込み

                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                }
            }

        }   // xMain

        #region メイン処理

        /// <summary>
        /// Exports every configured table into TempDir, then compresses all files lying directly in
        /// TempDir into OutFile. The returned clsRet is the compression result. A failure to delete
        /// TempDir afterwards is only logged and does not change that result.
        /// </summary>
        private clsRet _Backup(String TempDir, String OutFile)
        {
            clsRet vRet = new clsRet();
            // DBユーティリティクラス
            clsDBUtil vDBUtil = new clsDBUtil();

            String vMsg = "";

            // バックアップ対象のテーブルの数だけループ
            for (int i = 0; i < clsDBBackupInfo.xBackupTableNames.Length; i++)
            {
                // Sleeping one millisecond per entry gives up the processor between tables.
                System.Threading.Thread.Sleep(1);
                // Each entry has the form DB.Table, for example App.* or App.Orders, and only the
                // first two dot-separated parts are used. So App.dbo.T yields table dbo, and an
                // entry with no dot throws here, which xMain catches.
                String vDBName = clsDBBackupInfo.xBackupTableNames[i].Split('.')[0];
                String vTableName = clsDBBackupInfo.xBackupTableNames[i].Split('.')[1];
                // A table part of * expands to every table the database lists. Each listed table
                // is exported through its own connection in xTableToText while this listing
                // connection stays open.
                if (vTableName == "*")
                {
                    // 全テーブル
                    clsDB vDB = new clsDB(vDBName);
                    vRet = vDB.xDBOpen();
                    vRet = vDB.xGetTableList("");
                    if (vRet.xIsError == false)
                    {
                        DataTable vTables = vRet.xGetDataTable(0);
                        for (int j = 0; j < vTables.Rows.Count; j++)
                        {
                            vTableName = vTables.Rows[j]["テーブル名"].ToString();
                            // テーブルのデータをテキストにエクスポート
                            vDBUtil.xTableToText(vDBName, vTableName, TempDir);

                        }   // for j
                    }
                    vDB.xDBClose();
                    vDB = null;
                }
                else
                {
                    // 単独テーブル
                    // テーブルのデータをテキストにエクスポート
                    vDBUtil.xTableToText(vDBName, vTableName, TempDir);
                }
            }   // for i 

            vDBUtil = null;

            // 圧縮処理			
            vMsg = "バックアップファイルを圧縮しています。";
            clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
            {
                // Only files directly in TempDir are collected, which is where xTableToText writes
                // its DB.Table files. Subfolders are not included in the archive.
                String[] vInFiles = Directory.GetFiles(TempDir);
                Milazo.Lambda.clsCompress vCmp = new Milazo.Lambda.clsCompress();
                vRet = vCmp.xCompress(vInFiles, OutFile);
                if (vRet.xIsError)
                {
                    vMsg = "圧縮に失敗しました。";
                    vMsg += System.Environment.NewLine;
                    vMsg += vRet.xGetMessage();
                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                    return vRet;
                }

                // 作業用ディレクトリの削除
                try
                {
                    // Deletion is reached only after a successful compression, so when compression
                    // fails the exported text files stay in the work folder.
                    System.IO.Directory.Delete(TempDir, true);
                }
                catch (Exception ex)
                {
                    vMsg = "作業用ファイルの削除に失敗しました。";
                    vMsg += System.Environment.NewLine;
                    vMsg += ex.Message + ex.StackTrace;
                    clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);

                }

                vMsg = "バックアップファイルを作成しました。";
                vMsg = vMsg + "(" + OutFile + ")";
                clsTextLogger.xWriteTextLog(clsDBBackupInfo.xLogFile, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, vMsg);
                vCmp = null;
            }

            return vRet;
        }

        #endregion

    }
}
