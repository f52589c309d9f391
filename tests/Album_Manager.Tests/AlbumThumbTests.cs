/*
 * Checks the two ways an album or collection gets its thumbnail: cropping one from a selected
 * photo, and choosing one from the files in the thumbs folder. Each test builds a gallery and
 * selects a node. A handler registered before the menu or button click answers the dialog that the
 * click opens. The test then reads the selected album's or collection's thumbfile and the main
 * form's thumb controls.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Album_Manager;
using Xunit;

namespace Album_Manager.Tests
{
	public class AlbumThumbTests
	{
		const string TripPhoto = "<picture><title>a</title><image><url>trip\\a.jpg</url></image></picture>";

		// Photo trip\a.jpg of album "Trip": 300x100, red sides, green middle third.
		private static void SaveTripPhoto(string gallery)
		{
			Directory.CreateDirectory(gallery + "/img/trip");
			using (Bitmap image = new Bitmap(300, 100))
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.Red);
				// The lime band covers x 100 to 199, the centre square of the 300x100 image.
				g.FillRectangle(Brushes.Lime, 100, 0, 100, 100);
				ImageProc.SaveImageAsJPEG(image, gallery + "/img/trip/a.jpg", 95);
			}
		}

		private static Bitmap Load(string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				// The bitmap is copied so the stream can close, since an Image made by FromStream
				// needs its stream open for as long as it lives.
				return new Bitmap(Image.FromStream(fs));
			}
		}

		[Fact]
		public void CreateAlbumThumbCropsCentreAndAssignsIt()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("Trip", TripPhoto, out gallery);
			SaveTripPhoto(gallery);
			ListView lvItems = TestUtil.Get<ListView>(form, "lvItems");
			lvItems.Items[0].Selected = true;
			// The selection is handled later, so the test polls up to 2 s for the form's
			// selectedItem.
			Assert.True(TestUtil.WaitFor(() => TestUtil.Get<object>(form, "selectedItem") != null, 2000));
			string defaultName = null;
			TestUtil.OnDialog("CreateAlbumThumbForm", delegate(Form dialog)
			{
				defaultName = TestUtil.Get<TextBox>(dialog, "txtThumbFile").Text;
				TestUtil.Get<NumericUpDown>(dialog, "numWidth").Value = 40;
				TestUtil.Get<NumericUpDown>(dialog, "numHeight").Value = 40;
				TestUtil.Click(dialog, "btnCreateThumb");
			});
			TestUtil.Click(form, "miCreateAlbumThumb");

			// The default file name is the photo's own name.
			Assert.Equal("a.jpg", defaultName);
			using (Bitmap thumb = Load(gallery + "/img/thumbs/a.jpg"))
			{
				Assert.Equal(new Size(40, 40), thumb.Size);
				// Only the green middle 100x100 is taken, so even the corners are green.
				foreach (Point p in new Point[] { new Point(1, 1), new Point(38, 38) })
				{
					Color c = thumb.GetPixel(p.X, p.Y);
					// JPEG shifts colours slightly, so green is checked by thresholds, not
					// equality.
					Assert.True(c.G > 200 && c.R < 60, c.ToString());
				}
			}
			Assert.Equal("thumbs\\a.jpg", TestUtil.Get<Album>(form, "selectedAlbum").thumbfile);
			Assert.Equal("thumbs\\a.jpg", TestUtil.Get<TextBox>(form, "tbThumbFile").Text);
			form.Close();
		}

		private static int AssignFromThumbList(MainForm form, string file)
		{
			int count = 0;
			TestUtil.OnDialog("ThumbListForm", delegate(Form dialog)
			{
				ListView lvThumbs = TestUtil.Get<ListView>(dialog, "lvThumbs");
				// Counts every thumbnail the list offers before one is chosen.
				count = lvThumbs.Items.Count;
				foreach (ListViewItem item in lvThumbs.Items)
				{
					// Leaves selected only the row whose text matches.
					item.Selected = item.Text == file;
				}
				TestUtil.Click(dialog, "btnAssign");
			});
			TestUtil.Click(form, "btnAssignThumbnail");
			return count;
		}

		[Fact]
		public void ThumbListChoiceIsAssigned()
		{
			string gallery = TestUtil.NewGallery();
			TestUtil.WriteXml(gallery, "albums.xml", "<expose version=\"2.1\"><collection><collection><title>Trips</title><thumb><url>thumbs/c.jpg</url></thumb>" +
				"<album><title>Trip</title><contentxmlurl>album.xml</contentxmlurl></album></collection></collection></expose>");
			TestUtil.WriteXml(gallery, "album.xml", "<expose version=\"2.1\">" + TripPhoto + "</expose>");
			MainForm form = TestUtil.ShowMainForm();
			using (Bitmap image = new Bitmap(88, 56))
			{
				ImageProc.SaveImageAsJPEG(image, gallery + "/img/thumbs/b.jpg", 80);
				ImageProc.SaveImageAsJPEG(image, gallery + "/img/thumbs/c.jpg", 80);
			}
			form.tvAlbums.SelectedNode = form.tvAlbums.Nodes[0].Nodes[0];
			// b.jpg and c.jpg are the two files in thumbs, so the list has two rows; c.jpg is
			// assigned to album Trip.
			Assert.Equal(2, AssignFromThumbList(form, "c.jpg"));
			Assert.Equal("thumbs\\c.jpg", TestUtil.Get<Album>(form, "selectedAlbum").thumbfile);
			Assert.NotNull(TestUtil.Get<PictureBox>(form, "pbAlbumThumb").Image);

			// The collection already shows thumbs\c.jpg, so the text box's handler does not run.
			form.tvAlbums.SelectedNode = form.tvAlbums.Nodes[0];
			AssignFromThumbList(form, "c.jpg");
			Assert.Equal("thumbs\\c.jpg", TestUtil.Get<AlbumCollection>(form, "selectedCollection").thumbfile);
			TestUtil.CloseWithoutSaving(form);
		}
	}
}
