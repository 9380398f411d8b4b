/*
 * Keeps a window listing every action process in step with ActionProcess. The constructor fills
 * the table from ActionProcess.Processes, then subscribes to the add, remove, status and progress
 * events. Their handlers only queue AddProcess, RemoveProcess or UpdateProcess onto the UI thread,
 * and those keep Rows matching the panel's rows. Closing the form unsubscribes the same handlers.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DataToolBox
{
    /// <summary>
    /// One row (a ProcessControl) for each action process, added, removed and updated as
    /// ActionProcess reports it. The rows' buttons remove a waiting process or open a process's
    /// details.
    /// </summary>
    public class ProcessList : Form
    {
        private System.Windows.Forms.TableLayoutPanel pnlProcesses;
        private System.Windows.Forms.Button btnClose;
        /// <summary>
        /// Maps each ActionProcess to its ProcessControl row; a process with no row reads as null.
        /// </summary>
        private Hashtable Rows;
        /// <summary>
        /// Kept so FormClosed removes the delegates added in the constructor; OnChanged serves both
        /// the status and the progress event.
        /// </summary>
        private ActionProcess.ProcessQueueEventHandler OnAdded, OnRemoved, OnChanged;

        public ProcessList()
        {
            InitializeComponent();
            Rows = new Hashtable();
            foreach (ActionProcess a in ActionProcess.Processes)
                AddProcess(a);
            OnAdded = new ActionProcess.ProcessQueueEventHandler(ProcessAdded);
            OnRemoved = new ActionProcess.ProcessQueueEventHandler(ProcessRemoved);
            OnChanged = new ActionProcess.ProcessQueueEventHandler(ProcessChanged);
            ActionProcess.OnProcessAdded += OnAdded;
            ActionProcess.OnProcessRemoved += OnRemoved;
            ActionProcess.OnProcessStatusChanged += OnChanged;
            ActionProcess.OnProcessProgressChanged += OnChanged;
        }

        private void InitializeComponent()
        {
            this.pnlProcesses = new System.Windows.Forms.TableLayoutPanel();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlProcesses
            // 
            this.pnlProcesses.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlProcesses.AutoScroll = true;
            this.pnlProcesses.BackColor = System.Drawing.SystemColors.Window;
            this.pnlProcesses.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.pnlProcesses.ColumnCount = 3;
            this.pnlProcesses.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.pnlProcesses.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlProcesses.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.pnlProcesses.Location = new System.Drawing.Point(12, 12);
            this.pnlProcesses.Name = "pnlProcesses";
            this.pnlProcesses.RowCount = 1;
            this.pnlProcesses.Size = new System.Drawing.Size(560, 300);
            this.pnlProcesses.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(441, 320);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(131, 28);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ProcessList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 360);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.pnlProcesses);
            this.Name = "ProcessList";
            this.ShowIcon = false;
            this.Text = "Actions";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ProcessList_FormClosed);
            this.ResumeLayout(false);
        }

        private void AddProcess(ActionProcess a)
        {
            ProcessControl c = new ProcessControl(a);
            c.UpdateControl(a);
            c.AddToPanel(pnlProcesses);
            // The indexer replaces any row already stored for this process instead of throwing.
            Rows[a] = c;
        }

        private void RemoveProcess(ActionProcess a)
        {
            // Hashtable gives null for an unknown key, so removing a process that has no row, or
            // was already removed, does nothing.
            ProcessControl c = (ProcessControl)Rows[a];
            if (c != null)
            {
                c.RemoveFromPanel(pnlProcesses);
                Rows.Remove(a);
            }
        }

        private void UpdateProcess(ActionProcess a)
        {
            ProcessControl c = (ProcessControl)Rows[a];
            if (c != null)
                c.UpdateControl(a);
        }

        #region ActionProcess events, which may come from the processes' threads

        private void ProcessAdded(ActionProcess a)
        {
            // BeginInvoke needs a window handle, so an event arriving before the handle exists is
            // dropped rather than throwing. The call returns at once, and calls posted from one
            // thread run on the UI thread in posted order.
            if (IsHandleCreated)
                BeginInvoke(new ActionProcess.ProcessQueueEventHandler(AddProcess), a);
        }

        private void ProcessRemoved(ActionProcess a)
        {
            if (IsHandleCreated)
                BeginInvoke(new ActionProcess.ProcessQueueEventHandler(RemoveProcess), a);
        }

        private void ProcessChanged(ActionProcess a)
        {
            if (IsHandleCreated)
                BeginInvoke(new ActionProcess.ProcessQueueEventHandler(UpdateProcess), a);
        }

        #endregion

        private void ProcessList_FormClosed(object sender, FormClosedEventArgs e)
        {
            ActionProcess.OnProcessAdded -= OnAdded;
            ActionProcess.OnProcessRemoved -= OnRemoved;
            ActionProcess.OnProcessStatusChanged -= OnChanged;
            ActionProcess.OnProcessProgressChanged -= OnChanged;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
