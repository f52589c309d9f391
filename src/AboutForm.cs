/*
 * Builds the About dialog. The designer lays out a title, a version label, a registration label
 * and an OK button. The constructor then fills the version from the executing assembly, and the
 * registration line from Registration and the RegistrationName preference.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Shows the program's name, its version as Major.Minor and whom the copy is registered to.
	/// </summary>
	public class AboutForm : Form
	{
		private Label lblTitle;
		private Label lblVersion;
		private Label lblRegistration;
		private Button btnOK;

		private System.ComponentModel.Container components = null;

		public AboutForm()
		{
			InitializeComponent();

			// Major.Minor, as MainForm's lblVersion shows it.
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			lblVersion.Text = "Version " + version.Major + "." + version.Minor;

			// Read once at construction, so the text does not follow later changes to the
			// registration state.
			if (Registration.registered)
			{
				lblRegistration.Text = "Registered to " + Preferences.Preference("RegistrationName");
			}
			else
			{
				lblRegistration.Text = "Unregistered";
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
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblRegistration = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(264, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Album Manager";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(264, 16);
			this.lblVersion.TabIndex = 1;
			this.lblVersion.Text = "Version";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblRegistration
			// 
			this.lblRegistration.Location = new System.Drawing.Point(8, 64);
			this.lblRegistration.Name = "lblRegistration";
			this.lblRegistration.Size = new System.Drawing.Size(264, 16);
			this.lblRegistration.TabIndex = 2;
			this.lblRegistration.Text = "Unregistered";
			this.lblRegistration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOK.Location = new System.Drawing.Point(102, 96);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// AboutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 128);
			this.ControlBox = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblRegistration);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Album Manager";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// With ControlBox off, this button is the form's only visible way to close.
			Close();
		}
	}
}
