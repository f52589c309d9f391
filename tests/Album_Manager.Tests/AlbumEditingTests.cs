/*
 * Drives the main window as a user would, on a gallery of one empty collection and two albums, the
 * first holding three pictures. Each test writes the gallery's XML, shows the form, then works
 * menus, buttons and tree or list handlers through TestUtil. It checks the albums and items in
 * memory, or the files a save writes. Dialogs and message boxes are answered by handlers set up
 * before the click that opens them.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	/// <summary>
	/// New, removed, renamed and dragged albums, item edits and quitting, through the main window.
	/// </summary>
	public class AlbumEditingTests
	{
		/// <summary>
		/// Root order matters to the tests: Nodes[0] is Trips, Nodes[1] is album A and Nodes[2] is
		/// album B. Only a.xml is written, so B starts with no content file.
		/// </summary>
		const string Gallery = @"<expose version=""2.1""><collection>
	<collection><title>Trips</title></collection>
	<album><title>A</title><contentxmlurl>a.xml</contentxmlurl></album>
	<album><title>B</title><contentxmlurl>b.xml</contentxmlurl></album>
</collection></expose>";

		static MainForm ShowGallery(out string gallery)
		{
			gallery = TestUtil.NewGallery();
			TestUtil.WriteXml(gallery, "albums.xml", Gallery);
			// Only the second picture has a date and location, which the duplicate menus later
			// copy onto the other pictures.
			TestUtil.WriteXml(gallery, "a.xml", @"<expose version=""2.1""><picture><title>one</title><image><url>a/1.jpg</url></image></picture>
				<picture><title>two</title><date>2001</date><location>Rome</location><image><url>a/2.jpg</url></image></picture>
				<picture><title>three</title><image><url>a/3.jpg</url></image></picture></expose>");
			return TestUtil.ShowMainForm();
		}

		static void NewAlbumDialog(MainForm form, string button, string title)
		{
			// The handler is registered before the click at the end, which is the one that opens
			// NewAlbumForm.
			TestUtil.OnDialog("NewAlbumForm", delegate(Form dialog)
			{
				TestUtil.Get<TextBox>(dialog, "txtAlbumTitle").Text = title;
				TestUtil.Click(dialog, "btnCreate");
				// When Create refuses the title, as it does with an empty one, the dialog stays up
				// and Cancel closes it so the click can return.
				if (dialog.Visible) TestUtil.Click(dialog, "btnCancel");
			});
			TestUtil.Click(form, button);
		}

		[Fact]
		public void NewAlbumsAndCollectionsGoWhereChosenAndNeedATitle()
		{
			string gallery;
			MainForm form = ShowGallery(out gallery);
			TreeNode trips = form.tvAlbums.Nodes[0];
			form.tvAlbums.SelectedNode = trips;
			NewAlbumDialog(form, "miAlbumNewAlbum", "Big Day");
			// The file name is built from the collection and the title: Trips and "Big Day" give
			// album_trips_big_day.xml, lower case with the space as an underscore. The new album
			// goes first in Trips and becomes the selection.
			Assert.Equal("album_trips_big_day.xml", (trips.Nodes[0].Tag as Album).xmlfile);
			Assert.Same(trips.Nodes[0], form.tvAlbums.SelectedNode);

			// From an album inside Trips the new collection goes into Trips too.
			NewAlbumDialog(form, "btnAddCollection", "Inner");
			Assert.Equal("Inner", (trips.Nodes[1].Tag as AlbumCollection).title);

			// An empty title creates nothing: Trips keeps its two children and the root keeps its
			// three nodes.
			NewAlbumDialog(form, "btnAddAlbum", "");
			Assert.Equal(2, trips.Nodes.Count);
			Assert.Equal(3, form.tvAlbums.Nodes.Count);
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void RemoveAndRenameAlbumsAndEditTheirFields()
		{
			string gallery;
			MainForm form = ShowGallery(out gallery);
			TreeNode b = form.tvAlbums.Nodes[2];
			form.tvAlbums.SelectedNode = b;
			// The rename handler is called directly with the new label, as the tree would call it
			// after an edit.
			TestUtil.Call(form, "tvAlbums_AfterLabelEdit", form.tvAlbums, new NodeLabelEditEventArgs(b, "Bee"));
			Assert.Equal("Bee", (b.Tag as Album).title);

			TestUtil.Get<TextBox>(form, "tbAlbumXMLFile").Text = "bee.xml";
			TestUtil.Get<TextBox>(form, "tbAlbumDescription").Text = "About\nbee";
			TextBox thumb = TestUtil.Get<TextBox>(form, "tbThumbFile");
			PictureBox pbThumb = TestUtil.Get<PictureBox>(form, "pbAlbumThumb");
			thumb.Text = "thumbs\\bee.jpg";
			// No file exists yet, so nothing is shown.
			Assert.Null(pbThumb.Image);
			ImageProc.SaveImageAsJPEG(new Bitmap(88, 56), gallery + "/img/thumbs/bee.jpg", 80);
			// Setting the same text again raises no TextChanged, so a trailing space is added and
			// then removed to make the box load the new file.
			thumb.Text = "thumbs\\bee.jpg ";
			thumb.Text = "thumbs\\bee.jpg";
			Assert.NotNull(pbThumb.Image);

			form.tvAlbums.SelectedNode = form.tvAlbums.Nodes[1];
			// Removes album A, at Nodes[1].
			TestUtil.Click(form, "btnRemoveAlbum");
			TestUtil.Click(form, "miFileSave");
			string albums = File.ReadAllText(gallery + "/xml/albums.xml");
			Assert.DoesNotContain("<title>A</title>", albums);
			// Tabs and line breaks are stripped first. The description's line break is written as
			// " \n ", and the thumb path is written with a forward slash.
			Assert.Contains("<title>Bee</title><description>About \\n bee</description><thumb><url>thumbs/bee.jpg</url></thumb><contentxmlurl>bee.xml</contentxmlurl>",
				albums.Replace("\t", "").Replace("\r", "").Replace("\n", ""));
			// Saving writes the album's content under its new file name.
			Assert.True(File.Exists(gallery + "/xml/bee.xml"));
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void ItemsAreRemovedMovedToAnotherAlbumAndGetValuesAppliedToAll()
		{
			string gallery;
			MainForm form = ShowGallery(out gallery);
			form.tvAlbums.SelectedNode = form.tvAlbums.Nodes[1];
			Album a = form.selectedAlbum;
			form.lvItems.Items[1].Selected = true;
			// DoEvents lets the selection be handled before the menus read the selected row.
			Application.DoEvents();
			// Each menu copies the selected row's date, location or title onto every item in the
			// album.
			TestUtil.Click(form, "miDuplicateDate");
			TestUtil.Click(form, "miDuplicateLocation");
			TestUtil.Click(form, "miDuplicateTitle");
			foreach (Photo photo in a.items)
			{
				Assert.Equal(new string[] { "two", "2001", "Rome" }, new string[] { photo.title, photo.date, photo.location });
			}
			// Column 2 shows the location, refreshed for the other rows too.
			Assert.Equal("Rome", form.lvItems.Items[2].SubItems[2].Text);

			form.lvItems.Items[0].Selected = true;
			Application.DoEvents();
			// Row 1 is still selected from before, so both rows go and only the third picture
			// remains.
			TestUtil.Click(form, "miItemRemove");
			Assert.Single(a.items);
			Assert.Equal("a\\3.jpg", (a.items[0] as Photo).imagefile);

			// Dragging the last row onto album B moves it there.
			TreeNode b = form.tvAlbums.Nodes[2];
			form.lvItems.Items[0].Selected = true;
			// The drop point is in screen coordinates, two pixels inside B's row.
			Point target = form.tvAlbums.PointToScreen(new Point(b.Bounds.Left + 2, b.Bounds.Top + 2));
			DataObject data = new DataObject(form.lvItems.Items[0]);
			TestUtil.Call(form, "tvAlbums_DragDrop", form.tvAlbums, new DragEventArgs(data, 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Empty(a.items);
			Assert.Equal("a\\3.jpg", ((b.Tag as Album).items[0] as Photo).imagefile);
			TestUtil.CloseWithoutSaving(form);
		}

		// Enters the tree, passes over each offset from the target row's top, then drops.
		static void DragNode(MainForm form, TreeNode moved, TreeNode target, params int[] yInRow)
		{
			DataObject data = new DataObject(moved);
			// DragEnter gets a point of 0,0; only DragOver and the drop get the row's position.
			DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
			TestUtil.Call(form, "tvAlbums_DragEnter", form.tvAlbums, e);
			foreach (int y in yInRow)
			{
				Point screen = form.tvAlbums.PointToScreen(new Point(target.Bounds.Left + 4, target.Bounds.Top + y));
				// The real cursor is moved and waited for, so it agrees with the event's
				// coordinates when DragOver runs.
				Cursor.Position = screen;
				TestUtil.WaitFor(delegate { return Cursor.Position == screen; }, 1000);
				e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move);
				TestUtil.Call(form, "tvAlbums_DragOver", form.tvAlbums, e);
			}
			// The drop reuses the last DragOver's arguments, so it lands at the last offset.
			TestUtil.Call(form, "tvAlbums_DragDrop", form.tvAlbums, e);
		}

		[Fact]
		public void TreeNodesAreReorderedAndNestedByDragging()
		{
			string gallery;
			MainForm form = ShowGallery(out gallery);
			TreeNode trips = form.tvAlbums.Nodes[0];
			// The first drag, of A onto itself: nothing moves.
			DragNode(form, form.tvAlbums.Nodes[1], form.tvAlbums.Nodes[1], 1);
			// B onto the upper half of A: before A.
			DragNode(form, form.tvAlbums.Nodes[2], form.tvAlbums.Nodes[1], 1);
			Assert.Equal(new string[] { "Trips", "B", "A" }, new string[] { form.tvAlbums.Nodes[0].Text, form.tvAlbums.Nodes[1].Text, form.tvAlbums.Nodes[2].Text });
			// A over the upper half of B, then dropped below every node: nothing moves.
			DragNode(form, form.tvAlbums.Nodes[2], form.tvAlbums.Nodes[1], 1, form.tvAlbums.ClientSize.Height - 4 - form.tvAlbums.Nodes[1].Bounds.Top);
			// The second offset in the drag above is ClientSize.Height - 4 less B's top, so the
			// point is 4 pixels above the tree's bottom edge, below every node.
			Assert.Equal(new string[] { "Trips", "B", "A" }, new string[] { form.tvAlbums.Nodes[0].Text, form.tvAlbums.Nodes[1].Text, form.tvAlbums.Nodes[2].Text });

			// A onto the middle of the empty collection: into it.
			DragNode(form, form.tvAlbums.Nodes[2], trips, trips.Bounds.Height / 2);
			// Half the row height hits the middle of Trips, which nests A as its first child and
			// leaves two root nodes.
			Assert.Equal("A", trips.Nodes[0].Text);
			Assert.Equal(2, form.tvAlbums.Nodes.Count);

			// The collection onto its own child: nothing moves.
			DragNode(form, trips, trips.Nodes[0], 1);
			Assert.Equal("A", form.tvAlbums.Nodes[0].Nodes[0].Text);
			Assert.Equal(2, form.tvAlbums.Nodes.Count);
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void QuittingAsksToSave()
		{
			string gallery;
			MainForm form = ShowGallery(out gallery);
			// Answers every message box, and counts them.
			int asked = 0;
			string said = null;
			// The timer reads answer at each tick, so changing it between steps sets the reply for
			// the next box.
			DialogResult answer = DialogResult.Cancel;
			// A Windows Forms timer ticks on the window's thread, also while a modal box runs its
			// message loop, so it can close the boxes that the test's own clicks open.
			Timer answerer = new Timer();
			answerer.Interval = 50;
			answerer.Tick += delegate
			{
				foreach (Form box in Application.OpenForms)
				{
					// Only the program's message box form is answered. msgbox_text keeps the last
					// box's text for the later checks.
					if (box.GetType().Name == "MessageBoxForm" && box.Visible)
					{
						asked++;
						said = TestUtil.Get<string>(box, "msgbox_text");
						// Setting DialogResult closes the modal box with that reply; one box is
						// answered per tick.
						box.DialogResult = answer;
						return;
					}
				}
			};
			answerer.Start();
			TestUtil.Click(form, "miFileQuit");
			// Cancel keeps the window open, after one box.
			Assert.True(form.Visible);

			answer = DialogResult.No;
			form.Close();
			Assert.False(form.Visible);
			// No closes without saving, so albums.xml still holds the text written at the start.
			Assert.Equal(Gallery, File.ReadAllText(gallery + "/xml/albums.xml"));

			form = ShowGallery(out gallery);
			answer = DialogResult.Yes;
			TestUtil.Click(form, "miFileQuit");
			// Yes saves before quitting, making three boxes so far. contentnumber 3 counts A's
			// three pictures, and the preferences file is written too.
			Assert.Equal(3, asked);
			Assert.False(form.Visible);
			Assert.Contains("<contentnumber>3</contentnumber>", File.ReadAllText(gallery + "/xml/albums.xml"));
			Assert.True(File.Exists(new DirectoryInfo(Application.UserAppDataPath).Parent.FullName + "/preferences.xml"));

			// A file that can't be written is reported, and Yes then doesn't quit.
			form = ShowGallery(out gallery);
			// A folder named b.xml stands where B's content file goes, so writing that file fails.
			Directory.CreateDirectory(gallery + "/xml/b.xml");
			TestUtil.Click(form, "miFileQuit");
			// The quit question and the error report make boxes 4 and 5, and the window stays
			// open.
			Assert.Equal(5, asked);
			Assert.StartsWith("Couldn't write b.xml", said);
			Assert.True(form.Visible);
			File.Delete(gallery + "/xml/albums.xml");
			Directory.CreateDirectory(gallery + "/xml/albums.xml");
			TestUtil.Click(form, "miFileSave");
			// Stops answering before the final count.
			answerer.Dispose();
			Assert.Equal(6, asked);
			Assert.StartsWith("Couldn't write albums.xml", said);
			TestUtil.CloseWithoutSaving(form);
		}
	}
}
