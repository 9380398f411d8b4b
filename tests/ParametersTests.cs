/*
 * Fields are built from ATTRIBUTE elements by ParametersManager.BuildParameter, which picks a
 * class from TYPE, reads DEFAULT_VALUE and takes OPTIONS as comma-separated key=value pairs. A
 * field's Value is written to an ITEM element with SaveValueInItem and read back with
 * RestoreValueFromItem. GetFilter and GetSorter give each type's filter and comparer, or null. The
 * filter tests set the Args objects directly or through the filter forms, which apply them when
 * their OK button is clicked. The "WinForms" collection keeps these tests from running in parallel
 * with the other window tests.
 */
using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Parameters;
using Xunit;

// Fields built from their XML definitions (ParametersManager), their filters, filter forms and sorters.
[Collection("WinForms")]
public class ParametersTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so the static directory is set again before every
	/// test.
	/// </summary>
	public ParametersTests()
	{
		// a workspace sets it; FILE, DIR and BMP values are kept relative to it
		FileInput.WorkspaceDirectory = "/ws/";
	}

	/// <summary>
	/// parses a fragment and returns its root; single quotes are valid around XML attribute values.
	/// </summary>
	static XmlElement Xml(string xml)
	{
		var d = new XmlDocument();
		d.LoadXml(xml);
		return d.DocumentElement;
	}

	static T Find<T>(Control c, string name) where T : Control
	{
		// searches all descendants by Name; with no match, [0] throws.
		return (T)c.Controls.Find(name, true)[0];
	}

	/// <summary>
	/// each row holds the definition, the expected class, its default, another value and the
	/// expected ITEM XML, where null means the saved attribute is compared through norm instead.
	/// </summary>
	[Theory]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='STR' DEFAULT_VALUE='abc'/>", "BaseParameter", "abc", "xyz", "<ITEM F=\"xyz\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='TXT' DEFAULT_VALUE='abc' OPTIONS='lines=3'/>", "BaseParameter", "abc", "l1 l2", "<ITEM F=\"l1 l2\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='NUM' DEFAULT_VALUE='3'/>", "NumericInput", "3", "7.5", "<ITEM F=\"7.5\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='DATETIME' DEFAULT_VALUE='2020-01-02 03:04:05'/>", "DateInput", "2020-01-02 03:04:05", "2021-05-06 07:08:09", null)]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='BOOL' DEFAULT_VALUE='YES'/>", "BooleanInput", "YES", "NO", "<ITEM F=\"NO\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='ENUM' DEFAULT_VALUE='g'><ENUM VALUE='r' LABEL='Red'/><ENUM VALUE='g'/></ATTRIBUTE>", "EnumInput", "g", "r", "<ITEM F=\"r\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='COLOR' DEFAULT_VALUE='#FF0000'/>", "ColorInput", "#FF0000", "#00FF00", "<ITEM F=\"#00FF00\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='FILE' DEFAULT_VALUE='/ws/a.txt'/>", "FileInput", "/ws/a.txt", "/ws/b.txt", "<ITEM F=\"b.txt\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='DIR' DEFAULT_VALUE='/ws/d1'/>", "DirectoryInput", "/ws/d1", "/ws/d2", "<ITEM F=\"d2\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='IPADDR' DEFAULT_VALUE='1.2.3.4'/>", "IPAddrInput", "1.2.3.4", "5.6.7.8", "<ITEM F=\"5.6.7.8\" />")]
	[InlineData("<ATTRIBUTE NAME='F' TYPE='BMP' DEFAULT_VALUE='/ws/a.png'/>", "BitmapInput", "/ws/a.png", "/ws/b.png", "<ITEM F=\"b.png\" />")]
	[InlineData("<ATTRIBUTE NAME='G' TYPE='GRP' DEFAULT_VALUE='1,YES'><ATTRIBUTE NAME='N' TYPE='NUM'/><ATTRIBUTE NAME='B' TYPE='BOOL'/></ATTRIBUTE>", "GroupOfFields", "1,YES", "2,NO", "<ITEM N=\"2\" B=\"NO\" />")]
	public void BuildParameter_MakesEachTypeWithItsDefault_AndSavesAndRestoresTheValue(string def, string cls, string dflt, string other, string saved)
	{
		IParameter p = ParametersManager.BuildParameter(Xml(def));
		bool date = cls == "DateInput";
		// Mono's PictureBox starts loading an image as soon as its location is set, and refuses a
		// second load while the first runs (.NET loads it when painting)
		Action settle = () => { if (cls == "BitmapInput") System.Threading.Thread.Sleep(300); };
		// date text is parsed and rewritten in sortable form, so "2020-01-02 03:04:05" and the
		// control's own format both become "2020-01-02T03:04:05".
		Func<string, string> norm = s => date ? DateTime.Parse(s).ToString("s") : s;

		// the class name alone identifies the type, e.g. "FileInput" for TYPE='FILE'.
		Assert.Equal(cls, p.GetType().Name);
		Assert.NotNull(p.FormControl);
		Assert.Equal(norm(dflt), norm(p.Value));

		XmlElement item = Xml("<ITEM/>");
		settle();
		// with "/ws/" as workspace directory, "/ws/b.txt" is saved as "b.txt".
		p.Value = other;
		p.SaveValueInItem(item);
		if (saved != null)
			Assert.Equal(saved, item.OuterXml);
		else
			Assert.Equal(norm(other), norm(item.GetAttribute("F")));
		settle();
		// the value is reset to the default before the restore, so a pass shows the value came
		// from the item.
		p.Value = dflt;
		settle();
		p.RestoreValueFromItem(item);
		Assert.Equal(norm(other), norm(p.Value));
	}

	[Fact]
	public void BuildHTMLString_NamesTheFieldAndEscapesItsValue()
	{
		IParameter s = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='S' TYPE='STR'/>"));
		s.Value = "it's <b>\"bold\"</b> & more";
		// the apostrophe, angle brackets, double quotes and ampersand each become an entity.
		Assert.Equal("<INPUT TYPE='TEXT' NAME='S' VALUE='it&#39;s &lt;b&gt;&quot;bold&quot;&lt;/b&gt; &amp; more'>", s.BuildHTMLString());
		IParameter c = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='C' TYPE='COLOR' DEFAULT_VALUE='#FF0000'/>"));
		// a colour field is expected to produce TYPE='TEXTBOX'.
		Assert.Equal("<INPUT TYPE='TEXTBOX' NAME='C' VALUE='#FF0000'>", c.BuildHTMLString());
		IParameter d = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='D' TYPE='DATETIME' DEFAULT_VALUE='2020-01-02'/>"));
		// the expected value is whatever text the date field reports.
		Assert.Equal($"<INPUT TYPE='TEXT' NAME='D' VALUE='{d.Value}'>", d.BuildHTMLString());
	}

	[Fact]
	public void Options_MandatoryReadonlyLinesAndLength()
	{
		var p = (BaseParameter)ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='S' TYPE='STR' OPTIONS='mandatory=yes,readonly=yes,lines=4,length=5'/>"));
		Assert.True(p.IsMandatory);
		Assert.True(p.DisplayOnly);
		// no DEFAULT_VALUE, so the field starts undefined.
		Assert.True(p.IsUndefined);
		Assert.False(p.HasChanged);
		Assert.Equal(4, p.NumberOfLines);
		Assert.Equal(5, p.MaxNumberOfChars);
		p.Value = "abc";
		Assert.False(p.IsUndefined);
		p.Value = null;
		// values set through Value leave HasChanged false.
		Assert.False(p.HasChanged);
	}

	[Theory]
	[InlineData("showas=slider", "42")]
	[InlineData("showas=hexadecimal", "0x42")]
	public void Numeric_ShowAsModes_DisplayTheValue(string showas, string shown)
	{
		// the default 42 lies in the range 0 to 100; the mode decides the shown text, "42" for the
		// slider and "0x42" for hexadecimal.
		IParameter p = ParametersManager.BuildParameter(Xml($"<ATTRIBUTE NAME='N' TYPE='NUM' DEFAULT_VALUE='42' OPTIONS='mini=0,maxi=100,{showas}'/>"));
		Control c = p.FormControl;
		Assert.Equal(shown, p.Value);
		using (var f = new Form())
		{
			f.Controls.Add(c);
			f.Show();
			// the control is painted once into a bitmap; Math.Max keeps the bitmap at least 1 by
			// 1, since Bitmap rejects a zero size.
			c.DrawToBitmap(new Bitmap(Math.Max(c.Width, 1), Math.Max(c.Height, 1)), new Rectangle(0, 0, 1, 1));
			p.Value = "150";  // beyond maxi: kept
			Assert.Equal(shown, p.Value);
		}
	}

	[Fact]
	public void Numeric_WheelOverTheButtonMovesOneStepPerNotch()
	{
		// a step of 0.25 from the value 1.
		IParameter p = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='N' TYPE='NUM' DEFAULT_VALUE='1' OPTIONS='mini=0,maxi=10,step=0.25,showas=button'/>"));
		PictureBox button = p.FormControl.Controls.OfType<PictureBox>().Single();
		var wheel = typeof(Control).GetMethod("OnMouseWheel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// one notch is SystemInformation.MouseWheelScrollDelta, so one step up gives 1 + 0.25 =
		// 1.25.
		wheel.Invoke(button, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, SystemInformation.MouseWheelScrollDelta) });
		Assert.Equal("1.25", p.Value);
	}

	[Fact]
	public void Group_CloneKeepsTheCurrentValues()
	{
		var g = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='G' TYPE='GRP'><ATTRIBUTE NAME='A' TYPE='STR'/><ATTRIBUTE NAME='B' TYPE='NUM'/></ATTRIBUTE>"));
		// a group's value lists its fields' values in order, comma-separated.
		g.Value = "x,5";
		Assert.Equal("x,5", ((IParameter)g.Clone()).Value);
		// the clone shows fields of its own, the group keeps its fields
		Assert.Single(g.FormControl.Controls.Find("A", true));
	}

	[Fact]
	public void Group_SharedTooltipSetAgainOrClearedStaysUsable()
	{
		var g = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='G' TYPE='GRP'><ATTRIBUTE NAME='A' TYPE='STR' HELP='a hint'/></ATTRIBUTE>"));
		using (var tip = new ToolTip())
		{
			bool disposed = false;
			tip.Disposed += (s, e) => disposed = true;
			// the group receives a ToolTip it does not own.
			g.Tip = tip;
			g.Tip = tip;  // set again, as after a change to the form
			g.Tip = null;
			// checked before the using block disposes the tip itself.
			Assert.False(disposed);
		}
	}

	[Fact]
	public void Enum_TextOfAnUnknownValueIsEmpty()
	{
		// list cells show each row's value through TextHandler
		var e = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='E' TYPE='ENUM'><ENUM VALUE='r' LABEL='Red'/><ENUM VALUE='g' LABEL='Green'/></ATTRIBUTE>"));
		Assert.Equal("Red", e.TextHandler("r"));
		// an empty value and a value not in the list both give empty text.
		Assert.Equal("", e.TextHandler(""));
		Assert.Equal("", e.TextHandler("zz"));
	}

	[Fact]
	public void Enum_RedefinedWithMoreItems_ShowsAndTakesTheNewOnes()
	{
		var e = ParametersManager.BuildParameter(Xml("<ATTRIBUTE NAME='E' TYPE='ENUM' OPTIONS='showas=button'><ENUM VALUE='r'/></ATTRIBUTE>"));
		// the new definition has three items, a default of "b" and no showas option.
		e.XmlDefinition = Xml("<ATTRIBUTE NAME='E' TYPE='ENUM' DEFAULT_VALUE='b'><ENUM VALUE='r'/><ENUM VALUE='g'/><ENUM VALUE='b'/></ATTRIBUTE>");
		Assert.Equal("b", e.Value);
		// the field's control now holds one ComboBox listing all three items.
		Assert.Equal(3, Assert.IsType<ComboBox>(Assert.Single(e.FormControl.Controls.Cast<Control>())).Items.Count);
	}

	/// <summary>
	/// rows give the type, the expected filter class, and two values the sorter must order bigger
	/// first; null for bigger means no sorter is expected.
	/// </summary>
	[Theory]
	[InlineData("STR", "BaseFilter", "b", "a")]
	[InlineData("NUM", "NumericFilter", "10", "9")]
	[InlineData("NUM", "NumericFilter", "1", "abc")]
	[InlineData("NUM", "NumericFilter", "1", null)]
	[InlineData("DATETIME", "DateFilter", "2001-01-01", "2000-12-31")]
	[InlineData("DATETIME", "DateFilter", "2001-01-01", "not a date")]
	[InlineData("BOOL", "BooleanFilter", "YES", "NO")]
	[InlineData("ENUM", "EnumFilter", null, null)]
	[InlineData("COLOR", null, null, null)]
	public void GetFilterAndGetSorter_ForEachType(string type, string filter, string bigger, string smaller)
	{
		IFilter f = ParametersManager.GetFilter(type);
		Assert.Equal(filter, f?.GetType().Name);
		if (f != null)
		{
			Assert.False(f.IsActive);
			// a new filter is inactive and lets every value through.
			Assert.True(f.IsMatch("anything"));
		}
		IComparer s = ParametersManager.GetSorter(type);
		Assert.Equal(bigger == null, s == null);
		if (s != null)
			Assert.True(s.Compare(bigger, smaller) > 0);
	}

	[Fact]
	public void BaseFilter_Modes()
	{
		var f = new BaseFilter(DataToolTypes.CMN_String);
		var a = (BaseFilterArgs)f.Args;
		a.Mode = BaseFilterMode.MatchString;
		a.Condition = "ab";
		// by default the condition matches a substring, ignoring case.
		Assert.True(f.IsMatch("xABy"));
		a.MatchCase = true;
		Assert.False(f.IsMatch("xABy"));
		a.UseRegExp = true;
		// with UseRegExp the condition is a regular expression, here anchored at both ends, so
		// "abcd" fails.
		a.Condition = "^a.c$";
		Assert.True(f.IsMatch("abc"));
		Assert.False(f.IsMatch("abcd"));
		a.Mode = BaseFilterMode.Empty;
		Assert.True(f.IsMatch(""));
		Assert.False(f.IsMatch("a"));
		a.Mode = BaseFilterMode.NotEmpty;
		Assert.False(f.IsMatch(null));
	}

	/// <summary>
	/// rows give the mode, whether bounds count, the value tested against the range 10 to 20, and
	/// the expected result.
	/// </summary>
	[Theory]
	[InlineData(NumericFilterMode.Inclusive, true, "10", true)]
	[InlineData(NumericFilterMode.Inclusive, false, "10", false)]
	[InlineData(NumericFilterMode.Exclusive, true, "10", false)]
	[InlineData(NumericFilterMode.Exclusive, false, "10", true)]
	[InlineData(NumericFilterMode.GreaterThan, false, "10.5", true)]
	[InlineData(NumericFilterMode.LessThan, true, "10.5", false)]
	[InlineData(NumericFilterMode.Inclusive, true, "abc", false)]
	public void NumericFilter_Modes(NumericFilterMode mode, bool bounds, string value, bool match)
	{
		var f = new NumericFilter(DataToolTypes.CMN_Numeric);
		var a = (NumericFilterArgs)f.Args;
		a.Mode = mode;
		a.WithBounds = bounds;
		f.SetRange(10, 20);
		Assert.Equal(match, f.IsMatch(value));
	}

	[Fact]
	public void NumericFilterForm_KeepsAFractionalRangeInACommaCulture()
	{
		var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// fr-FR writes decimals with a comma, so the range must reach the form and return to the
		// filter unchanged through that culture.
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
		try
		{
			var f = new NumericFilter(DataToolTypes.CMN_Numeric);
			f.SetRange(2.5m, 7.5m);
			using (var form = (Form)f.Form)
			{
				form.Show();
				Find<RadioButton>(form, "chkInclusive").Checked = true;
				Find<Button>(form, "btnOK").PerformClick();
			}
			// 2.6 lies inside 2.5 to 7.5, while 2.4 and 7.6 lie outside.
			Assert.True(f.IsMatch("2.6"));
			Assert.False(f.IsMatch("2.4"));
			Assert.False(f.IsMatch("7.6"));
		}
		finally
		{
			// the thread's culture is restored even when an assert fails, so later tests run under
			// their usual culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void EnumAndBooleanFilters_Modes()
	{
		var e = new EnumFilter(DataToolTypes.CMN_Enumerate);
		// inclusive mode matches the checked values, exclusive mode the unchecked ones.
		e.Values.Add(new EnumValue("r", "Red") { Checked = true });
		e.Values.Add(new EnumValue("g", "Green"));
		((EnumFilterArgs)e.Args).Mode = EnumFilterMode.Inclusive;
		Assert.True(e.IsMatch("r"));
		Assert.False(e.IsMatch("g"));
		((EnumFilterArgs)e.Args).Mode = EnumFilterMode.Exclusive;
		Assert.False(e.IsMatch("r"));
		Assert.True(e.IsMatch("g"));

		var b = new BooleanFilter(DataToolTypes.CMN_Boolean);
		((BooleanFilterArgs)b.Args).Activated = true;
		((BooleanFilterArgs)b.Args).Condition = false;
		Assert.True(b.IsMatch("NO"));
		Assert.False(b.IsMatch("YES"));
	}

	/// <summary>
	/// static, so every row of a run measures from the same instant.
	/// </summary>
	static readonly DateTime Now = DateTime.Now;

	[Theory]
	[InlineData(DateFilterMode.Today, 0, 0, true)]
	[InlineData(DateFilterMode.Yesterday, 0, -1, true)]
	[InlineData(DateFilterMode.Tomorrow, 0, 1, true)]
	[InlineData(DateFilterMode.LastDays, 0, -3, true)]
	[InlineData(DateFilterMode.NextDays, 0, 3, true)]
	[InlineData(DateFilterMode.ThisYear, 0, 0, true)]
	[InlineData(DateFilterMode.LastYear, -12, 0, true)]
	[InlineData(DateFilterMode.NextYear, 12, 0, true)]
	[InlineData(DateFilterMode.ThisMonth, 0, 0, true)]
	[InlineData(DateFilterMode.ThisMonth, -12, 0, false)]
	[InlineData(DateFilterMode.LastMonth, -25, 0, false)]
	[InlineData(DateFilterMode.NextMonth, 25, 0, false)]
	public void DateFilter_Modes(DateFilterMode mode, int months, int days, bool match)
	{
		var f = ParametersManager.GetFilter("DATETIME");
		var a = (DateFilterArgs)f.Args;
		a.Mode = mode;
		// five days covers the offsets of three days in the LastDays and NextDays rows.
		a.NbLastDays = 5;
		// noon of the day keeps the test off the day's edges
		string date = Now.Date.AddMonths(months).AddDays(days).AddHours(12).ToString("s");
		Assert.Equal(match, f.IsMatch(date));
		// inversion flips each row's result.
		a.Inverted = true;
		Assert.Equal(!match, f.IsMatch(date));
	}

	[Fact]
	public void DateFilter_WeeksAndRange()
	{
		var f = ParametersManager.GetFilter("DATETIME");
		var a = (DateFilterArgs)f.Args;
		// the Wednesday of last, this and next week (weeks start on Sunday), at noon
		DateTime wed = Now.Date.AddDays(3 - (int)Now.DayOfWeek).AddHours(12);
		// the first day of this week, a date without time, and the last second of the week
		DateTime sun = Now.Date.AddDays(-(int)Now.DayOfWeek), sat = sun.AddDays(7).AddSeconds(-1);
		a.Mode = DateFilterMode.LastWeek;
		Assert.True(f.IsMatch(wed.AddDays(-7).ToString("s")));
		Assert.True(f.IsMatch(sun.AddDays(-7).ToString("s")));
		Assert.True(f.IsMatch(sat.AddDays(-7).ToString("s")));
		// two weeks back lies outside last week.
		Assert.False(f.IsMatch(wed.AddDays(-14).ToString("s")));
		a.Mode = DateFilterMode.ThisWeek;
		Assert.True(f.IsMatch(sun.ToString("s")));
		Assert.True(f.IsMatch(sat.ToString("s")));
		Assert.False(f.IsMatch(sat.AddDays(-7).ToString("s")));
		a.Mode = DateFilterMode.NextWeek;
		Assert.True(f.IsMatch(wed.AddDays(7).ToString("s")));
		Assert.True(f.IsMatch(sun.AddDays(7).ToString("s")));
		Assert.True(f.IsMatch(sat.AddDays(7).ToString("s")));
		a.Mode = DateFilterMode.InRange;
		a.RangeStart = new DateTime(2020, 1, 1);
		a.RangeEnd = new DateTime(2020, 2, 1);
		// the range start itself is outside the range until bounds count.
		Assert.False(f.IsMatch("2020-01-01"));
		a.WithBounds = true;
		Assert.True(f.IsMatch("2020-01-01"));
		// text that is not a date never matches.
		Assert.False(f.IsMatch("not a date"));
	}

	/// <summary>
	/// rows give the type, the control to set, a value that must match after OK and one that must
	/// not; each setup runs twice, the second time with the args replaced after a first form was
	/// built.
	/// </summary>
	[Theory]
	[InlineData("STR", "chkStateEmpty", "", "a", false)]
	[InlineData("NUM", "chkGreater", "5", "0", false)]
	[InlineData("BOOL", "chkFalse", "NO", "YES", false)]
	[InlineData("DATETIME", "cmbMode", "2000-01-01", "2999-01-01", false)]
	[InlineData("STR", "chkStateEmpty", "", "a", true)]
	[InlineData("NUM", "chkGreater", "5", "0", true)]
	[InlineData("BOOL", "chkFalse", "NO", "YES", true)]
	[InlineData("DATETIME", "cmbMode", "2000-01-01", "2999-01-01", true)]
	public void FilterForm_EditsTheFilterArgs(string type, string control, string match, string nomatch, bool argsReplaced)
	{
		IFilter f = ParametersManager.GetFilter(type);
		// a column's saved settings replace the args, here after the form was built once
		Control first = argsReplaced ? f.Form : null;
		if (argsReplaced)
			f.Args = Activator.CreateInstance(f.Args.GetType());
		using (first)
		using (var form = (Form)f.Form)
		{
			form.Show();
			Control c = Find<Control>(form, control);
			if (c is ComboBox cb)
			{
				// the combo's index is taken as the DateFilterMode value; 36500 days, about a
				// century, reaches back past 2000-01-01 but not forward to 2999.
				cb.SelectedIndex = (int)DateFilterMode.LastDays;
				Find<NumericUpDown>(form, "numDays").Value = 36500;
			}
			else
				((RadioButton)c).Checked = true;
			Find<Button>(form, "btnOK").PerformClick();
		}
		// clicking OK activates the filter.
		Assert.True(f.IsActive);
		Assert.True(f.IsMatch(match));
		Assert.False(f.IsMatch(nomatch));
	}

	[Fact]
	public void DateFilterForm_EditsRangeBoundsAndInversion()
	{
		IFilter f = ParametersManager.GetFilter("DATETIME");
		using (var form = (Form)f.Form)
		{
			form.Show();
			Find<ComboBox>(form, "cmbMode").SelectedIndex = (int)DateFilterMode.InRange;
			Find<DateTimePicker>(form, "dtStart").Value = new DateTime(2000, 1, 1);
			Find<DateTimePicker>(form, "dtEnd").Value = new DateTime(2001, 1, 1);
			Find<CheckBox>(form, "chkWithBounds").Checked = true;
			Find<CheckBox>(form, "chkInverted").Checked = true;
			Find<Button>(form, "btnOK").PerformClick();
		}
		// 2000-01-01 is a bound, so it counts as inside the range and inversion rejects it;
		// 2001-06-01 is outside and is accepted.
		Assert.False(f.IsMatch("2000-01-01"));
		Assert.True(f.IsMatch("2001-06-01"));
	}

	[Fact]
	public void EnumFilterForm_EditsModeAndChecks()
	{
		var f = (EnumFilter)ParametersManager.GetFilter("ENUM");
		f.Values.Add(new EnumValue("r", "Red"));
		using (f.Form)
		{
			// values replaced by a longer list after the form was built
			f.Values = new ArrayList { new EnumValue("r", "Red"), new EnumValue("g", "Green") };
			using (var form = (Form)f.Form)
			{
				form.Show();
				Find<RadioButton>(form, "chkInclusive").Checked = true;
				Find<CheckedListBox>(form, "chklstValues").SetItemChecked(1, true);
				Find<Button>(form, "btnOK").PerformClick();
			}
		}
		Assert.True(f.IsMatch("g"));
		// with only "Green" checked in inclusive mode, "r" no longer matches.
		Assert.False(f.IsMatch("r"));
	}
}
