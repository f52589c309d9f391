/*
 * Shows the gallery folder stored under the ExposeFolder preference and lets the user type a new
 * one or pick it with a folder browser. On OK the folder is stored and the main form reloads its
 * XML data. An empty box is refused with a message, and the dialog stays open. Cancel closes the
 * dialog without storing anything.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Asks for the gallery folder (the ExposeFolder preference); OK reloads the gallery from it.
	/// </summary>
	public class PreferencesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblExposeFolder;
		private System.Windows.Forms.TextBox tbExposeFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private System.ComponentModel.Container components = null;

		public PreferencesForm()
		{
			InitializeComponent();

			tbExposeFolder.Text = Preferences.Preference("ExposeFolder");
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
			this.lblExposeFolder = new System.Windows.Forms.Label();
			this.tbExposeFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblExposeFolder
			// 
			this.lblExposeFolder.Location = new System.Drawing.Point(8, 8);
			this.lblExposeFolder.Name = "lblExposeFolder";
			this.lblExposeFolder.Size = new System.Drawing.Size(200, 16);
			this.lblExposeFolder.TabIndex = 0;
			this.lblExposeFolder.Text = "Gallery folder";
			this.lblExposeFolder.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tbExposeFolder
			// 
			this.tbExposeFolder.Location = new System.Drawing.Point(8, 24);
			this.tbExposeFolder.Name = "tbExposeFolder";
			this.tbExposeFolder.Size = new System.Drawing.Size(304, 20);
			this.tbExposeFolder.TabIndex = 1;
			this.tbExposeFolder.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBrowse.Location = new System.Drawing.Point(320, 23);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOK.Location = new System.Drawing.Point(120, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(208, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// PreferencesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 96);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.tbExposeFolder);
			this.Controls.Add(this.lblExposeFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreferencesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "   Preferences";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = "Select the gallery folder";
			// The browser opens at the folder already in the box, and if the user cancels it the
			// box keeps its text.
			folderBrowserDialog.SelectedPath = tbExposeFolder.Text;

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) 
			{
				tbExposeFolder.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (tbExposeFolder.Text == "") 
			{
				MessageBox.Show("Please choose the gallery folder.", "Preferences");
				return;
			}

			Preferences.SetPreference("ExposeFolder", tbExposeFolder.Text);
			// The preference is stored before LoadXMLData is called, and the dialog is closed
			// before that reload starts.
			Close();
			MainForm.mainForm.LoadXMLData();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
