/*
 * Shows a read-only grid of global high-score entries fetched from a web service. On Load a worker
 * thread queries the service while the form shows a wait cursor and a connecting label. Each
 * returned entry is passed to the UI thread through Invoke and appended to the bound table. Unless
 * the form has been disposed, the worker ends by invoking DataGatheringComplete, which restores
 * the cursor, refreshes the binding and sizes the columns.
 */
namespace Arkanoid
{
	using System;
	using System.Threading;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Data;

	public class HallofFame : System.Windows.Forms.Form
	{
		private DataGridTableStyle HallofFameTableStyle;
		private DataGridTextBoxColumn RankStyle;
		private DataGridTextBoxColumn NameStyle;
		private DataGridTextBoxColumn ScoreStyle;
		private System.Windows.Forms.DataGrid dgHallOfFame;
		private System.Windows.Forms.Label lblConnecting;
		/// <summary>
		/// Label state written by the worker thread and applied on the UI thread by
		/// Update_lblConnecting. Starting empty and hidden, it clears the connecting message unless
		/// the error path sets it.
		/// </summary>
		private string text = "";
		private bool visible = false;
		private System.Data.DataTable ScoreTable;
		private System.Data.DataColumn dataColumn1;
		private System.Data.DataColumn dataColumn2;
		private System.Data.DataColumn dataColumn3;
		/// <summary>
		/// Main window's cursor captured on Load and put back on this form once gathering
		/// completes.
		/// </summary>
		private Cursor RememberedCursor;

		private System.ComponentModel.Container components = null;
		
