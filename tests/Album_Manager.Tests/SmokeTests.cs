/*
 * Opens the main window on an empty gallery, checks its five top menus and that closing asks about
 * saving, answered No.
 */
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void MainWindowOpensWithMenus()
		{
			TestUtil.NewGallery();
			MainForm form = TestUtil.ShowMainForm();
			Assert.Equal(5, form.Menu.MenuItems.Count);
			string[] text = TestUtil.AnswerMessageBox(DialogResult.No);
			form.Close();
			Assert.Contains("save", text[0]);
		}
	}
}
