using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyControls
{
	/// <summary>
	/// A button that draws its image itself, centred, since a FlatStyle.System button draws no
	/// Image of its own.
	/// </summary>
	public class ImageButton : Button
	{
		public bool GenerateDisabledImage = false;

		private Bitmap image = null;
		private Image disabledImage = null;

		public void SetImage(Bitmap image)
		{
			this.image = image;
			disabledImage = ToolStripRenderer.CreateDisabledImage(image);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (image != null)
			{
				Image shown = (!Enabled && GenerateDisabledImage) ? disabledImage : image;
				e.Graphics.DrawImage(shown, (Width - shown.Width) / 2, (Height - shown.Height) / 2, shown.Width, shown.Height);
			}
		}
	}
}
