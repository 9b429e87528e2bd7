/*
 * Creates and starts the main form, then keeps the process alive by pumping Windows messages by
 * hand until that form is disposed. Any exception thrown during startup or by the loop is shown in
 * an error dialog before Main returns.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Milazo.Lambda;

namespace Milazo.LambdaDB.DBBackupClient {
    /// <summary>
    /// スタートアップ
    /// </summary>
    class clsDBBackupClientStartup {

        /// <summary>
        /// スタートアップ
        /// </summary>
        /// <param name="args">引数</param>
        [STAThread]
        private static void Main(string[] args) {

            string xMsg = ""; //エラーメッセージ
            clsRet xRet = new clsRet();

            //Visual Styleを有効にして描画を開始する
            Application.EnableVisualStyles();
            Application.DoEvents();

            try {
                //◇メインフォーム表示
                frmMain xForm = new frmMain();
                xForm.xStart();

                // This loop stands in for Application.Run as the message pump. Sleep(10) keeps it
                // from spinning the CPU, and Main ends once the form is disposed.
                while (!xForm.IsDisposed) {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }

            } catch (Exception Ex) {
                //エラーメッセージ表示
                xMsg = "※ 予期せぬエラーにより異常終了しました。";
                // The exception message follows the fixed prefix directly, and the stack trace
                // goes on the next line.
                xMsg += Ex.Message + Environment.NewLine;
                xMsg += Ex.StackTrace;
                System.Windows.Forms.MessageBox.Show(
                    xMsg,
                    "DBBackup",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
