/*
 * Imports a dropped photo into an album's folder at three sizes, checks the resize rules, and
 * reads back an empty gallery folder preference. The import test drops file paths onto the item
 * list and answers the import dialog. It then checks where the files land, their sizes, and that
 * the window's label changes only on the window's own thread.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	/// <summary>
	/// Importing pictures, the item details and the first start's preferences.
	/// </summary>
	public class ImportPicturesTests
	{
		[Fact]
		public void DroppedPicturesAreImportedInThreeSizesAndShown()
		{
			string gallery = TestUtil.NewGallery();
			TestUtil.WriteXml(gallery, "albums.xml", @"<expose version=""2.1""><collection><collection><title>Trips</title>
				<album><title>Paris Nord</title><contentxmlurl>a.xml</contentxmlurl></album></collection></collection></expose>");
			// The source lies outside the gallery, so the import has to copy into it.
			string source = Path.Combine(Path.GetTempPath(), "src-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(source);
			ImageProc.SaveImageAsJPEG(new Bitmap(1000, 500), source + "/My Photo.JPG", 90);
			MainForm form = TestUtil.ShowMainForm();
			form.tvAlbums.SelectedNode = form.tvAlbums.Nodes[0].Nodes[0];

			// The import's thread adds the photos through the main window's thread.
			Thread ui = Thread.CurrentThread;
			int elsewhere = 0;
			// Counts text changes of the photo count label made off the window's thread; the
			// import must make none.
			TestUtil.Get<Label>(form, "lblNumberOfPhotos").TextChanged += delegate { if (Thread.CurrentThread != ui) elsewhere++; };
			TestUtil.OnDialog("ImportPicturesForm", delegate(Form dialog) { TestUtil.Click(dialog, "btnImport"); });
			DataObject data = new DataObject(DataFormats.FileDrop, new string[] { source + "/My Photo.JPG" });
			TestUtil.Call(form, "lvItems_DragDrop", form.lvItems, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
			// The import runs on its own thread, so the count is polled.
			Assert.True(TestUtil.WaitFor(delegate { return form.selectedAlbum.items.Count == 1; }, 10000));
			Assert.Equal(0, elsewhere);

			// The window's X during the import cancels it as Cancel does: the file in progress is finished.
			TestUtil.OnDialog("ImportPicturesForm", delegate(Form dialog) { TestUtil.Click(dialog, "btnImport"); dialog.Close(); });
			// Two copies of the same file. Closing the dialog right after Import cancels it, so
			// only the file in progress is added: the count is 2, checked with no wait.
			data = new DataObject(DataFormats.FileDrop, new string[] { source + "/My Photo.JPG", source + "/My Photo.JPG" });
			TestUtil.Call(form, "lvItems_DragDrop", form.lvItems, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
			Assert.Equal(2, form.selectedAlbum.items.Count);
			Assert.Equal(2, form.lvItems.Items.Count);

			Photo photo = form.selectedAlbum.items[0] as Photo;
			Assert.Equal("My Photo", photo.title);
			// Folder and file names are lower case with underscores: Trips, "Paris Nord" and "My
			// Photo.JPG" give trips\paris_nord\my_photo.jpg. The title keeps "My Photo".
			Assert.Equal("trips\\paris_nord\\my_photo.jpg", photo.imagefile);
			string folder = gallery + "/img/trips/paris_nord/";
			// The 1000x500 source keeps its 2:1 shape at every size: 200x100 small, 600x300 normal
			// and 900x450 large.
			Assert.Equal(new Size(200, 100), Common.JPEGImageSize(folder + "_sm_my_photo.jpg"));
			Assert.Equal(new Size(600, 300), Common.JPEGImageSize(folder + "my_photo.jpg"));
			Assert.Equal(new Size(900, 450), Common.JPEGImageSize(folder + "_lg_my_photo.jpg"));

			form.lvItems.Items[0].Selected = true;
			Application.DoEvents();
			// Selecting the item shows the three sizes as "width x height".
			Assert.Equal("200 x 100", TestUtil.Get<Label>(form, "lblSmallPhotoSize").Text);
			Assert.Equal("600 x 300", TestUtil.Get<Label>(form, "lblNormalPhotoSize").Text);
			Assert.Equal("900 x 450", TestUtil.Get<Label>(form, "lblLargePhotoSize").Text);
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void SmallPicturesAreNeverEnlarged()
		{
			string folder = TestUtil.NewGallery();
			ImageProc.SaveImageAsJPEG(new Bitmap(120, 300), folder + "/a.jpg", 90);
			// The 200x150 small box scales 120x300 by 0.5 to 60x150. The null path skips the
			// normal copy. The whole image fits the 900x680 large box, so l.jpg stays 120x300.
			ImageProc.resizeImageAndSaveThreeCopies(folder + "\\a.jpg", folder + "\\s.jpg", 200, 150, null, 600, 400, folder + "\\l.jpg", 900, 680, 80);
			Assert.Equal(new Size(60, 150), Common.JPEGImageSize(folder + "/s.jpg"));
			Assert.Equal(new Size(120, 300), Common.JPEGImageSize(folder + "/l.jpg"));
			// Only a.jpg, s.jpg and l.jpg exist.
			Assert.Equal(3, Directory.GetFiles(folder).Length);
		}

		[Fact]
		public void EmptyGalleryFolderPreferenceLeavesTheFolderUnset()
		{
			string file = new DirectoryInfo(Application.UserAppDataPath).Parent.FullName + "/preferences.xml";
			// The user's preferences file is kept here and put back, or removed, in finally.
			string before = File.Exists(file) ? File.ReadAllText(file) : null;
			try
			{
				File.WriteAllText(file, "<expose><preference name=\"ExposeFolder\"></preference></expose>");
				Preferences.ReadPreferences();
				// An empty preference reads as an empty string; InitPreferences then turns it into
				// null.
				Assert.Equal("", Preferences.Preference("ExposeFolder"));
				Common.InitPreferences();
				Assert.Null(Preferences.Preference("ExposeFolder"));
			}
			finally
			{
				if (before == null) File.Delete(file); else File.WriteAllText(file, before);
			}
		}
	}
}
