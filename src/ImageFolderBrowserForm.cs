/*
 * Browses a folder's JPEG and TIFF images as a large-icon list so they can be dragged into another
 * window. Choosing a folder with Browse rebuilds the list through LoadThumbnails, which pairs each
 * ListViewItem with an image in ilThumbs and keeps the full path in its Tag. Starting a drag
 * collects the Tags of all selected items into a FileDrop. Closing the form reports back to
 * MainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Shows the images of a folder as thumbnails. Selected images dragged out carry their full
	/// paths as a FileDrop, which MainForm's item list imports.
	/// </summary>
	public class ImageFolderBrowserForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox tbFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.ListView lvImages;
		private System.Windows.Forms.ImageList ilThumbs;

		private System.ComponentModel.IContainer components;

		public ImageFolderBrowserForm()
		{
			InitializeComponent();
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
			this.lblFolder = new System.Windows.Forms.Label();
			this.tbFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lvImages = new System.Windows.Forms.ListView();
			this.ilThumbs = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// lblFolder
			// 
			this.lblFolder.Location = new System.Drawing.Point(8, 11);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(40, 16);
			this.lblFolder.TabIndex = 0;
			this.lblFolder.Text = "Folder";
			// 
			// tbFolder
			// 
			this.tbFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbFolder.Location = new System.Drawing.Point(48, 8);
			this.tbFolder.Name = "tbFolder";
			this.tbFolder.ReadOnly = true;
			this.tbFolder.Size = new System.Drawing.Size(384, 20);
			this.tbFolder.TabIndex = 1;
			this.tbFolder.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBrowse.Location = new System.Drawing.Point(440, 7);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lvImages
			// 
			this.lvImages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvImages.HideSelection = false;
			this.lvImages.LargeImageList = this.ilThumbs;
			this.lvImages.Location = new System.Drawing.Point(8, 40);
			this.lvImages.MultiSelect = true;
			this.lvImages.Name = "lvImages";
			this.lvImages.Size = new System.Drawing.Size(508, 384);
			this.lvImages.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvImages.TabIndex = 3;
			this.lvImages.View = System.Windows.Forms.View.LargeIcon;
			this.lvImages.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvImages_ItemDrag);
			// 
			// ilThumbs
			// 
			this.ilThumbs.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.ilThumbs.ImageSize = new System.Drawing.Size(96, 96);
			// 
			// ImageFolderBrowserForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(524, 432);
			this.Controls.Add(this.lvImages);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.tbFolder);
			this.Controls.Add(this.lblFolder);
			this.Name = "ImageFolderBrowserForm";
			this.Text = "   Image folder browser";
			this.Closed += new System.EventHandler(this.ImageFolderBrowserForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = "Select the folder to browse";
			// Opens at the folder currently shown, which is empty on first use.
			folderBrowserDialog.SelectedPath = tbFolder.Text;

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) 
			{
				tbFolder.Text = folderBrowserDialog.SelectedPath;
				LoadThumbnails();
			}
		}

		/// <summary>
		/// Lists the *.jpg, *.jpeg, *.tif and *.tiff files of the folder in tbFolder, each with a
		/// thumbnail fitted into the image list's size; the item's Tag is the file's full path.
		/// </summary>
		private void LoadThumbnails()
		{
			lvImages.Items.Clear();
			// Both lists are cleared together so the image indexes given to new items start again
			// at 0 and match ilThumbs.
			ilThumbs.Images.Clear();

			foreach (FileInfo fileInfo in new DirectoryInfo(tbFolder.Text).GetFiles()) 
			{
				string ext = fileInfo.Extension.ToLower();
				// The extension is lower-cased first, so .JPG or .Tiff files are listed too.
				if (ext != ".jpg" && ext != ".jpeg" && ext != ".tif" && ext != ".tiff") continue;

				Bitmap thumb = new Bitmap(ilThumbs.ImageSize.Width, ilThumbs.ImageSize.Height);
				using (FileStream fs = fileInfo.OpenRead())
				using (Image image = Image.FromStream(fs))
				using (Graphics g = Graphics.FromImage(thumb))
				{
					// Fits the whole image inside the 96x96 tile. A 400x300 image gives scale
					// min(0.24, 0.32) = 0.24 and size 96x72, drawn at y (96 - 72) / 2 = 12 on
					// white. Smaller images are enlarged: 48x32 becomes 96x64.
					double scale = Math.Min((double)thumb.Width / image.Width, (double)thumb.Height / image.Height);
					int width = (int)(image.Width * scale);
					int height = (int)(image.Height * scale);
					g.Clear(Color.White);
					g.DrawImage(image, (thumb.Width - width) / 2, (thumb.Height - height) / 2, width, height);
				}
				ilThumbs.Images.Add(thumb);

				// Count - 1 is the index of the bitmap just added.
				ListViewItem item = new ListViewItem(fileInfo.Name, ilThumbs.Images.Count - 1);
				item.Tag = fileInfo.FullName;
				lvImages.Items.Add(item);
			}
		}

		private DataObject SelectedFilesData()
		{
			string[] paths = new string[lvImages.SelectedItems.Count];
			for (int i = 0; i < paths.Length; i++) 
			{
				// Paths follow the order of SelectedItems.
				paths[i] = lvImages.SelectedItems[i].Tag as string;
			}
			return new DataObject(DataFormats.FileDrop, paths);
		}

		private void lvImages_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			DoDragDrop(SelectedFilesData(), DragDropEffects.Copy);
		}

		private void ImageFolderBrowserForm_Closed(object sender, System.EventArgs e)
		{
			MainForm.mainForm.ClosedImageFolderBrowserForm();
		}
	}
}
