using System;
using System.Collections;

namespace Album_Manager
{
	public class AlbumCollection
	{
		public string title = "";
		public string thumbfile = "";
	}

	/// <summary>
	/// items holds Photo and Video objects in list order; MainForm keeps it parallel to the item
	/// list.
	/// </summary>
	public class Album
	{
		public string title = "";
		public string description = "";
		public string xmlfile = "";
		public string thumbfile = "";
		public ArrayList items = new ArrayList();
	}
}
