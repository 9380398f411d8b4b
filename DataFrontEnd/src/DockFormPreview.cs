/*
 * Renders a preview of the selected docked form by drawing the form into a bitmap and scaling it
 * into the given bounds. It keeps that preview current by listening to the form's Invalidated
 * event and invalidating itself.
 */
using System.Drawing;
using Crom.Controls.Docking;
using System.Windows.Forms;

namespace DataFrontEnd
{
    public class DockFormPreview : PreviewRenderer
    {
        /// <summary>
        /// The form currently subscribed to, kept so the handler can be detached from it when the
        /// selection changes.
        /// </summary>
        private Form oldForm;
        private InvalidateEventHandler InvalidateHdl;

        public DockFormPreview()
        {
            this.oldForm = null;
            InvalidateHdl = OnFormInvalidated;
        }

        public override void DrawPreview(Rectangle bounds, Graphics graphics)
        {
            if (this.SelectedForm != null)
            {
                // The bitmap matches the form's full size and DrawImage then scales it into
                // bounds; for example, an 800x600 form drawn into a 200x150 box appears at one
                // quarter width and height.
                Bitmap bmp = new Bitmap(this.SelectedForm.Width, this.SelectedForm.Height, graphics);
                Rectangle rect = new Rectangle(0, 0, this.SelectedForm.Width, this.SelectedForm.Height);
                this.SelectedForm.DrawToBitmap(bmp, rect);
                graphics.DrawImage(bmp, bounds);
                bmp.Dispose();
            }
            else
                base.DrawPreview(bounds, graphics);
        }

        public override PreviewRenderer Clone()
        {
            return new DockFormPreview();
        }

        protected override void OnSelectedFormChanged()
        {
            Form oldForm = this.oldForm;
            if (oldForm != null)
                oldForm.Invalidated -= InvalidateHdl;

            Form selectedForm = this.SelectedForm;
            this.oldForm = selectedForm;
            if (selectedForm != null)
                selectedForm.Invalidated += InvalidateHdl;

            base.OnSelectedFormChanged();
        }

        private void OnFormInvalidated(object sender, InvalidateEventArgs e)
        {
            this.Invalidate();
        }
    }
}
