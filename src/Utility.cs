using System.Security;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Called by Sound when an MP3 it plays ends by itself.
	/// </summary>
	public delegate void StoppedPlayingMP3();
}
