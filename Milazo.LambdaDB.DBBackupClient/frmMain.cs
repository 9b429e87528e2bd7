/*
 * Runs a tray-resident settings window for a database backup service: it loads the run days, run
 * time, folders and table list from clsDBBackupInfo, and the connection settings from a
 * clsSettingFileHandler, into controls, then writes them back when saved. xStart runs _Initialize,
 * which fills the time lists, loads both stores, reads the service status, resolves the server
 * program path and opens the basic settings page. Four link labels switch which of four panels
 * fills the area under them, and every button goes through Button_Click, which picks its action by
 * comparing sender. myServiceController_ is set by each status refresh and used by start and stop,
 * and myDB設定_ is set by loading and reused by saving. Closing the window only hides it; the tray
 * exit menu or a Windows shutdown ends the program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Milazo.Lambda;
using Milazo.LambdaDB.DBBackup;
using System.ServiceProcess;

namespace Milazo.LambdaDB.DBBackupClient
{
	/// <summary>
	/// The constructor only builds the controls; settings and service status are loaded when xStart
	/// is called.
	/// </summary>
	public class frmMain:Form
	{
		#region メンバ変数定義
		/// <summary>トレイ状のアイコンを生成</summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;

		/// <summary>
		/// The tray icon's right-click menu; both of its items are handled by menu_Click, which
		/// tells them apart by sender.
		/// </summary>
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menu設定;
		private System.Windows.Forms.MenuItem menu終了;
		private System.Windows.Forms.LinkLabel llbDB接続設定;
		private Panel pnlテーブル設定;
		private LinkLabel llbテーブル設定;
		private DataGridView dgvテーブル設定;
		private Label label1;
		private DataGridViewTextBoxColumn テーブル名;
		private Button btn再読込;
		private Button btn反映;
		private LinkLabel llb基本設定;
		private Panel pnl基本設定;
		private Label label2;
		private Panel pnlDB接続設定;
		private Label label3;
		private DataGridView dgvDB接続設定;
		private GroupBox groupBox1;
		private Label label4;
		private TextBox txtOutDir;
		private GroupBox groupBox2;
		private CheckBox chk日曜;
		private CheckBox chk土曜;
		private CheckBox chk金曜;
		private CheckBox chk木曜;
		private CheckBox chk水曜;
		private CheckBox chk火曜;
		private CheckBox chk月曜;
		private Label label8;
		private ComboBox cmb分;
		private Label label7;
		private ComboBox cmb時;
		private DataGridViewTextBoxColumn 設定名;
		private DataGridViewTextBoxColumn 設定値;
		private Panel pnlオペレーション;
		private Label label5;
		private Button btn起動;
		private Label label6;
		private Button btn停止;
		private Button btn再起動;
		private Label lbl稼動状況;
		private LinkLabel llbサービス;
		private Label label10;
		private TextBox txtWorkDir;
        private Button btn作業用検索;
        private Button btn出力先検索;
        private Button btnサービス削除;
        private Button btnサービス登録;
        private Label label9;
        private TextBox txtServerProgram;
		private Label lblVersion;
		private LinkLabel llbMilazo;

		/// <summary>
		/// Null until _稼働状況取得 first runs, and replaced by a new controller on every status refresh;
		/// _起動 and _停止 act on whichever one was created last.
		/// </summary>
		private System.ServiceProcess.ServiceController myServiceController_ = null;
		/// <summary>
		/// Created by _LoadSettings_DB設定 and reused by _SaveSettings to write the grid back, so a
		/// load has to happen before any save.
		/// </summary>
		private clsSettingFileHandler myDB設定_ = null;
		private string myName = "Backup - Setting";
        /// <summary>
        /// Starts as a bare file name; _Initialize turns it into an absolute path under
        /// clsDBBackupInfo.xHomeDirName, and install and uninstall pass that path to InstallUtil.
        /// </summary>
        private string myServerProgramName_ = "DBBackupService.exe";
		#endregion
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		public frmMain()
		{
			//
			// Windows Form デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Mono's NotifyIcon doesn't join components: without this its finalizer fails at exit.
				notifyIcon.Dispose();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menu設定 = new System.Windows.Forms.MenuItem();
			this.menu終了 = new System.Windows.Forms.MenuItem();
			this.llbDB接続設定 = new System.Windows.Forms.LinkLabel();
			this.pnlテーブル設定 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.dgvテーブル設定 = new System.Windows.Forms.DataGridView();
			this.テーブル名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btn反映 = new System.Windows.Forms.Button();
			this.btn再読込 = new System.Windows.Forms.Button();
			this.llbテーブル設定 = new System.Windows.Forms.LinkLabel();
			this.llb基本設定 = new System.Windows.Forms.LinkLabel();
			this.pnl基本設定 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chk日曜 = new System.Windows.Forms.CheckBox();
			this.chk土曜 = new System.Windows.Forms.CheckBox();
			this.chk金曜 = new System.Windows.Forms.CheckBox();
			this.chk木曜 = new System.Windows.Forms.CheckBox();
			this.chk水曜 = new System.Windows.Forms.CheckBox();
			this.chk火曜 = new System.Windows.Forms.CheckBox();
			this.chk月曜 = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.cmb分 = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.cmb時 = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btn作業用検索 = new System.Windows.Forms.Button();
			this.btn出力先検索 = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.txtWorkDir = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtOutDir = new System.Windows.Forms.TextBox();
			this.pnlDB接続設定 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.dgvDB接続設定 = new System.Windows.Forms.DataGridView();
			this.設定名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.設定値 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pnlオペレーション = new System.Windows.Forms.Panel();
			this.txtServerProgram = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.btnサービス削除 = new System.Windows.Forms.Button();
			this.btnサービス登録 = new System.Windows.Forms.Button();
			this.lbl稼動状況 = new System.Windows.Forms.Label();
			this.btn再起動 = new System.Windows.Forms.Button();
			this.btn停止 = new System.Windows.Forms.Button();
			this.btn起動 = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.llbサービス = new System.Windows.Forms.LinkLabel();
			this.lblVersion = new System.Windows.Forms.Label();
			this.llbMilazo = new System.Windows.Forms.LinkLabel();
			this.pnlテーブル設定.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvテーブル設定)).BeginInit();
			this.pnl基本設定.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.pnlDB接続設定.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvDB接続設定)).BeginInit();
			this.pnlオペレーション.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "DBBackup";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu設定,
            this.menu終了});
			// 
			// menu設定
			// 
			this.menu設定.Index = 0;
			this.menu設定.Text = "設定";
			this.menu設定.Click += new System.EventHandler(this.menu_Click);
			// 
			// menu終了
			// 
			this.menu終了.Index = 1;
			this.menu終了.Text = "終了";
			this.menu終了.Click += new System.EventHandler(this.menu_Click);
			// 
			// llbDB接続設定
			// 
			this.llbDB接続設定.AutoSize = true;
			this.llbDB接続設定.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llbDB接続設定.Location = new System.Drawing.Point(337, 26);
			this.llbDB接続設定.Name = "llbDB接続設定";
			this.llbDB接続設定.Size = new System.Drawing.Size(69, 12);
			this.llbDB接続設定.TabIndex = 2;
			this.llbDB接続設定.TabStop = true;
			this.llbDB接続設定.Text = "DB接続設定";
			this.llbDB接続設定.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
			// 
			// pnlテーブル設定
			// 
			this.pnlテーブル設定.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlテーブル設定.BackColor = System.Drawing.Color.Transparent;
			this.pnlテーブル設定.Controls.Add(this.label1);
			this.pnlテーブル設定.Controls.Add(this.dgvテーブル設定);
			this.pnlテーブル設定.Location = new System.Drawing.Point(350, 171);
			this.pnlテーブル設定.Name = "pnlテーブル設定";
			this.pnlテーブル設定.Size = new System.Drawing.Size(492, 288);
			this.pnlテーブル設定.TabIndex = 16;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label1.ForeColor = System.Drawing.SystemColors.Window;
			this.label1.Location = new System.Drawing.Point(14, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(217, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "バックアップ対象テーブルの設定";
			// 
			// dgvテーブル設定
			// 
			this.dgvテーブル設定.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvテーブル設定.BackgroundColor = System.Drawing.SystemColors.Info;
			this.dgvテーブル設定.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvテーブル設定.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.テーブル名});
			this.dgvテーブル設定.Location = new System.Drawing.Point(14, 31);
			this.dgvテーブル設定.MultiSelect = false;
			this.dgvテーブル設定.Name = "dgvテーブル設定";
			this.dgvテーブル設定.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dgvテーブル設定.RowHeadersWidth = 24;
			this.dgvテーブル設定.RowTemplate.Height = 21;
			this.dgvテーブル設定.Size = new System.Drawing.Size(466, 254);
			this.dgvテーブル設定.TabIndex = 0;
			// 
			// テーブル名
			// 
			this.テーブル名.HeaderText = "対象テーブル名";
			this.テーブル名.Name = "テーブル名";
			this.テーブル名.Width = 200;
			// 
			// btn反映
			// 
			this.btn反映.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn反映.BackColor = System.Drawing.SystemColors.Info;
			this.btn反映.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btn反映.Location = new System.Drawing.Point(405, 331);
			this.btn反映.Name = "btn反映";
			this.btn反映.Size = new System.Drawing.Size(75, 23);
			this.btn反映.TabIndex = 101;
			this.btn反映.TabStop = false;
			this.btn反映.Text = "設定保存";
			this.btn反映.UseVisualStyleBackColor = false;
			this.btn反映.Visible = false;
			this.btn反映.Click += new System.EventHandler(this.Button_Click);
			// 
			// btn再読込
			// 
			this.btn再読込.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn再読込.BackColor = System.Drawing.SystemColors.Info;
			this.btn再読込.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btn再読込.Location = new System.Drawing.Point(324, 331);
			this.btn再読込.Name = "btn再読込";
			this.btn再読込.Size = new System.Drawing.Size(75, 23);
			this.btn再読込.TabIndex = 100;
			this.btn再読込.TabStop = false;
			this.btn再読込.Text = "再読込";
			this.btn再読込.UseVisualStyleBackColor = false;
			this.btn再読込.Visible = false;
			this.btn再読込.Click += new System.EventHandler(this.Button_Click);
			// 
			// llbテーブル設定
			// 
			this.llbテーブル設定.AutoSize = true;
			this.llbテーブル設定.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llbテーブル設定.Location = new System.Drawing.Point(180, 26);
			this.llbテーブル設定.Name = "llbテーブル設定";
			this.llbテーブル設定.Size = new System.Drawing.Size(151, 12);
			this.llbテーブル設定.TabIndex = 1;
			this.llbテーブル設定.TabStop = true;
			this.llbテーブル設定.Text = "バックアップ対象テーブルの設定";
			this.llbテーブル設定.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
			// 
			// llb基本設定
			// 
			this.llb基本設定.AutoSize = true;
			this.llb基本設定.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llb基本設定.Location = new System.Drawing.Point(120, 26);
			this.llb基本設定.Name = "llb基本設定";
			this.llb基本設定.Size = new System.Drawing.Size(53, 12);
			this.llb基本設定.TabIndex = 0;
			this.llb基本設定.TabStop = true;
			this.llb基本設定.Text = "基本設定";
			this.llb基本設定.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
			// 
			// pnl基本設定
			// 
			this.pnl基本設定.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnl基本設定.BackColor = System.Drawing.Color.Transparent;
			this.pnl基本設定.Controls.Add(this.label2);
			this.pnl基本設定.Controls.Add(this.groupBox2);
			this.pnl基本設定.Controls.Add(this.groupBox1);
			this.pnl基本設定.Location = new System.Drawing.Point(414, 80);
			this.pnl基本設定.Name = "pnl基本設定";
			this.pnl基本設定.Size = new System.Drawing.Size(492, 288);
			this.pnl基本設定.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label2.ForeColor = System.Drawing.SystemColors.Window;
			this.label2.Location = new System.Drawing.Point(14, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(76, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "基本設定";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chk日曜);
			this.groupBox2.Controls.Add(this.chk土曜);
			this.groupBox2.Controls.Add(this.chk金曜);
			this.groupBox2.Controls.Add(this.chk木曜);
			this.groupBox2.Controls.Add(this.chk水曜);
			this.groupBox2.Controls.Add(this.chk火曜);
			this.groupBox2.Controls.Add(this.chk月曜);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.cmb分);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.cmb時);
			this.groupBox2.Location = new System.Drawing.Point(37, 42);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(418, 101);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "起動時刻";
			// 
			// chk日曜
			// 
			this.chk日曜.AutoSize = true;
			this.chk日曜.Location = new System.Drawing.Point(343, 27);
			this.chk日曜.Name = "chk日曜";
			this.chk日曜.Size = new System.Drawing.Size(48, 16);
			this.chk日曜.TabIndex = 24;
			this.chk日曜.TabStop = false;
			this.chk日曜.Text = "日曜";
			this.chk日曜.UseVisualStyleBackColor = true;
			this.chk日曜.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// chk土曜
			// 
			this.chk土曜.AutoSize = true;
			this.chk土曜.Location = new System.Drawing.Point(289, 27);
			this.chk土曜.Name = "chk土曜";
			this.chk土曜.Size = new System.Drawing.Size(48, 16);
			this.chk土曜.TabIndex = 23;
			this.chk土曜.TabStop = false;
			this.chk土曜.Text = "土曜";
			this.chk土曜.UseVisualStyleBackColor = true;
			// 
			// chk金曜
			// 
			this.chk金曜.AutoSize = true;
			this.chk金曜.Location = new System.Drawing.Point(235, 27);
			this.chk金曜.Name = "chk金曜";
			this.chk金曜.Size = new System.Drawing.Size(48, 16);
			this.chk金曜.TabIndex = 22;
			this.chk金曜.TabStop = false;
			this.chk金曜.Text = "金曜";
			this.chk金曜.UseVisualStyleBackColor = true;
			// 
			// chk木曜
			// 
			this.chk木曜.AutoSize = true;
			this.chk木曜.Location = new System.Drawing.Point(181, 27);
			this.chk木曜.Name = "chk木曜";
			this.chk木曜.Size = new System.Drawing.Size(48, 16);
			this.chk木曜.TabIndex = 21;
			this.chk木曜.TabStop = false;
			this.chk木曜.Text = "木曜";
			this.chk木曜.UseVisualStyleBackColor = true;
			// 
			// chk水曜
			// 
			this.chk水曜.AutoSize = true;
			this.chk水曜.Location = new System.Drawing.Point(127, 27);
			this.chk水曜.Name = "chk水曜";
			this.chk水曜.Size = new System.Drawing.Size(48, 16);
			this.chk水曜.TabIndex = 20;
			this.chk水曜.TabStop = false;
			this.chk水曜.Text = "水曜";
			this.chk水曜.UseVisualStyleBackColor = true;
			// 
			// chk火曜
			// 
			this.chk火曜.AutoSize = true;
			this.chk火曜.Location = new System.Drawing.Point(73, 27);
			this.chk火曜.Name = "chk火曜";
			this.chk火曜.Size = new System.Drawing.Size(48, 16);
			this.chk火曜.TabIndex = 19;
			this.chk火曜.TabStop = false;
			this.chk火曜.Text = "火曜";
			this.chk火曜.UseVisualStyleBackColor = true;
			// 
			// chk月曜
			// 
			this.chk月曜.AutoSize = true;
			this.chk月曜.Location = new System.Drawing.Point(20, 27);
			this.chk月曜.Name = "chk月曜";
			this.chk月曜.Size = new System.Drawing.Size(48, 16);
			this.chk月曜.TabIndex = 18;
			this.chk月曜.TabStop = false;
			this.chk月曜.Text = "月曜";
			this.chk月曜.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(153, 64);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(17, 12);
			this.label8.TabIndex = 17;
			this.label8.Text = "分";
			// 
			// cmb分
			// 
			this.cmb分.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb分.FormattingEnabled = true;
			this.cmb分.Location = new System.Drawing.Point(96, 61);
			this.cmb分.Name = "cmb分";
			this.cmb分.Size = new System.Drawing.Size(50, 20);
			this.cmb分.TabIndex = 16;
			this.cmb分.TabStop = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(76, 64);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(17, 12);
			this.label7.TabIndex = 15;
			this.label7.Text = "時";
			// 
			// cmb時
			// 
			this.cmb時.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb時.FormattingEnabled = true;
			this.cmb時.Location = new System.Drawing.Point(20, 61);
			this.cmb時.Name = "cmb時";
			this.cmb時.Size = new System.Drawing.Size(50, 20);
			this.cmb時.TabIndex = 13;
			this.cmb時.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.btn作業用検索);
			this.groupBox1.Controls.Add(this.btn出力先検索);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.txtWorkDir);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.txtOutDir);
			this.groupBox1.Location = new System.Drawing.Point(37, 163);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(418, 95);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "ディレクトリ";
			// 
			// btn作業用検索
			// 
			this.btn作業用検索.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn作業用検索.Location = new System.Drawing.Point(389, 50);
			this.btn作業用検索.Name = "btn作業用検索";
			this.btn作業用検索.Size = new System.Drawing.Size(23, 23);
			this.btn作業用検索.TabIndex = 13;
			this.btn作業用検索.TabStop = false;
			this.btn作業用検索.Text = "...";
			this.btn作業用検索.UseVisualStyleBackColor = true;
			this.btn作業用検索.Click += new System.EventHandler(this.Button_Click);
			// 
			// btn出力先検索
			// 
			this.btn出力先検索.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn出力先検索.Location = new System.Drawing.Point(389, 25);
			this.btn出力先検索.Name = "btn出力先検索";
			this.btn出力先検索.Size = new System.Drawing.Size(23, 23);
			this.btn出力先検索.TabIndex = 12;
			this.btn出力先検索.TabStop = false;
			this.btn出力先検索.Text = "...";
			this.btn出力先検索.UseVisualStyleBackColor = true;
			this.btn出力先検索.Click += new System.EventHandler(this.Button_Click);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(19, 55);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(49, 12);
			this.label10.TabIndex = 9;
			this.label10.Text = "作業用";
			// 
			// txtWorkDir
			// 
			this.txtWorkDir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWorkDir.BackColor = System.Drawing.SystemColors.Window;
			this.txtWorkDir.Location = new System.Drawing.Point(73, 52);
			this.txtWorkDir.Name = "txtWorkDir";
			this.txtWorkDir.Size = new System.Drawing.Size(310, 19);
			this.txtWorkDir.TabIndex = 8;
			this.txtWorkDir.TabStop = false;
			this.txtWorkDir.Text = "c:\\aaaaaa\\bbbbbb\\ccccc";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(19, 30);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(49, 12);
			this.label4.TabIndex = 7;
			this.label4.Text = "出力先";
			// 
			// txtOutDir
			// 
			this.txtOutDir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtOutDir.BackColor = System.Drawing.SystemColors.Window;
			this.txtOutDir.Location = new System.Drawing.Point(73, 27);
			this.txtOutDir.Name = "txtOutDir";
			this.txtOutDir.Size = new System.Drawing.Size(310, 19);
			this.txtOutDir.TabIndex = 6;
			this.txtOutDir.TabStop = false;
			this.txtOutDir.Text = "c:\\aaaaaa\\bbbbbb\\ccccc";
			// 
			// pnlDB接続設定
			// 
			this.pnlDB接続設定.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlDB接続設定.BackColor = System.Drawing.Color.Transparent;
			this.pnlDB接続設定.Controls.Add(this.label3);
			this.pnlDB接続設定.Controls.Add(this.dgvDB接続設定);
			this.pnlDB接続設定.Location = new System.Drawing.Point(455, 49);
			this.pnlDB接続設定.Name = "pnlDB接続設定";
			this.pnlDB接続設定.Size = new System.Drawing.Size(492, 288);
			this.pnlDB接続設定.TabIndex = 21;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label3.ForeColor = System.Drawing.SystemColors.Window;
			this.label3.Location = new System.Drawing.Point(14, 10);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(157, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "データベース接続設定";
			// 
			// dgvDB接続設定
			// 
			this.dgvDB接続設定.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvDB接続設定.BackgroundColor = System.Drawing.SystemColors.Info;
			this.dgvDB接続設定.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvDB接続設定.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.設定名,
            this.設定値});
			this.dgvDB接続設定.Location = new System.Drawing.Point(14, 31);
			this.dgvDB接続設定.MultiSelect = false;
			this.dgvDB接続設定.Name = "dgvDB接続設定";
			this.dgvDB接続設定.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dgvDB接続設定.RowHeadersWidth = 24;
			this.dgvDB接続設定.RowTemplate.Height = 21;
			this.dgvDB接続設定.Size = new System.Drawing.Size(466, 254);
			this.dgvDB接続設定.TabIndex = 0;
			// 
			// 設定名
			// 
			this.設定名.HeaderText = "設定名";
			this.設定名.Name = "設定名";
			this.設定名.Width = 200;
			// 
			// 設定値
			// 
			this.設定値.HeaderText = "設定値";
			this.設定値.Name = "設定値";
			this.設定値.Width = 200;
			// 
			// pnlオペレーション
			// 
			this.pnlオペレーション.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlオペレーション.BackColor = System.Drawing.Color.Transparent;
			this.pnlオペレーション.Controls.Add(this.txtServerProgram);
			this.pnlオペレーション.Controls.Add(this.label9);
			this.pnlオペレーション.Controls.Add(this.btnサービス削除);
			this.pnlオペレーション.Controls.Add(this.btnサービス登録);
			this.pnlオペレーション.Controls.Add(this.lbl稼動状況);
			this.pnlオペレーション.Controls.Add(this.btn再起動);
			this.pnlオペレーション.Controls.Add(this.btn停止);
			this.pnlオペレーション.Controls.Add(this.btn起動);
			this.pnlオペレーション.Controls.Add(this.label6);
			this.pnlオペレーション.Controls.Add(this.label5);
			this.pnlオペレーション.Location = new System.Drawing.Point(377, 122);
			this.pnlオペレーション.Name = "pnlオペレーション";
			this.pnlオペレーション.Size = new System.Drawing.Size(492, 288);
			this.pnlオペレーション.TabIndex = 23;
			// 
			// txtServerProgram
			// 
			this.txtServerProgram.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.txtServerProgram.Location = new System.Drawing.Point(136, 159);
			this.txtServerProgram.Name = "txtServerProgram";
			this.txtServerProgram.ReadOnly = true;
			this.txtServerProgram.Size = new System.Drawing.Size(318, 19);
			this.txtServerProgram.TabIndex = 12;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(51, 162);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(81, 12);
			this.label9.TabIndex = 9;
			this.label9.Text = "ｻｰﾊﾞｰﾌﾟﾛｸﾞﾗﾑ";
			// 
			// btnサービス削除
			// 
			this.btnサービス削除.BackColor = System.Drawing.SystemColors.Info;
			this.btnサービス削除.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnサービス削除.Location = new System.Drawing.Point(269, 193);
			this.btnサービス削除.Name = "btnサービス削除";
			this.btnサービス削除.Size = new System.Drawing.Size(108, 23);
			this.btnサービス削除.TabIndex = 8;
			this.btnサービス削除.Text = "サービスから削除";
			this.btnサービス削除.UseVisualStyleBackColor = false;
			this.btnサービス削除.Click += new System.EventHandler(this.Button_Click);
			// 
			// btnサービス登録
			// 
			this.btnサービス登録.BackColor = System.Drawing.SystemColors.Info;
			this.btnサービス登録.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnサービス登録.Location = new System.Drawing.Point(136, 193);
			this.btnサービス登録.Name = "btnサービス登録";
			this.btnサービス登録.Size = new System.Drawing.Size(108, 23);
			this.btnサービス登録.TabIndex = 7;
			this.btnサービス登録.Text = "サービスに登録";
			this.btnサービス登録.UseVisualStyleBackColor = false;
			this.btnサービス登録.Click += new System.EventHandler(this.Button_Click);
			// 
			// lbl稼動状況
			// 
			this.lbl稼動状況.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.lbl稼動状況.Location = new System.Drawing.Point(134, 63);
			this.lbl稼動状況.Name = "lbl稼動状況";
			this.lbl稼動状況.Size = new System.Drawing.Size(243, 12);
			this.lbl稼動状況.TabIndex = 6;
			this.lbl稼動状況.Text = "停止中";
			// 
			// btn再起動
			// 
			this.btn再起動.BackColor = System.Drawing.SystemColors.Info;
			this.btn再起動.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btn再起動.Location = new System.Drawing.Point(302, 92);
			this.btn再起動.Name = "btn再起動";
			this.btn再起動.Size = new System.Drawing.Size(75, 23);
			this.btn再起動.TabIndex = 5;
			this.btn再起動.Text = "再起動";
			this.btn再起動.UseVisualStyleBackColor = false;
			this.btn再起動.Visible = false;
			this.btn再起動.Click += new System.EventHandler(this.Button_Click);
			// 
			// btn停止
			// 
			this.btn停止.BackColor = System.Drawing.SystemColors.Info;
			this.btn停止.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btn停止.Location = new System.Drawing.Point(221, 92);
			this.btn停止.Name = "btn停止";
			this.btn停止.Size = new System.Drawing.Size(75, 23);
			this.btn停止.TabIndex = 4;
			this.btn停止.Text = "停止";
			this.btn停止.UseVisualStyleBackColor = false;
			this.btn停止.Click += new System.EventHandler(this.Button_Click);
			// 
			// btn起動
			// 
			this.btn起動.BackColor = System.Drawing.SystemColors.Info;
			this.btn起動.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btn起動.Location = new System.Drawing.Point(139, 92);
			this.btn起動.Name = "btn起動";
			this.btn起動.Size = new System.Drawing.Size(75, 23);
			this.btn起動.TabIndex = 3;
			this.btn起動.Text = "起動";
			this.btn起動.UseVisualStyleBackColor = false;
			this.btn起動.Click += new System.EventHandler(this.Button_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(51, 63);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(63, 12);
			this.label6.TabIndex = 2;
			this.label6.Text = "現在の状態";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label5.ForeColor = System.Drawing.SystemColors.Window;
			this.label5.Location = new System.Drawing.Point(14, 10);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(61, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "サービス";
			// 
			// llbサービス
			// 
			this.llbサービス.AutoSize = true;
			this.llbサービス.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llbサービス.Location = new System.Drawing.Point(412, 26);
			this.llbサービス.Name = "llbサービス";
			this.llbサービス.Size = new System.Drawing.Size(42, 12);
			this.llbサービス.TabIndex = 24;
			this.llbサービス.TabStop = true;
			this.llbサービス.Text = "サービス";
			this.llbサービス.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
			// 
			// lblVersion
			// 
			this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblVersion.AutoSize = true;
			this.lblVersion.ForeColor = System.Drawing.Color.Blue;
			this.lblVersion.Location = new System.Drawing.Point(12, 345);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(55, 12);
			this.lblVersion.TabIndex = 102;
			this.lblVersion.Text = "ver 0.0.0.0";
			// 
			// llbMilazo
			// 
			this.llbMilazo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.llbMilazo.AutoSize = true;
			this.llbMilazo.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.llbMilazo.Location = new System.Drawing.Point(89, 344);
			this.llbMilazo.Name = "llbMilazo";
			this.llbMilazo.Size = new System.Drawing.Size(217, 12);
			this.llbMilazo.TabIndex = 103;
			this.llbMilazo.TabStop = true;
			this.llbMilazo.Text = "Copyright (C)  2008 Example Corp";
			this.llbMilazo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.ClientSize = new System.Drawing.Size(492, 366);
			this.Controls.Add(this.llbMilazo);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.pnl基本設定);
			this.Controls.Add(this.pnlオペレーション);
			this.Controls.Add(this.pnlテーブル設定);
			this.Controls.Add(this.btn反映);
			this.Controls.Add(this.btn再読込);
			this.Controls.Add(this.pnlDB接続設定);
			this.Controls.Add(this.llbサービス);
			this.Controls.Add(this.llb基本設定);
			this.Controls.Add(this.llbテーブル設定);
			this.Controls.Add(this.llbDB接続設定);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Lambda - ＤＢバックアップ";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.pnlテーブル設定.ResumeLayout(false);
			this.pnlテーブル設定.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvテーブル設定)).EndInit();
			this.pnl基本設定.ResumeLayout(false);
			this.pnl基本設定.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pnlDB接続設定.ResumeLayout(false);
			this.pnlDB接続設定.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvDB接続設定)).EndInit();
			this.pnlオペレーション.ResumeLayout(false);
			this.pnlオペレーション.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region 初期化

		/// <summary>
		/// 初期化処理開始
		/// </summary>
		public void xStart()
		{
			//初期化
			this._Initialize();
			// The form starts minimized and hidden from the taskbar, so it appears to the user
			// only through the tray icon.
			this.Show();
		}

		private void _Initialize()
		{
			// Shows the version reported for the DBBackupClient system id in place of the
			// placeholder text set by the designer.
			lblVersion.Text = "Ver." + clsVersionInfo.xGetVersion(enmSystemID.DBBackupClient).ToString();

			cmb時.Items.Clear();
			// Items are two-digit strings, e.g. 7 becomes "07", so that an "HH:MM" value from the
			// settings matches an item's text, and _SaveSettings rebuilds the time from these
			// texts.
			for (int i = 0; i <= 23; i++)
			{
				cmb時.Items.Add(i.ToString("00"));
			}
			// Minutes run from "00" to "59", built the same way as the hours.
			cmb分.Items.Clear();
			for (int i = 0; i <= 59; i++)
			{
				cmb分.Items.Add(i.ToString("00"));
			}

			this._LoadSettings_DB設定();
			this._LoadBackup設定();

			// Runs after the settings are loaded; it decides which service buttons are enabled on
			// the service page.
			this._稼働状況取得();
			
			// A relative name resolves against the programs' folder, whatever the current
			// directory. The text box is filled only when the file is actually there.
			myServerProgramName_ = Path.GetFullPath(Path.Combine(clsDBBackupInfo.xHomeDirName, myServerProgramName_));
			if (File.Exists(myServerProgramName_))
			{
				txtServerProgram.Text = myServerProgramName_;
			}

			// A null event argument is passed, so the handler must rely only on sender. This opens
			// the basic settings page on start.
			this.LinkLabel_LinkClicked(llb基本設定,null);
		}

		/// <summary>
		/// サーバープログラムの稼動状態取得
		/// </summary>
		private void _稼働状況取得()
		{
			// This text stays for any status other than Running or Stopped (for example a pending
			// state), and then the start, stop and restart buttons all remain disabled below.
			lbl稼動状況.Text = "不明（接続失敗）";
			try
			{
				// The service name must match the name the service registers under; if no such
				// service exists, reading Status throws, the catch swallows it and the label keeps
				// the "unknown" text.
				myServiceController_ = new ServiceController("LambdaDBBackupService");
				// Only Running and Stopped change the label; any other status keeps the text set
				// above.
				if (myServiceController_.Status == ServiceControllerStatus.Running)
				{
					lbl稼動状況.Text = "稼働中";
				}
				else if (myServiceController_.Status == ServiceControllerStatus.Stopped)
				{
					lbl稼動状況.Text = "停止中";
				}
			}
			catch (Exception)
			{
			}

			// All three start at disabled, so a status that matches neither branch below leaves
			// the service unusable until install or uninstall refreshes it.
			btn起動.Enabled = false;
			btn停止.Enabled = false;
			btn再起動.Enabled = false;
			// Button enabling is decided from the label text, so these prefixes must match the
			// strings written above.
			if (lbl稼動状況.Text.StartsWith("稼働中"))
			{
				btn停止.Enabled = true;
				btn再起動.Enabled = true;
			}
			else if (lbl稼動状況.Text.StartsWith("停止中"))
			{
				btn起動.Enabled = true;
			}

			// Install and uninstall stay available whatever the status, since they are the only
			// way out of the "unknown" state.
			btnサービス登録.Enabled = true;
			btnサービス削除.Enabled = true;
		}
		/// <summary>
		/// バックアップ設定の読込
		/// </summary>
		private void _LoadBackup設定()
		{
			// Refreshes the static members of clsDBBackupInfo; everything below reads those
			// members.
			clsDBBackupInfo.xLoad();
			
			// Every box is cleared first, so a reload does not keep days that were checked before
			// but are no longer stored.
			chk日曜.Checked = false;
			chk月曜.Checked = false;
			chk火曜.Checked = false;
			chk水曜.Checked = false;
			chk木曜.Checked = false;
			chk金曜.Checked = false;
			chk土曜.Checked = false;
			// Day codes run from "0" for Sunday to "6" for Saturday, the same codes _SaveSettings
			// writes. Unknown codes are ignored, and duplicates just set the same box again.
			for (int i = 0; i < clsDBBackupInfo.xRunDays.Length; i++)
			{
				if (clsDBBackupInfo.xRunDays[i] == "0")
				{
					chk日曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "1")
				{
					chk月曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "2")
				{
					chk火曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "3")
				{
					chk水曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "4")
				{
					chk木曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "5")
				{
					chk金曜.Checked = true;
				}
				if (clsDBBackupInfo.xRunDays[i] == "6")
				{
					chk土曜.Checked = true;
				}
			}
			
			// Only a value in "HH:MM" form is applied, e.g. "07:30" sets hour "07" and minute
			// "30". Any other length leaves the combo boxes as they were.
			if (clsDBBackupInfo.xRunTime.Length == 5)
			{
				this.cmb時.Text = clsDBBackupInfo.xRunTime.Split(':')[0];
				this.cmb分.Text = clsDBBackupInfo.xRunTime.Split(':')[1];
			}
			// The folders are shown exactly as stored; they are checked only when saving.
			txtOutDir.Text = clsDBBackupInfo.xBackupDirName;
			txtWorkDir.Text = clsDBBackupInfo.xTempDirName;
			
			// Clearing first keeps a reload from appending a second copy of the list.
			dgvテーブル設定.Rows.Clear();
			for (int i = 0; i < clsDBBackupInfo.xBackupTableNames.Length; i++)
			{
				dgvテーブル設定.Rows.Add(new object[] { clsDBBackupInfo.xBackupTableNames[i] });
			}
		}
		/// <summary>
		/// ＤＢ接続設定の読込
		/// </summary>
		private void _LoadSettings_DB設定()
		{
			// A fresh handler replaces the previous one each time, so a later save writes through
			// the handler from the most recent load.
			myDB設定_ = new clsSettingFileHandler();
			// When the file cannot be loaded, a new one is created, so the grid still gets a table
			// to fill.
			if (myDB設定_.xLoad(Path.Combine(clsDBBackupInfo.xHomeDirName, "Lambda.DB.conf")) == false)
			{
				myDB設定_.xCreate();
			}
			// The columns are read by the names "設定名" and "設定値", while _SaveSettings adds rows by
			// position, so the table's columns must be in name-then-value order.
			DataTable objData = myDB設定_.xGetData();

			dgvDB接続設定.Rows.Clear();
			for (int i = 0; i < objData.Rows.Count; i++)
			{
				dgvDB接続設定.Rows.Add(new object[] {	objData.Rows[i]["設定名"].ToString(),
														objData.Rows[i]["設定値"].ToString()});
			}
		}
		#endregion

		#region 設定保存
		/// <summary>
		/// 現在の設定を保存
		/// </summary>
		private void _SaveSettings()
		{
			bool ret = false;
			// Any check that fails shows a warning and returns before anything is stored, so
			// nothing is saved at all.
			string strMessage = "";

			//入力チェック
			txtOutDir.Text = txtOutDir.Text.Trim();
			txtWorkDir.Text = txtWorkDir.Text.Trim();
			// Path.GetFullPath throws on an empty string, so it only runs on non-empty text. Empty
			// text then fails Directory.Exists and is reported as a bad folder.
			if (txtOutDir.Text.Length > 0)
			{
				// A relative path is resolved against the current working directory and written
				// back, so the saved value is always absolute.
				txtOutDir.Text = Path.GetFullPath(txtOutDir.Text);
			}
			if (Directory.Exists(txtOutDir.Text) == false)
			{
				strMessage = "出力先ディレクトリに誤りがあります。";
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtOutDir.Focus();
				return;
			}
			if (txtWorkDir.Text.Length > 0)
			{
				txtWorkDir.Text = Path.GetFullPath(txtWorkDir.Text);
			}
			if (Directory.Exists(txtWorkDir.Text) == false)
			{
				strMessage = "作業用ディレクトリに誤りがあります。";
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtWorkDir.Focus();
				return;
			}
			// Days are appended in a fixed Sunday-to-Saturday order, whatever order the boxes were
			// checked in, using the codes _LoadBackup設定 reads.
			string strRunDay = "";
			if (chk日曜.Checked == true)
			{
				strRunDay += "0;";
			}
			if (chk月曜.Checked == true)
			{
				strRunDay += "1;";
			}
			if (chk火曜.Checked == true)
			{
				strRunDay += "2;";
			}
			if (chk水曜.Checked == true)
			{
				strRunDay += "3;";
			}
			if (chk木曜.Checked == true)
			{
				strRunDay += "4;";
			}
			if (chk金曜.Checked == true)
			{
				strRunDay += "5;";
			}
			if (chk土曜.Checked == true)
			{
				strRunDay += "6;";
			}
			// This drops the trailing separator. For example, Monday and Wednesday give "1;3;",
			// then "1;3", then {"1","3"}. With no day checked, Split yields a single empty string,
			// not an empty array.
			if (strRunDay.Length > 0)
			{
				strRunDay = strRunDay.Substring(0, strRunDay.Length - 1);
			}
			clsDBBackupInfo.xRunDays = strRunDay.Split(';');

            //起動時刻
            string strTime = cmb時.Text + ":" + cmb分.Text;
            // For example, "07" and "30" give "07:30", which is five characters long and passes
            // the length check in _LoadBackup設定 on the next load.
            clsDBBackupInfo.xRunTime = strTime;
            
            // The folder paths stored here are the absolute paths that were checked above.
            clsDBBackupInfo.xBackupDirName = txtOutDir.Text;
			clsDBBackupInfo.xTempDirName = txtWorkDir.Text;

            //バックアップ対象テーブル
            string strBackupTable = "";
			// Rows whose table name is null are skipped, which includes the grid's blank new-entry
			// row.
			for (int i = 0; i < dgvテーブル設定.Rows.Count; i++)
			{
				// Names are joined with ";" and split again below. For example, rows "A" and "B"
				// give "A;B" and then {"A","B"}, and no rows give {""}; a name that contains ";"
				// comes back as two names.
				if (dgvテーブル設定.Rows[i].Cells["テーブル名"].Value != null)
				{
					if (strBackupTable != "")
					{
						strBackupTable += ";";
					}
					strBackupTable += dgvテーブル設定.Rows[i].Cells["テーブル名"].Value.ToString();
				}
			}
			clsDBBackupInfo.xBackupTableNames = strBackupTable.Split(';');
			
			//ＤＢ設定
			DataTable objData = myDB設定_.xGetData();
			// The DB table is rebuilt entirely from the grid, so a row deleted in the grid is
			// dropped from the file on save.
			objData.Rows.Clear();
			// Only rows with a non-null setting name are kept, and a null value is stored as it
			// is.
			for (int i = 0; i < dgvDB接続設定.Rows.Count; i++)
			{
				if (dgvDB接続設定.Rows[i].Cells["設定名"].Value != null)
				{
					objData.Rows.Add(new object[] {	dgvDB接続設定.Rows[i].Cells["設定名"].Value,
													dgvDB接続設定.Rows[i].Cells["設定値"].Value});
				}
			}
			// The rebuilt table is handed back to the handler before its xSave below writes it
			// out.
			myDB設定_.xSetData(objData);

			// The DB connection file is written only if the backup settings saved first. A failure
			// in either shows the single failure message.
			ret = clsDBBackupInfo.xSave();
			if (ret == true)
			{
				ret = myDB設定_.xSave();
			}

			if (ret == true)
			{
				strMessage = "設定を保存しました。";
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				strMessage = "設定の保存に失敗しました。";
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		/// <summary>
		/// フォルダ選択
		/// </summary>
		/// <param name="TextBox">入出力するテキストボックス</param>
		private void _SearchDir(TextBox TextBox)
		{
			// If the dialog is cancelled, the text box keeps its current value.
			FolderBrowserDialog dlgFolderBrowserDialog = new FolderBrowserDialog();
			if (dlgFolderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				TextBox.Text = dlgFolderBrowserDialog.SelectedPath;
			}
		}
		#endregion

		#region サービスオペレーション
		private clsRet _起動()
		{
			// Starts with no error; only an exception in the try block marks it as failed.
			clsRet objRet = new clsRet();
			try
			{
				// The short pause and DoEvents let the form repaint before Start, which can block
				// the UI thread.
				Thread.Sleep(100);
				// Lets queued UI messages run before Start is sent.
				Application.DoEvents();

				// Start and Stop only send the request and do not wait, so the label shows the
				// requested state, not one that has been confirmed.
				myServiceController_.Start();

				lbl稼動状況.Text = "稼動中";
				btn起動.Enabled = false;
				btn停止.Enabled = true;
				btn再起動.Enabled = true;
			}
			catch (Exception e)
			{
				// The message and stack trace are kept for Button_Click to show. The label and
				// buttons are left unchanged, because the lines that update them come after Start.
				objRet.xSetError(e.Message + e.StackTrace);
			}

			return objRet;
		}
		private clsRet _停止()
		{
			clsRet objRet = new clsRet();
			try
			{
				// If Stop throws, the lines after it are skipped, so the label and buttons keep
				// their previous state.
				myServiceController_.Stop();

				lbl稼動状況.Text = "停止中";
				btn起動.Enabled = true;
				btn停止.Enabled = false;
				btn再起動.Enabled = false;
			}
			catch (Exception e)
			{
				objRet.xSetError(e.Message + e.StackTrace);
			}
			return objRet;
		}
		private clsRet _再起動()
		{
			clsRet objRet = new clsRet();
			// Start runs only if Stop raised no error.
			objRet = this._停止();
			if (objRet.xIsError == false)
			{
				objRet = this._起動();
			}
			return objRet;
		}
		private clsRet _サービス登録()
		{
			// Failures are reported here by a message box, so the returned object never carries an
			// error.
			clsRet ret = new clsRet();
			string strMessage = "";
			Process objProcess = null;
			try
			{
				objProcess = new Process();
				// The argument is quoted so paths containing spaces reach InstallUtil as one
				// argument. WaitForExit keeps the status refresh below from running before the
				// install finishes.
				objProcess.StartInfo.FileName = @"C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\InstallUtil.exe";
				// The path is resolved once in _Initialize, so install and uninstall always act on
				// the same file.
				objProcess.StartInfo.Arguments = "\"" + myServerProgramName_ + "\"";
				Boolean result = objProcess.Start();
				if (result)
				{
					// Blocks the UI thread until InstallUtil exits.
					objProcess.WaitForExit();
				}
			}
			catch (Exception e)
			{
				strMessage = "サービスの登録に失敗しました。" + Environment.NewLine;
				strMessage += e.Message + e.StackTrace;
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// The process object is disposed whether or not the install raised an exception.
			if (objProcess != null) objProcess.Dispose();
			// The status is re-read even after a failure, so the buttons reflect whatever state
			// the service ended up in.
			this._稼働状況取得();
			return ret;
		}
		private clsRet _サービス削除()
		{
			// Works like _サービス登録, with the uninstall switch added to the arguments.
			clsRet ret = new clsRet();
			string strMessage = "";
			Process objProcess = null;
			try
			{
				objProcess = new Process();
				objProcess.StartInfo.FileName = @"C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\InstallUtil.exe";
				// The "-u" switch tells InstallUtil to uninstall the same assembly it was given
				// for install.
				objProcess.StartInfo.Arguments = "\"" + myServerProgramName_ + "\"" + " -u";
				Boolean result = objProcess.Start();
				if (result)
				{
					objProcess.WaitForExit();
				}
			}
			catch (Exception e)
			{
				strMessage = "サービスの削除に失敗しました。" + Environment.NewLine;
				strMessage += e.Message + e.StackTrace;
				MessageBox.Show(strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			if (objProcess != null) objProcess.Dispose();
			// Refreshes the status after the uninstall so the buttons match the new state of the
			// service.
			this._稼働状況取得();
			
			return ret;
		}
		#endregion		
		#region イベントハンドラ
		private void menu_Click(object sender,System.EventArgs e)
		{
			// The cursor in use before the click is saved here and restored at the end.
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			
			bool[] enables = new bool[this.Controls.Count];
			for (int i = 0; i < this.Controls.Count; i++)
			{
				enables[i] = this.Controls[i].Enabled;
			}

			MenuItem item = (MenuItem)sender; 
			if (item == this.menu設定)
			{
                // The form starts minimized, so its state is restored before it is shown and
                // brought to the front.
                this.WindowState = FormWindowState.Normal;
				this.Show();
				this.Activate();
			}
			else if (item == this.menu終了)
			{
				// Close is cancelled by frmMain_Closing, so Dispose and Application.Exit are
				// what actually end the program.
				this.Close();
				this.Dispose(true);
				Application.Exit();
			}
			this.Cursor = oldCursor;
		}
		
		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			// Does the same as the settings menu item: restore, show and bring to the front.
			this.WindowState = FormWindowState.Normal;
			this.Show();
			this.Activate();
		}
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing the window only hides it, so the tray icon stays alive. A real exit has to
			// go through the tray's exit menu or a Windows shutdown.
			e.Cancel = true;
			this.Visible = false;
		}


		private void LinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The wait cursor is reset to Default at the end, not to the cursor that was there
			// before.
			this.Cursor = Cursors.WaitCursor;
            // Each sender is one of the link labels; _Initialize also calls this with llb基本設定 to
            // open the first page.
            LinkLabel lblText = (LinkLabel)sender; 

            if (lblText == llb基本設定)
            {
				this.pnlテーブル設定.Visible = false;
				this.pnlDB接続設定.Visible = false;
				this.pnlオペレーション.Visible = false;
                // Each panel is moved to the same spot under the links, so whichever one is
                // visible fills the shared area.
                this.pnl基本設定.Left = 0;
                this.pnl基本設定.Top = 40;
                this.pnl基本設定.Visible = true;
                this.btn再読込.Visible = true;
                this.btn反映.Visible = true;
            }
            else if (lblText == llbテーブル設定)
            {
				this.pnl基本設定.Visible = false;
				this.pnlDB接続設定.Visible = false;
				this.pnlオペレーション.Visible = false;
				this.pnlテーブル設定.Left = 0;
				this.pnlテーブル設定.Top = 40;
				this.pnlテーブル設定.Visible = true;
                this.btn再読込.Visible = true;
                this.btn反映.Visible = true;
            }
            else if (lblText == llbDB接続設定)
			{
				this.pnl基本設定.Visible = false;
				this.pnlテーブル設定.Visible = false;
				this.pnlオペレーション.Visible = false;
				this.pnlDB接続設定.Left = 0;
				this.pnlDB接続設定.Top = 40;
				this.pnlDB接続設定.Visible = true;
				this.btn再読込.Visible = true;
				this.btn反映.Visible = true;
			}
			else if (lblText == llbサービス)
			{
				this.pnl基本設定.Visible = false;
				this.pnlテーブル設定.Visible = false;
				this.pnlDB接続設定.Visible = false;
				this.pnlオペレーション.Left = 0;
				this.pnlオペレーション.Top = 40;
				this.pnlオペレーション.Visible = true;
				// The reload and save buttons belong to the settings pages only, not to the
				// service page.
				this.btn再読込.Visible = false;
				this.btn反映.Visible = false;
			}
			else if (lblText == llbMilazo)
			{
				// Starting a process with a web address as its file name asks the shell to open
				// it; an exception is caught so a failed launch does nothing more.
				Process objProcess = null;
				try
				{
					objProcess = new Process();
					objProcess.StartInfo.FileName = "http://www.vendor.example/lambda_DBBackup.aspx";
					objProcess.Start();
				}
				catch (Exception exp)
				{
					string strMessage = exp.Message;
				}
			}

            this.Cursor = Cursors.Default;
		}

		private void Button_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// Starts without an error, so only the start, stop and restart branches, which assign
			// objRet, can lead to the failure message below.
			clsRet objRet = new clsRet();
			Button btn = (Button)sender;
			// Each branch compares sender with one known button; a click from any other button
			// does nothing.
			if (btn == btn再読込)
			{
				// Reload re-reads both stores, so unsaved edits on every page are discarded, not
				// just on the page being viewed.
				this._LoadBackup設定();
				this._LoadSettings_DB設定();
			}
			else if (btn == btn反映)
			{
				this._SaveSettings();
			}
			else if (btn == btn出力先検索)
			{
				this._SearchDir(txtOutDir);
			}
			else if (btn == btn作業用検索)
			{
				this._SearchDir(txtWorkDir);
			}
			else if (btn == btn起動)
			{
				objRet = this._起動();
			}
			else if (btn == btn停止)
			{
				objRet = this._停止();
			}
			else if (btn == btn再起動)
			{
				objRet = this._再起動();
			}
			else if (btn == btnサービス登録)
			{
				// The result is not assigned because install and uninstall show their own failure
				// messages.
				this._サービス登録();
			}
			else if (btn == btnサービス削除)
			{
				this._サービス削除();
			}
			if (objRet.xIsError)
			{
				// Shows the message and stack trace recorded by _起動 or _停止.
				MessageBox.Show("サービスの操作に失敗しました。" + Environment.NewLine + objRet.xGetMessage(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			this.Cursor = Cursors.Default;
		}
		
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox chk = (CheckBox)sender;
		}
		
		/// <summary>
		/// Windowsのシャットダウン時には、終了させます
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// On shutdown the form is disposed and the application exits, so the hide-on-close
			// behaviour does not hold Windows up.
			if (e.CloseReason == CloseReason.WindowsShutDown)
			{
				// frmMain_Closing has already cancelled the close; undo that for shutdown.
				e.Cancel = false;
				// Disposing first removes the tray icon before the message loop is told to end.
				this.Dispose(true);
				Application.Exit();
			}
		}
		#endregion
	}
}
