using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Arkanoid
{
	/// <summary>
	/// Submits a saved level file to the level server under the player set in
	/// Settings › Set User. Opened by the level editor right after it saved the level.
	/// </summary>
	public class SubmitLevel : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblNameCaption;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersionCaption;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblPlayerCaption;
		private System.Windows.Forms.Label lblPlayer;
		private System.Windows.Forms.Label lblHint;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Button btnSubmit;
		private System.Windows.Forms.Button btnClose;

		private string mLevelFilename;
		/// <summary>
		/// Loaded in SubmitLevel_Load; its MD5Hash is the hash of the file as read.
		/// </summary>
		private Level mLevel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <param name="levelFilename">Full path of the saved level file; the level's name is the file name without ".xml"</param>
		public SubmitLevel(string levelFilename)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mLevelFilename = levelFilename;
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
			this.lblNameCaption = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersionCaption = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblPlayerCaption = new System.Windows.Forms.Label();
			this.lblPlayer = new System.Windows.Forms.Label();
			this.lblHint = new System.Windows.Forms.Label();
			this.lblResult = new System.Windows.Forms.Label();
			this.btnSubmit = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblNameCaption
			// 
			this.lblNameCaption.Location = new System.Drawing.Point(16, 16);
			this.lblNameCaption.Name = "lblNameCaption";
			this.lblNameCaption.Size = new System.Drawing.Size(72, 16);
			this.lblNameCaption.TabIndex = 0;
			this.lblNameCaption.Text = "Level";
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(96, 16);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(184, 16);
			this.lblName.TabIndex = 1;
			// 
			// lblVersionCaption
			// 
			this.lblVersionCaption.Location = new System.Drawing.Point(16, 40);
			this.lblVersionCaption.Name = "lblVersionCaption";
			this.lblVersionCaption.Size = new System.Drawing.Size(72, 16);
			this.lblVersionCaption.TabIndex = 2;
			this.lblVersionCaption.Text = "Version";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(96, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(184, 16);
			this.lblVersion.TabIndex = 3;
			// 
			// lblPlayerCaption
			// 
			this.lblPlayerCaption.Location = new System.Drawing.Point(16, 64);
			this.lblPlayerCaption.Name = "lblPlayerCaption";
			this.lblPlayerCaption.Size = new System.Drawing.Size(72, 16);
			this.lblPlayerCaption.TabIndex = 4;
			this.lblPlayerCaption.Text = "Player";
			// 
			// lblPlayer
			// 
			this.lblPlayer.Location = new System.Drawing.Point(96, 64);
			this.lblPlayer.Name = "lblPlayer";
			this.lblPlayer.Size = new System.Drawing.Size(184, 16);
			this.lblPlayer.TabIndex = 5;
			// 
			// lblHint
			// 
			this.lblHint.Location = new System.Drawing.Point(16, 88);
			this.lblHint.Name = "lblHint";
			this.lblHint.Size = new System.Drawing.Size(264, 28);
			this.lblHint.TabIndex = 6;
			this.lblHint.Text = "The player name and password are set under Settings › Set User.";
			// 
			// lblResult
			// 
			this.lblResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblResult.Location = new System.Drawing.Point(16, 124);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(264, 44);
			this.lblResult.TabIndex = 7;
			this.lblResult.Text = "Submit this level to EvraRel?";
			// 
			// btnSubmit
			// 
			this.btnSubmit.Location = new System.Drawing.Point(64, 180);
			this.btnSubmit.Name = "btnSubmit";
			this.btnSubmit.TabIndex = 8;
			this.btnSubmit.Text = "Submit";
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(160, 180);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 9;
			this.btnClose.Text = "Close";
			// 
			// SubmitLevel
			// 
			this.AcceptButton = this.btnSubmit;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(298, 216);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnSubmit);
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.lblHint);
			this.Controls.Add(this.lblPlayer);
			this.Controls.Add(this.lblPlayerCaption);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblVersionCaption);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblNameCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SubmitLevel";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Submit Level to EvraRel";
			this.Load += new System.EventHandler(this.SubmitLevel_Load);
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		private void SubmitLevel_Load(object sender, System.EventArgs e)
		{
			lblName.Text = Path.GetFileNameWithoutExtension(mLevelFilename);
			lblPlayer.Text = Globals.Config.UserName;

			try
			{
				mLevel = Level.LoadFromFile(mLevelFilename);
				lblVersion.Text = mLevel.LevelVersion.ToString();
			}
			catch(Exception ex)
			{
				// Nothing to submit; the form stays open to show why.
				lblResult.Text = "The level could not be read: " + ex.Message;
				btnSubmit.Enabled = false;
			}
		} // SubmitLevel_Load

		/// <summary>
		/// Sends the level file synchronously; the form waits for the answer, at most
		/// Globals.Config.WebServiceTimeout milliseconds.
		/// </summary>
		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			Cursor oldCursor = this.Cursor;
			btnSubmit.Enabled = false;
			lblResult.Text = "Connecting to EvraRel, please wait ...";
			lblResult.Refresh();
			this.Cursor = Cursors.WaitCursor;

			global::Arkanoid.LevelWS.ReturnCode result;
			try
			{
				// The bytes are those the MD5 was computed from, because the file was read in
				// SubmitLevel_Load and nothing writes it while this modal form is open.
				byte[] xmlData = File.ReadAllBytes(mLevelFilename);

				global::Arkanoid.LevelWS.LevelWS levelWS = new global::Arkanoid.LevelWS.LevelWS();
				levelWS.Timeout = Globals.Config.WebServiceTimeout;
				result = levelWS.SubmitLevel(Path.GetFileNameWithoutExtension(mLevelFilename), mLevel.LevelVersion, xmlData, mLevel.MD5Hash, "YOUR_HIGHSCORE_SERVICE_KEY", Globals.Config.UserName, Globals.Config.UserPasswordPlain);
			}
			catch(Exception)
			{
				lblResult.Text = "The level server is not reachable. Please try again later.";
				btnSubmit.Enabled = true;
				return;
			}
			finally
			{
				this.Cursor = oldCursor;
			}

			switch(result)
			{
				case global::Arkanoid.LevelWS.ReturnCode.OK:
					lblResult.Text = "Level submitted.";
					break;
				case global::Arkanoid.LevelWS.ReturnCode.LevelFromOtherUserExists:
					lblResult.Text = "Another player has already submitted a level with this name. Please save it under another name.";
					break;
				case global::Arkanoid.LevelWS.ReturnCode.OldVersion:
					lblResult.Text = "The server has a newer version of this level (OldVersion).";
					break;
				case global::Arkanoid.LevelWS.ReturnCode.UnknownUser:
				case global::Arkanoid.LevelWS.ReturnCode.InvalidUserPassword:
					lblResult.Text = "Not submitted: " + result.ToString() + ". Check player and password under Settings › Set User.";
					break;
				default:
					lblResult.Text = "Not submitted: the server answered " + result.ToString() + ".";
					break;
			}
		} // btnSubmit_Click
	} // SubmitLevel
} // Arkanoid
