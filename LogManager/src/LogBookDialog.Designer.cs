namespace LogManager
{
    partial class LogBookDialog
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grpEvents = new System.Windows.Forms.GroupBox();
            this.chkQuestion = new System.Windows.Forms.CheckBox();
            this.chkConf = new System.Windows.Forms.CheckBox();
            this.chkInfo = new System.Windows.Forms.CheckBox();
            this.chkWarning = new System.Windows.Forms.CheckBox();
            this.chkError = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbLogger = new System.Windows.Forms.ComboBox();
            this.cmbAction = new System.Windows.Forms.ComboBox();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkFillWithMess = new System.Windows.Forms.CheckBox();
            this.btnSelectFile = new System.Windows.Forms.Button();
            this.fldFile = new System.Windows.Forms.TextBox();
            this.chkDirectToDisk = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.fldName = new System.Windows.Forms.TextBox();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.grpEvents.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpEvents
            // 
            this.grpEvents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpEvents.AutoSize = true;
            this.grpEvents.Controls.Add(this.chkQuestion);
            this.grpEvents.Controls.Add(this.chkConf);
            this.grpEvents.Controls.Add(this.chkInfo);
            this.grpEvents.Controls.Add(this.chkWarning);
            this.grpEvents.Controls.Add(this.chkError);
            this.grpEvents.Location = new System.Drawing.Point(12, 37);
            this.grpEvents.Name = "grpEvents";
            this.grpEvents.Size = new System.Drawing.Size(300, 101);
            this.grpEvents.TabIndex = 0;
            this.grpEvents.TabStop = false;
            this.grpEvents.Text = "Events to capture";
            // 
            // chkQuestion
            // 
            this.chkQuestion.AutoSize = true;
            this.chkQuestion.Checked = true;
            this.chkQuestion.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkQuestion.Location = new System.Drawing.Point(136, 42);
            this.chkQuestion.Name = "chkQuestion";
            this.chkQuestion.Size = new System.Drawing.Size(73, 17);
            this.chkQuestion.TabIndex = 4;
            this.chkQuestion.Text = "Questions";
            this.chkQuestion.UseVisualStyleBackColor = true;
            // 
            // chkConf
            // 
            this.chkConf.AutoSize = true;
            this.chkConf.Checked = true;
            this.chkConf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConf.Location = new System.Drawing.Point(136, 19);
            this.chkConf.Name = "chkConf";
            this.chkConf.Size = new System.Drawing.Size(89, 17);
            this.chkConf.TabIndex = 3;
            this.chkConf.Text = "Confirmations";
            this.chkConf.UseVisualStyleBackColor = true;
            // 
            // chkInfo
            // 
            this.chkInfo.AutoSize = true;
            this.chkInfo.Checked = true;
            this.chkInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkInfo.Location = new System.Drawing.Point(6, 65);
            this.chkInfo.Name = "chkInfo";
            this.chkInfo.Size = new System.Drawing.Size(83, 17);
            this.chkInfo.TabIndex = 2;
            this.chkInfo.Text = "Informations";
            this.chkInfo.UseVisualStyleBackColor = true;
            // 
            // chkWarning
            // 
            this.chkWarning.AutoSize = true;
            this.chkWarning.Checked = true;
            this.chkWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWarning.Location = new System.Drawing.Point(6, 42);
            this.chkWarning.Name = "chkWarning";
            this.chkWarning.Size = new System.Drawing.Size(71, 17);
            this.chkWarning.TabIndex = 1;
            this.chkWarning.Text = "Warnings";
            this.chkWarning.UseVisualStyleBackColor = true;
            // 
            // chkError
            // 
            this.chkError.AutoSize = true;
            this.chkError.Checked = true;
            this.chkError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkError.Location = new System.Drawing.Point(6, 19);
            this.chkError.Name = "chkError";
            this.chkError.Size = new System.Drawing.Size(53, 17);
            this.chkError.TabIndex = 0;
            this.chkError.Text = "Errors";
            this.chkError.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 141);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(263, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Capture only messages produced by (blank means all):";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 189);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(296, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Capture only messages produced during the following action :";
            // 
            // cmbLogger
            // 
            this.cmbLogger.FormattingEnabled = true;
            this.cmbLogger.Location = new System.Drawing.Point(12, 157);
            this.cmbLogger.Name = "cmbLogger";
            this.cmbLogger.Size = new System.Drawing.Size(300, 21);
            this.cmbLogger.TabIndex = 3;
            // 
            // cmbAction
            // 
            this.cmbAction.FormattingEnabled = true;
            this.cmbAction.Location = new System.Drawing.Point(12, 205);
            this.cmbAction.Name = "cmbAction";
            this.cmbAction.Size = new System.Drawing.Size(300, 21);
            this.cmbAction.TabIndex = 4;
            // 
            // btnCreate
            // 
            this.btnCreate.Location = new System.Drawing.Point(62, 362);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(122, 27);
            this.btnCreate.TabIndex = 5;
            this.btnCreate.Text = "Create logbook";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCancel.Location = new System.Drawing.Point(190, 362);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(122, 27);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.chkFillWithMess);
            this.grpOptions.Controls.Add(this.btnSelectFile);
            this.grpOptions.Controls.Add(this.fldFile);
            this.grpOptions.Controls.Add(this.chkDirectToDisk);
            this.grpOptions.Location = new System.Drawing.Point(12, 243);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(300, 111);
            this.grpOptions.TabIndex = 7;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = "Options";
            // 
            // chkFillWithMess
            // 
            this.chkFillWithMess.AutoSize = true;
            this.chkFillWithMess.Location = new System.Drawing.Point(6, 68);
            this.chkFillWithMess.Name = "chkFillWithMess";
            this.chkFillWithMess.Size = new System.Drawing.Size(276, 30);
            this.chkFillWithMess.TabIndex = 3;
            this.chkFillWithMess.Text = "Initialize the logbook with all the previously generated\r\nmessages matching these filters.";
            this.chkFillWithMess.UseVisualStyleBackColor = true;
            // 
            // btnSelectFile
            // 
            this.btnSelectFile.Location = new System.Drawing.Point(248, 42);
            this.btnSelectFile.Name = "btnSelectFile";
            this.btnSelectFile.Size = new System.Drawing.Size(44, 19);
            this.btnSelectFile.TabIndex = 2;
            this.btnSelectFile.Text = "...";
            this.btnSelectFile.UseVisualStyleBackColor = true;
            this.btnSelectFile.Click += new System.EventHandler(this.btnSelectFile_Click);
            // 
            // fldFile
            // 
            this.fldFile.Location = new System.Drawing.Point(6, 42);
            this.fldFile.Name = "fldFile";
            this.fldFile.Size = new System.Drawing.Size(236, 20);
            this.fldFile.TabIndex = 1;
            // 
            // chkDirectToDisk
            // 
            this.chkDirectToDisk.AutoSize = true;
            this.chkDirectToDisk.Location = new System.Drawing.Point(6, 19);
            this.chkDirectToDisk.Name = "chkDirectToDisk";
            this.chkDirectToDisk.Size = new System.Drawing.Size(190, 17);
            this.chkDirectToDisk.TabIndex = 0;
            this.chkDirectToDisk.Text = "Save messages directly to this file :";
            this.chkDirectToDisk.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(9, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Logbook name :";
            // 
            // fldName
            // 
            this.fldName.Location = new System.Drawing.Point(113, 6);
            this.fldName.Name = "fldName";
            this.fldName.Size = new System.Drawing.Size(198, 20);
            this.fldName.TabIndex = 9;
            // 
            // saveDlg
            // 
            this.saveDlg.DefaultExt = "xlg";
            this.saveDlg.Filter = "Xml Log file (*.xlg)|*.xlg|Text Log file (*.log)|*.log|All files (*.*)|*.*";
            this.saveDlg.Title = "Save messages directly to a file...";
            // 
            // LogBookDialog
            // 
            this.AcceptButton = this.btnCreate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 401);
            this.Controls.Add(this.fldName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.cmbAction);
            this.Controls.Add(this.cmbLogger);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grpEvents);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogBookDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create a new logbook";
            this.Shown += new System.EventHandler(this.LogBookDialog_Shown);
            this.grpEvents.ResumeLayout(false);
            this.grpEvents.PerformLayout();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox grpEvents;
        private System.Windows.Forms.CheckBox chkInfo;
        private System.Windows.Forms.CheckBox chkWarning;
        private System.Windows.Forms.CheckBox chkError;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbLogger;
        private System.Windows.Forms.ComboBox cmbAction;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.CheckBox chkFillWithMess;
        private System.Windows.Forms.Button btnSelectFile;
        private System.Windows.Forms.TextBox fldFile;
        private System.Windows.Forms.CheckBox chkDirectToDisk;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox fldName;
        private System.Windows.Forms.SaveFileDialog saveDlg;
        private System.Windows.Forms.CheckBox chkQuestion;
        private System.Windows.Forms.CheckBox chkConf;
    }
}
