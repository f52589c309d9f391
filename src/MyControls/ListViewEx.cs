using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyControls
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
	public delegate void MovedItemEventHandler(object sender, MovedItemEventArgs e);

	public class SubItemEventArgs : EventArgs
	{
		public ListViewItem Item;
		public int SubItem;

		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			Item = item;
			SubItem = subItem;
		}
	}

	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		public string DisplayText;
		public bool Cancel;

		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel) : base(item, subItem)
		{
			DisplayText = displayText;
			Cancel = cancel;
		}
	}

	/// <summary>
	/// The row at FromIndex was put before the row that was at ToIndex; a ToIndex of the row
	/// count means the end.
	/// </summary>
	public class MovedItemEventArgs : EventArgs
	{
		public int FromIndex;
		public int ToIndex;

		public MovedItemEventArgs(int fromIndex, int toIndex)
		{
			FromIndex = fromIndex;
			ToIndex = toIndex;
		}
	}

	/// <summary>
	/// A details list whose cells are edited in place and whose rows are reordered by dragging.
	/// </summary>
	public class ListViewEx : ListView
	{
		public bool AllowRowReorder = false;
		public bool DoubleClickActivation = false;

		public event SubItemEventHandler SubItemClicked;
		public event SubItemEndEditingEventHandler SubItemEndEditing;
		public event MovedItemEventHandler MovedItem;

		private TextBox tbEdit;
		private ListViewItem editItem = null;
		private int editSubItem;

		public ListViewEx()
		{
			tbEdit = new TextBox();
			tbEdit.Visible = false;
			tbEdit.KeyDown += new KeyEventHandler(tbEdit_KeyDown);
			tbEdit.Leave += new EventHandler(tbEdit_Leave);
		}

		public void StartEditing(ListViewItem item, int subItem)
		{
			EndEditing(false);

			// The box goes on the list's parent, over the cell, as Mono shows no control placed
			// inside a ListView. The first sub-item's bounds span the whole row, so the width
			// comes from the column.
			Rectangle cell = item.SubItems[subItem].Bounds;
			Point location = Parent.PointToClient(PointToScreen(cell.Location));
			tbEdit.Bounds = new Rectangle(location.X, location.Y, Columns[subItem].Width, cell.Height);
			Parent.Controls.Add(tbEdit);
			tbEdit.Text = item.SubItems[subItem].Text;
			editItem = item;
			editSubItem = subItem;

			tbEdit.Visible = true;
			tbEdit.BringToFront();
			tbEdit.Focus();
			tbEdit.SelectAll();
		}

		private void EndEditing(bool cancel)
		{
			if (editItem == null)
			{
				return;
			}

			// Cleared first: hiding the focused box leaves it, which comes back here.
			ListViewItem item = editItem;
			editItem = null;
			if (!cancel)
			{
				item.SubItems[editSubItem].Text = tbEdit.Text;
			}
			tbEdit.Visible = false;

			if (SubItemEndEditing != null)
			{
				SubItemEndEditing(this, new SubItemEndEditingEventArgs(item, editSubItem, tbEdit.Text, cancel));
			}
		}

		private void tbEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				EndEditing(e.KeyCode == Keys.Escape);
			}
		}

		private void tbEdit_Leave(object sender, EventArgs e)
		{
			EndEditing(false);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!DoubleClickActivation)
			{
				RaiseSubItemClicked(e);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (DoubleClickActivation)
			{
				RaiseSubItemClicked(e);
			}
		}

		private void RaiseSubItemClicked(MouseEventArgs e)
		{
			ListViewHitTestInfo hit = HitTest(e.X, e.Y);
			if (hit.Item != null && hit.SubItem != null && SubItemClicked != null)
			{
				SubItemClicked(this, new SubItemEventArgs(hit.Item, hit.Item.SubItems.IndexOf(hit.SubItem)));
			}
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			if (AllowRowReorder && e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				e.Effect = DragDropEffects.Move;
			}
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (AllowRowReorder && e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				ListViewItem item = e.Data.GetData(typeof(ListViewItem)) as ListViewItem;
				int fromIndex = item.Index;

				// Before the first row whose bottom is below the pointer, or at the end.
				Point pt = PointToClient(new Point(e.X, e.Y));
				int toIndex = Items.Count;
				foreach (ListViewItem row in Items)
				{
					if (pt.Y < row.Bounds.Bottom)
					{
						toIndex = row.Index;
						break;
					}
				}

				if (toIndex != fromIndex && toIndex != fromIndex + 1)
				{
					Items.RemoveAt(fromIndex);
					Items.Insert(toIndex > fromIndex ? toIndex - 1 : toIndex, item);
					if (MovedItem != null)
					{
						MovedItem(this, new MovedItemEventArgs(fromIndex, toIndex));
					}
				}
			}
			base.OnDragDrop(e);
		}
	}
}
