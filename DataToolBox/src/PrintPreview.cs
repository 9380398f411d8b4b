/*
 * Builds the HTML report of the selection into a "PrintPreview" path under the temp folder, shows
 * it in an embedded browser, and prints it through the browser on request.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DataToolBox
{
    /// <summary>
    /// Shows the item report of a selection, built with the STYLESHEET of the item's model, and
    /// prints it on request.
    /// </summary>
    public class PrintPreview : Form
    {
        private System.Windows.Forms.WebBrowser HTMLDisplay;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnClose;

        public PrintPreview(GeneralManager GMan, ArrayList Selection)
        {
            string ReportFile;

            InitializeComponent();
            ReportFile = Report.Build(GMan, Selection, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PrintPreview"), false);
            // Report.Build can return null; the browser then stays empty and Print has nothing to
            // print.
            if (ReportFile != null)
                HTMLDisplay.Navigate(ReportFile);
        }

        private void InitializeComponent()
        {
            this.HTMLDisplay = new System.Windows.Forms.WebBrowser();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // HTMLDisplay
            // 
            this.HTMLDisplay.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.HTMLDisplay.IsWebBrowserContextMenuEnabled = false;
            this.HTMLDisplay.Location = new System.Drawing.Point(12, 12);
            this.HTMLDisplay.MinimumSize = new System.Drawing.Size(20, 20);
            this.HTMLDisplay.Name = "HTMLDisplay";
            this.HTMLDisplay.Size = new System.Drawing.Size(672, 480);
            this.HTMLDisplay.TabIndex = 0;
            this.HTMLDisplay.WebBrowserShortcutsEnabled = false;
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnPrint.Location = new System.Drawing.Point(12, 500);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(131, 28);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.Text = "Print...";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(553, 500);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(131, 28);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // PrintPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(696, 540);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.HTMLDisplay);
            this.Name = "PrintPreview";
            this.ShowIcon = false;
            this.Text = "Print preview";
            this.ResumeLayout(false);
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Prints whatever document the browser currently holds, so it acts on the report only
            // after navigation has loaded it.
            HTMLDisplay.ShowPrintDialog();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
