/*
 * Exercises audio: recording an MP3 for a selected photo or video through the record dialog and
 * lame.exe, then playing it back and removing it. It also covers the dialog shown when lame.exe is
 * missing, and the Sound class's play and stop. The constructor and Dispose make lame.exe present
 * for each test and remove only a copy they placed; xUnit builds a new instance for each test.
 * Recording needs the item's image folder, which MakeItemFolders creates.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	public class AudioTests : IDisposable
	{
		private string lame = Path.Combine(Application.StartupPath, "lame.exe");
		private bool placedLame;

		// Under the test host, Application.StartupPath is the host's folder: lame.exe is put where
		// the program looks for it.
		public AudioTests()
		{
			// placedLame is true only when the copy is made here, so Dispose never deletes a
			// lame.exe that was already there.
			placedLame = !File.Exists(lame);
			if (placedLame)
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lame.exe"), lame);
			}
		}

		public void Dispose()
		{
			if (placedLame)
			{
				File.Delete(lame);
			}
		}

		// Album A's photo (trips\p.jpg) and video (first stream clips/v.flv).
		const string Items = "<picture><title>P</title><image><url>trips/p.jpg</url></image></picture>" +
			"<video><title>V</title><video><stream bitrate=\"300\"><url>clips/v.flv</url></stream></video></video>";

		// The items' folders, where recordings go.
		private static void MakeItemFolders(string gallery)
		{
			Directory.CreateDirectory(Path.Combine(gallery, "img", "trips"));
			Directory.CreateDirectory(Path.Combine(gallery, "img", "clips"));
		}

		private static void Select(MainForm form, int row)
		{
			form.lvItems.Items[row].Selected = true;
			// A condition that is never true turns WaitFor into a 100 ms pause, letting the
			// selection be handled.
			TestUtil.WaitFor(() => false, 100);
		}

		// Clicks Record in MainForm, records for a second and stops.
		private static void Record(MainForm form)
		{
			TestUtil.OnDialog("RecordAudioForm", dialog =>
			{
				TestUtil.Click(dialog, "btnRecord");
				// Gives a recording of about one second.
				TestUtil.WaitFor(() => false, 1000);
				TestUtil.Click(dialog, "btnStop");
			});
			TestUtil.Click(form, "btnRecordAudio");
		}

		[Fact]
		public void RecordingMakesAnMp3ThatPlaysAndIsRemoved()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("A", Items, out gallery);
			MakeItemFolders(gallery);
			Select(form, 0);
			Record(form);

			Photo photo = form.lvItems.Items[0].Tag as Photo;
			// The recording is named after the photo, beside it: trips/p.jpg gives trips\p.mp3.
			Assert.Equal("trips\\p.mp3", photo.audiofile);
			string mp3 = Path.Combine(gallery, "img", "trips", "p.mp3");
			byte[] data = File.ReadAllBytes(mp3);
			// An MP3 begins either with a frame's 0xFF sync byte or with the 'I' of an ID3 tag.
			Assert.True(data[0] == 0xFF || data[0] == 'I', "not an MP3 from lame");
			// Column 4 marks items that have audio.
			Assert.Equal("•", form.lvItems.Items[0].SubItems[4].Text);

			// The end of playback resets the button on the window's thread.
			System.Threading.Thread ui = System.Threading.Thread.CurrentThread;
			int elsewhere = 0;
			// Counts invalidations of the play button made on any thread but this one; the reset
			// at the end of playback must make none.
			TestUtil.Get<Control>(form, "btnPlayAudio").Invalidated += delegate { if (System.Threading.Thread.CurrentThread != ui) elsewhere++; };
			TestUtil.Click(form, "btnPlayAudio");
			Assert.True(form.playingAudio);
			Assert.True(TestUtil.WaitFor(() => !form.playingAudio, 5000), "playback did not end");
			Assert.Equal(0, elsewhere);

			TestUtil.Click(form, "btnRemoveAudio");
			Assert.False(File.Exists(mp3));
			Assert.Equal("", photo.audiofile);
			Assert.Equal("", form.lvItems.Items[0].SubItems[4].Text);
			form.Close();
		}

		[Fact]
		public void VideoAudioGoesBesideItsFirstStream()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("A", Items, out gallery);
			MakeItemFolders(gallery);
			Select(form, 1);
			Record(form);

			Assert.Equal("clips\\v.mp3", (form.lvItems.Items[1].Tag as Video).audiofile);
			Assert.True(File.Exists(Path.Combine(gallery, "img", "clips", "v.mp3")));
			form.Close();
		}

		[Fact]
		public void WithoutLameRecordingShowsMissingAudioEncoderForm()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("A", Items, out gallery);
			MakeItemFolders(gallery);
			Select(form, 0);
			// Renamed rather than deleted, and restored in finally, so later tests and Dispose
			// still find it.
			File.Move(lame, lame + ".away");
			try
			{
				bool shown = false;
				TestUtil.OnDialog("MissingAudioEncoderForm", dialog => { shown = true; dialog.Close(); });
				TestUtil.Click(form, "btnRecordAudio");
				Assert.True(shown);
			}
			finally
			{
				File.Move(lame + ".away", lame);
			}
			form.Close();
		}

		[Fact]
		public void StopEndsPlaybackWithoutCallbackAndMissingFileEndsAtOnce()
		{
			string mp3 = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp3");
			// One MPEG-1 Layer III frame header at 32 kbps, then 40000 bytes: 10 seconds.
			byte[] data = new byte[40004];
			// 32 kbps is 4000 bytes a second, so the 40000 bytes after the header last 10 s.
			data[0] = 0xFF; data[1] = 0xFB; data[2] = 0x10;
			File.WriteAllBytes(mp3, data);
			int called = 0;
			Sound sound = new Sound();
			// Stopping before anything plays must not throw.
			sound.StopMp3Thread();

			DateTime start = DateTime.Now;
			sound.PlayMp3InThread(mp3, () => called++);
			System.Threading.Thread.Sleep(300);
			sound.StopMp3Thread();
			// Stopping 300 ms in ends well before the file's 10 s, and the end callback does not
			// run.
			Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(3));
			Assert.Equal(0, called);

			// A file that does not exist still runs the callback once, within 2 s.
			sound.PlayMp3InThread(mp3 + ".gone", () => called++);
			Assert.True(TestUtil.WaitFor(() => called == 1, 2000));
			File.Delete(mp3);
		}
	}
}
