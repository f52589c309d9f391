/*
 * Builds and edits a library of photo and video albums stored as XML under the folder named by the
 * ExposeFolder preference. LoadXMLData reads xml\albums.xml into tvAlbums, where each node's Tag
 * is an AlbumCollection or an Album, and it reads each album's own content file into that album's
 * items list as Photo and Video objects. The selection fields selectedCollection, selectedAlbum
 * and selectedItem decide which editors are enabled, and TextChanged and edit handlers write
 * changes straight into those model objects. File > Save walks the tree to rewrite albums.xml and
 * every album's content file. Tree drags work in two steps: DragOver works out an insertion path
 * and stores it in NodeMap, and DragDrop uses that path.
 */
namespace Album_Manager {
	using System;
	using System.Drawing;
	using System.IO;
	using System.Xml;
	using System.Threading;
	using System.Resources;
	using System.Reflection;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Text;

	public class MainForm : Form {
		/// <summary>
		/// Set in the constructor before InitializeComponent runs, so code that reaches the window
		/// through this static field can do so as soon as the form is being built.
		/// </summary>
		public static MainForm mainForm = null;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem miFileImportPictures;
		private System.Windows.Forms.MenuItem miFileQuit;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miItem;
		private System.Windows.Forms.MenuItem miItemRemove;
		private System.Windows.Forms.MenuItem miAlbumNewAlbum;
		private System.Windows.Forms.MenuItem miAlbumNewCollection;
		private System.Windows.Forms.MenuItem miAlbumRemove;
		private System.Windows.Forms.MenuItem miAlbum;
		private System.Windows.Forms.MenuItem miToolsImageFolderBrowser;
		private System.Windows.Forms.MenuItem miToolsPreferences;
		private System.Windows.Forms.MenuItem miFileSave;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox tbThumbFile;
		private System.Windows.Forms.TextBox tbAlbumDescription;
		private System.Windows.Forms.TextBox tbAlbumXMLFile;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TextBox tbItemDescription;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblNormalPhotoSize;
		private System.Windows.Forms.Label lblLargePhotoSize;
		private System.Windows.Forms.Label lblSmallPhotoSize;
		private System.Windows.Forms.PictureBox pbSmallPhoto;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.Label lblNumberOfPhotos;
		public Label lblDebug;
		private Button btnAddAlbum;
		private Button btnAddCollection;
		private Button btnRemoveAlbum;
		private ToolTip toolTip;
		private PictureBox pbAlbumThumb;
		private ContextMenu menuPhotosList;
		private MenuItem miCreateAlbumThumb;
		private Button btnAssignThumbnail;
		private MenuItem miDuplicateDate;
		private MenuItem miDuplicateLocation;
        private MenuItem miHelpAbout;
        private Label lblVersion;
        private MenuItem miFileImportVideo;
        public MenuItem miHelpRegister;
        public MenuItem miHelp;
        private ColumnHeader columnHeader7;
		public MyControls.TreeViewEx tvAlbums;
		public MyControls.ListViewEx lvItems;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private ColumnHeader columnHeader10;
		private ColumnHeader columnHeader11;
		private ColumnHeader columnHeader12;
		private ColumnHeader columnHeader13;
		private ColumnHeader columnHeader14;
		private MyControls.ImageButton btnRemoveItem;
		private MyControls.ImageButton btnRecordAudio;
		private MyControls.ImageButton btnPlayAudio;
		private MyControls.ImageButton btnRemoveAudio;
		private MyControls.ImageButton btnPreviewVideo;
		private MenuItem miDuplicateTitle;
		/// <summary>
		/// Quit clears this after its own save prompt has been answered, so the Closing handler
		/// doesn't ask a second time if it runs while the application exits.
		/// </summary>
		private bool askToSaveBeforeExit = true;
		private Sound sound = new Sound();
        public bool recording = false;
        /// <summary>
        /// True while an MP3 plays; btnPlayAudio_Click uses it to decide whether the button starts
        /// or stops playback, and StoppedPlayingAudio resets it.
        /// </summary>
        public bool playingAudio = false;

        /// <summary>
        /// Root collection for the file's outer collection element. ParseCollectionNode uses it
        /// when it gets no parent collection, and no tree node is ever created for it.
        /// </summary>
        private AlbumCollection    mainCollection = new AlbumCollection();
        /// <summary>
        /// After a tree selection, at most one of selectedAlbum and selectedCollection is non-null.
        /// The TextChanged handlers use them to decide which object receives an edit.
        /// </summary>
        public  Album              selectedAlbum = null;
        public  AlbumCollection    selectedCollection = null;
        /// <summary>
        /// Tag of the single selected list row, either a Photo or a Video; null when no row or
        /// several rows are selected.
        /// </summary>
        private object             selectedItem = null;

        /// <summary>
        /// Keeps the browser window so the menu brings the open one to the front instead of opening
        /// another; ClosedImageFolderBrowserForm clears it.
        /// </summary>
        private ImageFolderBrowserForm imageFolderBrowserForm = null;

		public int numberOfVideos = 0;

		/// <summary>
		/// Drop target for a tree drag, as tree indices joined by '|': every number but the last
		/// walks down into a node's children, and the last is the insert position. For example,
		/// "1|0|2" means position 2 among the children of child 0 of top-level node 1. An empty
		/// string means there is no valid drop.
		/// </summary>
		private string NodeMap = null;

		// Set by File > Save when a file couldn't be written.
		private bool saveFailed = false;

        /// <summary>
        /// Registration is read before the menus are built, so the Register item can be removed at
        /// the end of construction for registered users. DisableAlbumInfoViews leaves the item list
        /// and album fields empty until a tree node is selected.
        /// </summary>
        public MainForm() {
            // Get the registration info
            Registration.ReadRegistration();

			mainForm = this;

            InitializeComponent();
			DisableAlbumInfoViews();
			tbThumbFile.Enabled = false;

			// Set version number in files view
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Only the major and minor parts of the assembly version are appended after a space to
			// the designer text "Version".
			lblVersion.Text = lblVersion.Text + " " + assembly.GetName().Version.Major + "." + assembly.GetName().Version.Minor;

			// Load button images
			btnRemoveItem.SetImage(new Bitmap(assembly.GetManifestResourceStream("Album_Manager.img.redx.png")));
			btnRecordAudio.SetImage(new Bitmap(assembly.GetManifestResourceStream("Album_Manager.img.recordaudio.png")));
			btnPlayAudio.SetImage(new Bitmap(assembly.GetManifestResourceStream("Album_Manager.img.playaudio.png")));
			btnRemoveAudio.SetImage(new Bitmap(assembly.GetManifestResourceStream("Album_Manager.img.removeaudio.png")));
			btnPreviewVideo.SetImage(new Bitmap(assembly.GetManifestResourceStream("Album_Manager.img.playvideo.png")));

			// Registered users don't see Register; the Help menu keeps only About.
			if (Registration.registered) {
				miHelp.MenuItems.Remove(miHelpRegister);
			}
        }

