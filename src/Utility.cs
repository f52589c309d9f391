using System.Security;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Handler signature for StoppedPlayingMP3; takes no arguments and returns nothing.
	/// </summary>
	public delegate void StoppedPlayingMP3();
}
