/*
 * Dialog that creates either a new album or a new collection and adds it to the main window's
 * album tree. The constructor copies every collection node of MainForm.mainForm.tvAlbums into its
 * own tree under a "Top level" root. Each copy's Tag holds the main-tree node it mirrors, and
 * Create reads the selection back through that Tag to find where to insert. The mirror is built
 * once, so changes to the main tree while the dialog is open do not appear in it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Album_Manager
{
	public class NewAlbumForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtAlbumTitle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnCreate;
		private System.Windows.Forms.Button btnCancel;
		private System.Collections.ArrayList collections = new ArrayList();
		private System.Windows.Forms.TreeView tvCollections;
		private AlbumCollection defaultCollection;
		private System.Windows.Forms.Label lblAlbumTitle;
		/// <summary>
		/// True creates an Album and false an AlbumCollection; false also changes the caption and
		/// label text in the constructor.
		/// </summary>
		private bool createAlbum;

		private System.ComponentModel.Container components = null;

		public NewAlbumForm(AlbumCollection collection, bool createAlbum)
		{
			InitializeComponent();

			this.createAlbum = createAlbum;
			if (!createAlbum) 
			{
				this.Text = "  New collection";
				lblAlbumTitle.Text = "Collection title";
			}

			defaultCollection = collection;

			TreeNode tnTopLevel = new TreeNode("Top level");
			tvCollections.Nodes.Add(tnTopLevel);
			// Top level is selected first so that Create has a target when the default collection
			// is null or not found; GetCollections moves the selection if it meets that
			// collection.
			tvCollections.SelectedNode = tnTopLevel;
			GetCollections(tnTopLevel, null);
			tvCollections.ExpandAll();

			txtAlbumTitle.Focus();
		}

		/// <summary>
		/// Recursively copies collection nodes under tn, walking the main tree's roots when cn is
		/// null and cn's children otherwise. Nodes whose Tag is not an AlbumCollection are skipped
		/// together with their subtrees, and the copy matching defaultCollection becomes the
		/// selection.
		/// </summary>
		private void GetCollections(TreeNode tn, TreeNode cn)
		{
			TreeNode newNode;
			TreeNode newChildNode;

			if (cn == null) 
			{
				foreach (TreeNode node in MainForm.mainForm.tvAlbums.Nodes) 
				{
					if (node.Tag is AlbumCollection) 
					{
						newNode = new TreeNode(node.Text);
						newNode.Tag = node;
						if ((node.Tag as AlbumCollection) == defaultCollection) 
						{
							tvCollections.SelectedNode = newNode;
						}
						tn.Nodes.Add(newNode);
						GetCollections(newNode, node);
					}
				}
			} 
			else 
			{
				foreach (TreeNode node in cn.Nodes) 
				{
					if (node.Tag is AlbumCollection) 
					{
						newChildNode = new TreeNode(node.Text);
						newChildNode.Tag = node;
						if ((node.Tag as AlbumCollection) == defaultCollection) 
						{
							tvCollections.SelectedNode = newChildNode;
						}
						tn.Nodes.Add(newChildNode);
						GetCollections(newChildNode, node);
					}
				}
			}
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.lblAlbumTitle = new System.Windows.Forms.Label();
            this.txtAlbumTitle = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tvCollections = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // lblAlbumTitle
            // 
            this.lblAlbumTitle.Location = new System.Drawing.Point(8, 8);
            this.lblAlbumTitle.Name = "lblAlbumTitle";
            this.lblAlbumTitle.Size = new System.Drawing.Size(144, 16);
            this.lblAlbumTitle.TabIndex = 0;
            this.lblAlbumTitle.Text = "Album title";
            this.lblAlbumTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtAlbumTitle
            // 
            this.txtAlbumTitle.Location = new System.Drawing.Point(8, 24);
            this.txtAlbumTitle.Name = "txtAlbumTitle";
            this.txtAlbumTitle.Size = new System.Drawing.Size(200, 20);
            this.txtAlbumTitle.TabIndex = 1;
            this.txtAlbumTitle.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Place in collection";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // btnCreate
            // 
            this.btnCreate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCreate.Location = new System.Drawing.Point(24, 296);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.TabIndex = 4;
            this.btnCreate.Text = "Create";
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Location = new System.Drawing.Point(120, 296);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tvCollections
            // 
            this.tvCollections.FullRowSelect = true;
            this.tvCollections.HideSelection = false;
            this.tvCollections.ImageIndex = -1;
            this.tvCollections.Location = new System.Drawing.Point(8, 72);
            this.tvCollections.Name = "tvCollections";
            this.tvCollections.SelectedImageIndex = -1;
            this.tvCollections.ShowLines = false;
            this.tvCollections.Size = new System.Drawing.Size(200, 208);
            this.tvCollections.TabIndex = 6;
            // 
            // NewAlbumForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(218, 328);
            this.ControlBox = false;
            this.Controls.Add(this.tvCollections);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtAlbumTitle);
            this.Controls.Add(this.lblAlbumTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewAlbumForm";
            this.ShowInTaskbar = false;
            this.Text = "   New album";
            this.ResumeLayout(false);

        }
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnCreate_Click(object sender, System.EventArgs e)
		{
			// An empty title adds nothing and leaves the dialog open.
			if (txtAlbumTitle.Text == "") return;

			// The Top level root has a null Tag, and any other node's Tag is the main-tree
			// TreeNode it mirrors.
			TreeNode tn = tvCollections.SelectedNode;
			if (createAlbum) 
			{
				Album alb = new Album();
				alb.title = txtAlbumTitle.Text;
				// Prefixes the sanitised title with each ancestor collection, innermost first, so
				// the outermost ends up leftmost. For "Live Set" in "Rock" inside "Music" this
				// gives live_set, then rock_live_set, then music_rock_live_set, and the file is
				// album_music_rock_live_set.xml. The loop stops at the root, whose Parent is null,
				// so it never reads the root's null Tag.
				string hierString = PathString.fileFromString(alb.title);
				for (TreeNode walkTn = tn; walkTn.Parent != null; walkTn = walkTn.Parent) 
				{
					hierString = PathString.fileFromString(((walkTn.Tag as TreeNode).Tag as AlbumCollection).title) + "_" + hierString;
				}
		
				alb.xmlfile = string.Format("album_{0}.xml", hierString);
				
				TreeNode newAlbumNode = new TreeNode(alb.title);
				
				if (tn.Tag != null) 
				{
					TreeNode newTn = tn.Tag as TreeNode;
					newTn.Nodes.Add(newAlbumNode);
					newTn.Expand();
				} 
				else 
				{
					MainForm.mainForm.tvAlbums.Nodes.Add(newAlbumNode);
				}
		    
				newAlbumNode.Tag = alb;
				MainForm.mainForm.tvAlbums.SelectedNode = newAlbumNode;
			} 
			else 
			{
				AlbumCollection collection = new AlbumCollection();
				collection.title = txtAlbumTitle.Text;
				TreeNode newColNode = new TreeNode(collection.title);
				// Collection nodes are drawn in bold, which sets them apart from album nodes; each
				// new collection gets its own Font object.
				System.Drawing.Font nodeFont = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
				newColNode.NodeFont = nodeFont;
				newColNode.Tag = collection;
				if (tn.Tag != null) 
				{
					TreeNode newTn = tn.Tag as TreeNode;
					newTn.Nodes.Add(newColNode);
					newTn.Expand();
				} 
				else 
				{
					MainForm.mainForm.tvAlbums.Nodes.Add(newColNode);
				}
				MainForm.mainForm.tvAlbums.SelectedNode = newColNode;
			}

			// The dialog closes only after a node has been added; Cancel closes it without adding
			// anything.
			Close();
		}
	}
}
