/*
 * Modal dialog shown after a game ends: it displays the points, the campaign name and the player,
 * and on Submit sends the score through the highscore proxy in a blocking call. The constructor
 * stores points and campaign, Load fills the labels from them and from the global config, and the
 * click handler reads the same config for the name and the plain password. When the call throws,
 * the button is re-enabled so the player can retry. Any answered ReturnCode leaves the button
 * disabled and changes only the result text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Arkanoid
{
	/// <summary>
	/// Shown when a game is over: offers to submit the points reached in a campaign to the global
	/// highscore, under the player set in Settings › Set User.
	/// </summary>
	public class SubmitScore : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPointsCaption;
		private System.Windows.Forms.Label lblPoints;
		private System.Windows.Forms.Label lblCampaignCaption;
		private System.Windows.Forms.Label lblCampaign;
		private System.Windows.Forms.Label lblPlayerCaption;
		private System.Windows.Forms.Label lblPlayer;
		private System.Windows.Forms.Label lblHint;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Button btnSubmit;
		private System.Windows.Forms.Button btnClose;

		private int mPoints;
		private Campaign mCampaign;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <param name="points">The points of the finished game</param>
		/// <param name="campaign">The campaign that was played; its MD5Hash (set when it was loaded) goes to the server</param>
		public SubmitScore(int points, Campaign campaign)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Kept in fields because Load and the click handler run later and read them; Name,
			// CampaignVersion and MD5Hash are read from the campaign at submit time.
			mPoints = points;
			mCampaign = campaign;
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
			this.lblPointsCaption = new System.Windows.Forms.Label();
			this.lblPoints = new System.Windows.Forms.Label();
			this.lblCampaignCaption = new System.Windows.Forms.Label();
			this.lblCampaign = new System.Windows.Forms.Label();
			this.lblPlayerCaption = new System.Windows.Forms.Label();
			this.lblPlayer = new System.Windows.Forms.Label();
			this.lblHint = new System.Windows.Forms.Label();
			this.lblResult = new System.Windows.Forms.Label();
			this.btnSubmit = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPointsCaption
			// 
			this.lblPointsCaption.Location = new System.Drawing.Point(16, 16);
			this.lblPointsCaption.Name = "lblPointsCaption";
			this.lblPointsCaption.Size = new System.Drawing.Size(72, 16);
			this.lblPointsCaption.TabIndex = 0;
			this.lblPointsCaption.Text = "Points";
			// 
			// lblPoints
			// 
			this.lblPoints.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblPoints.Location = new System.Drawing.Point(96, 16);
			this.lblPoints.Name = "lblPoints";
			this.lblPoints.Size = new System.Drawing.Size(184, 16);
			this.lblPoints.TabIndex = 1;
			// 
			// lblCampaignCaption
			// 
			this.lblCampaignCaption.Location = new System.Drawing.Point(16, 40);
			this.lblCampaignCaption.Name = "lblCampaignCaption";
			this.lblCampaignCaption.Size = new System.Drawing.Size(72, 16);
			this.lblCampaignCaption.TabIndex = 2;
			this.lblCampaignCaption.Text = "Campaign";
			// 
			// lblCampaign
			// 
			this.lblCampaign.Location = new System.Drawing.Point(96, 40);
			this.lblCampaign.Name = "lblCampaign";
			this.lblCampaign.Size = new System.Drawing.Size(184, 16);
			this.lblCampaign.TabIndex = 3;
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
			this.lblResult.Text = "Submit your score to the global highscore?";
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
			// SubmitScore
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
			this.Controls.Add(this.lblCampaign);
			this.Controls.Add(this.lblCampaignCaption);
			this.Controls.Add(this.lblPoints);
			this.Controls.Add(this.lblPointsCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SubmitScore";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Game Over - Submit Score";
			this.Load += new System.EventHandler(this.SubmitScore_Load);
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		/// <summary>
		/// Runs before the form is first shown; the player label shows the config value at that
		/// moment, while the submit reads the config again at click time.
		/// </summary>
		private void SubmitScore_Load(object sender, System.EventArgs e)
		{
			lblPoints.Text = mPoints.ToString();
			lblCampaign.Text = mCampaign.Name;
			lblPlayer.Text = Globals.Config.UserName;
		} // SubmitScore_Load

		/// <summary>
		/// Sends the score synchronously; the form waits for the answer, at most
		/// Globals.Config.WebServiceTimeout milliseconds.
		/// </summary>
		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			Cursor oldCursor = this.Cursor;
			// Disabled first, so a second click or Enter (the AcceptButton) cannot start another
			// request while this one blocks.
			btnSubmit.Enabled = false;
			lblResult.Text = "Connecting to Global Highscore, please wait ...";
			// Refresh paints the label now; the blocking call below would otherwise keep the
			// message loop from painting it before the answer.
			lblResult.Refresh();
			this.Cursor = Cursors.WaitCursor;

			global::Arkanoid.HighscoreWS.ReturnCode result;
			try
			{
				global::Arkanoid.HighscoreWS.HighscoreWS highscoreWS = new global::Arkanoid.HighscoreWS.HighscoreWS();
				highscoreWS.Timeout = Globals.Config.WebServiceTimeout;
				result = highscoreWS.SubmitScore(mCampaign.Name, mCampaign.CampaignVersion, mCampaign.MD5Hash, mPoints, "YOUR_HIGHSCORE_SERVICE_KEY", Globals.Config.UserName, Globals.Config.UserPasswordPlain);
			}
			catch(Exception)
			{
				// Every exception lands here, whether timeout, network error or SOAP fault; the
				// finally still restores the cursor when the return runs.
				lblResult.Text = "The highscore server is not reachable. Please try again later.";
				btnSubmit.Enabled = true;
				return;
			}
			finally
			{
				this.Cursor = oldCursor;
			}

			switch(result)
			{
				case global::Arkanoid.HighscoreWS.ReturnCode.OK:
					lblResult.Text = "Score submitted.";
					break;
				case global::Arkanoid.HighscoreWS.ReturnCode.NewScoreTooLow:
					lblResult.Text = "Not submitted: the score is too low (NewScoreTooLow).";
					break;
				case global::Arkanoid.HighscoreWS.ReturnCode.UnknownCampaign:
					lblResult.Text = "This campaign is not listed on the server!";
					break;
				case global::Arkanoid.HighscoreWS.ReturnCode.OldVersion:
					lblResult.Text = "Your version of this campaign is outdated! Please update it (Game › Synchronize Levels), to submit scores!";
					break;
				case global::Arkanoid.HighscoreWS.ReturnCode.UnknownUser:
				case global::Arkanoid.HighscoreWS.ReturnCode.InvalidUserPassword:
					lblResult.Text = "Not submitted: " + result.ToString() + ". Check player and password under Settings › Set User.";
					break;
				default:
					lblResult.Text = "Not submitted: the server answered " + result.ToString() + ".";
					break;
			}
		} // btnSubmit_Click
	} // SubmitScore
} // Arkanoid
