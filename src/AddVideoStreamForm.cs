/*
 * Lets the user check a chosen video file in an embedded Flash player and then add it as another
 * stream of an existing Video. The constructor proposes a destination beside the video's first
 * stream and loads playflv.swf with the file. When the movie raises its moviesize command, the
 * form reads the player's bitrate and dimensions. Add copies the file under the gallery folder's
 * img subfolder, appends a VideoStream with that bitrate to the Video, and returns OK. Both Add
 * and closing tell the player to close the movie.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Album_Manager
{
	/// <summary>
	/// Adds another stream of a video: the file is copied under the gallery's img folder and
	/// appended to video.streams with the bitrate the player reports.
	/// </summary>
	public class AddVideoStreamForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDestFile;
		private AxShockwaveFlashObjects.AxShockwaveFlash flashMovie;
		private System.Windows.Forms.Label lblVideoInfo;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnCancel;
		private string movieFile;
		private Video video;
		/// <summary>
		/// Stays 0 until the player's moviesize command sets it, so a stream added before then is
		/// stored with bitrate 0.
		/// </summary>
		private int bitrate;

		private System.ComponentModel.Container components = null;

		public AddVideoStreamForm(string file, Video video)
		{
			InitializeComponent();

			this.movieFile = file;
			this.video = video;

			// The new stream goes beside the first one: its folder and the chosen file's name. A
			// stream read from the gallery's XML has forward slashes, an imported one backslashes.
			string firstFile = (video.streams[0] as VideoStream).file;
			// Keeps everything up to and including the last slash or backslash of the first
			// stream's file, then appends the chosen file's name. First stream
			// "videos/trip/low.flv" and chosen "C:\clips\high.flv" give "videos/trip/high.flv".
			// With no separator, LastIndexOfAny gives -1, so only the name remains. video.streams
			// must hold at least one stream.
			txtDestFile.Text = firstFile.Substring(0, firstFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1) + new FileInfo(file).Name;

			flashMovie.LoadMovie(0, Application.StartupPath + @"\playflv.swf");
			// The player movie receives the file path, with "|noplay" appended, through its
			// movieURL variable.
			flashMovie.SetVariable("movieURL", file + "|noplay");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtDestFile = new System.Windows.Forms.TextBox();
			this.flashMovie = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.lblVideoInfo = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.flashMovie)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Destination file";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// txtDestFile
			// 
			this.txtDestFile.Location = new System.Drawing.Point(8, 24);
			this.txtDestFile.Name = "txtDestFile";
			this.txtDestFile.Size = new System.Drawing.Size(296, 20);
			this.txtDestFile.TabIndex = 1;
			this.txtDestFile.Text = "";
			// 
			// flashMovie
			// 
			this.flashMovie.Enabled = true;
			this.flashMovie.Location = new System.Drawing.Point(8, 56);
			this.flashMovie.Name = "flashMovie";
			this.flashMovie.Size = new System.Drawing.Size(600, 470);
			this.flashMovie.TabIndex = 2;
			this.flashMovie.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.flashMovie_FSCommand);
			// 
			// lblVideoInfo
			// 
			this.lblVideoInfo.Location = new System.Drawing.Point(8, 536);
			this.lblVideoInfo.Name = "lblVideoInfo";
			this.lblVideoInfo.Size = new System.Drawing.Size(128, 16);
			this.lblVideoInfo.TabIndex = 5;
			this.lblVideoInfo.Text = "Video info";
			this.lblVideoInfo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// btnAdd
			// 
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(456, 536);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 3;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(536, 536);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// AddVideoStreamForm
			// 
			this.AcceptButton = this.btnAdd;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(618, 568);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lblVideoInfo);
			this.Controls.Add(this.flashMovie);
			this.Controls.Add(this.txtDestFile);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddVideoStreamForm";
			this.ShowInTaskbar = false;
			this.Text = "Add video stream";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AddVideoStreamForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.flashMovie)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			flashMovie.SetVariable("closeMovie", "");
			// The text box value is relative to the gallery's img folder and is stored as the
			// stream's file.
			string destFile = Preferences.Preference("ExposeFolder") + @"\img\" + txtDestFile.Text;
			FileInfo destFileInfo = new FileInfo(destFile);
			// Creates any missing folders of the destination; CopyTo then overwrites an existing
			// file of that name.
			if (!destFileInfo.Directory.Exists)
				destFileInfo.Directory.Create();
			new FileInfo(movieFile).CopyTo(destFile, true);

			VideoStream vs = new VideoStream();
			// Stores the relative text, not the full path, in the same form as the default taken
			// from the first stream.
			vs.file = txtDestFile.Text;
			vs.bitrate = this.bitrate;
			video.AddStream(vs);

			// Setting DialogResult closes a dialog shown with ShowDialog, which also raises
			// Closing.
			this.DialogResult = DialogResult.OK;
		}

		private void AddVideoStreamForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			flashMovie.SetVariable("closeMovie", "");
		}

		private void flashMovie_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
		{
			if (e.command == "moviesize")
			{
				// int.Parse throws if the player's bitrate variable is not a whole number.
				// Commands other than moviesize are ignored.
				bitrate = int.Parse(flashMovie.GetVariable("bitrate"));
				lblVideoInfo.Text = "" + flashMovie.GetVariable("movieWidth") + " x " + flashMovie.GetVariable("movieHeight") + "  @ " + bitrate + " kbps";
			}
		}
	}
}
