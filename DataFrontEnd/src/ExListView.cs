using System;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Parameters;

namespace DataFrontEnd
{
	/// <summary>
	/// A list whose columns are known by a key, each with an optional parameter: the parameter's
	/// filter and sorter work on the column when SortAndFilter is set, and the cells whose Tag is a
	/// DrawCellHandler are drawn by its bitmap maker.
	/// </summary>
	public class ExListView : ListView
	{
		public delegate void RefreshHandler();

		/// <summary>Raised when the content must be built again (filters changed).</summary>
		public event RefreshHandler RefreshRequired;

		private const int WM_CONTEXTMENU = 0x7B;

		private Hashtable ColumnParameters;	// ColumnHeader -> IParameter
		private Hashtable Filters;			// ColumnHeader -> IFilter
		private Hashtable mySettings;		// column key -> ColumnPreference
		private bool mySortAndFilter;
		private bool myDefaultHeaderMenu;
		private ContextMenuStrip myHeaderMenu;
		private ColumnHeader SortColumn;
		private bool SortAscending;

		public ExListView()
		{
			ColumnParameters = new Hashtable();
			Filters = new Hashtable();
			mySettings = new Hashtable();
			OwnerDraw = true;
		}

		#region Columns

		public void AddColumn(string Title, object Key)
		{
			AddColumn(Title, Key, null);
		}

		public void AddColumn(string Title, object Key, IParameter Param)
		{
			ColumnHeader col = new ColumnHeader();
			col.Text = Title;
			col.Name = (Key is string) ? (string)Key : Title;
			col.Tag = Key;
			ColumnPreference pref = mySettings[Key] as ColumnPreference;
			if (pref != null) col.Width = pref.Width;
			Columns.Add(col);
			if (Param != null)
			{
				ColumnParameters[col] = Param;
				IFilter flt = ParametersManager.GetFilter(Param.TypeName);
				if (flt != null)
				{
					if (pref != null && pref.FilterArgs != null) flt.Args = pref.FilterArgs;
					// the ENUM filter offers the labels, which the cells show
					if (flt is EnumFilter && ((EnumFilter)flt).Values.Count == 0 && Param is EnumInput)
						foreach (EnumValue v in ((EnumInput)Param).ValuesCollection) ((EnumFilter)flt).Values.Add(new EnumValue(v.Label, v.Label));
					Filters[col] = flt;
				}
			}
		}

		public void ClearColumns()
		{
			Columns.Clear();
			ColumnParameters.Clear();
			Filters.Clear();
			SortColumn = null;
		}

		private ColumnHeader GetColumn(object Key)
		{
			foreach (ColumnHeader col in Columns)
			{
				if (Equals(col.Tag, Key)) return col;
			}
			return null;
		}

		public ListViewItem.ListViewSubItem GetCell(int Row, object Key)
		{
			ColumnHeader col = GetColumn(Key);
			if (col == null) return null;
			ListViewItem itm = Items[Row];
			while (itm.SubItems.Count <= col.Index) itm.SubItems.Add("");
			return itm.SubItems[col.Index];
		}

		public void SetCellValue(int Row, object Key, string Value)
		{
			ListViewItem.ListViewSubItem cell = GetCell(Row, Key);
			if (cell != null) cell.Text = Value;
		}

		public void SetCellColor(int Row, string Key, Color CellColor)
		{
			ListViewItem.ListViewSubItem cell = GetCell(Row, Key);
			if (cell != null) cell.BackColor = CellColor;
		}

		#endregion

		#region User settings

		/// <summary>
		/// Gets or sets the columns settings (column key -> ColumnPreference), kept as the user changes them.
		/// </summary>
		public Hashtable UserSettings
		{
			get
			{
				foreach (ColumnHeader col in Columns) RememberColumn(col);
				return mySettings;
			}
			set
			{
				mySettings = (value != null) ? value : new Hashtable();
			}
		}

		/// <summary>
		/// Puts the columns back in the order and width of the settings.
		/// The columns are placed in ascending order of their saved place, as placing one moves the others.
		/// </summary>
		public void ApplyUserSettings()
		{
			foreach (ColumnHeader col in Columns.Cast<ColumnHeader>().OrderBy(c => mySettings[c.Tag] is ColumnPreference p ? p.DisplayIndex : Columns.Count).ToArray())
			{
				ColumnPreference pref = mySettings[col.Tag] as ColumnPreference;
				if (pref != null)
				{
					col.Width = pref.Width;
					if (pref.DisplayIndex < Columns.Count) col.DisplayIndex = pref.DisplayIndex;
				}
			}
		}

		private ColumnPreference RememberColumn(ColumnHeader col)
		{
			if (!(col.Tag is string)) return null;
			ColumnPreference pref = mySettings[col.Tag] as ColumnPreference;
			if (pref == null)
			{
				pref = new ColumnPreference();
				mySettings[col.Tag] = pref;
			}
			pref.DisplayIndex = col.DisplayIndex;
			pref.Width = col.Width;
			IFilter flt = (IFilter)Filters[col];
			if (flt != null) pref.FilterArgs = flt.Args;
			return pref;
		}

		protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			if (e.ColumnIndex < Columns.Count) RememberColumn(Columns[e.ColumnIndex]);
		}

		#endregion

		#region Sort and filter

		/// <summary>
		/// Gets or sets whether the columns' filters apply and a click on a column sorts the list.
		/// </summary>
		public bool SortAndFilter
		{
			get { return mySortAndFilter; }
			set
			{
				if (value != mySortAndFilter)
				{
					mySortAndFilter = value;
					if (RefreshRequired != null) RefreshRequired();
				}
			}
		}

