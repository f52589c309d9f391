using System;
using System.Collections;

namespace Album_Manager
{
	/// <summary>
	/// file is relative to the gallery's img folder; bitrate is in kbps.
	/// </summary>
	public class VideoStream
	{
		public string file = "";
		public int bitrate = 0;
	}

	public class Video
	{
		public string title = "";
		public string date = "";
		public string location = "";
		public string description = "";
		public string copyright = "";
		public string thumbfile = "";
		public string audiofile = "";
		public string id = "";
		public ArrayList streams = new ArrayList();

		public void AddStream(VideoStream stream)
		{
			streams.Add(stream);
		}

		/// <summary>
		/// The clone gets its own copies of the streams.
		/// </summary>
		public Video Clone()
		{
			Video video = MemberwiseClone() as Video;
			video.streams = new ArrayList();
			foreach (VideoStream stream in streams)
			{
				VideoStream copy = new VideoStream();
				copy.file = stream.file;
				copy.bitrate = stream.bitrate;
				video.AddStream(copy);
			}
			return video;
		}
	}
}
