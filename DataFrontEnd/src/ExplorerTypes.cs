/*
 * Declares the contract an explorer tree offers a workspace form (context menu, binding, root-item
 * and drag-drop events, visibility), plus integer enums for button kinds, tool strip styles and
 * list view modes.
 */
using System.Windows.Forms;
using ToolInterfaces;
using RendererInterfaces;
using Crom.Controls;
using Crom.Controls.Docking;
using DataToolBox;
using MadcatControls;
using LogManager;
using ItemTypeHandler;

namespace DataFrontEnd
{
    public interface IExplorerTree
    {
        ContextMenuStrip TreeContextMenu { get; set; }
        Control BindToWorkspaceForm(IWorkspaceForm frm);
        event IWorkspaceForm.DisplayEventHandler RootItemChanged;
        event IWorkspaceForm.DragDropEventHandler DragOver;
        event IWorkspaceForm.DragDropEventHandler Drop;
        event IWorkspaceForm.DragDropEventHandler ItemDrag;
        bool Visible { get;set; }
    }
    /// <summary>
    /// Series follows Item and gets 2, while Link is set to 0 even though it is listed last.
    /// </summary>
    public enum ButtonTypes : int{Item=1,Series,Link=0};
    public enum ToolStripStyle : int { TextOnly=0, IconOnly, IconAndText, IconAboveText, BigIcon };

    public enum ListViewRendererModes:int {Icons=0,Details,Tiles,Vertical,Evolution}
}
