/*
 * Shows a fixed dialog saying the audio encoder is missing, with a link that opens its download
 * page through the shell and an OK button that closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Album_Manager
{
	public class MissingAudioEncoderForm : Form
	{
		private Label lblMessage;
		private Button btnOK;

		private System.ComponentModel.Container components = null;
		private LinkLabel lnkLame;

		public MissingAudioEncoderForm()
		{
			InitializeComponent();
            // Runs after InitializeComponent so that the message set there ends with the
            // application's startup folder and a full stop.
            lblMessage.Text += Application.StartupPath + ".";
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
            this.lblMessage = new System.Windows.Forms.Label();
            this.lnkLame = new System.Windows.Forms.LinkLabel();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(8, 8);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(560, 40);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "You do not have the LAME audio encoder installed alongside Album Manager. Downloa" +
                "d it from the site linked below, and unzip lame.exe to ";
            // 
            // lnkLame
            // 
            this.lnkLame.Location = new System.Drawing.Point(232, 56);
            this.lnkLame.Name = "lnkLame";
            this.lnkLame.Size = new System.Drawing.Size(100, 16);
            this.lnkLame.TabIndex = 1;
            this.lnkLame.TabStop = true;
            this.lnkLame.Text = "http://lame-builds.example/";
            this.lnkLame.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLame_LinkClicked);
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Location = new System.Drawing.Point(248, 88);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // MissingAudioEncoderForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(570, 120);
            this.ControlBox = false;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lnkLame);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "MissingAudioEncoderForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Missing audio encoder";
            this.ResumeLayout(false);

        }
		#endregion

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void lnkLame_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://lame-builds.example/");
        }
    }
}
