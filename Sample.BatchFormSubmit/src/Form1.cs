/*
 * Main window that wraps the designer controls in Sample.GUI objects and sends login, submit,
 * save-failed-lines and resubmit actions to one shared Worker. Each click handler taking (sender,
 * e) calls Run on a Command built around the parameterless overload of the same name, and that
 * overload reads the controls and calls the matching Worker method. The form is the ICommandUI for
 * every Command, so each command's start and finish calls UpdateView. UpdateView sets which
 * controls are enabled and visible from the running commands and the Worker's isLoggedIn,
 * isSubmitDone and cancelSubmit flags.
 */
using System;
using System.Windows.Forms;

namespace Sample.BatchFormSubmit
{
	public partial class Form1 : Form, Sample.GUI.ICommandUI, Worker.UI
	{
		//! UI elements
		public Sample.GUI.IStatusLabel LoginStatus {get {return loginStatus;}}
		public Sample.GUI.IComboBox    ComboBoxActionsForms {get {return comboBoxActionsForms;}}
		public Sample.GUI.IStatusLabel SubmitStatus {get {return submitStatus;}}
		public Sample.GUI.IProgressBar ProgressBarSubmit {get {return progressBarSubmit;}}
		public Sample.GUI.IListBox     ListBoxSubmitErrors {get {return listBoxSubmitErrors;}}
		public Sample.GUI.ILabel       LabelSubmitCurrent  {get {return labelSubmitCurrent;}}
		public Sample.GUI.ILabel       LabelSubmitFailure  {get {return labelSubmitFailure;}}
		public Sample.GUI.ILabel       LabelSubmitSuccess  {get {return labelSubmitSuccess;}}

		Sample.GUI.ComboBox    comboBoxActionsForms;
		Sample.GUI.StatusLabel loginStatus;
		Sample.GUI.StatusLabel submitStatus;
		Sample.GUI.Label       labelSubmitCurrent;
		Sample.GUI.Label       labelSubmitFailure;
		Sample.GUI.Label       labelSubmitSuccess;
		Sample.GUI.ProgressBar progressBarSubmit;
		Sample.GUI.ListBox     listBoxSubmitErrors;

		//! Commands
		Sample.GUI.Command     buttonLogin_Click;
		Sample.GUI.Command     buttonStartSubmit_Click;
		Sample.GUI.Command     buttonSubmitSaveErrors_Click;
		Sample.GUI.Command     buttonSubmitResubmit_Click;

		//! core bits
		Worker                 worker;

		//! holds dialog state for buttonSubmitSaveErrors_Click
		private string         failedLinesFileName;  //!< filename to save failed lines to

		public Form1 ()
		{
			// Must run first: every wrapper below is built around a control that this call
			// creates.
			InitializeComponent ();

			//! Command handling
			buttonLogin_Click               = new Sample.GUI.Command (new System.Threading.ThreadStart (ButtonLogin_Click),              this);
			// Each Command gets the parameterless body and this form as its ICommandUI, so
			// CommandStarting and CommandDone below run around that body.
			buttonStartSubmit_Click         = new Sample.GUI.Command (new System.Threading.ThreadStart (ButtonStartSubmit_Click),        this);
			buttonSubmitSaveErrors_Click    = new Sample.GUI.Command (new System.Threading.ThreadStart (ButtonSubmitSaveErrors_Click),   this);
			buttonSubmitResubmit_Click      = new Sample.GUI.Command (new System.Threading.ThreadStart (ButtonSubmitResubmit_Click),     this);

			//! UI element handling
			loginStatus          = new Sample.GUI.StatusLabel  (labelLoginStatus);
			submitStatus         = new Sample.GUI.StatusLabel  (labelSubmitStatus);
			comboBoxActionsForms = new Sample.GUI.ComboBox     (_comboBoxActionsForms);
			labelSubmitCurrent   = new Sample.GUI.Label        (_labelSubmitCurrent);
			labelSubmitFailure   = new Sample.GUI.Label        (_labelSubmitFailure);
			labelSubmitSuccess   = new Sample.GUI.Label        (_labelSubmitSuccess);
			progressBarSubmit    = new Sample.GUI.ProgressBar  (_progressBarSubmit);
			listBoxSubmitErrors  = new Sample.GUI.ListBox      (_listBoxSubmitErrors);

			//! Create worker
			worker = new Worker (this);

			// UpdateView reads worker and every Command's IsRunning, so it can only run after both
			// have been created.
			UpdateView ();
		}

		//! Sample.GUI.ICommandUI
		public void CommandStarting (Sample.GUI.Command command) {
			UpdateView ();
		}
		public void CommandDone (Sample.GUI.Command command) {
			UpdateView ();
		}
		public Control Control { get { return this; } }


