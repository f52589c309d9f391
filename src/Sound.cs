using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Album_Manager
{
	/// <summary>
	/// Plays one MP3 at a time on a background thread through the Windows multimedia API.
	/// </summary>
	public class Sound
	{
		[DllImport("winmm.dll", EntryPoint = "mciSendStringA", CharSet = CharSet.Ansi)]
		internal static extern int mciSendString(string command, StringBuilder returnString, int returnLength, IntPtr hwndCallback);

		private Thread thread = null;
		private string mp3File;
		private StoppedPlayingMP3 callback;
		private volatile bool stopped;

		public void PlayMp3InThread(string mp3File, StoppedPlayingMP3 callback)
		{
			this.mp3File = mp3File;
			this.callback = callback;
			stopped = false;
			thread = new Thread(new ThreadStart(PlayMp3));
			thread.IsBackground = true;
			thread.Start();
		}

		private void PlayMp3()
		{
			mciSendString("open \"" + mp3File + "\" type mpegvideo alias MediaFile", null, 0, IntPtr.Zero);
			mciSendString("play MediaFile wait", null, 0, IntPtr.Zero);
			mciSendString("close MediaFile", null, 0, IntPtr.Zero);
			if (!stopped)
			{
				callback();
			}
		}

		public void StopMp3Thread()
		{
			if (thread == null)
			{
				return;
			}
			stopped = true;
			// Stop is sent again until the thread ends, in case it came before play started.
			do
			{
				mciSendString("stop MediaFile", null, 0, IntPtr.Zero);
			}
			while (!thread.Join(50));
			thread = null;
		}
	}
}
