// PLACEHOLDER (issue 5)
using System.Windows.Forms;
namespace MyControls
{
	public class TreeViewEx : TreeView { }
}
