/*
 * Implements IFilter for boolean parameters by testing the "YES"/"NO" text values against a
 * BooleanFilterArgs. IsMatch lets everything through until the args are activated. The edit dialog
 * is created on first request and bound to the args object held at that moment. Changes made in
 * the dialog therefore land directly in the args this filter reads. No XPath condition is
 * produced.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Parameters
{
/*****************************************************
* class BooleanFilter
* Filter parameters of type bool.
*
*****************************************************/
public class BooleanFilter : Parameters.IFilter
{
	private BooleanFilterArgs myParams=null;
	private DataToolTypes myType;
	private BooleanFilterForm myForm=null;
	/*************************************************
	 * Constructor
	 *************************************************/
	public BooleanFilter(DataToolTypes type)
	{
		this.myType=type;
		this.myParams=new BooleanFilterArgs();
		this.myForm=null;
	}
	/****************************************************************
	 * IFilter implementation
	 ****************************************************************/
	 /**************************************************
	  * Build the XPath string 
	  **************************************************/
	  public virtual string XPathCondition
	  {
		get
		{
			// Always null, so this filter provides no XPath condition.
			return null;
		}
	  }
	  /***************************************************
	   * Get the strongly typed object definition used by
	   * the filter 
	   ***************************************************/
	  public virtual object Args
	{
		get
		{
			return myParams;
		}
		set
		{
			// A value that is not a BooleanFilterArgs causes an invalid cast exception here.
			myParams=(BooleanFilterArgs)value;
			myForm=null;
		}
	}
	/***********************************************
	 * Get the form to work the filter
	 ************************************************/
	public virtual Control Form
	{
		get
		{
			// The form keeps the args object it was given, so assigning Args drops it and the
			// next call builds one for the new args.
			if (myForm==null) myForm=new BooleanFilterForm(this.myParams);
			return myForm;
		}
	}
	/**********************************************
	 * Get the type of parameter that this filter supports
	 **********************************************/
	public virtual DataToolTypes Type
	{
		get
		{
			return this.myType;
		}
	}
	/**********************************************
	 * Tells if the filter is currently being used or not
	 **********************************************/
	public virtual bool  IsActive
	{
		get
		{
			return myParams.Activated;
		}
	}
	/**********************************************
	 * Check if a value matches the filter
	 **********************************************/
	public virtual bool IsMatch(string value)
	{
		bool result;

		// An inactive filter matches everything, including null.
		if (!(myParams.Activated==true)) return true;
		if (value==null) return false;
		// The comparison is exact and case-sensitive: with Condition true only "YES" matches, so
		// "yes" does not. BooleanInput.Value always produces uppercase text, so its values compare
		// correctly.
		result=((myParams.Condition==true)?(value=="YES"):(value=="NO"));
	
		return result;
	}

	 /***************************************************
	   * Get the extra parameters used by this filter
	   ***************************************************/
	  public virtual void GetTypeOptions(Hashtable opt)
	{
	}

}//BooleanFilter
}
