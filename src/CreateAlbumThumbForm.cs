/*
 * Builds an album thumbnail from a photo's image or a video's thumbnail. The constructor loads the
 * picture into origImage, which backs both the large view and every preview. MakeThumb crops and
 * scales it to the chosen size, and UpdatePreview swaps the result into the preview box. Create
 * thumbnail saves a fresh MakeThumb result as a JPEG under img\thumbs at the chosen quality, then
 * hands the file name to MainForm. Only width and height changes rebuild the preview; quality
 * affects only the saved file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Makes an album thumbnail in img\thumbs from a photo's image or a video's thumbnail, and
	/// assigns it to the selected album.
	/// </summary>
	public class CreateAlbumThumbForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pbImage;
		private System.Windows.Forms.PictureBox pbPreview;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numWidth;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numHeight;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TrackBar trackQuality;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtThumbFile;
		private System.Windows.Forms.Button btnCreateThumb;
		/// <summary>
		/// Owned by the form and disposed in Dispose; shown in pbImage and used as the source of
		/// every thumbnail.
		/// </summary>
		private Bitmap origImage;

		private System.ComponentModel.Container components = null;

		public CreateAlbumThumbForm(object item)
		{
			InitializeComponent();

			// Any item that is not a Photo is treated as a Video, so the caller must pass one of
			// the two.
			string imageFile = item is Photo ? (item as Photo).imagefile : (item as Video).thumbfile;
			// A copy of the picture, so the file is not kept open.
			using (FileStream fs = new FileStream(Common.ExposeFolder() + "\\img\\" + imageFile, FileMode.Open, FileAccess.Read))
			using (Image image = Image.FromStream(fs))
			{
				origImage = new Bitmap(image);
			}
			pbImage.Image = origImage;
			// Names the file that will be written under img\thumbs; the user may edit it before
			// creating.
			txtThumbFile.Text = PathString.fileFromPath(imageFile);
			// The designer leaves lblQuality empty and Scroll fires only on movement, so the
			// starting value of 80 is shown here.
			lblQuality.Text = trackQuality.Value.ToString();
			UpdatePreview();
		}

		/// <summary>
		/// The largest centred part of the picture with the width-to-height ratio of the
		/// thumbnail, scaled to its size. Example: 300x100 at 40x40 takes the middle 100x100.
		/// </summary>
		private Bitmap MakeThumb()
		{
			int width = Decimal.ToInt32(numWidth.Value);
			int height = Decimal.ToInt32(numHeight.Value);
			int cropWidth = origImage.Width;
			int cropHeight = origImage.Height;
			// Compares width-to-height ratios by cross-multiplying, with no fractions. For 300x100
			// at the default 88x56: 300*56 = 16800 > 100*88 = 8800, so the source is wider, and
			// cropWidth becomes 100*88/56 = 157 in integer division. The up-down minimum of 10
			// keeps width and height from being zero.
			if (cropWidth * height > cropHeight * width)
			{
				cropWidth = cropHeight * width / height;
			}
			else
			{
				cropHeight = cropWidth * height / width;
			}
			// Halves the leftover on each axis: (300 - 157) / 2 = 71, so the crop starts at x 71,
			// y 0.
			Rectangle cropRect = new Rectangle((origImage.Width - cropWidth) / 2, (origImage.Height - cropHeight) / 2, cropWidth, cropHeight);
			// The caller owns the returned bitmap and must dispose it.
			Bitmap thumb = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(thumb))
			{
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(origImage, new Rectangle(0, 0, width, height), cropRect, GraphicsUnit.Pixel);
			}
			return thumb;
		}

		private void UpdatePreview()
		{
			Image oldImage = pbPreview.Image;
			pbPreview.Image = MakeThumb();
			// The old preview is disposed only after the box holds the new image, so the box is
			// never left showing a disposed one.
			if (oldImage != null)
			{
				oldImage.Dispose();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				origImage.Dispose();
				if (pbPreview.Image != null)
				{
					pbPreview.Image.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.numWidth = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.numHeight = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.trackQuality = new System.Windows.Forms.TrackBar();
			this.lblQuality = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtThumbFile = new System.Windows.Forms.TextBox();
			this.btnCreateThumb = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).BeginInit();
			this.SuspendLayout();
			// 
			// pbImage
			// 
			this.pbImage.Location = new System.Drawing.Point(8, 8);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(320, 240);
			this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbImage.TabIndex = 0;
			this.pbImage.TabStop = false;
			// 
			// pbPreview
			// 
			this.pbPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pbPreview.Location = new System.Drawing.Point(344, 8);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(192, 120);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbPreview.TabIndex = 1;
			this.pbPreview.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(336, 138);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Width";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// numWidth
			// 
			this.numWidth.Location = new System.Drawing.Point(384, 136);
			this.numWidth.Maximum = new System.Decimal(new int[] {1000, 0, 0, 0});
			this.numWidth.Minimum = new System.Decimal(new int[] {10, 0, 0, 0});
			this.numWidth.Name = "numWidth";
			this.numWidth.Size = new System.Drawing.Size(48, 20);
			this.numWidth.TabIndex = 3;
			this.numWidth.Value = new System.Decimal(new int[] {88, 0, 0, 0});
			this.numWidth.ValueChanged += new System.EventHandler(this.numSize_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(432, 138);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Height";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// numHeight
			// 
			this.numHeight.Location = new System.Drawing.Point(488, 136);
			this.numHeight.Maximum = new System.Decimal(new int[] {1000, 0, 0, 0});
			this.numHeight.Minimum = new System.Decimal(new int[] {10, 0, 0, 0});
			this.numHeight.Name = "numHeight";
			this.numHeight.Size = new System.Drawing.Size(48, 20);
			this.numHeight.TabIndex = 5;
			this.numHeight.Value = new System.Decimal(new int[] {56, 0, 0, 0});
			this.numHeight.ValueChanged += new System.EventHandler(this.numSize_ValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(336, 168);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Quality";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// trackQuality
			// 
			this.trackQuality.AutoSize = false;
			this.trackQuality.Location = new System.Drawing.Point(392, 168);
			this.trackQuality.Maximum = 100;
			this.trackQuality.Minimum = 10;
			this.trackQuality.Name = "trackQuality";
			this.trackQuality.Size = new System.Drawing.Size(104, 16);
			this.trackQuality.SmallChange = 10;
			this.trackQuality.TabIndex = 7;
			this.trackQuality.TickFrequency = 10;
			this.trackQuality.Value = 80;
			this.trackQuality.Scroll += new System.EventHandler(this.trackQuality_Scroll);
			// 
			// lblQuality
			// 
			this.lblQuality.Location = new System.Drawing.Point(504, 168);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(32, 16);
			this.lblQuality.TabIndex = 8;
			this.lblQuality.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(344, 192);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 9;
			this.label4.Text = "Thumb file";
			// 
			// txtThumbFile
			// 
			this.txtThumbFile.Location = new System.Drawing.Point(344, 208);
			this.txtThumbFile.Name = "txtThumbFile";
			this.txtThumbFile.Size = new System.Drawing.Size(192, 20);
			this.txtThumbFile.TabIndex = 10;
			this.txtThumbFile.Text = "";
			// 
			// btnCreateThumb
			// 
			this.btnCreateThumb.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCreateThumb.Location = new System.Drawing.Point(384, 240);
			this.btnCreateThumb.Name = "btnCreateThumb";
			this.btnCreateThumb.Size = new System.Drawing.Size(112, 23);
			this.btnCreateThumb.TabIndex = 11;
			this.btnCreateThumb.Text = "Create thumbnail";
			this.btnCreateThumb.Click += new System.EventHandler(this.btnCreateThumb_Click);
			// 
			// CreateAlbumThumbForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(544, 272);
			this.Controls.Add(this.btnCreateThumb);
			this.Controls.Add(this.txtThumbFile);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.trackQuality);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.numHeight);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numWidth);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pbPreview);
			this.Controls.Add(this.pbImage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateAlbumThumbForm";
			this.ShowInTaskbar = false;
			this.Text = "   Create album thumbnail";
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void numSize_ValueChanged(object sender, System.EventArgs e)
		{
			UpdatePreview();
		}

		private void trackQuality_Scroll(object sender, System.EventArgs e)
		{
			lblQuality.Text = trackQuality.Value.ToString();
		}

		private void btnCreateThumb_Click(object sender, System.EventArgs e)
		{
			using (Bitmap thumb = MakeThumb())
			{
				// FileMode.Create replaces an existing thumbnail of that name; the img\thumbs
				// folder must already exist.
				ImageProc.SaveImageAsJPEG(thumb, Common.ExposeFolder() + "\\img\\thumbs\\" + txtThumbFile.Text, trackQuality.Value);
			}
			// Passes the name as typed, which is relative to img\thumbs.
			MainForm.mainForm.AssignThumbnailToSelectedAlbum(txtThumbFile.Text);
			Close();
		}
	}
}
