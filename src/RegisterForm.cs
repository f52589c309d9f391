// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class RegisterForm : Form
	{
		
		public RegisterForm() { }
	}
}