		public HallofFame()
		{
			InitializeComponent();

			dgHallOfFame.Resize += new EventHandler(this.dgHallOfFame_Resize);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.ScoreTable = new System.Data.DataTable();
			this.dataColumn1 = new System.Data.DataColumn();
			this.dataColumn2 = new System.Data.DataColumn();
			this.dataColumn3 = new System.Data.DataColumn();
			this.dgHallOfFame = new System.Windows.Forms.DataGrid();
			this.HallofFameTableStyle = new System.Windows.Forms.DataGridTableStyle();
			this.RankStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.NameStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.ScoreStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.lblConnecting = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ScoreTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgHallOfFame)).BeginInit();
			this.SuspendLayout();
			// 
			// ScoreTable
			// 
			this.ScoreTable.Columns.AddRange(new System.Data.DataColumn[] {
																			  this.dataColumn1,
																			  this.dataColumn2,
																			  this.dataColumn3});
			this.ScoreTable.TableName = "Hall of Fame";
			// No new-row line: Mono's DataGrid, focused on an empty table, would edit a cell of it and throw.
			this.ScoreTable.DefaultView.AllowNew = false;
			// 
			// dataColumn1
			// 
			this.dataColumn1.ColumnName = "Rank";
			this.dataColumn1.ReadOnly = true;
			// 
			// dataColumn2
			// 
			this.dataColumn2.ColumnName = "Name";
			this.dataColumn2.ReadOnly = true;
			// 
			// dataColumn3
			// 
			this.dataColumn3.ColumnName = "Score";
			this.dataColumn3.DataType = typeof(int);
			this.dataColumn3.ReadOnly = true;
			// 
			// dgHallOfFame
			// 
			this.dgHallOfFame.AllowNavigation = false;
			this.dgHallOfFame.AllowSorting = false;
			this.dgHallOfFame.CaptionVisible = false;
			this.dgHallOfFame.DataMember = "";
			this.dgHallOfFame.DataSource = this.ScoreTable;
			this.dgHallOfFame.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgHallOfFame.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgHallOfFame.Location = new System.Drawing.Point(0, 0);
			this.dgHallOfFame.Name = "dgHallOfFame";
			this.dgHallOfFame.ReadOnly = true;
			this.dgHallOfFame.RowHeadersVisible = false;
			this.dgHallOfFame.Size = new System.Drawing.Size(250, 376);
			this.dgHallOfFame.TabIndex = 0;
			this.dgHallOfFame.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									  this.HallofFameTableStyle});
			// 
			// HallofFameTableStyle
			// 
			this.HallofFameTableStyle.AllowSorting = false;
			this.HallofFameTableStyle.DataGrid = this.dgHallOfFame;
			this.HallofFameTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																													this.RankStyle,
																													this.ScoreStyle,
																													this.NameStyle});
			this.HallofFameTableStyle.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HallofFameTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.HallofFameTableStyle.MappingName = "Hall of Fame";
			this.HallofFameTableStyle.ReadOnly = true;
			this.HallofFameTableStyle.RowHeadersVisible = false;
			// 
			// RankStyle
			// 
			this.RankStyle.Format = "";
			this.RankStyle.FormatInfo = null;
			this.RankStyle.HeaderText = "Rank";
			this.RankStyle.MappingName = "Rank";
			this.RankStyle.ReadOnly = true;
			this.RankStyle.Width = 35;
			// 
			// NameStyle
			// 
			this.NameStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.NameStyle.Format = "";
			this.NameStyle.FormatInfo = null;
			this.NameStyle.HeaderText = "Name";
			this.NameStyle.MappingName = "Name";
			this.NameStyle.ReadOnly = true;
			this.NameStyle.Width = 165;
			// 
			// ScoreStyle
			// 
			this.ScoreStyle.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.ScoreStyle.Format = "";
			this.ScoreStyle.FormatInfo = null;
			this.ScoreStyle.HeaderText = "Score ";
			this.ScoreStyle.MappingName = "Score";
			this.ScoreStyle.ReadOnly = true;
			this.ScoreStyle.Width = 45;
			// 
			// lblConnecting
			// 
			this.lblConnecting.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblConnecting.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblConnecting.Location = new System.Drawing.Point(48, 80);
			this.lblConnecting.Name = "lblConnecting";
			this.lblConnecting.Size = new System.Drawing.Size(160, 96);
			this.lblConnecting.TabIndex = 1;
			this.lblConnecting.Text = "Connecting to Global Highscore, please wait ...";
			// 
			// HallofFame
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(250, 376);
			this.Controls.Add(this.lblConnecting);
			this.Controls.Add(this.dgHallOfFame);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "HallofFame";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "HallofFame";
			this.Load += new System.EventHandler(this.HallofFame_Load);
			((System.ComponentModel.ISupportInitialize)(this.ScoreTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgHallOfFame)).EndInit();
			this.ResumeLayout(false);

		}

		private void HallofFame_Load(object sender, System.EventArgs e)
		{
			//Get High Score data from webservice asynchronously
			System.Threading.Thread dataGatheringThread =  new System.Threading.Thread (new ThreadStart(GetHallOfFameData));
			// Invoke calls from the worker wait for the UI thread's message loop, so none of them
			// run before this Load handler returns.
			dataGatheringThread.Start();
			//flag as busy
			dgHallOfFame.SuspendLayout();
			RememberedCursor = Globals.MainWindowInstance.Cursor;
			this.Cursor = Cursors.WaitCursor;
		}
		
		private void  Update_lblConnecting()
		{
			lblConnecting.Text = text;
			lblConnecting.Visible = visible;
		}

		private void DataGatheringComplete()
		{
			// Balances the SuspendLayout done in Load.
			dgHallOfFame.ResumeLayout();
			this.Cursor=RememberedCursor;
			// Mono's DataGrid misses the first row added to an empty table; Refresh rebuilds its rows.
			((CurrencyManager)this.BindingContext[ScoreTable]).Refresh();
			SetBestSizeForColumns();
		}

		private void  GetHallOfFameData()
		{
			// Create a delegate instance referencing the label update method
			MethodInvoker updatedelegate=new MethodInvoker(this.Update_lblConnecting);
			global::Arkanoid.HighscoreWS.HallOfFameEntry[] hallOfFame;
			try
			{
				//Instantiate WebService Proxy
				global::Arkanoid.HighscoreWS.HighscoreWS HScoreService=new global::Arkanoid.HighscoreWS.HighscoreWS();
				HScoreService.Timeout = Globals.Config.WebServiceTimeout; //timeout in ms
				//Query for hall of fame data
				if (HScoreService.GetHallOfFame("EvraRel.Arkanoid.Client.Cydavel",out hallOfFame)==global::Arkanoid.HighscoreWS.ReturnCode.OK)
				{
					// Ranks run "1.", "2.", and so on; as a byte the counter wraps to 0 after 255
					// entries.
					byte index = 0; //rank of the current entry
					foreach(global::Arkanoid.HighscoreWS.HallOfFameEntry entry in hallOfFame)
					{
						index++;
						// Values follow the table's column order Rank, Name, Score; Score goes
						// into the int column.
						object[] row = new object[] {index.ToString()+".", entry.PlayerName, entry.Score};
						// On the UI thread, as in Highscores, or Mono's DataGrid redraws from this thread and hangs.
						this.Invoke(new MethodInvoker(delegate { ScoreTable.Rows.Add(row); }));
					}
					// Hides the label on success; the text field is left as it was.
					this.visible=false;
				}
				//Update label to represent current status
				this.Invoke(updatedelegate);
			}
			catch(Exception)
			{
				// Reached for failures anywhere above, including proxy creation, the service call
				// and the Invoke calls.
				text="Error connecting to global Highscores!";
				visible=true;
				// A form the user has closed meanwhile has nothing left to show.
				if (!this.IsDisposed)
					this.Invoke(updatedelegate);
			}
			finally
			{
				//Restore the cursor
				MethodInvoker gatheringCompleteDelegate = new MethodInvoker(this.DataGatheringComplete);
				if (!this.IsDisposed)
					this.Invoke(gatheringCompleteDelegate);
			}
		
		}
		private void SetBestSizeForColumns()
		{
			if (dgHallOfFame.DataSource!=null)
			{
				int vertScrollBarWidth = 0;
				// Reads the grid's non-public VertScrollBar property by reflection; while it is
				// visible, 18 pixels are reserved for it.
				if (((VScrollBar)dgHallOfFame.GetType().InvokeMember("VertScrollBar", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, dgHallOfFame, new object[] {})).Visible) vertScrollBarWidth = 18;
				int rankWidth = 35;
				int scoreWidth = 45;
				// Name takes the remaining width: a 250-pixel client area gives 250-35-45-0-4 =
				// 166, or 148 with the scrollbar. A result of zero or less leaves the widths
				// unchanged.
				int nameWidth = dgHallOfFame.ClientSize.Width - rankWidth - scoreWidth - vertScrollBarWidth - 4;
				if (nameWidth>0)
				{
					RankStyle.Width = rankWidth;
					ScoreStyle.Width = scoreWidth;
					NameStyle.Width = nameWidth;
				}
			}
		}

		private void dgHallOfFame_Resize(object sender, System.EventArgs e)
		{
			// Keeps the Name column filling the grid whenever it is resized.
			SetBestSizeForColumns();
		}
	}
}
