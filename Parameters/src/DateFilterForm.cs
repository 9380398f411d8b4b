/*
 * Dialog that edits a DateFilterArgs object in place, as its siblings BaseFilterForm,
 * NumericFilterForm, BooleanFilterForm and EnumFilterForm do with theirs. The constructor copies the
 * mode, bounds, inversion, number of days and range into the controls; the Filter button writes them
 * back into that same object and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Parameters
{
  /// <summary>
  /// Form to edit a date filter.
  /// </summary>
  public class DateFilterForm : Form
  {
    private ComboBox cmbMode;
    private CheckBox chkWithBounds;
    private CheckBox chkInverted;
    private NumericUpDown numDays;
    private DateTimePicker dtStart;
    private DateTimePicker dtEnd;
    private Label label1;
    private Label label2;
    private Button btnOK;
    private Button btnCancel;
    /// <summary>
    /// The caller's object, changed in place only when Filter is clicked; Cancel leaves it as it
    /// was.
    /// </summary>
    private DateFilterArgs myFilter;

    public DateFilterForm(DateFilterArgs filter)
    {
      myFilter = filter;

      InitializeComponent();

      // the combo lists the modes in the order of DateFilterMode
      cmbMode.SelectedIndex = (int)filter.Mode;
      chkWithBounds.Checked = filter.WithBounds;
      chkInverted.Checked = filter.Inverted;
      // NumericUpDown throws if the value falls outside 0 to 36500, so NbLastDays must lie in that
      // range.
      numDays.Value = filter.NbLastDays;
      // DateTimePicker also throws for dates outside its MinDate and MaxDate.
      dtStart.Value = filter.RangeStart;
      dtEnd.Value = filter.RangeEnd;
    }

    private void InitializeComponent()
    {
      this.cmbMode = new System.Windows.Forms.ComboBox();
      this.chkWithBounds = new System.Windows.Forms.CheckBox();
      this.chkInverted = new System.Windows.Forms.CheckBox();
      this.numDays = new System.Windows.Forms.NumericUpDown();
      this.dtStart = new System.Windows.Forms.DateTimePicker();
      this.dtEnd = new System.Windows.Forms.DateTimePicker();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // cmbMode
      // 
      this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbMode.Items.AddRange(new object[] {
        "Tomorrow", "Today", "Yesterday", "Next week", "This week", "Last week",
        "Next month", "This month", "Last month", "Next year", "This year", "Last year",
        "In range", "In the next days", "In the last days", "Any date (no filtering)"});
      this.cmbMode.Location = new System.Drawing.Point(12, 12);
      this.cmbMode.Name = "cmbMode";
      this.cmbMode.Size = new System.Drawing.Size(200, 21);
      this.cmbMode.TabIndex = 0;
      // 
      // chkInverted
      // 
      this.chkInverted.AutoSize = true;
      this.chkInverted.Location = new System.Drawing.Point(12, 39);
      this.chkInverted.Name = "chkInverted";
      this.chkInverted.Size = new System.Drawing.Size(100, 17);
      this.chkInverted.TabIndex = 1;
      this.chkInverted.Text = "Invert the filter";
      this.chkInverted.UseVisualStyleBackColor = true;
      // 
      // numDays
      // 
      this.numDays.Location = new System.Drawing.Point(12, 62);
      this.numDays.Maximum = new decimal(36500);
      this.numDays.Name = "numDays";
      this.numDays.Size = new System.Drawing.Size(60, 20);
      this.numDays.TabIndex = 2;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(78, 64);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(134, 17);
      this.label1.TabIndex = 3;
      this.label1.Text = "days (next/last days)";
      // 
      // dtStart
      // 
      this.dtStart.Location = new System.Drawing.Point(12, 88);
      this.dtStart.Name = "dtStart";
      this.dtStart.Size = new System.Drawing.Size(200, 20);
      this.dtStart.TabIndex = 4;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(12, 111);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(200, 17);
      this.label2.TabIndex = 5;
      this.label2.Text = "to";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // dtEnd
      // 
      this.dtEnd.Location = new System.Drawing.Point(12, 131);
      this.dtEnd.Name = "dtEnd";
      this.dtEnd.Size = new System.Drawing.Size(200, 20);
      this.dtEnd.TabIndex = 6;
      // 
      // chkWithBounds
      // 
      this.chkWithBounds.AutoSize = true;
      this.chkWithBounds.Location = new System.Drawing.Point(12, 157);
      this.chkWithBounds.Name = "chkWithBounds";
      this.chkWithBounds.Size = new System.Drawing.Size(124, 17);
      this.chkWithBounds.TabIndex = 7;
      this.chkWithBounds.Text = "Including boundaries";
      this.chkWithBounds.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(224, 12);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(56, 20);
      this.btnOK.TabIndex = 8;
      this.btnOK.Text = "Filter";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(224, 38);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(56, 20);
      this.btnCancel.TabIndex = 9;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // DateFilterForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(292, 200);
      this.ControlBox = false;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.chkWithBounds);
      this.Controls.Add(this.dtEnd);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.dtStart);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.numDays);
      this.Controls.Add(this.chkInverted);
      this.Controls.Add(this.cmbMode);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DateFilterForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Date filter";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void btnOK_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      // Every field is written back whatever the mode, so the day count and range values are kept
      // even when the chosen mode does not use them.
      myFilter.Mode = (DateFilterMode)cmbMode.SelectedIndex;
      myFilter.WithBounds = chkWithBounds.Checked;
      myFilter.Inverted = chkInverted.Checked;
      myFilter.NbLastDays = (int)numDays.Value;
      myFilter.RangeStart = dtStart.Value;
      myFilter.RangeEnd = dtEnd.Value;
      this.Close();
    }
  }
}