		//! UI Updating
		//!
		private void UpdateView () {
			// While a login command is still running the form counts as logged out, even if an
			// earlier login succeeded.
			var loggedIn = worker.isLoggedIn && !buttonLogin_Click.IsRunning;
			// Saving failed lines counts as submitting, so it locks the form in the same way as a
			// submit or resubmit.
			var submitting = buttonStartSubmit_Click.IsRunning || buttonSubmitSaveErrors_Click.IsRunning || buttonSubmitResubmit_Click.IsRunning;
			// Example: a finished submit that left 3 lines in the error list gives showRetry true,
			// and once no command is running the save and resubmit buttons appear.
			var showRetry = worker.isSubmitDone && _listBoxSubmitErrors.Items.Count > 0;

			// Login is editable whenever nothing is submitting, so the user can log in again after
			// a submit has finished.
			groupBoxLogin.Enabled          = !submitting;

			groupBoxActions.Enabled        = loggedIn && !submitting;
			groupBoxOptions.Enabled        = loggedIn && !submitting;
			groupBoxInputFile.Enabled      = loggedIn && !submitting;
			// Not tied to submitting, so the Cancel button inside this group stays clickable
			// during a run.
			groupBoxSubmit.Enabled         = loggedIn;

			buttonStartSubmit.Enabled      = loggedIn && !submitting;
			// Cancel is greyed out once it has been requested and is shown only while a
			// submit-style command runs; the handlers that start commands clear cancelSubmit
			// first, which enables it again.
			buttonSubmitCancel.Enabled     = !worker.cancelSubmit;
			buttonSubmitCancel.Visible     = submitting;
			buttonSubmitSaveErrors.Visible = buttonSubmitSaveErrors.Enabled = showRetry && !submitting;
			buttonSubmitResubmit.Visible   = buttonSubmitResubmit.Enabled = showRetry && !submitting;

			checkBoxOptionsProcessFirstOnly.Enabled = loggedIn && !submitting;
			checkBoxOptionsRenameInput.Enabled = loggedIn && !submitting;

			loginStatus.Show ();
			submitStatus.Show ();
		}

		private void Form1_Load (object sender, EventArgs e) {
			//! Set up some values on load
			textBoxInputPath.Text        = Program.inputFileName;
			textBoxLoginName.Text        = Program.userName;
			textBoxLoginPassword.Text    = Program.userPassword;
			textBoxLoginUrl.Text         = Program.serviceURL;
			checkBoxOptionsRenameInput.Checked  = Program.renameInput;
			checkBoxOptionsProcessFirstOnly.Checked = Program.firstRecordOnly;

			//! Update title bar
			this.Text = "Batch Form Submit v" + Reflection.PrettyVersionString (
				System.Reflection.Assembly.GetExecutingAssembly ()
			);
		}

		//! Login Commands

		private void ButtonLogin_Click (object sender, EventArgs e) {
			buttonLogin_Click.Run (sender, e);
		}
		private void ButtonLogin_Click () {
			worker.ButtonLogin_Click (textBoxLoginUrl.Text, textBoxLoginName.Text, textBoxLoginPassword.Text);
		}

		//! Input file handling

		private void ButtonInputBrowse_Click (object sender, EventArgs e) {
			var dialog = new OpenFileDialog ();
			// A cancelled dialog leaves the current path as it was.
			if (dialog.ShowDialog (this) != DialogResult.OK) return;
			textBoxInputPath.Text = dialog.FileName;
		}

		//! Submit commands

		private void ButtonStartSubmit_Click (object sender, EventArgs e) {
			// Clearing the flag before Run means a Cancel left over from an earlier run is not
			// carried into this one.
			worker.cancelSubmit = false;
			buttonStartSubmit_Click.Run (sender, e);
		}
		private void ButtonStartSubmit_Click () {
			worker.ButtonStartSubmit_Click (
				textBoxInputPath.Text,
				checkBoxOptionsProcessFirstOnly.Checked,
				checkBoxOptionsRenameInput.Checked
			);
		}

		private void ButtonSubmitCancel_Click (object sender, EventArgs e) {
			// This only sets the shared flag; the button stays enabled until the next UpdateView
			// reads it.
			worker.cancelSubmit = true;
		}

		//! Submit retry error handling

		private void ButtonSubmitSaveErrors_Click (object sender, EventArgs e) {
			// UpdateView is called here because the early returns in the work method never run the
			// command, so CommandStarting and CommandDone would not show the status it just set.
			ButtonSubmitSaveErrors_ClickWork (sender, e);
			UpdateView ();
		}
		private void ButtonSubmitSaveErrors_ClickWork (object sender, EventArgs e) {
			//! we don't check isSubmitDone here, because this control should
			//! only be accessible after submit is complete, and we lose this
			//! state because of event loops running while the file dialog is
			//! waiting for user input

			//! guard against objects not being set up yet
			if (worker.inputHeader == null) {
				submitStatus.Failure ("Can't save.");
				return;
			}

			//! guard against having no errors
			if (worker.errorLines.Count < 1) {
				submitStatus.Success ("No errors to save.");
				return;
			}

			var saveFileDialog = new SaveFileDialog ();
			// Example: for an input path C:\data\in.csv the dialog suggests "C:\data\in.csv
			// failed.csv".
			saveFileDialog.FileName = worker.inputFilePath + " failed.csv";
			if (saveFileDialog.ShowDialog (this) != DialogResult.OK)
				return;

			//! success, set file name and run command
			failedLinesFileName = saveFileDialog.FileName;
			//! clear old state, so we can have a fresh start
			worker.cancelSubmit = false;
			buttonSubmitSaveErrors_Click.Run (sender, e);
		}

		private void ButtonSubmitSaveErrors_Click () {
			worker.ButtonSubmitSaveErrors_Click (failedLinesFileName);
		}

		private void ButtonSubmitResubmit_Click (object sender, EventArgs e) {
			worker.cancelSubmit = false;
			buttonSubmitResubmit_Click.Run (sender, e);
		}
		private void ButtonSubmitResubmit_Click () {
			worker.ButtonSubmitResubmit_Click ();
		}
	}
}
