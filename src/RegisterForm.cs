/*
 * Collects a name and a registration key. When both are filled in and Registration.KeyIsValid
 * accepts the pair, it stores them as the RegistrationName and RegistrationKey preferences, marks
 * the program registered and removes the Register item from the main form's Help menu. Any failure
 * shows a message and leaves the dialog open so the entry can be corrected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Takes a name and its registration key; only a key that passes Registration.KeyIsValid is
	/// stored.
	/// </summary>
	public class RegisterForm : Form
	{
		private Label lblName;
		private TextBox txtName;
		private Label lblKey;
		private TextBox txtKey;
		private Button btnRegister;
		private Button btnCancel;

		private System.ComponentModel.Container components = null;

		public RegisterForm()
		{
			InitializeComponent();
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
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnRegister = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(144, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(8, 24);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(320, 20);
			this.txtName.TabIndex = 1;
			this.txtName.Text = "";
			// 
			// lblKey
			// 
			this.lblKey.Location = new System.Drawing.Point(8, 56);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(144, 16);
			this.lblKey.TabIndex = 2;
			this.lblKey.Text = "Registration key";
			this.lblKey.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// txtKey
			// 
			this.txtKey.Location = new System.Drawing.Point(8, 72);
			this.txtKey.Multiline = true;
			this.txtKey.Name = "txtKey";
			this.txtKey.Size = new System.Drawing.Size(320, 56);
			this.txtKey.TabIndex = 3;
			this.txtKey.Text = "";
			// 
			// btnRegister
			// 
			this.btnRegister.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnRegister.Location = new System.Drawing.Point(88, 144);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.TabIndex = 4;
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(176, 144);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// RegisterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(338, 176);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRegister);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegisterForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Register";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			if (txtName.Text == "" || txtKey.Text == "")
			{
				MessageBox.Show("Enter both your name and your registration key.", "Register");
				return;
			}

			if (!Registration.KeyIsValid(txtName.Text, txtKey.Text))
			{
				MessageBox.Show("This registration key is not valid for this name.", "Register");
				return;
			}

			Preferences.SetPreference("RegistrationName", txtName.Text);
			Preferences.SetPreference("RegistrationKey", txtKey.Text);
			// Setting the flag here takes effect at once, without reading the preferences back
			// through ReadRegistration.
			Registration.registered = true;
			MainForm.mainForm.miHelp.MenuItems.Remove(MainForm.mainForm.miHelpRegister);
			Close();
		}
	}
}
