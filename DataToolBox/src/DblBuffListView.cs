/*
 * A ListView with double buffering turned on at construction; if setting it throws, the control
 * disposes itself before the exception leaves.
 */
namespace DataToolBox
{
    using System.Windows.Forms;

    public class DblBuffListView : ListView
    {
        public DblBuffListView()
        {
            bool isOk = false;
            try
            {
                base.DoubleBuffered = true;
                isOk = true;
            }
            finally
            {
                if(!isOk)
                    base.Dispose(true);
            }
        }
    }
}
