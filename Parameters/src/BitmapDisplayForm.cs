/*
 * Preview window that shows an image in a scrolling panel and resizes the picture box by a
 * percentage zoom. Assigning Bitmap resets the zoom to 100. The zoom buttons step it by 10 within
 * the 0 to 500 range kept by the Zoom setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Parameters
{
  /// <summary>
  /// Form displaying a bitmap with zoom buttons.
  /// </summary>
  public class BitmapDisplayForm : Form
  {
    PictureBox   imgField;
    ToolStrip            strip;
    ToolStripButton      btnPrint;
    ToolStripButton        btnZoomIn;
    ToolStripButton    btnZoomOut;
    Panel            panel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    System.ComponentModel.Container components;
    private int zoomFactor;
    public BitmapDisplayForm()
    {
      // initialized becomes true only after InitializeComponent succeeds. If that call throws, the
      // finally block disposes the half-built form before the exception propagates.
      Boolean initialized = false;
      try {
      //
      // Required for Windows Form Designer support
      //
      this.InitializeComponent();
      //
      // Fenetre BITMAP
      zoomFactor = 100;
      initialized = true;
      }
      finally 
      {
      if (initialized == false)
        this.Dispose(true);
      }
}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    private void ReleaseComponents()
    {
      if (components != null) 
      {
        components.Dispose();
      }
    }
    public Image Bitmap
    {
      get 
      {
      return
          imgField.Image;
      }
      set
      {
        this.imgField.Image = value;
        this.Zoom = 100;
      }
    }
    public int Zoom
    {
      get 
      {
        return zoomFactor;
      }
      set
      {
        // The value is clamped to 0..500, and the picture box is then resized to the image size
        // scaled by that percentage. For example, a 640-pixel-wide image at 150 becomes 960 wide,
        // and the AutoScroll panel scrolls once the box outgrows it.
        if (value>500) this.zoomFactor = 500;
        else if (value<0) this.zoomFactor = 0;
        else this.zoomFactor = value;
        if (this.imgField.Image == null) return;
        this.imgField.Width = (this.imgField.Image.Width * this.zoomFactor)/100;
        this.imgField.Height = (this.imgField.Image.Height * this.zoomFactor )/100;
      }
    }
    public void InitializeComponent()
    { 
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BitmapDisplayForm));
      this.imgField = new PictureBox();
      this.strip = new ToolStrip();
      this.btnPrint = new ToolStripButton();
      this.btnZoomIn = new ToolStripButton();
      this.btnZoomOut = new ToolStripButton();
      this.panel = new Panel();

      ((System.ComponentModel.ISupportInitialize)(this.imgField)).BeginInit();
      this.strip.SuspendLayout();
      this.panel.SuspendLayout();
      this.SuspendLayout();
      // 
      // imgField
      // 
      this.imgField.InitialImage = ((System.Drawing.Image)(resources.GetObject("imgField.InitialImage")));
      this.imgField.Location = new System.Drawing.Point(0, 0);
      this.imgField.Name = "imgField";
      this.imgField.Size = new System.Drawing.Size(222, 172);
      this.imgField.SizeMode = PictureBoxSizeMode.Zoom;
      this.imgField.TabIndex = 0;
      this.imgField.TabStop = false;
      // 
      // strip
      // 
      this.strip.Items.AddRange(new ToolStripItem[] {
                                                    this.btnPrint,
                                                    this.btnZoomIn,
                                                    this.btnZoomOut});
      this.strip.Location = new System.Drawing.Point(0, 0);
      this.strip.Name = "strip";
      this.strip.Size = new System.Drawing.Size(439, 25);
      this.strip.TabIndex = 1;
      this.strip.Text = "toolStrip1";
      // 
      // btnPrint
      // 
      this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
      this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnPrint.Name = "btnPrint";
      this.btnPrint.Size = new System.Drawing.Size(23, 22);
      this.btnPrint.Text = "Print";
      // 
      // btnZoomIn
      // 
      this.btnZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomIn.Image")));
      this.btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnZoomIn.Name = "btnZoomIn";
      this.btnZoomIn.Size = new System.Drawing.Size(23, 22);
      this.btnZoomIn.Text = "Zoom In";
      this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
      // 
      // btnZoomOut
      // 
      this.btnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomOut.Image")));
      this.btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnZoomOut.Name = "btnZoomOut";
      this.btnZoomOut.Size = new System.Drawing.Size(23, 22);
      this.btnZoomOut.Text = "Zoom Out";
      this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
      //
      // Panel
      this.panel.AutoScroll = true;
      this.panel.Controls.AddRange(new Control[] {
                                                    this.imgField});
      this.panel.Dock = DockStyle.Fill;
      this.panel.Location = new System.Drawing.Point(0, 25);
      this.panel.Name = "panel";
      this.panel.Size = new System.Drawing.Size(439, 305);
      this.panel.TabIndex = 2;

      // 
      // BitmapDisplayForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(439, 330);
      this.Controls.AddRange(new Control[] {
                                             this.panel,
                                             this.strip});
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "BitmapDisplayForm";
      this.Text = "Bitmap preview";
      ((System.ComponentModel.ISupportInitialize)(this.imgField)).EndInit();
      this.strip.ResumeLayout(false);
      this.strip.PerformLayout();
      this.panel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    private void btnZoomIn_Click(object sender, System.EventArgs e)
    {
      Zoom = Zoom + 10;
    }

    private void btnZoomOut_Click(object sender, System.EventArgs e)
    {
      Zoom = Zoom - 10; 
    }
    protected override void Dispose (bool disposing )
    {
      if(disposing)
      {
        try 
        {
          this.ReleaseComponents();
        } 
        finally 
        {
          base.Dispose(true );
        }
      } 
      else 
      {
        base.Dispose(false);
      }
    }
  }
}
