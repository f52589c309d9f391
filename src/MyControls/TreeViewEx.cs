using System.Windows.Forms;

namespace MyControls
{
	/// <summary>
	/// The albums tree. MainForm uses only TreeView's own members.
	/// </summary>
	public class TreeViewEx : TreeView
	{
	}
}