        /// <summary>
        /// components owns the tooltip; the controls are disposed by the base Form.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. The lvItems column order (Title, Date, Location, Video, Audio, File,
		/// Folder) fixes the sub-item indices 0 to 6 used by the editing, add, audio and duplicate
		/// handlers, so reordering columns here means changing those indices too.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miFileSave = new System.Windows.Forms.MenuItem();
			this.miFileImportPictures = new System.Windows.Forms.MenuItem();
			this.miFileImportVideo = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miFileQuit = new System.Windows.Forms.MenuItem();
			this.miItem = new System.Windows.Forms.MenuItem();
			this.miItemRemove = new System.Windows.Forms.MenuItem();
			this.miAlbum = new System.Windows.Forms.MenuItem();
			this.miAlbumNewAlbum = new System.Windows.Forms.MenuItem();
			this.miAlbumNewCollection = new System.Windows.Forms.MenuItem();
			this.miAlbumRemove = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miToolsImageFolderBrowser = new System.Windows.Forms.MenuItem();
			this.miToolsPreferences = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miHelpRegister = new System.Windows.Forms.MenuItem();
			this.miHelpAbout = new System.Windows.Forms.MenuItem();
			this.lblVersion = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tvAlbums = new MyControls.TreeViewEx();
			this.btnAssignThumbnail = new System.Windows.Forms.Button();
			this.pbAlbumThumb = new System.Windows.Forms.PictureBox();
			this.btnRemoveAlbum = new System.Windows.Forms.Button();
			this.btnAddCollection = new System.Windows.Forms.Button();
			this.btnAddAlbum = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.tbThumbFile = new System.Windows.Forms.TextBox();
			this.tbAlbumDescription = new System.Windows.Forms.TextBox();
			this.tbAlbumXMLFile = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.btnPreviewVideo = new MyControls.ImageButton();
			this.btnRemoveAudio = new MyControls.ImageButton();
			this.btnPlayAudio = new MyControls.ImageButton();
			this.btnRecordAudio = new MyControls.ImageButton();
			this.btnRemoveItem = new MyControls.ImageButton();
			this.lvItems = new MyControls.ListViewEx();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
			this.menuPhotosList = new System.Windows.Forms.ContextMenu();
			this.miCreateAlbumThumb = new System.Windows.Forms.MenuItem();
			this.miDuplicateDate = new System.Windows.Forms.MenuItem();
			this.miDuplicateLocation = new System.Windows.Forms.MenuItem();
			this.miDuplicateTitle = new System.Windows.Forms.MenuItem();
			this.tbItemDescription = new System.Windows.Forms.TextBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblNormalPhotoSize = new System.Windows.Forms.Label();
			this.lblLargePhotoSize = new System.Windows.Forms.Label();
			this.lblSmallPhotoSize = new System.Windows.Forms.Label();
			this.pbSmallPhoto = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.lblNumberOfPhotos = new System.Windows.Forms.Label();
			this.lblDebug = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.miItem,
            this.miAlbum,
            this.menuItem2,
            this.miHelp});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFileSave,
            this.miFileImportPictures,
            this.miFileImportVideo,
            this.menuItem4,
            this.miFileQuit});
			this.menuItem1.Text = "File";
			// 
			// miFileSave
			// 
			this.miFileSave.Index = 0;
			this.miFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.miFileSave.Text = "Save";
			this.miFileSave.Click += new System.EventHandler(this.miFileSave_Click);
			// 
			// miFileImportPictures
			// 
			this.miFileImportPictures.Index = 1;
			this.miFileImportPictures.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftI;
			this.miFileImportPictures.Text = "Import pictures...";
			this.miFileImportPictures.Click += new System.EventHandler(this.miFileImportPictures_Click);
			// 
			// miFileImportVideo
			// 
			this.miFileImportVideo.Index = 2;
			this.miFileImportVideo.Text = "Import video...";
			this.miFileImportVideo.Click += new System.EventHandler(this.miFileImportVideo_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "-";
			// 
			// miFileQuit
			// 
			this.miFileQuit.Index = 4;
			this.miFileQuit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.miFileQuit.Text = "Quit";
			this.miFileQuit.Click += new System.EventHandler(this.miFileQuit_Click);
			// 
			// miItem
			// 
			this.miItem.Index = 1;
			this.miItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miItemRemove});
			this.miItem.Text = "Item";
			// 
			// miItemRemove
			// 
			this.miItemRemove.Index = 0;
			this.miItemRemove.Shortcut = System.Windows.Forms.Shortcut.ShiftDel;
			this.miItemRemove.Text = "Remove";
			this.miItemRemove.Click += new System.EventHandler(this.miItemRemove_Click);
			// 
			// miAlbum
			// 
			this.miAlbum.Index = 2;
			this.miAlbum.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miAlbumNewAlbum,
            this.miAlbumNewCollection,
            this.miAlbumRemove});
			this.miAlbum.Text = "Album";
			// 
			// miAlbumNewAlbum
			// 
			this.miAlbumNewAlbum.Index = 0;
			this.miAlbumNewAlbum.Text = "New album";
			this.miAlbumNewAlbum.Click += new System.EventHandler(this.miAlbumNewAlbum_Click);
			// 
			// miAlbumNewCollection
			// 
			this.miAlbumNewCollection.Index = 1;
			this.miAlbumNewCollection.Text = "New collection";
			this.miAlbumNewCollection.Click += new System.EventHandler(this.miAlbumNewCollection_Click);
			// 
			// miAlbumRemove
			// 
			this.miAlbumRemove.Enabled = false;
			this.miAlbumRemove.Index = 2;
			this.miAlbumRemove.Shortcut = System.Windows.Forms.Shortcut.CtrlDel;
			this.miAlbumRemove.Text = "Remove";
			this.miAlbumRemove.Click += new System.EventHandler(this.miAlbumRemove_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miToolsImageFolderBrowser,
            this.miToolsPreferences});
			this.menuItem2.Text = "Tools";
			// 
			// miToolsImageFolderBrowser
			// 
			this.miToolsImageFolderBrowser.Index = 0;
			this.miToolsImageFolderBrowser.Text = "Image folder browser";
			this.miToolsImageFolderBrowser.Click += new System.EventHandler(this.miToolsImageFolderBrowser_Click);
			// 
			// miToolsPreferences
			// 
			this.miToolsPreferences.Index = 1;
			this.miToolsPreferences.Text = "Preferences";
			this.miToolsPreferences.Click += new System.EventHandler(this.miToolsPreferences_Click);
			// 
			// miHelp
			// 
			this.miHelp.Index = 4;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miHelpRegister,
            this.miHelpAbout});
			this.miHelp.Text = "Help";
			// 
			// miHelpRegister
			// 
			this.miHelpRegister.Index = 0;
			this.miHelpRegister.Text = "Register";
			this.miHelpRegister.Click += new System.EventHandler(this.miHelpRegister_Click);
			// 
			// miHelpAbout
			// 
			this.miHelpAbout.Index = 1;
			this.miHelpAbout.Text = "About";
			this.miHelpAbout.Click += new System.EventHandler(this.miHelpAbout_Click);
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblVersion.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblVersion.Location = new System.Drawing.Point(8, 502);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(72, 16);
			this.lblVersion.TabIndex = 23;
			this.lblVersion.Text = "Version";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(264, 496);
			this.tabControl1.TabIndex = 26;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.tabPage1.Controls.Add(this.tvAlbums);
			this.tabPage1.Controls.Add(this.btnAssignThumbnail);
			this.tabPage1.Controls.Add(this.pbAlbumThumb);
			this.tabPage1.Controls.Add(this.btnRemoveAlbum);
			this.tabPage1.Controls.Add(this.btnAddCollection);
			this.tabPage1.Controls.Add(this.btnAddAlbum);
			this.tabPage1.Controls.Add(this.label9);
			this.tabPage1.Controls.Add(this.tbThumbFile);
			this.tabPage1.Controls.Add(this.tbAlbumDescription);
			this.tabPage1.Controls.Add(this.tbAlbumXMLFile);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.label8);
			this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(256, 470);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Albums";
			// 
			// tvAlbums
			// 
			this.tvAlbums.AllowDrop = true;
			this.tvAlbums.FullRowSelect = true;
			this.tvAlbums.HideSelection = false;
			this.tvAlbums.ImageIndex = -1;
			this.tvAlbums.LabelEdit = true;
			this.tvAlbums.Location = new System.Drawing.Point(8, 8);
			this.tvAlbums.Name = "tvAlbums";
			this.tvAlbums.SelectedImageIndex = -1;
			this.tvAlbums.Size = new System.Drawing.Size(240, 216);
			this.tvAlbums.TabIndex = 40;
			this.tvAlbums.DragOver += new System.Windows.Forms.DragEventHandler(this.tvAlbums_DragOver);
			this.tvAlbums.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvAlbums_DragDrop);
			this.tvAlbums.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvAlbums_AfterSelect);
			this.tvAlbums.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvAlbums_AfterLabelEdit);
			this.tvAlbums.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvAlbums_ItemDrag);
			this.tvAlbums.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvAlbums_DragEnter);
			this.tvAlbums.DragLeave += new System.EventHandler(this.tvAlbums_DragLeave);
			// 
			// btnAssignThumbnail
			// 
			this.btnAssignThumbnail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAssignThumbnail.Location = new System.Drawing.Point(112, 248);
			this.btnAssignThumbnail.Name = "btnAssignThumbnail";
			this.btnAssignThumbnail.Size = new System.Drawing.Size(40, 24);
			this.btnAssignThumbnail.TabIndex = 39;
			this.btnAssignThumbnail.Text = "Assign";
			this.toolTip.SetToolTip(this.btnAssignThumbnail, "Assign thumbnail from list");
			this.btnAssignThumbnail.Click += new System.EventHandler(this.btnAssignThumbnail_Click);
			// 
			// pbAlbumThumb
			// 
			this.pbAlbumThumb.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pbAlbumThumb.Location = new System.Drawing.Point(160, 232);
			this.pbAlbumThumb.Name = "pbAlbumThumb";
			this.pbAlbumThumb.Size = new System.Drawing.Size(88, 56);
			this.pbAlbumThumb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbAlbumThumb.TabIndex = 38;
			this.pbAlbumThumb.TabStop = false;
			// 
			// btnRemoveAlbum
			// 
			this.btnRemoveAlbum.Enabled = false;
			this.btnRemoveAlbum.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemoveAlbum.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnRemoveAlbum.ForeColor = System.Drawing.Color.Red;
			this.btnRemoveAlbum.Location = new System.Drawing.Point(152, 440);
			this.btnRemoveAlbum.Name = "btnRemoveAlbum";
			this.btnRemoveAlbum.Size = new System.Drawing.Size(40, 24);
			this.btnRemoveAlbum.TabIndex = 35;
			this.btnRemoveAlbum.Text = "×";
			this.toolTip.SetToolTip(this.btnRemoveAlbum, "Remove selected album or collection");
			this.btnRemoveAlbum.Click += new System.EventHandler(this.btnRemoveAlbum_Click);
			// 
			// btnAddCollection
			// 
			this.btnAddCollection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAddCollection.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnAddCollection.Location = new System.Drawing.Point(56, 440);
			this.btnAddCollection.Name = "btnAddCollection";
			this.btnAddCollection.Size = new System.Drawing.Size(40, 24);
			this.btnAddCollection.TabIndex = 34;
			this.btnAddCollection.Text = "+C";
			this.toolTip.SetToolTip(this.btnAddCollection, "Add collection");
			this.btnAddCollection.Click += new System.EventHandler(this.btnAddCollection_Click);
			// 
			// btnAddAlbum
			// 
			this.btnAddAlbum.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAddAlbum.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnAddAlbum.Location = new System.Drawing.Point(8, 440);
			this.btnAddAlbum.Name = "btnAddAlbum";
			this.btnAddAlbum.Size = new System.Drawing.Size(40, 24);
			this.btnAddAlbum.TabIndex = 33;
			this.btnAddAlbum.Text = "+A";
			this.toolTip.SetToolTip(this.btnAddAlbum, "Add album");
			this.btnAddAlbum.Click += new System.EventHandler(this.btnAddAlbum_Click);
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label9.Location = new System.Drawing.Point(8, 232);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(120, 16);
			this.label9.TabIndex = 32;
			this.label9.Text = "Thumbnail image file";
			// 
			// tbThumbFile
			// 
			this.tbThumbFile.Enabled = false;
			this.tbThumbFile.Location = new System.Drawing.Point(8, 248);
			this.tbThumbFile.Name = "tbThumbFile";
			this.tbThumbFile.Size = new System.Drawing.Size(96, 20);
			this.tbThumbFile.TabIndex = 31;
			this.tbThumbFile.Text = "";
			this.tbThumbFile.TextChanged += new System.EventHandler(this.tbThumbFile_TextChanged);
			// 
			// tbAlbumDescription
			// 
			this.tbAlbumDescription.Enabled = false;
			this.tbAlbumDescription.Location = new System.Drawing.Point(8, 344);
			this.tbAlbumDescription.Multiline = true;
			this.tbAlbumDescription.Name = "tbAlbumDescription";
			this.tbAlbumDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbAlbumDescription.Size = new System.Drawing.Size(240, 88);
			this.tbAlbumDescription.TabIndex = 28;
			this.tbAlbumDescription.Text = "";
			this.tbAlbumDescription.TextChanged += new System.EventHandler(this.tbAlbumDescription_TextChanged);
			// 
			// tbAlbumXMLFile
			// 
			this.tbAlbumXMLFile.Enabled = false;
			this.tbAlbumXMLFile.Location = new System.Drawing.Point(8, 296);
			this.tbAlbumXMLFile.Name = "tbAlbumXMLFile";
			this.tbAlbumXMLFile.Size = new System.Drawing.Size(240, 20);
			this.tbAlbumXMLFile.TabIndex = 27;
			this.tbAlbumXMLFile.Text = "";
			this.tbAlbumXMLFile.TextChanged += new System.EventHandler(this.tbAlbumXMLFile_TextChanged);
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label6.Location = new System.Drawing.Point(8, 328);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(136, 16);
			this.label6.TabIndex = 30;
			this.label6.Text = "Album description";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label8.Location = new System.Drawing.Point(8, 280);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 29;
			this.label8.Text = "Album XML file";
			// 
			// tabControl2
			// 
			this.tabControl2.Controls.Add(this.tabPage2);
			this.tabControl2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabControl2.Location = new System.Drawing.Point(280, 8);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndex = 0;
			this.tabControl2.Size = new System.Drawing.Size(632, 496);
			this.tabControl2.TabIndex = 27;
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.tabPage2.Controls.Add(this.btnPreviewVideo);
			this.tabPage2.Controls.Add(this.btnRemoveAudio);
			this.tabPage2.Controls.Add(this.btnPlayAudio);
			this.tabPage2.Controls.Add(this.btnRecordAudio);
			this.tabPage2.Controls.Add(this.btnRemoveItem);
			this.tabPage2.Controls.Add(this.lvItems);
			this.tabPage2.Controls.Add(this.tbItemDescription);
			this.tabPage2.Controls.Add(this.panel3);
			this.tabPage2.Controls.Add(this.panel2);
			this.tabPage2.Controls.Add(this.panel1);
			this.tabPage2.Controls.Add(this.lblNormalPhotoSize);
			this.tabPage2.Controls.Add(this.lblLargePhotoSize);
			this.tabPage2.Controls.Add(this.lblSmallPhotoSize);
			this.tabPage2.Controls.Add(this.pbSmallPhoto);
			this.tabPage2.Controls.Add(this.label5);
			this.tabPage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(624, 470);
			this.tabPage2.TabIndex = 0;
			this.tabPage2.Text = "Photos & videos";
			// 
			// btnPreviewVideo
			// 
			this.btnPreviewVideo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPreviewVideo.GenerateDisabledImage = true;
			this.btnPreviewVideo.Location = new System.Drawing.Point(112, 440);
			this.btnPreviewVideo.Name = "btnPreviewVideo";
			this.btnPreviewVideo.Size = new System.Drawing.Size(40, 24);
			this.btnPreviewVideo.TabIndex = 41;
			this.btnPreviewVideo.Click += new System.EventHandler(this.btnPreviewVideo_Click);
			// 
			// btnRemoveAudio
			// 
			this.btnRemoveAudio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemoveAudio.GenerateDisabledImage = true;
			this.btnRemoveAudio.Location = new System.Drawing.Point(296, 440);
			this.btnRemoveAudio.Name = "btnRemoveAudio";
			this.btnRemoveAudio.Size = new System.Drawing.Size(40, 24);
			this.btnRemoveAudio.TabIndex = 40;
			this.btnRemoveAudio.Click += new System.EventHandler(this.btnRemoveAudio_Click);
			// 
			// btnPlayAudio
			// 
			this.btnPlayAudio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPlayAudio.GenerateDisabledImage = true;
			this.btnPlayAudio.Location = new System.Drawing.Point(240, 440);
			this.btnPlayAudio.Name = "btnPlayAudio";
			this.btnPlayAudio.Size = new System.Drawing.Size(40, 24);
			this.btnPlayAudio.TabIndex = 39;
			this.btnPlayAudio.Click += new System.EventHandler(this.btnPlayAudio_Click);
			// 
			// btnRecordAudio
			// 
			this.btnRecordAudio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRecordAudio.GenerateDisabledImage = true;
			this.btnRecordAudio.Location = new System.Drawing.Point(184, 440);
			this.btnRecordAudio.Name = "btnRecordAudio";
			this.btnRecordAudio.Size = new System.Drawing.Size(40, 24);
			this.btnRecordAudio.TabIndex = 38;
			this.btnRecordAudio.Click += new System.EventHandler(this.btnRecordAudio_Click);
			// 
			// btnRemoveItem
			// 
			this.btnRemoveItem.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemoveItem.GenerateDisabledImage = true;
			this.btnRemoveItem.Location = new System.Drawing.Point(32, 440);
			this.btnRemoveItem.Name = "btnRemoveItem";
			this.btnRemoveItem.Size = new System.Drawing.Size(40, 24);
			this.btnRemoveItem.TabIndex = 37;
			this.btnRemoveItem.Click += new System.EventHandler(this.btnRemoveItem_Click);
			// 
			// lvItems
			// 
			this.lvItems.AllowColumnReorder = true;
			this.lvItems.AllowDrop = true;
			this.lvItems.AllowRowReorder = true;
			this.lvItems.AutoArrange = false;
			this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader14});
			this.lvItems.ContextMenu = this.menuPhotosList;
			this.lvItems.DoubleClickActivation = true;
			this.lvItems.FullRowSelect = true;
			this.lvItems.GridLines = true;
			this.lvItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvItems.HideSelection = false;
			this.lvItems.LabelWrap = false;
			this.lvItems.Location = new System.Drawing.Point(8, 8);
			this.lvItems.Name = "lvItems";
			this.lvItems.Size = new System.Drawing.Size(608, 216);
			this.lvItems.TabIndex = 36;
			this.lvItems.View = System.Windows.Forms.View.Details;
			this.lvItems.DragOver += new System.Windows.Forms.DragEventHandler(this.lvItems_DragOver);
			this.lvItems.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvItems_DragDrop);
			this.lvItems.MovedItem += new MyControls.MovedItemEventHandler(this.lvItems_MovedItem);
			this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
			this.lvItems.SubItemEndEditing += new MyControls.SubItemEndEditingEventHandler(this.lvItems_SubItemEndEditing);
			this.lvItems.SubItemClicked += new MyControls.SubItemEventHandler(this.lvItems_SubItemClicked);
			this.lvItems.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvItems_ItemDrag);
			this.lvItems.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvItems_DragEnter);
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Title";
			this.columnHeader8.Width = 200;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Date";
			this.columnHeader9.Width = 130;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Location";
			this.columnHeader10.Width = 130;
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Video";
			this.columnHeader11.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader11.Width = 50;
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Audio";
			this.columnHeader12.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader12.Width = 50;
			// 
			// columnHeader13
			// 
			this.columnHeader13.Text = "File";
			this.columnHeader13.Width = 100;
			// 
			// columnHeader14
			// 
			this.columnHeader14.Text = "Folder";
			this.columnHeader14.Width = 70;
			// 
			// menuPhotosList
			// 
			this.menuPhotosList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCreateAlbumThumb,
            this.miDuplicateTitle,
            this.miDuplicateDate,
            this.miDuplicateLocation});
			// 
			// miCreateAlbumThumb
			// 
			this.miCreateAlbumThumb.Index = 0;
			this.miCreateAlbumThumb.Text = "Create album thumbnail";
			this.miCreateAlbumThumb.Click += new System.EventHandler(this.miCreateAlbumThumb_Click);
			// 
			// miDuplicateDate
			// 
			this.miDuplicateDate.Index = 2;
			this.miDuplicateDate.Text = "Apply date to rest of album";
			this.miDuplicateDate.Click += new System.EventHandler(this.miDuplicateDate_Click);
			// 
			// miDuplicateLocation
			// 
			this.miDuplicateLocation.Index = 3;
			this.miDuplicateLocation.Text = "Apply location to rest of album";
			this.miDuplicateLocation.Click += new System.EventHandler(this.miDuplicateLocation_Click);
			// 
			// miDuplicateTitle
			// 
			this.miDuplicateTitle.Index = 1;
			this.miDuplicateTitle.Text = "Apply title to rest of album";
			this.miDuplicateTitle.Click += new System.EventHandler(this.miDuplicateTitle_Click);
			// 
			// tbItemDescription
			// 
			this.tbItemDescription.Enabled = false;
			this.tbItemDescription.Location = new System.Drawing.Point(8, 248);
			this.tbItemDescription.Multiline = true;
			this.tbItemDescription.Name = "tbItemDescription";
			this.tbItemDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbItemDescription.Size = new System.Drawing.Size(336, 184);
			this.tbItemDescription.TabIndex = 28;
			this.tbItemDescription.Text = "";
			this.tbItemDescription.TextChanged += new System.EventHandler(this.tbItemDescription_TextChanged);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel3.Location = new System.Drawing.Point(568, 436);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(10, 10);
			this.panel3.TabIndex = 35;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel2.Location = new System.Drawing.Point(480, 438);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(8, 8);
			this.panel2.TabIndex = 34;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(400, 440);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(4, 4);
			this.panel1.TabIndex = 33;
			// 
			// lblNormalPhotoSize
			// 
			this.lblNormalPhotoSize.Location = new System.Drawing.Point(440, 452);
			this.lblNormalPhotoSize.Name = "lblNormalPhotoSize";
			this.lblNormalPhotoSize.Size = new System.Drawing.Size(80, 16);
			this.lblNormalPhotoSize.TabIndex = 32;
			this.lblNormalPhotoSize.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblLargePhotoSize
			// 
			this.lblLargePhotoSize.Location = new System.Drawing.Point(536, 452);
			this.lblLargePhotoSize.Name = "lblLargePhotoSize";
			this.lblLargePhotoSize.Size = new System.Drawing.Size(72, 16);
			this.lblLargePhotoSize.TabIndex = 31;
			this.lblLargePhotoSize.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblSmallPhotoSize
			// 
			this.lblSmallPhotoSize.Location = new System.Drawing.Point(368, 452);
			this.lblSmallPhotoSize.Name = "lblSmallPhotoSize";
			this.lblSmallPhotoSize.Size = new System.Drawing.Size(64, 16);
			this.lblSmallPhotoSize.TabIndex = 30;
			this.lblSmallPhotoSize.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pbSmallPhoto
			// 
			this.pbSmallPhoto.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pbSmallPhoto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbSmallPhoto.Location = new System.Drawing.Point(352, 248);
			this.pbSmallPhoto.Name = "pbSmallPhoto";
			this.pbSmallPhoto.Size = new System.Drawing.Size(264, 184);
			this.pbSmallPhoto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbSmallPhoto.TabIndex = 29;
			this.pbSmallPhoto.TabStop = false;
			this.pbSmallPhoto.DoubleClick += new System.EventHandler(this.pbSmallPhoto_DoubleClick);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label5.Location = new System.Drawing.Point(8, 232);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 27;
			this.label5.Text = "Description";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Title";
			this.columnHeader2.Width = 200;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Date";
			this.columnHeader3.Width = 100;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Location";
			this.columnHeader4.Width = 150;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Audio";
			this.columnHeader1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader1.Width = 50;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "File";
			this.columnHeader5.Width = 100;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Folder";
			this.columnHeader6.Width = 120;
			// 
			// lblNumberOfPhotos
			// 
			this.lblNumberOfPhotos.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblNumberOfPhotos.Location = new System.Drawing.Point(784, 8);
			this.lblNumberOfPhotos.Name = "lblNumberOfPhotos";
			this.lblNumberOfPhotos.Size = new System.Drawing.Size(128, 16);
			this.lblNumberOfPhotos.TabIndex = 61;
			this.lblNumberOfPhotos.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblDebug
			// 
			this.lblDebug.Location = new System.Drawing.Point(392, 8);
			this.lblDebug.Name = "lblDebug";
			this.lblDebug.Size = new System.Drawing.Size(312, 16);
			this.lblDebug.TabIndex = 62;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Video";
			this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader7.Width = 50;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(922, 515);
			this.Controls.Add(this.lblDebug);
			this.Controls.Add(this.lblNumberOfPhotos);
			this.Controls.Add(this.tabControl2);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.lblVersion);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Text = "Album Manager";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        [STAThread]
        static void Main() {
			// Get preferences
			Preferences.ReadPreferences();
			// Preferences must be read before InitPreferences and before any form is created,
			// because the Load handler looks up ExposeFolder straight away.
			Common.InitPreferences();

			Application.EnableVisualStyles();
			Application.DoEvents();
			
			// The window runs on a second thread set to STA, which WinForms, the clipboard and
			// drag and drop need. The apartment state must be set before Start. Main returns right
			// after starting it, and because new threads are foreground by default, the process
			// stays alive until Application.Run on that thread ends.
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(AppRun));
			thread.ApartmentState = ApartmentState.STA;
			thread.Start();
		}

		static void AppRun() {
			// The message loop runs here until the form closes or Application.Exit is called.
			Application.Run(new MainForm());
		}

		private void MainForm_Load(object sender, System.EventArgs e) {
			// With no ExposeFolder preference set, the preferences dialog is shown instead and
			// nothing is loaded here.
			if (Preferences.Preference("ExposeFolder") == null) {
				ShowPreferencesForm();
			} else {
				LoadXMLData();
			}
		}

		private void lvItems_SubItemClicked(object sender, MyControls.SubItemEventArgs e) {
			// Only Title (0), Date (1), Location (2), File (5) and Folder (6) open an in-place
			// editor. The Video (3) and Audio (4) markers are display only.
			if (e.SubItem == 0 || e.SubItem == 1 || e.SubItem == 2 || e.SubItem == 5 || e.SubItem == 6) {
				lvItems.StartEditing(e.Item, e.SubItem);
			}
		}

		/// <summary>
		/// Sub-items 0, 1 and 2 are copied to the selected item, and a photo's File and Folder
		/// (5 and 6) to its image file. A cancelled edit changes nothing.
		/// </summary>
		private void lvItems_SubItemEndEditing(object sender, MyControls.SubItemEndEditingEventArgs e) {
			if (! e.Cancel) {
				if (selectedItem is Photo) {
					Photo photo = selectedItem as Photo;
					if (e.SubItem == 0) {
						photo.title = e.DisplayText;
					}
					if (e.SubItem == 1) {
						photo.date = e.DisplayText;
					}
					if (e.SubItem == 2) {
						photo.location = e.DisplayText;
					}
					if (e.SubItem == 5) {
						// The File column replaces only the file name and keeps the folder part
						// from PathString.folderFromPath, joining the two with no separator added.
						photo.imagefile = PathString.folderFromPath(photo.imagefile) + e.DisplayText;
					}
					if (e.SubItem == 6) {
						// The Folder column replaces the folder and keeps the file name. For
						// example, "2005\trip" with file "a.jpg" gives "2005\trip\a.jpg", and an
						// empty folder gives just "a.jpg".
						photo.imagefile = (e.DisplayText == "" ? "" : e.DisplayText + "\\") + photo.File();
					}
				}
				if (selectedItem is Video) {
					Video video = selectedItem as Video;
					if (e.SubItem == 0) {
						video.title = e.DisplayText;
					}
					if (e.SubItem == 1) {
						video.date = e.DisplayText;
					}
					if (e.SubItem == 2) {
						video.location = e.DisplayText;
					}
				}
			}
		}

		/// <summary>
		/// Sets the window title to the library folder, makes sure the folder layout exists, then
		/// rebuilds the tree from albums.xml. It can be called again to reload, because it clears
		/// the tree and the selection first.
		/// </summary>
		public void LoadXMLData() {
			string exposeFolder = Preferences.Preference("ExposeFolder");
			this.Text = "Album Manager (" + exposeFolder + ")";

			DirectoryInfo dirInfo = new DirectoryInfo(exposeFolder);
			// If the configured folder is missing, the user is sent to preferences and the current
			// tree is left as it is.
			if (! dirInfo.Exists) {
				ShowPreferencesForm();
				return;
			}

			string xmlFolderPath = exposeFolder + "\\xml";
			string imgFolderPath = exposeFolder + "\\img";
			string thumbFolderPath = imgFolderPath + "\\thumbs";

			// Create xml and img folders, and thumbs subfolder, if they don't exist
			dirInfo = new DirectoryInfo(xmlFolderPath);
			// The xml, img and img\thumbs subfolders are created as needed, so later saves,
			// imports and thumbnail assignments can assume they exist.
			if (! dirInfo.Exists) {
				dirInfo.Create();
			}

			dirInfo = new DirectoryInfo(imgFolderPath);
			if (! dirInfo.Exists) {
				dirInfo.Create();
			}

			dirInfo = new DirectoryInfo(thumbFolderPath);
			if (! dirInfo.Exists) {
				dirInfo.Create();
			}

			// Clear anything the might be in the tree
			tvAlbums.Nodes.Clear();
			// The selection is dropped before the views are cleared. Otherwise clearing the album
			// text boxes would fire their TextChanged handlers and blank the old album's fields.
			selectedAlbum = null;
			selectedCollection = null;
			DisableAlbumInfoViews();

			// Parse albums.xml file
			string xmlFilePath = xmlFolderPath + "\\albums.xml";
			FileInfo fileInfo = new FileInfo(xmlFilePath);
			// A missing albums.xml is a valid first-run state: the tree stays empty and nothing is
			// selected.
			if (! fileInfo.Exists) {
				return;
			}

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlDoc.XmlResolver = null;

			xmlDoc.Load(xmlFilePath);
			XmlNode mainNode = xmlDoc.SelectSingleNode("/expose/collection");

			// Passing null for the collection makes ParseCollectionNode treat this element as the
			// root, so its children become top-level tree nodes.
			ParseCollectionNode(mainNode, null, null);

			// Select first node, and refocus tree view
			if (tvAlbums.Nodes.Count > 0) {
				// Selecting the first node raises AfterSelect, which fills the album views and the
				// item list.
				tvAlbums.SelectedNode = tvAlbums.Nodes[0];
				tvAlbums.Focus();
			}
		}

		/// <summary>
		/// Returns the text of the first child of the named child element, or "" when that element
		/// is absent or empty. For example, &lt;title&gt;Rome&lt;/title&gt; gives "Rome" and
		/// &lt;title/&gt; gives "".
		/// </summary>
		private string NodeProperty(XmlNode node, string property) {
			XmlNode propertyNode = node.SelectSingleNode(property);

			if (propertyNode == null || ! propertyNode.HasChildNodes) {
				return "";
            } else {
                return propertyNode.FirstChild.Value;
            }
        }

		/// <summary>
		/// Reads one album in one of three formats, chosen by the root expose element's version
		/// attribute. With no version, the title and thumbnail come from the label and thumb
		/// attributes, and the text from desc and slidesxml. Versions 2.0 and 2.1 use title,
		/// description, thumb/url and contentxmlurl elements. Any other version leaves these fields
		/// as Album's constructor set them.
		/// </summary>
		public void ParseAlbumNode(XmlNode node, AlbumCollection collection, TreeNode treeNode) {
			Album album = new Album();

			// Older file versions did not specify a version

			if (node.OwnerDocument.SelectSingleNode("expose").Attributes == null ||
				node.OwnerDocument.SelectSingleNode("expose").Attributes["version"] == null) {
				album.title       = (node.Attributes == null || node.Attributes["label"] == null) ? "" : node.Attributes["label"].Value;
				album.description = NodeProperty(node, "desc");
				album.xmlfile     = NodeProperty(node, "slidesxml");
				// Stored paths use forward slashes and are turned into backslashes here; the save
				// code turns them back with PathString.convertToUnixPath.
				album.thumbfile   = (node.Attributes == null || node.Attributes["thumb"] == null) ? "" : node.Attributes["thumb"].Value.Replace("/", "\\");
			} else {
				if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.0") {
					album.title       = NodeProperty(node, "title");
					// Line breaks are stored as a spaced backslash-n and restored as CRLF. For
					// example, "Day one \n Day two" in the file becomes two lines in the text box.
					// This is the reverse of the encoding used when saving.
					album.description = NodeProperty(node, "description").Replace(" \\n ", "\r\n");
					album.thumbfile   = NodeSubProperty(node, "thumb", "url").Replace("/", "\\");
					album.xmlfile     = NodeProperty(node, "contentxmlurl");
				}

				if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.1") {
					album.title       = NodeProperty(node, "title");
					album.description = NodeProperty(node, "description").Replace(" \\n ", "\r\n");
					album.thumbfile   = NodeSubProperty(node, "thumb", "url").Replace("/", "\\");
					album.xmlfile     = NodeProperty(node, "contentxmlurl");
				}
			}

			// The node shows the album title, and its Tag holds the Album. Every handler that
			// tells albums from collections checks this Tag.
			TreeNode newTreeNode = new TreeNode(album.title);

			if (treeNode == null) {
				tvAlbums.Nodes.Add(newTreeNode);
			} else {
				treeNode.Nodes.Add(newTreeNode);
			}

			newTreeNode.Tag = album;

			// The album's content is loaded right away, so opening the library reads every album's
			// content file.
			LoadAlbumContentXMLData(album.xmlfile, album);
		}

		/// <summary>
		/// Two-level form of NodeProperty. For example,
		/// &lt;thumb&gt;&lt;url&gt;thumbs/a.jpg&lt;/url&gt;&lt;/thumb&gt; with "thumb" and "url"
		/// gives "thumbs/a.jpg"; a missing level gives "".
		/// </summary>
		public string NodeSubProperty(XmlNode node, string property, string subproperty) {
			XmlNode propertyNode = node.SelectSingleNode(property);

			if (propertyNode == null || ! propertyNode.HasChildNodes) {
				return "";
			}

			XmlNode subpropertyNode = propertyNode.SelectSingleNode(subproperty);

			if (subpropertyNode == null || ! subpropertyNode.HasChildNodes) {
				return "";
			}

			return subpropertyNode.FirstChild.Value;
		}

		/// <summary>
		/// The file name is relative to the xml folder. A missing file leaves the album with no
		/// items and reports nothing.
		/// </summary>
		public void LoadAlbumContentXMLData(string file, Album album) {
			string exposeFolder = Preferences.Preference("ExposeFolder");

			string xmlFolderPath = exposeFolder + "\\xml";
			string xmlFile = xmlFolderPath + "\\" + file;

			FileInfo fileInfo = new FileInfo(xmlFile);
			if (! fileInfo.Exists) {
				return;
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;

			xmlDoc.Load(xmlFile);
			XmlNode mainNode = xmlDoc.SelectSingleNode("/expose");

			foreach (XmlNode node in mainNode.ChildNodes) {
				// Reading stops at the first child of the root that is not a picture or video
				// element.
				if(node.NodeType != XmlNodeType.Element || (node.Name != "video" && node.Name != "picture")) {
					return;
				}

				if (node.OwnerDocument.SelectSingleNode("expose").Attributes == null ||
					node.OwnerDocument.SelectSingleNode("expose").Attributes["version"] == null) {
					// Files with no version are read as photos only, using the caption, desc and
					// file elements.
					Photo photo = new Photo();
					photo.title       = NodeProperty(node, "caption");
					photo.description = NodeProperty(node, "desc").Replace(" \\n ", "\r\n");
					photo.location    = NodeProperty(node, "location");
					photo.date        = NodeProperty(node, "date");
					photo.imagefile   = NodeProperty(node, "file").Replace("/", "\\");

					album.items.Add(photo);
				} else {
					// In 2.0 files, every picture or video element is read as a Photo with image
					// and audio URLs.
					if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.0") {
						Photo photo = new Photo();
						photo.title       = NodeProperty(node, "title");
						photo.date        = NodeProperty(node, "date");
						photo.location    = NodeProperty(node, "location");
						photo.description = NodeProperty(node, "description").Replace(" \\n ", "\r\n");
						photo.imagefile   = NodeSubProperty(node, "image", "url").Replace("/", "\\");
						photo.audiofile   = NodeSubProperty(node, "audio", "url").Replace("/", "\\");

						album.items.Add(photo);
					}

					if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.1") {
						if (node.Name == "picture") {
							Photo photo = new Photo();
							photo.title       = NodeProperty(node, "title");
							photo.date        = NodeProperty(node, "date");
							photo.location    = NodeProperty(node, "location");
							photo.copyright   = NodeProperty(node, "copyright");
							photo.description = NodeProperty(node, "description").Replace(" \\n ", "\r\n");
							photo.imagefile   = NodeSubProperty(node, "image", "url").Replace("/", "\\");
							photo.audiofile   = NodeSubProperty(node, "audio", "url").Replace("/", "\\");

							// The id attribute, when present, is kept so SaveAlbumData writes it
							// back unchanged.
							if (node.Attributes != null && node.Attributes["id"] != null) {
								photo.id = node.Attributes["id"].Value;
							}

							album.items.Add(photo);
						}

						if (node.Name == "video") {
							Video video = new Video();
							video.title = NodeProperty(node, "title");
							video.date = NodeProperty(node, "date");
							video.location = NodeProperty(node, "location");
							video.description = NodeProperty(node, "description").Replace(" \\n ", "\r\n");
							video.copyright = NodeProperty(node, "copyright");

							// Streams sit in a nested video element inside the video item,
							// matching the layout SaveAlbumData writes. Each stream needs an
							// integer bitrate attribute, or the parse throws and loading stops.
							XmlNodeList videoStreamNodes = node.SelectNodes("video/stream");
							foreach (XmlNode videoStreamNode in videoStreamNodes) {
								VideoStream stream = new VideoStream();
								stream.file = NodeProperty(videoStreamNode, "url");
								stream.bitrate = Int32.Parse(videoStreamNode.Attributes["bitrate"].Value);
								video.AddStream(stream);
							}

							video.thumbfile = NodeSubProperty(node, "thumb", "url").Replace("/", "\\");
							video.audiofile = NodeSubProperty(node, "audio", "url").Replace("/", "\\");

							if (node.Attributes != null && node.Attributes["id"] != null) {
								video.id = node.Attributes["id"].Value;
							}

							album.items.Add(video);
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts Video items across the whole tree.
		/// </summary>
		public int NumberOfVideos() {
			return NumberOfVideosInNode(null);
		}

		/// <summary>
		/// Recursive. A null node means all top-level nodes, a collection sums its children, an
		/// album counts its Video items, and any other Tag counts 0. For example, a collection
		/// holding two albums with 1 and 2 videos gives 3.
		/// </summary>
		public int NumberOfVideosInNode(TreeNode tn) {
			int cnt = 0;

			if (tn == null) {
				foreach (TreeNode node in tvAlbums.Nodes) {
					cnt += NumberOfVideosInNode(node);
				}
				return cnt;
			}

			if (tn.Tag is AlbumCollection) {
				foreach (TreeNode node in tn.Nodes) {
					cnt = cnt + NumberOfVideosInNode(node);
				}
				return cnt;
			}

			if (tn.Tag is Album) {
				Album album = tn.Tag as Album;
				foreach (object obj in album.items) {
					if (obj is Video) {
						cnt++;
					}
				}
				return cnt;
			}
			return 0;
		}

		public void ParseCollectionNode(XmlNode node, AlbumCollection collection, TreeNode treeNode) {
			// The root call reuses mainCollection and creates no tree node, so newTreeNode stays
			// null and the children are added to tvAlbums.Nodes directly.
			AlbumCollection newCollection = mainCollection;
			TreeNode newTreeNode = null;

			// Main node contains nothing...

			if (collection != null) {
				newCollection = new AlbumCollection();

				// Older file versions did not specify a version

				if (node.OwnerDocument.SelectSingleNode("expose").Attributes == null ||
					node.OwnerDocument.SelectSingleNode("expose").Attributes["version"] == null) {
					// Old-format collections carry their title and thumbnail as attributes;
					// versioned files use child elements, like albums do.
					newCollection.title   = (node.Attributes != null && node.Attributes["label"] != null) ? node.Attributes["label"].Value : "";
					newCollection.thumbfile = (node.Attributes == null || node.Attributes["thumb"] == null) ? "" : node.Attributes["thumb"].Value.Replace("/", "\\");
				} else {
					if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.0") {
						newCollection.title   = NodeProperty(node, "title");
						newCollection.thumbfile = NodeSubProperty(node, "thumb", "url").Replace("/", "\\");
					}

					if (node.OwnerDocument.SelectSingleNode("expose").Attributes["version"].Value == "2.1") {
						newCollection.title   = NodeProperty(node, "title");
						newCollection.thumbfile = NodeSubProperty(node, "thumb", "url").Replace("/", "\\");
					}
				}

				newTreeNode = new TreeNode(newCollection.title);

				newTreeNode.Tag = newCollection;

				// The underlined font is the only visual cue that a node is a collection rather
				// than an album.
				Font font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
				newTreeNode.NodeFont = font;

				if (treeNode == null) {
					tvAlbums.Nodes.Add(newTreeNode);
				} else {
					treeNode.Nodes.Add(newTreeNode);
				}
			}

			XmlNodeList childNodes = node.ChildNodes;
			// Only collection and album children recurse; title and thumb elements were already
			// read above and are skipped here.
			foreach (XmlNode childNode in childNodes) {
				if (childNode.Name == "collection") {
					ParseCollectionNode(childNode, newCollection, newTreeNode);
				}
				if (childNode.Name == "album") {
					ParseAlbumNode(childNode, newCollection, newTreeNode);
				}
			}
		}

		public void ShowPreferencesForm() {
			PreferencesForm preferencesForm = new PreferencesForm();

			// Modal; this handler returns only after the dialog closes.
			preferencesForm.ShowDialog();
		}

		private void tvAlbums_AfterSelect(object sender, TreeViewEventArgs e) {
			TreeNode tn = tvAlbums.SelectedNode;
			object  obj = tn.Tag;

			// Any selected node can be removed, so the Remove menu item and button are turned on
			// for both kinds.
			miAlbumRemove.Enabled = true;
			btnRemoveAlbum.Enabled = true;
			// The item list is about to be cleared or rebuilt, so no item stays selected.
			selectedItem = null;

			if (obj is AlbumCollection) {
				// selectedAlbum must be null before DisableAlbumInfoViews below. Otherwise
				// clearing the album text boxes would write "" into the previously selected
				// album's XML file name and description.
				selectedAlbum = null;

				AlbumCollection collection = obj as AlbumCollection;
				selectedCollection = collection;

				// Selected node contains an album collection

				tbThumbFile.Enabled = true;
				// selectedCollection is already set, so the TextChanged this raises writes the
				// same value back into this collection rather than into an album.
				tbThumbFile.Text = collection.thumbfile;

				if (collection.thumbfile.Length > 0) {
					string exposeFolder = Preferences.Preference("ExposeFolder");
					// Thumbnail paths are relative to the img folder.
					string filePath = exposeFolder + "\\img\\" + collection.thumbfile;

					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}

					FileInfo fileInfo = new FileInfo(filePath);

					if (fileInfo.Exists) {
						pbAlbumThumb.Image = new Bitmap(fileInfo.FullName);
					}
				} else {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = null;
				}

				DisableAlbumInfoViews();
			}

			if (obj is Album) {
				selectedAlbum = obj as Album;
				selectedCollection = null;

				tbThumbFile.Enabled = true;
				tbThumbFile.Text = selectedAlbum.thumbfile;
				// selectedAlbum is set first, so the text boxes this fills echo their values back
				// into the same album.
				UpdateAlbumInfoViews();

				if (selectedAlbum.thumbfile.Length > 0) {
					string exposeFolder = Preferences.Preference("ExposeFolder");
					string filePath = exposeFolder + "\\img\\" + selectedAlbum.thumbfile;

					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					
					FileInfo fileInfo = new FileInfo(filePath);

					if (fileInfo.Exists) {
						pbAlbumThumb.Image = new Bitmap(fileInfo.FullName);
					}
				} else {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = null;
				}
			}
			// No item is selected after a tree selection, so remove is disabled as well.
			DisableItemInfoViews(true);
		}

		/// <summary>
		/// Callers must have set selectedAlbum to null first, because clearing these text boxes
		/// raises handlers that write into selectedAlbum.
		/// </summary>
		private void DisableAlbumInfoViews() {
			lvItems.Items.Clear();
			lvItems.Enabled = false;

			tbAlbumXMLFile.Text = "";
			tbAlbumXMLFile.Enabled = false;

			tbAlbumDescription.Text = "";
			tbAlbumDescription.Enabled = false;

			lblNumberOfPhotos.Text = "";

			miFileImportPictures.Enabled = false;
			miFileImportVideo.Enabled = false;
		}

		/// <summary>
		/// Requires selectedAlbum. It rebuilds the list in items order, so list row i always
		/// matches selectedAlbum.items[i]. The remove, drag and reorder handlers index both lists
		/// with the same number and depend on this.
		/// </summary>
		private void UpdateAlbumInfoViews() {
			miFileImportPictures.Enabled = true;
			miFileImportVideo.Enabled = true;

			tbAlbumXMLFile.Enabled = true;
			tbAlbumXMLFile.Text = selectedAlbum.xmlfile;

			tbAlbumDescription.Enabled = true;
			tbAlbumDescription.Text = selectedAlbum.description;

			UpdateSelectedAlbumItemCount();

			lvItems.Enabled = true;
			lvItems.Items.Clear();

			foreach (object obj in selectedAlbum.items) {
				if (obj is Photo) {
					AddPhotoToItemsList(obj as Photo);
				}
				if (obj is Video) {
					AddVideoToItemsList(obj as Video);
				}
			}
		}

		private void UpdateSelectedAlbumItemCount() {
			// Counts photos and videos together, for example "12 items".
			lblNumberOfPhotos.Text = "" + selectedAlbum.items.Count + " items";
		}

		/// <summary>
		/// disableDelete is false for a multi-row selection, so Remove stays available to delete
		/// several rows at once. The audio and preview buttons are always turned off because they
		/// act on one item.
		/// </summary>
		private void DisableItemInfoViews(bool disableDelete) {
			// Callers set selectedItem to null first, so clearing the text doesn't wipe an item's
			// description.
			tbItemDescription.Text = "";
			tbItemDescription.Enabled = false;
			lblSmallPhotoSize.Text = "";
			lblNormalPhotoSize.Text = "";
			lblLargePhotoSize.Text = "";

			if (pbSmallPhoto.Image != null) {
				pbSmallPhoto.Image.Dispose();
			}
			pbSmallPhoto.Image = null;
			pbSmallPhoto.Enabled = false;

			if (disableDelete) {
				miItem.Enabled = false;
			}
			if (disableDelete) {
				btnRemoveItem.Enabled = false;
			}
			btnRecordAudio.Enabled = false;
			btnPlayAudio.Enabled = false;
			btnRemoveAudio.Enabled = false;
			btnPreviewVideo.Enabled = false;
		}

		/// <summary>
		/// Fills the item panel for selectedItem. Recording is allowed for any item, while play and
		/// remove audio need a non-empty audiofile. Photos show the small image plus the normal and
		/// large pixel sizes. Videos show their thumbnail and have preview enabled.
		/// </summary>
		private void UpdateItemInfoViews() {
			miItem.Enabled = true;
			miItemRemove.Enabled = true;
			btnRemoveItem.Enabled = true;

			btnRecordAudio.Enabled = true;

			if (selectedItem is Photo) {
				Photo photo = selectedItem as Photo;

				btnPlayAudio.Enabled = photo.audiofile != "";
				btnRemoveAudio.Enabled = photo.audiofile != "";
				// selectedItem is already set, so the TextChanged this raises writes the same
				// description back.
				tbItemDescription.Text = photo.description;
				tbItemDescription.Enabled = true;
				btnPreviewVideo.Enabled = false;

				string exposeFolder = Preferences.Preference("ExposeFolder");

				string filePath = exposeFolder + "\\img\\" + photo.SmallImageURL();
				FileInfo fileInfo = new FileInfo(filePath);

				if (fileInfo.Exists) {
					pbSmallPhoto.Enabled = true;
					// The old image is disposed only after the new one is assigned, so the box
					// never paints a disposed image.
					Image oldSmallThumb = pbSmallPhoto.Image;
					FileStream fs = fileInfo.OpenRead();
					// GDI+ reads the stream for as long as a bitmap lives, so the box gets a copy.
					Bitmap loaded = new Bitmap(fs);
					pbSmallPhoto.Image = new Bitmap(loaded);
					loaded.Dispose();
					fs.Close();
					lblSmallPhotoSize.Text = "" + pbSmallPhoto.Image.Width + " x " + pbSmallPhoto.Image.Height;
					if (oldSmallThumb != null) {
						oldSmallThumb.Dispose();
					}
				} else {
					Image old = pbSmallPhoto.Image;
					pbSmallPhoto.Image = null;
					if (old != null) {
						old.Dispose();
					}
					// A missing small image clears the box and shows "none". Missing normal or
					// large images leave their labels empty.
					lblSmallPhotoSize.Text = "none";
				}

				string normalImage = exposeFolder + "\\img\\" + photo.imagefile;
				fileInfo = new FileInfo(normalImage);
				if (fileInfo.Exists) {
					// Sizes are read from the file with Common.JPEGImageSize, so the full images
					// are not shown in the panel.
					Size size = Common.JPEGImageSize(normalImage);
					lblNormalPhotoSize.Text = "" + size.Width + " x " + size.Height;
				} else {
					lblNormalPhotoSize.Text = "";
				}

				string largeImage = exposeFolder + "\\img\\" + photo.LargeImageURL();
				fileInfo = new FileInfo(largeImage);
				if (fileInfo.Exists) {
					Size size = Common.JPEGImageSize(largeImage);
					lblLargePhotoSize.Text = "" + size.Width + " x " + size.Height;
				} else {
					lblLargePhotoSize.Text = "";
				}
			}

			if (selectedItem is Video) {
				Video video = selectedItem as Video;

				btnPlayAudio.Enabled = video.audiofile != "";
				btnRemoveAudio.Enabled = video.audiofile != "";
				tbItemDescription.Text = video.description;
				tbItemDescription.Enabled = true;
				btnPreviewVideo.Enabled = true;
				lblNormalPhotoSize.Text = "";
				lblLargePhotoSize.Text = "";

				string exposeFolder = Preferences.Preference("ExposeFolder");

				// A video's preview is its thumbnail file, relative to img.
				string imgPath = exposeFolder + "\\img\\" + video.thumbfile;
				FileInfo imgFileInfo = new FileInfo(imgPath);

				if (imgFileInfo.Exists) {
					pbSmallPhoto.Enabled = true;

					Image oldSmallThumb = pbSmallPhoto.Image;

					FileStream fs = imgFileInfo.OpenRead();
					Bitmap loaded = new Bitmap(fs);
					pbSmallPhoto.Image = new Bitmap(loaded);
					loaded.Dispose();
					fs.Close();
					lblSmallPhotoSize.Text = "" + pbSmallPhoto.Image.Width + " x " + pbSmallPhoto.Image.Height;

					if (oldSmallThumb != null) {
						oldSmallThumb.Dispose();
					}
				} else {
					Image old = pbSmallPhoto.Image;
					pbSmallPhoto.Image = null;
					if (old != null) {
						old.Dispose();
					}
					lblSmallPhotoSize.Text = "none";
				}
			}
		}

		private void lvItems_SelectedIndexChanged(object sender, System.EventArgs e) {
			// An empty selection counts as cleared only when the pointer isn't over a row and no
			// mouse button is down. Otherwise the panel is left as it is, since a new selection
			// may be about to follow.
			if (lvItems.SelectedItems.Count == 0) {
				Point mousePosition = lvItems.PointToClient(Cursor.Position);

				ListViewItem itemAtMouse = lvItems.GetItemAt(mousePosition.X, mousePosition.Y);
				if (itemAtMouse == null && Control.MouseButtons == MouseButtons.None) {
					selectedItem = null;
					DisableItemInfoViews(true);
					lvItems.ContextMenu = null;
				}
				return;
			}

			if (lvItems.SelectedItems.Count == 1) {
				// Reselecting the same item skips reloading its images.
				if (lvItems.SelectedItems[0].Tag != selectedItem) {
					lvItems.ContextMenu = menuPhotosList;

					selectedItem = lvItems.SelectedItems[0].Tag;

					UpdateItemInfoViews();
				}
				return;
			}

			// Several rows selected: no single item is shown, and the context menu is removed
			// because its actions use one item.
			if (lvItems.SelectedItems.Count > 1) {
				selectedItem = null;
				DisableItemInfoViews(false);
				lvItems.ContextMenu = null;
			}
		}

		/// <summary>
		/// Reloads the preview for the current item, for use after its thumbnail file has changed.
		/// Unlike UpdateItemInfoViews, a missing file leaves the previous image in place and only
		/// sets the label to "none".
		/// </summary>
		public void UpdateSelectedItemThumb() {
			string exposeFolder = Preferences.Preference("ExposeFolder");

			if (selectedItem is Photo) {
				Photo photo = selectedItem as Photo;

				string filePath = exposeFolder + "\\img\\" + photo.SmallImageURL();
				FileInfo fileInfo = new FileInfo(filePath);
			
				if (fileInfo.Exists) {
					pbSmallPhoto.Enabled = true;
					Image oldSmallThumb = pbSmallPhoto.Image;
					FileStream fs = fileInfo.OpenRead();
					Bitmap loaded = new Bitmap(fs);
					pbSmallPhoto.Image = new Bitmap(loaded);
					loaded.Dispose();
					fs.Close();
					lblSmallPhotoSize.Text = "" + pbSmallPhoto.Image.Width + " x " + pbSmallPhoto.Image.Height;
					if (oldSmallThumb != null) {
						oldSmallThumb.Dispose();
					}
				} else {
					lblSmallPhotoSize.Text = "none";
				}
			}

			if (selectedItem is Video) {
				Video video = selectedItem as Video;

				string imgPath = exposeFolder + "\\img\\" + video.thumbfile;
				FileInfo imgFileInfo = new FileInfo(imgPath);

				if (imgFileInfo.Exists) {
					pbSmallPhoto.Enabled = true;

					Image oldSmallThumb = pbSmallPhoto.Image;

					FileStream fs = imgFileInfo.OpenRead();
					Bitmap loaded = new Bitmap(fs);
					pbSmallPhoto.Image = new Bitmap(loaded);
					loaded.Dispose();
					fs.Close();
					lblSmallPhotoSize.Text = "" + pbSmallPhoto.Image.Width + " x " + pbSmallPhoto.Image.Height;

					if (oldSmallThumb != null) {
						oldSmallThumb.Dispose();
					}
				} else {
					lblSmallPhotoSize.Text = "none";
				}
			}
		}

		/// <summary>
		/// Edits are written straight into the model on every keystroke; Save later writes whatever
		/// the objects hold.
		/// </summary>
		private void tbItemDescription_TextChanged(object sender, System.EventArgs e) {
			if (selectedItem == null) {
				return;
			}

			if (selectedItem is Photo) {
				(selectedItem as Photo).description = tbItemDescription.Text;
			}

			if (selectedItem is Video) {
				(selectedItem as Video).description = tbItemDescription.Text;
			}
		}

		private void tbAlbumXMLFile_TextChanged(object sender, System.EventArgs e) {
			if (selectedAlbum == null) {
				return;
			}

			// Write-through, like the description; the name is used as given when the album is
			// saved and loaded.
			selectedAlbum.xmlfile = tbAlbumXMLFile.Text;
		}

		private void tbAlbumDescription_TextChanged(object sender, System.EventArgs e) {
			if (selectedAlbum == null) {
				return;
			}

			selectedAlbum.description = tbAlbumDescription.Text;
		}

		private void miFileImportPictures_Click(object sender, System.EventArgs e) {
			if (selectedAlbum == null) {
				return;
			}

			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select the images to import";
			openFileDialog.Filter = "All Images (*.jpg, *.jpeg, *.tif, *.tiff)|*.jpg;*.jpeg;*.tif;*.tiff|JPEG Images (*.jpg, *.jpeg)|*.jpg;*.jpeg|TIFF Images (*.tif, *.tiff)|*.tif;*.tiff|All files|*.*";
			openFileDialog.Multiselect = true;

			// Builds a relative path from the titles of the album and its ancestors, root first,
			// each passed through PathString.fileFromString and joined with backslashes. For
			// example, album "Rome" under collection "Europe" gives the converted "Europe", a
			// backslash, and the converted "Rome".
			string serverPath = PathString.fileFromString(selectedAlbum.title);
			TreeNode tnp = tvAlbums.SelectedNode.Parent;
			while (tnp != null) {
				serverPath = PathString.fileFromString(tnp.Text) + "\\" + serverPath;
				tnp = tnp.Parent;
			}

			// Anything but Cancel hands every chosen file and that path to the import dialog.
			if (openFileDialog.ShowDialog() != DialogResult.Cancel) {
				ImportPicturesForm importPicturesForm = new ImportPicturesForm(serverPath);
				importPicturesForm.Files = openFileDialog.FileNames;
				importPicturesForm.ShowDialog();
			}
		}

		private void miFileQuit_Click(object sender, System.EventArgs e) {
			// A false result means the user cancelled or the save failed, so the application keeps
			// running.
			if (ExitApplication()) {
				askToSaveBeforeExit = false;
				Application.Exit();
			}
		}

		/// <summary>
		/// Returns false on Cancel, and on Yes when the save fails. Yes saves through the Save menu
		/// handler, and No quits without saving. Preferences are written and playback is stopped
		/// whenever it returns true.
		/// </summary>
		bool ExitApplication() {
			DialogResult result = MessageBox.Show("Would you like to save the changes you've made before quitting? You can also cancel quitting Album Manager.", "Save data", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

			if (result == DialogResult.Cancel) {
				return false;
			}

			if (result == DialogResult.Yes) {
				// PerformClick runs miFileSave_Click synchronously, and that handler resets and
				// sets saveFailed, so the flag read next reflects this save.
				miFileSave.PerformClick();
				if (saveFailed) {
					return false;
				}
			}

			// Preferences are written and playback stopped on both Yes and No before the caller
			// exits.
			Preferences.WritePreferences();
			sound.StopMp3Thread();

			return true;
		}

		private void miToolsPreferences_Click(object sender, System.EventArgs e) {
			ShowPreferencesForm();
		}

		private void miItemRemove_Click(object sender, System.EventArgs e) {
			// The selected indices are copied and sorted, then removed from highest to lowest, so
			// each removal doesn't shift rows still to be removed. For example, with {1,3} row 3
			// goes first, then row 1. The same index is removed from the list and from
			// selectedAlbum.items, relying on the two staying aligned.
			int[] indicesArray = new int[lvItems.SelectedIndices.Count];
			int cnt = 0;
			foreach (int i in lvItems.SelectedIndices) {
				indicesArray[cnt++] = i;
			}
			Array.Sort(indicesArray);
			for (cnt = lvItems.SelectedIndices.Count-1;cnt >= 0;cnt--) {
				int i = indicesArray[cnt];
				lvItems.Items.RemoveAt(i);
				selectedAlbum.items.RemoveAt(i);
			}
			UpdateSelectedAlbumItemCount();
		}

		/// <summary>
		/// Only the tree node is removed; the model object and its content file on disk stay. Save
		/// writes from the tree, so the album or collection is left out of albums.xml from the next
		/// save on.
		/// </summary>
		private void miAlbumRemove_Click(object sender, System.EventArgs e) {
			TreeNode tn = tvAlbums.SelectedNode;
			if (tn == null) {
				return;
			}

			tn.Remove();

			// With the tree empty, nothing can be selected, so every album and thumbnail control
			// is cleared and removal is disabled.
			if (tvAlbums.Nodes.Count == 0) {
				DisableAlbumInfoViews();
				tbThumbFile.Text = "";
				tbThumbFile.Enabled = false;
				miAlbumRemove.Enabled = false;
				btnRemoveAlbum.Enabled = false;
			}
		}

		private void tvAlbums_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e) {
			// Label is null when the edit is cancelled, so the title is left unchanged.
			if (e.Label == null) {
				return;
			}

			TreeNode tn = tvAlbums.SelectedNode;
			if (tn.Tag is AlbumCollection) {
				(tn.Tag as AlbumCollection).title = e.Label;
			}
			if (tn.Tag is Album) {
				(tn.Tag as Album).title = e.Label;
			}
		}

		/// <summary>
		/// The photo is added to the model and the list together, keeping row i matched to
		/// items[i]. Nothing happens with no album selected.
		/// </summary>
		public void AddPhotoToSelectedAlbum(Photo photo) {
			if (selectedAlbum == null) {
				return;
			}

			selectedAlbum.items.Add(photo);
			AddPhotoToItemsList(photo);
			lblNumberOfPhotos.Text = selectedAlbum.items.Count.ToString() + " items";
		}

		public void AddVideoToSelectedAlbum(Video video) {
			if (selectedAlbum == null) {
				return;
			}

			selectedAlbum.items.Add(video);
			AddVideoToItemsList(video);
			lblNumberOfPhotos.Text = selectedAlbum.items.Count.ToString() + " items";
		}

		public void AddPhotoToItemsList(Photo photo) {
			// Sub-items follow the column order: Title, Date, Location, a blank Video cell, an
			// Audio bullet when an audio file is set, then File and Folder from the photo's image
			// path.
			ListViewItem item = new ListViewItem(photo.title);
			item.SubItems.Add(photo.date);
			item.SubItems.Add(photo.location);
			item.SubItems.Add("");
			if (photo.audiofile != "") {
				item.SubItems.Add("•");
			} else {
				item.SubItems.Add("");
			}
			item.SubItems.Add(photo.File());
			item.SubItems.Add(photo.Path());
			item.Tag = photo;

			lvItems.Items.Add(item);
		}

		public void AddVideoToItemsList(Video video) {
			// Videos show a bullet under Video and blank File and Folder cells, since their files
			// are streams; edits to those two cells are ignored for videos.
			ListViewItem item = new ListViewItem(video.title);
			item.SubItems.Add(video.date);
			item.SubItems.Add(video.location);
			item.SubItems.Add("•");
			if (video.audiofile != "") {
				item.SubItems.Add("•");
			} else {
				item.SubItems.Add("");
			}
			item.SubItems.Add("");
			item.SubItems.Add("");
			item.Tag = video;

			lvItems.Items.Add(item);
		}

		private void miAlbumNewAlbum_Click(object sender, System.EventArgs e) {
			// The new album goes into the selected collection, into the parent of a selected
			// album, or at top level when nothing is selected or the album has no parent. The
			// second argument to NewAlbumForm is true here and false in the collection handler.
			TreeNode tn = tvAlbums.SelectedNode;

			TreeNode parentTreeNode = null;

			if (tn != null) {
				if (tn.Tag is AlbumCollection) {
					parentTreeNode = tn;
				} else if (tn.Parent != null) {
					parentTreeNode = tn.Parent;
				}
			}

			AlbumCollection parentCollection = (parentTreeNode != null ? parentTreeNode.Tag as AlbumCollection : null);

			NewAlbumForm newAlbumForm = new NewAlbumForm(parentCollection, true);

			newAlbumForm.ShowDialog();
		}

		private void miAlbumNewCollection_Click(object sender, System.EventArgs e) {
			TreeNode tn = tvAlbums.SelectedNode;

			TreeNode parentTreeNode = null;

			if (tn != null) {
				if (tn.Tag is AlbumCollection) {
					parentTreeNode = tn;
				} else if (tn.Parent != null) {
					parentTreeNode = tn.Parent;
				}
			}

			AlbumCollection parentCollection = (parentTreeNode != null ? parentTreeNode.Tag as AlbumCollection : null);

			NewAlbumForm newAlbumForm = new NewAlbumForm(parentCollection, false);

			newAlbumForm.ShowDialog();
		}

		private void miToolsImageFolderBrowser_Click(object sender, System.EventArgs e) {
			// Only one browser window exists at a time; the reference is cleared by
			// ClosedImageFolderBrowserForm.
			if (imageFolderBrowserForm == null) {
				imageFolderBrowserForm = new ImageFolderBrowserForm();
				imageFolderBrowserForm.Show();
			} else {
				imageFolderBrowserForm.BringToFront();
			}
		}

		private void tvAlbums_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e) {
			// The dragged node is selected first. The drag data is the TreeNode itself, found
			// later under its type's full name.
			tvAlbums.SelectedNode = e.Item as TreeNode;
			DoDragDrop(e.Item, DragDropEffects.Move);
		}

		private void tvAlbums_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
			if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", true)) {
				e.Effect = DragDropEffects.Move;
				// No insertion point yet; DragOver sets one.
				NodeMap = "";
			} else if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem", true)) {
				if ((ModifierKeys & Keys.Control) == Keys.Control) {
					e.Effect = DragDropEffects.Copy;
				} else {
					e.Effect = DragDropEffects.Move;
				}
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void tvAlbums_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			TreeView tv = sender as TreeView;

			Point pt = tv.PointToClient(new Point(e.X, e.Y));
			TreeNode nodeAtPt = tv.GetNodeAt(pt);

			if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem", true)) {
				// List rows can be dropped only on an album other than the one they come from;
				// collections and the source album refuse the drop.
				if (nodeAtPt != null && nodeAtPt.Tag is Album && nodeAtPt.Tag != selectedAlbum) {
					if ((ModifierKeys & Keys.Control) == Keys.Control) {
						e.Effect = DragDropEffects.Copy;
					} else {
						e.Effect = DragDropEffects.Move;
					}
				} else {
					e.Effect = DragDropEffects.None;
				}
			}

			if (e.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode tn = tvAlbums.GetNodeAt(tvAlbums.PointToClient(Cursor.Position));
				TreeNode tn1 = (TreeNode)e.Data.GetData(typeof(TreeNode));

				if (tn != null)
				{
					// A node can't be dropped on itself, except when it is the last child. That
					// case lets the lower-half branch move it out to an ancestor's level.
					if (tn != tn1 || (tn.Parent != null && tn.Index == tn.Parent.Nodes.Count-1))
					{
						// Check if this is nested, show insertion mark accordingly
						Point pt1 = tvAlbums.PointToClient(Cursor.Position);
						// Vertical offset of the pointer inside the target row; it decides before,
						// after or into.
						int yPos = pt1.Y - tn.Bounds.Top;
						int lineOffsetX = 8;

						// The marker is drawn straight onto the control, and tvAlbums.Refresh
						// erases it by repainting.
						Graphics g = tvAlbums.CreateGraphics();
						tn.EnsureVisible();
						if (tn.PrevNode != null)
							tn.PrevNode.EnsureVisible();
						else if (tn.Parent != null)
							tn.Parent.EnsureVisible();

						// Albums never take children. The upper half of an album row inserts
						// before it and the lower half after it; with a 16-pixel row, offsets 0 to
						// 7 mean before.
						if (tn.Tag is Album)
						{
							if (yPos < tn.Bounds.Height/2)
							{
								// Don't allow dropping a node inside itself
								TreeNode tnp = tn;
								// Walks up from the target. If the dragged node is one of its
								// ancestors, the drop would put a node inside itself, so the
								// insertion point is cleared.
								while (tnp.Parent != null) {
									if (tnp.Parent == tn1)
									{
										NodeMap = "";
										return;
									}
									tnp = tnp.Parent;
								}

								// We need to calculate the location of the insert point...
								TreeNode tnroot = tn;
								// Builds the path from the target up to the root by prepending
								// each ancestor's index. For example, index 2 under child 0 of
								// top-level node 1 gives "2", then "0|2", then "1|0|2".
								string  tnmap = tn.Index.ToString();
								while (tnroot.Parent != null)
								{
									tnroot = tnroot.Parent;
									tnmap = tnroot.Index + "|" + tnmap;
								}
								// An unchanged path means the marker is already drawn, so the
								// repaint is skipped and the marker doesn't flicker.
								if (tnmap == NodeMap)
								{
									return;
								}
								else
								{
									NodeMap = tnmap;
								}

								// Erase last marker (if there is one)

								tvAlbums.Refresh();

								// The marker is a line along the top edge of the target row with a
								// small filled wedge at each end, starting 8 pixels left of the
								// node text.
								int left = tn.Bounds.Left - lineOffsetX;
								int right = tvAlbums.Width - 4;

								Point[] folderPoints1 = {
															new Point(left, tn.Bounds.Top-4),
															new Point(left, tn.Bounds.Top+4),
															new Point(left + 4, tn.Bounds.Y),
															new Point(left + 4, tn.Bounds.Top-1),
															new Point(left, tn.Bounds.Top-5)
														};

								Point[] folderPoints2 = {
															new Point(right, tn.Bounds.Top-4),
															new Point(right, tn.Bounds.Top+4),
															new Point(right - 4, tn.Bounds.Y),
															new Point(right - 4, tn.Bounds.Top - 1),
															new Point(right, tn.Bounds.Top-5)
														};

								// Draw the insertion marker
								g.FillPolygon(Brushes.Black, folderPoints1);
								g.FillPolygon(Brushes.Black, folderPoints2);
								g.DrawLine(new Pen(Color.Black, 2), new Point(left, tn.Bounds.Top), new Point(right, tn.Bounds.Top));

							}
							else
							{
								// Don't allow dropping a node inside itself
								TreeNode tnp = tn;
								while (tnp.Parent != null) {
									if (tnp.Parent == tn1)
									{
										NodeMap = "";
										return;
									}
									tnp = tnp.Parent;
								}

								TreeNode tnIns = null;
								// Below the last child of a parent, moving the pointer left of the
								// node's text climbs to ancestors. The climb goes up while the
								// pointer is at or left of each one's left edge, and the drop
								// lands after the ancestor found. For example, the last album in a
								// collection with the pointer left of the collection's text
								// inserts after that collection.
								if (tn.Parent != null && tn.Index == tn.Parent.Nodes.Count-1) {
									Point pt2 = tvAlbums.PointToClient(Cursor.Position);
									int xPos = pt2.X;
									if (xPos < tn.Bounds.Left)
									{
										tnIns = tn.Parent;
										while (xPos <= tnIns.Bounds.Left && tnIns.Parent != null) {
											tnIns = tnIns.Parent;
										}
									}
								}

								TreeNode tna = (tnIns != null) ? tnIns : tn;

								// We need to calculate the location of the insert point...
								TreeNode tnroot = tna;
								// Index plus one inserts after the chosen node.
								string  tnmap = (tna.Index + 1).ToString();
								while (tnroot.Parent != null)
								{
									tnroot = tnroot.Parent;
									tnmap = tnroot.Index + "|" + tnmap;
								}
								if (tnmap == NodeMap) {
									return;
								} else {
									NodeMap = tnmap;
								}

								// Erase last marker (if there is one)

								tvAlbums.Refresh();

								// When an ancestor was chosen, the marker starts at that
								// ancestor's indent, showing the level the node will land on.
								int left = (tnIns != null) ? tnIns.Bounds.Left - lineOffsetX : tn.Bounds.Left - lineOffsetX;
								int right = tvAlbums.Width - 4;

								Point[] folderPoints1 = {
															new Point(left, tn.Bounds.Bottom-4),
															new Point(left, tn.Bounds.Bottom+4),
															new Point(left + 4, tn.Bounds.Bottom),
															new Point(left + 4, tn.Bounds.Bottom-1),
															new Point(left, tn.Bounds.Bottom-5)
														};

								Point[] folderPoints2 = {
															new Point(right, tn.Bounds.Bottom-4),
															new Point(right, tn.Bounds.Bottom+4),
															new Point(right - 4, tn.Bounds.Bottom),
															new Point(right - 4, tn.Bounds.Bottom - 1),
															new Point(right, tn.Bounds.Bottom-5)
														};

								// Draw the insertion marker
								g.FillPolygon(Brushes.Black, folderPoints1);
								g.FillPolygon(Brushes.Black, folderPoints2);
								g.DrawLine(new Pen(Color.Black, 2), new Point(left, tn.Bounds.Bottom), new Point(right, tn.Bounds.Bottom));
							}
						}
						else
						{
							// Next, check if we are moving a node near the top of this node (we don't want to nest directly into albums)
							if (yPos < tn.Bounds.Height/3)
							{
								// Don't allow dropping a node inside itself
								TreeNode tnp = tn;
								while (tnp.Parent != null) {
									if (tnp.Parent == tn1)
									{
										NodeMap = "";
										return;
									}
									tnp = tnp.Parent;
								}

								// We need to calculate the location of the insert point...
								TreeNode tnroot = tn;
								string  tnmap = tn.Index.ToString();
								while (tnroot.Parent != null)
								{
									tnroot = tnroot.Parent;
									tnmap = tnroot.Index + "|" + tnmap;
								}
								if (tnmap == NodeMap)
								{
									return;
								}
								else
								{
									NodeMap = tnmap;
								}

								// Erase last marker (if there is one)

								tvAlbums.Refresh();

								int left = tn.Bounds.Left - lineOffsetX;
								int right = tvAlbums.Width - 4;

								Point[] folderPoints1 = {
															new Point(left, tn.Bounds.Top-4),
															new Point(left, tn.Bounds.Top+4),
															new Point(left + 4, tn.Bounds.Y),
															new Point(left + 4, tn.Bounds.Top-1),
															new Point(left, tn.Bounds.Top-5)
														};

								Point[] folderPoints2 = {
															new Point(right, tn.Bounds.Top-4),
															new Point(right, tn.Bounds.Top+4),
															new Point(right - 4, tn.Bounds.Y),
															new Point(right - 4, tn.Bounds.Top - 1),
															new Point(right, tn.Bounds.Top-5)
														};

								// Draw the insertion marker
								g.FillPolygon(Brushes.Black, folderPoints1);
								g.FillPolygon(Brushes.Black, folderPoints2);
								g.DrawLine(new Pen(Color.Black, 2), new Point(left, tn.Bounds.Top), new Point(right, tn.Bounds.Top));
							}
							else if (yPos > tn.Bounds.Height - tn.Bounds.Height/3 && tn.Parent != null && tn.Index == 0)
							{
								// Don't allow dropping a node inside itself
								TreeNode tnp = tn;
								while (tnp.Parent != null) {
									if (tnp.Parent == tn1)
									{
										NodeMap = "";
										return;
									}
									tnp = tnp.Parent;
								}

								// We need to calculate the location of the insert point...
								TreeNode tnroot = tn;
								string  tnmap = (tn.Index + 1).ToString();
								while (tnroot.Parent != null)
								{
									tnroot = tnroot.Parent;
									tnmap = tnroot.Index + "|" + tnmap;
								}
								if (tnmap == NodeMap)
								{
									return;
								}
								else
								{
									NodeMap = tnmap;
								}

								// Erase last marker (if there is one)

								tvAlbums.Refresh();

								int left = tn.Bounds.Left - lineOffsetX;
								int right = tvAlbums.Width - 4;

								Point[] folderPoints1 = {
															new Point(left, tn.Bounds.Bottom-4),
															new Point(left, tn.Bounds.Bottom+4),
															new Point(left + 4, tn.Bounds.Bottom),
															new Point(left + 4, tn.Bounds.Bottom-1),
															new Point(left, tn.Bounds.Bottom-5)
														};

								Point[] folderPoints2 = {
															new Point(right, tn.Bounds.Bottom-4),
															new Point(right, tn.Bounds.Bottom+4),
															new Point(right - 4, tn.Bounds.Bottom),
															new Point(right - 4, tn.Bounds.Bottom - 1),
															new Point(right, tn.Bounds.Bottom-5)
														};

								// Draw the insertion marker
								g.FillPolygon(Brushes.Black, folderPoints1);
								g.FillPolygon(Brushes.Black, folderPoints2);
								g.DrawLine(new Pen(Color.Black, 2), new Point(left, tn.Bounds.Bottom), new Point(right, tn.Bounds.Bottom));
							}
							else
							{
								// The new item will be a child to the second node...

								if (tn.Nodes.Count > 0) {
									// A collection that already has children is just expanded and
									// no new insertion point is set; the user then aims between
									// its children.
									tn.Expand();
								}
								else {

									if (tn1 == tn) {
										return;
									}

									// Don't allow dropping a node inside itself
									TreeNode tnp = tn;
									while (tnp.Parent != null) {
										if (tnp.Parent == tn1)
										{
											NodeMap = "";
											return;
										}
										tnp = tnp.Parent;
									}

									// We need to calculate the location of the insert point...
									TreeNode tnroot = tn;
									string  tnmap = tn.Index.ToString();
									while (tnroot.Parent != null)
									{
										tnroot = tnroot.Parent;
										tnmap = tnroot.Index + "|" + tnmap;
									}
									// Appending "|0" makes the dragged node the first child of
									// this empty collection. For example, "0|3" becomes "0|3|0".
									tnmap = tnmap + "|" + "0";
									if (tnmap == NodeMap)
									{
										return;
									}
									else
									{
										NodeMap = tnmap;
									}
									// Erase last marker (if there is one)

									tvAlbums.Refresh();

									// The marker for nesting is a wedge just right of the label,
									// pointing at it.
									int left = tn.Bounds.Right+6;

									Point[] folderPoints = {
															   new Point(left, tn.Bounds.Y + tn.Bounds.Height/2 + 4),
															   new Point(left, tn.Bounds.Y + tn.Bounds.Height/2 + 4),
															   new Point(left - 4, tn.Bounds.Y + tn.Bounds.Height/2),
															   new Point(left - 4, tn.Bounds.Y + tn.Bounds.Height/2 - 1),
															   new Point(left, tn.Bounds.Y + tn.Bounds.Height/2 - 5)
														   };

									// Draw the insertion marker
									tvAlbums.Refresh();
									g.FillPolygon(Brushes.Black, folderPoints);
								}
							}
						}
					}
				}
				// Once the pointer is off every node, the last marker and its insertion point are
				// cleared.
				if (tn == null) {
					NodeMap = "";
					tvAlbums.Refresh();
				}
			}
		}

		private void tvAlbums_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			TreeView tv = sender as TreeView;

			Point pt = tv.PointToClient(new Point(e.X, e.Y));
			TreeNode dropNodeTarget = tv.GetNodeAt(pt);

			if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem", true)) {
				// DragOver accepted list rows only over a different album, so the target's Tag is
				// taken as an Album.
				Album album = dropNodeTarget.Tag as Album;

				int[] indicesArray = new int[lvItems.SelectedIndices.Count];
				object[] objectArray = new object[indicesArray.Length];
				int cnt = 0;
				foreach (int i in lvItems.SelectedIndices) {
					indicesArray[cnt++] = i;
				}
				// Ctrl at drop time decides between moving and copying. Copies are clones and
				// leave the source album alone; moves take rows out of the list and
				// selectedAlbum.items, highest index first.
				Array.Sort(indicesArray);
				for (cnt = lvItems.SelectedIndices.Count-1;cnt >= 0;cnt--) {
					int i = indicesArray[cnt];
					if ((ModifierKeys & Keys.Control) != Keys.Control) {
						// Objects are stored by sorted position, so they are appended in their
						// original order. For example, indices {4,1} sort to {1,4}; row 4 is taken
						// first into slot 1, and the append adds row 1, then row 4.
						objectArray[cnt] = lvItems.Items[i].Tag;
						selectedAlbum.items.RemoveAt(i);
						lvItems.Items.RemoveAt(i);
					} else {	// Copy instead of moving
						if (lvItems.Items[i].Tag is Photo) {
							Photo photo = lvItems.Items[i].Tag as Photo;
							objectArray[cnt] = photo.Clone();
						}
						if (lvItems.Items[i].Tag is Video) {
							Video video = lvItems.Items[i].Tag as Video;
							objectArray[cnt] = video.Clone();
						}
					}
				}
				for (cnt = 0;cnt < indicesArray.Length;cnt++) {
					album.items.Add(objectArray[cnt]);
				}

				// Only the source album's count can change here; the target is not on screen.
				UpdateSelectedAlbumItemCount();

				return;
			}

			if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false) && NodeMap != "") {
				TreeNode tnMoved = (TreeNode)e.Data.GetData(typeof(TreeNode));
				// Every number in the path but the last walks into a child's Nodes, and the last
				// is the insert index.
				string[] nodeMap = NodeMap.Split('|');
				TreeNodeCollection tnc = tvAlbums.Nodes;
				for (int i = 0;i < nodeMap.Length-1; i++) {
					tnc = tnc[Int32.Parse(nodeMap[i])].Nodes;
				}
				if (tnc != null) {
					// The clone is inserted before the original is removed, because the path was
					// computed with the original still in place. For example, with A, B, C and A
					// dropped after C, the path is "3", giving A, B, C, A' and then B, C, A'. The
					// clone keeps the same Tag and clones the child nodes, so the model object
					// moves with it.
					tnc.Insert(Int32.Parse(nodeMap[nodeMap.Length-1]), (TreeNode)tnMoved.Clone());
					// The inserted clone is selected through its index before the original is
					// removed.
					tvAlbums.SelectedNode = tnc[Int32.Parse(nodeMap[nodeMap.Length-1])];
					tnMoved.Remove();
				}

				tvAlbums.Refresh();

				return;
			}
		}

		private void lvItems_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e) {
			// Only the dragged row is put in the drag data; the drop handler reads every selected
			// index from lvItems.
			if ((ModifierKeys & Keys.Control) == Keys.Control) {
				DoDragDrop(e.Item, DragDropEffects.Copy);
			} else {
				DoDragDrop(e.Item, DragDropEffects.Move);
			}
		}

		/// <summary>
		/// Clears the kept reference, so the next menu click opens a fresh browser window.
		/// </summary>
		public void ClosedImageFolderBrowserForm() {
			imageFolderBrowserForm = null;
		}

		/// <summary>
		/// Rewrites one album's content file in version 2.1 format, with one element per item in
		/// list order. A write failure sets saveFailed and shows a message, so ExitApplication
		/// won't quit.
		/// </summary>
		private void SaveAlbumData(Album album) {
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string xmlFolderPath = exposeFolder + "\\xml";

			XmlTextWriter xmlWriter = null;

			try {
				xmlWriter = new XmlTextWriter(
					xmlFolderPath + "\\" + album.xmlfile,
					System.Text.Encoding.UTF8);

				xmlWriter.Formatting = Formatting.Indented;
				xmlWriter.Indentation = 1;
				xmlWriter.IndentChar = '\t';

				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("expose");
				xmlWriter.WriteAttributeString("version", "2.1");

				foreach (object obj in album.items) {
					if (obj is Photo) {
						Photo photo = obj as Photo;

						xmlWriter.WriteStartElement("picture");

						if (photo.id != "") {
							xmlWriter.WriteAttributeString("id", photo.id);
						}

						xmlWriter.WriteStartElement("title");
						xmlWriter.WriteString(photo.title);
						xmlWriter.WriteEndElement();
						if (photo.date != "") {
							xmlWriter.WriteStartElement("date");
							xmlWriter.WriteString(photo.date);
							xmlWriter.WriteEndElement();
						}
						if (photo.location != "") {
							xmlWriter.WriteStartElement("location");
							xmlWriter.WriteString(photo.location);
							xmlWriter.WriteEndElement();
						}
						if (photo.description != "") {
							xmlWriter.WriteStartElement("description");
							// CRLF and lone LF both become a spaced backslash-n. For example,
							// "a\r\nb" is written as "a \n b", which the loaders turn back into
							// CRLF.
							xmlWriter.WriteString(photo.description.Replace("\r\n", "\n").Replace("\n", " \\n "));
							xmlWriter.WriteEndElement();
						}
						if (photo.copyright != "") {
							xmlWriter.WriteStartElement("copyright");
							xmlWriter.WriteString(photo.copyright);
							xmlWriter.WriteEndElement();
						}

						xmlWriter.WriteStartElement("image");
						xmlWriter.WriteStartElement("url");
						xmlWriter.WriteString(PathString.convertToUnixPath(photo.imagefile));
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("smallimage");
						xmlWriter.WriteStartElement("url");
						xmlWriter.WriteString(PathString.convertToUnixPath(photo.SmallImageURL()));
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();

						string fileLargeImage = exposeFolder + "\\img\\" + photo.LargeImageURL();
						FileInfo fileInfo = new FileInfo(fileLargeImage);
						// largeimage is written only if the large file exists at save time, while
						// image and smallimage are always written.
						if (fileInfo.Exists) {
							xmlWriter.WriteStartElement("largeimage");
							xmlWriter.WriteStartElement("url");
							xmlWriter.WriteString(PathString.convertToUnixPath(photo.LargeImageURL()));
							xmlWriter.WriteEndElement();
							xmlWriter.WriteEndElement();
						}

						if (photo.audiofile != "") {
							xmlWriter.WriteStartElement("audio");
							xmlWriter.WriteStartElement("url");
							xmlWriter.WriteString(PathString.convertToUnixPath(photo.audiofile));
							xmlWriter.WriteEndElement();
							xmlWriter.WriteEndElement();
						}

						xmlWriter.WriteEndElement();
					}

					if (obj is Video) {
						Video video = obj as Video;

						xmlWriter.WriteStartElement("video");

						if (video.id != "") {
							xmlWriter.WriteAttributeString("id", video.id);
						}

						xmlWriter.WriteStartElement("title");
						xmlWriter.WriteString(video.title);
						xmlWriter.WriteEndElement();
						if (video.date != "") {
							xmlWriter.WriteStartElement("date");
							xmlWriter.WriteString(video.date);
							xmlWriter.WriteEndElement();
						}
						if (video.location != "") {
							xmlWriter.WriteStartElement("location");
							xmlWriter.WriteString(video.location);
							xmlWriter.WriteEndElement();
						}
						if (video.description != "") {
							xmlWriter.WriteStartElement("description");
							xmlWriter.WriteString(video.description.Replace("\r\n", "\n").Replace("\n", " \\n "));
							xmlWriter.WriteEndElement();
						}
						if (video.copyright != "") {
							xmlWriter.WriteStartElement("copyright");
							xmlWriter.WriteString(video.copyright);
							xmlWriter.WriteEndElement();
						}

						// The streams go in a nested video element, the same path the loader reads
						// with video/stream.
						xmlWriter.WriteStartElement("video");
						foreach (VideoStream stream in video.streams) {
							xmlWriter.WriteStartElement("stream");
							xmlWriter.WriteAttributeString("bitrate", stream.bitrate.ToString());
							xmlWriter.WriteStartElement("url");
							xmlWriter.WriteString(PathString.convertToUnixPath(stream.file));
							xmlWriter.WriteEndElement();
							xmlWriter.WriteEndElement();
						}
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("thumb");
						xmlWriter.WriteStartElement("url");
						xmlWriter.WriteString(PathString.convertToUnixPath(video.thumbfile));
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();

						if (video.audiofile != "") {
							xmlWriter.WriteStartElement("audio");
							xmlWriter.WriteStartElement("url");
							xmlWriter.WriteString(PathString.convertToUnixPath(video.audiofile));
							xmlWriter.WriteEndElement();
							xmlWriter.WriteEndElement();
						}

						xmlWriter.WriteEndElement();
					}
				}

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				xmlWriter.Flush();
				xmlWriter.Close();
			} catch (Exception e) {
				saveFailed = true;
				MessageBox.Show("Couldn't write " + album.xmlfile + " - " + e.Message);
			}
		}

		/// <summary>
		/// Writes one tree node and its subtree. A null node writes the untitled root collection
		/// holding all top-level nodes, matching the root that ParseCollectionNode reads without a
		/// title. Each album also writes its content file through SaveAlbumData.
		/// </summary>
		private void AppendNodeToWriter(TreeNode tn, XmlTextWriter xmlWriter) {

			if (tn == null) {
				xmlWriter.WriteStartElement("collection");
				foreach (TreeNode node in tvAlbums.Nodes) {
					AppendNodeToWriter(node, xmlWriter);
				}
				xmlWriter.WriteEndElement();
				return;
			}

			if (tn.Tag is AlbumCollection) {
				AlbumCollection collection = tn.Tag as AlbumCollection;

				xmlWriter.WriteStartElement("collection");
				xmlWriter.WriteStartElement("title");
				xmlWriter.WriteString(collection.title);
				xmlWriter.WriteEndElement();
				if (collection.thumbfile != "") {
					xmlWriter.WriteStartElement("thumb");
					xmlWriter.WriteStartElement("url");
					xmlWriter.WriteString(PathString.convertToUnixPath(collection.thumbfile));
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}

				foreach (TreeNode node in tn.Nodes) {
					AppendNodeToWriter(node, xmlWriter);
				}

				xmlWriter.WriteEndElement();
				return;
			}

			if (tn.Tag is Album) {
				Album album = tn.Tag as Album;

				xmlWriter.WriteStartElement("album");
				xmlWriter.WriteStartElement("title");
				xmlWriter.WriteString(album.title);
				xmlWriter.WriteEndElement();
				if (album.description != "") {
					xmlWriter.WriteStartElement("description");
					xmlWriter.WriteString(album.description.Replace("\r\n", "\n").Replace("\n", " \\n "));
					xmlWriter.WriteEndElement();
				}
				if (album.thumbfile != "") {
					xmlWriter.WriteStartElement("thumb");
					xmlWriter.WriteStartElement("url");
					xmlWriter.WriteString(PathString.convertToUnixPath(album.thumbfile));
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteStartElement("contentxmlurl");
				xmlWriter.WriteString(PathString.convertToUnixPath(album.xmlfile));
				xmlWriter.WriteEndElement();
				// contentnumber records the item count at save time; the loaders shown here don't
				// read it back.
				xmlWriter.WriteStartElement("contentnumber");
				xmlWriter.WriteString("" + album.items.Count);		// Quick way to ensure it's a string...
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();

				// The album's own file is written while the albums.xml writer stays open, so Save
				// rewrites every album's content file.
				SaveAlbumData(album);

				return;
			}
		}

		private void miFileSave_Click(object sender, System.EventArgs e) {
			// Reset first, so ExitApplication sees only this save's outcome. A failure in any
			// album file also sets it, while albums.xml itself still completes.
			saveFailed = false;
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string xmlFolderPath = exposeFolder + "\\xml";

			XmlTextWriter xmlWriter = null;

			try {
				xmlWriter = new XmlTextWriter(
					xmlFolderPath + "\\albums.xml",
					System.Text.Encoding.UTF8);

				xmlWriter.Formatting = Formatting.Indented;
				xmlWriter.Indentation = 1;
				xmlWriter.IndentChar = '\t';

				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("expose");
				xmlWriter.WriteAttributeString("version", "2.1");

				AppendNodeToWriter(null, xmlWriter);

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				xmlWriter.Flush();
				xmlWriter.Close();
			} catch (Exception e2) {
				saveFailed = true;
				MessageBox.Show("Couldn't write albums.xml - " + e2.Message);
			}
		}

		private void tbThumbFile_TextChanged(object sender, System.EventArgs e) {
			// Write-through for whichever of album or collection is selected. The preview reloads
			// from the img folder, or is cleared when the typed path doesn't name a file.
			if (selectedAlbum == null && selectedCollection == null) {
				return;
			}

			if (selectedAlbum != null) {
				selectedAlbum.thumbfile = tbThumbFile.Text;

				FileInfo fi = new FileInfo(Common.ExposeFolder() + "\\img\\" + tbThumbFile.Text);

				if (fi.Exists) {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = new Bitmap(fi.FullName);
				} else {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = null;
				}
			}

			if (selectedCollection != null) {
				selectedCollection.thumbfile = tbThumbFile.Text;

				FileInfo fi = new FileInfo(Common.ExposeFolder() + "\\img\\" + tbThumbFile.Text);

				if (fi.Exists) {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = new Bitmap(fi.FullName);
				} else {
					if (pbAlbumThumb.Image != null) {
						pbAlbumThumb.Image.Dispose();
					}
					pbAlbumThumb.Image = null;
				}
			}
		}

		private void btnRemoveAlbum_Click(object sender, System.EventArgs e) {
			// The buttons reuse the menu handlers through PerformClick, so each action has one
			// implementation.
			miAlbumRemove.PerformClick();
		}

		private void btnAddAlbum_Click(object sender, System.EventArgs e) {
			miAlbumNewAlbum.PerformClick();
		}

		private void btnAddCollection_Click(object sender, System.EventArgs e) {
			miAlbumNewCollection.PerformClick();
		}

		private void btnRemoveItem_Click(object sender, System.EventArgs e) {
			miItemRemove.PerformClick();
		}

		/// <summary>
		/// Called after audio has been recorded; it needs one selected row and marks its Audio
		/// column (sub-item 4).
		/// </summary>
		public void UpdateSelectedItemAudio() {
			ListViewItem li = lvItems.SelectedItems[0];
			li.SubItems[4].Text = "•";
			btnRemoveAudio.Enabled = true;
			btnPlayAudio.Enabled = true;
		}

		private void btnRecordAudio_Click(object sender, System.EventArgs e) {
			// Recording needs lame.exe next to the executable. Without it, a dialog explains this
			// and nothing is recorded.
			FileInfo lameEncoderFile = new FileInfo(Application.StartupPath + "\\lame.exe");

			if (! lameEncoderFile.Exists) {
				MissingAudioEncoderForm missingAudioEncoderForm = new MissingAudioEncoderForm();
				missingAudioEncoderForm.ShowDialog();
				return;
			}

			// Playback is stopped before the recorder opens, and the dialog gets the selected
			// row's Photo or Video.
			sound.StopMp3Thread();
			RecordAudioForm recordAudioForm = new RecordAudioForm(lvItems.SelectedItems[0].Tag);
			recordAudioForm.ShowDialog();
		}

		private void btnPlayAudio_Click(object sender, System.EventArgs e) {
			// The button toggles. The first click plays the item's audio file from img and shows
			// the stop image, and a second click stops playback and restores the play image.
			if (! playingAudio) {
				string exposeFolder = Preferences.Preference("ExposeFolder");
				string imgFolder = exposeFolder + "\\img";
				string mp3File = null;

				if (selectedItem is Photo) {
					mp3File = imgFolder + "\\" + (selectedItem as Photo).audiofile;
				}

				if (selectedItem is Video) {
					mp3File = imgFolder + "\\" + (selectedItem as Video).audiofile;
				}

				sound.StopMp3Thread();
				// The sound thread calls back; the button is reset on the window's thread.
				sound.PlayMp3InThread(mp3File, delegate { BeginInvoke(new StoppedPlayingMP3(StoppedPlayingAudio)); });
				// Set after starting the thread; if playback ends on its own, StoppedPlayingAudio
				// clears it again.
				playingAudio = true;
				btnPlayAudio.SetImage(new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Album_Manager.img.stopaudio.png")));
			} else {
				sound.StopMp3Thread();
				playingAudio = false;
				btnPlayAudio.SetImage(new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Album_Manager.img.playaudio.png")));
			}
		}

		private void btnRemoveAudio_Click(object sender, System.EventArgs e) {
			// The path is built before audiofile is cleared, then the file is deleted.
			// FileInfo.Delete does nothing if the file is already gone.
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string imgFolder = exposeFolder + "\\img";
			string mp3File = null;

			if (selectedItem is Photo) {
				mp3File = imgFolder + "\\" + (selectedItem as Photo).audiofile;
				(selectedItem as Photo).audiofile = "";
			}

			if (selectedItem is Video) {
				mp3File = imgFolder + "\\" + (selectedItem as Video).audiofile;
				(selectedItem as Video).audiofile = "";
			}

			FileInfo fi = new FileInfo(mp3File);
			fi.Delete();

			ListViewItem li = lvItems.SelectedItems[0];
			li.SubItems[4].Text = "";
			btnRemoveAudio.Enabled = false;
			btnPlayAudio.Enabled = false;
		}

		/// <summary>
		/// Runs on the window's thread through BeginInvoke and puts the button back into its play
		/// state.
		/// </summary>
		public void StoppedPlayingAudio() {
			playingAudio = false;
			btnPlayAudio.SetImage(new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Album_Manager.img.playaudio.png")));
			btnPlayAudio.Refresh();
		}

		private void miCreateAlbumThumb_Click(object sender, System.EventArgs e) {
			CreateAlbumThumbForm createAlbumThumbForm = new CreateAlbumThumbForm(selectedItem);
			createAlbumThumbForm.ShowDialog();
		}

		private void btnAssignThumbnail_Click(object sender, System.EventArgs e) {
			ThumbListForm thumbListForm = new ThumbListForm(this);
			thumbListForm.ShowDialog();
		}

		/// <summary>
		/// thumbFile is a name inside img\thumbs. It is stored as "thumbs\" plus the name, so it
		/// stays relative to img like every other thumbnail path.
		/// </summary>
		public void AssignThumbnailToSelectedAlbum(string thumbFile) {
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string thumbFilePath = exposeFolder + "\\img\\thumbs\\" + thumbFile;
			if (selectedAlbum != null) {
				selectedAlbum.thumbfile = "thumbs\\" + thumbFile;
			}
			if (selectedCollection != null) {
				selectedCollection.thumbfile = "thumbs\\" + thumbFile;
			}
			if (pbAlbumThumb.Image != null) {
				pbAlbumThumb.Image.Dispose();
			}
			pbAlbumThumb.Image = new Bitmap(new FileInfo(thumbFilePath).FullName);
			// When this text changes, tbThumbFile_TextChanged stores this same prefixed value on
			// the selected album or collection and shows the file.
			tbThumbFile.Text = "thumbs\\" + thumbFile;
		}

		/// <summary>
		/// Copies the selected item's date to every row in the list, including the source, and to
		/// the Date column (sub-item 1). With no single item selected, date stays null and null is
		/// written to every item.
		/// </summary>
		private void miDuplicateDate_Click(object sender, System.EventArgs e) {
			string date = null;

			if (selectedItem is Photo) {
				date = (selectedItem as Photo).date;
			}

			if (selectedItem is Video) {
				date = (selectedItem as Video).date;
			}

			foreach (ListViewItem li in lvItems.Items) {
				if (li.Tag is Photo) {
					Photo photo = li.Tag as Photo;
					photo.date = date;
				}
				if (li.Tag is Video) {
					Video video = li.Tag as Video;
					video.date = date;
				}
				li.SubItems[1].Text = date;
			}
		}

		/// <summary>
		/// Same as the date handler, for Location (sub-item 2).
		/// </summary>
		private void miDuplicateLocation_Click(object sender, System.EventArgs e) {
			string location = null;

			if (selectedItem is Photo) {
				location = (selectedItem as Photo).location;
			}

			if (selectedItem is Video) {
				location = (selectedItem as Video).location;
			}

			foreach (ListViewItem li in lvItems.Items) {
				if (li.Tag is Photo) {
					Photo photo = li.Tag as Photo;
					photo.location = location;
				}
				if (li.Tag is Video) {
					Video video = li.Tag as Video;
					video.location = location;
				}
				li.SubItems[2].Text = location;
			}
		}

        private void miHelpAbout_Click(object sender, System.EventArgs e) {
			AboutForm aboutForm = new AboutForm();

			aboutForm.ShowDialog();
		}

		/// <summary>
		/// Mirrors a row reorder in the model. For example, in [A,B,C,D] moving 1 to 3 inserts B at
		/// 3, giving [A,B,C,B,D], then removes index 1 for [A,C,B,D]. Moving 3 to 1 inserts D at 1
		/// and removes index 4, since the original shifted up by one.
		/// </summary>
		private void lvItems_MovedItem(object sender, MyControls.MovedItemEventArgs e) {
			object obj = selectedAlbum.items[e.FromIndex];

			selectedAlbum.items.Insert(e.ToIndex, obj);

			if (e.ToIndex < e.FromIndex) {
				selectedAlbum.items.RemoveAt(e.FromIndex + 1);
			} else {
				selectedAlbum.items.RemoveAt(e.FromIndex);
			}
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Ask for saving if quit with X
			if (askToSaveBeforeExit && ! ExitApplication()) {
				e.Cancel = true;
			}
		}

		private void lvItems_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			// Files dragged from outside are accepted only while an album is selected, since
			// imports need a target album.
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				if (selectedAlbum != null) {
					e.Effect = DragDropEffects.Copy;
				} else {
					e.Effect = DragDropEffects.None;
				}
			}
		}

		private void lvItems_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				if (selectedAlbum != null) {
					e.Effect = DragDropEffects.Copy;
				} else {
					e.Effect = DragDropEffects.None;
				}
			}
		}

		private void lvItems_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
					if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
						// Files dropped from outside go through the same import dialog as Import
						// pictures, with the same server path built from the album and its
						// ancestors.
						Array osFileNames = e.Data.GetData(DataFormats.FileDrop) as Array;

						string serverPath = PathString.fileFromString(selectedAlbum.title);
						TreeNode tnp = tvAlbums.SelectedNode.Parent;
						while (tnp != null) {
							serverPath = PathString.fileFromString(tnp.Text) + "\\" + serverPath;
							tnp = tnp.Parent;
						}

						ImportPicturesForm importPicturesForm = new ImportPicturesForm(serverPath);
						importPicturesForm.Files = osFileNames as string[];
						importPicturesForm.ShowDialog();
					}
		}

		private void tvAlbums_DragLeave(object sender, System.EventArgs e) {
			// Repainting erases any insertion marker left when the drag leaves the tree.
			tvAlbums.Refresh();
		}

		private void pbSmallPhoto_DoubleClick(object sender, System.EventArgs e) {
			if (! (selectedItem is Photo)) {
				return;
			}

			Photo photo = selectedItem as Photo;
			string exposeFolder = Preferences.Preference("ExposeFolder");
			// A double-click opens the normal image, and Ctrl opens the large one; the window is
			// sized to the image.
			string filePath = exposeFolder + "\\img\\" + (((ModifierKeys & Keys.Control) != Keys.Control) ? photo.imagefile : photo.LargeImageURL());
			FileInfo fileInfo = new FileInfo(filePath);

			if (fileInfo.Exists) {
				ImageViewForm imageViewForm = new ImageViewForm();

				imageViewForm.pbImage.Image = new Bitmap(fileInfo.FullName);
				imageViewForm.Size = imageViewForm.pbImage.Image.Size;
				imageViewForm.Text = ((ModifierKeys & Keys.Control) != Keys.Control) ? photo.imagefile : photo.LargeImageURL();
				imageViewForm.FormBorderStyle = FormBorderStyle.FixedSingle;

				imageViewForm.ShowDialog();
				// The image is disposed once the modal viewer closes.
				imageViewForm.pbImage.Image.Dispose();
			}
		}

		private void miFileImportVideo_Click(object sender, System.EventArgs e) {
			// The registration check comes first, so an unregistered user at the limit sees
			// instructions even with no album selected.
			if (Registration.CheckIfAtConditionLimit()) {
				Registration.DisplayRegistrationInstructions();
				return;
			}

			if (selectedAlbum == null) {
				return;
			}

			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select the video to import";
			openFileDialog.Filter = "FLV Videos (*.flv)|*.flv";
			// Only one .flv file is imported at a time, into the album's server path built as for
			// pictures.
			openFileDialog.Multiselect = false;

			string serverPath = PathString.fileFromString(selectedAlbum.title);
			TreeNode tnp = tvAlbums.SelectedNode.Parent;
			while (tnp != null) {
				serverPath = PathString.fileFromString(tnp.Text) + "\\" + serverPath;
				tnp = tnp.Parent;
			}

			if (openFileDialog.ShowDialog() != DialogResult.Cancel) {
				ImportVideoForm importVideoForm = new ImportVideoForm(openFileDialog.FileName, serverPath);
				importVideoForm.ShowDialog();
			}
		}

		private void btnPreviewVideo_Click(object sender, System.EventArgs e) {
			VideoPreviewForm videoPreviewForm = new VideoPreviewForm(selectedItem as Video, 0);
			videoPreviewForm.ShowDialog();
		}

		private void miHelpRegister_Click(object sender, System.EventArgs e) {
			RegisterForm registerForm = new RegisterForm();

			registerForm.ShowDialog();
		}

		private void miUpdateVideoFile_Click(object sender, System.EventArgs e) {
		}

		private void miDuplicateCopyright_Click(object sender, System.EventArgs e) {
			string copyright = null;

			if (selectedItem is Photo) {
				copyright = (selectedItem as Photo).copyright;
			}

			if (selectedItem is Video) {
				copyright = (selectedItem as Video).copyright;
			}

			foreach (ListViewItem li in lvItems.Items) {
				if (li.Tag is Photo) {
					Photo photo = li.Tag as Photo;
					photo.copyright = copyright;
				}
				if (li.Tag is Video) {
					Video video = li.Tag as Video;
					video.copyright = copyright;
				}
				li.SubItems[6].Text = copyright;
			}
		}

		/// <summary>
		/// Same as the date handler, for Title (sub-item 0).
		/// </summary>
		private void miDuplicateTitle_Click(object sender, System.EventArgs e) {
			string title = null;

			if (selectedItem is Photo) {
				title = (selectedItem as Photo).title;
			}

			if (selectedItem is Video) {
				title = (selectedItem as Video).title;
			}

			foreach (ListViewItem li in lvItems.Items) {
				if (li.Tag is Photo) {
					Photo photo = li.Tag as Photo;
					photo.title = title;
				}
				if (li.Tag is Video) {
					Video video = li.Tag as Video;
					video.title = title;
				}
				li.SubItems[0].Text = title;
			}
		}
	}
}
