// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class CreateAlbumThumbForm : Form
	{
		
		public CreateAlbumThumbForm(object a) { }
	}
}
