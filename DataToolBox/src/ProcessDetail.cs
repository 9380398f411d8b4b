/*
 * Shows one ActionProcess's title, status, progress and a row for each step, with buttons to
 * pause, resume or stop it. The constructor subscribes to the static status and progress events of
 * ActionProcess. Each event for this process is marshalled to the UI thread, where UpdateDetails
 * rebuilds the display from the process's current state. A user close only hides the form; the
 * subscriptions are removed only when it is really closed.
 */
using System;
using System.Windows.Forms;

namespace DataToolBox
{
    /// <summary>
    /// The details of one action process: its progress, its steps, and the buttons to
    /// suspend, resume or stop it. Closing it only hides it; its process shows it again.
    /// </summary>
    public class ProcessDetail : Form
    {
        public delegate void FocusHandler();

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ProgressBar Progress;
        private System.Windows.Forms.ListView lstSteps;
        private System.Windows.Forms.ColumnHeader colStep;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colProgress;
        private System.Windows.Forms.Button btnPause;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnClose;
        private ActionProcess Act;
        /// <summary>
        /// Kept in a field so that the same delegate instance can be removed from the static events
        /// in FormClosed.
        /// </summary>
        private ActionProcess.ProcessQueueEventHandler OnProcessChanged;

        public ProcessDetail(ActionProcess a)
        {
            InitializeComponent();
            Act = a;
            this.Text = a.ActionToProcess.Description;
            btnPause.Visible = a.ActionToProcess.IsSuspensible;
            btnStop.Visible = a.ActionToProcess.IsCancelable;
            OnProcessChanged = new ActionProcess.ProcessQueueEventHandler(ProcessChanged);
            // These events are static and fire for every process; ProcessChanged drops the ones
            // that are not for Act.
            ActionProcess.OnProcessStatusChanged += OnProcessChanged;
            ActionProcess.OnProcessProgressChanged += OnProcessChanged;
            UpdateDetails();
        }

        /// <summary>
        /// Brings the window of the process to the front
        /// </summary>
        public void ShowDetails()
        {
            UpdateDetails();
            this.Visible = true;
            this.Activate();
        }

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.Progress = new System.Windows.Forms.ProgressBar();
            this.lstSteps = new System.Windows.Forms.ListView();
            this.colStep = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colProgress = new System.Windows.Forms.ColumnHeader();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(9, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(410, 18);
            // 
            // Progress
            // 
            this.Progress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Progress.Location = new System.Drawing.Point(9, 30);
            this.Progress.Maximum = 100;
            this.Progress.Name = "Progress";
            this.Progress.Size = new System.Drawing.Size(410, 20);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.Location = new System.Drawing.Point(9, 55);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(410, 18);
            // 
            // lstSteps
            // 
            this.lstSteps.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lstSteps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colStep,
                this.colStatus,
                this.colProgress});
            this.lstSteps.FullRowSelect = true;
            this.lstSteps.GridLines = true;
            this.lstSteps.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstSteps.Location = new System.Drawing.Point(9, 78);
            this.lstSteps.Name = "lstSteps";
            this.lstSteps.Size = new System.Drawing.Size(410, 150);
            this.lstSteps.TabIndex = 0;
            this.lstSteps.UseCompatibleStateImageBehavior = false;
            this.lstSteps.View = System.Windows.Forms.View.Details;
            // 
            // colStep
            // 
            this.colStep.Text = "Step";
            this.colStep.Width = 220;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 100;
            // 
            // colProgress
            // 
            this.colProgress.Text = "Progress";
            this.colProgress.Width = 70;
            // 
            // btnPause
            // 
            this.btnPause.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnPause.Location = new System.Drawing.Point(9, 236);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(90, 25);
            this.btnPause.TabIndex = 1;
            this.btnPause.Text = "Pause";
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnStop
            // 
            this.btnStop.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnStop.Location = new System.Drawing.Point(105, 236);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(90, 25);
            this.btnStop.TabIndex = 2;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(329, 236);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(90, 25);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ProcessDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(428, 270);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lstSteps);
            this.Controls.Add(this.btnPause);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnClose);
            this.Name = "ProcessDetail";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProcessDetail_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ProcessDetail_FormClosed);
            this.ResumeLayout(false);
        }

        private void UpdateDetails()
        {
            ListViewItem li;

            lblTitle.Text = Act.DataContext != null ? Act.ProcessTitle : Act.ActionToProcess.Description;
            lblStatus.Text = ActionProcess.StatusLabel(Act.Status);
            // The ProgressBar rejects values outside 0 to 100, so the value is clamped: 130 shows
            // as 100 and -5 as 0.
            Progress.Value = Math.Max(0, Math.Min(100, Act.GlobalProgress));
            btnPause.Text = (Act.Status == ExecutionStatus.Paused) ? "Resume" : "Pause";
            // Pause and Stop only make sense while the process runs or is paused.
            btnPause.Enabled = btnStop.Enabled = (Act.Status == ExecutionStatus.Running || Act.Status == ExecutionStatus.Paused);
            lstSteps.BeginUpdate();
            // The list is rebuilt from scratch on every update instead of being patched.
            lstSteps.Items.Clear();
            foreach (Step s in Act.Steps)
            {
                li = new ListViewItem(s.Name);
                li.SubItems.Add(ActionProcess.StatusLabel(s.Status));
                li.SubItems.Add(s.GetProgressValue().ToString() + "%");
                lstSteps.Items.Add(li);
            }
            lstSteps.EndUpdate();
        }

        // Process events may come from the worker thread of the process
        private void ProcessChanged(ActionProcess a)
        {
            // BeginInvoke needs a window handle; events that arrive before the handle exists are
            // ignored, and the next UpdateDetails call shows the current state.
            if (a == Act && IsHandleCreated)
                BeginInvoke(new FocusHandler(UpdateDetails));
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            if (Act.Status == ExecutionStatus.Paused)
                Act.Resume();
            else
                Act.Pause();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Act.Stop();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        private void ProcessDetail_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is turned into hiding. Other reasons, such as application exit,
            // let the form close, and FormClosed then unsubscribes.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
            }
        }

        private void ProcessDetail_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Without this, the static events would keep referencing this closed form.
            ActionProcess.OnProcessStatusChanged -= OnProcessChanged;
            ActionProcess.OnProcessProgressChanged -= OnProcessChanged;
        }
    }
}
