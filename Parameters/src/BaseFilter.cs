/*
 * Text filter that decides for each value whether it passes, based on a shared BaseFilterArgs
 * holding the mode, the condition and the matching flags. The properties read and write that args
 * object directly. The lazily built BaseFilterForm edits the same object, so changes made in the
 * dialog apply to the next IsMatch call without any copying.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Parameters
{
    /// <summary>
    /// Definition of a filter working on textual data.
    /// </summary>
    public class BaseFilter : IFilter
	{
		BaseFilterArgs myParams;
		DataToolTypes myType;
		BaseFilterForm myForm;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="type">The data type used by the filter</param>
		public BaseFilter(DataToolTypes type)
		{
			myType = type;
			myParams = new BaseFilterArgs();
			myForm = null;
		}
        /// <summary>
        /// Determine if the filter uses a regular expression
        /// </summary>
		public bool UseRegularExpression
		{
			get 
			{
				return myParams.UseRegExp;
			}
			set 
			{
				myParams.UseRegExp = value;
			}
		}

        /// <summary>
        /// Determines if the matching should be case sensitive
        /// </summary>
		public bool CaseSensitive
		{
			get 
			{
				return myParams.MatchCase;
			}
			set 
			{
				myParams.MatchCase = value;
			}
		}
        /// <summary>
        /// Get the XPath condition of the filter
        /// </summary>
		public virtual string XPathCondition
		{
			get 
			{
				return myParams.Condition;	
			}
		}

        /// <summary>
        /// Set or get the CustomData of the filter
        /// </summary>
		public virtual object Args
		{
			get 
			{
				return myParams;
			}
			set 
			{
				// The cast throws if value is not a BaseFilterArgs. A form that was already
				// created edited the previous args object, so the next one is built anew.
				myParams = (BaseFilterArgs) value;
				myForm = null;
			}
		}

        /// <summary>
        /// The form used to manage settings of the filter
        /// </summary>
		public virtual Control Form
		{
			get 
			{
				// Built on first access after the args are set, and bound to that args object.
				if (myForm == null) myForm = new BaseFilterForm(myParams);
				return myForm;
			}
		}

        /// <summary>
        /// Required so the class be a Filter
        /// </summary>
		public virtual DataToolTypes Type
        {
			get 
			{
				return myType;
			}
		}
        /// <summary>
        /// Determines if the filter is enabled
        /// </summary>
		public virtual bool IsActive
		{
			get 
			{
				return myParams.Mode != BaseFilterMode.Deactivated;
			}
		}
        /// <summary>
        /// Determines if the input value matches the filter
        /// </summary>
        /// <param name="value">The value to check</param>
		public virtual bool IsMatch (string value)
		{
			bool matches;
			string val = null;
			// Modes are checked before the condition: Deactivated passes everything, while Empty
			// and NotEmpty test only for null or empty text.
			if (myParams.Mode == BaseFilterMode.Deactivated) return true;
			if (myParams.Mode == BaseFilterMode.Empty) 
				return String.IsNullOrEmpty(value);
			if (myParams.Mode == BaseFilterMode.NotEmpty)
				return (!String.IsNullOrEmpty(value));
			// ok, manage with condition
			if (myParams.Condition == null) 
				return true;
			if (value == null) 
				return false;
			// In regex mode the condition is a pattern, and an invalid pattern makes Regex.IsMatch
			// throw an ArgumentException.
			if (myParams.UseRegExp)
			{
				// use a regular expression to match
				if (myParams.MatchCase)
					matches = Regex.IsMatch(value, myParams.Condition);
				else
					matches = Regex.IsMatch(value, myParams.Condition, RegexOptions.IgnoreCase);
			}
			else
			{
				// without regex, we just check if condition
				// is in the value
				if (myParams.MatchCase)
					matches = value.Contains(myParams.Condition);
				else
				{
					// Case is ignored by upper-casing both sides. For example, condition "abc" and
					// value "xABCx" become "ABC" and "XABCX", which matches.
					val = value.ToUpper();
					matches = val.Contains(myParams.Condition.ToUpper());
				}
			}
			return matches;
		}
        /// <summary>
        /// If the type has specific filtering options, should add them here
        /// </summary>
        /// <param name="opt">Options hashtable to fill</param>
		public virtual void GetTypeOptions(Hashtable opt) 
		{
			// pas d'options particulieres ici.
		}
	}
}
