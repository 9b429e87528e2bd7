/*
 * Entry point that hands a single clsService instance to ServiceBase.Run, which blocks while the
 * service control manager drives its start and stop.
 */
using System.ServiceProcess;
using Milazo.LambdaDB.DBBackup;

namespace Milazo.LambdaDB.DBBackupService
{
    /// <summary>
    /// メインクラス
    /// </summary>
    static class clsStartup
    {
        /// <summary>
        /// サービスを起動するエントリポイント
        /// </summary>
        static void Main()
        {
            ServiceBase[] xService =
            {
                new clsService()
            };

            ServiceBase.Run(xService);
        }
    }
}
