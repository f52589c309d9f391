// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class ImageFolderBrowserForm : Form
	{
		
		public ImageFolderBrowserForm() { }
	}
}
