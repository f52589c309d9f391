using System;
using System.Drawing;
using System.IO;

namespace Album_Manager
{
	public class Common
	{
		public static string ExposeFolder()
		{
			return Preferences.Preference("ExposeFolder");
		}

		/// <summary>
		/// An empty ExposeFolder element reads as ""; it is set back to null so the first start
		/// asks for the folder instead of loading from "".
		/// </summary>
		public static void InitPreferences()
		{
			if (Preferences.Preference("ExposeFolder") == "")
			{
				Preferences.SetPreference("ExposeFolder", null);
			}
		}

		/// <summary>
		/// Reads the size through a stream that is closed again, so the file stays free.
		/// </summary>
		public static Size JPEGImageSize(string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			using (Image image = Image.FromStream(fs, false, false))
			{
				return image.Size;
			}
		}
	}
}
