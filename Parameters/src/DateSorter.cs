/*
 * Orders strings as dates parsed by DateTime.TryParse; since false sorts before true in
 * okx.CompareTo(oky), unparsable or null strings come first and tie with each other.
 */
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
            DateTime dtx, dty;
            bool okx = DateTime.TryParse((string)x, out dtx);
            bool oky = DateTime.TryParse((string)y, out dty);
            // dates after the rest (text, null), which are equal among themselves
            if (!okx || !oky) return okx.CompareTo(oky);

            ret = DateTime.Compare(dtx, dty);
            
            return ret;
        }
    }
}
