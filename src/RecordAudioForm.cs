// PLACEHOLDER
using System.Windows.Forms;
namespace Album_Manager
{
	public class RecordAudioForm : Form
	{
		
		public RecordAudioForm(object a) { }
	}
}
