// PLACEHOLDER (issue 5)
using System;
using System.Windows.Forms;
namespace MyControls
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
	public delegate void MovedItemEventHandler(object sender, MovedItemEventArgs e);
	public class SubItemEventArgs : EventArgs { public ListViewItem Item; public int SubItem; }
	public class SubItemEndEditingEventArgs : SubItemEventArgs { public string DisplayText; public bool Cancel; }
	public class MovedItemEventArgs : EventArgs { public int FromIndex; public int ToIndex; }
	public class ListViewEx : ListView
	{
		public bool AllowRowReorder;
		public bool DoubleClickActivation;
		public event SubItemEventHandler SubItemClicked;
		public event SubItemEndEditingEventHandler SubItemEndEditing;
		public event MovedItemEventHandler MovedItem;
		public void StartEditing(ListViewItem item, int subItem) { throw new NotImplementedException(); }
	}
}
