namespace PrisaZa.EZ360Parser.PreParserUI
{
	partial class MainForm
	{
		private enum ControlState
		{
			Initial,
			Initializing,
			BeforeStart,
			Parsing,
			Stoping
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miClearLogs = new System.Windows.Forms.ToolStripMenuItem();
			this.miClearErrors = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miConfigShow = new System.Windows.Forms.ToolStripMenuItem();
			this.miConfigEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.miExit = new System.Windows.Forms.ToolStripMenuItem();
			this.prePaserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miInitialize = new System.Windows.Forms.ToolStripMenuItem();
			this.miStart = new System.Windows.Forms.ToolStripMenuItem();
			this.miStop = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.tsbInitialize = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbStart = new System.Windows.Forms.ToolStripButton();
			this.tsbStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbClearLogs = new System.Windows.Forms.ToolStripButton();
			this.tsbClearErrors = new System.Windows.Forms.ToolStripButton();
			this.tsbExit = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbConfigEdit = new System.Windows.Forms.ToolStripButton();
			this.tsbAbout = new System.Windows.Forms.ToolStripButton();
			this.mainStatusStrip = new System.Windows.Forms.StatusStrip();
			this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsspbProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.tsslWorked = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslParsed = new System.Windows.Forms.ToolStripStatusLabel();
			this.tssSent = new System.Windows.Forms.ToolStripStatusLabel();
			this.tssTransactionQueueToSend = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.mainTabControl = new System.Windows.Forms.TabControl();
			this.logTabPage = new System.Windows.Forms.TabPage();
			this.lvLogs = new System.Windows.Forms.ListView();
			this.lvchInfo = new System.Windows.Forms.ColumnHeader();
			this.errorTabPage = new System.Windows.Forms.TabPage();
			this.lvErrors = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.configTabPage = new System.Windows.Forms.TabPage();
			this.lvConfig = new System.Windows.Forms.ListView();
			this.lvchConfigName = new System.Windows.Forms.ColumnHeader();
			this.lvchConfigValue = new System.Windows.Forms.ColumnHeader();
			this.repoTabPage = new System.Windows.Forms.TabPage();
			this.lvRepository = new System.Windows.Forms.ListView();
			this.lvchRepositoryName = new System.Windows.Forms.ColumnHeader();
			this.lvchRepositoryValue = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mainTimer = new System.Windows.Forms.Timer(this.components);
			this.mainMenuStrip.SuspendLayout();
			this.mainToolStrip.SuspendLayout();
			this.mainStatusStrip.SuspendLayout();
			this.mainTabControl.SuspendLayout();
			this.logTabPage.SuspendLayout();
			this.errorTabPage.SuspendLayout();
			this.configTabPage.SuspendLayout();
			this.repoTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.prePaserToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Size = new System.Drawing.Size(1084, 24);
			this.mainMenuStrip.TabIndex = 0;
			this.mainMenuStrip.Text = "mainMenuStrip";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miClearLogs,
            this.miClearErrors,
            this.toolStripMenuItem1,
            this.configurationToolStripMenuItem,
            this.toolStripMenuItem2,
            this.miExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// miClearLogs
			// 
			this.miClearLogs.Name = "miClearLogs";
			this.miClearLogs.Size = new System.Drawing.Size(148, 22);
			this.miClearLogs.Text = "Clear Logs";
			// 
			// miClearErrors
			// 
			this.miClearErrors.Name = "miClearErrors";
			this.miClearErrors.Size = new System.Drawing.Size(148, 22);
			this.miClearErrors.Text = "Clear Errors";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(145, 6);
			// 
			// configurationToolStripMenuItem
			// 
			this.configurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miConfigShow,
            this.miConfigEdit});
			this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
			this.configurationToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.configurationToolStripMenuItem.Text = "Configuration";
			// 
			// miConfigShow
			// 
			this.miConfigShow.Name = "miConfigShow";
			this.miConfigShow.Size = new System.Drawing.Size(103, 22);
			this.miConfigShow.Text = "Show";
			this.miConfigShow.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// miConfigEdit
			// 
			this.miConfigEdit.Name = "miConfigEdit";
			this.miConfigEdit.Size = new System.Drawing.Size(103, 22);
			this.miConfigEdit.Text = "Edit";
			this.miConfigEdit.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(145, 6);
			// 
			// miExit
			// 
			this.miExit.Name = "miExit";
			this.miExit.Size = new System.Drawing.Size(148, 22);
			this.miExit.Text = "Exit";
			this.miExit.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// prePaserToolStripMenuItem
			// 
			this.prePaserToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miInitialize,
            this.miStart,
            this.miStop});
			this.prePaserToolStripMenuItem.Name = "prePaserToolStripMenuItem";
			this.prePaserToolStripMenuItem.Size = new System.Drawing.Size(64, 20);
			this.prePaserToolStripMenuItem.Text = "PrePaser";
			// 
			// miInitialize
			// 
			this.miInitialize.Name = "miInitialize";
			this.miInitialize.Size = new System.Drawing.Size(117, 22);
			this.miInitialize.Text = "Initialize";
			this.miInitialize.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// miStart
			// 
			this.miStart.Name = "miStart";
			this.miStart.Size = new System.Drawing.Size(117, 22);
			this.miStart.Text = "Start";
			this.miStart.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// miStop
			// 
			this.miStop.Name = "miStop";
			this.miStop.Size = new System.Drawing.Size(117, 22);
			this.miStop.Text = "Stop";
			this.miStop.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAbout});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// miAbout
			// 
			this.miAbout.Name = "miAbout";
			this.miAbout.Size = new System.Drawing.Size(107, 22);
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.AutoSize = false;
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbInitialize,
            this.toolStripSeparator1,
            this.tsbStart,
            this.tsbStop,
            this.toolStripSeparator2,
            this.tsbClearLogs,
            this.tsbClearErrors,
            this.tsbExit,
            this.toolStripSeparator3,
            this.tsbConfigEdit,
            this.tsbAbout});
			this.mainToolStrip.Location = new System.Drawing.Point(0, 24);
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.Size = new System.Drawing.Size(1084, 40);
			this.mainToolStrip.TabIndex = 1;
			this.mainToolStrip.Text = "toolStrip1";
			// 
			// tsbInitialize
			// 
			this.tsbInitialize.AutoSize = false;
			this.tsbInitialize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbInitialize.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.download_icon_24;
			this.tsbInitialize.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbInitialize.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbInitialize.Name = "tsbInitialize";
			this.tsbInitialize.Size = new System.Drawing.Size(37, 37);
			this.tsbInitialize.Text = "Initialize";
			this.tsbInitialize.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 40);
			// 
			// tsbStart
			// 
			this.tsbStart.AutoSize = false;
			this.tsbStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbStart.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.playback_play_icon_24;
			this.tsbStart.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbStart.Name = "tsbStart";
			this.tsbStart.Size = new System.Drawing.Size(37, 37);
			this.tsbStart.Text = "Start";
			this.tsbStart.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// tsbStop
			// 
			this.tsbStop.AutoSize = false;
			this.tsbStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbStop.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.playback_stop_icon_24;
			this.tsbStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbStop.Name = "tsbStop";
			this.tsbStop.Size = new System.Drawing.Size(37, 37);
			this.tsbStop.Text = "Stop";
			this.tsbStop.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 40);
			// 
			// tsbClearLogs
			// 
			this.tsbClearLogs.AutoSize = false;
			this.tsbClearLogs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbClearLogs.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.delete_icon_24;
			this.tsbClearLogs.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbClearLogs.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbClearLogs.Name = "tsbClearLogs";
			this.tsbClearLogs.Size = new System.Drawing.Size(37, 37);
			this.tsbClearLogs.Text = "Clear Logs";
			this.tsbClearLogs.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// tsbClearErrors
			// 
			this.tsbClearErrors.AutoSize = false;
			this.tsbClearErrors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbClearErrors.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.delete_icon_24;
			this.tsbClearErrors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbClearErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbClearErrors.Name = "tsbClearErrors";
			this.tsbClearErrors.Size = new System.Drawing.Size(37, 37);
			this.tsbClearErrors.Text = "Clear Errors";
			this.tsbClearErrors.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// tsbExit
			// 
			this.tsbExit.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbExit.AutoSize = false;
			this.tsbExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbExit.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.doc_export_icon_24;
			this.tsbExit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbExit.Name = "tsbExit";
			this.tsbExit.Size = new System.Drawing.Size(37, 37);
			this.tsbExit.Text = "Exit";
			this.tsbExit.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 40);
			// 
			// tsbConfigEdit
			// 
			this.tsbConfigEdit.AutoSize = false;
			this.tsbConfigEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbConfigEdit.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.cogs_icon_24;
			this.tsbConfigEdit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbConfigEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbConfigEdit.Name = "tsbConfigEdit";
			this.tsbConfigEdit.Size = new System.Drawing.Size(37, 37);
			this.tsbConfigEdit.Text = "Edit Configuration";
			this.tsbConfigEdit.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// tsbAbout
			// 
			this.tsbAbout.AutoSize = false;
			this.tsbAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAbout.Image = global::PrisaZa.EZ360Parser.PreParserUI.Properties.Resources.spechbubble_sq_line_icon_24;
			this.tsbAbout.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbAbout.Name = "tsbAbout";
			this.tsbAbout.Size = new System.Drawing.Size(37, 37);
			this.tsbAbout.Text = "About";
			this.tsbAbout.Click += new System.EventHandler(this.MenuItem_Click);
			// 
			// mainStatusStrip
			// 
			this.mainStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tsspbProgress,
            this.tsslWorked,
            this.tsslParsed,
            this.tssSent,
            this.tssTransactionQueueToSend,
            this.tsslVersion});
			this.mainStatusStrip.Location = new System.Drawing.Point(0, 639);
			this.mainStatusStrip.Name = "mainStatusStrip";
			this.mainStatusStrip.Size = new System.Drawing.Size(1084, 22);
			this.mainStatusStrip.TabIndex = 2;
			this.mainStatusStrip.Text = "mainStatusStrip";
			// 
			// tsslStatus
			// 
			this.tsslStatus.AutoSize = false;
			this.tsslStatus.Name = "tsslStatus";
			this.tsslStatus.Size = new System.Drawing.Size(80, 17);
			this.tsslStatus.Text = "Ready";
			this.tsslStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tsspbProgress
			// 
			this.tsspbProgress.AutoSize = false;
			this.tsspbProgress.MarqueeAnimationSpeed = 0;
			this.tsspbProgress.Name = "tsspbProgress";
			this.tsspbProgress.Size = new System.Drawing.Size(120, 16);
			this.tsspbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// tsslWorked
			// 
			this.tsslWorked.Name = "tsslWorked";
			this.tsslWorked.Size = new System.Drawing.Size(111, 17);
			this.tsslWorked.Text = "Worked: 00:00:00:00";
			// 
			// tsslParsed
			// 
			this.tsslParsed.Name = "tsslParsed";
			this.tsslParsed.Size = new System.Drawing.Size(54, 17);
			this.tsslParsed.Text = "Parsed: 0";
			// 
			// tssSent
			// 
			this.tssSent.Name = "tssSent";
			this.tssSent.Size = new System.Drawing.Size(42, 17);
			this.tssSent.Text = "Sent: 0";
			// 
			// tssTransactionQueueToSend
			// 
			this.tssTransactionQueueToSend.Name = "tssTransactionQueueToSend";
			this.tssTransactionQueueToSend.Size = new System.Drawing.Size(54, 17);
			this.tssTransactionQueueToSend.Text = "Queue: 0";
			// 
			// tsslVersion
			// 
			this.tsslVersion.Name = "tsslVersion";
			this.tsslVersion.Size = new System.Drawing.Size(606, 17);
			this.tsslVersion.Spring = true;
			this.tsslVersion.Text = "v.0.0.0.0";
			this.tsslVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mainTabControl
			// 
			this.mainTabControl.Controls.Add(this.logTabPage);
			this.mainTabControl.Controls.Add(this.errorTabPage);
			this.mainTabControl.Controls.Add(this.configTabPage);
			this.mainTabControl.Controls.Add(this.repoTabPage);
			this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTabControl.ImageList = this.imageList1;
			this.mainTabControl.Location = new System.Drawing.Point(0, 64);
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.SelectedIndex = 0;
			this.mainTabControl.Size = new System.Drawing.Size(1084, 575);
			this.mainTabControl.TabIndex = 4;
			this.mainTabControl.SelectedIndexChanged += new System.EventHandler(this.MainTabControl_SelectedIndexChanged);
			// 
			// logTabPage
			// 
			this.logTabPage.Controls.Add(this.lvLogs);
			this.logTabPage.Location = new System.Drawing.Point(4, 23);
			this.logTabPage.Name = "logTabPage";
			this.logTabPage.Size = new System.Drawing.Size(1076, 548);
			this.logTabPage.TabIndex = 0;
			this.logTabPage.Tag = "0";
			this.logTabPage.Text = "Logs";
			this.logTabPage.UseVisualStyleBackColor = true;
			// 
			// lvLogs
			// 
			this.lvLogs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvchInfo});
			this.lvLogs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvLogs.FullRowSelect = true;
			this.lvLogs.Location = new System.Drawing.Point(0, 0);
			this.lvLogs.Name = "lvLogs";
			this.lvLogs.Size = new System.Drawing.Size(1076, 548);
			this.lvLogs.TabIndex = 2;
			this.lvLogs.UseCompatibleStateImageBehavior = false;
			this.lvLogs.View = System.Windows.Forms.View.Details;
			// 
			// lvchInfo
			// 
			this.lvchInfo.Text = "Information";
			this.lvchInfo.Width = 850;
			// 
			// errorTabPage
			// 
			this.errorTabPage.Controls.Add(this.lvErrors);
			this.errorTabPage.Location = new System.Drawing.Point(4, 23);
			this.errorTabPage.Name = "errorTabPage";
			this.errorTabPage.Size = new System.Drawing.Size(1076, 548);
			this.errorTabPage.TabIndex = 1;
			this.errorTabPage.Tag = "0";
			this.errorTabPage.Text = "Errors";
			this.errorTabPage.UseVisualStyleBackColor = true;
			// 
			// lvErrors
			// 
			this.lvErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader1,
            this.columnHeader2});
			this.lvErrors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvErrors.FullRowSelect = true;
			this.lvErrors.Location = new System.Drawing.Point(0, 0);
			this.lvErrors.Name = "lvErrors";
			this.lvErrors.Size = new System.Drawing.Size(1076, 548);
			this.lvErrors.TabIndex = 3;
			this.lvErrors.UseCompatibleStateImageBehavior = false;
			this.lvErrors.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Date";
			this.columnHeader3.Width = 80;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Time";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Information";
			this.columnHeader2.Width = 850;
			// 
			// configTabPage
			// 
			this.configTabPage.Controls.Add(this.lvConfig);
			this.configTabPage.Location = new System.Drawing.Point(4, 23);
			this.configTabPage.Name = "configTabPage";
			this.configTabPage.Size = new System.Drawing.Size(1076, 548);
			this.configTabPage.TabIndex = 2;
			this.configTabPage.Tag = "0";
			this.configTabPage.Text = "Configuration";
			this.configTabPage.UseVisualStyleBackColor = true;
			// 
			// lvConfig
			// 
			this.lvConfig.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvchConfigName,
            this.lvchConfigValue});
			this.lvConfig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvConfig.FullRowSelect = true;
			this.lvConfig.Location = new System.Drawing.Point(0, 0);
			this.lvConfig.Name = "lvConfig";
			this.lvConfig.Size = new System.Drawing.Size(1076, 548);
			this.lvConfig.TabIndex = 2;
			this.lvConfig.UseCompatibleStateImageBehavior = false;
			this.lvConfig.View = System.Windows.Forms.View.Details;
			// 
			// lvchConfigName
			// 
			this.lvchConfigName.Text = "Name";
			this.lvchConfigName.Width = 200;
			// 
			// lvchConfigValue
			// 
			this.lvchConfigValue.Text = "Value";
			this.lvchConfigValue.Width = 650;
			// 
			// repoTabPage
			// 
			this.repoTabPage.Controls.Add(this.lvRepository);
			this.repoTabPage.Location = new System.Drawing.Point(4, 23);
			this.repoTabPage.Name = "repoTabPage";
			this.repoTabPage.Size = new System.Drawing.Size(1076, 548);
			this.repoTabPage.TabIndex = 3;
			this.repoTabPage.Tag = "0";
			this.repoTabPage.Text = "Repository";
			this.repoTabPage.UseVisualStyleBackColor = true;
			// 
			// lvRepository
			// 
			this.lvRepository.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvchRepositoryName,
            this.lvchRepositoryValue});
			this.lvRepository.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvRepository.FullRowSelect = true;
			this.lvRepository.Location = new System.Drawing.Point(0, 0);
			this.lvRepository.Name = "lvRepository";
			this.lvRepository.Size = new System.Drawing.Size(1076, 548);
			this.lvRepository.TabIndex = 2;
			this.lvRepository.UseCompatibleStateImageBehavior = false;
			this.lvRepository.View = System.Windows.Forms.View.Details;
			// 
			// lvchRepositoryName
			// 
			this.lvchRepositoryName.Text = "Name";
			this.lvchRepositoryName.Width = 200;
			// 
			// lvchRepositoryValue
			// 
			this.lvchRepositoryValue.Text = "Value";
			this.lvchRepositoryValue.Width = 600;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "attention_icon&16.png");
			// 
			// mainTimer
			// 
			this.mainTimer.Interval = 1000;
			this.mainTimer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1084, 661);
			this.Controls.Add(this.mainTabControl);
			this.Controls.Add(this.mainStatusStrip);
			this.Controls.Add(this.mainToolStrip);
			this.Controls.Add(this.mainMenuStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.mainMenuStrip;
			this.Name = "MainForm";
			this.Text = "BRITEFEN - CONTROLLER PREPARSER";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.mainStatusStrip.ResumeLayout(false);
			this.mainStatusStrip.PerformLayout();
			this.mainTabControl.ResumeLayout(false);
			this.logTabPage.ResumeLayout(false);
			this.errorTabPage.ResumeLayout(false);
			this.configTabPage.ResumeLayout(false);
			this.repoTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.MenuStrip mainMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem prePaserToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem miInitialize;
		private System.Windows.Forms.ToolStripMenuItem miStart;
		private System.Windows.Forms.ToolStripMenuItem miStop;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem miExit;
		private System.Windows.Forms.ToolStripMenuItem miAbout;
		private System.Windows.Forms.ToolStrip mainToolStrip;
		private System.Windows.Forms.StatusStrip mainStatusStrip;
		private System.Windows.Forms.ToolStripButton tsbInitialize;
		private System.Windows.Forms.TabControl mainTabControl;
		private System.Windows.Forms.TabPage logTabPage;
		private System.Windows.Forms.ListView lvLogs;
		private System.Windows.Forms.ColumnHeader lvchInfo;
		private System.Windows.Forms.TabPage errorTabPage;
		private System.Windows.Forms.ListView lvErrors;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TabPage configTabPage;
		private System.Windows.Forms.ListView lvConfig;
		private System.Windows.Forms.ColumnHeader lvchConfigName;
		private System.Windows.Forms.ColumnHeader lvchConfigValue;
		private System.Windows.Forms.TabPage repoTabPage;
		private System.Windows.Forms.ListView lvRepository;
		private System.Windows.Forms.ColumnHeader lvchRepositoryName;
		private System.Windows.Forms.ColumnHeader lvchRepositoryValue;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem miConfigShow;
		private System.Windows.Forms.ToolStripMenuItem miConfigEdit;
		private System.Windows.Forms.ToolStripButton tsbStart;
		private System.Windows.Forms.ToolStripButton tsbStop;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton tsbClearLogs;
		private System.Windows.Forms.ToolStripButton tsbClearErrors;
		private System.Windows.Forms.ToolStripButton tsbExit;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton tsbConfigEdit;
		private System.Windows.Forms.ToolStripButton tsbAbout;
		private System.Windows.Forms.ToolStripMenuItem miClearErrors;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem miClearLogs;
		private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
		private System.Windows.Forms.ToolStripProgressBar tsspbProgress;
		private System.Windows.Forms.ToolStripStatusLabel tsslVersion;
		private System.Windows.Forms.ToolStripStatusLabel tsslWorked;
		private System.Windows.Forms.ToolStripStatusLabel tsslParsed;
		private System.Windows.Forms.Timer mainTimer;
        private System.Windows.Forms.ToolStripStatusLabel tssTransactionQueueToSend;
        private System.Windows.Forms.ToolStripStatusLabel tssSent;
    }
}
