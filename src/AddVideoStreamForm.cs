// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class AddVideoStreamForm : Form
	{
		
		public AddVideoStreamForm(string file, Video video) { }
	}
}
