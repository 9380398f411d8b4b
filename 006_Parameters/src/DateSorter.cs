using System;
using System.Collections;

namespace Parameters
{
    public class DateSorter : IComparer
    {
        public DateSorter() 
        {        
        }
        
        public virtual int Compare( object x , object y )
        {
            int ret;
            DateTime dtx = DateTime.Parse((string)x);
            DateTime dty = DateTime.Parse((string)y);

            ret = DateTime.Compare(dtx, dty);
            
            return ret;
        }
    }
}
