// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class ImageViewForm : Form
	{
		public System.Windows.Forms.PictureBox pbImage = new System.Windows.Forms.PictureBox();
		public ImageViewForm() { }
	}
}
