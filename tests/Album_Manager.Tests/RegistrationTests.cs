/*
 * Tests the free-copy video limit, the Register dialog and the About box through the main window.
 * Message boxes and dialogs are answered by timers that are set up before the click that opens
 * them. What those dialogs showed is kept in holders, which the tests read once the click returns.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	public class RegistrationTests
	{
		const string Video = "<video><video><stream bitrate=\"100\"><url>a.flv</url></stream></video></video>";

		[Fact]
		public void ImportVideoAtLimitShowsRegistrationMessage()
		{
			string gallery;
			MainForm form = TestUtil.ShowAlbum("Trip", Video + Video + Video, out gallery);
			Assert.False(Registration.registered);
			// Three videos in the album reach the limit, so importing another must show the
			// message asking to register.
			Assert.True(Registration.CheckIfAtConditionLimit());

			string[] text = TestUtil.AnswerMessageBox(DialogResult.OK);
			TestUtil.Click(form, "miFileImportVideo");
			Assert.Contains("at most 3 videos", text[0]);
			Assert.Contains("Help > Register", text[0]);

			// Rewriting album.xml with two videos and reloading brings the count to 2, below the
			// limit.
			TestUtil.WriteXml(gallery, "album.xml", "<expose version=\"2.1\">" + Video + Video + "</expose>");
			form.LoadXMLData();
			Assert.Equal(2, form.NumberOfVideos());
			Assert.False(Registration.CheckIfAtConditionLimit());
			form.Close();
		}

		[Fact]
		public void RegisterRefusesStoredAndEnteredBadKeys()
		{
			TestUtil.NewGallery();
			// A stored key that is no signature of the name does not register the copy at start.
			Preferences.SetPreference("RegistrationName", "Ann");
			Preferences.SetPreference("RegistrationKey", Convert.ToBase64String(new byte[128]));
			MainForm form = TestUtil.ShowMainForm();
			Assert.False(Registration.registered);

			string[][] keys = { new[] { "Ann", Convert.ToBase64String(new byte[128]) }, new[] { "Ann", "not a key" }, new[] { "", "AAAA" } };
			string[] messages = new string[keys.Length];
			bool stayedOpen = true;
			TestUtil.OnDialog("RegisterForm", delegate(Form dialog)
			{
				// Each pair is entered in turn in the same dialog; messages[i] holds the box text
				// for keys[i], and stayedOpen turns false if any refusal closed the dialog.
				for (int i = 0; i < keys.Length; i++)
				{
					TestUtil.Get<TextBox>(dialog, "txtName").Text = keys[i][0];
					TestUtil.Get<TextBox>(dialog, "txtKey").Text = keys[i][1];
					string[] text = TestUtil.AnswerMessageBox(DialogResult.OK);
					TestUtil.Click(dialog, "btnRegister");
					messages[i] = text[0];
					stayedOpen &= dialog.Visible;
				}
				TestUtil.Click(dialog, "btnCancel");
			});
			TestUtil.Click(form, "miHelpRegister");

			// The stored name and key are cleared before the asserts, so a failing assert cannot
			// leave them set in the preferences.
			Preferences.SetPreference("RegistrationName", "");
			Preferences.SetPreference("RegistrationKey", "");
			Assert.True(stayedOpen);
			Assert.Contains("not valid", messages[0]);
			Assert.Contains("not valid", messages[1]);
			Assert.Contains("Enter both", messages[2]);
			Assert.False(Registration.registered);
			// While unregistered, the Register item must still be in the Help menu.
			Assert.True(form.miHelp.MenuItems.Contains(form.miHelpRegister));
			TestUtil.CloseWithoutSaving(form);
		}

		[Fact]
		public void AboutShowsVersionAndUnregistered()
		{
			TestUtil.NewGallery();
			MainForm form = TestUtil.ShowMainForm();
			string shown = null;
			TestUtil.OnDialog("AboutForm", delegate(Form dialog)
			{
				shown = TestUtil.Get<Label>(dialog, "lblVersion").Text + "|" + TestUtil.Get<Label>(dialog, "lblRegistration").Text;
				TestUtil.Click(dialog, "btnOK");
			});
			TestUtil.Click(form, "miHelpAbout");
			Assert.Equal("Version 2.1|Unregistered", shown);
			TestUtil.CloseWithoutSaving(form);
		}
	}
}
