/*
 * Registers the backup service for InstallUtil. The constructor adds a process installer, which
 * runs the service as LocalSystem, and a service installer named LambdaDBBackupService; the
 * service is installed only with both in Installers.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Milazo.LambdaDB.DBBackupService
{
    /// <summary>
    /// InstallUtilがサービスを登録するためのインストーラ
    /// </summary>
    [RunInstaller(true)]
    public class clsProjectInstaller : Installer
    {
        public clsProjectInstaller()
        {
            ServiceProcessInstaller vProcessInstaller = new ServiceProcessInstaller();
            vProcessInstaller.Account = ServiceAccount.LocalSystem;

            ServiceInstaller vServiceInstaller = new ServiceInstaller();
            // Service control commands find the service by this name.
            vServiceInstaller.ServiceName = "LambdaDBBackupService";

            this.Installers.Add(vProcessInstaller);
            this.Installers.Add(vServiceInstaller);
        }
    }
}
