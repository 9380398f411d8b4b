using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Parameters {
	/// <summary>
	/// Delegate Type for a function returning a image (Icon) from a string representation of the value,
	/// the width in pixel and the heigth in pixel. 
	/// </summary>
	public delegate Image BitmapHandler (string val, int w, int h);

	/// <summary>
	/// The serializable BaseFilter enum implements the three mode : MatchString (matching a string), Empty (matching only variables
	/// which are empty) and NotEmpty ( matching only variables which are not empty. Deactivated ignores this filter.
	/// </summary>
	[Serializable]
	public enum BaseFilterMode {
		MatchString = 0,
		NotEmpty,
		Empty,
		Deactivated
	};

	/// <summary>
	/// The serializable EnumFilterMode enum implements the three mode: Exclusive (matching values are discarded), Inclusive (matching
	/// values are returned) and Deactivated (filer is not operating). 
	/// </summary>
	[Serializable]
	public enum EnumFilterMode {
        Inclusive = 0,
        Exclusive,
        Deactivated
	};

	/// <summary>
	/// The serializable parameter Filter enum implements the date filter modes:
	/// Tomorrow
	/// Today
	/// Yesterday
	/// NextWeek
	/// ThisWeek
	/// LastWeek
	/// NextMonth
	/// ThisMonth
	/// LastMonth
	/// NextYear
	/// ThisYear
	/// LastYear
	/// InRange (between two date specified in the filter dialog)
	/// NextDays
	/// LastDays
	/// Deactivated
	/// </summary>
	[Serializable]
	public enum DateFilterMode {
        Tomorrow = 0,
        Today,
        Yesterday,
        NextWeek,
        ThisWeek,
        LastWeek,
        NextMonth,
        ThisMonth,
        LastMonth,
        NextYear,
        ThisYear,
        LastYear,
        InRange,
        NextDays,
        LastDays,
        Deactivated
	};

	/// <summary>
	/// This enum returns the currently supported models for filtering: Boolean, Date, Enumerate, Numeric and Base filtering
	/// </summary>
	public enum DataToolTypes {
		DTT_Item = 0,
		DTT_Folder,
		DTT_Link,
		DTT_Query,
		CMN_Numeric,
		CMN_Text,
		CMN_Boolean,
		CMN_DateTime,
		CMN_Color,
		CMN_File,
		CMN_Directory,
		CMN_IPAddress,
		CMN_Group,
		CMN_Register,
		CMN_Bitmap,
		CMN_Enumerate,
		CMN_String,
		External,
		DTT_Series
	};

	/// <summary>
	/// The IFilter interface describes the filter objects used for filtering values for different parameter types, see above for the
	/// list of variable types implemented.
	/// </summary>
	public interface IFilter {

		/// <summary>
		///	Property mandatory public get method. 
		///	Determines whether the filter is active or inactive.
		/// </summary>
		bool IsActive   { get; }

		/// <summary>
		///	Property Form public get method.
		/// </summary>
		/// <returns>
		/// Returns the filter dialog form if successfull else null.
		/// </returns>
		System.Windows.Forms.Control Form            { get; }

		/// <summary>
		///	Property XPathCondition public get method.
		///	The routine generates a valid XPath for the filter.
		/// </summary>
		/// <returns>
		/// Returns a valid XPath statement if successfull else an error string.
		/// </returns>
		string XPathCondition   { get; }

		/// <summary>
		///	Property Type public get method.
		///	Returns the filter type supported by this filter model.
		/// </summary>
		/// <returns>
		/// Returns the filter type as defined by the wodel filter model.
		/// </returns>
		DataToolTypes Type          { get; }

		/// <summary>
		///	Property Args public set/get methods.
		///	Sets or returns the private filter parameter definition.
		/// </summary>
		/// <returns>
		/// Returns the private filter parameter definition.
		/// </returns>
		object Args                 { get; set; }
	
	
		/// <summary>
		///	Checks whether a value matches the filter.
		/// </summary>
		/// <returns>
		/// Returns true if the value matches the filter.
		/// </returns>
		/// <param name="value"> 
		///	The value to be filtered.
		/// </param>
		bool IsMatch    (string value);
		/// <summary>
		/// Return the filter options
		/// </summary>
		/// <param name="opt">Sets the filter options</param>
		void GetTypeOptions(Hashtable opt);
	}
}
