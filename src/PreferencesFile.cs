/*
 * String helpers for Windows paths and file names, plus a static name-to-value preference store
 * kept in a Hashtable. ReadPreferences loads an XML file and fills the store through
 * SetPreference. It looks in the parent of the user application data folder first and falls back
 * to the startup folder. Preference reads values back, and WritePreferences saves only to the user
 * location. Until ReadPreferences or SetPreference has run, Preference returns null.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Album_Manager
{
	public class PathString
	{
		/// <summary>
		/// Keeps everything up to and including the last backslash, so "C:\music\a.mp3" gives
		/// "C:\music\"; a path with no backslash gives an empty string.
		/// </summary>
		public static string folderFromPath(string path) 
		{
			int lastSlashPos = path.LastIndexOf("\\");
			if (lastSlashPos == -1) return "";
			return path.Substring(0, lastSlashPos + 1);
		}

		public static string folderWithoutSlashFromPath(string path) 
		{
			int lastSlashPos = path.LastIndexOf("\\");
			if (lastSlashPos == -1) return "";
			return path.Substring(0, lastSlashPos);
		}

		/// <summary>
		/// With no backslash, the whole path is treated as the file name.
		/// </summary>
		public static string fileFromPath(string path) 
		{
			int lastSlashPos = path.LastIndexOf("\\");
			if (lastSlashPos == -1) return path;
			return path.Substring(lastSlashPos + 1);
		}

		public static string convertFromUnixPath(string unixPath) 
		{
			return unixPath.Replace("/", "\\");
		}
        
		public static string convertToUnixPath(string path) 
		{
			return path.Replace("\\", "/");
		}

		public static string fileFromString(string s)
		{
			// Replaces space, ?, *, |, <, >, /, backslash, double quote and colon with
			// underscores, then lower-cases the result; for example, "AC/DC: Live" becomes
			// "ac_dc__live".
			return Regex.Replace(s, @"[ \?\*|<>/\\\"":]", "_").ToLower();
		}
	}
	
	public class Preferences
	{
		private static Hashtable preferences = new Hashtable();
		private static string preferencesFile = "preferences.xml";

		/// <summary>
		/// An unknown name gives null.
		/// </summary>
		public static string Preference(string name)
		{
			return preferences[name] as string;
		}

		public static void ReadPreferences()
		{
			string preferencesFilePath;
            
			// The copy in the parent of the user application data folder is preferred; if none
			// exists there, the one beside the executable is read.
			string parent = (new DirectoryInfo(Application.UserAppDataPath).Parent).FullName;
			preferencesFilePath = parent + @"\" + preferencesFile;
			FileInfo f = new FileInfo(preferencesFilePath);
			if (!f.Exists) 
			{
				string start = Application.StartupPath;
				preferencesFilePath = start + @"\" + preferencesFile;
			}

			try 
			{
				XmlDocument xmlPreferences = new XmlDocument();
				xmlPreferences.XmlResolver = null;
				xmlPreferences.Load(preferencesFilePath);
				// Only preference elements directly under a root expose element are read; an
				// element without a name attribute throws, which ends the loop.
				XmlNodeList nodeList = xmlPreferences.SelectNodes("/expose/preference");
				foreach (XmlNode childNode in nodeList) 
				{
					string preferenceName = childNode.Attributes["name"].Value;
					string preferenceValue = "";
					if (childNode.HasChildNodes) 
					{
						// Only the first child's value is taken, which is the element's text when
						// that comes first; an empty element yields an empty string.
						preferenceValue = childNode.FirstChild.Value;
					}
					SetPreference(preferenceName, preferenceValue);
				}
			}
			catch (Exception e) 
			{
				// Any load or parse failure is swallowed, so values read before it stay set and a
				// missing file leaves the store empty.
				e.ToString();
			}
		}

		public static void SetPreference(string preference, string value)
		{
			// Removing first lets a repeated name overwrite the old value instead of making
			// Hashtable.Add throw, so the last occurrence in the file wins.
			if (preferences.ContainsKey(preference)) 
			{
				preferences.Remove(preference);
			}
			preferences.Add(preference, value);
		}

		public static void WritePreferences() 
		{
			string parent = (new DirectoryInfo(Application.UserAppDataPath).Parent).FullName;
			DirectoryInfo di = new DirectoryInfo(parent);
			if (!di.Exists) di.Create();

			string preferencesFilePath = parent + @"\" + preferencesFile;
			XmlTextWriter textWriter = null;

			try 
			{
				textWriter = new XmlTextWriter(preferencesFilePath, Encoding.UTF8);
				textWriter.Formatting = Formatting.Indented;
				textWriter.Indentation = 1;
				textWriter.IndentChar = '\t';
				textWriter.WriteStartDocument();
				textWriter.WriteStartElement("expose");
				textWriter.WriteAttributeString("type", "AlbumManagerForWindowsPreferences");
				// Hashtable order is unspecified, so the elements may come out in any order; each
				// value is written as element text, the form ReadPreferences reads back.
				IDictionaryEnumerator enumerator = preferences.GetEnumerator();
				while (enumerator.MoveNext()) 
				{
					textWriter.WriteStartElement("preference");
					textWriter.WriteAttributeString("name", enumerator.Key as string);
					textWriter.WriteString(enumerator.Value as string);
					textWriter.WriteEndElement();
				}
				textWriter.WriteEndElement();
				textWriter.WriteEndDocument();
				textWriter.Flush();
				textWriter.Close();
			}
			catch (Exception e) 
			{
				// A write failure is shown to the user instead of being thrown.
				MessageBox.Show("Couldn't write preferences file - " + e.Message);
			}
		}
	}
}
