namespace DataToolBox
{
    using System.Windows.Forms;

    public class DblBuffListView : ListView
    {
        public DblBuffListView()
        {
            bool flag = false;
            try
            {
                base.DoubleBuffered = true;
                flag = true;
            }
            finally
            {
                if(!flag)
                    base.Dispose(true);
            }
        }
    }
}
