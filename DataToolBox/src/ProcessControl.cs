/*
 * Builds and maintains the on-screen row for one queued ActionProcess inside a shared three-column
 * TableLayoutPanel: an icon, a detail panel with a title, a progress bar and a time line, and a
 * status panel with a label and a button. The constructor creates the controls from the process's
 * initial state. AddToPanel places them in the panel's last row and records that row, and
 * RemoveFromPanel takes them out again and shifts the later rows up by one. UpdateControl
 * refreshes text, progress and colours from a process according to its ExecutionStatus. The button
 * either removes a still-ready process from the queue or opens its detail form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DataToolBox
{
	class ProcessControl
	{
		/// <summary>
		/// DetailPanel stacks the title, progress bar and time text in three rows; StatusPanel
		/// holds the status label above the button.
		/// </summary>
		TableLayoutPanel DetailPanel,StatusPanel;
		/// <summary>
		/// Row of the host panel this control occupies, set by AddToPanel; RemoveFromPanel relies
		/// on it to know which row's style to drop and which rows to shift.
		/// </summary>
		int RowIndex;
		public Label Status,Title,RemainingTime;
		public ProgressBar Progress;
		public PictureBox Icon;
		public Button myBtn;
		/// <summary>
		/// Process shown here; Btn_Click reads its current status rather than the one last passed
		/// to UpdateControl.
		/// </summary>
		public ActionProcess Act;
		/// <summary>
		/// Only creates and arranges the controls; nothing appears until AddToPanel puts them into
		/// a host panel.
		/// </summary>
		public ProcessControl(ActionProcess a)
		{
			Act = a;

			DetailPanel = new TableLayoutPanel();
			StatusPanel = new TableLayoutPanel();
			Status = new Label();
			Title = new Label();
			Progress = new ProgressBar();
			RemainingTime = new Label();
			RemainingTime.Text = "Computing remaining time...";
			RemainingTime.AutoEllipsis = true;

			Icon = new PictureBox();
			Icon.Padding = new Padding(2);
			Status.Text = ActionProcess.StatusLabel(a.Status);

			myBtn = new Button();
			// The initial label matches the Remove action Btn_Click takes while the status is
			// Ready; UpdateControl relabels it Details... for any other status.
			myBtn.Text = "Remove";
			myBtn.Height = 23; // Mono draws no text on a button 20 high
			myBtn.Width = 80;
			myBtn.Click += new EventHandler(Btn_Click) ;

			DetailPanel.RowCount = 3;
			DetailPanel.ColumnCount = 1;
			DetailPanel.Margin = new Padding(5);
			DetailPanel.Controls.Add(Title,0,0);
			Title.Dock = DockStyle.Fill;
			Title.Text = a.ProcessTitle;
			DetailPanel.Controls.Add(Progress,0,1);
			Progress.Dock = DockStyle.Fill;
			Progress.Value = 0;
			// Permanent actions have no measurable end, so they get an animated marquee instead of
			// a filling bar.
			if(a.ActionToProcess.IsPermanent) {
				Progress.Style = ProgressBarStyle.Marquee;
			}
			else {
				Progress.Style = ProgressBarStyle.Continuous;
			}
			Progress.MarqueeAnimationSpeed = 30;
			// A Maximum of 100 makes Value a percentage; the GlobalProgress that UpdateControl
			// assigns must stay within 0–100 or the ProgressBar setter throws.
			Progress.Maximum = 100;
			DetailPanel.Controls.Add(RemainingTime,0,2);
			RemainingTime.Dock = DockStyle.Fill;

			// Three 20-pixel rows give 60 pixels, which with the 5-pixel margin above and below
			// fills the 70-pixel host row that AddToPanel adds.
			DetailPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100));
			DetailPanel.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
			DetailPanel.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
			DetailPanel.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
			DetailPanel.Dock = DockStyle.Fill;
			
			StatusPanel.RowCount = 2;
			StatusPanel.ColumnCount = 1;
			StatusPanel.Margin = new Padding(5);
			StatusPanel.Controls.Add(Status,0,0);
			Status.Dock = DockStyle.Fill;
			StatusPanel.Controls.Add(myBtn,0,1);

			
		}
		/// <summary>
		/// Progress.Value and the Details... label are set before the branches, so every status
		/// shows the latest GlobalProgress and only Ready switches the button back to Remove.
		/// </summary>
		public void UpdateControl(ActionProcess a)
		{
			Status.Text = ActionProcess.StatusLabel(a.Status);
			Progress.Value = a.GlobalProgress;
			myBtn.Text = "Details...";
		

			if(a.Status == ExecutionStatus.Ready)
			{
				myBtn.Text = "Remove";
				// A ready process with a predecessor shows what it waits on: a Paused or Running
				// predecessor is shown with its start time, any other is reported as not yet
				// started.
				if(a.PreviousProcess != null) {
					if(a.PreviousProcess.Status == ExecutionStatus.Paused || a.PreviousProcess.Status == ExecutionStatus.Running) {
						RemainingTime.Text = String.Format("Waiting for action \"{0}\" started at {1} to complete",a.PreviousProcess.ActionToProcess.Description,a.PreviousProcess.StartTime.ToString());
					}
					else {
						RemainingTime.Text = String.Format("Waiting for action \"{0}\" - not yet started - to complete",a.PreviousProcess.ActionToProcess.Description,a.PreviousProcess.StartTime.ToString());	
					}
				}
			}
			else if(a.Status == ExecutionStatus.Completed)
			{
				// Only the Hours, Minutes and Seconds components are printed, so a run of 26 hours
				// shows as 02h 00m 00s.
				TimeSpan T = a.EndTime.Subtract(a.StartTime);
	 
				RemainingTime.Text = String.Format("Ended at {0} after {1:00}h {2:00}m {3:00}s of execution.",a.EndTime.ToString(),T.Hours,T.Minutes,T.Seconds);
				// Blocks ends the marquee animation of a permanent action, whose bar is then
				// filled to 100.
				Progress.Style = ProgressBarStyle.Blocks;
				if(a.ActionToProcess.IsPermanent) {
					Progress.Value = 100;
				}
			}
			else if(a.Status == ExecutionStatus.Failed)
			{
				TimeSpan T;
				// DateTime(0) is the minimum date, so a StartTime not above it means the process
				// never started and no duration is computed.
				DateTime Empty = new DateTime(0);
				if(a.StartTime > Empty) {
					T = a.EndTime.Subtract(a.StartTime);
					RemainingTime.Text = String.Format("Failed at {0} after {1:00}h {2:00}m {3:00}s of execution.",a.EndTime.ToString(),T.Hours,T.Minutes,T.Seconds);
				}
				else {
					RemainingTime.Text = "Failed during initialization. Did not run.";
				}
				Progress.Style = ProgressBarStyle.Blocks;
				Progress.ForeColor = System.Drawing.Color.Red;
			}
			else if(a.Status == ExecutionStatus.Cancelled)
			{
				TimeSpan T;
				DateTime Empty = new DateTime(0);
				if(a.StartTime > Empty) {
					T = a.EndTime.Subtract(a.StartTime);
					RemainingTime.Text = String.Format("Cancelled at {0} after {1:00}h {2:00}m {3:00}s of execution.",a.EndTime.ToString(),T.Hours,T.Minutes,T.Seconds);
				}
				else {
					RemainingTime.Text = "Cancelled during initialization. Did not run.";
				}
				Progress.Style = ProgressBarStyle.Blocks;
				Progress.ForeColor = System.Drawing.Color.Red;
			
			}
			else if(a.Status == ExecutionStatus.NotRun) {
				RemainingTime.Visible = false;
			}
			
			else 
			{
				// Any remaining status shows a live time line: a permanent action labels
				// a.RemainingTime as running time, any other shows it as the estimate next to the
				// current percentage.
				if(a.ActionToProcess.IsPermanent) {
					RemainingTime.Text = String.Format("Running time : {0:00}:{1:00}:{2:00}",a.RemainingTime.Hours,a.RemainingTime.Minutes,a.RemainingTime.Seconds,Progress.Value);
				
				}
				else {
					RemainingTime.Text = String.Format("Progress is {3}%. Estimated remaining time : {0:00}:{1:00}:{2:00}",a.RemainingTime.Hours,a.RemainingTime.Minutes,a.RemainingTime.Seconds,Progress.Value);
				
				}
				RemainingTime.Visible = true;
				// Green replaces the red that a Failed or Cancelled update may have set earlier.
				Progress.ForeColor = System.Drawing.Color.Green;

			}
		}
		#region Event Handling
		/// <summary>
		/// A Ready process is removed from the queue; for any other status one ProcessDetail form
		/// per process is created on the first click and stored on Act, then made visible and
		/// focused on later clicks.
		/// </summary>
		public void Btn_Click(object sender, EventArgs e)
		{
			if(Act.Status == ExecutionStatus.Ready) {
				ActionProcess.RemoveFromQueue(Act);
			}
			else if (Act.myForm == null)
			{
				Act.myForm = new ProcessDetail(Act);
				Act.myForm.Show();	    
			}
			else
			{
				Act.myForm.Visible = true;
				Act.myForm.Focus();
			}
		}
		#endregion
		
		/// <summary>
		/// Add Control to TableLayoutPanel
		/// </summary>
		/// <param name="pnl">TableLayoutPanel</param>
		public void AddToPanel(TableLayoutPanel pnl)
		{
			// Uses the panel's last row (RowCount - 1) as the slot, then adds a fresh 70-pixel row
			// for the next call; for example with RowCount 1 the controls land in row 0 and
			// RowCount becomes 2.
			pnl.SuspendLayout();
    
			RowIndex = pnl.RowCount - 1;
    
			pnl.Controls.Add(Icon, 0, RowIndex); 
    
			pnl.Controls.Add(DetailPanel, 1, RowIndex);
			pnl.Controls.Add(StatusPanel,2,RowIndex);
    
			// add one new row
			pnl.RowCount++;
			pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 70));
    
			pnl.ResumeLayout();
		}

		/// <summary>
		/// Remove Control from TableLayoutPanel
		/// </summary>
		/// <param name="pnl">TableLayoutPanel</param>
		public void RemoveFromPanel(TableLayoutPanel pnl)
		{
			pnl.SuspendLayout();

			pnl.Controls.Remove(Icon);
			pnl.Controls.Remove(DetailPanel);
			pnl.Controls.Remove(StatusPanel);
			// Controls below the removed row move up one so the rows stay contiguous, e.g. with
			// this control at row 1 a control at row 3 moves to row 2.
			foreach (Control C in pnl.Controls) 
			{
				int Row = pnl.GetRow(C);
				if (Row > RowIndex)
					pnl.SetRow(C, Row - 1);
			}
			// The removed row's style is dropped so the remaining row heights stay aligned with
			// their rows.
			pnl.RowStyles.RemoveAt(RowIndex);

			// remove one row
			pnl.RowCount--;
			pnl.Refresh();
			pnl.ResumeLayout();
		}
	}
}
