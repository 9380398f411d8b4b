/*
 * Shows a modal dialog around a SeriesEditor for one series. The constructor titles it through
 * ItemProperties.Title and hands the series to the editor. OK closes with DialogResult.OK only
 * after SaveChanges succeeds.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace DataToolBox
{
    /// <summary>
    /// The properties of a new or an existing series, edited through a SeriesEditor. OK saves
    /// the changes into the series as one user operation; Cancel leaves it as it was.
    /// </summary>
    public class SeriesProperties : Form
    {
        private DataToolBox.SeriesEditor SeriesEditForm;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public SeriesProperties(XmlNode Series, GeneralManager GMan, FormModes Mode)
        {
            InitializeComponent(GMan);
            this.Text = ItemProperties.Title(Series, GMan, Mode);
            // The editor exists only after InitializeComponent, which builds it with GMan.
            SeriesEditForm.Series = Series;
        }

        private void InitializeComponent(GeneralManager GMan)
        {
            this.SeriesEditForm = new DataToolBox.SeriesEditor(GMan);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // SeriesEditForm
            // 
            this.SeriesEditForm.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.SeriesEditForm.Location = new System.Drawing.Point(12, 12);
            this.SeriesEditForm.Name = "SeriesEditForm";
            this.SeriesEditForm.Size = new System.Drawing.Size(460, 330);
            this.SeriesEditForm.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox1.Location = new System.Drawing.Point(12, 348);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(460, 10);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Location = new System.Drawing.Point(294, 366);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(86, 29);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(386, 366);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 29);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SeriesProperties
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 407);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.SeriesEditForm);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SeriesProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Series properties";
            this.ResumeLayout(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A false result leaves the dialog open with no result set.
            if (!SeriesEditForm.SaveChanges())
                return;
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
