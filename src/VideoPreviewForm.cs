/*
 * Shows a Flash player preview of one video's streams and lets the user switch, add or remove
 * streams, and grab a frame for a thumbnail. The combo box holds one bitrate entry per stream, in
 * the order of video.streams, so a combo index is also a stream index. Choosing a stream passes
 * its file path to the movie through movieURL. The movie answers with a moviesize FSCommand, and
 * the capture button needs that size to crop the frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Album_Manager
{
	public class VideoPreviewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCapture;
		private System.ComponentModel.IContainer components;
		private AxShockwaveFlashObjects.AxShockwaveFlash flashMovie;
		private Video video;
		private System.Windows.Forms.Label lblVideoInfo;
		private int stream;
		/// <summary>
		/// Movie width and height in pixels, zero until the movie reports them through the
		/// moviesize FSCommand.
		/// </summary>
		private int movieWidth;
		private int movieHeight;
		private System.Windows.Forms.ComboBox cmbStreams;
		private System.Windows.Forms.Button btnAddStream;
		private System.Windows.Forms.Button btnRemoveStream;
		private int bitrate;

		public VideoPreviewForm(Video video, int stream)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.video = video;
			this.stream = stream;

			// Loads the player movie into layer 0 of the Flash control; the video file itself is
			// only given later through movieURL.
			flashMovie.LoadMovie(0,Application.StartupPath + @"\playflv.swf");

			foreach (VideoStream vs in video.streams)
			{
				cmbStreams.Items.Add(vs.bitrate.ToString() + " kbps");
			}
			cmbStreams.Text = (video.streams[stream] as VideoStream).bitrate.ToString() + " kbps";

		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は、false です。</param>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VideoPreviewForm));
			this.btnCapture = new System.Windows.Forms.Button();
			this.lblVideoInfo = new System.Windows.Forms.Label();
			this.flashMovie = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.cmbStreams = new System.Windows.Forms.ComboBox();
			this.btnAddStream = new System.Windows.Forms.Button();
			this.btnRemoveStream = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.flashMovie)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCapture
			// 
			this.btnCapture.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCapture.Location = new System.Drawing.Point(488, 504);
			this.btnCapture.Name = "btnCapture";
			this.btnCapture.Size = new System.Drawing.Size(120, 23);
			this.btnCapture.TabIndex = 4;
			this.btnCapture.Text = "Capture to thumbnail";
			this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
			// 
			// lblVideoInfo
			// 
			this.lblVideoInfo.Location = new System.Drawing.Point(8, 488);
			this.lblVideoInfo.Name = "lblVideoInfo";
			this.lblVideoInfo.Size = new System.Drawing.Size(168, 16);
			this.lblVideoInfo.TabIndex = 5;
			this.lblVideoInfo.Text = "Stream info";
			// 
			// flashMovie
			// 
			this.flashMovie.Enabled = true;
			this.flashMovie.Location = new System.Drawing.Point(8, 8);
			this.flashMovie.Name = "flashMovie";
			this.flashMovie.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("flashMovie.OcxState")));
			this.flashMovie.Size = new System.Drawing.Size(600, 470);
			this.flashMovie.TabIndex = 7;
			this.flashMovie.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.flashMovie_FSCommand);
			// 
			// cmbStreams
			// 
			this.cmbStreams.Location = new System.Drawing.Point(8, 504);
			this.cmbStreams.Name = "cmbStreams";
			this.cmbStreams.Size = new System.Drawing.Size(121, 21);
			this.cmbStreams.TabIndex = 8;
			this.cmbStreams.SelectedIndexChanged += new System.EventHandler(this.cmbStreams_SelectedIndexChanged);
			// 
			// btnAddStream
			// 
			this.btnAddStream.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddStream.Location = new System.Drawing.Point(136, 504);
			this.btnAddStream.Name = "btnAddStream";
			this.btnAddStream.TabIndex = 9;
			this.btnAddStream.Text = "Add stream";
			this.btnAddStream.Click += new System.EventHandler(this.btnAddStream_Click);
			// 
			// btnRemoveStream
			// 
			this.btnRemoveStream.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnRemoveStream.Location = new System.Drawing.Point(216, 504);
			this.btnRemoveStream.Name = "btnRemoveStream";
			this.btnRemoveStream.Size = new System.Drawing.Size(88, 23);
			this.btnRemoveStream.TabIndex = 10;
			this.btnRemoveStream.Text = "Remove stream";
			this.btnRemoveStream.Click += new System.EventHandler(this.btnRemoveStream_Click);
			// 
			// VideoPreviewForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(618, 536);
			this.Controls.Add(this.btnRemoveStream);
			this.Controls.Add(this.btnAddStream);
			this.Controls.Add(this.cmbStreams);
			this.Controls.Add(this.flashMovie);
			this.Controls.Add(this.lblVideoInfo);
			this.Controls.Add(this.btnCapture);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "VideoPreviewForm";
			this.ShowInTaskbar = false;
			this.Text = "   Video preview";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.VideoPreviewForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.flashMovie)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCapture_Click(object sender, System.EventArgs e)
		{
			// There is nothing to capture until the moviesize FSCommand has given the movie's size.
			if (movieWidth == 0 || movieHeight == 0)
			{
				return;
			}
			// Copies the pixels currently shown by the Flash control into a bitmap of the
			// control's full size with BitBlt.
			Graphics gSystem = flashMovie.CreateGraphics();
			Bitmap bmpSystemScreen = new Bitmap(flashMovie.Size.Width, flashMovie.Size.Height, gSystem);

			Graphics gMem = Graphics.FromImage(bmpSystemScreen);
			IntPtr hdcSystem = gSystem.GetHdc();
			IntPtr hdcMem = gMem.GetHdc();
			ImageProc.BitBlt(hdcMem, 0, 0, flashMovie.Width, flashMovie.Height,
				hdcSystem, 0, 0, ImageProc.TernaryRasterOperations.SRCCOPY);
			gSystem.ReleaseHdc(hdcSystem);
			gMem.ReleaseHdc(hdcMem);
			gSystem.Dispose();
			gMem.Dispose();

			Bitmap bmpTrueVideo = new Bitmap(movieWidth, movieHeight);
			// Crops the movie centred in the control, with 70 pixels left out at the bottom; for a
			// 600 x 470 control and a 320 x 240 movie the source starts at x = (600-320)/2 = 140
			// and y = (470-70-240)/2 = 80.
			int iposX = (flashMovie.Size.Width - movieWidth) / 2;
			int iposY = ((flashMovie.Size.Height - 70) - movieHeight) / 2;
			Rectangle rectSrc = new Rectangle(iposX, iposY, movieWidth, movieHeight);
			Rectangle rectDest = new Rectangle(0, 0, movieWidth, movieHeight);
			Graphics gTrueVideo = Graphics.FromImage(bmpTrueVideo);
			gTrueVideo.DrawImage(bmpSystemScreen, rectDest, rectSrc, GraphicsUnit.Pixel);
			gTrueVideo.Dispose();

			// Bitmap処理完了ら後始末.
			bmpSystemScreen.Dispose();

			// Create Thumb.
			CreateVideoThumbForm createVideoThumbForm = new CreateVideoThumbForm(bmpTrueVideo,video);

			// The cropped bitmap is disposed only after the thumbnail dialog has closed.
			createVideoThumbForm.ShowDialog();
			bmpTrueVideo.Dispose();
		}

		private void VideoPreviewForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Sets the movie's closeMovie variable as the form closes.
			flashMovie.SetVariable("closeMovie","");
		}

		private void flashMovie_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
		{
			if (e.command == "moviesize")
			{
				// Int32.Parse throws if the movie sets any of these variables to something that is
				// not a whole number.
				movieWidth  = Int32.Parse(flashMovie.GetVariable("movieWidth"));
				movieHeight = Int32.Parse(flashMovie.GetVariable("movieHeight"));
				bitrate     = Int32.Parse(flashMovie.GetVariable("bitrate"));
				// Info.
				lblVideoInfo.Text = "" + movieWidth + " x " + movieHeight + "  @ " + bitrate + " kbps";
			}
		}

		private void cmbStreams_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cmbStreams.SelectedIndex < 0)
			{
				return;
			}
			// Stops and rewinds the current stream before pointing the player at the chosen
			// stream's file in the img folder under the ExposeFolder preference.
			flashMovie.SetVariable("closeMovie","");
			flashMovie.Rewind();
			VideoStream video_stream = video.streams[cmbStreams.SelectedIndex] as VideoStream;
			String folder = Preferences.Preference("ExposeFolder");
			String video_path = folder + @"\img\" + video_stream.file;
			flashMovie.SetVariable("movieURL",video_path + "|noplay");

		}

		private void btnAddStream_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Select the video to import";
			ofd.Filter = "FLV Videos (*.flv)|*.flv";
			ofd.Multiselect = false;
			if (ofd.ShowDialog() != DialogResult.Cancel)
			{
				AddVideoStreamForm avsf = new AddVideoStreamForm(ofd.FileName,video);
				if (avsf.ShowDialog() == DialogResult.OK)
				{
					// After the dialog returns OK, the list is rebuilt from video.streams so combo
					// indexes stay in step with the streams.
					cmbStreams.Items.Clear();
					foreach (VideoStream vs in video.streams)
					{
						cmbStreams.Items.Add(vs.bitrate.ToString() + " kbps");
					}
				}
			}

		}

		private void btnRemoveStream_Click(object sender, System.EventArgs e)
		{
			// At least one stream must remain in the video.
			if (video.streams.Count == 1)
			{
				MessageBox.Show("Cannot remove the only video stream in a video","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			if (cmbStreams.SelectedIndex < 0)
			{
				return;
			}
			
			flashMovie.SetVariable("closeMovie","");
			flashMovie.Rewind();
			// Both removals use the same SelectedIndex, read before the combo entry goes, so the
			// list and video.streams stay aligned.
			video.streams.Remove(video.streams[cmbStreams.SelectedIndex]);
			cmbStreams.Items.RemoveAt(cmbStreams.SelectedIndex);
			// Selecting the first entry raises SelectedIndexChanged, which loads that stream into
			// the player.
			cmbStreams.SelectedIndex = 0;
		}

	}
}
