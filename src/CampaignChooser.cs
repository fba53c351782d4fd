using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Arkanoid
{
	/// <summary>
	/// Lets the player pick the campaign to play. The campaigns are the XML files in
	/// Globals.CampaignsBasePath; the caller reads the chosen name from cbCampaigns.SelectedItem
	/// after OK and appends ".xml" itself.
	/// </summary>
	public class CampaignChooser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCampaign;
		/// <summary>
		/// Holds the campaign names (file names without ".xml"). Public, because the main window
		/// reads the selection after the dialog is closed.
		/// </summary>
		public System.Windows.Forms.ComboBox cbCampaigns;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CampaignChooser()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCampaign = new System.Windows.Forms.Label();
			this.cbCampaigns = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCampaign
			// 
			this.lblCampaign.Location = new System.Drawing.Point(16, 19);
			this.lblCampaign.Name = "lblCampaign";
			this.lblCampaign.Size = new System.Drawing.Size(64, 20);
			this.lblCampaign.TabIndex = 0;
			this.lblCampaign.Text = "Campaign";
			// 
			// cbCampaigns
			// 
			this.cbCampaigns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCampaigns.Location = new System.Drawing.Point(88, 16);
			this.cbCampaigns.Name = "cbCampaigns";
			this.cbCampaigns.Size = new System.Drawing.Size(176, 21);
			this.cbCampaigns.Sorted = true;
			this.cbCampaigns.TabIndex = 1;
			this.cbCampaigns.SelectedIndexChanged += new System.EventHandler(this.cbCampaigns_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(56, 56);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(152, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// CampaignChooser
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(282, 96);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cbCampaigns);
			this.Controls.Add(this.lblCampaign);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CampaignChooser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose Campaign";
			this.Load += new System.EventHandler(this.CampaignChooser_Load);
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		private void CampaignChooser_Load(object sender, System.EventArgs e)
		{
			// Campaign.Name is the file name without ".xml", so the names are taken from the file
			// names directly and no campaign has to be decrypted just to be listed.
			foreach(string file in Directory.GetFiles(Globals.CampaignsBasePath, "*.xml"))
			{
				cbCampaigns.Items.Add(Path.GetFileNameWithoutExtension(file));
			}

			// Selecting raises SelectedIndexChanged, which enables OK.
			if(cbCampaigns.Items.Count > 0)
				cbCampaigns.SelectedIndex = 0;
		} // CampaignChooser_Load

		private void cbCampaigns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = (cbCampaigns.SelectedIndex >= 0);
		} // cbCampaigns_SelectedIndexChanged
	} // CampaignChooser
} // Arkanoid
