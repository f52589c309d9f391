/*
 * Fills a single-select list with every .jpg file in the gallery's img\thumbs folder, each shown
 * through an 88 by 56 image list. The chosen file name goes to the main form's
 * AssignThumbnailToSelectedAlbum, and double-clicking the list does the same as Assign.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Lists the JPEG files in img\thumbs as thumbnails; the chosen one becomes the selected
	/// album's thumbnail.
	/// </summary>
	public class ThumbListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvThumbs;
		private System.Windows.Forms.ImageList imlThumbs;
		private System.Windows.Forms.Button btnAssign;
		private System.Windows.Forms.Button btnCancel;
		private MainForm mainForm;

		private System.ComponentModel.Container components = null;

		public ThumbListForm(MainForm mainForm)
		{
			InitializeComponent();
			this.mainForm = mainForm;

			DirectoryInfo dirInfo = new DirectoryInfo(Common.ExposeFolder() + "\\img\\thumbs");
			foreach (FileInfo fileInfo in dirInfo.GetFiles("*.jpg"))
			{
				// A copy of the picture, so the file is not kept open.
				using (FileStream fs = fileInfo.OpenRead())
				using (Image image = Image.FromStream(fs))
				{
					imlThumbs.Images.Add(new Bitmap(image));
				}
				// The item's image index is the one just added, so list items and images stay in
				// step, one per file.
				lvThumbs.Items.Add(fileInfo.Name, imlThumbs.Images.Count - 1);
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
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lvThumbs = new System.Windows.Forms.ListView();
			this.imlThumbs = new System.Windows.Forms.ImageList(this.components);
			this.btnAssign = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvThumbs
			// 
			this.lvThumbs.HideSelection = false;
			this.lvThumbs.LargeImageList = this.imlThumbs;
			this.lvThumbs.Location = new System.Drawing.Point(8, 8);
			this.lvThumbs.MultiSelect = false;
			this.lvThumbs.Name = "lvThumbs";
			this.lvThumbs.Size = new System.Drawing.Size(440, 320);
			this.lvThumbs.TabIndex = 0;
			this.lvThumbs.DoubleClick += new System.EventHandler(this.btnAssign_Click);
			// 
			// imlThumbs
			// 
			this.imlThumbs.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imlThumbs.ImageSize = new System.Drawing.Size(88, 56);
			// 
			// btnAssign
			// 
			this.btnAssign.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAssign.Location = new System.Drawing.Point(144, 336);
			this.btnAssign.Name = "btnAssign";
			this.btnAssign.TabIndex = 1;
			this.btnAssign.Text = "Assign";
			this.btnAssign.Click += new System.EventHandler(this.btnAssign_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(240, 336);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ThumbListForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(456, 368);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAssign);
			this.Controls.Add(this.lvThumbs);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThumbListForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "   Assign album thumbnail";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnAssign_Click(object sender, System.EventArgs e)
		{
			// Nothing chosen leaves the dialog open.
			if (lvThumbs.SelectedItems.Count == 0) return;

			// Only the file name is passed, without its folder, for example thumb1.jpg.
			mainForm.AssignThumbnailToSelectedAlbum(lvThumbs.SelectedItems[0].Text);
			Close();
		}
	}
}
