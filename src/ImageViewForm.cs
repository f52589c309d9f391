/*
 * A bare window with no minimize or maximize box, centred on its parent and kept out of the
 * taskbar, whose picture box fills the client area.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Shows one picture; the caller sets the image, the size, the title and the border.
	/// </summary>
	public class ImageViewForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so the caller can assign its Image; docked to fill, so it follows whatever
		/// ClientSize the caller sets.
		/// </summary>
		public System.Windows.Forms.PictureBox pbImage;

		private System.ComponentModel.Container components = null;

		public ImageViewForm()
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
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pbImage
			// 
			this.pbImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbImage.Location = new System.Drawing.Point(0, 0);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(292, 266);
			this.pbImage.TabIndex = 0;
			this.pbImage.TabStop = false;
			// 
			// ImageViewForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.pbImage);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageViewForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ImageViewForm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
