/*
 * Dialog for editing the player name and password held in Globals.Config. The Load handler fills
 * both boxes from the config, and OK (or Enter, as the accept button) copies them back and saves
 * before the OK result closes the form. Cancel or Escape closes it without writing anything.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Arkanoid
{
	public class SetUser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbxPassword;
		private System.Windows.Forms.TextBox tbxPlayer;
		private System.Windows.Forms.Label lblPlayer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public SetUser()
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
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbxPassword = new System.Windows.Forms.TextBox();
            this.tbxPlayer = new System.Windows.Forms.TextBox();
            this.lblPlayer = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(16, 50);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(80, 20);
            this.lblPassword.TabIndex = 7;
            this.lblPassword.Text = "Password";
            // 
            // tbxPassword
            // 
            this.tbxPassword.Location = new System.Drawing.Point(104, 48);
            this.tbxPassword.Name = "tbxPassword";
            this.tbxPassword.PasswordChar = '*';
            this.tbxPassword.TabIndex = 6;
            this.tbxPassword.Text = "";
            // 
            // tbxPlayer
            // 
            this.tbxPlayer.Location = new System.Drawing.Point(104, 14);
            this.tbxPlayer.Name = "tbxPlayer";
            this.tbxPlayer.TabIndex = 5;
            this.tbxPlayer.Text = "";
            // 
            // lblPlayer
            // 
            this.lblPlayer.Location = new System.Drawing.Point(16, 16);
            this.lblPlayer.Name = "lblPlayer";
            this.lblPlayer.Size = new System.Drawing.Size(80, 20);
            this.lblPlayer.TabIndex = 4;
            this.lblPlayer.Text = "PlayerName";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(24, 88);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(128, 88);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            // 
            // SetUser
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(226, 128);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.tbxPassword);
            this.Controls.Add(this.tbxPlayer);
            this.Controls.Add(this.lblPlayer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SetUser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set User";
            this.Load += new System.EventHandler(this.SetUser_Load);
            this.ResumeLayout(false);

        } // InitializeComponent

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Globals.Config.UserName = tbxPlayer.Text;
			Globals.Config.UserPasswordPlain = tbxPassword.Text;
			// Save comes after both fields are set, so one write stores the pair.
			Globals.Config.Save();
		} // btnOK_Click

		private void SetUser_Load(object sender, System.EventArgs e)
		{
            // Load fires before the dialog is first shown, so the boxes open with the last saved
            // values.
            tbxPlayer.Text = Globals.Config.UserName;
            tbxPassword.Text = Globals.Config.UserPasswordPlain;
		} // SetUser_Load
		#endregion
	} // SetUser
} // Arkanoid
