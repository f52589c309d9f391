// PLACEHOLDER (issue 5)
using System.Drawing;
using System.Windows.Forms;
namespace MyControls
{
	public class ImageButton : Button
	{
		public bool GenerateDisabledImage = false;
		public void SetImage(Bitmap image) { Image = image; }
	}
}
