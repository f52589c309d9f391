using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Album_Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Album_Manager.Tests
{
	/// <summary>
	/// Drives the program's own forms: private controls and handlers are reached by name, and
	/// modal dialogs are answered from a timer that runs inside their message loop.
	/// </summary>
	public static class TestUtil
	{
		/// <summary>
		/// A new empty gallery folder, set as the ExposeFolder preference.
		/// </summary>
		public static string NewGallery()
		{
			string folder = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Preferences.SetPreference("ExposeFolder", folder);
			return folder;
		}

		/// <summary>
		/// The main window as Main starts it, shown so that its Load handler loads the gallery.
		/// </summary>
		public static MainForm ShowMainForm()
		{
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static void WriteXml(string gallery, string file, string xml)
		{
			Directory.CreateDirectory(gallery + "/xml");
			File.WriteAllText(gallery + "/xml/" + file, xml);
		}

		/// <summary>
		/// A new gallery with one album, title, whose content file album.xml holds items, shown
		/// in the main window, which then closes without asking to save.
		/// </summary>
		public static MainForm ShowAlbum(string title, string items, out string gallery)
		{
			gallery = NewGallery();
			WriteXml(gallery, "albums.xml", "<expose version=\"2.1\"><collection><album><title>" + title +
				"</title><contentxmlurl>album.xml</contentxmlurl></album></collection></expose>");
			WriteXml(gallery, "album.xml", "<expose version=\"2.1\">" + items + "</expose>");
			MainForm form = ShowMainForm();
			Set(form, "askToSaveBeforeExit", false);
			return form;
		}

		public static void CloseWithoutSaving(MainForm form)
		{
			Set(form, "askToSaveBeforeExit", false);
			form.Close();
		}

		public static T Get<T>(object obj, string name)
		{
			FieldInfo field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			return (T)field.GetValue(obj);
		}

		public static void Set(object obj, string name, object value)
		{
			obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(obj, value);
		}

		public static object Call(object obj, string name, params object[] args)
		{
			MethodInfo method = obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				return method.Invoke(obj, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Clicks the named MenuItem or Button of a form.
		/// </summary>
		public static void Click(object form, string name)
		{
			object control = Get<object>(form, name);
			if (control is MenuItem)
			{
				(control as MenuItem).PerformClick();
			}
			else
			{
				Call(control, "OnClick", EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs answer on the next form whose type name is typeName once it is shown (a MessageBox
		/// shows as Mono's MessageBoxForm). Set it up before the action that opens the dialog.
		/// </summary>
		public static void OnDialog(string typeName, Action<Form> answer)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == typeName && form.Visible)
					{
						timer.Stop();
						timer.Dispose();
						answer(form);
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Answers the next message box with result, and returns its text through the holder.
		/// </summary>
		public static string[] AnswerMessageBox(DialogResult result)
		{
			string[] text = new string[1];
			OnDialog("MessageBoxForm", delegate(Form box)
			{
				text[0] = Get<string>(box, "msgbox_text");
				box.DialogResult = result;
			});
			return text;
		}

		/// <summary>
		/// Pumps messages until done returns true or the time runs out.
		/// </summary>
		public static bool WaitFor(Func<bool> done, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return done();
		}
	}
}