		/// <summary>
		/// Ends the update: the items that the active filters reject are left out, the rest is sorted.
		/// </summary>
		public new void EndUpdate()
		{
			if (mySortAndFilter)
			{
				for (int i = Items.Count - 1; i >= 0; i--)
				{
					foreach (DictionaryEntry f in Filters)
					{
						ColumnHeader col = (ColumnHeader)f.Key;
						IFilter flt = (IFilter)f.Value;
						ListViewItem itm = Items[i];
						string val = (col.Index < itm.SubItems.Count) ? itm.SubItems[col.Index].Text : null;
						if (flt.IsActive && !flt.IsMatch(val))
						{
							Items.RemoveAt(i);
							break;
						}
					}
				}
				SortItems();
			}
			base.EndUpdate();
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			if (mySortAndFilter)
			{
				ColumnHeader col = Columns[e.Column];
				SortAscending = (col != SortColumn) || !SortAscending;
				SortColumn = col;
				SortItems();
			}
		}

		private void SortItems()
		{
			if (SortColumn != null && SortColumn.ListView == this)
			{
				IParameter p = (IParameter)ColumnParameters[SortColumn];
				IComparer sorter = (p != null) ? ParametersManager.GetSorter(p.TypeName) : null;
				ListViewItemSorter = new CellComparer(SortColumn.Index, sorter, SortAscending);
				ListViewItemSorter = null;
			}
		}

		private class CellComparer : IComparer
		{
			private int Column;
			private IComparer Sorter;
			private bool Ascending;

			public CellComparer(int Column, IComparer Sorter, bool Ascending)
			{
				this.Column = Column;
				this.Sorter = (Sorter != null) ? Sorter : new Comparer(System.Globalization.CultureInfo.CurrentCulture);
				this.Ascending = Ascending;
			}

			public int Compare(object x, object y)
			{
				string a = Text((ListViewItem)x), b = Text((ListViewItem)y);
				int res;
				if (a == "" || b == "") res = a.Length.CompareTo(b.Length);
				else res = Sorter.Compare(a, b);
				return Ascending ? res : -res;
			}

			private string Text(ListViewItem itm)
			{
				return (Column < itm.SubItems.Count) ? itm.SubItems[Column].Text : "";
			}
		}

		#endregion

		#region Header context menu

		public bool UseDefaultHeaderContextMenu
		{
			set { myDefaultHeaderMenu = value; }
		}

		public ContextMenuStrip HeaderContextMenu
		{
			set { myHeaderMenu = value; }
		}

		/// <summary>
		/// A right click on the header (not on the items) shows the header's menu.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CONTEXTMENU && View == View.Details
				&& PointToClient(Cursor.Position).Y < ((TopItem != null) ? TopItem.Bounds.Top : Font.Height + 8))
			{
				ContextMenuStrip menu = myHeaderMenu;
				if (menu == null && myDefaultHeaderMenu) menu = BuildHeaderMenu(GetColumnAt(PointToClient(Cursor.Position).X));
				if (menu != null)
				{
					menu.Show(Cursor.Position);
					return;
				}
			}
			base.WndProc(ref m);
		}

		private ColumnHeader GetColumnAt(int X)
		{
			ColumnHeader[] ordered = new ColumnHeader[Columns.Count];
			foreach (ColumnHeader col in Columns) ordered[col.DisplayIndex] = col;
			int right = 0;
			foreach (ColumnHeader col in ordered)
			{
				right += col.Width;
				if (X < right) return col;
			}
			return null;
		}

		/// <summary>
		/// The default header menu: the filter of the column under the mouse.
		/// </summary>
		private ContextMenuStrip BuildHeaderMenu(ColumnHeader col)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripItem mnu = menu.Items.Add("Filter on " + ((col != null) ? col.Text : "") + "...");
			mnu.Tag = col;
			mnu.Enabled = mySortAndFilter && col != null && Filters[col] != null;
			mnu.Click += new EventHandler(Hdl_FilterMenu_Click);
			return menu;
		}

		private void Hdl_FilterMenu_Click(object sender, EventArgs e)
		{
			ColumnHeader col = (ColumnHeader)((ToolStripItem)sender).Tag;
			IFilter flt = (IFilter)Filters[col];
			Form frm = (Form)flt.Form;
			if (frm.ShowDialog(this) == DialogResult.OK)
			{
				RememberColumn(col);
				if (RefreshRequired != null) RefreshRequired();
			}
		}

		#endregion

		#region Cells drawing

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			e.DrawDefault = (View != View.Details);
			base.OnDrawItem(e);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			DrawCellHandler hdl = e.SubItem.Tag as DrawCellHandler;
			Rectangle r = e.Bounds;
			if (hdl != null && hdl.BitmapMaker != null && r.Width > 0 && r.Height > 0)
			{
				if (hdl.Bitmap == null || hdl.Bitmap.Size != r.Size) hdl.Bitmap = hdl.BitmapMaker(e.SubItem.Text, r.Width, r.Height);
			}
			if (hdl == null || hdl.Bitmap == null)
			{
				e.DrawDefault = true;
			}
			else
			{
				if (e.Item.Selected && FullRowSelect) e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
				else e.DrawBackground();
				e.Graphics.DrawImage(hdl.Bitmap, r.Location);
			}
			base.OnDrawSubItem(e);
		}

		#endregion
	}
}
