/*
 * Tests video import, the preview's stream list and thumbnail capture, and the add-stream dialog,
 * using small FLV files written on the fly. Modal dialogs are driven by timers queued before the
 * click that opens them. Handlers run inside the dialog's message loop, so OnDialogSafe keeps
 * their exceptions in an array. The test rethrows them after the main window closes. Nested
 * dialogs queue their own handler from inside the outer handler, just before the click that opens
 * them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	public class VideoTests
	{
		// A small FLV: header, then one script tag holding onMetaData with width, height and videodatarate.
		static string WriteFlv(string path, int width, int height, double kbps)
		{
			// The tag body is built first so its length is known when the tag header is written
			// below.
			MemoryStream data = new MemoryStream();
			Action<byte[]> put = b => data.Write(b, 0, b.Length);
			// A key is a two-byte length with only the low byte set, so names must stay under 256
			// characters, followed by the ASCII text.
			Action<string> key = s => { put(new byte[] { 0, (byte)s.Length }); put(Encoding.ASCII.GetBytes(s)); };
			Action<string, double> number = (s, v) =>
			{
				key(s);
				data.WriteByte(0);
				// Reversing BitConverter's bytes gives big-endian order on a little-endian host.
				byte[] b = BitConverter.GetBytes(v);
				Array.Reverse(b);
				put(b);
			};
			data.WriteByte(2);
			key("onMetaData");
			put(new byte[] { 8, 0, 0, 0, 3 });
			number("width", width);
			number("height", height);
			number("videodatarate", kbps);
			put(new byte[] { 0, 0, 9 });
			// The body length is stored in two bytes, high byte first, so the body must stay under
			// 65536 bytes.
			int size = (int)data.Length;

			MemoryStream flv = new MemoryStream();
			flv.Write(new byte[] { (byte)'F', (byte)'L', (byte)'V', 1, 5, 0, 0, 0, 9, 0, 0, 0, 0 }, 0, 13);
			flv.Write(new byte[] { 18, 0, (byte)(size >> 8), (byte)size, 0, 0, 0, 0, 0, 0, 0 }, 0, 11);
			data.WriteTo(flv);
			// Callers pass paths like gallery + "-src/clip.flv", a folder beside the gallery,
			// which may not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, flv.ToArray());
			return path;
		}

		// Picks fileName in Mono's file dialog (a CommonDialog.DialogForm) and presses its Open button.
		static void OnFileDialog(string fileName)
		{
			// The dialog starts in the file's folder: Mono's default (Desktop) may not exist, and then
			// it refuses to open anything.
			typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(fileName) });
			// The handler types the path into the dialog's private file-name box and calls its
			// Open handler directly, as a button click would.
			TestUtil.OnDialog("DialogForm", form =>
			{
				FileDialog dialog = TestUtil.Get<FileDialog>(form, "owner");
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = fileName;
				typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty });
			});
		}

		// Runs answer on the dialog, keeping what it throws for the test to rethrow.
		static void OnDialogSafe(string typeName, Exception[] error, Action<Form> answer)
		{
			TestUtil.OnDialog(typeName, form =>
			{
				try
				{
					answer(form);
				}
				catch (Exception e)
				{
					error[0] = e;
					// Closing the dialog ends its modal loop, so the click that opened it returns
					// and the test can rethrow.
					form.Close();
				}
			});
		}

		[Fact]
		public void ImportVideoAddsVideoWithStreamToSelectedAlbum()
		{
			string gallery;
			MainForm main = TestUtil.ShowAlbum("Album", "", out gallery);
			// A 399.6 kbps source must be shown and stored rounded to 400.
			string source = WriteFlv(gallery + "-src/clip.flv", 320, 240, 399.6);
			Exception[] error = new Exception[1];
			string info = null;
			OnFileDialog(source);
			OnDialogSafe("ImportVideoForm", error, form =>
			{
				info = TestUtil.Get<Label>(form, "lblVideoInfo").Text;
				TestUtil.Click(form, "btnImport");
			});
			TestUtil.Click(main, "miFileImportVideo");
			main.Close();
			// Handler errors are rethrown only after the main window has closed, so a failure does
			// not leave it open.
			if (error[0] != null) throw error[0];

			Assert.Equal("320 x 240  @ 400 kbps", info);
			Album album = main.selectedAlbum;
			Video video = Assert.IsType<Video>(Assert.Single(album.items));
			Assert.Equal("clip", video.title);
			VideoStream stream = Assert.IsType<VideoStream>(Assert.Single(video.streams));
			Assert.Equal(400, stream.bitrate);
			// The stored stream path uses a backslash, and the copy under img/album must match the
			// source byte for byte.
			Assert.Equal("album\\clip.flv", stream.file);
			Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(gallery, "img/album/clip.flv")));
		}

		[Fact]
		public void PreviewListsAddsRemovesStreamsAndCapturesThumb()
		{
			string gallery;
			MainForm main = TestUtil.ShowAlbum("Album", "<video><title>clip</title><video><stream bitrate=\"400\"><url>album/clip.flv</url></stream></video></video>" +
				"<video><title>gone</title><video><stream bitrate=\"300\"><url>album/gone.flv</url></stream></video></video>" +
				"<picture><title>still</title><image><url>album/still.jpg</url></image></picture>", out gallery);
			WriteFlv(Path.Combine(gallery, "img/album/clip.flv"), 320, 240, 400);
			string other = WriteFlv(gallery + "-src/hi.flv", 640, 480, 800);
			ListView items = TestUtil.Get<ListView>(main, "lvItems");
			// Row 0 is the clip with one 400 kbps stream whose file exists under img/album;
			// pumping messages lets the main form react to the selection before Preview is
			// clicked.
			items.Items[0].Selected = true;
			Application.DoEvents();
			Video video = (Video)items.Items[0].Tag;

			Exception[] error = new Exception[1];
			string[] listed = null, refused = null, afterAdd = null;
			string defaultDest = null, thumbPreview = null;
			int streamsAfterAdd = 0;
			OnDialogSafe("VideoPreviewForm", error, preview =>
			{
				ComboBox streams = TestUtil.Get<ComboBox>(preview, "cmbStreams");
				listed = new string[] { streams.Text, TestUtil.Get<Label>(preview, "lblVideoInfo").Text };

				// Removing the only stream must be refused with a message.
				refused = TestUtil.AnswerMessageBox(DialogResult.OK);
				TestUtil.Click(preview, "btnRemoveStream");

				OnFileDialog(other);
				// The default destination keeps the first stream's folder with the source's file
				// name, album/hi.flv.
				OnDialogSafe("AddVideoStreamForm", error, form =>
				{
					defaultDest = TestUtil.Get<TextBox>(form, "txtDestFile").Text;
					TestUtil.Click(form, "btnAdd");
				});
				TestUtil.Click(preview, "btnAddStream");
				streamsAfterAdd = video.streams.Count;
				afterAdd = new string[] { streams.Items[0].ToString(), streams.Items[1].ToString() };

				// With two streams, removing the selected one is allowed.
				streams.SelectedIndex = 1;
				TestUtil.Click(preview, "btnRemoveStream");

				OnDialogSafe("CreateVideoThumbForm", error, form =>
				{
					// The preview is rendered on the form's own thread, which owns its controls.
					Label label = TestUtil.Get<Label>(form, "lblThumbPreview");
					Thread ui = Thread.CurrentThread;
					// thumbPreview is set on the first text change and records whether it came
					// from the dialog's thread; WaitFor pumps messages for up to five seconds
					// until then.
					label.TextChanged += delegate { thumbPreview = Thread.CurrentThread == ui ? label.Text : "another thread"; };
					TestUtil.WaitFor(() => thumbPreview != null, 5000);
					TestUtil.Click(form, "btnCreateThumb");
				});
				TestUtil.Click(preview, "btnCapture");
				preview.Close();
			});
			TestUtil.Click(main, "btnPreviewVideo");

			// Capture before the player has sent the movie's size does nothing.
			items.Items[0].Selected = false;
			items.Items[1].Selected = true;
			Application.DoEvents();
			// No handler is queued for the thumb dialog here, so a capture that opened it would
			// block the test.
			OnDialogSafe("VideoPreviewForm", error, preview =>
			{
				TestUtil.Click(preview, "btnCapture");
				preview.Close();
			});
			TestUtil.Click(main, "btnPreviewVideo");

			// A click from the video onto the picture keeps an item under the pointer, so the
			// details are not cleared in between; the picture turns the preview off itself.
			Rectangle row = items.Items[2].Bounds;
			Cursor.Position = items.PointToScreen(new Point(row.Left + 4, row.Top + 4));
			items.Items[1].Selected = false;
			items.Items[2].Selected = true;
			Application.DoEvents();
			// Read before closing, while the main form still shows the picture's selection.
			bool previewAfterPicture = TestUtil.Get<Button>(main, "btnPreviewVideo").Enabled;
			main.Close();
			if (error[0] != null) throw error[0];

			Assert.False(previewAfterPicture);
			Assert.Equal(new string[] { "400 kbps", "320 x 240  @ 400 kbps" }, listed);
			Assert.Contains("only video stream", refused[0]);
			Assert.Equal("album/hi.flv", defaultDest);
			Assert.Equal(2, streamsAfterAdd);
			Assert.Equal(new string[] { "400 kbps", "800 kbps" }, afterAdd);
			Assert.True(File.Exists(Path.Combine(gallery, "img/album/hi.flv")));
			// The 800 kbps stream was removed again, leaving only the original clip stream.
			Assert.Equal("album/clip.flv", Assert.IsType<VideoStream>(Assert.Single(video.streams)).file);

			Assert.StartsWith("Thumbnail preview - ", thumbPreview);
			// The thumbnail is named _th_ plus the video file's base name; Image.FromFile checks
			// that it is a readable image.
			Assert.Equal("album\\_th_clip.jpg", video.thumbfile);
			System.Drawing.Image.FromFile(Path.Combine(gallery, "img/album/_th_clip.jpg")).Dispose();
		}

		[Fact]
		public void CancelledAddStreamLeavesVideoAndFolderAlone()
		{
			string gallery = TestUtil.NewGallery();
			string source = WriteFlv(gallery + "-src/hi.flv", 640, 480, 800);
			Video video = new Video();
			VideoStream first = new VideoStream();
			first.file = "Trips\\Album\\clip.flv";
			video.AddStream(first);
			// Constructing the form already fills the destination from the first stream's folder,
			// keeping its backslashes.
			AddVideoStreamForm form = new AddVideoStreamForm(source, video);
			Assert.Equal("Trips\\Album\\hi.flv", TestUtil.Get<TextBox>(form, "txtDestFile").Text);
			TestUtil.OnDialog("AddVideoStreamForm", f => TestUtil.Click(f, "btnCancel"));
			Assert.Equal(DialogResult.Cancel, form.ShowDialog());
			Assert.Single(video.streams);
			// Cancelling must neither add the stream nor create the destination folder under img.
			Assert.False(Directory.Exists(Path.Combine(gallery, "img/Trips")));
		}
	}
}
