/*
 * Edits a campaign as an ordered list of level file names: the left list shows the level files on
 * disk, the right list is the campaign, and Add, Remove, Up and Down change only that right list.
 * The list is copied into mCampaign.levelNames only by SaveCampaign, which then writes the file
 * and sets mHasFile. Submitting needs mHasFile, saves again, reloads the campaign from disk, and
 * sends its name, version, level names, file bytes and hash to the campaign web service, reporting
 * each answer in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Arkanoid
{
	/// <summary>
	/// Puts levels of Globals.LevelsBasePath in order into a Campaign, saves it to
	/// Globals.CampaignsBasePath and submits it to the campaign server.
	/// The campaign stores bare level file names ("level1.xml"), see Campaign's indexer.
	/// </summary>
	public class CampaignBuilder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemCampaign;
		private System.Windows.Forms.MenuItem menuItemCampaignNew;
		private System.Windows.Forms.MenuItem menuItemCampaignOpen;
		private System.Windows.Forms.MenuItem menuItemCampaignSaveAs;
		private System.Windows.Forms.MenuItem menuItemSep1;
		private System.Windows.Forms.MenuItem menuItemCampaignSubmit;
		private System.Windows.Forms.MenuItem menuItemSep2;
		private System.Windows.Forms.MenuItem menuItemCampaignExit;
		private System.Windows.Forms.Label lblLevels;
		private System.Windows.Forms.ListBox lbLevels;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Label lblCampaignLevels;
		private System.Windows.Forms.ListBox lbCampaignLevels;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.OpenFileDialog openCampaignDialog;
		private System.Windows.Forms.SaveFileDialog saveCampaignDialog;

		/// <summary>
		/// The campaign being edited. Its levelNames are only brought up to date with
		/// lbCampaignLevels when it is saved.
		/// </summary>
		private Campaign mCampaign;
		/// <summary>
		/// True once mCampaign.filename names a file that was opened or saved here; a new
		/// campaign has to be saved before it can be submitted.
		/// </summary>
		private bool mHasFile = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CampaignBuilder()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both dialogs open in the campaigns folder, the same folder CampaignChooser lists
			// campaigns from.
			this.openCampaignDialog.InitialDirectory = Globals.CampaignsBasePath;
			this.saveCampaignDialog.InitialDirectory = Globals.CampaignsBasePath;

			// The form always holds a campaign, so ShowCampaign and SaveCampaign never see null.
			mCampaign = new Campaign();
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemCampaign = new System.Windows.Forms.MenuItem();
			this.menuItemCampaignNew = new System.Windows.Forms.MenuItem();
			this.menuItemCampaignOpen = new System.Windows.Forms.MenuItem();
			this.menuItemCampaignSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItemSep1 = new System.Windows.Forms.MenuItem();
			this.menuItemCampaignSubmit = new System.Windows.Forms.MenuItem();
			this.menuItemSep2 = new System.Windows.Forms.MenuItem();
			this.menuItemCampaignExit = new System.Windows.Forms.MenuItem();
			this.lblLevels = new System.Windows.Forms.Label();
			this.lbLevels = new System.Windows.Forms.ListBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lblCampaignLevels = new System.Windows.Forms.Label();
			this.lbCampaignLevels = new System.Windows.Forms.ListBox();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.openCampaignDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveCampaignDialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemCampaign});
			// 
			// menuItemCampaign
			// 
			this.menuItemCampaign.Index = 0;
			this.menuItemCampaign.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemCampaignNew,
																							 this.menuItemCampaignOpen,
																							 this.menuItemCampaignSaveAs,
																							 this.menuItemSep1,
																							 this.menuItemCampaignSubmit,
																							 this.menuItemSep2,
																							 this.menuItemCampaignExit});
			this.menuItemCampaign.Text = "Campaign";
			// 
			// menuItemCampaignNew
			// 
			this.menuItemCampaignNew.Index = 0;
			this.menuItemCampaignNew.Text = "New";
			this.menuItemCampaignNew.Click += new System.EventHandler(this.menuItemCampaignNew_Click);
			// 
			// menuItemCampaignOpen
			// 
			this.menuItemCampaignOpen.Index = 1;
			this.menuItemCampaignOpen.Text = "Open...";
			this.menuItemCampaignOpen.Click += new System.EventHandler(this.menuItemCampaignOpen_Click);
			// 
			// menuItemCampaignSaveAs
			// 
			this.menuItemCampaignSaveAs.Index = 2;
			this.menuItemCampaignSaveAs.Text = "Save as...";
			this.menuItemCampaignSaveAs.Click += new System.EventHandler(this.menuItemCampaignSaveAs_Click);
			// 
			// menuItemSep1
			// 
			this.menuItemSep1.Index = 3;
			this.menuItemSep1.Text = "-";
			// 
			// menuItemCampaignSubmit
			// 
			this.menuItemCampaignSubmit.Index = 4;
			this.menuItemCampaignSubmit.Text = "Submit Campaign to EvraRel...";
			this.menuItemCampaignSubmit.Click += new System.EventHandler(this.menuItemCampaignSubmit_Click);
			// 
			// menuItemSep2
			// 
			this.menuItemSep2.Index = 5;
			this.menuItemSep2.Text = "-";
			// 
			// menuItemCampaignExit
			// 
			this.menuItemCampaignExit.Index = 6;
			this.menuItemCampaignExit.Text = "Exit";
			this.menuItemCampaignExit.Click += new System.EventHandler(this.menuItemCampaignExit_Click);
			// 
			// lblLevels
			// 
			this.lblLevels.Location = new System.Drawing.Point(8, 8);
			this.lblLevels.Name = "lblLevels";
			this.lblLevels.Size = new System.Drawing.Size(160, 16);
			this.lblLevels.TabIndex = 0;
			this.lblLevels.Text = "Levels";
			// 
			// lbLevels
			// 
			this.lbLevels.Location = new System.Drawing.Point(8, 28);
			this.lbLevels.Name = "lbLevels";
			this.lbLevels.Size = new System.Drawing.Size(160, 225);
			this.lbLevels.Sorted = true;
			this.lbLevels.TabIndex = 1;
			this.lbLevels.DoubleClick += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(176, 96);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(80, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "Add >";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(176, 128);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(80, 23);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "< Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// lblCampaignLevels
			// 
			this.lblCampaignLevels.Location = new System.Drawing.Point(264, 8);
			this.lblCampaignLevels.Name = "lblCampaignLevels";
			this.lblCampaignLevels.Size = new System.Drawing.Size(160, 16);
			this.lblCampaignLevels.TabIndex = 4;
			this.lblCampaignLevels.Text = "Levels of the campaign";
			// 
			// lbCampaignLevels
			// 
			this.lbCampaignLevels.Location = new System.Drawing.Point(264, 28);
			this.lbCampaignLevels.Name = "lbCampaignLevels";
			this.lbCampaignLevels.Size = new System.Drawing.Size(160, 225);
			this.lbCampaignLevels.TabIndex = 5;
			// 
			// btnUp
			// 
			this.btnUp.Location = new System.Drawing.Point(432, 96);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(80, 23);
			this.btnUp.TabIndex = 6;
			this.btnUp.Text = "Up";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Location = new System.Drawing.Point(432, 128);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(80, 23);
			this.btnDown.TabIndex = 7;
			this.btnDown.Text = "Down";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// openCampaignDialog
			// 
			this.openCampaignDialog.DefaultExt = "xml";
			this.openCampaignDialog.Filter = "xml|*.xml|XML|*.XML";
			// 
			// saveCampaignDialog
			// 
			this.saveCampaignDialog.DefaultExt = "xml";
			this.saveCampaignDialog.Filter = "xml|*.xml|XML|*.XML";
			// 
			// CampaignBuilder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 264);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.lbCampaignLevels);
			this.Controls.Add(this.lblCampaignLevels);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lbLevels);
			this.Controls.Add(this.lblLevels);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "CampaignBuilder";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EvraRel Arkanoid Campaignbuilder";
			this.Load += new System.EventHandler(this.CampaignBuilder_Load);
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		private void CampaignBuilder_Load(object sender, System.EventArgs e)
		{
			// Campaigns keep bare file names, so the list shows them the same way.
			foreach(string file in Directory.GetFiles(Globals.LevelsBasePath, "*.xml"))
			{
				// lbLevels is Sorted, so the names appear alphabetically whatever order GetFiles
				// returns.
				lbLevels.Items.Add(Path.GetFileName(file));
			}
			ShowCampaign();
		} // CampaignBuilder_Load

		/// <summary>
		/// Fills lbCampaignLevels from mCampaign.levelNames, in campaign order.
		/// </summary>
		private void ShowCampaign()
		{
			// Cleared first, so calling this again after Open, New or a save shows the campaign
			// once instead of appending it to the old entries.
			lbCampaignLevels.Items.Clear();
			foreach(object levelName in mCampaign.levelNames)
			{
				lbCampaignLevels.Items.Add(levelName.ToString());
			}

			// The title names the campaign only when it is tied to a file.
			if(mHasFile)
				this.Text = "EvraRel Arkanoid Campaignbuilder - " + mCampaign.Name;
			else
				this.Text = "EvraRel Arkanoid Campaignbuilder - new campaign";
		} // ShowCampaign

		/// <summary>
		/// Writes the list into mCampaign and saves it under filename. CampaignVersion is kept as
		/// it was loaded (a new campaign has 1), as the level editor keeps LevelVersion.
		/// </summary>
		/// <returns>false if the file could not be written; the user has been told</returns>
		private bool SaveCampaign(string filename)
		{
			// Cleared before refilling, so the saved order is exactly the list's order; for
			// example a list of a, b saved over a loaded campaign of c gives a, b.
			mCampaign.levelNames.Clear();
			foreach(object levelName in lbCampaignLevels.Items)
			{
				mCampaign.levelNames.Add(levelName.ToString());
			}

			try
			{
				// On failure mHasFile is left as it was, so a campaign that was never saved stays
				// blocked from submitting.
				mCampaign.SaveToFile(filename);
			}
			catch(Exception ex)
			{
				MessageBox.Show("The campaign could not be saved as " + filename + ":\n" + ex.Message, "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			mHasFile = true;
			ShowCampaign();
			return true;
		} // SaveCampaign

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// A level may be added more than once; the campaign then plays it again.
			if(lbLevels.SelectedItem != null)
			{
				// Items.Add appends (this list is not sorted) and returns the new index; selecting
				// it lets Up, Down or Remove act on the new entry at once.
				lbCampaignLevels.SelectedIndex = lbCampaignLevels.Items.Add(lbLevels.SelectedItem);
			}
		} // btnAdd_Click

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			int index = lbCampaignLevels.SelectedIndex;
			if(index >= 0)
			{
				// After removal, with three entries and index 2 removed, Count becomes 2 and
				// Math.Min(2, 1) selects 1; removing the only entry gives Math.Min(0, -1) = -1,
				// which clears the selection.
				lbCampaignLevels.Items.RemoveAt(index);
				// The next level (or the new last one) is selected, so several can be removed in a row.
				lbCampaignLevels.SelectedIndex = Math.Min(index, lbCampaignLevels.Items.Count - 1);
			}
		} // btnRemove_Click

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			int index = lbCampaignLevels.SelectedIndex;
			// index > 0 skips both the first entry, which cannot move up, and -1 for no selection.
			if(index > 0)
			{
				object levelName = lbCampaignLevels.Items[index];
				lbCampaignLevels.Items.RemoveAt(index);
				// The item is removed and reinserted one place earlier, then reselected, so
				// pressing Up repeatedly keeps moving the same level; for example index 2 goes to
				// 1.
				lbCampaignLevels.Items.Insert(index - 1, levelName);
				lbCampaignLevels.SelectedIndex = index - 1;
			}
		} // btnUp_Click

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			int index = lbCampaignLevels.SelectedIndex;
			// Excludes no selection and the last entry, which cannot move down.
			if(index >= 0 && index < lbCampaignLevels.Items.Count - 1)
			{
				object levelName = lbCampaignLevels.Items[index];
				lbCampaignLevels.Items.RemoveAt(index);
				lbCampaignLevels.Items.Insert(index + 1, levelName);
				lbCampaignLevels.SelectedIndex = index + 1;
			}
		} // btnDown_Click

		private void menuItemCampaignNew_Click(object sender, System.EventArgs e)
		{
			// A fresh campaign has no file, so mHasFile false blocks submitting until it is saved.
			mCampaign = new Campaign();
			mHasFile = false;
			ShowCampaign();
		} // menuItemCampaignNew_Click

		private void menuItemCampaignOpen_Click(object sender, System.EventArgs e)
		{
			if(openCampaignDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// mCampaign is replaced only if LoadFromFile returns; on an exception the
					// previous campaign, mHasFile and the lists stay as they were.
					mCampaign = Campaign.LoadFromFile(openCampaignDialog.FileName);
				}
				catch(Exception ex)
				{
					MessageBox.Show("The campaign " + openCampaignDialog.FileName + " could not be read:\n" + ex.Message, "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				mHasFile = true;
				ShowCampaign();
			}
		} // menuItemCampaignOpen_Click

		private void menuItemCampaignSaveAs_Click(object sender, System.EventArgs e)
		{
			if(saveCampaignDialog.ShowDialog() == DialogResult.OK)
			{
				// The confirmation is shown only when SaveCampaign returned true; on failure
				// SaveCampaign has already shown its own error.
				if(SaveCampaign(saveCampaignDialog.FileName))
					MessageBox.Show("Campaign saved as " + mCampaign.filename, "Arkanoid Campaignbuilder");
			}
		} // menuItemCampaignSaveAs_Click

		/// <summary>
		/// Saves the campaign to its file, as the level editor saves a level before submitting it,
		/// then submits that file. The levels must already be on the server.
		/// </summary>
		private void menuItemCampaignSubmit_Click(object sender, System.EventArgs e)
		{
			// The checks run in this order: a file must exist, the list must not be empty, and the
			// save must succeed before anything is sent.
			if(!mHasFile)
			{
				MessageBox.Show("Please save the campaign first (Campaign › Save as...).", "Arkanoid Campaignbuilder");
				return;
			}
			if(lbCampaignLevels.Items.Count == 0)
			{
				MessageBox.Show("The campaign has no levels.", "Arkanoid Campaignbuilder");
				return;
			}
			// Saving to the campaign's own file makes the submitted data match the current list,
			// including edits not yet saved.
			if(!SaveCampaign(mCampaign.filename))
				return;

			// Loaded again, because only LoadFromFile sets MD5Hash, the hash of the file as read.
			mCampaign = Campaign.LoadFromFile(mCampaign.filename);
			// The bytes are read from the file just written and reloaded, so they belong to the
			// same content the reload hashed.
			byte[] xmlData = File.ReadAllBytes(mCampaign.filename);
			// Copied to an array because the service takes it by ref and may replace it.
			object[] levelNames = mCampaign.levelNames.ToArray();

			global::Arkanoid.CampaignWS.ReturnCode result;
			// The old cursor is restored in finally, so it comes back whether the call returns or
			// throws.
			Cursor oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				global::Arkanoid.CampaignWS.CampaignWS campaignWS = new global::Arkanoid.CampaignWS.CampaignWS();
				campaignWS.Timeout = Globals.Config.WebServiceTimeout;
				// On LevelsMissingInCampaign the server sends back the missing levels in levelNames.
				result = campaignWS.SubmitCampaign(mCampaign.Name, mCampaign.CampaignVersion, ref levelNames, xmlData, mCampaign.MD5Hash, "YOUR_HIGHSCORE_SERVICE_KEY", Globals.Config.UserName, Globals.Config.UserPasswordPlain);
			}
			catch(Exception)
			{
				// Every exception from creating or calling the service lands here and ends the
				// submit, so result is never read in that case.
				MessageBox.Show("The campaign server is not reachable. Please try again later.", "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			finally
			{
				this.Cursor = oldCursor;
			}

			switch(result)
			{
				case global::Arkanoid.CampaignWS.ReturnCode.OK:
					MessageBox.Show("Campaign " + mCampaign.Name + " submitted.", "Arkanoid Campaignbuilder");
					break;
				case global::Arkanoid.CampaignWS.ReturnCode.LevelsMissingInCampaign:
					string missing = "";
					// levelNames may come back null, and then the list of missing levels is empty.
					if(levelNames != null)
					{
						foreach(object levelName in levelNames)
						{
							// Each missing level goes on its own indented line.
							missing += "\n    " + levelName;
						}
					}
					MessageBox.Show("These levels of the campaign are not on the server:" + missing + "\n\nPlease submit them from the level editor first (EvraRel › Submit Level to EvraRel...).", "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				case global::Arkanoid.CampaignWS.ReturnCode.LevelFromOtherUserExists:
					MessageBox.Show("Another player has already submitted a campaign named " + mCampaign.Name + ". Please save it under another name.", "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				default:
					MessageBox.Show("The campaign was not submitted: the server answered " + result.ToString() + ".", "Arkanoid Campaignbuilder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
			}
		} // menuItemCampaignSubmit_Click

		private void menuItemCampaignExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		} // menuItemCampaignExit_Click
	} // CampaignBuilder
} // Arkanoid
