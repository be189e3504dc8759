namespace SolriVan.iService.UpdateApp
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TabControl _tabs;
        private System.Windows.Forms.TabPage tabMaster;
        private System.Windows.Forms.TabPage tabUpdate;
        private System.Windows.Forms.TabPage tabTenants;
        private System.Windows.Forms.Button _buttonUpdatePerformUpdates;
        private System.Windows.Forms.ListBox _listBoxUpdateItems;
        private System.Windows.Forms.Label _labelUpdateStatus;
        private System.Windows.Forms.Button _buttonMasterRecreateMasterDatabase;
        private System.Windows.Forms.TextBox _textBoxMasterMasterDatabaseName;
        private System.Windows.Forms.TextBox _textBoxMasterPassword;
        private System.Windows.Forms.TextBox _textBoxMasterUserName;
        private System.Windows.Forms.TextBox _textBoxMasterServerName;
        private System.Windows.Forms.Label _labelMasterStatus;
        private System.Windows.Forms.TabControl _tabsTenants;
        private System.Windows.Forms.TabPage tabTenantsAll;
        private System.Windows.Forms.TabControl _tabsTenantsAll;
        private System.Windows.Forms.TabPage tabTenantsAllSettings;
        private System.Windows.Forms.Button _buttonTenantsAllSettingsSave;
        private System.Windows.Forms.TextBox _textBoxTenantsAllSettingsAgentLimit;
        private System.Windows.Forms.TabPage tabTenantsAllRawMessages;
        private System.Windows.Forms.Button _buttonTenantsAllRawMessagesChoose;
        private System.Windows.Forms.Button _buttonTenantsAllRawMessagesExtract;
        private System.Windows.Forms.TextBox _textBoxTenantsAllRawMessagesFolder;
        private System.Windows.Forms.TabPage tabTenantsAllLandlord;
        private System.Windows.Forms.Button _buttonTenantsAllLandlordChange;
        private System.Windows.Forms.TextBox _textBoxTenantsAllLandlordPassword;
        private System.Windows.Forms.ListBox _listBoxTenantsAllTenants;
        private System.Windows.Forms.Button _buttonTenantsAllDelete;
        private System.Windows.Forms.TabPage tabTenantsNew;
        private System.Windows.Forms.TabPage tabTenantsAllInfo;
        private System.Windows.Forms.TextBox _textBoxTenantsAllInfoName;
        private System.Windows.Forms.ListBox _listBoxTenantsAllInfoDomains;
        private System.Windows.Forms.TabPage tabTenantsImport;
        private System.Windows.Forms.Label _labelTenantsStatus;
        private System.Windows.Forms.Button _buttonTenantsNewCreate;
        public System.Windows.Forms.TextBox _textBoxTenantsNewAdministratorPassword;
        public System.Windows.Forms.TextBox _textBoxTenantsNewAdministratorLoginName;
        public System.Windows.Forms.TextBox _textBoxTenantsNewWebServiceURL;
        public System.Windows.Forms.TextBox _textBoxTenantsNewDomain;
        public System.Windows.Forms.TextBox _textBoxTenantsNewName;
        private System.Windows.Forms.Button _buttonTenantsImportFinish;
        private System.Windows.Forms.GroupBox _groupTenantsImportConflict;
        private System.Windows.Forms.Button _buttonTenantsImportConflictFix;
        private System.Windows.Forms.TextBox _textBoxTenantsImportConflictSubsituteName;
        private System.Windows.Forms.TextBox _textBoxTenantsImportConflictBadDomainName;
        private System.Windows.Forms.TextBox _textBoxTenantsImportConflictWebsiteName;
        private System.Windows.Forms.Button _buttonTenantsImportUpdateBack;
        private System.Windows.Forms.Button _buttonTenantsImportUpdatePerform;
        private System.Windows.Forms.ListBox _listBoxTenantsImportUpdates;
        private System.Windows.Forms.Button _buttonTenantsImportDatabaseNameNext;
        private System.Windows.Forms.TextBox _textBoxTenantsImportTenantName;
        private System.Windows.Forms.GroupBox _groupTenantsImportUpdate;
        private System.Windows.Forms.GroupBox _groupTenantsImportDatabaseName;
        private System.Windows.Forms.Button _buttonTenantsImportConflictBack;
        public System.Windows.Forms.TextBox _textBoxTenantsImportWebServiceURL;
        private System.Windows.Forms.TabPage tabMessages;
        private System.Windows.Forms.GroupBox groupBoxMessagesTenants;
        private System.Windows.Forms.Panel _panelMessagesTenants;
        private System.Windows.Forms.Button buttonMessagesTenantsRemove;
        private System.Windows.Forms.GroupBox groupBoxMessagesMessage;
        private System.Windows.Forms.Button buttonMessagesMessageApply;
        private System.Windows.Forms.TextBox _textBoxMessagesMessage;
        private System.Windows.Forms.Label _labelMessagesStatus;
        private System.Windows.Forms.CheckBox checkBoxMessagesNamePlaceholder;
        private System.Windows.Forms.Label labelMessagesNamePlaceholder;
        private System.Windows.Forms.Button _buttonTenantsAllRawMessagesExtractFailed;
        private System.Windows.Forms.CheckBox _checkBoxTenantsAllSettingsMailboxesEnabled;
        private System.Windows.Forms.TextBox _textBoxTenantsAllSettingsChatAgentLimit;
        private System.Windows.Forms.CheckBox _checkBoxTenantsAllSettingsProcessInactivity;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.Windows.Forms.Label labelMasterMasterDatabaseName;
			System.Windows.Forms.Label labelMasterPassword;
			System.Windows.Forms.Label labelMasterUserName;
			System.Windows.Forms.Label labelMasterServerName;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label5;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label16;
			System.Windows.Forms.Label labelAdministratorPassword;
			System.Windows.Forms.Label labelAdministratorLoginName;
			System.Windows.Forms.Label label4;
			System.Windows.Forms.Label labelDomainURL;
			System.Windows.Forms.Label labelTenantName;
			System.Windows.Forms.Label label6;
			System.Windows.Forms.Label label7;
			System.Windows.Forms.Label label8;
			System.Windows.Forms.Label label9;
			System.Windows.Forms.Label label10;
			System.Windows.Forms.Label label11;
			System.Windows.Forms.Label label12;
			System.Windows.Forms.Label label13;
			System.Windows.Forms.Label label14;
			System.Windows.Forms.Label label15;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this._groupTenantsImportUpdate = new System.Windows.Forms.GroupBox();
			this._buttonTenantsImportUpdateBack = new System.Windows.Forms.Button();
			this._buttonTenantsImportUpdatePerform = new System.Windows.Forms.Button();
			this._listBoxTenantsImportUpdates = new System.Windows.Forms.ListBox();
			this._groupTenantsImportDatabaseName = new System.Windows.Forms.GroupBox();
			this._textBoxTenantsImportWebServiceURL = new System.Windows.Forms.TextBox();
			this._buttonTenantsImportDatabaseNameNext = new System.Windows.Forms.Button();
			this._textBoxTenantsImportTenantName = new System.Windows.Forms.TextBox();
			this._tabs = new System.Windows.Forms.TabControl();
			this.tabMaster = new System.Windows.Forms.TabPage();
			this._labelMasterStatus = new System.Windows.Forms.Label();
			this._buttonMasterRecreateMasterDatabase = new System.Windows.Forms.Button();
			this._textBoxMasterMasterDatabaseName = new System.Windows.Forms.TextBox();
			this._textBoxMasterPassword = new System.Windows.Forms.TextBox();
			this._textBoxMasterUserName = new System.Windows.Forms.TextBox();
			this._textBoxMasterServerName = new System.Windows.Forms.TextBox();
			this.tabUpdate = new System.Windows.Forms.TabPage();
			this._labelUpdateStatus = new System.Windows.Forms.Label();
			this._buttonUpdatePerformUpdates = new System.Windows.Forms.Button();
			this._listBoxUpdateItems = new System.Windows.Forms.ListBox();
			this.tabTenants = new System.Windows.Forms.TabPage();
			this._labelTenantsStatus = new System.Windows.Forms.Label();
			this._tabsTenants = new System.Windows.Forms.TabControl();
			this.tabTenantsAll = new System.Windows.Forms.TabPage();
			this._tabsTenantsAll = new System.Windows.Forms.TabControl();
			this.tabTenantsAllInfo = new System.Windows.Forms.TabPage();
			this._textBoxTenantsAllInfoName = new System.Windows.Forms.TextBox();
			this._listBoxTenantsAllInfoDomains = new System.Windows.Forms.ListBox();
			this.tabTenantsAllSettings = new System.Windows.Forms.TabPage();
			this._checkBoxTenantsAllSettingsMailboxesEnabled = new System.Windows.Forms.CheckBox();
			this._buttonTenantsAllSettingsSave = new System.Windows.Forms.Button();
			this._textBoxTenantsAllSettingsChatAgentLimit = new System.Windows.Forms.TextBox();
			this._textBoxTenantsAllSettingsAgentLimit = new System.Windows.Forms.TextBox();
			this.tabTenantsAllRawMessages = new System.Windows.Forms.TabPage();
			this._buttonTenantsAllRawMessagesChoose = new System.Windows.Forms.Button();
			this._buttonTenantsAllRawMessagesExtractFailed = new System.Windows.Forms.Button();
			this._buttonTenantsAllRawMessagesExtract = new System.Windows.Forms.Button();
			this._textBoxTenantsAllRawMessagesFolder = new System.Windows.Forms.TextBox();
			this.tabTenantsAllLandlord = new System.Windows.Forms.TabPage();
			this._buttonTenantsAllLandlordChange = new System.Windows.Forms.Button();
			this._textBoxTenantsAllLandlordPassword = new System.Windows.Forms.TextBox();
			this._listBoxTenantsAllTenants = new System.Windows.Forms.ListBox();
			this._buttonTenantsAllDelete = new System.Windows.Forms.Button();
			this.tabTenantsNew = new System.Windows.Forms.TabPage();
			this._buttonTenantsNewCreate = new System.Windows.Forms.Button();
			this._textBoxTenantsNewAdministratorPassword = new System.Windows.Forms.TextBox();
			this._textBoxTenantsNewAdministratorLoginName = new System.Windows.Forms.TextBox();
			this._textBoxTenantsNewWebServiceURL = new System.Windows.Forms.TextBox();
			this._textBoxTenantsNewDomain = new System.Windows.Forms.TextBox();
			this._textBoxTenantsNewName = new System.Windows.Forms.TextBox();
			this.tabTenantsImport = new System.Windows.Forms.TabPage();
			this._groupTenantsImportConflict = new System.Windows.Forms.GroupBox();
			this._buttonTenantsImportConflictBack = new System.Windows.Forms.Button();
			this._buttonTenantsImportFinish = new System.Windows.Forms.Button();
			this._buttonTenantsImportConflictFix = new System.Windows.Forms.Button();
			this._textBoxTenantsImportConflictSubsituteName = new System.Windows.Forms.TextBox();
			this._textBoxTenantsImportConflictBadDomainName = new System.Windows.Forms.TextBox();
			this._textBoxTenantsImportConflictWebsiteName = new System.Windows.Forms.TextBox();
			this.tabMessages = new System.Windows.Forms.TabPage();
			this.groupBoxMessagesTenants = new System.Windows.Forms.GroupBox();
			this._panelMessagesTenants = new System.Windows.Forms.Panel();
			this.labelMessagesNamePlaceholder = new System.Windows.Forms.Label();
			this.checkBoxMessagesNamePlaceholder = new System.Windows.Forms.CheckBox();
			this.buttonMessagesTenantsRemove = new System.Windows.Forms.Button();
			this.groupBoxMessagesMessage = new System.Windows.Forms.GroupBox();
			this.buttonMessagesMessageApply = new System.Windows.Forms.Button();
			this._textBoxMessagesMessage = new System.Windows.Forms.TextBox();
			this._labelMessagesStatus = new System.Windows.Forms.Label();
			this._checkBoxTenantsAllSettingsProcessInactivity = new System.Windows.Forms.CheckBox();
			labelMasterMasterDatabaseName = new System.Windows.Forms.Label();
			labelMasterPassword = new System.Windows.Forms.Label();
			labelMasterUserName = new System.Windows.Forms.Label();
			labelMasterServerName = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			label16 = new System.Windows.Forms.Label();
			labelAdministratorPassword = new System.Windows.Forms.Label();
			labelAdministratorLoginName = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			labelDomainURL = new System.Windows.Forms.Label();
			labelTenantName = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			label7 = new System.Windows.Forms.Label();
			label8 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			label10 = new System.Windows.Forms.Label();
			label11 = new System.Windows.Forms.Label();
			label12 = new System.Windows.Forms.Label();
			label13 = new System.Windows.Forms.Label();
			label14 = new System.Windows.Forms.Label();
			label15 = new System.Windows.Forms.Label();
			this._groupTenantsImportUpdate.SuspendLayout();
			this._groupTenantsImportDatabaseName.SuspendLayout();
			this._tabs.SuspendLayout();
			this.tabMaster.SuspendLayout();
			this.tabUpdate.SuspendLayout();
			this.tabTenants.SuspendLayout();
			this._tabsTenants.SuspendLayout();
			this.tabTenantsAll.SuspendLayout();
			this._tabsTenantsAll.SuspendLayout();
			this.tabTenantsAllInfo.SuspendLayout();
			this.tabTenantsAllSettings.SuspendLayout();
			this.tabTenantsAllRawMessages.SuspendLayout();
			this.tabTenantsAllLandlord.SuspendLayout();
			this.tabTenantsNew.SuspendLayout();
			this.tabTenantsImport.SuspendLayout();
			this._groupTenantsImportConflict.SuspendLayout();
			this.tabMessages.SuspendLayout();
			this.groupBoxMessagesTenants.SuspendLayout();
			this._panelMessagesTenants.SuspendLayout();
			this.groupBoxMessagesMessage.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelMasterMasterDatabaseName
			// 
			labelMasterMasterDatabaseName.AutoSize = true;
			labelMasterMasterDatabaseName.Location = new System.Drawing.Point(5, 50);
			labelMasterMasterDatabaseName.Name = "labelMasterMasterDatabaseName";
			labelMasterMasterDatabaseName.Size = new System.Drawing.Size(122, 13);
			labelMasterMasterDatabaseName.TabIndex = 15;
			labelMasterMasterDatabaseName.Text = "Master Database Name:";
			// 
			// labelMasterPassword
			// 
			labelMasterPassword.AutoSize = true;
			labelMasterPassword.Location = new System.Drawing.Point(264, 6);
			labelMasterPassword.Name = "labelMasterpPassword";
			labelMasterPassword.Size = new System.Drawing.Size(53, 13);
			labelMasterPassword.TabIndex = 13;
			labelMasterPassword.Text = "Password";
			// 
			// labelMasterUserName
			// 
			labelMasterUserName.AutoSize = true;
			labelMasterUserName.Location = new System.Drawing.Point(154, 6);
			labelMasterUserName.Name = "labelMasterUserName";
			labelMasterUserName.Size = new System.Drawing.Size(60, 13);
			labelMasterUserName.TabIndex = 11;
			labelMasterUserName.Text = "User Name";
			// 
			// labelMasterServerName
			// 
			labelMasterServerName.AutoSize = true;
			labelMasterServerName.Location = new System.Drawing.Point(5, 6);
			labelMasterServerName.Name = "labelMasterServerName";
			labelMasterServerName.Size = new System.Drawing.Size(72, 13);
			labelMasterServerName.TabIndex = 10;
			labelMasterServerName.Text = "Server Name:";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(3, 42);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(51, 13);
			label2.TabIndex = 2;
			label2.Text = "&Domains:";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(3, 3);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(38, 13);
			label3.TabIndex = 0;
			label3.Text = "&Name:";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(6, 3);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(62, 13);
			label5.TabIndex = 0;
			label5.Text = "&Agent Limit:";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(3, 3);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(39, 13);
			label1.TabIndex = 20;
			label1.Text = "Folder:";
			// 
			// label16
			// 
			label16.AutoSize = true;
			label16.Location = new System.Drawing.Point(4, 19);
			label16.Name = "label16";
			label16.Size = new System.Drawing.Size(140, 13);
			label16.TabIndex = 0;
			label16.Text = "Change Landlord Password:";
			// 
			// labelAdministratorPassword
			// 
			labelAdministratorPassword.AutoSize = true;
			labelAdministratorPassword.Location = new System.Drawing.Point(6, 203);
			labelAdministratorPassword.Name = "labelAdministratorPassword";
			labelAdministratorPassword.Size = new System.Drawing.Size(119, 13);
			labelAdministratorPassword.TabIndex = 80;
			labelAdministratorPassword.Text = "Administrator &Password:";
			// 
			// labelAdministratorLoginName
			// 
			labelAdministratorLoginName.AutoSize = true;
			labelAdministratorLoginName.Location = new System.Drawing.Point(6, 159);
			labelAdministratorLoginName.Name = "labelAdministratorLoginName";
			labelAdministratorLoginName.Size = new System.Drawing.Size(130, 13);
			labelAdministratorLoginName.TabIndex = 78;
			labelAdministratorLoginName.Text = "Administrator &Login Name:";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(6, 92);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(113, 13);
			label4.TabIndex = 76;
			label4.Text = "Full Web Service URL";
			// 
			// labelDomainURL
			// 
			labelDomainURL.AutoSize = true;
			labelDomainURL.Location = new System.Drawing.Point(6, 47);
			labelDomainURL.Name = "labelDomainURL";
			labelDomainURL.Size = new System.Drawing.Size(74, 13);
			labelDomainURL.TabIndex = 74;
			labelDomainURL.Text = "Domain Name";
			// 
			// labelTenantName
			// 
			labelTenantName.AutoSize = true;
			labelTenantName.Location = new System.Drawing.Point(6, 3);
			labelTenantName.Name = "labelTenantName";
			labelTenantName.Size = new System.Drawing.Size(75, 13);
			labelTenantName.TabIndex = 72;
			labelTenantName.Text = "Tenant &Name:";
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(6, 72);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(124, 13);
			label6.TabIndex = 0;
			label6.Text = "Subsitute Domain Name:";
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(6, 46);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(129, 13);
			label7.TabIndex = 0;
			label7.Text = "Conflicting Domain Name:";
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(6, 20);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(80, 13);
			label8.TabIndex = 0;
			label8.Text = "Website Name:";
			// 
			// label9
			// 
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(3, 21);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(73, 13);
			label9.TabIndex = 0;
			label9.Text = "Tenant name:";
			// 
			// label10
			// 
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(3, 60);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(113, 13);
			label10.TabIndex = 78;
			label10.Text = "Full Web Service URL";
			// 
			// label11
			// 
			label11.Location = new System.Drawing.Point(18, 18);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(51, 17);
			label11.TabIndex = 25;
			label11.Text = "Tenant";
			// 
			// label12
			// 
			label12.Location = new System.Drawing.Point(233, 18);
			label12.Name = "label12";
			label12.Size = new System.Drawing.Size(96, 17);
			label12.TabIndex = 25;
			label12.Text = "Current Message";
			// 
			// label13
			// 
			label13.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			label13.Location = new System.Drawing.Point(3, 401);
			label13.Name = "label13";
			label13.Size = new System.Drawing.Size(725, 13);
			label13.TabIndex = 25;
			label13.Text = "To remove a broadcast message, select the desired tenants and then click the Remove button.";
			// 
			// label14
			// 
			label14.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			label14.Location = new System.Drawing.Point(6, 59);
			label14.Name = "label14";
			label14.Size = new System.Drawing.Size(725, 13);
			label14.TabIndex = 25;
			label14.Text = "Select the tenants below to which this message will apply and then click the apply button.";
			// 
			// label15
			// 
			label15.AutoSize = true;
			label15.Location = new System.Drawing.Point(87, 3);
			label15.Name = "label15";
			label15.Size = new System.Drawing.Size(87, 13);
			label15.TabIndex = 0;
			label15.Text = "&Chat Agent Limit:";
			// 
			// _groupTenantsImportUpdate
			// 
			this._groupTenantsImportUpdate.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._groupTenantsImportUpdate.Controls.Add(this._buttonTenantsImportUpdateBack);
			this._groupTenantsImportUpdate.Controls.Add(this._buttonTenantsImportUpdatePerform);
			this._groupTenantsImportUpdate.Controls.Add(this._listBoxTenantsImportUpdates);
			this._groupTenantsImportUpdate.Enabled = false;
			this._groupTenantsImportUpdate.Location = new System.Drawing.Point(4, 115);
			this._groupTenantsImportUpdate.Name = "_groupTenantsImportUpdate";
			this._groupTenantsImportUpdate.Size = new System.Drawing.Size(726, 257);
			this._groupTenantsImportUpdate.TabIndex = 5;
			this._groupTenantsImportUpdate.TabStop = false;
			this._groupTenantsImportUpdate.Text = "Update";
			// 
			// _buttonTenantsImportUpdateBack
			// 
			this._buttonTenantsImportUpdateBack.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._buttonTenantsImportUpdateBack.Location = new System.Drawing.Point(244, 227);
			this._buttonTenantsImportUpdateBack.Name = "_buttonTenantsImportUpdateBack";
			this._buttonTenantsImportUpdateBack.Size = new System.Drawing.Size(73, 23);
			this._buttonTenantsImportUpdateBack.TabIndex = 2;
			this._buttonTenantsImportUpdateBack.Text = "< Back";
			this._buttonTenantsImportUpdateBack.UseVisualStyleBackColor = true;
			this._buttonTenantsImportUpdateBack.Click += new System.EventHandler(this.ButtonTenantsImportUpdateBack_Click);
			// 
			// _buttonTenantsImportUpdatePerform
			// 
			this._buttonTenantsImportUpdatePerform.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._buttonTenantsImportUpdatePerform.Location = new System.Drawing.Point(323, 227);
			this._buttonTenantsImportUpdatePerform.Name = "_buttonTenantsImportUpdatePerform";
			this._buttonTenantsImportUpdatePerform.Size = new System.Drawing.Size(153, 23);
			this._buttonTenantsImportUpdatePerform.TabIndex = 1;
			this._buttonTenantsImportUpdatePerform.Text = "Perform Updates";
			this._buttonTenantsImportUpdatePerform.UseVisualStyleBackColor = true;
			this._buttonTenantsImportUpdatePerform.Click += new System.EventHandler(this.ButtonTenantsImportUpdatePerform_Click);
			// 
			// _listBoxTenantsImportUpdates
			// 
			this._listBoxTenantsImportUpdates.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._listBoxTenantsImportUpdates.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this._listBoxTenantsImportUpdates.FormattingEnabled = true;
			this._listBoxTenantsImportUpdates.Location = new System.Drawing.Point(6, 17);
			this._listBoxTenantsImportUpdates.Name = "_listBoxTenantsImportUpdates";
			this._listBoxTenantsImportUpdates.Size = new System.Drawing.Size(711, 199);
			this._listBoxTenantsImportUpdates.TabIndex = 0;
			this._listBoxTenantsImportUpdates.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBoxUpdateItems_DrawItem);
			// 
			// _groupTenantsImportDatabaseName
			// 
			this._groupTenantsImportDatabaseName.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._groupTenantsImportDatabaseName.Controls.Add(this._textBoxTenantsImportWebServiceURL);
			this._groupTenantsImportDatabaseName.Controls.Add(label10);
			this._groupTenantsImportDatabaseName.Controls.Add(this._buttonTenantsImportDatabaseNameNext);
			this._groupTenantsImportDatabaseName.Controls.Add(this._textBoxTenantsImportTenantName);
			this._groupTenantsImportDatabaseName.Controls.Add(label9);
			this._groupTenantsImportDatabaseName.Location = new System.Drawing.Point(4, 3);
			this._groupTenantsImportDatabaseName.Name = "_groupTenantsImportDatabaseName";
			this._groupTenantsImportDatabaseName.Size = new System.Drawing.Size(726, 106);
			this._groupTenantsImportDatabaseName.TabIndex = 4;
			this._groupTenantsImportDatabaseName.TabStop = false;
			this._groupTenantsImportDatabaseName.Text = "Database Name";
			// 
			// _textBoxTenantsImportWebServiceURL
			// 
			this._textBoxTenantsImportWebServiceURL.Location = new System.Drawing.Point(6, 76);
			this._textBoxTenantsImportWebServiceURL.Name = "_textBoxTenantsImportWebServiceURL";
			this._textBoxTenantsImportWebServiceURL.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsImportWebServiceURL.TabIndex = 79;
			this._textBoxTenantsImportWebServiceURL.Text = "http://machine.domain.com/iService.asmx";
			// 
			// _buttonTenantsImportDatabaseNameNext
			// 
			this._buttonTenantsImportDatabaseNameNext.Location = new System.Drawing.Point(323, 73);
			this._buttonTenantsImportDatabaseNameNext.Name = "_buttonTenantsImportDatabaseNameNext";
			this._buttonTenantsImportDatabaseNameNext.Size = new System.Drawing.Size(71, 23);
			this._buttonTenantsImportDatabaseNameNext.TabIndex = 2;
			this._buttonTenantsImportDatabaseNameNext.Text = "Next >";
			this._buttonTenantsImportDatabaseNameNext.UseVisualStyleBackColor = true;
			this._buttonTenantsImportDatabaseNameNext.Click += new System.EventHandler(this.ButtonTenantsImportDatabaseNameNext_Click);
			// 
			// _textBoxTenantsImportTenantName
			// 
			this._textBoxTenantsImportTenantName.Location = new System.Drawing.Point(6, 37);
			this._textBoxTenantsImportTenantName.Name = "_textBoxTenantsImportTenantName";
			this._textBoxTenantsImportTenantName.Size = new System.Drawing.Size(208, 20);
			this._textBoxTenantsImportTenantName.TabIndex = 1;
			// 
			// _tabs
			// 
			this._tabs.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._tabs.Controls.Add(this.tabMaster);
			this._tabs.Controls.Add(this.tabUpdate);
			this._tabs.Controls.Add(this.tabTenants);
			this._tabs.Controls.Add(this.tabMessages);
			this._tabs.Location = new System.Drawing.Point(0, 2);
			this._tabs.Name = "_tabs";
			this._tabs.SelectedIndex = 0;
			this._tabs.Size = new System.Drawing.Size(751, 607);
			this._tabs.TabIndex = 0;
			this._tabs.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.Tabs_Selecting);
			// 
			// tabMaster
			// 
			this.tabMaster.Controls.Add(this._labelMasterStatus);
			this.tabMaster.Controls.Add(this._buttonMasterRecreateMasterDatabase);
			this.tabMaster.Controls.Add(this._textBoxMasterMasterDatabaseName);
			this.tabMaster.Controls.Add(labelMasterMasterDatabaseName);
			this.tabMaster.Controls.Add(this._textBoxMasterPassword);
			this.tabMaster.Controls.Add(labelMasterPassword);
			this.tabMaster.Controls.Add(this._textBoxMasterUserName);
			this.tabMaster.Controls.Add(labelMasterUserName);
			this.tabMaster.Controls.Add(labelMasterServerName);
			this.tabMaster.Controls.Add(this._textBoxMasterServerName);
			this.tabMaster.Location = new System.Drawing.Point(4, 22);
			this.tabMaster.Name = "tabMaster";
			this.tabMaster.Padding = new System.Windows.Forms.Padding(3);
			this.tabMaster.Size = new System.Drawing.Size(743, 581);
			this.tabMaster.TabIndex = 0;
			this.tabMaster.Text = "Master";
			this.tabMaster.UseVisualStyleBackColor = true;
			// 
			// _labelMasterStatus
			// 
			this._labelMasterStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._labelMasterStatus.Location = new System.Drawing.Point(9, 93);
			this._labelMasterStatus.Name = "_labelMasterStatus";
			this._labelMasterStatus.Size = new System.Drawing.Size(725, 13);
			this._labelMasterStatus.TabIndex = 18;
			this._labelMasterStatus.Text = "Status";
			// 
			// _buttonMasterRecreateMasterDatabase
			// 
			this._buttonMasterRecreateMasterDatabase.Location = new System.Drawing.Point(206, 64);
			this._buttonMasterRecreateMasterDatabase.Name = "_buttonMasterRecreateMasterDatabase";
			this._buttonMasterRecreateMasterDatabase.Size = new System.Drawing.Size(161, 23);
			this._buttonMasterRecreateMasterDatabase.TabIndex = 17;
			this._buttonMasterRecreateMasterDatabase.Text = "Create Master Database";
			this._buttonMasterRecreateMasterDatabase.UseVisualStyleBackColor = true;
			this._buttonMasterRecreateMasterDatabase.Click += new System.EventHandler(this.ButtonMasterRecreateMasterDatabase_Click);
			// 
			// _textBoxMasterMasterDatabaseName
			// 
			this._textBoxMasterMasterDatabaseName.Location = new System.Drawing.Point(8, 66);
			this._textBoxMasterMasterDatabaseName.Name = "_textBoxMasterMasterDatabaseName";
			this._textBoxMasterMasterDatabaseName.Size = new System.Drawing.Size(100, 20);
			this._textBoxMasterMasterDatabaseName.TabIndex = 16;
			this._textBoxMasterMasterDatabaseName.Text = "test40";
			// 
			// _textBoxMasterPassword
			// 
			this._textBoxMasterPassword.Location = new System.Drawing.Point(267, 21);
			this._textBoxMasterPassword.Name = "_textBoxMasterPassword";
			this._textBoxMasterPassword.PasswordChar = '*';
			this._textBoxMasterPassword.Size = new System.Drawing.Size(100, 20);
			this._textBoxMasterPassword.TabIndex = 14;
			this._textBoxMasterPassword.Text = "password";
			// 
			// _textBoxMasterUserName
			// 
			this._textBoxMasterUserName.Location = new System.Drawing.Point(157, 22);
			this._textBoxMasterUserName.Name = "_textBoxMasterUserName";
			this._textBoxMasterUserName.Size = new System.Drawing.Size(100, 20);
			this._textBoxMasterUserName.TabIndex = 12;
			this._textBoxMasterUserName.Text = "sa";
			// 
			// _textBoxMasterServerName
			// 
			this._textBoxMasterServerName.Location = new System.Drawing.Point(8, 22);
			this._textBoxMasterServerName.Name = "_textBoxMasterServerName";
			this._textBoxMasterServerName.Size = new System.Drawing.Size(139, 20);
			this._textBoxMasterServerName.TabIndex = 9;
			this._textBoxMasterServerName.Text = "localhost";
			// 
			// tabUpdate
			// 
			this.tabUpdate.Controls.Add(this._labelUpdateStatus);
			this.tabUpdate.Controls.Add(this._buttonUpdatePerformUpdates);
			this.tabUpdate.Controls.Add(this._listBoxUpdateItems);
			this.tabUpdate.Location = new System.Drawing.Point(4, 22);
			this.tabUpdate.Name = "tabUpdate";
			this.tabUpdate.Padding = new System.Windows.Forms.Padding(3);
			this.tabUpdate.Size = new System.Drawing.Size(743, 581);
			this.tabUpdate.TabIndex = 1;
			this.tabUpdate.Text = "Update";
			this.tabUpdate.UseVisualStyleBackColor = true;
			// 
			// _labelUpdateStatus
			// 
			this._labelUpdateStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._labelUpdateStatus.Location = new System.Drawing.Point(9, 7);
			this._labelUpdateStatus.Name = "_labelUpdateStatus";
			this._labelUpdateStatus.Size = new System.Drawing.Size(725, 13);
			this._labelUpdateStatus.TabIndex = 2;
			this._labelUpdateStatus.Text = "Status";
			// 
			// _buttonUpdatePerformUpdates
			// 
			this._buttonUpdatePerformUpdates.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._buttonUpdatePerformUpdates.Location = new System.Drawing.Point(12, 546);
			this._buttonUpdatePerformUpdates.Name = "_buttonUpdatePerformUpdates";
			this._buttonUpdatePerformUpdates.Size = new System.Drawing.Size(142, 27);
			this._buttonUpdatePerformUpdates.TabIndex = 1;
			this._buttonUpdatePerformUpdates.Text = "Perform Updates";
			this._buttonUpdatePerformUpdates.UseVisualStyleBackColor = true;
			this._buttonUpdatePerformUpdates.Click += new System.EventHandler(this.ButtonUpdatePerformUpdates_Click);
			// 
			// _listBoxUpdateItems
			// 
			this._listBoxUpdateItems.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._listBoxUpdateItems.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this._listBoxUpdateItems.FormattingEnabled = true;
			this._listBoxUpdateItems.Location = new System.Drawing.Point(9, 23);
			this._listBoxUpdateItems.Name = "_listBoxUpdateItems";
			this._listBoxUpdateItems.Size = new System.Drawing.Size(725, 511);
			this._listBoxUpdateItems.TabIndex = 0;
			this._listBoxUpdateItems.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBoxUpdateItems_DrawItem);
			// 
			// tabTenants
			// 
			this.tabTenants.Controls.Add(this._labelTenantsStatus);
			this.tabTenants.Controls.Add(this._tabsTenants);
			this.tabTenants.Location = new System.Drawing.Point(4, 22);
			this.tabTenants.Name = "tabTenants";
			this.tabTenants.Size = new System.Drawing.Size(743, 581);
			this.tabTenants.TabIndex = 2;
			this.tabTenants.Text = "Tenants";
			this.tabTenants.UseVisualStyleBackColor = true;
			// 
			// _labelTenantsStatus
			// 
			this._labelTenantsStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._labelTenantsStatus.Location = new System.Drawing.Point(3, 3);
			this._labelTenantsStatus.Name = "_labelTenantsStatus";
			this._labelTenantsStatus.Size = new System.Drawing.Size(736, 13);
			this._labelTenantsStatus.TabIndex = 24;
			this._labelTenantsStatus.Text = "Status";
			// 
			// _tabsTenants
			// 
			this._tabsTenants.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._tabsTenants.Controls.Add(this.tabTenantsAll);
			this._tabsTenants.Controls.Add(this.tabTenantsNew);
			this._tabsTenants.Controls.Add(this.tabTenantsImport);
			this._tabsTenants.Location = new System.Drawing.Point(0, 19);
			this._tabsTenants.Name = "_tabsTenants";
			this._tabsTenants.SelectedIndex = 0;
			this._tabsTenants.Size = new System.Drawing.Size(743, 561);
			this._tabsTenants.TabIndex = 23;
			this._tabsTenants.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabsTenants_Selecting);
			// 
			// tabTenantsAll
			// 
			this.tabTenantsAll.Controls.Add(this._tabsTenantsAll);
			this.tabTenantsAll.Controls.Add(this._listBoxTenantsAllTenants);
			this.tabTenantsAll.Controls.Add(this._buttonTenantsAllDelete);
			this.tabTenantsAll.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsAll.Name = "tabTenantsAll";
			this.tabTenantsAll.Padding = new System.Windows.Forms.Padding(3);
			this.tabTenantsAll.Size = new System.Drawing.Size(735, 535);
			this.tabTenantsAll.TabIndex = 0;
			this.tabTenantsAll.Text = "All";
			this.tabTenantsAll.UseVisualStyleBackColor = true;
			// 
			// _tabsTenantsAll
			// 
			this._tabsTenantsAll.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._tabsTenantsAll.Controls.Add(this.tabTenantsAllInfo);
			this._tabsTenantsAll.Controls.Add(this.tabTenantsAllSettings);
			this._tabsTenantsAll.Controls.Add(this.tabTenantsAllRawMessages);
			this._tabsTenantsAll.Controls.Add(this.tabTenantsAllLandlord);
			this._tabsTenantsAll.Location = new System.Drawing.Point(0, 133);
			this._tabsTenantsAll.Name = "_tabsTenantsAll";
			this._tabsTenantsAll.SelectedIndex = 0;
			this._tabsTenantsAll.Size = new System.Drawing.Size(735, 401);
			this._tabsTenantsAll.TabIndex = 22;
			this._tabsTenantsAll.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabsTenantsAll_Selecting);
			// 
			// tabTenantsAllInfo
			// 
			this.tabTenantsAllInfo.Controls.Add(label2);
			this.tabTenantsAllInfo.Controls.Add(this._textBoxTenantsAllInfoName);
			this.tabTenantsAllInfo.Controls.Add(label3);
			this.tabTenantsAllInfo.Controls.Add(this._listBoxTenantsAllInfoDomains);
			this.tabTenantsAllInfo.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsAllInfo.Name = "tabTenantsAllInfo";
			this.tabTenantsAllInfo.Padding = new System.Windows.Forms.Padding(3);
			this.tabTenantsAllInfo.Size = new System.Drawing.Size(727, 375);
			this.tabTenantsAllInfo.TabIndex = 4;
			this.tabTenantsAllInfo.Text = "Info";
			this.tabTenantsAllInfo.UseVisualStyleBackColor = true;
			// 
			// _textBoxTenantsAllInfoName
			// 
			this._textBoxTenantsAllInfoName.Location = new System.Drawing.Point(4, 19);
			this._textBoxTenantsAllInfoName.Name = "_textBoxTenantsAllInfoName";
			this._textBoxTenantsAllInfoName.Size = new System.Drawing.Size(151, 20);
			this._textBoxTenantsAllInfoName.TabIndex = 1;
			// 
			// _listBoxTenantsAllInfoDomains
			// 
			this._listBoxTenantsAllInfoDomains.FormattingEnabled = true;
			this._listBoxTenantsAllInfoDomains.Location = new System.Drawing.Point(3, 58);
			this._listBoxTenantsAllInfoDomains.Name = "_listBoxTenantsAllInfoDomains";
			this._listBoxTenantsAllInfoDomains.Size = new System.Drawing.Size(255, 121);
			this._listBoxTenantsAllInfoDomains.TabIndex = 16;
			// 
			// tabTenantsAllSettings
			// 
			this.tabTenantsAllSettings.Controls.Add(this._checkBoxTenantsAllSettingsProcessInactivity);
			this.tabTenantsAllSettings.Controls.Add(this._checkBoxTenantsAllSettingsMailboxesEnabled);
			this.tabTenantsAllSettings.Controls.Add(this._buttonTenantsAllSettingsSave);
			this.tabTenantsAllSettings.Controls.Add(this._textBoxTenantsAllSettingsChatAgentLimit);
			this.tabTenantsAllSettings.Controls.Add(label15);
			this.tabTenantsAllSettings.Controls.Add(this._textBoxTenantsAllSettingsAgentLimit);
			this.tabTenantsAllSettings.Controls.Add(label5);
			this.tabTenantsAllSettings.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsAllSettings.Name = "tabTenantsAllSettings";
			this.tabTenantsAllSettings.Padding = new System.Windows.Forms.Padding(3);
			this.tabTenantsAllSettings.Size = new System.Drawing.Size(727, 375);
			this.tabTenantsAllSettings.TabIndex = 1;
			this.tabTenantsAllSettings.Text = "Settings";
			this.tabTenantsAllSettings.UseVisualStyleBackColor = true;
			// 
			// _checkBoxTenantsAllSettingsMailboxesEnabled
			// 
			this._checkBoxTenantsAllSettingsMailboxesEnabled.AutoSize = true;
			this._checkBoxTenantsAllSettingsMailboxesEnabled.Location = new System.Drawing.Point(9, 45);
			this._checkBoxTenantsAllSettingsMailboxesEnabled.Name = "_checkBoxTenantsAllSettingsMailboxesEnabled";
			this._checkBoxTenantsAllSettingsMailboxesEnabled.Size = new System.Drawing.Size(115, 17);
			this._checkBoxTenantsAllSettingsMailboxesEnabled.TabIndex = 3;
			this._checkBoxTenantsAllSettingsMailboxesEnabled.Text = "Mailboxes Enabled";
			this._checkBoxTenantsAllSettingsMailboxesEnabled.UseVisualStyleBackColor = true;
			// 
			// _buttonTenantsAllSettingsSave
			// 
			this._buttonTenantsAllSettingsSave.Location = new System.Drawing.Point(6, 91);
			this._buttonTenantsAllSettingsSave.Name = "_buttonTenantsAllSettingsSave";
			this._buttonTenantsAllSettingsSave.Size = new System.Drawing.Size(62, 23);
			this._buttonTenantsAllSettingsSave.TabIndex = 4;
			this._buttonTenantsAllSettingsSave.Text = "&Save";
			this._buttonTenantsAllSettingsSave.UseVisualStyleBackColor = true;
			this._buttonTenantsAllSettingsSave.Click += new System.EventHandler(this.ButtonTenantsAllSettingsSave_Click);
			// 
			// _textBoxTenantsAllSettingsChatAgentLimit
			// 
			this._textBoxTenantsAllSettingsChatAgentLimit.Location = new System.Drawing.Point(87, 19);
			this._textBoxTenantsAllSettingsChatAgentLimit.Name = "_textBoxTenantsAllSettingsChatAgentLimit";
			this._textBoxTenantsAllSettingsChatAgentLimit.Size = new System.Drawing.Size(61, 20);
			this._textBoxTenantsAllSettingsChatAgentLimit.TabIndex = 2;
			// 
			// _textBoxTenantsAllSettingsAgentLimit
			// 
			this._textBoxTenantsAllSettingsAgentLimit.Location = new System.Drawing.Point(6, 19);
			this._textBoxTenantsAllSettingsAgentLimit.Name = "_textBoxTenantsAllSettingsAgentLimit";
			this._textBoxTenantsAllSettingsAgentLimit.Size = new System.Drawing.Size(61, 20);
			this._textBoxTenantsAllSettingsAgentLimit.TabIndex = 1;
			// 
			// tabTenantsAllRawMessages
			// 
			this.tabTenantsAllRawMessages.Controls.Add(this._buttonTenantsAllRawMessagesChoose);
			this.tabTenantsAllRawMessages.Controls.Add(this._buttonTenantsAllRawMessagesExtractFailed);
			this.tabTenantsAllRawMessages.Controls.Add(this._buttonTenantsAllRawMessagesExtract);
			this.tabTenantsAllRawMessages.Controls.Add(label1);
			this.tabTenantsAllRawMessages.Controls.Add(this._textBoxTenantsAllRawMessagesFolder);
			this.tabTenantsAllRawMessages.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsAllRawMessages.Name = "tabTenantsAllRawMessages";
			this.tabTenantsAllRawMessages.Size = new System.Drawing.Size(727, 375);
			this.tabTenantsAllRawMessages.TabIndex = 2;
			this.tabTenantsAllRawMessages.Text = "Raw Messages";
			this.tabTenantsAllRawMessages.UseVisualStyleBackColor = true;
			// 
			// _buttonTenantsAllRawMessagesChoose
			// 
			this._buttonTenantsAllRawMessagesChoose.Location = new System.Drawing.Point(250, 17);
			this._buttonTenantsAllRawMessagesChoose.Name = "_buttonTenantsAllRawMessagesChoose";
			this._buttonTenantsAllRawMessagesChoose.Size = new System.Drawing.Size(30, 23);
			this._buttonTenantsAllRawMessagesChoose.TabIndex = 21;
			this._buttonTenantsAllRawMessagesChoose.Text = "...";
			this._buttonTenantsAllRawMessagesChoose.UseVisualStyleBackColor = true;
			this._buttonTenantsAllRawMessagesChoose.Click += new System.EventHandler(this.ButtonTenantsAllRawMessagesChoose_Click);
			// 
			// _buttonTenantsAllRawMessagesExtractFailed
			// 
			this._buttonTenantsAllRawMessagesExtractFailed.Location = new System.Drawing.Point(3, 74);
			this._buttonTenantsAllRawMessagesExtractFailed.Name = "_buttonTenantsAllRawMessagesExtractFailed";
			this._buttonTenantsAllRawMessagesExtractFailed.Size = new System.Drawing.Size(167, 23);
			this._buttonTenantsAllRawMessagesExtractFailed.TabIndex = 18;
			this._buttonTenantsAllRawMessagesExtractFailed.Text = "Extract Failed Raw Messages";
			this._buttonTenantsAllRawMessagesExtractFailed.UseVisualStyleBackColor = true;
			this._buttonTenantsAllRawMessagesExtractFailed.Click += new System.EventHandler(this.ButtonTenantsAllRawMessagesExtractFailed_Click);
			// 
			// _buttonTenantsAllRawMessagesExtract
			// 
			this._buttonTenantsAllRawMessagesExtract.Location = new System.Drawing.Point(3, 45);
			this._buttonTenantsAllRawMessagesExtract.Name = "_buttonTenantsAllRawMessagesExtract";
			this._buttonTenantsAllRawMessagesExtract.Size = new System.Drawing.Size(167, 23);
			this._buttonTenantsAllRawMessagesExtract.TabIndex = 18;
			this._buttonTenantsAllRawMessagesExtract.Text = "Extract All Raw Messages";
			this._buttonTenantsAllRawMessagesExtract.UseVisualStyleBackColor = true;
			this._buttonTenantsAllRawMessagesExtract.Click += new System.EventHandler(this.ButtonTenantsAllRawMessagesExtract_Click);
			// 
			// _textBoxTenantsAllRawMessagesFolder
			// 
			this._textBoxTenantsAllRawMessagesFolder.Location = new System.Drawing.Point(3, 19);
			this._textBoxTenantsAllRawMessagesFolder.Name = "_textBoxTenantsAllRawMessagesFolder";
			this._textBoxTenantsAllRawMessagesFolder.ReadOnly = true;
			this._textBoxTenantsAllRawMessagesFolder.Size = new System.Drawing.Size(242, 20);
			this._textBoxTenantsAllRawMessagesFolder.TabIndex = 17;
			// 
			// tabTenantsAllLandlord
			// 
			this.tabTenantsAllLandlord.Controls.Add(this._buttonTenantsAllLandlordChange);
			this.tabTenantsAllLandlord.Controls.Add(this._textBoxTenantsAllLandlordPassword);
			this.tabTenantsAllLandlord.Controls.Add(label16);
			this.tabTenantsAllLandlord.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsAllLandlord.Name = "tabTenantsAllLandlord";
			this.tabTenantsAllLandlord.Size = new System.Drawing.Size(727, 375);
			this.tabTenantsAllLandlord.TabIndex = 3;
			this.tabTenantsAllLandlord.Text = "Landlord";
			this.tabTenantsAllLandlord.UseVisualStyleBackColor = true;
			// 
			// _buttonTenantsAllLandlordChange
			// 
			this._buttonTenantsAllLandlordChange.Location = new System.Drawing.Point(7, 63);
			this._buttonTenantsAllLandlordChange.Name = "_buttonTenantsAllLandlordChange";
			this._buttonTenantsAllLandlordChange.Size = new System.Drawing.Size(123, 23);
			this._buttonTenantsAllLandlordChange.TabIndex = 2;
			this._buttonTenantsAllLandlordChange.Text = "Change Password";
			this._buttonTenantsAllLandlordChange.UseVisualStyleBackColor = true;
			this._buttonTenantsAllLandlordChange.Click += new System.EventHandler(this.ButtonTenantsAllLandlordChange_Click);
			// 
			// _textBoxTenantsAllLandlordPassword
			// 
			this._textBoxTenantsAllLandlordPassword.Location = new System.Drawing.Point(7, 36);
			this._textBoxTenantsAllLandlordPassword.Name = "_textBoxTenantsAllLandlordPassword";
			this._textBoxTenantsAllLandlordPassword.Size = new System.Drawing.Size(144, 20);
			this._textBoxTenantsAllLandlordPassword.TabIndex = 1;
			// 
			// _listBoxTenantsAllTenants
			// 
			this._listBoxTenantsAllTenants.FormattingEnabled = true;
			this._listBoxTenantsAllTenants.Location = new System.Drawing.Point(3, 19);
			this._listBoxTenantsAllTenants.Name = "_listBoxTenantsAllTenants";
			this._listBoxTenantsAllTenants.Size = new System.Drawing.Size(217, 108);
			this._listBoxTenantsAllTenants.TabIndex = 18;
			this._listBoxTenantsAllTenants.SelectedIndexChanged += new System.EventHandler(this.ListBoxTenantsAllTenants_SelectedIndexChanged);
			// 
			// _buttonTenantsAllDelete
			// 
			this._buttonTenantsAllDelete.Location = new System.Drawing.Point(228, 19);
			this._buttonTenantsAllDelete.Name = "_buttonTenantsAllDelete";
			this._buttonTenantsAllDelete.Size = new System.Drawing.Size(93, 23);
			this._buttonTenantsAllDelete.TabIndex = 21;
			this._buttonTenantsAllDelete.Text = "Delete Tenant";
			this._buttonTenantsAllDelete.UseVisualStyleBackColor = true;
			this._buttonTenantsAllDelete.Click += new System.EventHandler(this.ButtonTenantsAllDelete_Click);
			// 
			// tabTenantsNew
			// 
			this.tabTenantsNew.Controls.Add(this._buttonTenantsNewCreate);
			this.tabTenantsNew.Controls.Add(this._textBoxTenantsNewAdministratorPassword);
			this.tabTenantsNew.Controls.Add(labelAdministratorPassword);
			this.tabTenantsNew.Controls.Add(this._textBoxTenantsNewAdministratorLoginName);
			this.tabTenantsNew.Controls.Add(labelAdministratorLoginName);
			this.tabTenantsNew.Controls.Add(this._textBoxTenantsNewWebServiceURL);
			this.tabTenantsNew.Controls.Add(label4);
			this.tabTenantsNew.Controls.Add(this._textBoxTenantsNewDomain);
			this.tabTenantsNew.Controls.Add(labelDomainURL);
			this.tabTenantsNew.Controls.Add(this._textBoxTenantsNewName);
			this.tabTenantsNew.Controls.Add(labelTenantName);
			this.tabTenantsNew.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsNew.Name = "tabTenantsNew";
			this.tabTenantsNew.Padding = new System.Windows.Forms.Padding(3);
			this.tabTenantsNew.Size = new System.Drawing.Size(735, 535);
			this.tabTenantsNew.TabIndex = 1;
			this.tabTenantsNew.Text = "New";
			this.tabTenantsNew.UseVisualStyleBackColor = true;
			// 
			// _buttonTenantsNewCreate
			// 
			this._buttonTenantsNewCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonTenantsNewCreate.Location = new System.Drawing.Point(190, 245);
			this._buttonTenantsNewCreate.Name = "_buttonTenantsNewCreate";
			this._buttonTenantsNewCreate.Size = new System.Drawing.Size(75, 23);
			this._buttonTenantsNewCreate.TabIndex = 82;
			this._buttonTenantsNewCreate.Text = "Create";
			this._buttonTenantsNewCreate.UseVisualStyleBackColor = true;
			this._buttonTenantsNewCreate.Click += new System.EventHandler(this.ButtonTenantsNewCreate_Click);
			// 
			// _textBoxTenantsNewAdministratorPassword
			// 
			this._textBoxTenantsNewAdministratorPassword.Location = new System.Drawing.Point(9, 219);
			this._textBoxTenantsNewAdministratorPassword.Name = "_textBoxTenantsNewAdministratorPassword";
			this._textBoxTenantsNewAdministratorPassword.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsNewAdministratorPassword.TabIndex = 81;
			// 
			// _textBoxTenantsNewAdministratorLoginName
			// 
			this._textBoxTenantsNewAdministratorLoginName.Location = new System.Drawing.Point(9, 175);
			this._textBoxTenantsNewAdministratorLoginName.Name = "_textBoxTenantsNewAdministratorLoginName";
			this._textBoxTenantsNewAdministratorLoginName.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsNewAdministratorLoginName.TabIndex = 79;
			this._textBoxTenantsNewAdministratorLoginName.Text = "landlord@mail02.example";
			// 
			// _textBoxTenantsNewWebServiceURL
			// 
			this._textBoxTenantsNewWebServiceURL.Location = new System.Drawing.Point(9, 108);
			this._textBoxTenantsNewWebServiceURL.Name = "_textBoxTenantsNewWebServiceURL";
			this._textBoxTenantsNewWebServiceURL.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsNewWebServiceURL.TabIndex = 77;
			this._textBoxTenantsNewWebServiceURL.Text = "http://machine.domain.com/iService.asmx";
			// 
			// _textBoxTenantsNewDomain
			// 
			this._textBoxTenantsNewDomain.Location = new System.Drawing.Point(9, 63);
			this._textBoxTenantsNewDomain.Name = "_textBoxTenantsNewDomain";
			this._textBoxTenantsNewDomain.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsNewDomain.TabIndex = 75;
			this._textBoxTenantsNewDomain.Text = "machine.domain.com";
			// 
			// _textBoxTenantsNewName
			// 
			this._textBoxTenantsNewName.Location = new System.Drawing.Point(9, 20);
			this._textBoxTenantsNewName.Name = "_textBoxTenantsNewName";
			this._textBoxTenantsNewName.Size = new System.Drawing.Size(256, 20);
			this._textBoxTenantsNewName.TabIndex = 73;
			this._textBoxTenantsNewName.Text = "Tenant";
			// 
			// tabTenantsImport
			// 
			this.tabTenantsImport.Controls.Add(this._groupTenantsImportConflict);
			this.tabTenantsImport.Controls.Add(this._groupTenantsImportUpdate);
			this.tabTenantsImport.Controls.Add(this._groupTenantsImportDatabaseName);
			this.tabTenantsImport.Location = new System.Drawing.Point(4, 22);
			this.tabTenantsImport.Name = "tabTenantsImport";
			this.tabTenantsImport.Size = new System.Drawing.Size(735, 535);
			this.tabTenantsImport.TabIndex = 2;
			this.tabTenantsImport.Text = "Import";
			this.tabTenantsImport.UseVisualStyleBackColor = true;
			// 
			// _groupTenantsImportConflict
			// 
			this._groupTenantsImportConflict.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._groupTenantsImportConflict.Controls.Add(this._buttonTenantsImportConflictBack);
			this._groupTenantsImportConflict.Controls.Add(this._buttonTenantsImportFinish);
			this._groupTenantsImportConflict.Controls.Add(this._buttonTenantsImportConflictFix);
			this._groupTenantsImportConflict.Controls.Add(this._textBoxTenantsImportConflictSubsituteName);
			this._groupTenantsImportConflict.Controls.Add(label6);
			this._groupTenantsImportConflict.Controls.Add(this._textBoxTenantsImportConflictBadDomainName);
			this._groupTenantsImportConflict.Controls.Add(label7);
			this._groupTenantsImportConflict.Controls.Add(this._textBoxTenantsImportConflictWebsiteName);
			this._groupTenantsImportConflict.Controls.Add(label8);
			this._groupTenantsImportConflict.Location = new System.Drawing.Point(4, 377);
			this._groupTenantsImportConflict.Name = "_groupTenantsImportConflict";
			this._groupTenantsImportConflict.Size = new System.Drawing.Size(726, 155);
			this._groupTenantsImportConflict.TabIndex = 6;
			this._groupTenantsImportConflict.TabStop = false;
			this._groupTenantsImportConflict.Text = "Website Domain Conflicts";
			// 
			// _buttonTenantsImportConflictBack
			// 
			this._buttonTenantsImportConflictBack.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._buttonTenantsImportConflictBack.Location = new System.Drawing.Point(244, 126);
			this._buttonTenantsImportConflictBack.Name = "_buttonTenantsImportConflictBack";
			this._buttonTenantsImportConflictBack.Size = new System.Drawing.Size(73, 23);
			this._buttonTenantsImportConflictBack.TabIndex = 2;
			this._buttonTenantsImportConflictBack.Text = "< Back";
			this._buttonTenantsImportConflictBack.UseVisualStyleBackColor = true;
			this._buttonTenantsImportConflictBack.Click += new System.EventHandler(this.ButtonTenantsImportUpdateBack_Click);
			// 
			// _buttonTenantsImportFinish
			// 
			this._buttonTenantsImportFinish.Location = new System.Drawing.Point(323, 122);
			this._buttonTenantsImportFinish.Name = "_buttonTenantsImportFinish";
			this._buttonTenantsImportFinish.Size = new System.Drawing.Size(151, 27);
			this._buttonTenantsImportFinish.TabIndex = 0;
			this._buttonTenantsImportFinish.Text = "Add Tenant To Master";
			this._buttonTenantsImportFinish.UseVisualStyleBackColor = true;
			this._buttonTenantsImportFinish.Click += new System.EventHandler(this.ButtonTenantsImportFinish_Click);
			// 
			// _buttonTenantsImportConflictFix
			// 
			this._buttonTenantsImportConflictFix.Location = new System.Drawing.Point(9, 99);
			this._buttonTenantsImportConflictFix.Name = "_buttonTenantsImportConflictFix";
			this._buttonTenantsImportConflictFix.Size = new System.Drawing.Size(94, 23);
			this._buttonTenantsImportConflictFix.TabIndex = 3;
			this._buttonTenantsImportConflictFix.Text = "Fix Domain";
			this._buttonTenantsImportConflictFix.UseVisualStyleBackColor = true;
			this._buttonTenantsImportConflictFix.Click += new System.EventHandler(this.ButtonTenantsImportConflictFix_Click);
			// 
			// _textBoxTenantsImportConflictSubsituteName
			// 
			this._textBoxTenantsImportConflictSubsituteName.Location = new System.Drawing.Point(139, 69);
			this._textBoxTenantsImportConflictSubsituteName.Name = "_textBoxTenantsImportConflictSubsituteName";
			this._textBoxTenantsImportConflictSubsituteName.Size = new System.Drawing.Size(190, 20);
			this._textBoxTenantsImportConflictSubsituteName.TabIndex = 1;
			// 
			// _textBoxTenantsImportConflictBadDomainName
			// 
			this._textBoxTenantsImportConflictBadDomainName.Location = new System.Drawing.Point(139, 43);
			this._textBoxTenantsImportConflictBadDomainName.Name = "_textBoxTenantsImportConflictBadDomainName";
			this._textBoxTenantsImportConflictBadDomainName.ReadOnly = true;
			this._textBoxTenantsImportConflictBadDomainName.Size = new System.Drawing.Size(190, 20);
			this._textBoxTenantsImportConflictBadDomainName.TabIndex = 1;
			// 
			// _textBoxTenantsImportConflictWebsiteName
			// 
			this._textBoxTenantsImportConflictWebsiteName.Location = new System.Drawing.Point(139, 17);
			this._textBoxTenantsImportConflictWebsiteName.Name = "_textBoxTenantsImportConflictWebsiteName";
			this._textBoxTenantsImportConflictWebsiteName.ReadOnly = true;
			this._textBoxTenantsImportConflictWebsiteName.Size = new System.Drawing.Size(190, 20);
			this._textBoxTenantsImportConflictWebsiteName.TabIndex = 1;
			// 
			// tabMessages
			// 
			this.tabMessages.Controls.Add(this.groupBoxMessagesTenants);
			this.tabMessages.Controls.Add(this.groupBoxMessagesMessage);
			this.tabMessages.Controls.Add(this._labelMessagesStatus);
			this.tabMessages.Location = new System.Drawing.Point(4, 22);
			this.tabMessages.Name = "tabMessages";
			this.tabMessages.Size = new System.Drawing.Size(743, 581);
			this.tabMessages.TabIndex = 3;
			this.tabMessages.Text = "Messages";
			this.tabMessages.UseVisualStyleBackColor = true;
			// 
			// groupBoxMessagesTenants
			// 
			this.groupBoxMessagesTenants.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxMessagesTenants.Controls.Add(this._panelMessagesTenants);
			this.groupBoxMessagesTenants.Controls.Add(this.buttonMessagesTenantsRemove);
			this.groupBoxMessagesTenants.Controls.Add(label13);
			this.groupBoxMessagesTenants.Controls.Add(label12);
			this.groupBoxMessagesTenants.Controls.Add(label11);
			this.groupBoxMessagesTenants.Location = new System.Drawing.Point(3, 133);
			this.groupBoxMessagesTenants.Name = "groupBoxMessagesTenants";
			this.groupBoxMessagesTenants.Size = new System.Drawing.Size(737, 445);
			this.groupBoxMessagesTenants.TabIndex = 26;
			this.groupBoxMessagesTenants.TabStop = false;
			this.groupBoxMessagesTenants.Text = "Tenant List";
			// 
			// _panelMessagesTenants
			// 
			this._panelMessagesTenants.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._panelMessagesTenants.AutoScroll = true;
			this._panelMessagesTenants.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._panelMessagesTenants.Controls.Add(this.labelMessagesNamePlaceholder);
			this._panelMessagesTenants.Controls.Add(this.checkBoxMessagesNamePlaceholder);
			this._panelMessagesTenants.Location = new System.Drawing.Point(6, 38);
			this._panelMessagesTenants.Name = "_panelMessagesTenants";
			this._panelMessagesTenants.Size = new System.Drawing.Size(725, 360);
			this._panelMessagesTenants.TabIndex = 29;
			// 
			// labelMessagesNamePlaceholder
			// 
			this.labelMessagesNamePlaceholder.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelMessagesNamePlaceholder.AutoEllipsis = true;
			this.labelMessagesNamePlaceholder.Location = new System.Drawing.Point(226, 4);
			this.labelMessagesNamePlaceholder.Name = "labelMessagesNamePlaceholder";
			this.labelMessagesNamePlaceholder.Size = new System.Drawing.Size(494, 23);
			this.labelMessagesNamePlaceholder.TabIndex = 1;
			this.labelMessagesNamePlaceholder.Text = "placeholder";
			// 
			// checkBoxMessagesNamePlaceholder
			// 
			this.checkBoxMessagesNamePlaceholder.Location = new System.Drawing.Point(3, 3);
			this.checkBoxMessagesNamePlaceholder.Name = "checkBoxMessagesNamePlaceholder";
			this.checkBoxMessagesNamePlaceholder.Size = new System.Drawing.Size(217, 24);
			this.checkBoxMessagesNamePlaceholder.TabIndex = 0;
			this.checkBoxMessagesNamePlaceholder.Text = "placeholder";
			this.checkBoxMessagesNamePlaceholder.UseVisualStyleBackColor = true;
			this.checkBoxMessagesNamePlaceholder.CheckedChanged += new System.EventHandler(this.CheckBoxMessagesName_CheckedChanged);
			// 
			// buttonMessagesTenantsRemove
			// 
			this.buttonMessagesTenantsRemove.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonMessagesTenantsRemove.Location = new System.Drawing.Point(3, 417);
			this.buttonMessagesTenantsRemove.Name = "buttonMessagesTenantsRemove";
			this.buttonMessagesTenantsRemove.Size = new System.Drawing.Size(93, 23);
			this.buttonMessagesTenantsRemove.TabIndex = 28;
			this.buttonMessagesTenantsRemove.Text = "Remove Message";
			this.buttonMessagesTenantsRemove.UseVisualStyleBackColor = true;
			this.buttonMessagesTenantsRemove.Click += new System.EventHandler(this.ButtonMessagesTenantsRemove_Click);
			// 
			// groupBoxMessagesMessage
			// 
			this.groupBoxMessagesMessage.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxMessagesMessage.Controls.Add(this.buttonMessagesMessageApply);
			this.groupBoxMessagesMessage.Controls.Add(this._textBoxMessagesMessage);
			this.groupBoxMessagesMessage.Controls.Add(label14);
			this.groupBoxMessagesMessage.Location = new System.Drawing.Point(3, 23);
			this.groupBoxMessagesMessage.Name = "groupBoxMessagesMessage";
			this.groupBoxMessagesMessage.Size = new System.Drawing.Size(737, 104);
			this.groupBoxMessagesMessage.TabIndex = 0;
			this.groupBoxMessagesMessage.TabStop = false;
			this.groupBoxMessagesMessage.Text = "Message To Broadcast";
			// 
			// buttonMessagesMessageApply
			// 
			this.buttonMessagesMessageApply.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonMessagesMessageApply.Location = new System.Drawing.Point(9, 75);
			this.buttonMessagesMessageApply.Name = "buttonMessagesMessageApply";
			this.buttonMessagesMessageApply.Size = new System.Drawing.Size(93, 23);
			this.buttonMessagesMessageApply.TabIndex = 27;
			this.buttonMessagesMessageApply.Text = "Apply";
			this.buttonMessagesMessageApply.UseVisualStyleBackColor = true;
			this.buttonMessagesMessageApply.Click += new System.EventHandler(this.ButtonMessagesMessageApply_Click);
			// 
			// _textBoxMessagesMessage
			// 
			this._textBoxMessagesMessage.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._textBoxMessagesMessage.Location = new System.Drawing.Point(6, 19);
			this._textBoxMessagesMessage.Multiline = true;
			this._textBoxMessagesMessage.Name = "_textBoxMessagesMessage";
			this._textBoxMessagesMessage.Size = new System.Drawing.Size(725, 35);
			this._textBoxMessagesMessage.TabIndex = 26;
			// 
			// _labelMessagesStatus
			// 
			this._labelMessagesStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._labelMessagesStatus.Location = new System.Drawing.Point(3, 6);
			this._labelMessagesStatus.Name = "_labelMessagesStatus";
			this._labelMessagesStatus.Size = new System.Drawing.Size(737, 17);
			this._labelMessagesStatus.TabIndex = 25;
			this._labelMessagesStatus.Text = "Status";
			// 
			// _checkBoxTenantsAllSettingsProcessInactivity
			// 
			this._checkBoxTenantsAllSettingsProcessInactivity.AutoSize = true;
			this._checkBoxTenantsAllSettingsProcessInactivity.Location = new System.Drawing.Point(9, 68);
			this._checkBoxTenantsAllSettingsProcessInactivity.Name = "_checkBoxTenantsAllSettingsProcessInactivity";
			this._checkBoxTenantsAllSettingsProcessInactivity.Size = new System.Drawing.Size(140, 17);
			this._checkBoxTenantsAllSettingsProcessInactivity.TabIndex = 3;
			this._checkBoxTenantsAllSettingsProcessInactivity.Text = "Process Agent Inactivity";
			this._checkBoxTenantsAllSettingsProcessInactivity.UseVisualStyleBackColor = true;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(750, 609);
			this.Controls.Add(this._tabs);
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(666, 491);
			this.Name = "Form1";
			this.Text = "iServiceManagementConsole";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this._groupTenantsImportUpdate.ResumeLayout(false);
			this._groupTenantsImportDatabaseName.ResumeLayout(false);
			this._groupTenantsImportDatabaseName.PerformLayout();
			this._tabs.ResumeLayout(false);
			this.tabMaster.ResumeLayout(false);
			this.tabMaster.PerformLayout();
			this.tabUpdate.ResumeLayout(false);
			this.tabTenants.ResumeLayout(false);
			this._tabsTenants.ResumeLayout(false);
			this.tabTenantsAll.ResumeLayout(false);
			this._tabsTenantsAll.ResumeLayout(false);
			this.tabTenantsAllInfo.ResumeLayout(false);
			this.tabTenantsAllInfo.PerformLayout();
			this.tabTenantsAllSettings.ResumeLayout(false);
			this.tabTenantsAllSettings.PerformLayout();
			this.tabTenantsAllRawMessages.ResumeLayout(false);
			this.tabTenantsAllRawMessages.PerformLayout();
			this.tabTenantsAllLandlord.ResumeLayout(false);
			this.tabTenantsAllLandlord.PerformLayout();
			this.tabTenantsNew.ResumeLayout(false);
			this.tabTenantsNew.PerformLayout();
			this.tabTenantsImport.ResumeLayout(false);
			this._groupTenantsImportConflict.ResumeLayout(false);
			this._groupTenantsImportConflict.PerformLayout();
			this.tabMessages.ResumeLayout(false);
			this.groupBoxMessagesTenants.ResumeLayout(false);
			this._panelMessagesTenants.ResumeLayout(false);
			this.groupBoxMessagesMessage.ResumeLayout(false);
			this.groupBoxMessagesMessage.PerformLayout();
			this.ResumeLayout(false);

        }

        #endregion
    }
}
