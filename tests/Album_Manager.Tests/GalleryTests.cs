/*
 * Loads galleries written in the 2.1, 2.0 and unversioned XML layouts and checks the tree, album
 * fields and item list they fill. The 2.1 test saves and reloads, comparing the values CheckLoaded
 * returns from both loads, so any field lost or changed on the way fails it. Paths read with
 * forward slashes come back with backslashes. A " \n " in a description becomes a line break in
 * the text box.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Album_Manager.Tests
{
	/// <summary>
	/// Loading a gallery in each layout and saving it back in 2.1.
	/// </summary>
	public class GalleryTests
	{
		/// <summary>
		/// Trips holds Paris and has its own thumb; Home's content file is never written.
		/// </summary>
		const string Albums21 = @"<expose version=""2.1""><collection>
	<collection><title>Trips</title><thumb><url>thumbs/trips.jpg</url></thumb>
		<album><title>Paris</title><description>Day one \n Day two</description><thumb><url>thumbs/paris.jpg</url></thumb><contentxmlurl>album_trips_paris.xml</contentxmlurl></album>
	</collection>
	<album><title>Home</title><contentxmlurl>album_home.xml</contentxmlurl></album>
</collection></expose>";

		/// <summary>
		/// Paris holds a picture with every field and audio, and a video with two streams and a
		/// thumb.
		/// </summary>
		const string Paris21 = @"<expose version=""2.1"">
	<picture id=""p1""><title>Tower</title><date>2005</date><location>Paris</location><description>High \n up</description><copyright>me</copyright>
		<image><url>trips/paris/tower.jpg</url></image><audio><url>trips/paris/tower.mp3</url></audio></picture>
	<video id=""v1""><title>Boat</title><date>2006</date><video><stream bitrate=""300""><url>trips/paris/boat.flv</url></stream><stream bitrate=""600""><url>trips/paris/boat_hi.flv</url></stream></video>
		<thumb><url>trips/paris/_th_boat.jpg</url></thumb></video>
</expose>";

		[Fact]
		public void Gallery21LoadsIntoTreeAndItemsAndSavesBackTheSame()
		{
			string gallery = TestUtil.NewGallery();
			TestUtil.WriteXml(gallery, "albums.xml", Albums21);
			TestUtil.WriteXml(gallery, "album_trips_paris.xml", Paris21);
			Directory.CreateDirectory(gallery + "/img/thumbs");
			// Paris's thumb file is created so the album's picture box has an image to show.
			ImageProc.SaveImageAsJPEG(new Bitmap(88, 56), gallery + "/img/thumbs/paris.jpg", 80);

			MainForm form = TestUtil.ShowMainForm();
			string[] saved = CheckLoaded(form, gallery);
			TestUtil.Click(form, "miFileSave");
			TestUtil.CloseWithoutSaving(form);

			Assert.Contains("version=\"2.1\"", File.ReadAllText(gallery + "/xml/albums.xml"));
			// Paris's two items are saved as its contentnumber.
			Assert.Contains("<contentnumber>2</contentnumber>", File.ReadAllText(gallery + "/xml/albums.xml"));
			form = TestUtil.ShowMainForm();
			// The values read back after saving must equal those read from the file written by
			// hand.
			Assert.Equal(saved, CheckLoaded(form, gallery));
			TestUtil.CloseWithoutSaving(form);
		}

		static string[] CheckLoaded(MainForm form, string gallery)
		{
			TreeNode trips = form.tvAlbums.Nodes[0];
			Assert.Equal(2, form.tvAlbums.Nodes.Count);
			Assert.Equal("Trips", trips.Text);
			// Collections are shown underlined.
			Assert.True(trips.NodeFont.Underline);
			Assert.Equal("thumbs\\trips.jpg", (trips.Tag as AlbumCollection).thumbfile);
			Assert.Equal("Home", form.tvAlbums.Nodes[1].Text);

			form.tvAlbums.SelectedNode = trips.Nodes[0];
			Album paris = form.selectedAlbum;
			Assert.Equal("Paris", paris.title);
			// The stored " \n " becomes a CRLF: "Day one \n Day two" shows as "Day one\r\nDay
			// two".
			Assert.Equal("Day one\r\nDay two", TestUtil.Get<TextBox>(form, "tbAlbumDescription").Text);
			Assert.Equal("album_trips_paris.xml", TestUtil.Get<TextBox>(form, "tbAlbumXMLFile").Text);
			Assert.NotNull(TestUtil.Get<PictureBox>(form, "pbAlbumThumb").Image);
			Assert.Equal(2, form.lvItems.Items.Count);

			Photo tower = paris.items[0] as Photo;
			// The photo's row holds title, date and location, a blank column 3 and the audio mark
			// in column 4. File name and folder follow, split from trips/paris/tower.jpg.
			Assert.Equal(new string[] { "Tower", "2005", "Paris", "", "•", "tower.jpg", "trips\\paris" },
				new string[] { form.lvItems.Items[0].Text, form.lvItems.Items[0].SubItems[1].Text, form.lvItems.Items[0].SubItems[2].Text,
					form.lvItems.Items[0].SubItems[3].Text, form.lvItems.Items[0].SubItems[4].Text, form.lvItems.Items[0].SubItems[5].Text,
					form.lvItems.Items[0].SubItems[6].Text });
			Video boat = paris.items[1] as Video;
			// The video's row has a mark in column 3, where the photo's row is blank.
			Assert.Equal("•", form.lvItems.Items[1].SubItems[3].Text);
			Assert.Equal(2, boat.streams.Count);
			Assert.Equal(600, (boat.streams[1] as VideoStream).bitrate);
			Assert.Equal(1, form.NumberOfVideos());

			// The returned values include fields the list doesn't show, so the round trip checks
			// them too; the item count is added as a string.
			return new string[] { paris.description, paris.thumbfile, paris.xmlfile, tower.id, tower.title, tower.date, tower.location,
				tower.description, tower.copyright, tower.imagefile, tower.audiofile, boat.id, boat.title, boat.date,
				(boat.streams[0] as VideoStream).file, boat.thumbfile, "" + paris.items.Count };
		}

		[Fact]
		public void OlderLayoutsLoadByTheirOwnRules()
		{
			string gallery = TestUtil.NewGallery();
			// In the unversioned layout, titles and thumbs are attributes, the description is desc
			// and the content file is slidesxml.
			TestUtil.WriteXml(gallery, "albums.xml", @"<expose><collection><collection label=""Old"" thumb=""t/old.jpg"">
				<album label=""First"" thumb=""t/first.jpg""><desc>Words</desc><slidesxml>first.xml</slidesxml></album></collection></collection></expose>");
			// Pictures use caption and file; the second picture, after the other element, is not
			// read.
			TestUtil.WriteXml(gallery, "first.xml", @"<expose><picture><caption>Cap</caption><date>1999</date><file>old/a.jpg</file></picture>
				<other/><picture><caption>Never read</caption></picture></expose>");
			MainForm form = TestUtil.ShowMainForm();

			Assert.Equal("t\\old.jpg", (form.tvAlbums.Nodes[0].Tag as AlbumCollection).thumbfile);
			Album first = form.tvAlbums.Nodes[0].Nodes[0].Tag as Album;
			Assert.Equal(new string[] { "First", "Words", "first.xml", "t\\first.jpg" },
				new string[] { first.title, first.description, first.xmlfile, first.thumbfile });
			Assert.Single(first.items);
			Assert.Equal("old\\a.jpg", (first.items[0] as Photo).imagefile);
			TestUtil.CloseWithoutSaving(form);

			// 2.0 reads every item as a picture, videos too.
			TestUtil.WriteXml(gallery, "albums.xml", @"<expose version=""2.0""><collection><album><title>Two</title><contentxmlurl>two.xml</contentxmlurl></album></collection></expose>");
			TestUtil.WriteXml(gallery, "two.xml", @"<expose version=""2.0""><picture><title>P</title><image><url>x/p.jpg</url></image></picture><video><title>V</title></video></expose>");
			form = TestUtil.ShowMainForm();
			Album two = form.tvAlbums.Nodes[0].Tag as Album;
			Assert.Equal("Two", two.title);
			// The picture and the video both load, the video as a Photo.
			Assert.Equal(2, two.items.Count);
			Assert.True(two.items[1] is Photo);
			Assert.Equal("x\\p.jpg", (two.items[0] as Photo).imagefile);
			TestUtil.CloseWithoutSaving(form);
		}
	}
}
