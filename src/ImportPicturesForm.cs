/*
 * Shows a dialog that turns a list of picture files into up to three resized JPEG copies in an img
 * subfolder under the ExposeFolder preference, and adds a photo per file to the main window's
 * selected album. The Files setter fills the private files array and the list view; Importing
 * loops over that array, so Files has to be set before Import is clicked. The Import click starts
 * Importing on a background thread and saves the dialog's settings to preferences. The worker
 * sends album additions, progress updates and the final close back to the form's thread through
 * Invoke. The importing and importingCancelled flags, shared by the worker, Cancel and the
 * window's Closing handler, decide whether closing is allowed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// Summary description for ImportPicturesForm.
	/// </summary>
	public class ImportPicturesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ListView lvFiles;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbDestinationFolder;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown nudSmallWidth;
		private System.Windows.Forms.NumericUpDown nudSmallHeight;
		private System.Windows.Forms.NumericUpDown nudNormalHeight;
		private System.Windows.Forms.NumericUpDown nudNormalWidth;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown nudLargeHeight;
		private System.Windows.Forms.NumericUpDown nudLargeWidth;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox cbCreateSmallImage;
		private System.Windows.Forms.CheckBox cbCreateNormalImage;
		private System.Windows.Forms.CheckBox cbCreateLargeImage;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TrackBar trackQuality;
		private System.Windows.Forms.CheckBox chkConvertLowerCase;
		private System.Windows.Forms.CheckBox chkReplaceWithUnderscore;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// array of source files
		private string[] files = null;

		public ImportPicturesForm(string destFolder)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A stored preference replaces the Designer default only when the key exists; the
			// Medium keys feed the nudNormal controls, and a stored size has to stay within the
			// boxes' 10 to 10000 range.
			string val;
			if ((val = Preferences.Preference("ImportSmallWidth")) != null)
				nudSmallWidth.Value = UInt32.Parse(val);
			if ((val = Preferences.Preference("ImportSmallHeight")) != null)
				nudSmallHeight.Value = UInt32.Parse(val);

			if ((val = Preferences.Preference("ImportMediumWidth")) != null)
				nudNormalWidth.Value = UInt32.Parse(val);
			if ((val = Preferences.Preference("ImportMediumHeight")) != null)
				nudNormalHeight.Value = UInt32.Parse(val);

			if ((val = Preferences.Preference("ImportLargeWidth")) != null)
				nudLargeWidth.Value = UInt32.Parse(val);
			if ((val = Preferences.Preference("ImportLargeHeight")) != null)
				nudLargeHeight.Value = UInt32.Parse(val);

			if ((val = Preferences.Preference("ImportCreateSmallImage")) != null)
				cbCreateSmallImage.Checked = Boolean.Parse(val);
			if ((val = Preferences.Preference("ImportCreateMediumImage")) != null)
				cbCreateNormalImage.Checked = Boolean.Parse(val);
			if ((val = Preferences.Preference("ImportCreateLargeImage")) != null)
				cbCreateLargeImage.Checked = Boolean.Parse(val);

			// The quality bar accepts only 10 to 100.
			if ((val = Preferences.Preference("ImportImageQuality")) != null)
				trackQuality.Value = Int32.Parse(val);

			if ((val = Preferences.Preference("ImportConvertToLowerCase")) != null)
				chkConvertLowerCase.Checked = Boolean.Parse(val);
			if ((val = Preferences.Preference("ImportReplaceSpacesWithUnderscore")) != null)
				chkReplaceWithUnderscore.Checked = Boolean.Parse(val);

			lblQuality.Text = trackQuality.Value.ToString();      // must be here (not in Designer) to report on visual updates

			tbDestinationFolder.Text = destFolder;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnImport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lvFiles = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.tbDestinationFolder = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nudSmallWidth = new System.Windows.Forms.NumericUpDown();
			this.nudSmallHeight = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.nudNormalHeight = new System.Windows.Forms.NumericUpDown();
			this.nudNormalWidth = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.nudLargeHeight = new System.Windows.Forms.NumericUpDown();
			this.nudLargeWidth = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.cbCreateSmallImage = new System.Windows.Forms.CheckBox();
			this.cbCreateNormalImage = new System.Windows.Forms.CheckBox();
			this.cbCreateLargeImage = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.trackQuality = new System.Windows.Forms.TrackBar();
			this.chkConvertLowerCase = new System.Windows.Forms.CheckBox();
			this.chkReplaceWithUnderscore = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.progressImporting = new System.Windows.Forms.ProgressBar();
			this.lblImporting = new System.Windows.Forms.Label();
			this.lblQuality = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nudSmallWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudSmallHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNormalHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNormalWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLargeHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLargeWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).BeginInit();
			this.SuspendLayout();
			// 
			// btnImport
			// 
			this.btnImport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnImport.Location = new System.Drawing.Point(224, 256);
			this.btnImport.Name = "btnImport";
			this.btnImport.TabIndex = 0;
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(320, 256);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lvFiles
			// 
			this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1});
			this.lvFiles.FullRowSelect = true;
			this.lvFiles.GridLines = true;
			this.lvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvFiles.Location = new System.Drawing.Point(8, 8);
			this.lvFiles.MultiSelect = false;
			this.lvFiles.Name = "lvFiles";
			this.lvFiles.Size = new System.Drawing.Size(192, 200);
			this.lvFiles.TabIndex = 3;
			this.lvFiles.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Files";
			this.columnHeader1.Width = 170;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(216, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Destination folder";
			// 
			// tbDestinationFolder
			// 
			this.tbDestinationFolder.Location = new System.Drawing.Point(216, 24);
			this.tbDestinationFolder.Name = "tbDestinationFolder";
			this.tbDestinationFolder.Size = new System.Drawing.Size(200, 20);
			this.tbDestinationFolder.TabIndex = 5;
			this.tbDestinationFolder.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(216, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Fit small image into";
			// 
			// nudSmallWidth
			// 
			this.nudSmallWidth.Increment = new System.Decimal(new int[] {
																			10,
																			0,
																			0,
																			0});
			this.nudSmallWidth.Location = new System.Drawing.Point(216, 72);
			this.nudSmallWidth.Maximum = new System.Decimal(new int[] {
																		  10000,
																		  0,
																		  0,
																		  0});
			this.nudSmallWidth.Minimum = new System.Decimal(new int[] {
																		  10,
																		  0,
																		  0,
																		  0});
			this.nudSmallWidth.Name = "nudSmallWidth";
			this.nudSmallWidth.Size = new System.Drawing.Size(56, 20);
			this.nudSmallWidth.TabIndex = 7;
			this.nudSmallWidth.Value = new System.Decimal(new int[] {
																		200,
																		0,
																		0,
																		0});
			// 
			// nudSmallHeight
			// 
			this.nudSmallHeight.Increment = new System.Decimal(new int[] {
																			 10,
																			 0,
																			 0,
																			 0});
			this.nudSmallHeight.Location = new System.Drawing.Point(296, 72);
			this.nudSmallHeight.Maximum = new System.Decimal(new int[] {
																		   10000,
																		   0,
																		   0,
																		   0});
			this.nudSmallHeight.Minimum = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			this.nudSmallHeight.Name = "nudSmallHeight";
			this.nudSmallHeight.Size = new System.Drawing.Size(56, 20);
			this.nudSmallHeight.TabIndex = 8;
			this.nudSmallHeight.Value = new System.Decimal(new int[] {
																		 150,
																		 0,
																		 0,
																		 0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(280, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(8, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "x";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(280, 120);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(8, 16);
			this.label4.TabIndex = 13;
			this.label4.Text = "x";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// nudNormalHeight
			// 
			this.nudNormalHeight.Increment = new System.Decimal(new int[] {
																			  10,
																			  0,
																			  0,
																			  0});
			this.nudNormalHeight.Location = new System.Drawing.Point(296, 120);
			this.nudNormalHeight.Maximum = new System.Decimal(new int[] {
																			10000,
																			0,
																			0,
																			0});
			this.nudNormalHeight.Minimum = new System.Decimal(new int[] {
																			10,
																			0,
																			0,
																			0});
			this.nudNormalHeight.Name = "nudNormalHeight";
			this.nudNormalHeight.Size = new System.Drawing.Size(56, 20);
			this.nudNormalHeight.TabIndex = 12;
			this.nudNormalHeight.Value = new System.Decimal(new int[] {
																		  400,
																		  0,
																		  0,
																		  0});
			// 
			// nudNormalWidth
			// 
			this.nudNormalWidth.Increment = new System.Decimal(new int[] {
																			 10,
																			 0,
																			 0,
																			 0});
			this.nudNormalWidth.Location = new System.Drawing.Point(216, 120);
			this.nudNormalWidth.Maximum = new System.Decimal(new int[] {
																		   10000,
																		   0,
																		   0,
																		   0});
			this.nudNormalWidth.Minimum = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			this.nudNormalWidth.Name = "nudNormalWidth";
			this.nudNormalWidth.Size = new System.Drawing.Size(56, 20);
			this.nudNormalWidth.TabIndex = 11;
			this.nudNormalWidth.Value = new System.Decimal(new int[] {
																		 600,
																		 0,
																		 0,
																		 0});
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(216, 104);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(128, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "Fit medium image into";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(280, 168);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(8, 16);
			this.label6.TabIndex = 17;
			this.label6.Text = "x";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// nudLargeHeight
			// 
			this.nudLargeHeight.Increment = new System.Decimal(new int[] {
																			 10,
																			 0,
																			 0,
																			 0});
			this.nudLargeHeight.Location = new System.Drawing.Point(296, 168);
			this.nudLargeHeight.Maximum = new System.Decimal(new int[] {
																		   10000,
																		   0,
																		   0,
																		   0});
			this.nudLargeHeight.Minimum = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			this.nudLargeHeight.Name = "nudLargeHeight";
			this.nudLargeHeight.Size = new System.Drawing.Size(56, 20);
			this.nudLargeHeight.TabIndex = 16;
			this.nudLargeHeight.Value = new System.Decimal(new int[] {
																		 680,
																		 0,
																		 0,
																		 0});
			// 
			// nudLargeWidth
			// 
			this.nudLargeWidth.Increment = new System.Decimal(new int[] {
																			10,
																			0,
																			0,
																			0});
			this.nudLargeWidth.Location = new System.Drawing.Point(216, 168);
			this.nudLargeWidth.Maximum = new System.Decimal(new int[] {
																		  10000,
																		  0,
																		  0,
																		  0});
			this.nudLargeWidth.Minimum = new System.Decimal(new int[] {
																		  10,
																		  0,
																		  0,
																		  0});
			this.nudLargeWidth.Name = "nudLargeWidth";
			this.nudLargeWidth.Size = new System.Drawing.Size(56, 20);
			this.nudLargeWidth.TabIndex = 15;
			this.nudLargeWidth.Value = new System.Decimal(new int[] {
																		900,
																		0,
																		0,
																		0});
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(216, 152);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(128, 16);
			this.label7.TabIndex = 14;
			this.label7.Text = "Fit large image into";
			// 
			// cbCreateSmallImage
			// 
			this.cbCreateSmallImage.Checked = true;
			this.cbCreateSmallImage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCreateSmallImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbCreateSmallImage.Location = new System.Drawing.Point(368, 72);
			this.cbCreateSmallImage.Name = "cbCreateSmallImage";
			this.cbCreateSmallImage.Size = new System.Drawing.Size(72, 16);
			this.cbCreateSmallImage.TabIndex = 18;
			this.cbCreateSmallImage.Text = "Create";
			// 
			// cbCreateNormalImage
			// 
			this.cbCreateNormalImage.Checked = true;
			this.cbCreateNormalImage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCreateNormalImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbCreateNormalImage.Location = new System.Drawing.Point(368, 120);
			this.cbCreateNormalImage.Name = "cbCreateNormalImage";
			this.cbCreateNormalImage.Size = new System.Drawing.Size(72, 16);
			this.cbCreateNormalImage.TabIndex = 19;
			this.cbCreateNormalImage.Text = "Create";
			// 
			// cbCreateLargeImage
			// 
			this.cbCreateLargeImage.Checked = true;
			this.cbCreateLargeImage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCreateLargeImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbCreateLargeImage.Location = new System.Drawing.Point(368, 168);
			this.cbCreateLargeImage.Name = "cbCreateLargeImage";
			this.cbCreateLargeImage.Size = new System.Drawing.Size(72, 16);
			this.cbCreateLargeImage.TabIndex = 20;
			this.cbCreateLargeImage.Text = "Create";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(216, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 21;
			this.label8.Text = "Quality";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackQuality
			// 
			this.trackQuality.AutoSize = false;
			this.trackQuality.Location = new System.Drawing.Point(280, 200);
			this.trackQuality.Maximum = 100;
			this.trackQuality.Minimum = 10;
			this.trackQuality.Name = "trackQuality";
			this.trackQuality.Size = new System.Drawing.Size(104, 32);
			this.trackQuality.SmallChange = 5;
			this.trackQuality.TabIndex = 22;
			this.trackQuality.TickFrequency = 5;
			this.trackQuality.Value = 80;
			this.trackQuality.Scroll += new System.EventHandler(this.trackQuality_Scroll);
			// 
			// chkConvertLowerCase
			// 
			this.chkConvertLowerCase.Checked = true;
			this.chkConvertLowerCase.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkConvertLowerCase.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkConvertLowerCase.Location = new System.Drawing.Point(8, 216);
			this.chkConvertLowerCase.Name = "chkConvertLowerCase";
			this.chkConvertLowerCase.Size = new System.Drawing.Size(136, 16);
			this.chkConvertLowerCase.TabIndex = 23;
			this.chkConvertLowerCase.Text = "Convert to lower case";
			// 
			// chkReplaceWithUnderscore
			// 
			this.chkReplaceWithUnderscore.Checked = true;
			this.chkReplaceWithUnderscore.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkReplaceWithUnderscore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkReplaceWithUnderscore.Location = new System.Drawing.Point(8, 240);
			this.chkReplaceWithUnderscore.Name = "chkReplaceWithUnderscore";
			this.chkReplaceWithUnderscore.Size = new System.Drawing.Size(192, 16);
			this.chkReplaceWithUnderscore.TabIndex = 24;
			this.chkReplaceWithUnderscore.Text = "Replace spaces with underscores";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label9.Location = new System.Drawing.Point(264, 232);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(48, 16);
			this.label9.TabIndex = 25;
			this.label9.Text = "smaller file";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label10.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label10.Location = new System.Drawing.Point(352, 232);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(64, 16);
			this.label10.TabIndex = 26;
			this.label10.Text = "higher quality";
			// 
			// progressImporting
			// 
			this.progressImporting.Location = new System.Drawing.Point(80, 264);
			this.progressImporting.Name = "progressImporting";
			this.progressImporting.Size = new System.Drawing.Size(120, 16);
			this.progressImporting.TabIndex = 27;
			this.progressImporting.Visible = false;
			// 
			// lblImporting
			// 
			this.lblImporting.Location = new System.Drawing.Point(8, 264);
			this.lblImporting.Name = "lblImporting";
			this.lblImporting.Size = new System.Drawing.Size(64, 16);
			this.lblImporting.TabIndex = 28;
			this.lblImporting.Text = "Importing";
			this.lblImporting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblImporting.Visible = false;
			// 
			// lblQuality
			// 
			this.lblQuality.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblQuality.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblQuality.Location = new System.Drawing.Point(384, 208);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(24, 16);
			this.lblQuality.TabIndex = 29;
			this.lblQuality.Text = "80";
			// 
			// ImportPicturesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(434, 288);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.lblImporting);
			this.Controls.Add(this.progressImporting);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.chkReplaceWithUnderscore);
			this.Controls.Add(this.chkConvertLowerCase);
			this.Controls.Add(this.trackQuality);
			this.Controls.Add(this.cbCreateNormalImage);
			this.Controls.Add(this.cbCreateSmallImage);
			this.Controls.Add(this.tbDestinationFolder);
			this.Controls.Add(this.cbCreateLargeImage);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.nudLargeHeight);
			this.Controls.Add(this.nudLargeWidth);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.nudNormalHeight);
			this.Controls.Add(this.nudNormalWidth);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.nudSmallHeight);
			this.Controls.Add(this.nudSmallWidth);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lvFiles);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnImport);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImportPicturesForm";
			this.ShowInTaskbar = false;
			this.Text = "   Import pictures";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportPicturesForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.nudSmallWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudSmallHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNormalHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNormalWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLargeHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudLargeWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackQuality)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Hidden until Import is clicked; Importing sets its Value as a percentage of files done.
		/// </summary>
		private System.Windows.Forms.ProgressBar progressImporting;
		private System.Windows.Forms.Label lblImporting;
		private System.Windows.Forms.Label lblQuality;

		// True if importing is started
		private bool importing = false;

		// True if importing is cancelled
		private bool importingCancelled = false;

		/// <summary>
		/// Before an import starts this closes the dialog; during one it only raises the flag,
		/// which the worker reads after the current file is finished.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if (importing == false)
				this.Close();
			else
				importingCancelled = true;
		}

		/// <summary>
		/// During the import the window's X cancels as the Cancel button does, so the form stays
		/// until the worker loop closes it.
		/// </summary>
		private void ImportPicturesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (importing)
			{
				importingCancelled = true;
				// Importing clears the flag before calling Close, so this later close is allowed.
				e.Cancel = true;
			}
		}

		// the main work function for the importing (in a separated thread)
		public void Importing()
		{
			// get the destination image path
			string exposeFolder = Preferences.Preference("ExposeFolder");
			string destFolder = tbDestinationFolder.Text;
			// Example: ExposeFolder "C:\site" and folder "trip" give "C:\site\img\trip"; an empty
			// folder gives "C:\site\img".
			string destImagePath = exposeFolder + @"\img" + (destFolder == "" ? "" : @"\" + destFolder);

			// create the folder for images if necessary
			DirectoryInfo dInfo = new DirectoryInfo(destImagePath);
			// Passed unchanged to ImageProc for every copy.
			UInt32 quality = (UInt32)trackQuality.Value;
			if (!dInfo.Exists)
				dInfo.Create();

			// settings for small image
			UInt32 smallWidth = Decimal.ToUInt32(nudSmallWidth.Value);
			// Each pair is the box that copy is fitted into, read once before the loop so every
			// file uses the same sizes.
			UInt32 smallHeight = Decimal.ToUInt32(nudSmallHeight.Value);

			// settings for normal image
			UInt32 mediumWidth = Decimal.ToUInt32(nudNormalWidth.Value);
			UInt32 mediumHeight = Decimal.ToUInt32(nudNormalHeight.Value);

			// settings for large image
			UInt32 largeWidth = Decimal.ToUInt32(nudLargeWidth.Value);
			UInt32 largeHeight = Decimal.ToUInt32(nudLargeHeight.Value);
			
			// the path for photo url in Expose XML file
			string imgURLPath = destFolder == "" ? "" : destFolder + @"\";
			
			int progress = 0;
			// resize and save each file
			foreach (string src in files)
			{
				// get the file name
				string fileName = PathString.fileFromPath(src);
				// The untouched name becomes the title. Example: "My Trip.JPG" becomes "my
				// trip.jpg", then "my_trip.jpg", and after the extension is stripped "my_trip". A
				// name with no dot makes LastIndexOf return -1, and Substring then throws.
				string origFileName = fileName;

				// check the check boxed for whether to convert to lower case
				if (chkConvertLowerCase.Checked)
					fileName = fileName.ToLower();
				
				// check the check boxed for whether to convert blanks to underscore
				if (chkReplaceWithUnderscore.Checked)
					fileName = fileName.Replace(" ", "_");

				// strip off the extension
				fileName = fileName.Substring(0, fileName.LastIndexOf("."));

				// resize the image
				ImageProc.resizeImageAndSaveThreeCopies(
					src, cbCreateSmallImage.Checked ? 
					destImagePath + @"\_sm_" + fileName + ".jpg" : null, 
					smallWidth, smallHeight, 
					cbCreateNormalImage.Checked ? 
					destImagePath + @"\" + fileName + ".jpg" : null, 
					mediumWidth, mediumHeight,
					cbCreateLargeImage.Checked ? 
					destImagePath + @"\_lg_" + fileName + ".jpg" : null, 
					largeWidth, largeHeight, 
					quality);

				// add to the main window album if we added the small image
				if (cbCreateSmallImage.Checked)
				{
					// new photo which is automatically added in main form
					Photo newPhoto = new Photo();
					// use the original file name for the title
					newPhoto.title = origFileName.Substring(0, origFileName.LastIndexOf("."));
					// Relative to the img folder and pointing at the medium name without the _sm_
					// or _lg_ prefix, e.g. "trip\my_trip.jpg".
					newPhoto.imagefile = imgURLPath + fileName + ".jpg";
					// now really add it to the album, on the main window's thread
					this.Invoke((MethodInvoker)delegate { MainForm.mainForm.AddPhotoToSelectedAlbum(newPhoto); });
				}

				// update progress
				progress++;
				// Float division, then truncation: after 1 of 3 files the bar shows 33, after 3 of
				// 4 it shows 75.
				this.Invoke((MethodInvoker)delegate { progressImporting.Value = (int)((float)progress * 100 / files.Length); });

				// Checked only after the file is written and added, so a cancel keeps every file
				// finished so far.
				if (importingCancelled == true)
					break;
			}
			
			// done, close the form on its own thread
			this.Invoke((MethodInvoker)delegate { importing = false; this.Close(); });
		}
			
		/// <summary>
		/// Disabling the button means a second click cannot start another worker over the same
		/// files.
		/// </summary>
		private void btnImport_Click(object sender, System.EventArgs e)
		{
			// disable the import button
			btnImport.Enabled = false;

			// start the progress
			progressImporting.Visible = true;
			lblImporting.Visible = true;

			// start a separate thread to do the importing
			Thread thd = new Thread(new ThreadStart(this.Importing));
			// A background thread does not keep the process running if the application exits
			// mid-import.
			thd.IsBackground = true;
			// The worker's final Invoke has to wait for the form's thread, which is still running
			// this handler. So importing is always true, and the preferences are saved, before the
			// worker's closing delegate runs.
			thd.Start();

			// save the settings for future use
			UInt32 smallWidth = Decimal.ToUInt32(nudSmallWidth.Value);
			UInt32 smallHeight = Decimal.ToUInt32(nudSmallHeight.Value);
			UInt32 mediumWidth = Decimal.ToUInt32(nudNormalWidth.Value);
			UInt32 mediumHeight = Decimal.ToUInt32(nudNormalHeight.Value);
			UInt32 largeWidth = Decimal.ToUInt32(nudLargeWidth.Value);
			UInt32 largeHeight = Decimal.ToUInt32(nudLargeHeight.Value);

			// Written under the same keys the constructor reads back; the Medium keys take the
			// nudNormal values.
			Preferences.SetPreference("ImportSmallWidth", smallWidth.ToString());
			Preferences.SetPreference("ImportSmallHeight", smallHeight.ToString());
			Preferences.SetPreference("ImportMediumWidth", mediumWidth.ToString());
			Preferences.SetPreference("ImportMediumHeight", mediumHeight.ToString());
			Preferences.SetPreference("ImportLargeWidth", largeWidth.ToString());
			Preferences.SetPreference("ImportLargeHeight", largeHeight.ToString());

			Preferences.SetPreference("ImportCreateSmallImage", cbCreateSmallImage.Checked.ToString());
			Preferences.SetPreference("ImportCreateMediumImage", cbCreateNormalImage.Checked.ToString());
			Preferences.SetPreference("ImportCreateLargeImage", cbCreateLargeImage.Checked.ToString());

			Preferences.SetPreference("ImportImageQuality", trackQuality.Value.ToString());

			Preferences.SetPreference("ImportConvertToLowerCase", chkConvertLowerCase.Checked.ToString());
			Preferences.SetPreference("ImportReplaceSpacesWithUnderscore", chkReplaceWithUnderscore.Checked.ToString());

			// set the importing flag
			importing = true;
		}

		// update the image list after it's been set
		private void UpdateFileList()
		{
			// Clearing first makes a new Files assignment replace the list rather than add to it.
			lvFiles.Items.Clear();
			foreach (string src in files)
			{
				string fileName = PathString.fileFromPath(src);
				lvFiles.Items.Add(new ListViewItem(fileName));
			}
		}

		// array of source files
		public string [] Files
		{
			// Clone gives the form its own array, so later changes to the caller's array do not
			// change which files are imported.
			set
			{
				// copy the file list
				files = (string[])value.Clone();
				// Paths from Mono's dialogs and drops use slashes; the import splits on backslashes.
				for (int i = 0; i < files.Length; i++)
					files[i] = PathString.convertFromUnixPath(files[i]);

				// update the list view so the user can see it
				UpdateFileList();
			}
		}

		private void trackQuality_Scroll(object sender, System.EventArgs e)
		{
			// Same formatting as in the constructor, so the number beside the bar matches its
			// value as it moves.
			lblQuality.Text = trackQuality.Value.ToString();
		}		
	}
}
