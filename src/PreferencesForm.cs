// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class PreferencesForm : Form
	{
		
		public PreferencesForm() { }
	}
}
