using System;

namespace Album_Manager
{
	/// <summary>
	/// imagefile and audiofile are relative to the gallery's img folder, with backslashes.
	/// </summary>
	public class Photo
	{
		public string title = "";
		public string date = "";
		public string location = "";
		public string description = "";
		public string copyright = "";
		public string imagefile = "";
		public string audiofile = "";
		public string id = "";

		/// <summary>
		/// "trips\paris\img_01.jpg" gives "trips\paris\_sm_img_01.jpg".
		/// </summary>
		public string SmallImageURL()
		{
			return PathString.folderFromPath(imagefile) + "_sm_" + PathString.fileFromPath(imagefile);
		}

		public string LargeImageURL()
		{
			return PathString.folderFromPath(imagefile) + "_lg_" + PathString.fileFromPath(imagefile);
		}

		public string File()
		{
			return PathString.fileFromPath(imagefile);
		}

		public string Path()
		{
			return PathString.folderWithoutSlashFromPath(imagefile);
		}

		public Photo Clone()
		{
			return MemberwiseClone() as Photo;
		}
	}
}
