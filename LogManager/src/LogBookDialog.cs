/*
 * Lets the user create a new logbook or edit an existing one, then hands the result to the owner
 * form, which is cast to ILogBookEnvironment and so must implement it. The constructor that takes
 * a logbook fills the form from it. The Shown handler loads the action and logger lists from the
 * owner. btnCreate_Click writes the form's values back into a LogBook and passes it to the owner's
 * DisplayLogbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LogManager
{
    public partial class LogBookDialog : Form
    {
        /// <summary>
        /// Null when creating; otherwise the logbook being edited, which btnCreate_Click changes in
        /// place instead of building a new one.
        /// </summary>
        private LogBook EditLogbook;
        
        public LogBookDialog(LogBook lgb)
            : base()
        {
            try
            {
                InitializeComponent();
                EditLogbook = null;
                if (lgb != null)
                {
                    this.Text="Edit a logbook";
                    this.btnCreate.Text ="Save";
                    this.fldName.Text = lgb.Name;
                    // The name is locked in edit mode because the empty-name and duplicate-name
                    // checks in btnCreate_Click run only for new logbooks.
                    this.fldName.Enabled = false;
                    // Each box is checked when its ErrorLevel bit is set in the Levels mask; for
                    // example, a mask holding only the Error and Info bits checks just those two
                    // boxes.
                    this.chkError.Checked = (lgb.Levels & (int)ErrorLevel.Error) != 0;
                    this.chkWarning.Checked = (lgb.Levels & (int)ErrorLevel.Warning) != 0;
                    this.chkInfo.Checked = (lgb.Levels & (int)ErrorLevel.Info) != 0;
                    this.chkQuestion.Checked = (lgb.Levels & (int)ErrorLevel.Question) != 0;
                    this.chkConf.Checked = (lgb.Levels & (int)ErrorLevel.Confirmation) != 0;
                    if (lgb.DirectToDisk)
                    {
                        this.chkDirectToDisk.Checked = true;
                        this.fldFile.Text = lgb.LogFile;
                    }
                    EditLogbook = lgb;
                }
            }
            catch
            {
                // Disposing before rethrowing releases whatever InitializeComponent had already
                // created when it failed.
                this.Dispose();
                throw;
            }
        }
        
        public LogBookDialog()
            : base()
        {
            try
            {
                InitializeComponent();
                EditLogbook = null;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }
        
        private void btnCreate_Click(object sender, EventArgs e)
        {
            LogBook lgb = null;
            // The cast throws if Owner is null or does not implement ILogBookEnvironment, so the
            // dialog has to be shown with such an owner.
            ILogBookEnvironment env = (ILogBookEnvironment)this.Owner;
            if (EditLogbook != null)
            {
                lgb = EditLogbook;
            }
            else
            {
                lgb = new LogBook();
                lgb.Activate();
                lgb.Name= this.fldName.Text;
                // On an empty or duplicate name the method returns early, so the dialog stays open
                // for the user to correct the name.
                if (string.IsNullOrEmpty(lgb.Name))
                {
                    MessageBox.Show("Please name your logbook !", "Logbook", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                else if (env.IsLogbookPresent(lgb.Name))
                {
                    MessageBox.Show("This name is already used! Please choose another name.", "Logbook", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            // Levels is rebuilt from zero so that unchecked boxes clear bits an edited logbook
            // already had; with every box unchecked it stays 0.
            lgb.Levels = 0;
            if (this.chkError.Checked)
                lgb.Levels |= (int)ErrorLevel.Error;
            if (this.chkWarning.Checked)
                lgb.Levels |= (int)ErrorLevel.Warning;
            if (this.chkInfo.Checked)
                lgb.Levels |= (int)ErrorLevel.Info;
            if (this.chkQuestion.Checked)
                lgb.Levels |= (int)ErrorLevel.Question;
            if (this.chkConf.Checked)
                lgb.Levels |= (int)ErrorLevel.Confirmation;
            // Detaching first means that unchecking the option on an edited logbook stops its file
            // output. The path in fldFile is passed on without any check here.
            lgb.DetachFromFile();
            if (this.chkDirectToDisk.Checked)
            {
                lgb.AttachToFile(this.fldFile.Text);
            }
            // The combo Text is used, so typed values not in the list are accepted as well.
            lgb.ActionName=this.cmbAction.Text;
            lgb.Logger = this.cmbLogger.Text;
            if (this.chkFillWithMess.Checked)
            {
                // These calls run only when the fill option is checked, and only after the filters
                // above are set, so those filters are already in place.
                lgb.Reset();
                lgb.GetAllMessages(0);
            }
            env.DisplayLogbook(lgb);
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void LogBookDialog_Shown(object sender, EventArgs e)
        {
            int index=0;
            ILogBookEnvironment env = (ILogBookEnvironment)this.Owner;
            // The lists are filled here rather than in the constructor because Owner is only set
            // once the dialog is shown with an owner.
            this.cmbAction.Items.AddRange(env.GetActionListItems().ToArray());
            this.cmbLogger.Items.AddRange(env.GetLoggerListItems().ToArray());
            if (EditLogbook != null)
            {
                index = this.cmbAction.Items.IndexOf(EditLogbook.ActionName);
                // IndexOf returns -1 when the saved value is not in the list, and the selection is
                // then left unchanged.
                if (index >= 0)
                {
                    this.cmbAction.SelectedIndex = index;
                }
                index = this.cmbLogger.Items.IndexOf(EditLogbook.Logger);
                if (index >= 0)
                {
                    this.cmbLogger.SelectedIndex = index;
                }
            }
        }

        private void btnSelectFile_Click(object sender, EventArgs e)
        {
            DialogResult rep;
            // The save dialog opens on the current path. Choosing OK also ticks the direct-to-disk
            // box, while cancelling leaves both the path and the box unchanged.
            this.saveDlg.FileName = this.fldFile.Text;
            rep = this.saveDlg.ShowDialog();
            if (rep == DialogResult.OK)
            {
                this.fldFile.Text = this.saveDlg.FileName;
                this.chkDirectToDisk.Checked = true;
            }
        }
    }
}
