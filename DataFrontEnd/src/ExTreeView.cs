using System.Windows.Forms;

namespace DataFrontEnd
{
	/// <summary>
	/// The explorer's tree of folders.
	/// </summary>
	public class ExTreeView : TreeView
	{
	}
}
