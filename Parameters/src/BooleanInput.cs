/*
 * Provides a yes/no input that keeps one boolean state and shows it either as a checkbox or as a
 * clickable picture. The picture can be a switch, a slider or a lamp, chosen through the "showas"
 * option. The checkbox and the picture are both created up front and kept in step by
 * RefreshControl, and FormControl hands out whichever one is currently selected. The value is
 * exchanged as "YES" or "NO". The same state drives the drawing delegate, the HTML checkbox string
 * and the copy made by Clone.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Resources;

namespace Parameters
{
public class BooleanInput: Parameters.BaseParameter
{
	/******* vars *************************************/
	private CheckBox chk=null;
	/// <summary>
	/// Shown instead of the checkbox when a "showas" style is chosen; clicking it flips the state.
	/// </summary>
	private PictureBox pic=null;
	private Image img_on=null;
	private Image img_off=null;
	/// <summary>
	/// Images used by BitmapMaker; only the "showas" branches fill them, so they are null while the
	/// checkbox is in use.
	/// </summary>
	private Bitmap small_img_on=null;
	private Bitmap small_img_off=null;
	/// <summary>
	/// Last image returned by BitmapMaker; it may be one of the small images itself rather than a
	/// copy.
	/// </summary>
	private Bitmap my_bmp=null;
	/// <summary>
	/// Single source of truth for the value; both controls only mirror it.
	/// </summary>
	private bool state=false;
	/// <summary>
	/// Either chk or pic, whichever is currently handed out by FormControl.
	/// </summary>
	private Control ctrl=null;
	private BitmapHandler my_hdl=null;

	/******* private functions ************************/
	private void Switch_Handler (object sender, EventArgs e)
	{
		// After toggling, RefreshControl also updates the checkbox, so both views agree even when
		// only the picture is visible.
		state=!state;
		RefreshControl();
	}
	private void Check_Handler (object sender, EventArgs e)
	{
		// RefreshControl writes chk.Checked and so re-enters here, but it writes the same value,
		// so state does not change.
		state=chk.Checked;
	}
	private void RefreshControl()
	{
		chk.Checked=state;
		if (state) pic.Image=img_on;
		else pic.Image=img_off;
	}
	/// <summary>
	/// Loads val into the state first, then returns null in checkbox mode or when either size is
	/// zero. Otherwise it returns the small image for the state, shrunk to fit w by h with its
	/// proportions kept. Example: a 32x32 image with w=16 and h=24 gives factors 0.5 and 0.75, so
	/// it is drawn at 0.5 into a new 16x24 bitmap, filling its top-left 16x16.
	/// </summary>
	private Image BitmapMaker (string val,int w,int h)
	{
		Bitmap bmp=null;
		Graphics g=null;
		float percentage;
		if (w==0||h==0) return null;
	
		this.Value=val;
		if (ctrl==chk)
		{
			my_bmp=null;
		}
		else
		{
			if (this.state) bmp=small_img_on;
			else bmp=small_img_off;
			float perc_w=(float)w/(float)bmp.Width;
			float perc_h=(float)h/(float)bmp.Height;
			percentage=Math.Min(perc_w,perc_h);
			// At a factor of 1 or more the image is returned as it is, never enlarged.
			if (percentage<1.0)
			{
				my_bmp=new Bitmap(w,h);
				g=Graphics.FromImage(my_bmp);
				g.ScaleTransform(percentage,percentage);
				g.DrawImage(bmp,0,0);
			}
			else my_bmp=bmp;
		}
		return my_bmp;
	}
	/**************************************************
	 * constructor 
	 **************************************************/
	public BooleanInput()
	{
		ResourceManager rm=new ResourceManager("Parameters.Resources",System.Reflection.Assembly.GetExecutingAssembly());
		
		chk=new CheckBox();
		chk.Dock=DockStyle.Fill;
		chk.Text="\n\r";
		chk.CheckedChanged+=new EventHandler(Check_Handler);

		pic=new PictureBox();
		pic.Height=48;
		pic.Width=48;
		pic.BorderStyle=BorderStyle.None;
		pic.BackColor=System.Drawing.Color.Transparent;
		pic.Click+=new System.EventHandler(Switch_Handler);
		// The default pictures are the plain switch, but ctrl stays chk until an option switches
		// to the picture.
		img_on=(Bitmap)rm.GetObject("switch_up");
		img_off=(Bitmap)rm.GetObject("switch_down");
		pic.Image=img_off;

		// Points back to this input; this is separate from the Tag property, which is stored on
		// chk.
		pic.Tag=this;
		
		this.state=false;
		this.type_name="BOOL";
		this.ctrl=chk;

		this.my_hdl=new BitmapHandler(this.BitmapMaker);
	}
	/***************************************************
	 * Properties 
	 ***************************************************/
	public override System.Xml.XmlNode XmlDefinition
	{
		set
		{
			myDef=value;
			if (value==null) return;

			if (value.Attributes["NAME"]!=null) myName=value.Attributes["NAME"].Value;
			if (value.Attributes["TYPE"]!=null) type_name=value.Attributes["TYPE"].Value;
			if (value.Attributes["OPTIONS"]!=null) ParametersManager.SetParameterOptions(this,
					         value.Attributes["OPTIONS"].Value);
			if (value.Attributes["DESC"]!=null) myDescr=value.Attributes["DESC"].Value;
			// The default passes through the Value setter, so any text other than "yes" (in any
			// case) leaves the input off.
			if (value.Attributes["DEFAULT_VALUE"]!=null) this.Value=value.Attributes["DEFAULT_VALUE"].Value;
			if (value.Attributes["HELP"]!=null) myHint=value.Attributes["HELP"].Value;
		}
	}

	public override System.Collections.Hashtable Options
	{
		set
		{
			ResourceManager rm=null;
			string show,op;

			rm=new ResourceManager("Parameters.Resources",System.Reflection.Assembly.GetExecutingAssembly());
		
			if (value==null) return;
			myOptions=value;
			// The flags are applied only when the key is present, and only the exact lowercase
			// "yes" turns them on.
			if (value["mandatory"]!=null)
			{
				op=(string)value["mandatory"];
				Mandatory=( op=="yes");
			}
			if (value["readonly"]!=null)
			{
				op=(string)value["readonly"];
				DisplayOnly=(op=="yes");
			}
			if (value["showas"]!=null)
			{
				show=(string)value["showas"];
				if ( show=="yellowswitch")
				{
					ctrl=pic;
					
					img_on=(Bitmap)rm.GetObject("switch_up_yellow");
					img_off=(Bitmap)rm.GetObject("switch_down_yellow");
					small_img_on=(Bitmap)rm.GetObject("yellow_on");
					small_img_off=(Bitmap)rm.GetObject("yellow_off");
				}
				else if ( show=="greenswitch")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("switch_up_green");
					img_off=(Bitmap)rm.GetObject("switch_down_green");
					small_img_on=(Bitmap)rm.GetObject("green_on");
					small_img_off=(Bitmap)rm.GetObject("green_off");
				}
				else if ( show=="redswitch")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("switch_up_red");
					img_off=(Bitmap)rm.GetObject("switch_down_red");
					small_img_on=(Bitmap)rm.GetObject("red_on");
					small_img_off=(Bitmap)rm.GetObject("red_off");
				}
				else if ( show=="redled")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("red_on");
					img_off=(Bitmap)rm.GetObject("red_off");
					small_img_on=(Bitmap)img_on;
					small_img_off=(Bitmap)img_off;
				}
				else if ( show=="greenled")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("green_on");
					img_off=(Bitmap)rm.GetObject("green_off");
					small_img_on=(Bitmap)img_on;
					small_img_off=(Bitmap)img_off;
				}
				else if ( show=="yellowled")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("yellow_on");
					img_off=(Bitmap)rm.GetObject("yellow_off");
					small_img_on=(Bitmap)img_on;
					small_img_off=(Bitmap)img_off;
				}
				else if ( show=="switch")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("switch_up");
					img_off=(Bitmap)rm.GetObject("switch_down");
					small_img_on=(Bitmap)rm.GetObject("red_on");
					small_img_off=(Bitmap)rm.GetObject("red_off");
				}
				else if ( show=="slider")
				{
					ctrl=pic;
					img_on=(Bitmap)rm.GetObject("boolean_button_true");
					img_off=(Bitmap)rm.GetObject("boolean_button_false");
					small_img_on=(Bitmap)img_on;
					small_img_off=(Bitmap)img_off;
				}
				else ctrl=chk;
				// Repaints the newly chosen images with the current state.
				this.RefreshControl();
			}
		}
	}

	public override string Value
	{
		get
		{
			string result;
			if (state) result="YES";
			else result="NO";
			return result;
		}
		set
		{
			// The comparison ignores case: "Yes" gives true, while "true", null or "" give false.
			if (value!=null&&!String.IsNullOrEmpty(value)) state=(value.ToUpper()=="YES");
			else state=false;
			Undefined=String.IsNullOrEmpty(value);
			RefreshControl();
		}
	}

	public override object Tag
	{
		get
		{
			return this.chk.Tag;
		}
		set
		{
			this.chk.Tag=value;
		}
	}
	/**************************************************
	 * Get the type of the input
	 **************************************************/
	public override DataToolTypes Type
	{
		get
		{
			return DataToolTypes.CMN_Boolean;
		}
	}
	/*************************************************
	 * Get or set if the value is a display only information.
	 * Default value is false
	 *************************************************/
	public override bool DisplayOnly
	{
		get
		{
			// Reads only the checkbox; the setter keeps the picture's Enabled in step.
			return chk.Enabled==false;
		}
		set
		{
			chk.Enabled=(value==false);
			pic.Enabled=(value==false);
		}
		
	}
	/***************************************************
	 * Get the header to incorporate the control
	 ***************************************************/
	public override Control FormControl
	{
		get{ return this.ctrl;}
	}
	/***************************************************
	 * Get the handler to draw the bitmap of this object
	 ***************************************************/
	public override BitmapHandler DrawHandler
	{
		get{return my_hdl;}
	}
	/***************************************************
	 * Build a string to use in html forms
	 ***************************************************/
	public override string BuildHTMLString()
	{
		string result;

		// Puts the name and the current YES/NO text straight into the attribute quotes.
		result=String.Format("<INPUT TYPE='CHECKBOX' NAME='{0}' VALUE='{1}'>",this.myName,this.Value);

		return result;
	}//BuildHTMLString
	/**************************************************
	 * clone the object
	 **************************************************/
	public override Object Clone()
	{
		// The definition is applied first, because it may set a default value and options. Options
		// are then applied again and the live state is copied last, so the copy ends up with this
		// object's current value rather than the default. Text fields are copied, while myMenu and
		// myDef are shared references.
		BooleanInput obj=new BooleanInput();
		obj.XmlDefinition=this.myDef;
		obj.Undefined=this.Undefined;
		obj.DisplayOnly=this.IsReadOnly;
		obj.Mandatory=this.Mandatory;
		obj.Options=this.myOptions;
		if (this.state) obj.Value="YES";
		else obj.Value="NO";
		if (this.myName!=null) obj.myName=(string)this.myName.Clone();
		if (this.myDescr!=null) obj.myDescr=(string)this.myDescr.Clone();
		if (this.myHint!=null) obj.myHint=(string)this.myHint.Clone();
		obj.myType=this.myType;
		obj.myMenu=this.myMenu;
		obj.myDef=this.myDef;

		return obj;
	}

}//BooleanInput

}
