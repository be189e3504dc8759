namespace SolriVan.iService.UpdateApp {
    using System;
    using System.IO;
    using System.Threading;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Data.SqlClient;
    using Sample;
    using SolriVan.Shared;
    using SolriVan.Shared.Database;
    using SolriVan.Shared.Database.Build;
    using SolriVan.Shared.UI;
    using SolriVan.Shared.iService.Objects;

    public partial class Form1 : System.Windows.Forms.Form, Sample.GUI.ICommandUI {
        /// <summary>
        /// Builds the designer controls, then wraps them in the helper objects that the workers
        /// use, and creates one Command per event handler. The order matters because each wrapper
        /// and each Command takes objects created earlier in this constructor.
        /// </summary>
        public Form1() {
            // The root Context is created first because every Command below receives it. The
            // static nameForm1 is passed by reference, in the same way each worker passes its own
            // static name field when it builds a nested Context.
            formContext = new Context(null, ref nameForm1);

            #region Controls
            // This must run before anything below, because the wrappers take the designer fields,
            // and those fields are null until InitializeComponent assigns them.
            this.InitializeComponent();

            // The status labels are wrapped before the Commands and the validating text boxes,
            // because those objects take the wrappers as their reporting target.
            this.labelUpdateStatus = new Sample.GUI.StatusLabel(_labelUpdateStatus);
            this.labelMasterStatus = new Sample.GUI.StatusLabel(_labelMasterStatus);
            this.labelTenantsStatus = new Sample.GUI.StatusLabel(_labelTenantsStatus);
            this.labelMessagesStatus = new Sample.GUI.StatusLabel(_labelMessagesStatus);

            // This Command gets no status label of its own. The Tabs_Selecting worker assigns
            // statusLabel itself, so that messages from a leave step appear on the tab being left
            // and messages from an enter step appear on the tab being entered.
            this.tabs_Selecting = new Command(
                new Command.WorkerFunc(Tabs_Selecting),
                this,
                null,
			    formContext);

            // The load Command also has no status label; Form1_Load resets all four status labels
            // itself before it does any other work.
            this.form1_Load = new Command(
                new Command.WorkerFunc(Form1_Load),
                this,
                null,
                formContext);

            // Each remaining Command pairs its worker with the status label of the tab that holds
            // its control. For example, errors from recreating the master database appear on the
            // Master tab's label.
            this.buttonMasterRecreateMasterDatabase_Click = new Command(
                new Command.WorkerFunc(ButtonMasterRecreateMasterDatabase_Click),
                this,
                this.labelMasterStatus,
                this.formContext);

            this.buttonUpdatePerformUpdates_Click = new Command(
                new Command.WorkerFunc(ButtonUpdatePerformUpdates_Click),
                this,
                this.labelUpdateStatus,
                this.formContext);

            // Changing the tenant selection runs as a Command too, so it reports on the Tenants
            // label. UpdateViewMain does not count it among the running tenant commands, so the
            // controls stay enabled while the selection loads.
            this.listBoxTenantsAllTenants_SelectedIndexChanged = new Command(
                new Command.WorkerFunc(ListBoxTenantsAllTenants_SelectedIndexChanged),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllDelete_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllDelete_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllSettingsSave_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllSettingsSave_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllRawMessagesChoose_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllRawMessagesChoose_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllRawMessagesExtract_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllRawMessagesExtract_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllRawMessagesExtractFailed_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllRawMessagesExtractFailed_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsAllLandlordChange_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsAllLandlordChange_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.tabsTenants_Selecting = new Command(
                new Command.WorkerFunc(TabsTenants_Selecting),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.tabsTenantsAll_Selecting = new Command(
                new Command.WorkerFunc(TabsTenantsAll_Selecting),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsNewCreate_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsNewCreate_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsImportConflictFix_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportConflictFix_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            // The Command for the conflict Back button is created like the others, and
            // UpdateViewMain counts it among the running import commands.
            this.buttonTenantsImportConflictBack_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportConflictBack_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsImportDatabaseNameNext_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportDatabaseNameNext_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsImportFinish_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportFinish_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsImportUpdateBack_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportUpdateBack_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            this.buttonTenantsImportUpdatePerform_Click = new Command(
                new Command.WorkerFunc(ButtonTenantsImportUpdatePerform_Click),
                this,
                this.labelTenantsStatus,
                this.formContext);

            // Ticking a checkbox on the Messages tab runs a Command only so that CommandStarting
            // and CommandDone refresh the enabled state of Apply and Remove.
            this.checkBoxMessagesName_CheckedChanged = new Command(
                new Command.WorkerFunc(CheckBoxMessagesName_CheckedChanged),
                this,
                this.labelMessagesStatus,
                this.formContext);

            this.buttonMessagesMessageApply_Click = new Command(
                new Command.WorkerFunc(ButtonMessagesMessageApply_Click),
                this,
                this.labelMessagesStatus,
                this.formContext);

            this.buttonMessagesTenantsRemove_Click = new Command(
                new Command.WorkerFunc(ButtonMessagesTenantsRemove_Click),
                this,
                this.labelMessagesStatus,
                this.formContext);

            // The form wrapper provides the window title setter and the MessageBoxShow call that
            // the master database worker uses.
            this.form = new Sample.GUI.Form(this);

            // Each TabControl wrapper is given its Selecting Command. The workers later read
            // desiredTab from the wrapper and write activeTab and SelectedTab back to it.
            this.tabs = new SolriVan.Shared.UI.TabControl(this._tabs, this.tabs_Selecting);
            this.listBoxUpdateItems = new Sample.GUI.ListBox(this._listBoxUpdateItems);
            this.listBoxTenantsAllTenants = new Sample.GUI.ListBox(this._listBoxTenantsAllTenants);
            this.listBoxTenantsAllInfoDomains = new Sample.GUI.ListBox(this._listBoxTenantsAllInfoDomains);
            this.checkBoxTenantsAllSettingsMailboxesEnabled = new Sample.GUI.CheckBox(this._checkBoxTenantsAllSettingsMailboxesEnabled);
            this.checkBoxTenantsAllSettingsProcessInactivity = new Sample.GUI.CheckBox(this._checkBoxTenantsAllSettingsProcessInactivity);
            this.textBoxTenantsAllInfoName = new Sample.GUI.TextBox(this._textBoxTenantsAllInfoName);
            // The SolriVan.Shared.UI.TextBox wrapper takes the tab's status label in addition to
            // the control. The workers use this wrapper type for Validate, ClearError and
            // BackColor. Display-only fields use the plain Sample.GUI.TextBox wrapper.
            this.textBoxTenantsAllSettingsAgentLimit = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsAllSettingsAgentLimit, this.labelTenantsStatus);
            this.textBoxTenantsAllSettingsChatAgentLimit = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsAllSettingsChatAgentLimit, this.labelTenantsStatus);
            this.textBoxTenantsAllRawMessagesFolder = new Sample.GUI.TextBox(this._textBoxTenantsAllRawMessagesFolder);
            this.textBoxTenantsAllLandlordPassword = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsAllLandlordPassword, this.labelTenantsStatus);
            this.tabsTenants = new SolriVan.Shared.UI.TabControl(this._tabsTenants, this.tabsTenants_Selecting);
            this.tabsTenantsAll = new SolriVan.Shared.UI.TabControl(this._tabsTenantsAll, this.tabsTenantsAll_Selecting);
            this.textBoxTenantsNewAdministratorPassword = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsNewAdministratorPassword, this.labelTenantsStatus);
            this.textBoxTenantsNewAdministratorLoginName = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsNewAdministratorLoginName, this.labelTenantsStatus);
            this.textBoxTenantsNewDomain = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsNewDomain, this.labelTenantsStatus);
            this.textBoxTenantsNewWebServiceURL = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsNewWebServiceURL, this.labelTenantsStatus);
            this.textBoxTenantsNewName = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsNewName, this.labelTenantsStatus);
            this.textBoxTenantsImportTenantName = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsImportTenantName, this.labelTenantsStatus);
            this.textBoxTenantsImportWebServiceURL = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsImportWebServiceURL, this.labelTenantsStatus);
            this.textBoxMasterServerName = new SolriVan.Shared.UI.TextBox(this._textBoxMasterServerName, this.labelMasterStatus);
            this.textBoxMasterMasterDatabaseName = new SolriVan.Shared.UI.TextBox(this._textBoxMasterMasterDatabaseName, this.labelMasterStatus);
            this.textBoxMasterUserName = new SolriVan.Shared.UI.TextBox(this._textBoxMasterUserName, this.labelMasterStatus);
            this.textBoxMasterPassword = new SolriVan.Shared.UI.TextBox(this._textBoxMasterPassword, this.labelMasterStatus);
            // The conflict website name and conflicting domain boxes are read-only in the
            // designer, so they get the plain wrapper. The substitute name box is validated and
            // gets the status-label wrapper.
            this.textBoxTenantsImportConflictBadDomainName = new Sample.GUI.TextBox(this._textBoxTenantsImportConflictBadDomainName);
            this.textBoxTenantsImportConflictSubsituteName = new SolriVan.Shared.UI.TextBox(this._textBoxTenantsImportConflictSubsituteName, this.labelTenantsStatus);
            this.textBoxTenantsImportConflictWebsiteName = new Sample.GUI.TextBox(this._textBoxTenantsImportConflictWebsiteName);
            this.listBoxTenantsImportUpdates = new Sample.GUI.ListBox(this._listBoxTenantsImportUpdates);
            this.panelMessagesTenants = new Sample.GUI.Panel(this._panelMessagesTenants);
            this.textBoxMessagesMessage = new Sample.GUI.TextBox(this._textBoxMessagesMessage);
            #endregion
        }

        #region ICommandUI

        // Invoked on the GUI thread.
        public void CommandStarting(Sample.GUI.Command command) { this.UpdateViewMain(); }

        // Invoked on the GUI thread.
        public void CommandDone(Sample.GUI.Command command) { this.UpdateViewMain(); }

        /// <summary>
        /// Returns the form itself, which is the Control that the ICommandUI contract asks for.
        /// </summary>
        public System.Windows.Forms.Control Control { get { return this; } }

        #endregion

        #region Control state
        /// <summary>
        /// Recomputes the processing flags from the IsRunning state of the Commands, then enables
        /// controls on the visible tab only. It writes to controls directly, so it has to run on
        /// the GUI thread; other threads reach it through UpdateView.
        /// </summary>
        private void UpdateViewMain() {
            // The isProcessing fields are cached here and read by the Selecting workers to refuse
            // tab switches. They are only as current as the most recent UpdateViewMain call.
            this.isProcessingMaster = this.buttonMasterRecreateMasterDatabase_Click.IsRunning;
            this.isProcessingUpdate = this.buttonUpdatePerformUpdates_Click.IsRunning;
            
            // These are the commands of the Tenants/All sub-tab. Loading the selection is not
            // among them, so a slow selection load does not lock the page.
            bool tenantsAllRunning = this.buttonTenantsAllDelete_Click.IsRunning
                || this.buttonTenantsAllSettingsSave_Click.IsRunning
                || this.buttonTenantsAllRawMessagesChoose_Click.IsRunning
                || this.buttonTenantsAllRawMessagesExtract_Click.IsRunning
                || this.buttonTenantsAllRawMessagesExtractFailed_Click.IsRunning
                || this.buttonTenantsAllLandlordChange_Click.IsRunning;

            bool tenantsNewRunning = this.buttonTenantsNewCreate_Click.IsRunning;

            // All import wizard buttons count, including both Back commands, so any import step
            // locks the wizard until it finishes.
            bool tenantsImportRunning = this.buttonTenantsImportDatabaseNameNext_Click.IsRunning
                || this.buttonTenantsImportConflictFix_Click.IsRunning
                || this.buttonTenantsImportFinish_Click.IsRunning
                || this.buttonTenantsImportUpdateBack_Click.IsRunning
                || this.buttonTenantsImportUpdatePerform_Click.IsRunning
                || this.buttonTenantsImportConflictBack_Click.IsRunning;

            // The isProcessingTenant flag covers All, New and Import together.
            // TabsTenants_Selecting relies on that when it lets Create and Finish switch sub-tabs.
            this.isProcessingTenant = tenantsAllRunning || tenantsImportRunning || tenantsNewRunning;
            
            // The running flag also includes the three Selecting commands, so controls stay locked
            // while a tab's enter or leave work runs, for example the Detect pass that starts when
            // the Update tab is entered.
            bool running = this.isProcessingTenant
                || this.isProcessingMaster
                || this.isProcessingUpdate
                || this.tabs_Selecting.IsRunning
                || this.tabsTenants_Selecting.IsRunning
                || this.tabsTenantsAll_Selecting.IsRunning;

            // Master Tab
            if (this.tabs.activeTab == tabMaster) {
                // The connection fields are locked while any command runs, so a worker that reads
                // them sees stable values.
                this._textBoxMasterMasterDatabaseName.Enabled = !running;
                this._textBoxMasterPassword.Enabled = !running;
                this._textBoxMasterServerName.Enabled = !running;
                this._textBoxMasterUserName.Enabled = !running;
                this._buttonMasterRecreateMasterDatabase.Enabled = !running;
            }

            // Update Tab
            else if (this.tabs.activeTab == tabUpdate) {
                // Perform Updates stays disabled once doneUpdate is true. That happens after a Do
                // pass, or when entering the tab found no updates, because TabUpdateEnter sets
                // doneUpdate to the negation of haveUpdates.
                this._buttonUpdatePerformUpdates.Enabled = !this.doneUpdate && !running;
            }

            // Messages Tab
            if (this.tabs.activeTab == tabMessages) {
                // The panel holds one checkbox and one label per tenant. The as-cast skips the
                // labels, and the loop stops at the first ticked box.
                bool anyChecked = false;
                foreach (object o in this._panelMessagesTenants.Controls) {
                    System.Windows.Forms.CheckBox check = o as System.Windows.Forms.CheckBox;
                    if (check != null && check.Checked) {
                        anyChecked = true;
                        break;
                    }
                }

                // Apply and Remove depend only on whether any box is ticked, not on the running
                // flag. The designer fields are used here because these two buttons have no
                // wrapper.
                this.buttonMessagesMessageApply.Enabled = anyChecked;
                this.buttonMessagesTenantsRemove.Enabled = anyChecked;
            }
            // Tenants Tab
            else if (this.tabs.activeTab == tabTenants) {
                // Tenants /All / ...
                if (this.tabsTenants.activeTab == this.tabTenantsAll) {
                    // A tenant is needed for every action on this page except choosing the export
                    // folder.
                    bool haveTenant = this._listBoxTenantsAllTenants.SelectedItem != null;
                    bool enabledAll = !running && haveTenant;
                    this._buttonTenantsAllDelete.Enabled = enabledAll;
                    this._textBoxTenantsAllInfoName.Enabled = enabledAll;
                    this._listBoxTenantsAllInfoDomains.Enabled = enabledAll;
                    this._buttonTenantsAllLandlordChange.Enabled = enabledAll;
                    this._buttonTenantsAllSettingsSave.Enabled = enabledAll;
                    // The folder can be chosen with no tenant selected, because the choice is
                    // saved to the registry and is not tied to a tenant.
                    this._buttonTenantsAllRawMessagesChoose.Enabled = !running;
                    // Both extract buttons need a selected tenant and a non-empty folder path. For
                    // example, if a tenant is selected but the folder box is empty, both buttons
                    // stay disabled.
                    this._buttonTenantsAllRawMessagesExtract.Enabled = enabledAll && this._textBoxTenantsAllRawMessagesFolder.Text.Length > 0;
                    this._buttonTenantsAllRawMessagesExtractFailed.Enabled = enabledAll && this._textBoxTenantsAllRawMessagesFolder.Text.Length > 0;
                }

                // Tenants / New / ...
                else if (this.tabsTenants.activeTab == this.tabTenantsNew) {
                    this._buttonTenantsNewCreate.Enabled = !running;
                }

                // Tenants / Import / ...
                else if (this.tabsTenants.activeTab == tabTenantsImport) {
                    // The wizard step follows from the fields. A null importTenant means step 1,
                    // naming the database. A tenant without finished updates means step 2,
                    // updating. Otherwise it is step 3, resolving domain conflicts.
                    if (this.importTenant == null) {
                        this._groupTenantsImportDatabaseName.Enabled = !running;
                        this._groupTenantsImportUpdate.Enabled = false;
                        this._groupTenantsImportConflict.Enabled = false;
                    }
                    else if (!this.importDoneUpdate) {
                        this._groupTenantsImportDatabaseName.Enabled = false;
                        this._groupTenantsImportUpdate.Enabled = true;
                        // In step 2 the update group itself stays enabled even while running; only
                        // its two buttons follow the running flag, so the list stays scrollable
                        // during the Do pass.
                        this._buttonTenantsImportUpdateBack.Enabled = !running;
                        this._buttonTenantsImportUpdatePerform.Enabled = !running;
                        this._groupTenantsImportConflict.Enabled = false;
                    }
                    else {
                        this._groupTenantsImportDatabaseName.Enabled = false;
                        this._groupTenantsImportUpdate.Enabled = false;
                        this._groupTenantsImportConflict.Enabled = !running;

                        // While a conflicting website is known, only Fix and the substitute box
                        // are enabled and Finish is disabled. A tenant is therefore added only
                        // after each Fix has cleared one conflict and ShowDomainConflict has found
                        // no further one.
                        bool fixable = this.importBadWebsite != null;

                        this._buttonTenantsImportConflictFix.Enabled = fixable;
                        this._buttonTenantsImportFinish.Enabled = !fixable;
                        this._textBoxTenantsImportConflictSubsituteName.Enabled = fixable;
                    }
                }
            }

            // The two hidden tabs are appended only when nothing is running and updates are done.
            // The Contains checks stop this method, which runs at every command start and stop,
            // from adding a tab twice. Tenants is added before Messages, which keeps the designer
            // order.
            if (!running && this.doneUpdate && !this._tabs.TabPages.Contains(tabTenants))
                this._tabs.TabPages.Add(tabTenants);

            if (!running && this.doneUpdate && !this._tabs.TabPages.Contains(tabMessages))
                this._tabs.TabPages.Add(tabMessages);
        }

        // Invoked on any thread.
        delegate void UpdateViewFunc();
        /// <summary>
        /// Marshals UpdateViewMain onto the form's thread with Control.Invoke. Invoke waits until
        /// the call has finished, so the view is refreshed before the worker continues.
        /// </summary>
        private void UpdateView() {
            this.Invoke(new UpdateViewFunc(UpdateViewMain));
        }
        #endregion

        #region Commands

        #region Command objects

        /// <summary>
        /// The isProcessing flags are written only by UpdateViewMain and read by the three
        /// Selecting workers.
        /// </summary>
        private bool isProcessingMaster = false;
        private bool isProcessingUpdate = false;
        private bool isProcessingTenant = false;
        /// <summary>
        /// The doneUpdate flag becomes true after a Do pass, or when detection finds nothing to
        /// update. It enables the Tenants and Messages tabs and disables Perform Updates.
        /// </summary>
        private bool doneUpdate = false;
        /// <summary>
        /// The root context, passed to every Command and used directly by the master database
        /// worker.
        /// </summary>
        private Context formContext;
        private Sample.GUI.IForm form;
        private SolriVan.Shared.UI.TabControl tabs;
        /// <summary>
        /// There is one status label wrapper per top-level tab. Workers report progress, success
        /// and errors on the label of the tab they belong to.
        /// </summary>
        private Sample.GUI.IStatusLabel labelUpdateStatus;
        private Sample.GUI.IStatusLabel labelMasterStatus;
        private Sample.GUI.IStatusLabel labelTenantsStatus;
        private Sample.GUI.IStatusLabel labelMessagesStatus;
        private Sample.GUI.IListBox listBoxUpdateItems;
        private Sample.GUI.IListBox listBoxTenantsAllTenants;
        private Sample.GUI.IListBox listBoxTenantsAllInfoDomains;
        private Sample.GUI.ICheckBox checkBoxTenantsAllSettingsMailboxesEnabled;
        private Sample.GUI.ICheckBox checkBoxTenantsAllSettingsProcessInactivity;
        private Sample.GUI.ITextBox textBoxTenantsAllInfoName;
        private SolriVan.Shared.UI.TextBox textBoxTenantsAllSettingsAgentLimit;
        private SolriVan.Shared.UI.TextBox textBoxTenantsAllSettingsChatAgentLimit;
        private Sample.GUI.ITextBox textBoxTenantsAllRawMessagesFolder;
        private SolriVan.Shared.UI.TextBox textBoxTenantsAllLandlordPassword;
        private SolriVan.Shared.UI.TabControl tabsTenants;
        private SolriVan.Shared.UI.TabControl tabsTenantsAll;
        private SolriVan.Shared.UI.TextBox textBoxTenantsNewAdministratorPassword;
        private SolriVan.Shared.UI.TextBox textBoxTenantsNewAdministratorLoginName;
        private SolriVan.Shared.UI.TextBox textBoxTenantsNewDomain;
        private SolriVan.Shared.UI.TextBox textBoxTenantsNewWebServiceURL;
        private SolriVan.Shared.UI.TextBox textBoxTenantsNewName;
        private SolriVan.Shared.UI.TextBox textBoxTenantsImportTenantName;
        private SolriVan.Shared.UI.TextBox textBoxTenantsImportWebServiceURL;
        private SolriVan.Shared.UI.TextBox textBoxMasterServerName;
        private SolriVan.Shared.UI.TextBox textBoxMasterMasterDatabaseName;
        private SolriVan.Shared.UI.TextBox textBoxMasterUserName;
        private SolriVan.Shared.UI.TextBox textBoxMasterPassword;
        private Sample.GUI.ITextBox textBoxTenantsImportConflictBadDomainName;
        private SolriVan.Shared.UI.TextBox textBoxTenantsImportConflictSubsituteName;
        private Sample.GUI.ITextBox textBoxTenantsImportConflictWebsiteName;
        private Sample.GUI.ITextBox textBoxMessagesMessage;
        private Sample.GUI.IListBox listBoxTenantsImportUpdates;
        private Sample.GUI.IPanel panelMessagesTenants;

        /// <summary>
        /// A validator shared by the text box checks. It returns true when the text is not empty
        /// according to Compare.Empty, so Validate fails for blank input and shows the message
        /// passed to it.
        /// </summary>
        private SolriVan.Shared.UI.TextBox.IsValidFunc checkBlank = new SolriVan.Shared.UI.TextBox.IsValidFunc(
            delegate(string text) { return !Compare.Empty(text); });
        #endregion

        #region Control event handlers
        ///////////////////////////////////////////////////////////////////////////////////////////////
        private void Form1_Load(object sender, EventArgs e) { this.form1_Load.Run(sender, e); }
        /// <summary>
        /// There is one static name per worker, passed by reference to the Context constructor.
        /// </summary>
        private static string nameForm1;
        private static string nameForm1_Load;
        private SolriVan.Shared.UI.Command form1_Load;
        /// <summary>
        /// Sets the window title, clears the status labels, removes the Tenants and Messages tabs
        /// until updates are done, and fills the Master tab from the registry.
        /// </summary>
        private bool Form1_Load(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameForm1_Load);

            try {
                // Set window title
                this.form.Text = "iService Management Console v" +
                    Sample.Reflection.PrettyVersionString(System.Reflection.Assembly.GetExecutingAssembly());

                // A null progress message is passed to each label as the starting state for all
                // four tabs.
                this.labelMasterStatus.Progress(null);
                this.labelUpdateStatus.Progress(null);
                this.labelTenantsStatus.Progress(null);
                this.labelMessagesStatus.Progress(null);

                // The active tab is recorded before the pages are removed, so the first
                // Tabs_Selecting call knows which tab it is leaving.
                this.tabs.activeTab = this.tabs.SelectedTab;
                // UpdateViewMain adds these pages back once doneUpdate is true, so tenant work
                // never runs against a database that has not been updated.
                this.tabs.TabPagesRemove(tabTenants);
                this.tabs.TabPagesRemove(tabMessages);

                // Filling the connection fields here means that the first time the user leaves the
                // Master tab, the saved settings are used to connect.
                if (!this.TabMasterEnter(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }


        /// <summary>
        /// The event goes to the tab wrapper rather than to the Command, and the wrapper was given
        /// the Command in the constructor.
        /// </summary>
        private void Tabs_Selecting(Object sender, TabControlCancelEventArgs e) { this.tabs.Selecting(sender, e); }
        private static string nameTabs_Selecting;
        private SolriVan.Shared.UI.Command tabs_Selecting;
        /// <summary>
        /// Runs the leave step of the current tab, applies the desired tab, then runs the enter
        /// step of the new tab. The leave step comes first because leaving the Master tab is what
        /// builds this.master, which the Update, Tenants and Messages enter steps use.
        /// </summary>
        private bool Tabs_Selecting(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabs_Selecting);

            try {
                // While a long job runs, the worker returns true without changing activeTab or
                // SelectedTab.
                if (this.isProcessingMaster || this.isProcessingUpdate || this.isProcessingTenant)
                    return true;

                if (this.tabs.activeTab == this.tabMaster) {
                    // The status label is pointed at the tab being left, so a failure such as "No
                    // master database found." shows where the user typed the connection values.
                    this.tabs_Selecting.statusLabel = this.labelMasterStatus;
                    if (!this.TabMasterLeave(ierror, context)) return false;
                }
                else if (this.tabs.activeTab == this.tabUpdate) {
                    this.tabs_Selecting.statusLabel = this.labelUpdateStatus;
                }
                else if (this.tabs.activeTab == this.tabTenants) {
                    this.tabs_Selecting.statusLabel = this.labelTenantsStatus;
                    if (!this.TabTenantsLeave(ierror, context)) return false;
                }
                else if (this.tabs.activeTab == this.tabMessages) {
                    this.tabs_Selecting.statusLabel = this.labelMessagesStatus;
                    if (!this.TabMessagesLeave(ierror, context)) return false;
                }

                // A user error from a leave step ends the switch successfully without applying it,
                // so the user stays on the tab that needs correcting.
                if (ierror.HaveUserError()) return true;

                // The desired tab is the one the user clicked, as recorded by the wrapper. Writing
                // SelectedTab here is what actually changes the visible page.
                this.tabs.activeTab = this.tabs.desiredTab;
                this.tabs.SelectedTab = this.tabs.activeTab;

                // The view is refreshed for the new tab before its enter step runs. UpdateView is
                // used because it goes through Invoke.
                UpdateView();

                // The status label moves to the new tab before its enter step, so messages from
                // detection or loading appear there.
                if (this.tabs.activeTab == this.tabMaster) {
                    this.tabs_Selecting.statusLabel = this.labelMasterStatus;
                    if (!this.TabMasterEnter(ierror, context)) return false;
                }
                else if (this.tabs.activeTab == this.tabUpdate) {
                    this.tabs_Selecting.statusLabel = this.labelUpdateStatus;
                    if (!this.TabUpdateEnter(ierror, context)) return false;
                }
                else if (this.tabs.activeTab == this.tabTenants) {
                    this.tabs_Selecting.statusLabel = this.labelTenantsStatus;
                    if (!this.TabTenantsEnter(ierror, context)) return false;
                }
                else if (this.tabs.activeTab == this.tabMessages) {
                    this.tabs_Selecting.statusLabel = this.labelMessagesStatus;
                    if (!this.TabMessagesEnter(ierror, context)) return false;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        // Shut down GUI thread when window closed 
        public static bool isQuitting = false;
        /// <summary>
        /// Sets both static quit flags while the window closes. Nothing here cancels the close.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            Form1.isQuitting = true;
            Sample.GUI.Invoke.isQuitting = true;
        }

        #endregion

        #region ButtonMasterRecreateMasterDatabase
        /// <summary>
        /// Each designer handler of this form only calls Run on its Command. The real work is in
        /// the bool overload that takes IError and Context.
        /// </summary>
        private void ButtonMasterRecreateMasterDatabase_Click(object sender, EventArgs e) { this.buttonMasterRecreateMasterDatabase_Click.Run(sender, e); }
        private static string nameButtonMasterRecreateMasterDatabase_Click;
        private SolriVan.Shared.UI.Command buttonMasterRecreateMasterDatabase_Click;
        /// <summary>
        /// Checks whether the named database exists, asks before dropping an existing one, then
        /// creates a fresh master database and keeps the new Master object as this.master.
        /// </summary>
        private bool ButtonMasterRecreateMasterDatabase_Click(IError ierror, Context caller) {
            Context context = new Context(formContext, ref nameButtonMasterRecreateMasterDatabase_Click);
            try {
                string serverName = this.textBoxMasterServerName.Text;
                string databaseName = this._textBoxMasterMasterDatabaseName.Text;
                string databaseLogin = this.textBoxMasterUserName.Text;
                string databasePass = this.textBoxMasterPassword.Text;

                this.labelMasterStatus.Progress("Detecting existing database...");

                bool exists;
                // A failure of the existence check itself, as opposed to a database that does not
                // exist, is reported as a login problem and stops the command.
                if (!SolriVan.Shared.Database.Build.Database.Exists(serverName, databaseName, databaseLogin, databasePass, out exists, ierror, context)) {
                    ierror.UserError(context, "Failed checking for existing database.  Check login/password.");
                    return false;
                }
                if (exists) {
                    // Answering No ends the command successfully with nothing dropped and no new
                    // status message.
                    if (this.form.MessageBoxShow(this, "A database with that name already exists.\r\nAre you sure you want to continue and overwrite the existing database?", "Overwrite Existing Database?", MessageBoxButtons.YesNo) == DialogResult.No)
                        return true;

                    this.labelMasterStatus.Progress("Dropping existing database...");
                    if (!SolriVan.Shared.Database.Build.Database.Drop(
                        serverName, 
                        databaseName, 
                        databaseLogin, 
                        databasePass, 
                        ierror, context)) {
                        ierror.UserError(context, "Failed to delete existing database.");
                        return false;
                    }
                }

                this.labelMasterStatus.Progress("Creating new master database...");
                // The new Master object is built from the current field values and replaces any
                // earlier master object.
                this.master = new SolriVan.Shared.iService.Objects.Master(this.textBoxMasterServerName.Text, this._textBoxMasterMasterDatabaseName.Text, this.textBoxMasterUserName.Text, this.textBoxMasterPassword.Text);
                if (!this.master.CreateMaster(ierror, context)) {
                    ierror.UserError(context, "Failed to create new master database.");
                    return false;
                }
                // The success message names the database that the designer text box holds at this
                // point.
                this.labelMasterStatus.Success("Successfully created master database '" + this._textBoxMasterMasterDatabaseName.Text + "'.");
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ListBoxUpdateItems_DrawItem
        /// <summary>
        /// Owner-draw handler shared by both update list boxes. It ignores indexes outside the item
        /// range, such as -1 on an empty list, and rows that are not UpdateItem objects, then lets
        /// the item paint itself.
        /// </summary>
        private void ListBoxUpdateItems_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
            System.Windows.Forms.ListBox list = sender as System.Windows.Forms.ListBox;
            if (list == null) return;
            if (e.Index < 0 || e.Index >= list.Items.Count) return;
            UpdateItem item = list.Items[e.Index] as UpdateItem;
            if (item != null) item.DrawItem(e);
        }
        #endregion

        #region ButtonUpdatePerformUpdates
        private void ButtonUpdatePerformUpdates_Click(object sender, EventArgs e) { this.buttonUpdatePerformUpdates_Click.Run(sender, e); }
        private static string nameButtonUpdatePerformUpdates_Click;
        private SolriVan.Shared.UI.Command buttonUpdatePerformUpdates_Click;
        /// <summary>
        /// Runs the Do pass over the master database and every tenant against the rows built by the
        /// Detect pass when the Update tab was entered. Rows are matched by sequence number, so the
        /// two passes must walk the same steps.
        /// </summary>
        private bool ButtonUpdatePerformUpdates_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonUpdatePerformUpdates_Click);
            try {
                this.labelUpdateStatus.Progress("Applying updates...");
                // The doneUpdate flag is set before the pass runs and stays true whatever the pass
                // returns. Once the command stops, UpdateViewMain keeps Perform Updates disabled
                // and adds the Tenants and Messages tabs.
                this.doneUpdate = true;

                bool haveUpdates = false;
                if (!DoUpdates(this.listBoxUpdateItems, this.master, UpdateAction.Do, ref haveUpdates, ierror, context))
                    return false;
                // A user error, such as a database of unknown version, ends the command before the
                // success message, so the label keeps showing the error.
                if (ierror.HaveUserError()) return true;
                this.labelUpdateStatus.Success("All updates performed successfully.");

                // AddUpdateItem leaves the last executed row marked and selected. Clearing both
                // here removes the blue highlight once the pass is over.
                if (updateActionCurrent != null) {
                    updateActionCurrent.isExecuting = false;
                    this.listBoxUpdateItems.SelectedItem = null;
                }

                this.doneUpdate = true;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region TabMasterLeave

        /// <summary>
        /// Stays null until the user leaves the Master tab or creates a master database. The
        /// Update, Tenants and Messages workers dereference it without a null check.
        /// </summary>
        private SolriVan.Shared.iService.Objects.Master master = null;

        /// <summary>
        /// Maps a sequence number to its list row. It is built by a Detect pass, and
        /// ButtonTenantsImportDatabaseNameNext replaces it with a new table, so the table always
        /// belongs to whichever list ran detection last.
        /// </summary>
        private static Sample.Hashtable<int, UpdateItem> updateActions = null;
        /// <summary>
        /// The row currently marked as executing during a Do pass, so the next step can unmark it.
        /// </summary>
        private static UpdateItem updateActionCurrent = null;

        private static string nameTabMasterLeave;
        /// <summary>
        /// Connects to the master database with the Master tab's values and, if that works, saves
        /// the four values to the DesktopApp registry settings, where TabMasterEnter and the next
        /// start of the program read them.
        /// </summary>
        public bool TabMasterLeave(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabMasterLeave);

            try {
                this.labelMasterStatus.Progress("Loading master database...");
                this.master = GetMasterDatabase(this.textBoxMasterServerName.Text, this._textBoxMasterMasterDatabaseName.Text, this.textBoxMasterUserName.Text, this.textBoxMasterPassword.Text, ierror, context);
                // UserError's result is returned, and Tabs_Selecting then sees the user error and
                // keeps the Master tab open.
                if (this.master == null)
                    return ierror.UserError(context, "No master database found.");

                this.labelMasterStatus.Success("Connected to master database.");

                // The settings are saved only after a successful connection, so values that fail
                // to connect are never saved.
                SolriVan.Shared.iService.Install.Registry.SaveRegistrySetting(
                    "DesktopApp",
                    "MasterServerName",
                    this.textBoxMasterServerName.Text,
                    ierror, context);

                SolriVan.Shared.iService.Install.Registry.SaveRegistrySetting(
                    "DesktopApp",
                    "MasterName",
                    this._textBoxMasterMasterDatabaseName.Text,
                    ierror, context);

                SolriVan.Shared.iService.Install.Registry.SaveRegistrySetting(
                    "DesktopApp",
                    "MasterUserName",
                    this.textBoxMasterUserName.Text,
                    ierror, context);

                // The password is saved with the other three values, as typed into the masked box.
                SolriVan.Shared.iService.Install.Registry.SaveRegistrySetting(
                    "DesktopApp",
                    "MasterPassword",
                    this.textBoxMasterPassword.Text,
                    ierror, context);
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region GetMasterDatabase

        /// <summary>
        /// Proves the connection values by opening one connection. It returns null if GetConnection
        /// fails, and otherwise returns the Master object built from the values.
        /// </summary>
        public static SolriVan.Shared.iService.Objects.Master GetMasterDatabase(string serverName, string databaseName, string userName, string password, IError ierror, Context context) {
            SolriVan.Shared.iService.Objects.Master master = new SolriVan.Shared.iService.Objects.Master(serverName, databaseName, userName, password);
            Connection testConnection = null;
            if (!master.GetConnection(ref testConnection, ierror, context))
                return null;
            // The probe connection is disposed as the method returns. Only the Master object,
            // which holds the connection values, is kept.
            using (testConnection)
                return master;
        }

        #endregion

        #region TabMasterEnter

        private static string nameTabMasterEnter;
        /// <summary>
        /// Reads the four connection settings from the registry, falling back to defaults, and
        /// writes them into the text boxes. It runs on load and on every return to the Master tab,
        /// so edits that were never saved by a successful leave are replaced by the saved values.
        /// </summary>
        public bool TabMasterEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabMasterEnter);

            try {
                string masterServerName = "";
                string masterDatabaseName = "";
                string masterUserName = "";
                string masterPassword = "";

                SolriVan.Shared.iService.Install.Registry.LoadRegistrySetting(
                    "DesktopApp",
                    "MasterServerName",
                    "localhost",
                    ref masterServerName,
                    ierror, context);

                SolriVan.Shared.iService.Install.Registry.LoadRegistrySetting(
                    "DesktopApp",
                    "MasterName",
                    "test40", 
                    ref masterDatabaseName,
                    ierror, context);

                SolriVan.Shared.iService.Install.Registry.LoadRegistrySetting(
                    "DesktopApp",
                    "MasterUserName",
                    "sa", 
                    ref masterUserName,
                    ierror, context);

                SolriVan.Shared.iService.Install.Registry.LoadRegistrySetting(
                    "DesktopApp",
                    "MasterPassword",
                    "password",
                     ref masterPassword,
                    ierror, context);

                this.textBoxMasterServerName.Text = masterServerName;
                this.textBoxMasterMasterDatabaseName.Text = masterDatabaseName;
                this.textBoxMasterUserName.Text = masterUserName;
                this.textBoxMasterPassword.Text = masterPassword;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region TabMessagesLeave
        private static string nameTabMessagesLeave;
        /// <summary>
        /// Has no work. It exists so that Tabs_Selecting can call a leave step for every tab in the
        /// same way.
        /// </summary>
        public bool TabMessagesLeave(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabMessagesLeave);

            try {
                return true;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }

        #endregion

        #region TabMessagesEnter
        private static string nameTabMessagesEnter;
        /// <summary>
        /// Clears the Messages status and rebuilds the tenant rows from the current master data
        /// each time the tab is entered.
        /// </summary>
        public bool TabMessagesEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabMessagesEnter);

            try {

                this.labelMessagesStatus.Progress(null);

                if (!MessagesLoadNames(ierror, context)) return false;

            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region MessagesLoadNames
        /// <summary>
        /// These three lists run in parallel: index i of each refers to the same tenant. SetMessage
        /// uses the checkbox index to find the tenant ID, so the lists must be filled together and
        /// cleared together.
        /// </summary>
        private System.Collections.Generic.List<string> messagesTenantIDs = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<System.Windows.Forms.CheckBox> messagesCheckboxes = new System.Collections.Generic.List<System.Windows.Forms.CheckBox>();
        private System.Collections.Generic.List<System.Windows.Forms.Label> messagesLabels = new System.Collections.Generic.List<System.Windows.Forms.Label>();

        private static string nameMessagesLoadNames;
        /// <summary>
        /// Rebuilds the Messages panel with one checkbox (the tenant name) and one label (its
        /// current message) per tenant. Each tenant's message is read through a separate
        /// connection.
        /// </summary>
        public bool MessagesLoadNames(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameMessagesLoadNames);

            try {
                // Clearing the panel also removes the designer's placeholder checkbox and label
                // the first time this runs.
                this.panelMessagesTenants.ControlsClear();
                this.messagesCheckboxes.Clear();
                this.messagesLabels.Clear();
                this.messagesTenantIDs.Clear();

                // The master data is refreshed first, so tenants added or deleted since the last
                // load appear or disappear here.
                if (!this.master.CheckRefresh(ierror, context)) return false;

                int y = 0;
                int x = 0;
                // The labels fill the panel to the right of the checkbox column: panel width minus
                // the label's x of 226 minus a 3 pixel margin. With the designer panel width of
                // 725 that gives 496.
                int labelWidthMost = (this._panelMessagesTenants.Width - 226 - 3);
                // Rows follow the order of tenantsByName.Items.
                foreach (SolriVan.Shared.iService.Objects.Tenant tenant in this.master.tenantsByName.Items) {
                    
                    string message = null;

                    Connection connection = null;
                    // Before each call, context.connection and context.tenant are set to this
                    // tenant, as every tenant-database call in this file does.
                    if (!tenant.GetConnection(ref connection, ierror, context)) return false;
					using (connection) {
                        context.connection = connection;
						context.tenant = tenant;

						if (!tenant.GetMessage(ref message, ierror, context))
							return false;
					}

                    // The message is trimmed and, if that yields null, replaced by "-- None --",
                    // so every label shows some text.
                    message = Pointer.KeepNotNull(Pointer.TrimOrNull(message), "-- None --");

                    // The ID is added in the same position as the checkbox added just below, which
                    // keeps the parallel lists aligned.
                    this.messagesTenantIDs.Add(tenant.tenantID);

                    System.Windows.Forms.CheckBox check = new System.Windows.Forms.CheckBox();
                    check.Location = new System.Drawing.Point(3, y + 3);
                    check.Name = "checkBoxMessagesNamePlaceholder";
                    check.Size = new System.Drawing.Size(217, 24);
                    // Checkboxes take even tab indexes and labels odd ones, so tabbing alternates
                    // checkbox and label row by row: row 0 gets 0 and 1, row 1 gets 2 and 3.
                    check.TabIndex = 2 * x;
                    check.Text = tenant.name;
                    check.UseVisualStyleBackColor = true;
                    // Each generated checkbox is wired to the same Command as the designer
                    // placeholder, so ticking any of them refreshes Apply and Remove.
                    check.CheckedChanged += new System.EventHandler(this.CheckBoxMessagesName_CheckedChanged);
                    this.panelMessagesTenants.ControlsAdd(check);
                    this.messagesCheckboxes.Add(check);

                    System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                    label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    label.AutoEllipsis = true;
                    label.Location = new System.Drawing.Point(226, y + 4);
                    label.Name = "labelMessagesNamePlaceholder";
                    label.Size = new System.Drawing.Size(labelWidthMost, 23);
                    label.TabIndex = 1 + 2 * x;
                    label.Text = message;
                    this.panelMessagesTenants.ControlsAdd(label);
                    this.messagesLabels.Add(label);

                    x += 1;
                    // The row step is the larger of 4 plus the label height and 3 plus the
                    // checkbox height, minus 4. With heights 23 and 24 both sums are 27, so rows
                    // are 23 pixels apart: the first checkbox sits at y 3 and the second at y 26.
                    y += Math.Max(4 + label.Size.Height, 3 + check.Size.Height) - 4;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region CheckBoxMessagesName_CheckedChanged
        private void CheckBoxMessagesName_CheckedChanged(object sender, EventArgs e) { this.checkBoxMessagesName_CheckedChanged.Run(sender, e); }
        private static string nameCheckBoxMessagesName_CheckedChanged;
        private SolriVan.Shared.UI.Command checkBoxMessagesName_CheckedChanged;
        /// <summary>
        /// The worker does nothing. Its effect comes from the Command's start and done callbacks,
        /// which recompute whether any box is ticked.
        /// </summary>
        private bool CheckBoxMessagesName_CheckedChanged(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameCheckBoxMessagesName_CheckedChanged);

            try {
                return true;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }
        #endregion

        #region ButtonMessagesMessageApply
        private void ButtonMessagesMessageApply_Click(object sender, EventArgs e) { this.buttonMessagesMessageApply_Click.Run(sender, e); }
        private static string nameButtonMessagesMessageApply_Click;
        private SolriVan.Shared.UI.Command buttonMessagesMessageApply_Click;
        /// <summary>
        /// Writes the typed message to every ticked tenant, then rebuilds the rows so the labels
        /// show the stored messages. The rebuilt checkboxes start unticked, so Apply and Remove
        /// turn off again.
        /// </summary>
        private bool ButtonMessagesMessageApply_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonMessagesMessageApply_Click);

            try {
                string messageNew = Pointer.KeepNotNull(this.textBoxMessagesMessage.Text);
                if (!this.SetMessage(messageNew, ierror, context)) return false;
				if (!this.MessagesLoadNames(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonMessagesTenantsRemove
        private void ButtonMessagesTenantsRemove_Click(object sender, EventArgs e) { this.buttonMessagesTenantsRemove_Click.Run(sender, e); }
        private static string nameButtonMessagesTenantsRemove_Click;
        private SolriVan.Shared.UI.Command buttonMessagesTenantsRemove_Click;
        /// <summary>
        /// Clears the message of every ticked tenant by writing an empty string, then rebuilds the
        /// rows to show the result.
        /// </summary>
        private bool ButtonMessagesTenantsRemove_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonMessagesTenantsRemove_Click);

            try {
                if (!this.SetMessage("", ierror, context)) return false;
				if (!this.MessagesLoadNames(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region SetMessage
        /// <summary>
        /// Walks the checkboxes by index and uses the same index into messagesTenantIDs. A tenant
        /// whose ID is no longer in tenantsByID is skipped. Each tenant is written through its own
        /// connection, so a failure stops the loop with earlier tenants already changed.
        /// </summary>
        private bool SetMessage(string message, IError ierror, Context context) {
            for (int i = 0, count = this.messagesCheckboxes.Count; i < count; ++i) {
                System.Windows.Forms.CheckBox checkBox = this.messagesCheckboxes[i];
                
                if (!checkBox.Checked) continue;

                string tenantID = this.messagesTenantIDs[i];

                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByID.Get(tenantID);
                if (tenant == null) continue;

                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context)) return false;
				using (connection) { 
                    context.connection = connection;
					context.tenant = tenant;

					if (!tenant.SetMessage(message, ierror, context))
						return false;
				}
            }
            return true;
        }

        #endregion
  
        #region TabTenantsLeave

        private static string nameTabTenantsLeave;
        /// <summary>
        /// Has no work. It is called by Tabs_Selecting only to keep leaving the same for every tab.
        /// </summary>
        public bool TabTenantsLeave(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabTenantsLeave);

            try {
                return true;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }

        #endregion

        #region TabTenantsEnter

        private static string nameTabTenantsEnter;
        /// <summary>
        /// Loads the saved raw message folder, using the process's current directory when none is
        /// saved, then fills the tenant list with nothing selected and records the selected sub-tab
        /// as active.
        /// </summary>
        public bool TabTenantsEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabTenantsEnter);

            try {
                this.labelTenantsStatus.Progress(null);

                string rawMessageExtractPath = "";
                SolriVan.Shared.iService.Install.Registry.LoadRegistrySetting(
                    "DesktopApp",
                    "RawMessageExtractPath",
                    System.Environment.CurrentDirectory,
                    ref rawMessageExtractPath,
                    ierror, context);
                this.textBoxTenantsAllRawMessagesFolder.Text = rawMessageExtractPath;

                if (!this.TenantsLoadNames(null, ierror, context))
                    return false;

                // The active sub-tab is set from the control so that TabsTenants_Selecting and
                // UpdateViewMain start from the page actually shown.
                this.tabsTenants.activeTab = this.tabsTenants.SelectedTab;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region TabTenantsImportEnter
        /// <summary>
        /// The wizard state. importTenant is set by the Next step and cleared by Back or Finish.
        /// importDoneUpdate records that the tenant database needs no more updates. The bad website
        /// and domain describe the first domain conflict found.
        /// </summary>
        private SolriVan.Shared.iService.Objects.Tenant importTenant;
        private bool importDoneUpdate;
        private SolriVan.Shared.iService.Objects.Website importBadWebsite;
        private string importBadDomain;
        private static string nameTabTenantsImportEnter;
        /// <summary>
        /// Does nothing, so the wizard resumes at whatever step its fields describe when the user
        /// comes back to the Import page.
        /// </summary>
        public bool TabTenantsImportEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabTenantsImportEnter);

            try {
                // Nothing to do
                return true;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }
        #endregion

        #region ButtonTenantsImportDatabaseNameNext
        private void ButtonTenantsImportDatabaseNameNext_Click(object sender, EventArgs e) { this.buttonTenantsImportDatabaseNameNext_Click.Run(sender, e); }
        private static string nameButtonTenantsImportDatabaseNameNext_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportDatabaseNameNext_Click;
        /// <summary>
        /// Checks the tenant name, requires a database named after the master database and the
        /// tenant, builds a Tenant object for it, and runs a Detect pass for that tenant alone into
        /// the import list. If no updates are found, it goes straight on to the conflict step.
        /// </summary>
        public bool ButtonTenantsImportDatabaseNameNext_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportDatabaseNameNext_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                // The error state from an earlier attempt is cleared before the checks run again.
                this.textBoxTenantsImportTenantName.ClearError();
                // Validate reports failure through the box and its status label, and a failure
                // ends the command with true so the wizard stays at step 1. The || operator means
                // the name is checked against existing tenants only when it is not blank.
                if (!this.textBoxTenantsImportTenantName.Validate(this.checkBlank, "Tenant name can not be blank.")
                    || !this.textBoxTenantsImportTenantName.Validate(
                        delegate(string text) { return this.master.tenantsByName[text] == null; },
                        "There is already a tenant with that name.")
                    )
                    return true;
                    
                // Check if database exists
                string tenantName = this.textBoxTenantsImportTenantName.Text;
                // The database name joins the master database name and the tenant name with a dot.
                // For example, master "main" and tenant "Acme" give "main.Acme".
                string databaseName = this.master.masterDatabaseName + "." + tenantName;

                bool exists = false;
                if (!SolriVan.Shared.Database.Build.Database.Exists(this.master.serverName, databaseName, this.master.databaseUserName, this.master.databasePassword, out exists, ierror, context))
                    return false;

                if (!exists) {
                    // A missing database turns the name box light red and is reported as a user
                    // error. importTenant stays null, so the wizard remains at step 1.
                    this.textBoxTenantsImportTenantName.BackColor = Color.FromArgb(255, 200, 200);
                    return ierror.UserError(context, "No database '{0}' exists on server.", databaseName);
                }

                // Import tenant
                this.importTenant = new SolriVan.Shared.iService.Objects.Tenant(this.master, tenantName, this.master.serverName, this.master.masterDatabaseName, this.master.databaseUserName, this.master.databasePassword);

                // Update tenant
                this.listBoxTenantsImportUpdates.ItemsClear();
                // The shared row table is replaced here, so from now on the Do pass of the import
                // uses the sequence numbers of this detection.
                updateActions = new Hashtable<int, UpdateItem>();
                int updateCurrentIndex = 0;
                bool haveUpdates = false;
                if (!DoUpdatesTenant(this.importTenant, UpdateAction.Detect, ref updateCurrentIndex, this.listBoxTenantsImportUpdates, ref haveUpdates, ierror, context))
                    return false;

                // With no updates the update step is skipped. UpdateViewMain then shows the
                // conflict group instead of the update group.
                this.importDoneUpdate = !haveUpdates;

                // Check domains
                if (this.importDoneUpdate)
                    if (!this.ShowDomainConflict(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsImportUpdatePerform
        private void ButtonTenantsImportUpdatePerform_Click(object sender, EventArgs e) { this.buttonTenantsImportUpdatePerform_Click.Run(sender, e); }
        private static string nameButtonTenantsImportUpdatePerform_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportUpdatePerform_Click;
        /// <summary>
        /// Runs the Do pass for the imported tenant against the rows from its Detect pass. The
        /// sequence counter starts at 0 in both passes, so each step finds the row it created. The
        /// pass then moves on to the domain conflict check.
        /// </summary>
        public bool ButtonTenantsImportUpdatePerform_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportUpdatePerform_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                int updateCurrentIndex = 0;
                bool haveUpdates = false;
                if (!DoUpdatesTenant(this.importTenant, UpdateAction.Do, ref updateCurrentIndex, this.listBoxTenantsImportUpdates, ref haveUpdates, ierror, context))
                    return false;

                // Step 2 is marked as done, which moves UpdateViewMain to the conflict group.
                this.importDoneUpdate = true;

                // Check domains
                if (!this.ShowDomainConflict(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsImportUpdateBack
        private void ButtonTenantsImportUpdateBack_Click(object sender, EventArgs e) { this.buttonTenantsImportUpdateBack_Click.Run(sender, e); }
        private static string nameButtonTenantsImportUpdateBack_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportUpdateBack_Click;
        /// <summary>
        /// Sends the wizard back to step 1 by dropping the Tenant object. The designer wires both
        /// Back buttons to this handler. The other import fields stay set, but UpdateViewMain
        /// checks importTenant first, so they have no effect.
        /// </summary>
        public bool ButtonTenantsImportUpdateBack_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportUpdateBack_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                this.importTenant = null;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsImportConflictBack
        private void ButtonTenantsImportConflictBack_Click(object sender, EventArgs e) { this.buttonTenantsImportConflictBack_Click.Run(sender, e); }
       private static string nameButtonTenantsImportConflictBack_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportConflictBack_Click;
        /// <summary>
        /// Does the same as the update Back worker: clearing importTenant returns the wizard to
        /// naming the database.
        /// </summary>
        public bool ButtonTenantsImportConflictBack_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportConflictBack_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                this.importTenant = null;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsImportConflictFix
        private void ButtonTenantsImportConflictFix_Click(object sender, EventArgs e) { this.buttonTenantsImportConflictFix_Click.Run(sender, e); }
        private static string nameButtonTenantsImportConflictFix_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportConflictFix_Click;
        /// <summary>
        /// Replaces one conflicting domain in the imported tenant with the substitute name, then
        /// looks for the next conflict. The substitute must not be blank, must not be used by any
        /// tenant in the master database, and must not be used by another website in this tenant.
        /// </summary>
        public bool ButtonTenantsImportConflictFix_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportConflictFix_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                this.textBoxTenantsImportConflictSubsituteName.ClearError();

                Connection connection = null;
                // The tenant's websites are reloaded over this connection before validation, so
                // the check against the tenant's own domains uses current data.
                if (!this.importTenant.GetConnection(ref connection, ierror, context)) return false;
				using (connection) { 
                    context.connection = connection;
					context.tenant = this.importTenant;

					if (!this.importTenant.websites.Refresh(ierror, context))
						return false;

					// As with the other validations, a failed check ends the command with true and
					// changes nothing.
					if (!this.textBoxTenantsImportConflictSubsituteName.Validate(this.checkBlank, "Subsitute domain name can not be blank.")
						|| !this.textBoxTenantsImportConflictSubsituteName.Validate(
							delegate(string text) { return this.master.tenantsByDomain[text] == null; },
							"There is already a tenant using that domain.")
						|| !this.textBoxTenantsImportConflictSubsituteName.Validate(
							delegate(string text) { return this.importTenant.websites._websiteIDForDomain[text] == null; },
							"There is already a website in the tenant using that domain."))
						return true;

					// The old domain is removed before the substitute is added. These are two
					// separate procedure calls, and no transaction is begun here.
					if (!SolriVan.Shared.iService.Database.Procedures.iServiceWebsitesDomainsRemove.NoResult(
						connection,
						CompareID.StringID(this.importBadWebsite),
						this.importBadDomain,
						ierror, context))
						return false;

					// The in-memory maps are updated to match the database. FindDomainConflict
					// reloads the websites anyway before it searches again.
					this.importTenant.websites._websiteIDForDomain[this.importBadDomain] = null;
					this.importBadWebsite.domainURLs.Remove(this.importBadDomain);


					if (!SolriVan.Shared.iService.Database.Procedures.iServiceWebsitesDomainsAdd.NoResult(
						connection,
						CompareID.StringID(this.importBadWebsite),
						this.textBoxTenantsImportConflictSubsituteName.Text,
						ierror, context))
						return false;

					// The substitute is mapped to the same website ID that held the bad domain.
					this.importTenant.websites._websiteIDForDomain[this.textBoxTenantsImportConflictSubsituteName.Text] = this.importBadWebsite.websiteID;
					this.importBadWebsite.domainURLs.Add(this.textBoxTenantsImportConflictSubsituteName.Text);
				}
                // Runs the search again, so the boxes show the next conflict, or "-- None --" once
                // the last one is fixed, which enables Finish.
                this.ShowDomainConflict(ierror, context);
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsImportFinish
        private void ButtonTenantsImportFinish_Click(object sender, EventArgs e) { this.buttonTenantsImportFinish_Click.Run(sender, e); }
        private static string nameButtonTenantsImportFinish_Click;
        private SolriVan.Shared.UI.Command buttonTenantsImportFinish_Click;
        /// <summary>
        /// Registers the imported tenant in the master database. It adds the tenant row and reads
        /// back its ID, sets its mailbox mode to disabled, records it in the in-memory maps, adds
        /// each of its website domains to the master database, and stores the web service URL. It
        /// then shows the tenant under All and resets the wizard.
        /// </summary>
        public bool ButtonTenantsImportFinish_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsImportFinish_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                Connection masterConnection = null;
                if (!this.master.GetConnection(ref masterConnection, ierror, context)) return false;
				using (masterConnection) { 
                    // The ID assigned by the master database is written into importTenant.tenantID
                    // through the ref argument, and the calls below depend on it.
                    if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsAdd.SingleResultString(
						masterConnection,
						this.importTenant.name,
						ref this.importTenant.tenantID,
						ierror, context))
						return false;

					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxPopModeSet.NoResult(
						masterConnection,
						CompareID.StringID(this.importTenant), 
						"disabled", 
						ierror, context)) 
						return false;

					// The in-memory maps are updated right away, so later lookups by name, ID or
					// domain see the new tenant without waiting for a refresh.
					this.master.tenantsByName[this.importTenant.name] = this.importTenant;
					this.master.tenantsByID.Add(this.importTenant);

					Connection tenantConnection = null;
					if (!this.importTenant.GetConnection(ref tenantConnection, ierror, context)) return false;
					// The website work runs in a nested context named "Websites" while the master
					// connection stays open, so each tenant domain can be registered through the
					// master connection.
					using (new SubContext(context, "Websites"))
					using (tenantConnection) {
						context.connection = tenantConnection;
						context.tenant = this.importTenant;

						if (!this.importTenant.websites.Refresh(ierror, context))
							return false;

						foreach (string domain in this.importTenant.websites._websiteIDForDomain.Keys) {
							if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceDomainsAdd.NoResult(
								masterConnection, 
								CompareID.StringID(this.importTenant), 
								domain, 
								ierror, context)) 
								return false;

							// Each registered domain is mapped to this tenant. Later new-tenant
							// and conflict checks test against this map.
							this.master.tenantsByDomain[domain] = this.importTenant;
						}
					}
					
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSetWebServiceUrl.NoResult(masterConnection, CompareID.StringID(this.importTenant), this.textBoxTenantsImportWebServiceURL.Text, ierror, context))
						return false;
				}

                // The list is reloaded and the imported tenant selected, which loads its details
                // through the selection handler.
                if (!this.TenantsLoadNames(this.importTenant.name, ierror, context))
                    return false;

                // Setting SelectedTab raises the sub-tab Selecting event while this command is
                // still running. TabsTenants_Selecting explicitly lets that switch through while
                // Finish runs.
                this.tabsTenants.SelectedTab = this.tabTenantsAll;
                this.labelTenantsStatus.Success(string.Format("Tenant '{0}' imported.", this.importTenant.name));

                // The wizard is reset to step 1 and its boxes and update list are cleared for the
                // next import.
                this.importTenant = null;
                this.importDoneUpdate = false;
                this.importBadWebsite = null;
                this.importBadDomain = null;
                this.textBoxTenantsImportTenantName.Text = "";
                this.textBoxTenantsImportConflictBadDomainName.Text = "";
                this.textBoxTenantsImportConflictSubsituteName.Text = "";
                this.textBoxTenantsImportConflictWebsiteName.Text = "";
                this.listBoxTenantsImportUpdates.ItemsClear();
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ListBoxTenantsAllTenants_SelectedIndexChanged
        private void ListBoxTenantsAllTenants_SelectedIndexChanged(object sender, EventArgs e) { this.listBoxTenantsAllTenants_SelectedIndexChanged.Run(sender, e); }
        private static string nameListBoxTenantsAllTenants_SelectedIndexChanged;
        private SolriVan.Shared.UI.Command listBoxTenantsAllTenants_SelectedIndexChanged;
        /// <summary>
        /// Loads the details of the selected tenant. The name, domains and agent limits come from
        /// the tenant's own database; the mailbox and inactivity flags come from the master
        /// database. With no selection, every field is cleared.
        /// </summary>
        private bool ListBoxTenantsAllTenants_SelectedIndexChanged(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameListBoxTenantsAllTenants_SelectedIndexChanged);

            try {
                // Colors and the landlord password from a previous tenant are reset first, so they
                // never carry over to a new selection.
                this.textBoxTenantsAllSettingsAgentLimit.BackColor = Color.White;
                this.textBoxTenantsAllSettingsChatAgentLimit.BackColor = Color.White;
                this.textBoxTenantsAllLandlordPassword.BackColor = Color.White;
                this.textBoxTenantsAllLandlordPassword.Text = "";

                string tenantName = this.listBoxTenantsAllTenants.Text;
                // An empty selection text, as after TenantsLoadNames clears the list or deletes
                // the selected tenant, blanks every detail field and ends here.
                if (tenantName.Length < 1) {
                    this.textBoxTenantsAllInfoName.Text = "";
                    this.listBoxTenantsAllInfoDomains.ItemsClear();
                    this.textBoxTenantsAllSettingsAgentLimit.Text = "";
                    this.textBoxTenantsAllSettingsChatAgentLimit.Text = "";
                    this.checkBoxTenantsAllSettingsMailboxesEnabled.Checked = false;
                    this.checkBoxTenantsAllSettingsProcessInactivity.Checked = false;
                    return true;
                }

                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByName[tenantName];
                if (tenant == null)
                    return ierror.InternalError(context, "No Tenant object found with name: {0}", this.listBoxTenantsAllTenants.Text);

                // Load 'Info' tab.
                {
                    Connection connection = null;
                    if (!tenant.GetConnection(ref connection, ierror, context)) return false;
					using (connection) {
                        context.connection = connection;
						context.tenant = tenant;

						this.textBoxTenantsAllInfoName.Text = tenant.name;

						// The tenant's agent data is refreshed over the tenant connection before
						// its limits are read below.
						if (!context.connection.CheckRefresh(ierror, context, tenant.agents))
							return false;

						this.listBoxTenantsAllInfoDomains.ItemsClear();
						if (!tenant.websites.Refresh(ierror, context))
							return false;

						// The domains shown are the keys of the tenant's domain-to-website map,
						// loaded by the refresh above.
						foreach (string domain in tenant.websites._websiteIDForDomain.Keys)
							this.listBoxTenantsAllInfoDomains.ItemsAdd(domain);

						this.textBoxTenantsAllSettingsAgentLimit.Text = tenant.agents.maximumAgentCount.ToString();
						this.textBoxTenantsAllSettingsChatAgentLimit.Text = tenant.agents.maximumChatAgentCount.ToString();
					}
                }

                // Load 'Settings' tab.
                {
                    Connection masterConnection = null;
                    if (!this.master.GetConnection(ref masterConnection, ierror, context)) return false;
					using (masterConnection) { 
                        string mailboxesEnabled = null;
					    if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxPopModeGet.SingleOrNoResultString(masterConnection, CompareID.StringID(tenant), ref mailboxesEnabled, ierror, context))
						    return false;

					    // The mailbox box is ticked only when the stored POP mode compares equal
					    // to "serial"; any other value, including none, leaves it unticked.
					    // ButtonTenantsAllSettingsSave writes the same two values.
					    this.checkBoxTenantsAllSettingsMailboxesEnabled.Checked = Compare.Comp(mailboxesEnabled, "serial");
					    this.checkBoxTenantsAllSettingsProcessInactivity.Checked = tenant.processAgentInactivity;
                    }
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }

            return true;
        }
        #endregion

        #region ButtonTenantsAllDelete
        private void ButtonTenantsAllDelete_Click(object sender, EventArgs e) { this.buttonTenantsAllDelete_Click.Run(sender, e); }
        private static string nameButtonTenantsAllDelete_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllDelete_Click;
        /// <summary>
        /// Deletes the selected tenant using a fresh copy of the master data, reloads the tenant
        /// list with nothing selected, and then runs the selection handler so the detail fields are
        /// cleared.
        /// </summary>
        private bool ButtonTenantsAllDelete_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllDelete_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                string tenantName = this.listBoxTenantsAllTenants.Text;
                if (tenantName == null)
                    return ierror.UserError(context, "No Tenant selected.");

                // Create a fresh master database in case a different person has changed data since last refresh.
                this.master = this.master.CopyMaster();
                if (!this.master.CheckRefresh(ierror, context)) return false;

                // The tenant is looked up in the refreshed copy, so a tenant removed elsewhere in
                // the meantime is reported as an internal error rather than deleted twice.
                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByName[tenantName];
                context.tenant = tenant;
                if (tenant == null)
                    return ierror.InternalError(context, "Could not get Tenant object for name {0}", tenantName);

                if (!tenant.Delete(ierror, context))
                    return false;

                if (!this.TenantsLoadNames(null, ierror, context))
                    return false;

                // Fix for .Net for closing connections before database delete.
                // Will cause problems if the application was already running on another thread.
                SqlConnection.ClearAllPools();

                this.labelTenantsStatus.Success(string.Format("Tenant '{0}' deleted.", tenantName));
                // Because the reload selected nothing, this call takes the empty-selection branch
                // and blanks the detail fields.
                return this.ListBoxTenantsAllTenants_SelectedIndexChanged(ierror, context);
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }
        #endregion

        #region TenantsLoadNames

        private static string nameTenantsLoadNames;
        /// <summary>
        /// Refills the tenant list from the refreshed master data and selects the tenant whose name
        /// equals selectTenantName. Passing null selects nothing. Selecting an entry raises
        /// SelectedIndexChanged, which loads that tenant's details.
        /// </summary>
        public bool TenantsLoadNames(string selectTenantName, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTenantsLoadNames);

            try {
                this.listBoxTenantsAllTenants.ItemsClear();
                this.textBoxTenantsAllInfoName.Text = "";
                this.listBoxTenantsAllInfoDomains.ItemsClear();

                if (!this.master.CheckRefresh(ierror, context)) return false;

                // ProcessingStatus is called on the master object after each refresh and before
                // the names are listed; if it fails, the list stays empty.
                if (!this.master.ProcessingStatus(ierror, context))
                    return false;

                foreach (SolriVan.Shared.iService.Objects.Tenant tenant in this.master.tenantsByName.Values) {
                    this.listBoxTenantsAllTenants.ItemsAdd(tenant.name);

                    if (Compare.Comp(selectTenantName, tenant.name))
                        this.listBoxTenantsAllTenants.SelectedIndex = this.listBoxTenantsAllTenants.ItemsCount() - 1;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsAllSettingsSave
        private void ButtonTenantsAllSettingsSave_Click(object sender, EventArgs e) { this.buttonTenantsAllSettingsSave_Click.Run(sender, e); }
        private static string nameButtonTenantsAllSettingsSave_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllSettingsSave_Click;
        /// <summary>
        /// Saves the settings page. Both limits are parsed first, and text that is not a number,
        /// such as "" or "10a", turns its box light red and saves nothing. The mailbox mode and
        /// inactivity flag are then written to the master database, and finally the agent limits to
        /// the tenant database.
        /// </summary>
        private bool ButtonTenantsAllSettingsSave_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllSettingsSave_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                this.textBoxTenantsAllSettingsAgentLimit.BackColor = Color.White;
                this.textBoxTenantsAllSettingsChatAgentLimit.BackColor = Color.White;

                int agentLimit = 0;
                int chatAgentLimit = 0;
                if (!int.TryParse(this.textBoxTenantsAllSettingsAgentLimit.Text, out agentLimit)) {
                    this.textBoxTenantsAllSettingsAgentLimit.BackColor = Color.FromArgb(255, 200, 200);
                    return true;
                }
                // The chat agent limit is parsed only after the agent limit succeeds, so at most
                // one box turns red per click.
                if (!int.TryParse(this.textBoxTenantsAllSettingsChatAgentLimit.Text, out chatAgentLimit)) {
                    this.textBoxTenantsAllSettingsChatAgentLimit.BackColor = Color.FromArgb(255, 200, 200);
                    return true;
                }

                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByName[this.listBoxTenantsAllTenants.Text];
                if (tenant == null)
                    return ierror.InternalError(context, "No Tenant object found with name: {0}", this.listBoxTenantsAllTenants.Text);
 
                Connection masterConnection = null;
                if (!tenant.master.GetConnection(ref masterConnection, ierror, context)) return false;
				using (masterConnection) {
					// The checkbox is stored as the string "serial" or "disabled", the same two
					// values that the selection handler and import Finish use.
					string serialString = this.checkBoxTenantsAllSettingsMailboxesEnabled.Checked ? "serial" : "disabled";
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxPopModeSet.NoResult(masterConnection, CompareID.StringID(tenant), serialString, ierror, context)) return false;

					// The in-memory flag is set before the database write, so it holds the new
					// value even if the write fails.
					tenant.processAgentInactivity = this.checkBoxTenantsAllSettingsProcessInactivity.Checked;
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsProcessAgentInactivitySet.NoResult(masterConnection, CompareID.StringID(tenant), tenant.processAgentInactivity, ierror, context)) return false;
				}

                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context)) return false;
				using (connection) {
                    context.connection = connection;
					context.tenant = tenant;

					// The master settings are already committed at this point, so a rejection of
					// the limits here leaves the mailbox and inactivity changes saved.
					if (!tenant.agents.SetMaxAgents(agentLimit, chatAgentLimit, true, ierror, context))
						return false;

					// A user error from SetMaxAgents marks both limit boxes, because the error
					// does not say which of the two limits was refused.
					if (ierror.HaveUserError()) {
						this.textBoxTenantsAllSettingsAgentLimit.BackColor = Color.FromArgb(255, 200, 200);
						this.textBoxTenantsAllSettingsChatAgentLimit.BackColor = Color.FromArgb(255, 200, 200);
						return true;
					}
				}
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region TabTenantsAllSettingsEnter
        static string nameTabTenantsAllSettingsEnter;
        /// <summary>
        /// Reloads the selected tenant's details whenever the Settings page is entered, so unsaved
        /// edits on that page are replaced by the stored values.
        /// </summary>
        public bool TabTenantsAllSettingsEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabTenantsAllSettingsEnter);

            try {
                this.ListBoxTenantsAllTenants_SelectedIndexChanged(ierror, context);

            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region ButtonTenantsAllRawMessagesChoose
        private void ButtonTenantsAllRawMessagesChoose_Click(object sender, EventArgs e) { this.buttonTenantsAllRawMessagesChoose_Click.Run(sender, e); }
        private static string nameButtonTenantsAllRawMessagesChoose_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllRawMessagesChoose_Click;
        /// <summary>
        /// Shows a folder picker that starts at the current path. The path is saved to the registry
        /// only when the user confirms, and TabTenantsEnter reads it back next time.
        /// </summary>
        private bool ButtonTenantsAllRawMessagesChoose_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllRawMessagesChoose_Click);

            try {
                this.labelTenantsStatus.Progress(null);
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = "Pick a folder...";
                folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
                folderBrowserDialog.SelectedPath = this.textBoxTenantsAllRawMessagesFolder.Text;
                // The dialog is opened through Invoke on the form's thread rather than directly
                // from the worker.
                if ((DialogResult)this.Invoke(new ShowDialogFunc(this.ShowDialog), folderBrowserDialog, this) == DialogResult.OK) {
                    this.textBoxTenantsAllRawMessagesFolder.Text = folderBrowserDialog.SelectedPath;
                    SolriVan.Shared.iService.Install.Registry.SaveRegistrySetting(
                        "DesktopApp",
                        "RawMessageExtractPath",
                        this.textBoxTenantsAllRawMessagesFolder.Text,
                        ierror, context);
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        /// <summary>
        /// MessageBox marshals a message box onto the form's thread and returns the user's answer.
        /// Because this method is named MessageBox, MessageBoxMain has to spell out
        /// System.Windows.Forms.MessageBox to reach the library class.
        /// </summary>
        delegate DialogResult MessageBoxFunc(IWin32Window owner, string text, string caption, MessageBoxButtons buttons);
        private DialogResult MessageBox(System.Windows.Forms.IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { 
            return (DialogResult)this.Invoke(new MessageBoxFunc(this.MessageBoxMain), owner, text, caption, buttons);
        }

        delegate DialogResult ShowDialogFunc(CommonDialog dialog, IWin32Window owner);
        /// <summary>
        /// Runs on the form's thread when called through Invoke, and shows any common dialog owned
        /// by the given window.
        /// </summary>
        private DialogResult ShowDialog(CommonDialog dialog, IWin32Window owner) { return dialog.ShowDialog(owner); }

        private DialogResult MessageBoxMain(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) {
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons);
        }
        #endregion

        #region ButtonTenantsAllRawMessagesExtract
        private void ButtonTenantsAllRawMessagesExtract_Click(object sender, EventArgs e) { this.buttonTenantsAllRawMessagesExtract_Click.Run(sender, e); }
        private static string nameButtonTenantsAllRawMessagesExtract_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllRawMessagesExtract_Click;
        /// <summary>
        /// Exports every raw message of the selected tenant. The SQL has two statements: the first
        /// returns the total count for the progress text, the second returns each message ID with
        /// its stored data.
        /// </summary>
        private bool ButtonTenantsAllRawMessagesExtract_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllRawMessagesExtract_Click);

            try {
                string sql = string.Format(@"SELECT COUNT(1) FROM RawMessages
                                                     SELECT r.ID, f.data FROM RawMessages r, FilesRawMessages f WHERE r.textFileID = f.ID");

                return this.RawMessagesExtract(sql, ierror, context);
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }
        #endregion

        #region ButtonTenantsAllRawMessagesExtractFailed
        private void ButtonTenantsAllRawMessagesExtractFailed_Click(object sender, EventArgs e) { this.buttonTenantsAllRawMessagesExtractFailed_Click.Run(sender, e); }
        private static string nameButtonTenantsAllRawMessagesExtractFailed_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllRawMessagesExtractFailed_Click;
        private bool ButtonTenantsAllRawMessagesExtractFailed_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllRawMessagesExtractFailed_Click);

            try {

                // The failed-only variant applies the same removed = 1 and processed = 0 filter to
                // both statements, so the count in the progress text matches the rows written.
                string sql = string.Format(@"SELECT COUNT(1) FROM RawMessages WHERE removed = 1 AND processed = 0
                                                     SELECT r.ID, f.data FROM RawMessages r, FilesRawMessages f WHERE r.textFileID = f.ID AND r.removed = 1 AND r.processed = 0");

                return this.RawMessagesExtract(sql, ierror, context);
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
        }
        #endregion

        #region RawMessagesExtract
        private static string nameRawMessagesExtract;
        /// <summary>
        /// Runs the two-statement SQL against the selected tenant's database and writes each
        /// returned message to the export folder as a file named by its ID with an .eml extension,
        /// creating the folder if needed.
        /// </summary>
        private bool RawMessagesExtract(string sql, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameRawMessagesExtract);

            try {
                this.labelTenantsStatus.Progress(null);

                // The tenant is looked up before the master copy below replaces this.master, so
                // the connection comes from the Tenant object of the earlier master.
                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByName[this.listBoxTenantsAllTenants.Text];
                if (tenant == null)
                    return ierror.InternalError(context, "No Tenant object found with name: {0}", this.listBoxTenantsAllTenants.Text);

                // If the folder cannot be created, the exception is reported and the command ends
                // before any database work.
                if (!Directory.Exists(this.textBoxTenantsAllRawMessagesFolder.Text)) {
                    try { Directory.CreateDirectory(this.textBoxTenantsAllRawMessagesFolder.Text); }
                    catch (Exception error) { return ierror.ExceptionError(context, error); }
                }

                // Create a fresh master database in case a different person has changed data since last refresh.
                this.master = this.master.CopyMaster();
                if (!this.master.CheckRefresh(ierror, context)) return false;

                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context)) return false;
				using (connection) { 
                    context.connection = connection;
					context.tenant = tenant;

					// Execute returns null on failure. The invocation is disposed when the block
					// ends, whether or not every row was read.
					using (Invocation invocation = connection.Execute(sql, false, ierror, context)) {
						if (invocation == null)
							return false;

						// Count
						if (!invocation.Read())
							return ierror.InternalError(context, "No raw message count returned.");

						// The count is read as a string and used only in messages, so it is never
						// parsed.
						string messagesCount = invocation.GetString(0);

						// Messages
						if (!invocation.NextResult())
							return ierror.InternalError(context, "No raw message list returned.");

						int saveCount = 0;
						while (invocation.Read()) {
							string rawID = invocation.GetString(0);
							++saveCount;

							// Progress shows a running number, the total and the ID, for example
							// "Saving message 3 of 120, ID 57...".
							this.labelTenantsStatus.Progress(string.Format("Saving message {0} of {1}, ID {2}...", saveCount, messagesCount, rawID));
							string eMail = invocation.GetString(1);

							// File.CreateText overwrites an existing file, so exporting into the
							// same folder twice replaces earlier files with the same IDs. For
							// example, folder C:\out and ID 57 give C:\out\57.eml.
							using (StreamWriter outputFile = File.CreateText(Path.Combine(this.textBoxTenantsAllRawMessagesFolder.Text, rawID + ".eml")))
							{
								outputFile.Write(eMail);
								outputFile.Close();
							}
						}

						// The success message reports the count from the first statement, not the
						// number of files written.
						this.labelTenantsStatus.Success(string.Format("Saved {0} messages.", messagesCount));
					}
				}

            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsAllLandlordChange
        private void ButtonTenantsAllLandlordChange_Click(object sender, EventArgs e) { this.buttonTenantsAllLandlordChange_Click.Run(sender, e); }
        private static string nameButtonTenantsAllLandlordChange_Click;
        private SolriVan.Shared.UI.Command buttonTenantsAllLandlordChange_Click;
        /// <summary>
        /// Sets a new password on the tenant's contact with ID "1". A blank password turns the box
        /// light red and is refused as a user error. After success the box is cleared so the
        /// password does not stay on screen.
        /// </summary>
        private bool ButtonTenantsAllLandlordChange_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsAllLandlordChange_Click);

            try {
                this.labelTenantsStatus.Progress(null);

                this.textBoxTenantsAllLandlordPassword.BackColor = Color.White;
                if (this.textBoxTenantsAllLandlordPassword.Text.Length < 1) {
                    this.textBoxTenantsAllLandlordPassword.BackColor = Color.FromArgb(255, 200, 200);
                    return ierror.UserError(context, "Password can not be blank.");
                }

                SolriVan.Shared.iService.Objects.Tenant tenant = this.master.tenantsByName[this.listBoxTenantsAllTenants.Text];
                if (tenant == null)
                    return ierror.InternalError(context, "No Tenant object found with name: {0}", this.listBoxTenantsAllTenants.Text);

                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context)) return false;
                using (connection) {
                    context.connection = connection;
                    context.tenant = tenant;

                    SolriVan.Shared.iService.Objects.Contact landlord = null;
                    // If the contact with ID "1" is not found, landlord stays null; that is
                    // reported below as a user error, not as a failure.
                    if (!tenant.contacts.LookForContact("1", ref landlord, ierror, context))
                        return false;

                    if (landlord == null)
                        return ierror.UserError(context, "No contact with ID 1 found in tenant '{0}'", tenant.name);

                    if (!landlord.PasswordSet(this.textBoxTenantsAllLandlordPassword.Text, ierror, context))
                        return false;
                }
                this.textBoxTenantsAllLandlordPassword.Text = "";
                this.labelTenantsStatus.Success(string.Format("Landlord password changed in tenant '{0}'", tenant.name));
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region TabsTenants_Selecting
        private void TabsTenants_Selecting(Object sender, TabControlCancelEventArgs e) { this.tabsTenants.Selecting(sender, e); }
        private static string nameTabsTenants_Selecting;
        private SolriVan.Shared.UI.Command tabsTenants_Selecting;
        /// <summary>
        /// Applies the sub-tab the user picked and runs its enter step. Only New and Import have
        /// enter steps; the All page needs none.
        /// </summary>
        private bool TabsTenants_Selecting(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabsTenants_Selecting);

            try {
                // Create and Finish switch to the All page themselves while isProcessingTenant is
                // true. This check lets those two through, and any other switch during processing
                // returns without applying.
                if (!this.buttonTenantsNewCreate_Click.IsRunning && !this.buttonTenantsImportFinish_Click.IsRunning)
                    if (this.isProcessingMaster || this.isProcessingUpdate || this.isProcessingTenant)
                        return true;

                if (ierror.HaveUserError()) return true;

                // The chosen page becomes active and visible before its enter step, and the view
                // is refreshed through Invoke in between.
                this.tabsTenants.activeTab = this.tabsTenants.desiredTab;
                this.tabsTenants.SelectedTab = this.tabsTenants.activeTab;

                UpdateView();

                if (this.tabsTenants.activeTab == this.tabTenantsAll) {
                    // nothing
                }
                else if (this.tabsTenants.activeTab == this.tabTenantsNew) {
                    if (!this.TabTenantsNewEnter(ierror, context)) return false;
                }
                else if (this.tabsTenants.activeTab == this.tabTenantsImport)
                    if (!this.TabTenantsImportEnter(ierror, context)) return false;
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region TabsTenantsAll_Selecting
        private void TabsTenantsAll_Selecting(Object sender, TabControlCancelEventArgs e) { this.tabsTenantsAll.Selecting(sender, e); }
        private static string nameTabsTenantsAll_Selecting;
        private SolriVan.Shared.UI.Command tabsTenantsAll_Selecting;
        /// <summary>
        /// Applies the page picked inside Tenants/All. Only the Settings page has an enter step,
        /// which reloads the selected tenant's stored settings.
        /// </summary>
        private bool TabsTenantsAll_Selecting(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabsTenantsAll_Selecting);

            try {
                if (this.isProcessingMaster || this.isProcessingUpdate || this.isProcessingTenant)
                    return true;

                if (ierror.HaveUserError()) return true;

                this.tabsTenantsAll.activeTab = this.tabsTenantsAll.desiredTab;
                this.tabsTenantsAll.SelectedTab = this.tabsTenantsAll.activeTab;

                UpdateView();

                if (this.tabsTenantsAll.activeTab == this.tabTenantsAllInfo) {
                    // nothing
                }
                else if (this.tabsTenantsAll.activeTab == this.tabTenantsAllLandlord) {
                    // nothing
                }
                else if (this.tabsTenantsAll.activeTab == this.tabTenantsAllRawMessages) {
                    // nothing
                }
                else if (this.tabsTenantsAll.activeTab == this.tabTenantsAllSettings) {
                    if (!this.TabTenantsAllSettingsEnter(ierror, context)) return false;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region TabTenantsNewEnter
        private static string nameTabTenantsNewEnter;
        /// <summary>
        /// Resets the New page to its default values on every entry, with the administrator
        /// password left empty, so nothing typed earlier is kept.
        /// </summary>
        public bool TabTenantsNewEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabTenantsNewEnter);

            try {
                this.textBoxTenantsNewName.Text = "Tenant";
                this.textBoxTenantsNewDomain.Text = "machine.domain.com";
                this.textBoxTenantsNewWebServiceURL.Text = "http://machine.domain.com/iService.asmx";
                this.textBoxTenantsNewAdministratorLoginName.Text = "landlord@mail02.example";
                this.textBoxTenantsNewAdministratorPassword.Text = "";
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ButtonTenantsNewCreate
        private void ButtonTenantsNewCreate_Click(object sender, EventArgs e) { this.buttonTenantsNewCreate_Click.Run(sender, e); }
        private static string nameButtonTenantsNewCreate_Click;
        private SolriVan.Shared.UI.Command buttonTenantsNewCreate_Click;
        /// <summary>
        /// Creates a new tenant. It checks the form, offers to drop an existing database of the
        /// same name, creates the tenant through the master object, fills its initial data with the
        /// domain and administrator login, then reloads the list and shows the new tenant under
        /// All.
        /// </summary>
        private bool ButtonTenantsNewCreate_Click(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameButtonTenantsNewCreate_Click);

            try {
                context.doingSetup = true; // Create tenant contains roleorder restrictions

                // Marks from an earlier attempt are cleared on all five boxes. The checks below
                // then stop at the first failure in order: blank checks first, then the duplicate
                // name check, then the duplicate domain check.
                this.textBoxTenantsNewAdministratorPassword.ClearError();
                this.textBoxTenantsNewAdministratorLoginName.ClearError();
                this.textBoxTenantsNewDomain.ClearError();
                this.textBoxTenantsNewName.ClearError();
                this.textBoxTenantsNewWebServiceURL.ClearError();
                if (!this.textBoxTenantsNewAdministratorLoginName.Validate(this.checkBlank, "Administrator login can not be blank.")
                    || !this.textBoxTenantsNewAdministratorPassword.Validate(this.checkBlank, "Administrator password can not be blank.")
                    || !this.textBoxTenantsNewDomain.Validate(this.checkBlank, "Tenant domain name can not be blank.")
                    || !this.textBoxTenantsNewName.Validate(this.checkBlank, "Tenant name can not be blank.")
                    || !this.textBoxTenantsNewWebServiceURL.Validate(this.checkBlank, "Tenant web service URL can not be blank.")
                    || !this.textBoxTenantsNewName.Validate(
                        delegate(string text) { return this.master.tenantsByName[text] == null; },
                        "There is already a tenant with that name.")
                    || !this.textBoxTenantsNewDomain.Validate(
                        delegate(string text) { return this.master.tenantsByDomain[text] == null; },
                        "There is already a tenant using that domain URL."))
                    return true;

                string name = this.textBoxTenantsNewName.Text;
                // The database name is the master database name, a dot, and the tenant name, the
                // same form the import step uses. For example, "main" and "Acme" give "main.Acme".
                string fullDatabaseName = string.Format("{0}.{1}", this.master.masterDatabaseName, name);

                bool exists = false;
                if (!SolriVan.Shared.Database.Build.Database.Exists(
                    this.master.serverName,
                    fullDatabaseName,
                    this.master.databaseUserName,
                    this.master.databasePassword, 
                    out exists, 
                    ierror,
                    context)) return false;
                if (exists)
                {
                    // The confirmation goes through the Invoke-based MessageBox wrapper. Answering
                    // No ends the command successfully with nothing changed.
                    if (this.MessageBox(this, "A database with that name already exists.\r\nAre you sure you want to continue and overwrite the existing database?",
                        "Overwrite Existing Database?",
                        MessageBoxButtons.YesNo) == DialogResult.No)
                        return true;

                    if (!SolriVan.Shared.Database.Build.Database.Drop(
                        this.master.serverName,
                        fullDatabaseName ,
                        this.master.databaseUserName,
                        this.master.databasePassword,
                        ierror, context))
                          return false;
                }

                this.labelTenantsStatus.Progress("Creating new tenant...");

                SolriVan.Shared.iService.Objects.Tenant tenant = null;
                // The tenants status label is passed in, so NewTenant can report its own progress
                // there.
                if (!this.master.NewTenant(
                    name,
                    false,
                    this.textBoxTenantsNewWebServiceURL.Text,
                    this.labelTenantsStatus, 
                    ref tenant,
                    ierror, context))
                    return false;

                // Later calls that receive this context get the new tenant through context.tenant.
                context.tenant = tenant;

                // Create tenant data
                if (!tenant.NewTenantData(
                    this.textBoxTenantsNewDomain.Text,
                    this.textBoxTenantsNewAdministratorLoginName.Text,
                    this.textBoxTenantsNewAdministratorPassword.Text,
                    ierror, context))
                    return false;

                if (!this.TenantsLoadNames(name, ierror, context))
                    return false;

                // As in import Finish, this switch happens while the command runs and relies on
                // TabsTenants_Selecting letting Create through.
                this.tabsTenants.SelectedTab = this.tabTenantsAll;
                this.labelTenantsStatus.Success(string.Format("Tenant '{0}' created.", name));
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region ShowDomainConflict
        private static string nameShowDomainConflict;
        /// <summary>
        /// Finds the first domain of the imported tenant that the master database already uses and
        /// fills the conflict boxes. The suggested substitute is the lower-cased tenant name, a
        /// dash and the domain; for example, tenant "Acme" and domain "site.test" give
        /// "acme-site.test". With no conflict, the website box shows "-- None --".
        /// </summary>
        private bool ShowDomainConflict(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameShowDomainConflict);

            try {
                // The bad domain is cleared before the search. FindDomainConflict also nulls both
                // out values, so a search that finds nothing leaves the wizard in its no-conflict
                // state.
                this.importBadDomain = null;
                if (!this.FindDomainConflict(ref this.importBadWebsite, ref this.importBadDomain, ierror, context))
                    return false;

                if (this.importBadWebsite == null) {
                    this.textBoxTenantsImportConflictWebsiteName.Text = "-- None --";
                    this.textBoxTenantsImportConflictBadDomainName.Text = "";
                    this.textBoxTenantsImportConflictSubsituteName.Text = "";
                }
                else {
                    this.textBoxTenantsImportConflictWebsiteName.Text = this.importBadWebsite.name;
                    this.textBoxTenantsImportConflictBadDomainName.Text = this.importBadDomain;
                    this.textBoxTenantsImportConflictSubsituteName.Text = this.textBoxTenantsImportTenantName.Text.ToLower() + "-" + this.importBadDomain;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region FindDomainConflict
        static string nameFindDomainConflict;
        /// <summary>
        /// Refreshes the master data, reloads the imported tenant's websites, and returns through
        /// the ref arguments the first domain that the master database already maps to a tenant,
        /// together with the website that owns it. Both stay null when there is no conflict. The
        /// order of the map's keys decides which conflict comes first.
        /// </summary>
        bool FindDomainConflict(ref SolriVan.Shared.iService.Objects.Website found, ref string badName, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameFindDomainConflict);

            try {
                found = null;
                badName = null;

                if (!this.master.CheckRefresh(ierror, context))
                    return false;

                Connection connection = null;
                if (!this.importTenant.GetConnection(ref connection, ierror, context)) return false;
                using (connection) {
                    context.connection = connection;
                    context.tenant = this.importTenant;

                    // Load websites in the tenant.
                    if (!this.importTenant.websites.Refresh(ierror, context))
                        return false;

                    // Look for any websites with a domain in use in master already.
                    foreach (string domain in this.importTenant.websites._websiteIDForDomain.Keys)
                        if (this.master.tenantsByDomain[domain] != null) {
                            // The owning website is loaded by the ID that the domain maps to, so
                            // its name can be shown and its domain list edited by Fix.
                            if (!this.importTenant.websites.LoadWebsite(this.importTenant.websites._websiteIDForDomain[domain], ref found, ierror, context))
                                return false;

                            badName = domain;
                            return true;
                        }
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region UpdateItems
        /// <summary>
        /// Detect lists pending steps and records each row under its sequence number, and NoDetect
        /// adds rows the same way. Do executes steps and highlights the rows recorded earlier.
        /// </summary>
        public enum UpdateAction { Detect, NoDetect, Do };

        // Master
        public static bool DoUpdates(Sample.GUI.IListBox listBox, SolriVan.Shared.iService.Objects.Master master, UpdateAction action, ref bool haveUpdates, IError ierror, Context caller) {
            // Runs one pass over the master database and then over every tenant, with a single
            // sequence counter starting at 0. Only a Detect pass clears the list box and the row
            // table; NoDetect appends to the existing table and Do only reads it. A user error
            // anywhere stops the pass early with true.
            Context context = new Context(caller, ref nameDoUpdates);

            try {
                // Delete all items displayed in list box.
                if (action == UpdateAction.Detect) {
                    listBox.ItemsClear();
                    updateActions = new Hashtable<int, UpdateItem>();
                }
                int updateCurrentIndex = 0;

                // Update Master
                if (!DoUpdatesMaster(master, action, ref updateCurrentIndex, listBox, ref haveUpdates, ierror, context))
                    return false;
                // A master database that is too old or of unknown version stops the pass before
                // any tenant is touched.
                if (ierror.HaveUserError())
                    return true;

                // Update each Tenant
                if (!master.CheckRefresh(ierror, context))
                    return false;

                // Tenants are walked in name order in every pass, and the Do pass relies on the
                // Detect pass having used the same order because items are matched by position. A
                // tenant created, deleted or renamed between detection and performing shifts every
                // later sequence number.
                foreach (SolriVan.Shared.iService.Objects.Tenant tenant in master.tenantsByID.ItemsSortedByName()) {
                    if (!DoUpdatesTenant(tenant, action, ref updateCurrentIndex, listBox, ref haveUpdates, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }

            return true;
        }

        /// <summary>
        /// Returns the row recorded under a sequence number in the table from the last detection.
        /// </summary>
        public static UpdateItem FindUpdateItem(int updateIndex) {
            return Form1.updateActions[updateIndex];
        }

        /// <summary>
        /// Removes a row from the list and clears its table entry, so a later Do pass reaching that
        /// sequence number finds no row to highlight.
        /// </summary>
        public static void RemoveUpdateItem(UpdateItem item, Sample.GUI.IListBox listBox) {
            listBox.ItemsRemove(item);
            Form1.updateActions[item.updateIndex] = null;
        }

        /// <summary>
        /// In Detect and NoDetect passes it creates a row, appends it to the list box and records
        /// it under the current sequence number. In a Do pass it looks the row up instead and marks
        /// it as executing. Either way it scrolls the row into view and advances the counter.
        /// </summary>
        public static UpdateItem AddUpdateItem(int indent, string text, Color color, UpdateAction action, ref int updateCurrentIndex, Sample.GUI.IListBox listBox) {
            UpdateItem item = null;

            if (action == UpdateAction.Detect || action == UpdateAction.NoDetect) {
                // The list position is ItemsCount() before the add, which is the index the new row
                // will have; the third row added gets 2. That index is later used for redraws and
                // scrolling.
                item = new UpdateItem(listBox.ItemsCount(), indent, updateCurrentIndex, text, color);
                listBox.ItemsAdd(item);
                Form1.updateActions[updateCurrentIndex] = item;
                // Each added row is followed by a 15 millisecond pause.
                Thread.Sleep(15);
            }
            else {
                // The Do pass does not create items. It looks each one up by sequence number in
                // the table built by the last Detect or NoDetect pass, so it must add items in the
                // same order and number as that pass, or the highlight lands on the wrong row. A
                // null entry, such as one cleared by RemoveUpdateItem, leaves that step with no
                // row highlighted.
                item = Form1.updateActions[updateCurrentIndex];
                if (Form1.updateActionCurrent != null) {
                    Form1.updateActionCurrent.isExecuting = false;
                    listBox.SelectedItem = null;
                }
                if (item != null) {
                    Form1.updateActionCurrent = item;
                    item.isExecuting = true;
                    listBox.SelectedItem = item;

                    // Each highlighted row is followed by a 33 millisecond pause.
                    Thread.Sleep(33);
                }
            }

            // Scroll to newest update item.
            if (item != null) {
                // The number of rows that fit is the box height divided by the item height. With a
                // height of 511 and an item height of 13 that is 39. If the top row is 0 and the
                // item is row 45, the top row becomes 45 - 39 + 1 = 7, so row 45 is the last one
                // visible. A row above the top is scrolled to the top instead.
                int nitems = listBox.Size.Height / listBox.ItemHeight;
                int limit = listBox.TopIndex;
                if (item.index < limit)
                    listBox.TopIndex = item.index;
                if (item.index >= limit + nitems)
                    listBox.TopIndex = item.index - nitems + 1;
            }

            // The counter advances on every call, even when no item was found, so later steps keep
            // the same sequence numbers in the Detect and Do passes.
            ++updateCurrentIndex;
            return item;
        }

        /// <summary>
        /// One row of an update list. index is its position in the list box, updateIndex its
        /// sequence number in the pass, progress an optional suffix, and isExecuting marks the step
        /// a Do pass is running.
        /// </summary>
        public class UpdateItem {
            public int index = 0;
            public int indent = 0;
            public int updateIndex = 0;
            public string text;
            public string progress = null;
            public Color color;
            public bool isExecuting = false;

            public UpdateItem(int index, int indent, int updateIndex, string text, Color color) {
                this.index = index;
                this.indent = indent;
                this.text = text;
                this.color = color;
                this.updateIndex = updateIndex;
                this.isExecuting = false;
            }

            /// <summary>
            /// Indents by three spaces per level and appends the progress after a colon. For
            /// example, indent 1, text "No updates." and no progress give "   No updates.".
            /// </summary>
            public override string ToString() {
                return string.Empty.PadRight(this.indent * 3)
                    + text
                    + (this.progress != null ? ": " + this.progress : "");
            }

            /// <summary>
            /// A row being executed is filled blue and drawn in white. A selected row keeps the
            /// default selection background with white text. Any other row uses its own color.
            /// </summary>
            public void DrawItem(System.Windows.Forms.DrawItemEventArgs args) {
                bool selected = (args.State & DrawItemState.Selected) == DrawItemState.Selected;

                if (!this.isExecuting)
                    args.DrawBackground();
                else {
                    Brush backgroundBrush = new SolidBrush(System.Drawing.Color.Blue);
                    args.Graphics.FillRectangle(backgroundBrush, args.Bounds);
                }

                Brush brush = new SolidBrush(selected || this.isExecuting ? System.Drawing.Color.White : this.color);
                args.Graphics.DrawString(this.ToString(), args.Font, brush, args.Bounds, StringFormat.GenericDefault);
                args.DrawFocusRectangle();
            }

            /// <summary>
            /// Changes only the suffix and repaints the single row at this item's index, so the
            /// rest of the list is not redrawn.
            /// </summary>
            public void Progress(Sample.GUI.IListBox listBox, string message) {
                this.progress = message;
                listBox.Redraw(this.index);
            }

            /// <summary>
            /// Marks a finished step: the suffix is set and the row is repainted in green.
            /// </summary>
            public void Complete(Sample.GUI.IListBox listBox, string message) {
                this.progress = message;
                this.color = System.Drawing.Color.Green;
                listBox.Redraw(this.index);
            }
        }
        #endregion

        #region Update

        #region TabUpdateEnter

        static string nameTabUpdateEnter;
        /// <summary>
        /// Runs a Detect pass each time the Update tab is entered. When nothing needs updating,
        /// doneUpdate becomes true and the Tenants and Messages tabs appear without Perform Updates
        /// being pressed. When updates are found, doneUpdate is set back to false.
        /// </summary>
        public bool TabUpdateEnter(IError ierror, Context caller) {
            Context context = new Context(caller, ref nameTabUpdateEnter);

            try {
                // Test for updates...
                bool haveUpdates = false;
                if (!DoUpdates(this.listBoxUpdateItems, this.master, UpdateAction.Detect, ref haveUpdates, ierror, context))
                    return false;

                this.doneUpdate = !haveUpdates;

                if (ierror.HaveUserError()) return true;
                this.labelUpdateStatus.Success("Update detection done.");
                
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        #endregion

        #region DoUpdates

        /// <summary>
        /// The name used by DoUpdates when it builds its Context.
        /// </summary>
        static string nameDoUpdates;

        #endregion

        #region DoUpdatesMaster

        static string nameDoUpdatesMaster;
        /// <summary>
        /// Adds the "Master:" heading row, reads the master database version, refuses versions 5
        /// and below, and runs the Version06 step, which may add rows and advance the version. A
        /// "No updates." row is added when that step reports nothing. In a Do pass the work runs
        /// inside a transaction on one connection.
        /// </summary>
        public static bool DoUpdatesMaster(SolriVan.Shared.iService.Objects.Master master, UpdateAction action, ref int updateCurrentIndex, Sample.GUI.IListBox listBox, ref bool haveUpdates, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameDoUpdatesMaster);

            try {
                // Show current Master DB in list
                UpdateItem update = AddUpdateItem(0, "Master:", Color.Black, action, ref updateCurrentIndex, listBox);

                // Begin transaction
                Connection connection = null;
                if (!master.GetConnection(ref connection, ierror, context)) return false;
				using (connection) {
                    context.connection = connection;
					// Master work runs with no tenant in the context and with doingSetup set, as
					// the tenant pass also does.
					context.tenant = null;
					context.doingSetup = true;

					// Only the Do pass opens a transaction; Detect and NoDetect only read and list
					// steps.
					if (action == UpdateAction.Do && !connection.BeginTransaction(ierror, context))
						return false;

					int version = 0;
					if (!GetMasterVersion(connection, ref version, ierror, context))
						return false;
					// A user error from the version check returns true without reaching the
					// commit.
					if (ierror.HaveUserError())
						return true;

					// A database at version 5 or below gets one purple row and no update steps,
					// and the pass moves on to the tenants with haveUpdates unchanged.
					if (version <= 5) {
						AddUpdateItem(1, "Master database version is too old for this update utility.", Color.Purple, action, ref updateCurrentIndex, listBox);
						// We could have procedures for upgrading from very old versions, but messages and agentpics were in tenants DB, and were moved to master DB.
						// Messy
						return true;
					}

					bool update_Master_Version06 = false;

					// The version is passed by reference, so the step starts from the database's
					// version and can advance it. The flag reports whether the step found or
					// applied anything.
					if (!SolriVan.iService.UpdateApp.Master.Version06.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Master_Version06, listBox, ierror, context))
						return false;

					// The "No updates." row takes a sequence number in every pass, which keeps the
					// numbering of later tenant rows the same in Detect and Do.
					if (!update_Master_Version06) {
						AddUpdateItem(1, "No updates.", Color.Green, action, ref updateCurrentIndex, listBox);
					}
					else {
						haveUpdates = true;
					}

					if (action == UpdateAction.Do && !connection.CommitTransaction(ierror, context))
						return false;
				}
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        static string nameGetMasterVersion;
        /// <summary>
        /// Requires a Settings table, then reads the version setting named by
        /// Database.Version.versionSettingName. The value must be a string that parses as an int,
        /// so "6" gives 6, while a missing row, a non-string value or text such as "6.0" is
        /// reported as a user error.
        /// </summary>
        public static bool GetMasterVersion(Connection connection, ref int version, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameGetMasterVersion);
            try {
                bool exists = false;
                if (!SolriVan.Shared.Database.Build.Tables.Exists("Settings", out exists, ierror, context))
                    return false;
                if (!exists) {
                    return ierror.UserError(context, "Master database is invalid or of unknown version.");
                }

                object result = null;
                if (!connection.ScalarCommand("SELECT value FROM Settings WHERE name = '"
                    + SolriVan.Shared.iService.Database.Version.versionSettingName + "'",
                    false, ref result, ierror, context))
                    return false;

                if (result == null || !(result is string) || !int.TryParse(result as string, out version)) {
                    return ierror.UserError(context, "Master database version cannot be determined.");
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #region DoUpdatesTenant

        static string nameDoUpdatesTenant;
        /// <summary>
        /// Does for one tenant database what DoUpdatesMaster does for the master: a heading row, a
        /// transaction in the Do pass, the version check, the version steps and a "No updates." row
        /// when nothing applies. It is also used on its own for a tenant being imported.
        /// </summary>
        public static bool DoUpdatesTenant(SolriVan.Shared.iService.Objects.Tenant tenant, UpdateAction action, ref int updateCurrentIndex, Sample.GUI.IListBox listBox, ref bool haveUpdates, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameDoUpdatesTenant);

            try {
                // Show Tenant DB in list
                UpdateItem update = AddUpdateItem(0, "Tenant '" + tenant.name + "':", Color.Black, action, ref updateCurrentIndex, listBox);

                // We want the tenant database to be in the same state as the master database
                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context)) return false;
				using (connection) {
                    context.connection = connection;
					context.tenant = tenant;
					context.doingSetup = true;

					// Begin transaction
					if (action == UpdateAction.Do && !connection.BeginTransaction(ierror, context))
						return false;

					// Get current version
					int version = 0;
					// GetTenantVersion reads context.connection and context.tenant, which is why
					// both are set just above before the call.
					if (!GetTenantVersion(ref version, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// A tenant at version 24 or below gets one purple row and no update steps. The
					// master database and the other tenants are still processed.
					if (version <= 24) {
						AddUpdateItem(1, "Tenant database '" + tenant.name + "' version is too old for this update utility.", Color.Purple, action, ref updateCurrentIndex, listBox);
						// We could have procedures for upgrading from very old versions, but messages and agentpics were in tenants DB, and were moved to master DB.
						// Messy
						return true;
					}

					bool update_Tenant = false;

					// The steps run in ascending order, each receiving the version by reference,
					// so a step sees the version left by the step before it. All of them set the
					// one shared update_Tenant flag.
					if (!SolriVan.iService.UpdateApp.Tenant.Version25.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;
					if (!SolriVan.iService.UpdateApp.Tenant.Version26.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;
					if (!SolriVan.iService.UpdateApp.Tenant.Version27.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;
					if (!SolriVan.iService.UpdateApp.Tenant.Version28.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;
					if (!SolriVan.iService.UpdateApp.Tenant.Version29.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;
					if (!SolriVan.iService.UpdateApp.Tenant.Version30.DoUpdates(ref version, action, ref updateCurrentIndex, ref update_Tenant, listBox, ierror, context))
						return false;

					if (!update_Tenant) {
						AddUpdateItem(1, "No updates.", Color.Green, action, ref updateCurrentIndex, listBox);
					}
					else {
						haveUpdates = true;
					}

					// The commit happens only after every version step has succeeded; any step
					// failing returns false before this point.
					if (action == UpdateAction.Do && !connection.CommitTransaction(ierror, context))
						return false;
				}
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }

        static string nameGetTenantVersion;
        /// <summary>
        /// Reads the tenant database version through context.connection and names the tenant from
        /// context.tenant in its messages, so the caller must set both first. The parsing rules are
        /// the same as for the master database version.
        /// </summary>
        public static bool GetTenantVersion(ref int version, IError ierror, Context caller) {
            Context context = new Context(caller, ref nameGetTenantVersion);

            try {
                // Get current version
                bool exists = false;
                if (!SolriVan.Shared.Database.Build.Tables.Exists("Settings", out exists, ierror, context))
                    return false;
                if (!exists) {
                    return ierror.UserError(context, "Tenant database '{0}' is invalid or of unknown version.", context.tenant.name);
                }

                object result = null;
                if (!context.connection.ScalarCommand("SELECT value FROM Settings WHERE name = '"
                    + SolriVan.Shared.iService.Database.Version.versionSettingName + "'",
                    false, ref result, ierror, context))
                    return false;

                if (result == null || !(result is string) || !int.TryParse(result as string, out version)) {
                    return ierror.UserError(context, "Tenant database '{0}' version cannot be determined.", context.tenant.name);
                }
            }
            catch (Exception error) { return ierror.ExceptionError(context, error); }
            return true;
        }
        #endregion

        #endregion

        #endregion
    }
}
