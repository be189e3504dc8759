namespace Sample.BatchFormSubmit
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.groupBoxLogin = new System.Windows.Forms.GroupBox();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.textBoxLoginUrl = new System.Windows.Forms.TextBox();
            this.textBoxLoginPassword = new System.Windows.Forms.TextBox();
            this.textBoxLoginName = new System.Windows.Forms.TextBox();
            this.labelLoginPassword = new System.Windows.Forms.Label();
            this.labelLoginStatus = new System.Windows.Forms.Label();
            this.labelLoginURL = new System.Windows.Forms.Label();
            this.labelLoginLogin = new System.Windows.Forms.Label();
            this.labelLoginInstructions = new System.Windows.Forms.Label();
            this.groupBoxInputFile = new System.Windows.Forms.GroupBox();
            this.buttonInputBrowse = new System.Windows.Forms.Button();
            this.labelInputInstructions = new System.Windows.Forms.Label();
            this.textBoxInputPath = new System.Windows.Forms.TextBox();
            this.groupBoxActions = new System.Windows.Forms.GroupBox();
            this._comboBoxActionsForms = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.checkBoxOptionsProcessFirstOnly = new System.Windows.Forms.CheckBox();
            this.checkBoxOptionsRenameInput = new System.Windows.Forms.CheckBox();
            this.buttonStartSubmit = new System.Windows.Forms.Button();
            this.labelSubmitStatus = new System.Windows.Forms.Label();
            this._labelSubmitCurrent = new System.Windows.Forms.Label();
            this._progressBarSubmit = new System.Windows.Forms.ProgressBar();
            this._labelSubmitSuccess = new System.Windows.Forms.Label();
            this._labelSubmitFailure = new System.Windows.Forms.Label();
            this.buttonSubmitCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._listBoxSubmitErrors = new System.Windows.Forms.ListBox();
            this.groupBoxSubmit = new System.Windows.Forms.GroupBox();
            this.buttonSubmitSaveErrors = new System.Windows.Forms.Button();
            this.buttonSubmitResubmit = new System.Windows.Forms.Button();
            this.groupBoxLogin.SuspendLayout();
            this.groupBoxInputFile.SuspendLayout();
            this.groupBoxActions.SuspendLayout();
            this.groupBoxOptions.SuspendLayout();
            this.groupBoxSubmit.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxLogin
            // 
            this.groupBoxLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxLogin.Controls.Add(this.buttonLogin);
            this.groupBoxLogin.Controls.Add(this.textBoxLoginUrl);
            this.groupBoxLogin.Controls.Add(this.textBoxLoginPassword);
            this.groupBoxLogin.Controls.Add(this.textBoxLoginName);
            this.groupBoxLogin.Controls.Add(this.labelLoginPassword);
            this.groupBoxLogin.Controls.Add(this.labelLoginStatus);
            this.groupBoxLogin.Controls.Add(this.labelLoginURL);
            this.groupBoxLogin.Controls.Add(this.labelLoginLogin);
            this.groupBoxLogin.Controls.Add(this.labelLoginInstructions);
            this.groupBoxLogin.Location = new System.Drawing.Point(13, 13);
            this.groupBoxLogin.Name = "groupBoxLogin";
            this.groupBoxLogin.Size = new System.Drawing.Size(616, 182);
            this.groupBoxLogin.TabIndex = 0;
            this.groupBoxLogin.TabStop = false;
            this.groupBoxLogin.Text = "Connection Information";
            // 
            // buttonLogin
            // 
            this.buttonLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLogin.Location = new System.Drawing.Point(488, 125);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(118, 23);
            this.buttonLogin.TabIndex = 7;
            this.buttonLogin.Text = "L&ogin";
            this.buttonLogin.UseVisualStyleBackColor = true;
            this.buttonLogin.Click += new System.EventHandler(this.ButtonLogin_Click);
            // 
            // textBoxLoginUrl
            // 
            this.textBoxLoginUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLoginUrl.Location = new System.Drawing.Point(9, 127);
            this.textBoxLoginUrl.Name = "textBoxLoginUrl";
            this.textBoxLoginUrl.Size = new System.Drawing.Size(411, 20);
            this.textBoxLoginUrl.TabIndex = 6;
            // 
            // textBoxLoginPassword
            // 
            this.textBoxLoginPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLoginPassword.Location = new System.Drawing.Point(435, 79);
            this.textBoxLoginPassword.Name = "textBoxLoginPassword";
            this.textBoxLoginPassword.PasswordChar = '*';
            this.textBoxLoginPassword.Size = new System.Drawing.Size(172, 20);
            this.textBoxLoginPassword.TabIndex = 4;
            // 
            // textBoxLoginName
            // 
            this.textBoxLoginName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLoginName.Location = new System.Drawing.Point(9, 79);
            this.textBoxLoginName.Name = "textBoxLoginName";
            this.textBoxLoginName.Size = new System.Drawing.Size(411, 20);
            this.textBoxLoginName.TabIndex = 2;
            // 
            // labelLoginPassword
            // 
            this.labelLoginPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLoginPassword.AutoSize = true;
            this.labelLoginPassword.Location = new System.Drawing.Point(432, 62);
            this.labelLoginPassword.Name = "labelLoginPassword";
            this.labelLoginPassword.Size = new System.Drawing.Size(53, 13);
            this.labelLoginPassword.TabIndex = 3;
            this.labelLoginPassword.Text = "&Password";
            // 
            // labelLoginStatus
            // 
            this.labelLoginStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLoginStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.labelLoginStatus.Location = new System.Drawing.Point(9, 157);
            this.labelLoginStatus.Name = "labelLoginStatus";
            this.labelLoginStatus.Size = new System.Drawing.Size(598, 18);
            this.labelLoginStatus.TabIndex = 5;
            this.labelLoginStatus.Text = "Login Status";
            // 
            // labelLoginURL
            // 
            this.labelLoginURL.AutoSize = true;
            this.labelLoginURL.Location = new System.Drawing.Point(9, 111);
            this.labelLoginURL.Name = "labelLoginURL";
            this.labelLoginURL.Size = new System.Drawing.Size(274, 13);
            this.labelLoginURL.TabIndex = 5;
            this.labelLoginURL.Text = "iService Website &URL (e.g., http://helpdesk.example/)";
            // 
            // labelLoginLogin
            // 
            this.labelLoginLogin.AutoSize = true;
            this.labelLoginLogin.Location = new System.Drawing.Point(9, 62);
            this.labelLoginLogin.Name = "labelLoginLogin";
            this.labelLoginLogin.Size = new System.Drawing.Size(74, 13);
            this.labelLoginLogin.TabIndex = 1;
            this.labelLoginLogin.Text = "iService &Login";
            // 
            // labelLoginInstructions
            // 
            this.labelLoginInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLoginInstructions.Location = new System.Drawing.Point(6, 19);
            this.labelLoginInstructions.Name = "labelLoginInstructions";
            this.labelLoginInstructions.Size = new System.Drawing.Size(604, 32);
            this.labelLoginInstructions.TabIndex = 0;
            this.labelLoginInstructions.Text = "You must connect to your tenant using an existing iService login that has rights t" +
    "o create contacts.  All contacts will be created with the same segment membershi" +
    "p as the agent ID used below.";
            // 
            // groupBoxInputFile
            // 
            this.groupBoxInputFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxInputFile.Controls.Add(this.buttonInputBrowse);
            this.groupBoxInputFile.Controls.Add(this.labelInputInstructions);
            this.groupBoxInputFile.Controls.Add(this.textBoxInputPath);
            this.groupBoxInputFile.Location = new System.Drawing.Point(13, 201);
            this.groupBoxInputFile.Name = "groupBoxInputFile";
            this.groupBoxInputFile.Size = new System.Drawing.Size(616, 84);
            this.groupBoxInputFile.TabIndex = 1;
            this.groupBoxInputFile.TabStop = false;
            this.groupBoxInputFile.Text = "Input File";
            // 
            // buttonInputBrowse
            // 
            this.buttonInputBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInputBrowse.Location = new System.Drawing.Point(488, 49);
            this.buttonInputBrowse.Name = "buttonInputBrowse";
            this.buttonInputBrowse.Size = new System.Drawing.Size(118, 23);
            this.buttonInputBrowse.TabIndex = 10;
            this.buttonInputBrowse.Text = "&Browse";
            this.buttonInputBrowse.UseVisualStyleBackColor = true;
            this.buttonInputBrowse.Click += new System.EventHandler(this.ButtonInputBrowse_Click);
            // 
            // labelInputInstructions
            // 
            this.labelInputInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInputInstructions.Location = new System.Drawing.Point(6, 16);
            this.labelInputInstructions.Name = "labelInputInstructions";
            this.labelInputInstructions.Size = new System.Drawing.Size(604, 32);
            this.labelInputInstructions.TabIndex = 8;
            this.labelInputInstructions.Text = "Enter the &path to the import file or click Browse to select it.\r\nNote: Ensure you" +
    "r inpt file is formatted properly. Please review the iService Batch Utility docu" +
    "mentation.";
            // 
            // textBoxInputPath
            // 
            this.textBoxInputPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxInputPath.Location = new System.Drawing.Point(9, 51);
            this.textBoxInputPath.Name = "textBoxInputPath";
            this.textBoxInputPath.Size = new System.Drawing.Size(473, 20);
            this.textBoxInputPath.TabIndex = 9;
            // 
            // groupBoxActions
            // 
            this.groupBoxActions.Controls.Add(this._comboBoxActionsForms);
            this.groupBoxActions.Controls.Add(this.label1);
            this.groupBoxActions.Location = new System.Drawing.Point(13, 291);
            this.groupBoxActions.Name = "groupBoxActions";
            this.groupBoxActions.Size = new System.Drawing.Size(303, 84);
            this.groupBoxActions.TabIndex = 11;
            this.groupBoxActions.TabStop = false;
            this.groupBoxActions.Text = "Actions";
            // 
            // _comboBoxActionsForms
            // 
            this._comboBoxActionsForms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxActionsForms.FormattingEnabled = true;
            this._comboBoxActionsForms.Location = new System.Drawing.Point(48, 19);
            this._comboBoxActionsForms.Name = "_comboBoxActionsForms";
            this._comboBoxActionsForms.Size = new System.Drawing.Size(231, 21);
            this._comboBoxActionsForms.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "&Form:";
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.Controls.Add(this.checkBoxOptionsProcessFirstOnly);
            this.groupBoxOptions.Controls.Add(this.checkBoxOptionsRenameInput);
            this.groupBoxOptions.Location = new System.Drawing.Point(322, 291);
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.Size = new System.Drawing.Size(307, 84);
            this.groupBoxOptions.TabIndex = 1;
            this.groupBoxOptions.TabStop = false;
            this.groupBoxOptions.Text = "Options";
            // 
            // checkBoxOptionsProcessFirstOnly
            // 
            this.checkBoxOptionsProcessFirstOnly.AutoSize = true;
            this.checkBoxOptionsProcessFirstOnly.Location = new System.Drawing.Point(7, 40);
            this.checkBoxOptionsProcessFirstOnly.Name = "checkBoxOptionsProcessFirstOnly";
            this.checkBoxOptionsProcessFirstOnly.Size = new System.Drawing.Size(143, 17);
            this.checkBoxOptionsProcessFirstOnly.TabIndex = 22;
            this.checkBoxOptionsProcessFirstOnly.Text = "Process 1st Record Only";
            this.checkBoxOptionsProcessFirstOnly.UseVisualStyleBackColor = true;
            // 
            // checkBoxOptionsRenameInput
            // 
            this.checkBoxOptionsRenameInput.AutoSize = true;
            this.checkBoxOptionsRenameInput.Location = new System.Drawing.Point(7, 17);
            this.checkBoxOptionsRenameInput.Name = "checkBoxOptionsRenameInput";
            this.checkBoxOptionsRenameInput.Size = new System.Drawing.Size(192, 17);
            this.checkBoxOptionsRenameInput.TabIndex = 21;
            this.checkBoxOptionsRenameInput.Text = "Rename Input File After Processing";
            this.checkBoxOptionsRenameInput.UseVisualStyleBackColor = true;
            // 
            // buttonStartSubmit
            // 
            this.buttonStartSubmit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStartSubmit.Location = new System.Drawing.Point(488, 19);
            this.buttonStartSubmit.Name = "buttonStartSubmit";
            this.buttonStartSubmit.Size = new System.Drawing.Size(118, 23);
            this.buttonStartSubmit.TabIndex = 31;
            this.buttonStartSubmit.Text = "&Start Submit";
            this.buttonStartSubmit.UseVisualStyleBackColor = true;
            this.buttonStartSubmit.Click += new System.EventHandler(this.ButtonStartSubmit_Click);
            // 
            // labelSubmitStatus
            // 
            this.labelSubmitStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSubmitStatus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.labelSubmitStatus.Location = new System.Drawing.Point(9, 128);
            this.labelSubmitStatus.Name = "labelSubmitStatus";
            this.labelSubmitStatus.Size = new System.Drawing.Size(597, 18);
            this.labelSubmitStatus.TabIndex = 5;
            this.labelSubmitStatus.Text = "Submit Status";
            // 
            // _labelSubmitCurrent
            // 
            this._labelSubmitCurrent.AutoSize = true;
            this._labelSubmitCurrent.Location = new System.Drawing.Point(7, 83);
            this._labelSubmitCurrent.Name = "_labelSubmitCurrent";
            this._labelSubmitCurrent.Size = new System.Drawing.Size(44, 13);
            this._labelSubmitCurrent.TabIndex = 5;
            this._labelSubmitCurrent.Text = "Current:";
            // 
            // _progressBarSubmit
            // 
            this._progressBarSubmit.Location = new System.Drawing.Point(9, 57);
            this._progressBarSubmit.Name = "_progressBarSubmit";
            this._progressBarSubmit.Size = new System.Drawing.Size(597, 23);
            this._progressBarSubmit.TabIndex = 32;
            // 
            // _labelSubmitSuccess
            // 
            this._labelSubmitSuccess.AutoSize = true;
            this._labelSubmitSuccess.Location = new System.Drawing.Point(7, 96);
            this._labelSubmitSuccess.Name = "_labelSubmitSuccess";
            this._labelSubmitSuccess.Size = new System.Drawing.Size(51, 13);
            this._labelSubmitSuccess.TabIndex = 5;
            this._labelSubmitSuccess.Text = "Success:";
            // 
            // _labelSubmitFailure
            // 
            this._labelSubmitFailure.AutoSize = true;
            this._labelSubmitFailure.Location = new System.Drawing.Point(7, 109);
            this._labelSubmitFailure.Name = "_labelSubmitFailure";
            this._labelSubmitFailure.Size = new System.Drawing.Size(41, 13);
            this._labelSubmitFailure.TabIndex = 5;
            this._labelSubmitFailure.Text = "Failure:";
            // 
            // buttonSubmitCancel
            // 
            this.buttonSubmitCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSubmitCancel.Location = new System.Drawing.Point(534, 88);
            this.buttonSubmitCancel.Name = "buttonSubmitCancel";
            this.buttonSubmitCancel.Size = new System.Drawing.Size(72, 23);
            this.buttonSubmitCancel.TabIndex = 33;
            this.buttonSubmitCancel.Text = "&Cancel";
            this.buttonSubmitCancel.UseVisualStyleBackColor = true;
            this.buttonSubmitCancel.Click += new System.EventHandler(this.ButtonSubmitCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 151);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Errors:";
            // 
            // _listBoxSubmitErrors
            // 
            this._listBoxSubmitErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._listBoxSubmitErrors.FormattingEnabled = true;
            this._listBoxSubmitErrors.Location = new System.Drawing.Point(9, 167);
            this._listBoxSubmitErrors.Name = "_listBoxSubmitErrors";
            this._listBoxSubmitErrors.Size = new System.Drawing.Size(597, 95);
            this._listBoxSubmitErrors.TabIndex = 35;
            // 
            // groupBoxSubmit
            // 
            this.groupBoxSubmit.Controls.Add(this.buttonSubmitSaveErrors);
            this.groupBoxSubmit.Controls.Add(this.buttonSubmitResubmit);
            this.groupBoxSubmit.Controls.Add(this._listBoxSubmitErrors);
            this.groupBoxSubmit.Controls.Add(this._progressBarSubmit);
            this.groupBoxSubmit.Controls.Add(this.labelSubmitStatus);
            this.groupBoxSubmit.Controls.Add(this.buttonSubmitCancel);
            this.groupBoxSubmit.Controls.Add(this._labelSubmitCurrent);
            this.groupBoxSubmit.Controls.Add(this.buttonStartSubmit);
            this.groupBoxSubmit.Controls.Add(this._labelSubmitSuccess);
            this.groupBoxSubmit.Controls.Add(this._labelSubmitFailure);
            this.groupBoxSubmit.Controls.Add(this.label2);
            this.groupBoxSubmit.Location = new System.Drawing.Point(13, 381);
            this.groupBoxSubmit.Name = "groupBoxSubmit";
            this.groupBoxSubmit.Size = new System.Drawing.Size(616, 301);
            this.groupBoxSubmit.TabIndex = 13;
            this.groupBoxSubmit.TabStop = false;
            this.groupBoxSubmit.Text = "Submit";
            // 
            // buttonSubmitSaveErrors
            // 
            this.buttonSubmitSaveErrors.Location = new System.Drawing.Point(168, 269);
            this.buttonSubmitSaveErrors.Name = "buttonSubmitSaveErrors";
            this.buttonSubmitSaveErrors.Size = new System.Drawing.Size(135, 23);
            this.buttonSubmitSaveErrors.TabIndex = 37;
            this.buttonSubmitSaveErrors.Text = "Save Failed Lines...";
            this.buttonSubmitSaveErrors.UseVisualStyleBackColor = true;
            this.buttonSubmitSaveErrors.Click += new System.EventHandler(this.ButtonSubmitSaveErrors_Click);
            // 
            // buttonSubmitResubmit
            // 
            this.buttonSubmitResubmit.Location = new System.Drawing.Point(9, 269);
            this.buttonSubmitResubmit.Name = "buttonSubmitResubmit";
            this.buttonSubmitResubmit.Size = new System.Drawing.Size(143, 23);
            this.buttonSubmitResubmit.TabIndex = 36;
            this.buttonSubmitResubmit.Text = "Resubmit Failed Lines";
            this.buttonSubmitResubmit.UseVisualStyleBackColor = true;
            this.buttonSubmitResubmit.Click += new System.EventHandler(this.ButtonSubmitResubmit_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(641, 696);
            this.Controls.Add(this.groupBoxSubmit);
            this.Controls.Add(this.groupBoxOptions);
            this.Controls.Add(this.groupBoxActions);
            this.Controls.Add(this.groupBoxInputFile);
            this.Controls.Add(this.groupBoxLogin);
            this.Name = "Form1";
            this.Text = "iService Batch Form Submission Utility";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBoxLogin.ResumeLayout(false);
            this.groupBoxLogin.PerformLayout();
            this.groupBoxInputFile.ResumeLayout(false);
            this.groupBoxInputFile.PerformLayout();
            this.groupBoxActions.ResumeLayout(false);
            this.groupBoxActions.PerformLayout();
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.groupBoxSubmit.ResumeLayout(false);
            this.groupBoxSubmit.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxLogin;
        private System.Windows.Forms.Label labelLoginInstructions;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.TextBox textBoxLoginUrl;
        private System.Windows.Forms.TextBox textBoxLoginPassword;
        private System.Windows.Forms.TextBox textBoxLoginName;
        private System.Windows.Forms.Label labelLoginPassword;
        private System.Windows.Forms.Label labelLoginURL;
        private System.Windows.Forms.Label labelLoginLogin;
        private System.Windows.Forms.GroupBox groupBoxInputFile;
        private System.Windows.Forms.Label labelInputInstructions;
        private System.Windows.Forms.Button buttonInputBrowse;
        private System.Windows.Forms.TextBox textBoxInputPath;
        private System.Windows.Forms.Label labelLoginStatus;
        private System.Windows.Forms.GroupBox groupBoxActions;
		private System.Windows.Forms.ComboBox _comboBoxActionsForms;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.CheckBox checkBoxOptionsRenameInput;
        private System.Windows.Forms.Button buttonStartSubmit;
        private System.Windows.Forms.CheckBox checkBoxOptionsProcessFirstOnly;
        private System.Windows.Forms.Label labelSubmitStatus;
        private System.Windows.Forms.Label _labelSubmitCurrent;
        private System.Windows.Forms.ProgressBar _progressBarSubmit;
        private System.Windows.Forms.Label _labelSubmitSuccess;
        private System.Windows.Forms.Label _labelSubmitFailure;
        private System.Windows.Forms.Button buttonSubmitCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox _listBoxSubmitErrors;
        private System.Windows.Forms.GroupBox groupBoxSubmit;
        private System.Windows.Forms.Button buttonSubmitSaveErrors;
        private System.Windows.Forms.Button buttonSubmitResubmit;
    }
}
