/*
 * Lets the user drag and resize a red crop box over a still frame of a video, keeping the box at
 * the aspect ratio of the chosen thumbnail width and height, and saves the cropped, scaled region
 * as a JPEG. The mouse handlers and the size controls change the shared fields x, y, width and
 * height, then call DrawCroppingRectangle, which redraws the box and raises previewNeedsUpdating.
 * A background thread polls that flag every 200 ms and has the form's thread render the preview.
 * The button writes the file, records it on the video, stores the size in preferences and closes
 * the form; setting done ends the polling thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Threading;
using System.IO;

namespace Album_Manager
{
	public class CreateVideoThumbForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pbImage;
		private System.Windows.Forms.NumericUpDown numWidth;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numHeight;
		private System.Windows.Forms.Button btnCreateThumb;

		/// <summary>
		/// Size of pbImage before the frame is loaded, used to centre the auto-sized picture box
		/// inside that area.
		/// </summary>
		private Size origSize; 
		private Bitmap origImage;
		/// <summary>
		/// Crop box in frame pixel coordinates.
		/// </summary>
		private int x = 0;
		private int y = 0;
		private int width = 0;
		private int height = 0;
		private bool dragging = false;
		private bool draggingCenter;
		/// <summary>
		/// Mouse position when a drag starts; sx, sy and sw, sh hold the box's position and size at
		/// that moment.
		/// </summary>
		private int mx;
		private int my;
		private int sx;
		private int sy;
		private int sw;
		private System.Windows.Forms.TrackBar trackQuality;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.PictureBox pbPreview;
		private bool done = false;
		private int sh;
		private System.Windows.Forms.Label lblThumbPreview;
		/// <summary>
		/// Frame copy read only by the preview rendering and disposed when the polling loop ends.
		/// </summary>
		private Bitmap origCopy;
		private bool previewNeedsUpdating = true;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtThumbFile;
		private Video video;
		private System.ComponentModel.Container components = null;

		public CreateVideoThumbForm(Bitmap image,Video video)
		{
			InitializeComponent();
			this.video = video;
			origSize = pbImage.Size;
			origImage = image;
			pbImage.Image = new Bitmap(origImage); 
			// Shifts the box by half the size change, e.g. a 320x240 frame in the 500x400 area
			// moves from (8,8) to (98,88).
			pbImage.Location = new Point(pbImage.Location.X+(origSize.Width-pbImage.Size.Width)/2,pbImage.Location.Y+(origSize.Height-pbImage.Size.Height)/2);
			// The largest box of the ratio that fits the frame is found first, then reshaped by
			// the same rule the controls use.
			CalculateInitDimensions();
			CalculateDimensions();
			DrawCroppingRectangle();
			lblQuality.Text = trackQuality.Value.ToString();
			Thread previewing = new Thread(new ThreadStart(Previewing));
			previewing.Start();
			origCopy = new Bitmap(origImage);
			VideoStream stream = video.streams[0] as VideoStream;
			// Thumb name is "_th_" plus the video file name with ".jpg", in the video's folder under
			// img, e.g. trips\clip.flv gives trips\_th_clip.jpg and clip.flv gives _th_clip.jpg.
			txtThumbFile.Text = (Path.GetDirectoryName(stream.file)=="" ? "" : Path.GetDirectoryName(stream.file) + "\\") +
				"_th_" + Path.GetFileNameWithoutExtension(stream.file) + ".jpg";
			// Setting Value raises the ValueChanged handler, so a stored size reshapes the box to
			// the new ratio at once.
			string sWidth = Preferences.Preference("CreateVideoThumbWidth");
			if(sWidth != null)
			{
				numWidth.Value = uint.Parse(sWidth);
			}
			string sHeight = Preferences.Preference("CreateVideoThumbHeight");
			if(sHeight != null)
			{
				numHeight.Value = uint.Parse(sHeight);
			}
		}

		/// <summary>
		/// Fits the box to the whole frame, shortening one side to match numWidth/numHeight, e.g.
		/// 720x480 with ratio 200/150 gives 640x480, while 640x480 already matches and stays as is.
		/// </summary>
		private void CalculateInitDimensions()
		{
			double w = pbImage.Image.Width;
			double h = pbImage.Image.Height;
			double ratio = Decimal.ToDouble(numWidth.Value)/Decimal.ToDouble(numHeight.Value);
			if(w/h>ratio)
			{
				w = ratio*h;
				this.width = (int)w;
				this.height = (int)h;
			}
			else
			{
				h = w/ratio;
				this.width = (int)w;
				this.height = (int)h;
			}
		}

		/// <summary>
		/// Same rule applied to the current box, so it only ever shrinks one side, e.g. 300x150
		/// with ratio 1.333 becomes 200x150.
		/// </summary>
		private void CalculateDimensions()
		{
			double w = this.width;
			double h = this.height;
			double ratio = Decimal.ToDouble(numWidth.Value)/Decimal.ToDouble(numHeight.Value);
			if(w/h>ratio)
			{
				w = ratio*h;
				this.width = (int)w;
				this.height = (int)h;
			}
			else
			{
				h = w/ratio;
				this.width = (int)w;
				this.height = (int)h;
			}
		}

		private void DrawCroppingRectangle()
		{
			// create a fresh image...
			Image oldImage = pbImage.Image;
			// Starting from origImage each time keeps earlier rectangles from piling up on the
			// shown image.
			pbImage.Image = new Bitmap(origImage);
			oldImage.Dispose();
			// ..and draw into it
			Graphics graphics = Graphics.FromImage(pbImage.Image);
			Pen penRect = new Pen(Brushes.Red,1.0F);
			// The minus ones keep the one-pixel outline inside the crop area.
			Point[] poly =
				{
					new Point(x,y), new Point(x+width-1,y), new Point(x+width-1,y+height-1), new Point(x,y+height-1)
				};
			graphics.DrawPolygon(penRect,poly);
			// A 15-pixel triangle marks the bottom-right resize handle.
			Point[] anchor =
				{
					new Point(x+width,y+height), new Point(x+width-15,y+height), new Point(x+width,y+height-15)
				};
			graphics.FillPolygon(Brushes.Red,anchor);
			// draw width / height
			Font font = new Font("Arial",8.0F);
			graphics.DrawString(this.width.ToString(),font,Brushes.Red,new Point(x+this.width/2,y+height-15),StringFormat.GenericDefault);
			graphics.DrawString(this.height.ToString(),font,Brushes.Red,new Point(x+width-30,y+this.height/2),StringFormat.GenericDefault);
			font.Dispose();
			penRect.Dispose();
			graphics.Dispose();
			// Any change to the box asks the polling thread for a new preview.
			previewNeedsUpdating = true;
		}

		/// <summary>
		/// Runs on its own thread until done is set.
		/// </summary>
		private void Previewing()
		{
			// must kill when done
			while(!done)
			{
				Thread.Sleep(200);
				// Waits for the window, and stops rendering once it closes.
				if(previewNeedsUpdating && !done && IsHandleCreated)
				{
					// Cleared before rendering, so a change made during the render triggers
					// another pass.
					previewNeedsUpdating = false;
					// generate image
					try
					{
						// Rendered on the form's thread, which owns the controls and the crop box.
						this.Invoke((MethodInvoker)delegate
						{
							Bitmap newImage = new Bitmap(Decimal.ToInt32(numWidth.Value),Decimal.ToInt32(numHeight.Value));
							Rectangle cropRect = new Rectangle(x,y,width,height);  
							Rectangle newRect = new Rectangle(0,0,Decimal.ToInt32(numWidth.Value),Decimal.ToInt32(numHeight.Value));
							Graphics newGraphics = Graphics.FromImage(newImage);
							newGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
							newGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
							newGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
							newGraphics.DrawImage(origCopy,newRect,cropRect,GraphicsUnit.Pixel);
							newGraphics.Flush();
							newGraphics.Dispose();
							// Encoding to memory at the chosen quality lets the preview show the
							// real JPEG artifacts and the file size in KB.
							MemoryStream stream = new MemoryStream(64000);
							ImageProc.SaveImageAsJPEGToStream(newImage,stream,trackQuality.Value);
							stream.Flush();
							lblThumbPreview.Text = "Thumbnail preview - "+stream.Length/1024+" KB";
							Image oldImage = pbPreview.Image;
							pbPreview.Image = new Bitmap(stream);
							if(oldImage!=null)
								oldImage.Dispose();
							newImage.Dispose();
						});
					}
					catch(Exception e)
					{
						// The error is shown and polling continues.
						MessageBox.Show(e.ToString());
					}
				}
			}
			// destroy the copy
			origCopy.Dispose();


		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.numWidth = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.numHeight = new System.Windows.Forms.NumericUpDown();
			this.btnCreateThumb = new System.Windows.Forms.Button();
			this.trackQuality = new System.Windows.Forms.TrackBar();
			this.label3 = new System.Windows.Forms.Label();
			this.lblQuality = new System.Windows.Forms.Label();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.lblThumbPreview = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.txtThumbFile = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).BeginInit();
			this.SuspendLayout();
			// 
			// pbImage
			// 
			this.pbImage.Location = new System.Drawing.Point(8, 8);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(500, 400);
			this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbImage.TabIndex = 0;
			this.pbImage.TabStop = false;
			this.pbImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbImage_MouseUp);
			this.pbImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbImage_MouseMove);
			this.pbImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbImage_MouseDown);
			// 
			// numWidth
			// 
			this.numWidth.Increment = new System.Decimal(new int[] {
																	   10,
																	   0,
																	   0,
																	   0});
			this.numWidth.Location = new System.Drawing.Point(592, 272);
			this.numWidth.Maximum = new System.Decimal(new int[] {
																	 1000,
																	 0,
																	 0,
																	 0});
			this.numWidth.Minimum = new System.Decimal(new int[] {
																	 10,
																	 0,
																	 0,
																	 0});
			this.numWidth.Name = "numWidth";
			this.numWidth.Size = new System.Drawing.Size(48, 20);
			this.numWidth.TabIndex = 1;
			this.numWidth.Value = new System.Decimal(new int[] {
																   200,
																   0,
																   0,
																   0});
			this.numWidth.ValueChanged += new System.EventHandler(this.numWidth_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(536, 272);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Width";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(656, 272);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Height";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// numHeight
			// 
			this.numHeight.Increment = new System.Decimal(new int[] {
																		10,
																		0,
																		0,
																		0});
			this.numHeight.Location = new System.Drawing.Point(712, 272);
			this.numHeight.Maximum = new System.Decimal(new int[] {
																	  1000,
																	  0,
																	  0,
																	  0});
			this.numHeight.Minimum = new System.Decimal(new int[] {
																	  10,
																	  0,
																	  0,
																	  0});
			this.numHeight.Name = "numHeight";
			this.numHeight.Size = new System.Drawing.Size(48, 20);
			this.numHeight.TabIndex = 3;
			this.numHeight.Value = new System.Decimal(new int[] {
																	150,
																	0,
																	0,
																	0});
			this.numHeight.ValueChanged += new System.EventHandler(this.numHeight_ValueChanged);
			// 
			// btnCreateThumb
			// 
			this.btnCreateThumb.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCreateThumb.Location = new System.Drawing.Point(608, 384);
			this.btnCreateThumb.Name = "btnCreateThumb";
			this.btnCreateThumb.Size = new System.Drawing.Size(112, 23);
			this.btnCreateThumb.TabIndex = 5;
			this.btnCreateThumb.Text = "Create thumbnail";
			this.btnCreateThumb.Click += new System.EventHandler(this.btnCreateThumb_Click);
			// 
			// trackQuality
			// 
			this.trackQuality.AutoSize = false;
			this.trackQuality.Location = new System.Drawing.Point(640, 304);
			this.trackQuality.Maximum = 100;
			this.trackQuality.Minimum = 10;
			this.trackQuality.Name = "trackQuality";
			this.trackQuality.Size = new System.Drawing.Size(104, 16);
			this.trackQuality.SmallChange = 10;
			this.trackQuality.TabIndex = 6;
			this.trackQuality.TickFrequency = 10;
			this.trackQuality.Value = 80;
			this.trackQuality.Scroll += new System.EventHandler(this.trackQuality_Scroll);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(584, 304);
			this.label3.Name = "label3";
			this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "Quality";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// lblQuality
			// 
			this.lblQuality.Font = new System.Drawing.Font("Arial", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblQuality.Location = new System.Drawing.Point(680, 320);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(24, 8);
			this.lblQuality.TabIndex = 8;
			this.lblQuality.Text = "99";
			this.lblQuality.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pbPreview
			// 
			this.pbPreview.Location = new System.Drawing.Point(536, 48);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(256, 208);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbPreview.TabIndex = 9;
			this.pbPreview.TabStop = false;
			// 
			// lblThumbPreview
			// 
			this.lblThumbPreview.Location = new System.Drawing.Point(568, 16);
			this.lblThumbPreview.Name = "lblThumbPreview";
			this.lblThumbPreview.Size = new System.Drawing.Size(184, 16);
			this.lblThumbPreview.TabIndex = 10;
			this.lblThumbPreview.Text = "Thumbnail preview";
			this.lblThumbPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(520, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1, 400);
			this.panel1.TabIndex = 11;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(536, 336);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 12;
			this.label4.Text = "Thumb file";
			// 
			// txtThumbFile
			// 
			this.txtThumbFile.Location = new System.Drawing.Point(536, 352);
			this.txtThumbFile.Name = "txtThumbFile";
			this.txtThumbFile.Size = new System.Drawing.Size(248, 20);
			this.txtThumbFile.TabIndex = 13;
			this.txtThumbFile.Text = "";
			// 
			// CreateVideoThumbForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(802, 416);
			this.Controls.Add(this.txtThumbFile);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblThumbPreview);
			this.Controls.Add(this.pbPreview);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.trackQuality);
			this.Controls.Add(this.btnCreateThumb);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numHeight);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numWidth);
			this.Controls.Add(this.pbImage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateVideoThumbForm";
			this.ShowInTaskbar = false;
			this.Text = "   Create thumbnail";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CreateVideoThumbForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Strict comparisons mean a press on the outline itself starts nothing.
		/// </summary>
		private void pbImage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.X>x && e.X<x+width && e.Y>y && e.Y<y+height)
			{
				dragging = true;
				// The bottom-right 20x20 corner resizes, anywhere else moves, e.g. a 200x150 box
				// at (10,10) resizes for a press at (195,150).
				if(e.X>=x+width-20 && e.Y>=y+height-20)
				{
					dragging = true;
					draggingCenter = false;
					mx = e.X; my = e.Y;
					sw = width; sh = height;
				}
				else
				{
					draggingCenter = true;
					mx = e.X; my = e.Y;
					sx = x; sy = y;
				}
			}
		}

		private void pbImage_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			dragging = false;
		}

		private void numWidth_ValueChanged(object sender, System.EventArgs e)
		{
			CalculateDimensions();
			DrawCroppingRectangle();
		}

		private void pbImage_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(dragging)
			{
				if(draggingCenter)
				{
					// Moves by the mouse offset from the drag start, then clamps the box inside
					// the frame.
					x=sx+e.X-mx;
					y=sy+e.Y-my;
					if(y<0) y = 0;
					if(x<0) x = 0;
					if(x+width>pbImage.Image.Width) x = pbImage.Image.Width-width;
					if(y+height>=pbImage.Image.Height) y = pbImage.Image.Height-height-1;
					DrawCroppingRectangle();
				}
				else
				{
					// New size is clamped to at least 20 and to the frame edge, then
					// CalculateDimensions trims one side to the ratio, which keeps it inside.
					width = sw + (e.X-mx);
					height = sh + (e.Y-my);
					if(width<20) width = 20;
					if(height<20) height = 20;
					if(x+width>pbImage.Image.Width) width = pbImage.Image.Width-x;
					if(y+height>=pbImage.Image.Height) height = pbImage.Image.Height-y-1;
					CalculateDimensions();
					DrawCroppingRectangle();
				}
			}
		}

		private void numHeight_ValueChanged(object sender, System.EventArgs e)
		{
			CalculateDimensions();
			DrawCroppingRectangle();
		}

		/// <summary>
		/// Crops from origImage, not from the shown image that carries the red box.
		/// </summary>
		private void btnCreateThumb_Click(object sender, System.EventArgs e)
		{
			Bitmap newImage = new Bitmap(Decimal.ToInt32(numWidth.Value),Decimal.ToInt32(numHeight.Value));
			Rectangle cropRect = new Rectangle(x,y,width,height);  
			Rectangle newRect = new Rectangle(0,0,newImage.Width,newImage.Height);
			Graphics newGraphics = Graphics.FromImage(newImage);
			newGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			newGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			newGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			newGraphics.DrawImage(origImage,newRect,cropRect,GraphicsUnit.Pixel);
			newGraphics.Dispose();
			string exposeFolder = Preferences.Preference("ExposeFolder");
			video.thumbfile = txtThumbFile.Text;
			// The thumb name is relative to the img folder under the ExposeFolder preference.
			string filename = exposeFolder+"\\img\\"+txtThumbFile.Text;
			ImageProc.SaveImageAsJPEG(newImage,filename,trackQuality.Value);
			newImage.Dispose();
			MainForm.mainForm.UpdateSelectedItemThumb();
			// Stops the polling thread before the form closes.
			done = true;
			Preferences.SetPreference("CreateVideoThumbWidth",numWidth.Value.ToString());
			Preferences.SetPreference("CreateVideoThumbHeight",numHeight.Value.ToString());
			this.Close();
		}

		private void trackQuality_Scroll(object sender, System.EventArgs e)
		{
			lblQuality.Text = trackQuality.Value.ToString();
			// Only the encoding changes, so the box is not redrawn.
			previewNeedsUpdating = true;
		}

		private void CreateVideoThumbForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Ends the polling loop when the form is closed without saving.
			done = true;
		}
	}
}
