// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class ThumbListForm : Form
	{
		
		public ThumbListForm(MainForm a) { }
	}
}
