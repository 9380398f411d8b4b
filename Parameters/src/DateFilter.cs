/*
 * Decides whether a date given as text passes a filter whose mode, bounds, day count and Inverted
 * flag sit in a DateFilterArgs object, and lazily supplies an editing form built over those same
 * arguments. IsMatch parses the text, then tests it against a window computed from the current
 * clock for the relative modes (day, week, month, year, a count of days) or against the stored
 * bounds for InRange, and finally applies the Inverted flag. Replacing Args drops the cached form
 * so the next Form read builds one over the new arguments.
 */
using System;
using System.Windows.Forms;
using System.Collections;


namespace Parameters
{
    public class DateFilter : 
        IFilter
    {
        // interface memvars
        private DateFilterArgs myParams;
        private DataToolTypes myType;
        /// <summary>
        /// Cached editing form; null means none has been built for the current arguments yet.
        /// </summary>
        private DateFilterForm myForm;
        
    
        // constr
        public DateFilter(DataToolTypes type)
        {
            myType = type;
            myParams = new DateFilterArgs();
            myForm=null;
        }


        public virtual string XPathCondition
        {
            get
            {
                // Always null: this filter supplies no XPath condition, so matching is left to
                // IsMatch.
                return null;
            }
        }


        public virtual object Args
        {
            // set the filter arguments
            set
            {
                myParams = (DateFilterArgs)value;
                // Dropping the cached form makes the next Form read build a new one over the
                // replaced arguments instead of showing the old ones.
                myForm=null;
            }
            // get the filter arguments
            get
            {
                return myParams;
            }
        }


        public virtual Control Form
        {
            // get the form that allows the user to edit the parameter options
            get
            {
                if (myForm==null)
                {
                    myForm = new DateFilterForm(myParams);
                }
                return myForm;
            } 
        }
        
        
        public virtual DataToolTypes Type 
        {
            get 
            {
                return myType;
            }
        }


        public virtual bool IsActive
        {
            get
            {
                // Every mode other than Deactivated counts as active.
                return ( myParams.Mode != DateFilterMode.Deactivated );
            }
        }


        public virtual bool IsMatch ( string value )
        {
            bool ret = false;
            DateTime date = new DateTime();
            DateTime cur_date1 = new DateTime();
            DateTime cur_date2 = new DateTime();
            int day;
            
            
            // we don't forget empty strings because they never match
            if ( string.IsNullOrEmpty(value) )
            {
                // Empty or null text matches only while the filter is deactivated; this early
                // return skips the Inverted step, so an inverted filter still rejects empty
                // values.
                return ( myParams.Mode == DateFilterMode.Deactivated );
            }
            
            // parse the date string
            try
            {
                // DateTime.Parse follows the current culture's date format; text that fails to
                // parse is treated like empty text, again without inversion.
                date = DateTime.Parse(value);
            }
            catch (Exception)
            {
                // error: wrong date format => ko
                return ( myParams.Mode == DateFilterMode.Deactivated );
            }
            
            // test cases
            switch ( myParams.Mode )
            {
                case DateFilterMode.Tomorrow:
                {
                    TimeSpan delay = new TimeSpan(1, 0, 0, 0);
                    DateTime tomorrow = DateTime.Now + delay;
                    // Only calendar days are compared, so the time of day on either side is
                    // ignored.
                    ret = ( date.Date == tomorrow.Date );
                }
                break;
                
                case DateFilterMode.Today:
                {
                    DateTime today = DateTime.Now;
                    ret = ( date.Date == today.Date );
                }
                break;
                
                case DateFilterMode.Yesterday:
                {
                    TimeSpan delay = new TimeSpan(1, 0, 0, 0);
                    DateTime yesterday = DateTime.Now - delay;
                    ret = ( date.Date == yesterday.Date );
                }
                break;

                case DateFilterMode.NextWeek:
                {
                    // Weeks run Sunday to Saturday because DayOfWeek counts Sunday as 0. On a
                    // Wednesday (3) the start is now plus 4 days, the following Sunday, and the
                    // end six days later is the Saturday after it.
                    day = (int)DateTime.Now.DayOfWeek;
                    TimeSpan delay1 = new TimeSpan(7 - day, 0, 0, 0);
                    cur_date1 = DateTime.Now + delay1;
                    TimeSpan delay2 = new TimeSpan(6, 0, 0, 0);
                    cur_date2 = cur_date1 + delay2;
                    ret = ( date.Date >= cur_date1.Date && date.Date <= cur_date2.Date );
                }
                break;
                
                case DateFilterMode.ThisWeek:
                {
                    // Going back DayOfWeek days reaches this week's Sunday: 3 days back on a
                    // Wednesday, 0 on a Sunday, so that week starts today.
                    day = (int)DateTime.Now.DayOfWeek;
                    TimeSpan delay1 = new TimeSpan(day, 0, 0, 0);
                    cur_date1 = DateTime.Now - delay1;
                    TimeSpan delay2 = new TimeSpan(6, 0, 0, 0);
                    cur_date2 = cur_date1 + delay2;
                    ret = ( date.Date >= cur_date1.Date && date.Date <= cur_date2.Date );
                }
                break;

                case DateFilterMode.LastWeek:
                {
                    day = (int)DateTime.Now.DayOfWeek;
                    // Going back DayOfWeek plus 7 days lands on the previous week's Sunday: 10
                    // days back on a Wednesday, with the window ending six days later on last
                    // Saturday.
                    TimeSpan delay1 = new TimeSpan(day + 7, 0, 0, 0);
                    cur_date1 = DateTime.Now - delay1;
                    TimeSpan delay2 = new TimeSpan(6, 0, 0, 0);
                    cur_date2 = cur_date1 + delay2;
                    ret = ( date.Date >= cur_date1.Date && date.Date <= cur_date2.Date );
                }
                break;
                
                case DateFilterMode.NextMonth:
                {
                    // December wraps to January of the next year; otherwise month plus one in the
                    // same year, so in March any April date of this year matches.
                    if ( DateTime.Now.Month == 12 )
                    {
                        ret = ( date.Month == 1 && date.Year == DateTime.Now.Year+1 );
                    }
                    else
                    {
                        ret = ( date.Month == (DateTime.Now.Month+1) && date.Year == DateTime.Now.Year );
                    }
                }
                break;
                
                case DateFilterMode.ThisMonth:
                {
                    ret = ( date.Month == DateTime.Now.Month && date.Year == DateTime.Now.Year );
                }
                break;

                case DateFilterMode.LastMonth:
                {
                    // January wraps back to December of the previous year.
                    if ( DateTime.Now.Month == 1 )
                    {
                        ret = ( date.Month == 12 && date.Year == DateTime.Now.Year-1 );
                    }
                    else
                    {
                        ret = ( date.Month == (DateTime.Now.Month-1) && date.Year == DateTime.Now.Year );
                    }
                }
                break;
                
                case DateFilterMode.NextYear:
                {
                    ret = ( date.Year == (DateTime.Now.Year+1) );
                }
                break;
                
               case DateFilterMode.ThisYear:
                {
                    ret = ( date.Year == DateTime.Now.Year );
                }
                break;
                
                case DateFilterMode.LastYear:
                {
                    ret = ( date.Year == (DateTime.Now.Year-1) );
                }
                break;
                                
                case DateFilterMode.InRange:
                {
                    // Full date and time are compared, so a RangeEnd at midnight leaves out later
                    // hours of that day; WithBounds makes both ends inclusive, otherwise both are
                    // excluded.
                    if ( myParams.WithBounds )
                    {
                        ret = ( date >= myParams.RangeStart && date <= myParams.RangeEnd );
                    }
                    else
                    {
                        ret = (date > myParams.RangeStart && date < myParams.RangeEnd );
                    }
                }
                break;

                case DateFilterMode.NextDays:
                {
                    // The window runs from this exact moment to NbLastDays times 24 hours later.
                    // With NbLastDays 3 at 10:00, a plain date for today parses to midnight, lies
                    // before now and does not match.
                    cur_date1 = DateTime.Now;
                    TimeSpan delay = new TimeSpan(myParams.NbLastDays, 0,0,0);
                    cur_date2 = cur_date1 + delay;
                    ret = ( date >= cur_date1 && date <= cur_date2 );
                }
                break;

                case DateFilterMode.LastDays:
                {
                    // Same window reaching back from now. With NbLastDays 3 at 10:00, a plain date
                    // for today (midnight) matches, while one for three days ago falls before
                    // 10:00 that day and does not.
                    cur_date2 = DateTime.Now;
                    TimeSpan delay = new TimeSpan(myParams.NbLastDays, 0,0,0);
                    cur_date1 = cur_date2 - delay;
                    ret = ( date >= cur_date1 && date <= cur_date2 );
                }
                break;
                
                case DateFilterMode.Deactivated:
                {
                    // Returns before the inversion step, so a deactivated filter accepts every
                    // parseable date even when Inverted is set.
                    return true;
                }
            }
            
            // takes the filter invertion option into account
            if ( myParams.Inverted )
            {
                ret = !ret;
            }
            
            return ret;
        }


        // internal options accessors
        public virtual void GetTypeOptions( Hashtable opt )
        {
            
        }

    }
}
