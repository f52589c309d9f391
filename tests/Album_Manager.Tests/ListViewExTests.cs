/*
 * Exercises the ListViewEx in-place cell editor and drag-and-drop reordering in the main window.
 * It calls the control's protected handlers by reflection instead of sending real input. Each test
 * writes a gallery to disk and opens the main form so that its load fills lvItems. It then acts on
 * rows and checks both the Photo objects behind them and the visible cell text. The drag test also
 * saves and reads the album file back.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MyControls;
using Xunit;

namespace Album_Manager.Tests
{
	public class ListViewExTests
	{
		// Album "Trip"'s photos a, b and c.
		const string Pictures = "<picture><title>a</title><image><url>a.jpg</url></image></picture>" +
			"<picture><title>b</title><image><url>b.jpg</url></image></picture>" +
			"<picture><title>c</title><image><url>c.jpg</url></image></picture>";

		/// <summary>
		/// Joins the titles in list order, so items a, b, c read "abc"; every entry must be a Photo
		/// or the loop's cast throws.
		/// </summary>
		private static string Titles(IList items)
		{
			string titles = "";
			foreach (Photo photo in items)
			{
				titles += photo.title;
			}
			return titles;
		}

		/// <summary>
		/// Uses the passed column width, not the cell's own width, for X; for a 100-pixel column
		/// whose cell starts at X 20, the point's X is 70.
		/// </summary>
		private static Point CellCentre(ListViewItem item, int subItem, int width)
		{
			Rectangle cell = item.SubItems[subItem].Bounds;
			return new Point(cell.X + width / 2, cell.Y + cell.Height / 2);
		}

		[Fact]
		public void EditingADateCellSetsThePhotosDateAndEscapeCancels()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("Trip", Pictures, out gallery);
			ListViewEx lv = form.lvItems;
			// Row 1 holds photo "b"; the Photo in its Tag is the object the edits below must
			// change.
			lv.Items[1].Selected = true;
			Photo photo = (Photo)lv.Items[1].Tag;
			TextBox box = TestUtil.Get<TextBox>(lv, "tbEdit");

			Point pt = CellCentre(lv.Items[1], 1, lv.Columns[1].Width);
			TestUtil.Call(lv, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0));
			Assert.True(box.Visible);
			box.Text = "2004";
			TestUtil.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.False(box.Visible);
			Assert.Equal("2004", photo.date);
			Assert.Equal("2004", lv.Items[1].SubItems[1].Text);

			// Reopening the editor on the same cell shows the committed value; Escape must then
			// leave both the photo and the cell at 2004.
			TestUtil.Call(lv, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0));
			Assert.Equal("2004", box.Text);
			box.Text = "1999";
			TestUtil.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.Equal("2004", photo.date);
			Assert.Equal("2004", lv.Items[1].SubItems[1].Text);

			// Leaving the box keeps the text, here in the location cell.
			lv.StartEditing(lv.Items[1], 2);
			box.Text = "Rome";
			TestUtil.Call(box, "OnLeave", System.EventArgs.Empty);
			Assert.Equal("Rome", photo.location);

			// The Video column (3) is not editable.
			pt = CellCentre(lv.Items[1], 3, lv.Columns[3].Width);
			TestUtil.Call(lv, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0));
			Assert.False(box.Visible);
			form.Close();
		}

		/// <summary>
		/// The drag event carries screen coordinates, so the client point is converted first;
		/// OnDragOver must accept with Move before OnDragDrop gets the same arguments.
		/// </summary>
		private static void Drop(ListViewEx lv, ListViewItem row, Point client)
		{
			Point screen = lv.PointToScreen(client);
			DragEventArgs e = new DragEventArgs(new DataObject(row), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
			TestUtil.Call(lv, "OnDragOver", e);
			Assert.Equal(DragDropEffects.Move, e.Effect);
			TestUtil.Call(lv, "OnDragDrop", e);
		}

		[Fact]
		public void DraggedRowsMoveInTheAlbumAndTheSave()
		{
			// The album's file is trip.xml, which the save is read back from.
			string gallery = TestUtil.NewGallery();
			TestUtil.WriteXml(gallery, "albums.xml",
				"<expose version=\"2.1\"><collection><album><title>Trip</title><contentxmlurl>trip.xml</contentxmlurl></album></collection></expose>");
			TestUtil.WriteXml(gallery, "trip.xml", "<expose version=\"2.1\">" + Pictures + "</expose>");
			MainForm form = TestUtil.ShowMainForm();
			ListViewEx lv = form.lvItems;
			Album album = TestUtil.Get<Album>(form, "selectedAlbum");

			// Dropping "c" onto row 0 puts it before "a", giving cab in both the album and the
			// list.
			Drop(lv, lv.Items[2], CellCentre(lv.Items[0], 1, lv.Columns[1].Width));
			Assert.Equal("cab", Titles(album.items));
			Assert.Equal("c", lv.Items[0].Text);

			// Below the last row moves to the end.
			Rectangle last = lv.Items[2].Bounds;
			Drop(lv, lv.Items[0], new Point(last.X + 10, last.Bottom + 5));
			Assert.Equal("abc", Titles(album.items));
			// Dropping "a", now at row 0, onto "c" at row 2 puts it before "c", so abc becomes
			// bac.
			Drop(lv, lv.Items[0], CellCentre(lv.Items[2], 1, lv.Columns[1].Width));
			Assert.Equal("bac", Titles(album.items));
			Assert.Equal("a", lv.Items[1].Text);

			// The save must write the new order, so the picture titles read back from trip.xml
			// must be bac.
			TestUtil.Click(form, "miFileSave");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(gallery, "xml", "trip.xml"));
			string saved = "";
			foreach (XmlNode title in doc.SelectNodes("/expose/picture/title"))
			{
				saved += title.InnerText;
			}
			Assert.Equal("bac", saved);
			TestUtil.CloseWithoutSaving(form);
		}
	}
}
