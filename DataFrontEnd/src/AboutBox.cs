/*
 * Shows a fixed-size about dialog whose read-only fields are filled from a workspace definition.
 * The constructor builds the controls, a caller then passes a workspace to SetWorkspace, and the
 * OK button or the Enter key closes the form.
 */
namespace DataFrontEnd
{
    using System;
    using DataToolBox;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class AboutBox : Form
    {
        private Button btnOK;
        private TextBox fldName;
        private TextBox fldText;
        private PictureBox imgIcon;
        private TextBox fldAuthor;
        private Label label1;
        private Container components;

        public AboutBox()
        {
            // If InitializeComponent throws, succ stays false and the partly built form is
            // disposed before the exception propagates.
            bool succ = false;
            try
            {
                this.InitializeComponent();
                succ = true;
            }
            finally
            {
                if (!succ)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the component container only when one exists, and only the disposing branch of
        /// Dispose calls this.
        /// </summary>
        private void ReleaseComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Every control is created and configured between SuspendLayout and ResumeLayout, so
        /// layout runs once after all six controls are added. The BeginInit and EndInit calls
        /// bracket the picture box setup. The label image is loaded from this form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutBox));
            this.btnOK = new Button();
            this.fldName = new TextBox();
            this.fldText = new TextBox();
            this.imgIcon = new PictureBox();
            this.fldAuthor = new TextBox();
            this.label1 = new Label();
            ((ISupportInitialize)this.imgIcon).BeginInit();
            base.SuspendLayout();
            this.btnOK.Location = new Point(0x1b4, 0xde);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(0x52, 0x33);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "Ok";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.fldName.BorderStyle = BorderStyle.None;
            this.fldName.Font = new Font("Tahoma", 18f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.fldName.Location = new Point(0x6c, 12);
            this.fldName.Name = "fldName";
            this.fldName.ReadOnly = true;
            this.fldName.Size = new Size(0x197, 0x1d);
            this.fldName.TabIndex = 2;
            this.fldText.BorderStyle = BorderStyle.None;
            this.fldText.Location = new Point(12, 0x6c);
            this.fldText.Multiline = true;
            this.fldText.Name = "fldText";
            this.fldText.ReadOnly = true;
            this.fldText.Size = new Size(0x1f7, 0x61);
            this.fldText.TabIndex = 3;
            this.imgIcon.Location = new Point(12, 12);
            this.imgIcon.Name = "imgIcon";
            this.imgIcon.Size = new Size(90, 90);
            this.imgIcon.TabIndex = 4;
            this.imgIcon.TabStop = false;
            this.fldAuthor.BorderStyle = BorderStyle.None;
            this.fldAuthor.Location = new Point(0x6c, 0x31);
            this.fldAuthor.Name = "fldAuthor";
            this.fldAuthor.ReadOnly = true;
            this.fldAuthor.Size = new Size(0x197, 13);
            this.fldAuthor.TabIndex = 6;
            this.label1.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Image = (Image) resources.GetObject("label1.Image");
            this.label1.ImageAlign = ContentAlignment.BottomCenter;
            this.label1.Location = new Point(9, 0xd0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x1a5, 0x41);
            this.label1.TabIndex = 5;
            this.label1.Text = "v1.2.2" + " (c)2013 John Sample";
            this.label1.TextAlign = ContentAlignment.BottomLeft;
            base.AcceptButton = this.btnOK;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x20f, 0x11d);
            base.Controls.Add(this.fldAuthor);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.imgIcon);
            base.Controls.Add(this.fldText);
            base.Controls.Add(this.fldName);
            base.Controls.Add(this.btnOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AboutBox";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "AboutBox";
            ((ISupportInitialize)this.imgIcon).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// A null workspace leaves every field unchanged, and a null icon leaves the current image
        /// in place.
        /// </summary>
        public void SetWorkspace(WorkspaceDef WrkSpc)
        {
            if (WrkSpc != null)
            {
                this.fldName.Text = WrkSpc.Name;
                this.fldText.Text = WrkSpc.AboutText;
                this.fldAuthor.Text = WrkSpc.Author;
                // The icon is read once into a local, so the value that is tested for null is the
                // same one that is assigned.
                Image icon = WrkSpc.Icon;
                if (icon != null)
                {
                    this.imgIcon.Image = icon;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Close is reached both from a click and from the Enter key, because AcceptButton
            // routes Enter to this button.
            base.Close();
        }

        /// <summary>
        /// Only the disposing path releases components, and the finally makes sure the base form is
        /// disposed even if that release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // A false argument means the finalizer called this, so the components are not
                // touched and only the base cleanup runs.
                base.Dispose(false);
            }
        }
    }
}
