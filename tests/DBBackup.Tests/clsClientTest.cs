/*
 * Drives frmMain as a user would. Each test builds the form, calls xStart, and sets controls found
 * by name or private fields read by reflection. Buttons are pressed through _Click, which closes
 * the message box a click opens and returns its text. The constructor moves to the test folder and
 * keeps the bytes of Lambda.DB.conf and DBBackup.conf. Dispose writes them back and loads
 * clsDBBackupInfo again, so later tests see the earlier settings. _Click depends on mono's
 * WinForms message box form and its msgbox_text field.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Milazo.Lambda;
using Milazo.LambdaDB.DBBackupClient;
using Xunit;

namespace Milazo.LambdaDB.DBBackup.Tests
{
    /// <summary>
    /// The client's window, started from the programs' folder as its start command is. Its settings
    /// files are put back afterwards.
    /// </summary>
    public class clsClientTest : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test saves and restores the files.
        /// </summary>
        public clsClientTest()
        {
            // Relative paths of the client resolve in the test folder.
            Environment.CurrentDirectory = clsTestEnv.xDir;
            // Lambda.DB.conf has to exist; DBBackup.conf may not, and then null means it is
            // removed again in Dispose.
            myDBSettings_ = File.ReadAllBytes(myDBSettingsFile_);
            myBackupSettings_ = File.Exists(myBackupSettingsFile_) ? File.ReadAllBytes(myBackupSettingsFile_) : null;
        }

        public void Dispose()
        {
            File.WriteAllBytes(myDBSettingsFile_, myDBSettings_);
            // Deleting first leaves no DBBackup.conf when there was none before the test;
            // File.Delete ignores a missing file.
            File.Delete(myBackupSettingsFile_);
            if (myBackupSettings_ != null) File.WriteAllBytes(myBackupSettingsFile_, myBackupSettings_);
            // Runs only after the files are written back, so it loads what was there before the
            // test.
            clsDBBackupInfo.xLoad();
        }

        [Fact]
        public void xSaveWritesBothSettingsFilesAndReloadBringsThemBack()
        {
            String vOutDir = clsTestEnv.xNewDir();
            String vWorkDir = clsTestEnv.xNewDir();
            frmMain vForm = new frmMain();
            vForm.xStart();
            // Only Monday and Wednesday are checked. The days count from 日曜 as 0, so 起動曜日 is saved
            // as "1;3".
            foreach (String vDay in new String[] { "日曜", "月曜", "火曜", "水曜", "木曜", "金曜", "土曜" })
            {
                _Find<CheckBox>(vForm, "chk" + vDay).Checked = (vDay == "月曜" || vDay == "水曜");
            }
            // Hour 04 and minute 30 are saved together as "04:30".
            _Find<ComboBox>(vForm, "cmb時").Text = "04";
            _Find<ComboBox>(vForm, "cmb分").Text = "30";
            _Find<TextBox>(vForm, "txtOutDir").Text = vOutDir;
            _Find<TextBox>(vForm, "txtWorkDir").Text = vWorkDir;
            DataGridView vTables = _Find<DataGridView>(vForm, "dgvテーブル設定");
            // The grid's rows are saved joined with ';', as "App.t1;App.t2".
            vTables.Rows.Clear();
            vTables.Rows.Add("App.t1");
            vTables.Rows.Add("App.t2");
            _Find<DataGridView>(vForm, "dgvDB接続設定").Rows.Add("Other", "Host=localhost;Database=other");

            Assert.Equal("設定を保存しました。", _Click(vForm, "btn反映"));

            clsSettingFileHandler vSaved = new clsSettingFileHandler();
            // xLoad is true only when the file could be read.
            Assert.True(vSaved.xLoad(myBackupSettingsFile_));
            Assert.Equal("1;3", vSaved.xGetItem("起動曜日"));
            Assert.Equal("04:30", vSaved.xGetItem("起動時刻"));
            Assert.Equal(vOutDir, vSaved.xGetItem("BackupDirName"));
            Assert.Equal(vWorkDir, vSaved.xGetItem("TempDirName"));
            Assert.Equal("App.t1;App.t2", vSaved.xGetItem("BackupTableNames"));
            Assert.True(vSaved.xLoad(myDBSettingsFile_));
            Assert.Equal("Host=localhost;Database=other", vSaved.xGetItem("Other"));
            Assert.StartsWith("Host=localhost", vSaved.xGetItem("App"));

            // These edits are not saved, so a reload must undo them.
            _Find<CheckBox>(vForm, "chk月曜").Checked = false;
            _Find<TextBox>(vForm, "txtOutDir").Text = "";
            vTables.Rows.Clear();
            // Reloading shows no message box.
            Assert.Null(_Click(vForm, "btn再読込"));

            Assert.True(_Find<CheckBox>(vForm, "chk月曜").Checked);
            Assert.False(_Find<CheckBox>(vForm, "chk火曜").Checked);
            Assert.Equal("04", _Find<ComboBox>(vForm, "cmb時").Text);
            Assert.Equal(vOutDir, _Find<TextBox>(vForm, "txtOutDir").Text);
            // The rows come back in their saved order.
            Assert.Equal("App.t2", vTables.Rows[1].Cells[0].Value);
            vForm.Dispose();
        }

        [Fact]
        public void xSaveRefusesAWorkFolderThatDoesNotExist()
        {
            frmMain vForm = new frmMain();
            vForm.xStart();
            _Find<TextBox>(vForm, "txtOutDir").Text = clsTestEnv.xNewDir();
            _Find<TextBox>(vForm, "txtWorkDir").Text = Path.Combine(clsTestEnv.xNewDir(), "missing");
            // The file's bytes before the click; nothing may be written when the check fails.
            Byte[] vBefore = File.ReadAllBytes(myBackupSettingsFile_);

            Assert.Equal("作業用ディレクトリに誤りがあります。", _Click(vForm, "btn反映"));

            Assert.Equal(vBefore, File.ReadAllBytes(myBackupSettingsFile_));
            vForm.Dispose();
        }

        [Fact]
        public void xTrayKeepsTheWindowUntilItsExitMenu()
        {
            frmMain vForm = new frmMain();
            vForm.xStart();
            Version vVersion = AssemblyName.GetAssemblyName(Path.Combine(clsTestEnv.xDir, "DBBackupClient.exe")).Version;
            // xStart shows the tray icon, and the label holds "Ver." and the version of
            // DBBackupClient.exe read from the file.
            Assert.True(_Field<NotifyIcon>(vForm, "notifyIcon").Visible);
            Assert.Equal("Ver." + vVersion.ToString(), _Find<Label>(vForm, "lblVersion").Text);

            // Closing only hides the window; the form stays alive.
            vForm.Close();
            Assert.False(vForm.IsDisposed);
            Assert.False(vForm.Visible);

            // The settings menu shows it again, restored to normal size.
            _Field<MenuItem>(vForm, "menu設定").PerformClick();
            Assert.True(vForm.Visible);
            Assert.Equal(FormWindowState.Normal, vForm.WindowState);

            // The exit menu is what disposes the form.
            _Field<MenuItem>(vForm, "menu終了").PerformClick();
            Assert.True(vForm.IsDisposed);
            // In Main the click comes within DoEvents, which goes on to take the quit message that
            // Application.Exit posts; left in the queue, it would end the next message box at once.
            Application.DoEvents();
        }

        [Fact]
        public void xAServiceStartThatFailsIsShown()
        {
            frmMain vForm = new frmMain();
            vForm.xStart();
            // The サービス link, as xStart opens the first page.
            vForm.GetType().GetMethod("LinkLabel_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vForm, new Object[] { _Find<LinkLabel>(vForm, "llbサービス"), null });
            // Enabled as for a stopped service; the start then fails, as no service manager answers here.
            _Find<Button>(vForm, "btn起動").Enabled = true;

            // Only the start of the text is checked.
            Assert.StartsWith("サービスの操作に失敗しました。", _Click(vForm, "btn起動"));
            vForm.Dispose();
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name gives null from GetField and fails
        /// the test.
        /// </summary>
        private static T _Field<T>(Form Form, String Name)
        {
            return (T)Form.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>
        /// Searches nested controls too; a name that matches none throws at [0].
        /// </summary>
        private static T _Find<T>(Form Form, String Name) where T : Control
        {
            return (T)Form.Controls.Find(Name, true)[0];
        }

        /// <summary>
        /// Clicks the named button. A message box that the click opens is closed, and its text is
        /// returned (null when none opens).
        /// </summary>
        private static String _Click(Form Form, String Name)
        {
            // PerformClick doesn't return while a modal message box is open. The box's own message
            // loop keeps running, so this WinForms timer ticks every 100 ms on the UI thread. Each
            // tick closes the box and keeps its text. If the click opens boxes one after another,
            // each one is closed and the last text is returned. Without a box, no tick runs before
            // Stop, and null is returned.
            String vText = null;
            Timer vTimer = new Timer();
            vTimer.Interval = 100;
            vTimer.Tick += delegate
            {
                foreach (Form vOpen in Application.OpenForms)
                {
                    if (vOpen.GetType().Name == "MessageBoxForm")
                    {
                        vText = (String)vOpen.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vOpen);
                        vOpen.Close();
                        break;
                    }
                }
            };
            vTimer.Start();
            _Find<Button>(Form, Name).PerformClick();
            vTimer.Stop();
            return vText;
        }

        /// <summary>
        /// Both settings files are the shared ones in the test folder.
        /// </summary>
        private String myDBSettingsFile_ = Path.Combine(clsTestEnv.xDir, "Lambda.DB.conf");
        private String myBackupSettingsFile_ = Path.Combine(clsTestEnv.xDir, "DBBackup.conf");
        private Byte[] myDBSettings_;
        private Byte[] myBackupSettings_;
    }
}
