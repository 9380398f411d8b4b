/*
 * Filters strings by numeric range and sorts numeric strings. NumericFilter keeps every setting in
 * a NumericFilterArgs object and shares it with a lazily built NumericFilterForm. When Filter is
 * pressed, the form writes into that same object, so IsMatch sees the new mode and range at once.
 * GetTypeOptions loads the "mini", "maxi" and "step" strings into the args, and the form hands
 * them back to its two NumericInput editors under the same keys. NumericSorter orders strings as
 * decimals using "." as separator and places unparseable strings before numbers.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Parameters
{
  /// <summary>
  /// Filter on numeric values.
  /// </summary>
  public class NumericFilter : IFilter
  {
    /// <summary>
    /// The form edits this exact instance, so replacing it must also drop the cached form.
    /// </summary>
    private NumericFilterArgs myParams;
    /// <summary>
    /// Built on first read of Form; reset to null when Args is replaced.
    /// </summary>
    private NumericFilterForm myForm;
    private DataToolTypes myType;

    /// <summary>
    /// New args start Deactivated, so IsMatch accepts every value until a mode is chosen.
    /// </summary>
    public NumericFilter(DataToolTypes type)
    {
      myType = type;
      myParams = new NumericFilterArgs();
      myForm = null;

    }


    /// <summary>
    /// Minimum, Maximum and Step are editor limits passed to the form; IsMatch compares only
    /// against RangeStart and RangeEnd.
    /// </summary>
    public decimal Minimum
    {
      get { return myParams.Minimum; }
      set { myParams.Minimum = value; }
    }

    public decimal Maximum
    {
      get { return myParams.Maximum; }
      set { myParams.Maximum = value; }
    }

    public decimal Step
    {
      get { return myParams.Step; }
      set { myParams.Step = value; }
    }

    /// <summary>
    /// Setting false selects Inclusive, so it also activates a deactivated filter; reading gives
    /// false for Deactivated, GreaterThan and LessThan.
    /// </summary>
    public bool Exclusive
    {
      get { return myParams.Mode == NumericFilterMode.Exclusive; }
      set { if (value) myParams.Mode = NumericFilterMode.Exclusive; else myParams.Mode = NumericFilterMode.Inclusive; }
    }

    public bool WithBounds
    {
      get { return myParams.WithBounds; }
      set { myParams.WithBounds = value; }
    }

    /// <returns>A string that represent an XPath search criteria if there is one, null otherwise.</returns>
    public virtual string XPathCondition
    {
      get
      {
        // No XPath criteria is offered by this filter.
        return null;
      }
    }

    /// <returns>The form to manage this filter</returns>
    public virtual Control Form
    {
      get
      {
        // The form is tied to the myParams object current at creation.
        if (myForm == null) myForm = new NumericFilterForm(myParams);
        return myForm;
      }
    }

    /// <returns>The type of filter</returns>
    public virtual DataToolTypes Type
    {
      get { return myType; }
    }

    /// <returns>The filter-specific args object</returns>
    public virtual object Args
    {
      get { return myParams; }
      // Dropping the form makes the next Form read build one over the new args instead of editing
      // the old object.
      set { myParams = (NumericFilterArgs)value; myForm = null; }
    }

    /// <returns>True if this is an active values filter</returns>
    public virtual bool IsActive
    {
      // Any mode except Deactivated counts as active, including GreaterThan and LessThan.
      get { return myParams.Mode != NumericFilterMode.Deactivated; }
    }

    /// <returns>True if the passed string validates this filter</returns>
    public virtual bool IsMatch(string value)
    {
      decimal dValue;

      bool ret = false;

      // Deactivated accepts anything, null included, before any parsing.
      if (myParams.Mode == NumericFilterMode.Deactivated) 
      {    
        ret = true;
      }
      else if (value == null)
      {
        ret = false;
      }
      else
      {
        try 
        {
          // Text that does not parse with NumericInput.FormatInfo never matches an active filter.
          dValue = decimal.Parse(value, NumericInput.FormatInfo); 
        } 
        catch (Exception) 
        {
          return false;
        }
        // WithBounds always means the bounds belong to the range. For example, with range 10..20,
        // Inclusive matches 10 only when WithBounds is set, and Exclusive matches 10 only when it
        // is not. GreaterThan and LessThan ignore RangeEnd. Any other mode value leaves ret false.
        switch (myParams.Mode)
        {
          case NumericFilterMode.Inclusive:
            if (myParams.WithBounds)
              ret = (dValue >= myParams.RangeStart && dValue <= myParams.RangeEnd);
            else
              ret = (dValue > myParams.RangeStart && dValue < myParams.RangeEnd);
            break;
          case NumericFilterMode.Exclusive:
            if (myParams.WithBounds)
              ret = (dValue < myParams.RangeStart || dValue > myParams.RangeEnd);
            else
              ret = (dValue <= myParams.RangeStart || dValue >= myParams.RangeEnd);
            break;
          case NumericFilterMode.GreaterThan:
            if (myParams.WithBounds)
              ret = (dValue >= myParams.RangeStart);
            else
              ret = (dValue > myParams.RangeStart);
            break;
          case NumericFilterMode.LessThan:
            if (myParams.WithBounds)
              ret = (dValue <= myParams.RangeStart);
            else
              ret = (dValue < myParams.RangeStart);
            break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Set the range boundaries for the filter form.
    /// </summary>
    /// <param name="start">starting value</param>
    /// <param name="end">ending value</param>
    public void SetRange(decimal start, decimal end)
    {
      // No ordering is enforced. With start 20 and end 10, Inclusive matches nothing and Exclusive
      // matches every number.
      myParams.RangeStart = start;
      myParams.RangeEnd = end;
    }

    /// <summary>
    /// Pass the type options to this filter.
    /// </summary>
    /// <param name="opt"></param>
    public virtual void GetTypeOptions(Hashtable opt)
    {
      // A null table or a missing key leaves the setting unchanged. A value that fails to parse is
      // dropped silently and keeps the previous setting.
      string mini =null, maxi = null, stepo =null;

      if (opt != null)
      {
        if (opt.ContainsKey("mini"))
        {
          mini = (string)opt["mini"];
          try 
          { 
            decimal v = decimal.Parse(mini, NumericInput.FormatInfo); 
            myParams.Minimum = v; 
          }
          catch (Exception) {}
        }
        if (opt.ContainsKey("maxi"))
        {
          maxi = (string)opt["maxi"];
          try 
          {             
            decimal v = decimal.Parse(maxi, NumericInput.FormatInfo); 
            myParams.Maximum = v; 
          }
          catch (Exception) {}
        }
        if (opt.ContainsKey("step"))
        {
          stepo = (string)opt["step"];
          try 
          { 
            decimal v = decimal.Parse(stepo, NumericInput.FormatInfo);
            myParams.Step = v; 
          }
          catch (Exception) {}
        }
      }
    }
  }

  /// <summary>
  /// Arguments of a Numeric filter
  /// </summary>
  [Serializable()]
  public class NumericFilterArgs
  {
    /// <summary>
    /// Minimum and Maximum default to the int range, and Step defaults to 1; these bound the
    /// editors rather than the filter.
    /// </summary>
    public decimal Minimum;
    public decimal Maximum;
    public decimal Step;
    /// <summary>
    /// The range defaults to 0..0.
    /// </summary>
    public decimal RangeStart;
    public decimal RangeEnd;
    public NumericFilterMode Mode;
    /// <summary>
    /// Not assigned in the constructor, so new args start false, which gives strict comparisons.
    /// </summary>
    public bool WithBounds;

    public NumericFilterArgs()
    {
      Minimum = int.MinValue;
      Maximum = int.MaxValue;
      Step = 1;
      RangeStart = 0;
      RangeEnd = 0;
      Mode = NumericFilterMode.Deactivated;
    }
  }

  /// <summary>
  /// Form to edit a numeric filter.
  /// </summary>
  public class NumericFilterForm : Form  
  {
    private RadioButton chkInclusive;
    private RadioButton chkExclusive;
    private CheckBox chkWithBounds;
    private Button btnMinToMax;
    private Button btnMaxToMin;
    private TableLayoutPanel pnlTable;
    private Label label1;
    private Label label2;
    private RadioButton chkStateOff;
    private Button btnOK;
    private Button btnCancel;
    private IContainer components;
    private NumericInput MinVal;
    private NumericInput MaxVal;
    private RadioButton chkGreater;
    private RadioButton chkLess;
    /// <summary>
    /// Same object as the filter's args; it is written only in btnOK_Click, so Cancel leaves it
    /// untouched.
    /// </summary>
    private NumericFilterArgs myFilter;

    public NumericFilterForm(NumericFilterArgs filter)
    {
      myFilter = filter;

      InitializeComponent();

      // One options table is shared by both editors, so they get identical limits and step.
      Hashtable opt = new Hashtable();
      opt["showas"] = "button";
      opt["mini"] = filter.Minimum.ToString(NumericInput.FormatInfo);
      opt["maxi"] = filter.Maximum.ToString(NumericInput.FormatInfo);
      opt["step"] = filter.Step.ToString(NumericInput.FormatInfo);

      MinVal = new NumericInput();
      MinVal.Options = opt;
      // Formatted with NumericInput.FormatInfo so btnOK_Click can parse it back with the same
      // format.
      MinVal.Value = filter.RangeStart.ToString(NumericInput.FormatInfo);
      pnlTable.Controls.Add(MinVal.FormControl, 0, 0);
 
      MaxVal = new NumericInput();
      MaxVal.Options = opt;
      MaxVal.Value = filter.RangeEnd.ToString(NumericInput.FormatInfo);
      pnlTable.Controls.Add(MaxVal.FormControl, 1, 0);

      // Must run after MinVal and MaxVal exist, because checking a radio raises handlers that
      // touch their FormControl. Inclusive is already checked by InitializeComponent, so that case
      // raises no event and the controls keep their enabled designer state.
      switch (filter.Mode)
      {
        case NumericFilterMode.Inclusive: chkInclusive.Checked = true; break;
        case NumericFilterMode.Exclusive: chkExclusive.Checked = true; break;
        case NumericFilterMode.GreaterThan: chkGreater.Checked = true; break;
        case NumericFilterMode.LessThan: chkLess.Checked = true; break;
        default: 
          chkStateOff.Checked = true;
          break;
      }
      // Overrides the designer's checked default so the box shows the stored value.
      chkWithBounds.Checked =filter.WithBounds;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.chkInclusive = new System.Windows.Forms.RadioButton();
      this.chkExclusive = new System.Windows.Forms.RadioButton();
      this.chkWithBounds = new System.Windows.Forms.CheckBox();
      this.btnMinToMax = new System.Windows.Forms.Button();
      this.btnMaxToMin = new System.Windows.Forms.Button();
      this.pnlTable = new System.Windows.Forms.TableLayoutPanel();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.chkStateOff = new System.Windows.Forms.RadioButton();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.chkGreater = new System.Windows.Forms.RadioButton();
      this.chkLess = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // chkInclusive
      // 
      this.chkInclusive.AutoSize = true;
      this.chkInclusive.Checked = true;
      this.chkInclusive.Location = new System.Drawing.Point(12, 12);
      this.chkInclusive.Name = "chkInclusive";
      this.chkInclusive.Size = new System.Drawing.Size(74, 17);
      this.chkInclusive.TabIndex = 0;
      this.chkInclusive.TabStop = true;
      this.chkInclusive.Text = "Is in range";
      this.chkInclusive.UseVisualStyleBackColor = true;
      this.chkInclusive.CheckedChanged += new System.EventHandler(this.chkInclusive_CheckedChanged);
      // 
      // chkExclusive
      // 
      this.chkExclusive.AutoSize = true;
      this.chkExclusive.Location = new System.Drawing.Point(12, 35);
      this.chkExclusive.Name = "chkExclusive";
      this.chkExclusive.Size = new System.Drawing.Size(100, 17);
      this.chkExclusive.TabIndex = 1;
      this.chkExclusive.TabStop = true;
      this.chkExclusive.Text = "Is NOT in range";
      this.chkExclusive.UseVisualStyleBackColor = true;
      this.chkExclusive.CheckedChanged += new System.EventHandler(this.chkExclusive_CheckedChanged);
      // 
      // chkWithBounds
      // 
      this.chkWithBounds.AutoSize = true;
      this.chkWithBounds.Checked = true;
      this.chkWithBounds.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkWithBounds.Location = new System.Drawing.Point(156, 13);
      this.chkWithBounds.Name = "chkWithBounds";
      this.chkWithBounds.Size = new System.Drawing.Size(124, 17);
      this.chkWithBounds.TabIndex = 2;
      this.chkWithBounds.Text = "Including boundaries";
      this.chkWithBounds.UseVisualStyleBackColor = true;
      // 
      // btnMinToMax
      // 
      this.btnMinToMax.Location = new System.Drawing.Point(156, 35);
      this.btnMinToMax.Name = "btnMinToMax";
      this.btnMinToMax.Size = new System.Drawing.Size(154, 24);
      this.btnMinToMax.TabIndex = 3;
      this.btnMinToMax.Text = "Set min to max value";
      this.btnMinToMax.UseVisualStyleBackColor = true;
      this.btnMinToMax.Click += new System.EventHandler(this.btnMinToMax_Click);
      // 
      // btnMaxToMin
      // 
      this.btnMaxToMin.Location = new System.Drawing.Point(316, 35);
      this.btnMaxToMin.Name = "btnMaxToMin";
      this.btnMaxToMin.Size = new System.Drawing.Size(157, 24);
      this.btnMaxToMin.TabIndex = 4;
      this.btnMaxToMin.Text = "Set max to min value";
      this.btnMaxToMin.UseVisualStyleBackColor = true;
      this.btnMaxToMin.Click += new System.EventHandler(this.btnMaxToMin_Click);
      // 
      // pnlTable
      // 
      this.pnlTable.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
      this.pnlTable.ColumnCount = 2;
      this.pnlTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlTable.Location = new System.Drawing.Point(156, 90);
      this.pnlTable.Name = "pnlTable";
      this.pnlTable.RowCount = 1;
      this.pnlTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlTable.Size = new System.Drawing.Size(317, 107);
      this.pnlTable.TabIndex = 7;
      // 
      // label1
      // 
      this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
      this.label1.Location = new System.Drawing.Point(156, 73);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(160, 17);
      this.label1.TabIndex = 5;
      this.label1.Text = "Minimum";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label2
      // 
      this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
      this.label2.Location = new System.Drawing.Point(313, 73);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(160, 17);
      this.label2.TabIndex = 6;
      this.label2.Text = "Maximum";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // chkStateOff
      // 
      this.chkStateOff.AutoSize = true;
      this.chkStateOff.Location = new System.Drawing.Point(12, 209);
      this.chkStateOff.Name = "chkStateOff";
      this.chkStateOff.Size = new System.Drawing.Size(138, 17);
      this.chkStateOff.TabIndex = 8;
      this.chkStateOff.TabStop = true;
      this.chkStateOff.Text = "Any number (no filtering)";
      this.chkStateOff.UseVisualStyleBackColor = true;
      this.chkStateOff.CheckedChanged += new System.EventHandler(this.chkStateOff_CheckedChanged);
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(484, 13);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(56, 20);
      this.btnOK.TabIndex = 9;
      this.btnOK.Text = "Filter";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(484, 39);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(56, 20);
      this.btnCancel.TabIndex = 10;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // chkGreater
      // 
      this.chkGreater.AutoSize = true;
      this.chkGreater.Location = new System.Drawing.Point(12, 58);
      this.chkGreater.Name = "chkGreater";
      this.chkGreater.Size = new System.Drawing.Size(93, 17);
      this.chkGreater.TabIndex = 11;
      this.chkGreater.TabStop = true;
      this.chkGreater.Text = "Is greater than";
      this.chkGreater.UseVisualStyleBackColor = true;
      this.chkGreater.CheckedChanged += new System.EventHandler(this.chkGreater_CheckedChanged);
      // 
      // chkLess
      // 
      this.chkLess.AutoSize = true;
      this.chkLess.Location = new System.Drawing.Point(12, 81);
      this.chkLess.Name = "chkLess";
      this.chkLess.Size = new System.Drawing.Size(78, 17);
      this.chkLess.TabIndex = 12;
      this.chkLess.TabStop = true;
      this.chkLess.Text = "Is less than";
      this.chkLess.UseVisualStyleBackColor = true;
      this.chkLess.CheckedChanged += new System.EventHandler(this.chkLess_CheckedChanged);
      // 
      // NumericFilterForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(550, 239);
      this.ControlBox = false;
      this.Controls.Add(this.chkLess);
      this.Controls.Add(this.chkGreater);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.chkStateOff);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.pnlTable);
      this.Controls.Add(this.btnMaxToMin);
      this.Controls.Add(this.btnMinToMax);
      this.Controls.Add(this.chkWithBounds);
      this.Controls.Add(this.chkExclusive);
      this.Controls.Add(this.chkInclusive);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NumericFilterForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Numeric filter";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Handlers act only on the radio being checked, so leaving this state is undone by the newly
    /// selected mode's handler.
    /// </summary>
    private void chkStateOff_CheckedChanged(object sender, System.EventArgs e)
    {
      if (chkStateOff.Checked)
      {
        this.chkWithBounds.Enabled = false;
        this.pnlTable.Enabled = false;
        this.btnMaxToMin.Enabled = false;
        this.btnMinToMax.Enabled = false;
        this.MinVal.FormControl.Enabled = false;
        this.MaxVal.FormControl.Enabled = false;
      }
    }

    /// <summary>
    /// Equal values with Inclusive and WithBounds set match exactly that one number.
    /// </summary>
    private void btnMinToMax_Click(object sender, System.EventArgs e)
    {
      MinVal.Value = MaxVal.Value;
    }

    private void btnMaxToMin_Click(object sender, System.EventArgs e)
    {
      MaxVal.Value = MinVal.Value;
    }

    /// <summary>
    /// The range and WithBounds are stored even when the chosen mode ignores them, so they reappear
    /// when the form is next opened. Radios are tested in a fixed order, and if none is checked the
    /// filter is deactivated.
    /// </summary>
    private void btnOK_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      myFilter.RangeStart = decimal.Parse(MinVal.Value,NumericInput.FormatInfo);
      myFilter.RangeEnd = decimal.Parse(MaxVal.Value,NumericInput.FormatInfo);
      myFilter.WithBounds = chkWithBounds.Checked;
      
      if (chkExclusive.Checked)
      {
        myFilter.Mode = NumericFilterMode.Exclusive;
      }
      else if (chkInclusive.Checked)
      {
        myFilter.Mode = NumericFilterMode.Inclusive;
      }
      else if (chkGreater.Checked)
      {
        myFilter.Mode = NumericFilterMode.GreaterThan;
      }
      else if (chkLess.Checked)
      {
        myFilter.Mode = NumericFilterMode.LessThan;
      }
      else 
      {
        myFilter.Mode = NumericFilterMode.Deactivated;
      }
      this.Close();    
    }

    /// <summary>
    /// Only RangeStart is used in this mode, so the maximum editor and the copy buttons are
    /// disabled.
    /// </summary>
    private void chkGreater_CheckedChanged(object sender, System.EventArgs e)
    {
      if (chkGreater.Checked)
      {
        chkWithBounds.Enabled = true;
        pnlTable.Enabled = true;
        btnMaxToMin.Enabled = false;
        btnMinToMax.Enabled = false;
        MinVal.FormControl.Enabled = true;
        MaxVal.FormControl.Enabled = false;
      }
    }

    /// <summary>
    /// Both bounds are used in this mode, so every range control is enabled again.
    /// </summary>
    private void chkExclusive_CheckedChanged(object sender, System.EventArgs e)
    {
      if (chkExclusive.Checked)
      {
        chkWithBounds.Enabled = true;
        pnlTable.Enabled = true;
        btnMaxToMin.Enabled = true;
        btnMinToMax.Enabled = true;
        MinVal.FormControl.Enabled = true;
        MaxVal.FormControl.Enabled = true;
      }
    }

    /// <summary>
    /// Inclusive uses both bounds, matching the Exclusive handler.
    /// </summary>
    private void chkInclusive_CheckedChanged(object sender, System.EventArgs e)
    {
      if (chkInclusive.Checked)
      {
        chkWithBounds.Enabled = true;
        pnlTable.Enabled = true;
        btnMaxToMin.Enabled = true;
        btnMinToMax.Enabled = true;
        MinVal.FormControl.Enabled = true;
        MaxVal.FormControl.Enabled = true;
      }
    }

    /// <summary>
    /// LessThan also compares only against RangeStart, so the maximum side is disabled.
    /// </summary>
    private void chkLess_CheckedChanged(object sender, System.EventArgs e)
    {
      if (chkLess.Checked)
      {
        chkWithBounds.Enabled = true;
        pnlTable.Enabled = true;
        btnMaxToMin.Enabled = false;
        btnMinToMax.Enabled = false;
        MinVal.FormControl.Enabled = true;
        MaxVal.FormControl.Enabled = false;
      }
    }
  }

  /// <summary>
  /// Comparer that orders strings by their decimal value rather than by text.
  /// </summary>
  public class NumericSorter : IComparer
  {
    /// <summary>
    /// Public and created per sorter; apart from the "." decimal separator it keeps the defaults of
    /// a new NumberFormatInfo.
    /// </summary>
    public System.Globalization.NumberFormatInfo decimaldef;
	
    public NumericSorter()
    {
      decimaldef = new System.Globalization.NumberFormatInfo();
      decimaldef.NumberDecimalSeparator = ".";
    }

    public virtual int Compare(Object x, Object y) 
    {
      decimal decx = 0, decy= 0;
      // For example, "2" against "10" returns -1, while an ordinal string compare would put "10"
      // first.
      try 
      {
        decx = decimal.Parse((string)x, decimaldef);
        decy = decimal.Parse((string)y, decimaldef);
      } 
      catch (Exception) 
      {
        // numbers after the rest (text, null), which are equal among themselves
        return decimal.TryParse((string)x, System.Globalization.NumberStyles.Number, decimaldef, out decx).CompareTo(decimal.TryParse((string)y, System.Globalization.NumberStyles.Number, decimaldef, out decy));
      }
      // Numerically equal strings such as "1.0" and "1" compare as 0.
      if (decx == decy) 
      {
        return 0;
      } 
      else if (decx > decy) 
      {
        return 1;
      } 
      else return -1;
    }
  }
}
