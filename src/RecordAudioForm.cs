/*
 * Records sound for one Photo or Video and attaches it as an MP3. Record opens a new waveaudio
 * device under the alias RecSound and starts it, and a timer updates the elapsed time every 250
 * ms. Stop saves the recording to a temporary WAV file and closes the device. It then runs
 * lame.exe, hidden, to encode an MP3 beside the item's media under the gallery's img folder.
 * Finally it sets the item's audiofile, deletes the WAV and asks the main form to refresh. Closing
 * the window also sends close RecSound.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Records from the sound device into a WAV file, which lame.exe encodes into an MP3 beside
	/// the item's image (a video's beside its first stream). The item is a Photo or a Video.
	/// </summary>
	public class RecordAudioForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnRecord;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.Timer tmrElapsed;
		private object item;
		private DateTime startTime;

		private System.ComponentModel.IContainer components;

		public RecordAudioForm(object item)
		{
			InitializeComponent();

			this.item = item;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnRecord = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.lblTime = new System.Windows.Forms.Label();
			this.tmrElapsed = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// btnRecord
			// 
			this.btnRecord.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnRecord.Location = new System.Drawing.Point(8, 40);
			this.btnRecord.Name = "btnRecord";
			this.btnRecord.TabIndex = 0;
			this.btnRecord.Text = "Record";
			this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStop.Location = new System.Drawing.Point(96, 40);
			this.btnStop.Name = "btnStop";
			this.btnStop.TabIndex = 1;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// lblTime
			// 
			this.lblTime.Location = new System.Drawing.Point(8, 8);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(163, 24);
			this.lblTime.TabIndex = 2;
			this.lblTime.Text = "0:00";
			this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tmrElapsed
			// 
			this.tmrElapsed.Interval = 250;
			this.tmrElapsed.Tick += new System.EventHandler(this.tmrElapsed_Tick);
			// 
			// RecordAudioForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(179, 72);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnRecord);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RecordAudioForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Record audio";
			this.Closed += new System.EventHandler(this.RecordAudioForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnRecord_Click(object sender, System.EventArgs e)
		{
			Sound.mciSendString("open new type waveaudio alias RecSound", null, 0, IntPtr.Zero);
			Sound.mciSendString("record RecSound", null, 0, IntPtr.Zero);
			startTime = DateTime.Now;
			tmrElapsed.Start();
			btnRecord.Enabled = false;
			btnStop.Enabled = true;
		}

		private void tmrElapsed_Tick(object sender, System.EventArgs e)
		{
			TimeSpan elapsed = DateTime.Now - startTime;
			// Minutes do not wrap at an hour, so 75 seconds shows 1:15 and 3700 seconds shows
			// 61:40.
			lblTime.Text = string.Format("{0}:{1:00}", (int)elapsed.TotalMinutes, elapsed.Seconds);
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			tmrElapsed.Stop();
			string wavFile = Path.GetTempFileName();
			Sound.mciSendString("stop RecSound", null, 0, IntPtr.Zero);
			Sound.mciSendString("save RecSound \"" + wavFile + "\"", null, 0, IntPtr.Zero);
			Sound.mciSendString("close RecSound", null, 0, IntPtr.Zero);

			string audioFile;
			if (item is Video)
			{
				// A video's MP3 is named after its first stream's file, converted with
				// convertFromUnixPath, and a photo's MP3 after its image file.
				audioFile = PathString.convertFromUnixPath(((item as Video).streams[0] as VideoStream).file);
			}
			else
			{
				audioFile = (item as Photo).imagefile;
			}
			// For example, trips\paris\img_01.jpg becomes trips\paris\img_01.mp3, and that
			// relative value is also what audiofile receives.
			audioFile = Path.ChangeExtension(audioFile, ".mp3");
			string mp3File = Preferences.Preference("ExposeFolder") + "\\img\\" + audioFile;

			ProcessStartInfo startInfo = new ProcessStartInfo(Application.StartupPath + "\\lame.exe", "\"" + wavFile + "\" \"" + mp3File + "\"");
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			// WaitForExit blocks the form until encoding ends, so the WAV is deleted only after
			// lame.exe has finished with it.
			Process.Start(startInfo).WaitForExit();

			if (item is Video)
			{
				(item as Video).audiofile = audioFile;
			}
			else
			{
				(item as Photo).audiofile = audioFile;
			}
			File.Delete(wavFile);
			MainForm.mainForm.UpdateSelectedItemAudio();
			Close();
		}

		/// <summary>
		/// Closing the window while recording frees the device; after Stop it is already closed.
		/// </summary>
		private void RecordAudioForm_Closed(object sender, System.EventArgs e)
		{
			Sound.mciSendString("close RecSound", null, 0, IntPtr.Zero);
		}
	}
}
