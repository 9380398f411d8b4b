using System;
using System.Collections;
using System.Windows.Forms;
using Parameters;

namespace DataToolBox
{
    /// <summary>
    /// Asks the parameters of an action, one field a parameter. OK leaves the values typed in the
    /// parameters; Cancel gives them back the values they had.
    /// </summary>
    public class ActionWizard : Form
    {
        private System.Windows.Forms.TableLayoutPanel pnlFields;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;
        protected ArrayList myParameters;
        protected ArrayList InitialValues;

        public ActionWizard(string Title, ArrayList Parameters)
        {
            Control label;

            InitializeComponent();
            this.Text = Title;
            myParameters = Parameters;
            InitialValues = new ArrayList();
            foreach (IParameter p in Parameters)
            {
                InitialValues.Add(p.Value);
                p.Tip = toolTip1;
                label = p.BuildLabel("Microsoft Sans Serif", System.Drawing.FontStyle.Bold, 8);
                label.Dock = DockStyle.Fill;
                if (p.IsMandatory) label.ForeColor = System.Drawing.Color.Red;
                pnlFields.Controls.Add(label);
                p.FormControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                pnlFields.Controls.Add(p.FormControl);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlFields = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // pnlFields
            // 
            this.pnlFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlFields.AutoScroll = true;
            this.pnlFields.ColumnCount = 2;
            this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.pnlFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
            this.pnlFields.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddRows;
            this.pnlFields.Location = new System.Drawing.Point(12, 12);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new System.Drawing.Size(460, 250);
            this.pnlFields.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox1.Location = new System.Drawing.Point(12, 268);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(460, 10);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Location = new System.Drawing.Point(294, 286);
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
            this.btnCancel.Location = new System.Drawing.Point(386, 286);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 29);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ActionWizard
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 327);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pnlFields);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActionWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ActionWizard";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ActionWizard_FormClosed);
            this.ResumeLayout(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // check for filled mandatory parameters
            foreach (IParameter p in myParameters)
            {
                if (p.IsMandatory && p.IsUndefined)
                {
                    MessageBox.Show(String.Format("Please fill parameter {0}. This parameter is mandatory.", p.Name), "Missing value", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p.FormControl.Focus();
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ActionWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                for (int i = 0; i < myParameters.Count; i++)
                    ((IParameter)myParameters[i]).Value = (string)InitialValues[i];
            }
        }
    }
}
