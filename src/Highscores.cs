/*
 * Shows the global highscores of one campaign at a time in a read-only grid. When the form is
 * shown, each campaign XML file is loaded to fill the combo box and a name-to-version table, and
 * one entry is selected. Each selection clears the table, disables the combo box and starts a
 * worker thread that queries the highscore web service. The worker changes controls only through
 * Invoke, passing label state in the text and visible fields, and ends with DataGatheringComplete,
 * which re-enables the combo box.
 */
using System;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace Arkanoid
{
	public class Highscores : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelCampaign;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelHighscores;
		private System.Windows.Forms.DataGrid dgHighscores;
		private System.Windows.Forms.Label lblCampaign;
		private System.Windows.Forms.ComboBox cbCampaigns;

		private DataGridTableStyle HighscoreStyle;
		private DataGridTextBoxColumn PlayerStyle;
		private DataGridTextBoxColumn ScoreStyle;
		private DataGridTextBoxColumn DateStyle;
		private DataGridTextBoxColumn RankStyle;
		private System.Windows.Forms.Label lblConnecting;
				
		private System.Data.DataTable ScoreTable;
		private Hashtable campaignVersions;
		private Cursor RememberedCursor;
		string mCampaignToSelect = "";

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Highscores()
		{
			InitializeComponent();
		}

		public Highscores(string campaignToSelect)
		{
			InitializeComponent();

			mCampaignToSelect = campaignToSelect;
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Vom Windows Form Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Highscores));
			this.panelCampaign = new System.Windows.Forms.Panel();
			this.cbCampaigns = new System.Windows.Forms.ComboBox();
			this.lblCampaign = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelHighscores = new System.Windows.Forms.Panel();
			this.dgHighscores = new System.Windows.Forms.DataGrid();
			this.HighscoreStyle = new System.Windows.Forms.DataGridTableStyle();
			this.RankStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.PlayerStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.ScoreStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.DateStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.lblConnecting = new System.Windows.Forms.Label();
			this.panelCampaign.SuspendLayout();
			this.panelHighscores.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgHighscores)).BeginInit();
			this.SuspendLayout();
			// 
			// ScoreTable
			// 
			this.ScoreTable = new System.Data.DataTable("Highscores");
			this.ScoreTable.Columns.Add("Rank", System.Type.GetType("System.String"));
			this.ScoreTable.Columns.Add("Player", System.Type.GetType("System.String"));
			this.ScoreTable.Columns.Add("Score", System.Type.GetType("System.Int32"));
			this.ScoreTable.Columns.Add("Date", System.Type.GetType("System.DateTime"));
			// Mono's DataGrid edits the current cell when it gets the focus, and throws while the table
			// is empty and its view allows new rows; this read-only grid never adds rows.
			this.ScoreTable.DefaultView.AllowNew = false;
			// 
			// panelCampaign
			// 
			this.panelCampaign.Controls.Add(this.cbCampaigns);
			this.panelCampaign.Controls.Add(this.lblCampaign);
			this.panelCampaign.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelCampaign.Location = new System.Drawing.Point(0, 0);
			this.panelCampaign.Name = "panelCampaign";
			this.panelCampaign.Size = new System.Drawing.Size(332, 48);
			this.panelCampaign.TabIndex = 0;
			// 
			// cbCampaigns
			// 
			this.cbCampaigns.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cbCampaigns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCampaigns.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.cbCampaigns.Location = new System.Drawing.Point(128, 11);
			this.cbCampaigns.Name = "cbCampaigns";
			this.cbCampaigns.Size = new System.Drawing.Size(184, 28);
			this.cbCampaigns.TabIndex = 1;
			this.cbCampaigns.SelectedIndexChanged += new System.EventHandler(this.cbCampaign_SelectedIndexChanged);
			// 
			// lblCampaign
			// 
			this.lblCampaign.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblCampaign.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblCampaign.Location = new System.Drawing.Point(24, 14);
			this.lblCampaign.Name = "lblCampaign";
			this.lblCampaign.Size = new System.Drawing.Size(128, 23);
			this.lblCampaign.TabIndex = 0;
			this.lblCampaign.Text = "Campaign";
			// 
			// splitter1
			// 
			this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 48);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(332, 1);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panelHighscores
			// 
			this.panelHighscores.Controls.Add(this.lblConnecting);
			this.panelHighscores.Controls.Add(this.dgHighscores);
			this.panelHighscores.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelHighscores.Location = new System.Drawing.Point(0, 49);
			this.panelHighscores.Name = "panelHighscores";
			this.panelHighscores.Size = new System.Drawing.Size(332, 222);
			this.panelHighscores.TabIndex = 2;
			// 
			// dgHighscores
			// 
			this.dgHighscores.CaptionVisible = false;
			this.dgHighscores.DataMember = "";
			this.dgHighscores.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgHighscores.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgHighscores.Location = new System.Drawing.Point(0, 0);
			this.dgHighscores.Name = "dgHighscores";
			this.dgHighscores.ReadOnly = true;
			this.dgHighscores.RowHeadersVisible = false;
			this.dgHighscores.Size = new System.Drawing.Size(332, 222);
			this.dgHighscores.TabIndex = 0;
			this.dgHighscores.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									  this.HighscoreStyle});
			this.dgHighscores.DataSource = this.ScoreTable;
			this.dgHighscores.Resize += new System.EventHandler(this.dgHighscores_Resize);
			// 
			// HighscoreStyle
			// 
			this.HighscoreStyle.DataGrid = this.dgHighscores;
			this.HighscoreStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																											 this.RankStyle,
																											 this.PlayerStyle,
																											 this.ScoreStyle,
																											 this.DateStyle});
			this.HighscoreStyle.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.HighscoreStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.HighscoreStyle.MappingName = "Highscores";
			this.HighscoreStyle.ReadOnly = true;
			this.HighscoreStyle.RowHeadersVisible = false;
			// 
			// RankStyle
			// 
			this.RankStyle.Format = "";
			this.RankStyle.FormatInfo = null;
			this.RankStyle.HeaderText = "Rank";
			this.RankStyle.MappingName = "Rank";
			this.RankStyle.NullText = "";
			this.RankStyle.ReadOnly = true;
			this.RankStyle.Width = 75;
			// 
			// PlayerStyle
			// 
			this.PlayerStyle.Format = "";
			this.PlayerStyle.FormatInfo = null;
			this.PlayerStyle.HeaderText = "Player";
			this.PlayerStyle.MappingName = "Player";
			this.PlayerStyle.NullText = "";
			this.PlayerStyle.ReadOnly = true;
			this.PlayerStyle.Width = 75;
			// 
			// ScoreStyle
			// 
			this.ScoreStyle.Format = "";
			this.ScoreStyle.FormatInfo = null;
			this.ScoreStyle.HeaderText = "Score";
			this.ScoreStyle.MappingName = "Score";
			this.ScoreStyle.NullText = "";
			this.ScoreStyle.ReadOnly = true;
			this.ScoreStyle.Width = 75;
			// 
			// DateStyle
			// 
			this.DateStyle.Format = "";
			this.DateStyle.FormatInfo = null;
			this.DateStyle.HeaderText = "Date";
			this.DateStyle.MappingName = "Date";
			this.DateStyle.NullText = "";
			this.DateStyle.ReadOnly = true;
			this.DateStyle.Width = 75;
			// 
			// lblConnecting
			// 
			this.lblConnecting.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblConnecting.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblConnecting.Location = new System.Drawing.Point(80, 72);
			this.lblConnecting.Name = "lblConnecting";
			this.lblConnecting.Size = new System.Drawing.Size(168, 56);
			this.lblConnecting.TabIndex = 1;
			this.lblConnecting.Text = "Connecting to Global Highscore, please wait ...";
			this.lblConnecting.Visible = false;
			// 
			// Highscores
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(332, 271);
			this.Controls.Add(this.panelHighscores);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelCampaign);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(340, 305);
			this.Name = "Highscores";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Highscores";
			this.TopMost = true;
			// Shown, not Load: Mono raises Load while the form's handle is still being created, before
			// Invoke knows the UI thread, so the worker's first Invoke ran on the worker and made the
			// label's window there, where its paint messages were never handled.
			this.Shown += new System.EventHandler(this.Highscores_Shown);
			this.panelCampaign.ResumeLayout(false);
			this.panelHighscores.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgHighscores)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Hashtable.Add throws on a second campaign with the same name; selecting an entry raises
		/// SelectedIndexChanged, which starts the first fetch.
		/// </summary>
		private void Highscores_Shown(object sender, System.EventArgs e)
		{
			Campaign campaign;
			campaignVersions = new Hashtable();

			foreach(string file in Directory.GetFiles(Globals.CampaignsBasePath, "*.xml"))
			{
				campaign = Campaign.LoadFromFile(file);
				cbCampaigns.Items.Add(campaign.Name);
				campaignVersions.Add(campaign.Name, campaign.CampaignVersion);
			}

			if(!mCampaignToSelect.Equals(""))
				cbCampaigns.SelectedItem = mCampaignToSelect;
			else
			{
				if(cbCampaigns.Items.Count > 0)
					cbCampaigns.SelectedIndex = 0;
			}
		}
		
		/// <summary>
		/// Runs on the UI thread through Invoke and shows whatever the worker last wrote to text
		/// and visible.
		/// </summary>
		private void Update_lblConnecting()
		{
			lblConnecting.Text = text;
			lblConnecting.Visible = visible;
		}

		private void DataGatheringComplete()
		{
			// Ends the SuspendLayout begun when the selection changed.
			this.dgHighscores.ResumeLayout();
			this.Cursor = RememberedCursor;
			// Rebuilds the grid's rows: Mono's DataGrid misses the first row added to an empty table.
			((CurrencyManager)this.BindingContext[ScoreTable]).Refresh();
			this.cbCampaigns.Enabled = true;
			SetBestSizeForColumns();
		}

		string text = "";
		bool visible = false;

		private void GetCampaignData()
		{
			MethodInvoker ui = new MethodInvoker(this.Update_lblConnecting);

			try
			{
				text = "Connecting to Global Highscore, please wait ...";
				visible = true;
				// Invoke blocks until the UI thread has run the delegate, so the label shows
				// before the request starts.
				this.Invoke(ui);
			
				string campaignName = null;
				this.Invoke(new MethodInvoker(delegate { campaignName = cbCampaigns.SelectedItem.ToString(); }));

				HighscoreWS.HighscoreWS highscoreWS = new global::Arkanoid.HighscoreWS.HighscoreWS();
				highscoreWS.Timeout = Globals.Config.WebServiceTimeout;
			
				HighscoreWS.HighscoreEntry[] hsEntries;
				// A name missing from campaignVersions unboxes null and throws, which the catch
				// reports as a connection error.
				HighscoreWS.ReturnCode result = highscoreWS.GetHighscores(campaignName, (byte)campaignVersions[campaignName], "YOUR_HIGHSCORE_SERVICE_KEY", out hsEntries);
				switch(result)
				{
					case HighscoreWS.ReturnCode.OK:
						// Ranks are one-based in service order, so the third entry shows as "3.".
						byte i = 0;
						foreach(HighscoreWS.HighscoreEntry hsEntry in hsEntries)
						{
							i++;
							object[] row = new object[] {i.ToString() + ".", hsEntry.PlayerName, hsEntry.Score, hsEntry.SubmitDate};
							// Added on the UI thread: Mono's DataGrid scrolls its window from the thread
							// that changes its table, and hangs in X11 when that is not the UI thread.
							this.Invoke(new MethodInvoker(delegate { ScoreTable.Rows.Add(row); }));
						}

						// Only a successful fetch hides the label; the two error codes leave it
						// visible with their message.
						visible = false;
						break;
					case HighscoreWS.ReturnCode.UnknownCampaign:
						text = "This campaign is not listed on the server!";
						break;

					case HighscoreWS.ReturnCode.OldVersion:
						text = "Your version of this campaign is outdated! Please update it, to view Highscores!";
						break;
				}

				this.Invoke(ui);
			}
				
			catch(Exception)
			{
				text = "Error connecting to global Highscores!";
				// A form the user has closed meanwhile has nothing left to show.
				if (!this.IsDisposed)
					this.Invoke(ui);
			}
			finally
			{
				// Runs after success or error alike, so the combo box is re-enabled whenever the
				// form still exists.
				MethodInvoker complete = new MethodInvoker(this.DataGatheringComplete);
				if (!this.IsDisposed)
					this.Invoke(complete);
			}
		}

		private void cbCampaign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Stays disabled until DataGatheringComplete so a second worker cannot start while one
			// is filling the table.
			this.cbCampaigns.Enabled = false;
			ScoreTable.Clear();
			dgHighscores.Refresh();

			Thread myThread = new Thread(new ThreadStart(this.GetCampaignData));
			myThread.Start();
			this.dgHighscores.SuspendLayout();

			// Saved so DataGatheringComplete can restore it after the wait cursor.
			RememberedCursor = Globals.MainWindowInstance.Cursor;
			this.Cursor = Cursors.WaitCursor;
		}

		private void SetBestSizeForColumns()
		{
			if(this.dgHighscores.DataSource != null)
			{
				int VScrollbarWidth = 0;

				// Reads the DataGrid's non-public VertScrollBar property by reflection and
				// reserves 18 pixels while it is visible.
				if(((VScrollBar)this.dgHighscores.GetType().InvokeMember("VertScrollBar",System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, this.dgHighscores, new object[0])).Visible == true)
					VScrollbarWidth = 18;

				int nRankWidth = 35;
				// With a 332-pixel client width and no scrollbar: (332 - 35 - 0 - 4) / 3 = 97
				// pixels for each of the three other columns.
				int nColumnWidth = (this.dgHighscores.ClientSize.Width - nRankWidth - VScrollbarWidth - 4) / 3;
				// When the width is too narrow for positive columns, the previous widths stay.
				if(nColumnWidth > 0)
				{
					this.RankStyle.Width = nRankWidth;
					this.PlayerStyle.Width = nColumnWidth;
					this.ScoreStyle.Width = nColumnWidth;
					this.DateStyle.Width = nColumnWidth;
				}
			}
		}

		private void dgHighscores_Resize(object sender, System.EventArgs e)
		{
			SetBestSizeForColumns();
		}
	}
}
