// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class AboutForm : Form
	{
		
		public AboutForm() { }
	}
}
