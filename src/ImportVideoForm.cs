/*
 * Shows a chosen video in an embedded Flash player and lets the user edit a destination name. On
 * import it copies the file under the ExposeFolder preference's img folder and adds it to the main
 * form's selected album as a one-stream Video. The movie reports its size and bitrate through the
 * "moviesize" FSCommand, which fills the fields used for the stream. The movie is told to close
 * both on import and when the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using AxShockwaveFlashObjects;

namespace Album_Manager
{
	public class ImportVideoForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnImport;
		private AxShockwaveFlashObjects.AxShockwaveFlash flashMovie;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblVideoInfo;
		private string movieFile;
		private int movieWidth;
		private int movieHeight;
		private System.Windows.Forms.TextBox txtDestFile;
		private int bitrate;

		public ImportVideoForm(string movieFile, string destFolder)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			FileInfo srcInfo = new FileInfo(movieFile);
			// Only the file name is proposed here, and btnImport_Click prefixes ExposeFolder\img\
			// to this text, so the text is read relative to that folder.
			txtDestFile.Text = destFolder + "\\" + srcInfo.Name;
			srcInfo = null;

			this.movieFile = movieFile;

			flashMovie.LoadMovie(0, Application.StartupPath + @"\playflv.swf");
			flashMovie.SetVariable("movieURL", movieFile + "|noplay");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImportVideoForm));
			this.label1 = new System.Windows.Forms.Label();
			this.txtDestFile = new System.Windows.Forms.TextBox();
			this.flashMovie = new AxShockwaveFlashObjects.AxShockwaveFlash();
			this.btnImport = new System.Windows.Forms.Button();
			this.lblVideoInfo = new System.Windows.Forms.Label();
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
			this.flashMovie.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("flashMovie.OcxState")));
			this.flashMovie.Size = new System.Drawing.Size(600, 470);
			this.flashMovie.TabIndex = 2;
			this.flashMovie.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.flashMovie_FSCommand);
			// 
			// btnImport
			// 
			this.btnImport.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnImport.Location = new System.Drawing.Point(536, 536);
			this.btnImport.Name = "btnImport";
			this.btnImport.TabIndex = 3;
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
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
			// ImportVideoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(618, 568);
			this.Controls.Add(this.lblVideoInfo);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.flashMovie);
			this.Controls.Add(this.txtDestFile);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ImportVideoForm";
			this.ShowInTaskbar = false;
			this.Text = "Import video";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportVideoForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.flashMovie)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnImport_Click(object sender, System.EventArgs e)
		{	
			// Tells the player to close the movie before the source file is copied.
			flashMovie.SetVariable("closeMovie", "");
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string destFile = exposeFolder + @"\img\" + txtDestFile.Text;
			FileInfo destFileInfo = new FileInfo(destFile);
			if (!destFileInfo.Directory.Exists)
				destFileInfo.Directory.Create();

			FileInfo movieFileInfo = new FileInfo(movieFile);
			movieFileInfo.CopyTo(destFile, true);

			Video v = new Video();
			// Removes only the last extension: "clip.v2.flv" gives "clip.v2", and "clip" stays
			// "clip".
			int extIndex = destFileInfo.Name.LastIndexOf(".");
			v.title = extIndex < 0 ? destFileInfo.Name : destFileInfo.Name.Substring(0, extIndex);
			VideoStream vs = new VideoStream();
			// Stores the relative text the user typed, not the full destFile path.
			vs.file = txtDestFile.Text;
			// Stays 0 if the "moviesize" command never arrived.
			vs.bitrate = this.bitrate;
			v.AddStream(vs);

			MainForm.mainForm.AddVideoToSelectedAlbum(v);

			this.Close();
		}

		private void ImportVideoForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			flashMovie.SetVariable("closeMovie", "");
		}

		private void flashMovie_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
		{
			switch (e.command) 
			{
				case ("moviesize") :
					// int.Parse throws if the movie sets a non-numeric value.
					movieWidth = int.Parse(flashMovie.GetVariable("movieWidth"));
					movieHeight= int.Parse(flashMovie.GetVariable("movieHeight"));
					bitrate = int.Parse(flashMovie.GetVariable("bitrate"));

					lblVideoInfo.Text = "" + movieWidth + " x " + movieHeight +  "  @ " + bitrate + " kbps";
					break;
				default :
					break;
			}
		}
	}
}
