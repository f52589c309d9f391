/*
 * Covers dialogs around the main window. These are the first start's preferences prompt, the
 * single image folder browser whose selected files are dropped onto the item list to import, and
 * the image viewer opened from the small photo. Each dialog is driven by a handler registered
 * before the call that shows it. The results are checked on preferences, gallery folders and the
 * form's fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Album_Manager;
using Xunit;

namespace Album_Manager.Tests
{
	public class DialogTests
	{
		static void SaveImage(string path, int width, int height)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				ImageProc.SaveImageAsJPEG(bitmap, path, 80);
			}
		}

		const string TripPhoto = "<picture><title>a</title><image><url>trip/a.jpg</url></image></picture>";

		// Photo trip\a.jpg of album "Trip" (40x30) and its small copy.
		static void SaveTripPhoto(string gallery)
		{
			string trip = Path.Combine(gallery, "img", "trip");
			Directory.CreateDirectory(trip);
			SaveImage(Path.Combine(trip, "a.jpg"), 40, 30);
			// The small copy has a different size, so the viewer test can tell which of the two
			// files is shown.
			SaveImage(Path.Combine(trip, "_sm_a.jpg"), 20, 15);
		}

		[Fact]
		public void FirstStartRefusesEmptyFolderThenLoadsChosenGallery()
		{
			string gallery = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(gallery);
			// Clearing the gallery folder makes the next ShowMainForm open the preferences first.
			Preferences.SetPreference("ExposeFolder", null);
			string[] refusal = null;
			bool openAfterRefusal = false;
			TestUtil.OnDialog("PreferencesForm", delegate(Form prefs)
			{
				// The message box refusing the empty folder is answered OK, and its text is kept
				// in refusal.
				refusal = TestUtil.AnswerMessageBox(DialogResult.OK);
				TestUtil.Click(prefs, "btnOK");
				// With the folder still empty, the dialog stays open after the first OK.
				openAfterRefusal = prefs.Visible;
				TestUtil.Get<TextBox>(prefs, "tbExposeFolder").Text = gallery;
				TestUtil.Click(prefs, "btnOK");
			});
			MainForm form = TestUtil.ShowMainForm();

			Assert.NotNull(refusal[0]);
			Assert.True(openAfterRefusal);
			Assert.Equal(gallery, Preferences.Preference("ExposeFolder"));
			// Accepting the folder creates its xml and img\thumbs folders.
			Assert.True(Directory.Exists(Path.Combine(gallery, "xml")));
			Assert.True(Directory.Exists(Path.Combine(gallery, "img", "thumbs")));
			Assert.Contains(gallery, form.Text);
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void ImageFolderBrowserIsSingleAndItsDragImportsImages()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("Trip", TripPhoto, out gallery);
			SaveTripPhoto(gallery);
			string source = Path.Combine(gallery, "source");
			Directory.CreateDirectory(source);
			SaveImage(Path.Combine(source, "b.jpg"), 30, 20);
			SaveImage(Path.Combine(source, "c.JPEG"), 20, 30);
			// Only b.jpg and c.JPEG are images: the text file is left out of the list, and the
			// upper-case .JPEG extension is accepted.
			File.WriteAllText(Path.Combine(source, "notes.txt"), "not an image");

			TestUtil.Click(form, "miToolsImageFolderBrowser");
			ImageFolderBrowserForm browser = TestUtil.Get<ImageFolderBrowserForm>(form, "imageFolderBrowserForm");
			// A second click reuses the open browser.
			TestUtil.Click(form, "miToolsImageFolderBrowser");
			Assert.Same(browser, TestUtil.Get<ImageFolderBrowserForm>(form, "imageFolderBrowserForm"));

			TestUtil.Get<TextBox>(browser, "tbFolder").Text = source;
			TestUtil.Call(browser, "LoadThumbnails");
			ListView lvImages = TestUtil.Get<ListView>(browser, "lvImages");
			Assert.Equal(2, lvImages.Items.Count);
			foreach (ListViewItem item in lvImages.Items)
			{
				item.Selected = true;
			}
			DataObject data = (DataObject)TestUtil.Call(browser, "SelectedFilesData");

			TestUtil.OnDialog("ImportPicturesForm", delegate(Form import)
			{
				TestUtil.Click(import, "btnImport");
			});
			TestUtil.Call(form, "lvItems_DragDrop", TestUtil.Get<object>(form, "lvItems"),
				new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
			Album album = TestUtil.Get<Album>(form, "selectedAlbum");
			// The import runs on its own thread, so the count is polled: A's photo plus the two
			// dropped ones make three.
			Assert.True(TestUtil.WaitFor(() => album.items.Count == 3, 10000));
			// The imported c.JPEG is stored with a lower-case jpg extension.
			Assert.True(File.Exists(Path.Combine(gallery, "img", "trip", "c.jpg")));

			browser.Close();
			// Closing the browser clears the form's field, so the next click makes a new browser.
			Assert.Null(TestUtil.Get<ImageFolderBrowserForm>(form, "imageFolderBrowserForm"));
			TestUtil.Click(form, "miToolsImageFolderBrowser");
			ImageFolderBrowserForm next = TestUtil.Get<ImageFolderBrowserForm>(form, "imageFolderBrowserForm");
			Assert.NotNull(next);
			Assert.NotSame(browser, next);
			next.Close();
			form.Close();
		}

		[Fact]
		public void DoubleClickOnSmallPhotoShowsTheImage()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("Trip", TripPhoto, out gallery);
			SaveTripPhoto(gallery);
			TestUtil.Get<ListView>(form, "lvItems").Items[0].Selected = true;
			Size shown = Size.Empty;
			string title = null;
			TestUtil.OnDialog("ImageViewForm", delegate(Form view)
			{
				shown = ((ImageViewForm)view).pbImage.Image.Size;
				title = view.Text;
				view.Close();
			});
			TestUtil.Call(form, "pbSmallPhoto_DoubleClick", null, EventArgs.Empty);

			// The viewer shows the 40x30 full photo, not the 20x15 small copy, and its title is
			// the item's path.
			Assert.Equal(new Size(40, 30), shown);
			Assert.Equal("trip\\a.jpg", title);
			form.Close();
		}
	}
}
