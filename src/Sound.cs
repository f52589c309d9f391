// PLACEHOLDER (issue 7)
using System;
namespace Album_Manager
{
	public class Sound
	{
		public void PlayMp3InThread(string mp3File, StoppedPlayingMP3 callback) { throw new NotImplementedException(); }
		public void StopMp3Thread() { }
	}
}
