/*
 * Compares the campaign and level XML files on disk with the lists a campaign and a level web
 * service return, shows each server item's local and server version in a grid, and downloads
 * whatever is missing or different. CheckDifferences reads local versions into two tables on the
 * caller's thread, then starts a worker thread that fetches both server lists and invokes the
 * comparison on the UI thread. The comparison fills the two download queues and the grid rows. The
 * Synchronize button drains those queues, writing a file only when its path stays directly inside
 * its base folder, and then calls CheckDifferences again to refresh. Synchronize therefore has
 * nothing to download until a comparison has run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;
using System.IO;

 


namespace Arkanoid
{
	/// <summary>
	/// The Synchronizer is a usercontrol which get's used to synchronize
	/// clientside files with the serverside -> this will download missing
	/// or outdated stuff...
	/// </summary>
	public class Synchronizer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.DataGrid dgDifferences;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Button btnSynch;
		private System.Windows.Forms.DataGridTableStyle DifferencesStyle;
		private System.Windows.Forms.DataGridTextBoxColumn NameStyle;
		private System.Windows.Forms.DataGridTextBoxColumn TypeStyle;
		private System.Windows.Forms.DataGridTextBoxColumn Your_VersionStyle;
		private System.Windows.Forms.DataGridTextBoxColumn Server_VersionStyle;
		private System.Windows.Forms.ProgressBar progressBarDownloadStatus;
		private int filesToDownload=0;
		private int filesLoaded=0;
		/// <summary>
		/// Filled by the worker thread in GetCampaignsAndLevelsOnServer and read by the comparison,
		/// which runs only after both calls have returned.
		/// </summary>
		CampaignWS.CampaignEntry[] campaignsOnServer;
		LevelWS.LevelEntry[] levelsOnServer;
		/// <summary>
		/// Map a campaign's Name, or a level's file name without extension, to the version read
		/// from disk; a missing key indexes as null.
		/// </summary>
		System.Collections.Hashtable campaignsOnHD = new System.Collections.Hashtable();
		System.Collections.Hashtable levelsOnHD = new System.Collections.Hashtable();
		/// <summary>
		/// Server entries queued by the comparison and consumed by btnSynch_Click; CheckDifferences
		/// clears both at its start.
		/// </summary>
		System.Collections.ArrayList campaignsToDownload = new System.Collections.ArrayList();
		System.Collections.ArrayList levelsToDownload = new System.Collections.ArrayList();
		/// <summary>
		/// One GridItem per server entry, bound to dgDifferences; being an ArrayList, it matches
		/// the table style's MappingName.
		/// </summary>
		System.Collections.ArrayList DataGridItems = new System.Collections.ArrayList();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Synchronizer()
		{
			// This call is required by the Windows.Forms Designer.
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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnSynch = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dgDifferences = new System.Windows.Forms.DataGrid();
			this.DifferencesStyle = new System.Windows.Forms.DataGridTableStyle();
			this.NameStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.TypeStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.Your_VersionStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.Server_VersionStyle = new System.Windows.Forms.DataGridTextBoxColumn();
			this.progressBarDownloadStatus = new System.Windows.Forms.ProgressBar();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDifferences)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.progressBarDownloadStatus);
			this.pnlButtons.Controls.Add(this.btnSynch);
			this.pnlButtons.Controls.Add(this.btnDone);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlButtons.Location = new System.Drawing.Point(0, 0);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(624, 48);
			this.pnlButtons.TabIndex = 0;
			// 
			// btnSynch
			// 
			this.btnSynch.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnSynch.Location = new System.Drawing.Point(8, 8);
			this.btnSynch.Name = "btnSynch";
			this.btnSynch.TabIndex = 1;
			this.btnSynch.Text = "Synchronize";
			this.btnSynch.Click += new System.EventHandler(this.btnSynch_Click);
			// 
			// btnDone
			// 
			this.btnDone.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnDone.Location = new System.Drawing.Point(536, 8);
			this.btnDone.Name = "btnDone";
			this.btnDone.TabIndex = 0;
			this.btnDone.Text = "Cancel";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 48);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(624, 1);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// dgDifferences
			// 
			this.dgDifferences.CaptionVisible = false;
			this.dgDifferences.DataMember = "";
			this.dgDifferences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgDifferences.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDifferences.Location = new System.Drawing.Point(0, 49);
			this.dgDifferences.Name = "dgDifferences";
			this.dgDifferences.ReadOnly = true;
			this.dgDifferences.RowHeadersVisible = false;
			this.dgDifferences.Size = new System.Drawing.Size(624, 415);
			this.dgDifferences.TabIndex = 2;
			this.dgDifferences.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																									   this.DifferencesStyle});
			// 
			// DifferencesStyle
			// 
			this.DifferencesStyle.AlternatingBackColor = System.Drawing.SystemColors.Info;
			this.DifferencesStyle.DataGrid = this.dgDifferences;
			this.DifferencesStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																											   this.NameStyle,
																											   this.TypeStyle,
																											   this.Your_VersionStyle,
																											   this.Server_VersionStyle});
			this.DifferencesStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.DifferencesStyle.MappingName = "ArrayList";
			this.DifferencesStyle.ReadOnly = true;
			this.DifferencesStyle.RowHeadersVisible = false;
			// 
			// NameStyle
			// 
			this.NameStyle.Format = "";
			this.NameStyle.FormatInfo = null;
			this.NameStyle.HeaderText = "Name";
			this.NameStyle.MappingName = "Name";
			this.NameStyle.Width = 75;
			// 
			// TypeStyle
			// 
			this.TypeStyle.Format = "";
			this.TypeStyle.FormatInfo = null;
			this.TypeStyle.HeaderText = "Type";
			this.TypeStyle.MappingName = "Type";
			this.TypeStyle.Width = 75;
			// 
			// Your_VersionStyle
			// 
			this.Your_VersionStyle.Format = "";
			this.Your_VersionStyle.FormatInfo = null;
			this.Your_VersionStyle.HeaderText = "Your Version";
			this.Your_VersionStyle.MappingName = "Your_Version";
			this.Your_VersionStyle.Width = 75;
			// 
			// Server_VersionStyle
			// 
			this.Server_VersionStyle.Format = "";
			this.Server_VersionStyle.FormatInfo = null;
			this.Server_VersionStyle.HeaderText = "Server Version";
			this.Server_VersionStyle.MappingName = "Server_Version";
			this.Server_VersionStyle.Width = 75;
			// 
			// progressBarDownloadStatus
			// 
			this.progressBarDownloadStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBarDownloadStatus.Location = new System.Drawing.Point(0, 32);
			this.progressBarDownloadStatus.Name = "progressBarDownloadStatus";
			this.progressBarDownloadStatus.Size = new System.Drawing.Size(624, 16);
			this.progressBarDownloadStatus.TabIndex = 2;
			this.progressBarDownloadStatus.Visible = false;
			// 
			// Synchronizer
			// 
			this.Controls.Add(this.dgDifferences);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.pnlButtons);
			this.Name = "Synchronizer";
			this.Size = new System.Drawing.Size(624, 464);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDifferences)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		
		/// <summary>
		/// Runs on the worker thread started by CheckDifferences, so the grid update is marshalled
		/// back with Invoke. Both lists must arrive before ReactOnCampaignsAndLevelsReceived runs,
		/// because it reads both arrays.
		/// </summary>
		private void GetCampaignsAndLevelsOnServer()
		{
			MethodInvoker CallingMethod = new MethodInvoker(this.ReactOnCampaignsAndLevelsReceived);
			System.Windows.Forms.Cursor oldCursor;
			oldCursor = Globals.MainWindowInstance.Cursor;

			try 
			{
				this.Invoke(new MethodInvoker(delegate { this.Cursor=Cursors.WaitCursor; }));
				CampaignWS.CampaignWS CWS = new CampaignWS.CampaignWS();
				CWS.Timeout=Globals.Config.WebServiceTimeout;
				campaignsOnServer=CWS.GetCampaignListOnServer();
				LevelWS.LevelWS LWS = new LevelWS.LevelWS();
				LWS.Timeout=Globals.Config.WebServiceTimeout;
				levelsOnServer=LWS.GetLevelListOnServer();
				this.Invoke(CallingMethod);
			}
			catch
			{
				// If either server call throws, the comparison is never invoked, so the grid and
				// queues stay as CheckDifferences cleared them.
				MessageBox.Show("Error connecting to global Highscores!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally 
			{
				this.Invoke(new MethodInvoker(delegate { this.Cursor=oldCursor; }));
			}
		}



		public void CheckDifferences()
		{
			// Everything is reset so a repeated check, such as the one after a download, starts
			// from empty state.
			campaignsOnHD.Clear();
			levelsOnHD.Clear();
			campaignsToDownload.Clear();
			levelsToDownload.Clear();
			DataGridItems.Clear();


			// Creating missing folders lets GetFiles below succeed on a first run.
			if (Directory.Exists(Globals.CampaignsBasePath)==false){ Directory.CreateDirectory(Globals.CampaignsBasePath);}
			if (Directory.Exists(Globals.LevelsBasePath)==false) { Directory.CreateDirectory(Globals.LevelsBasePath);}

			foreach( string f in Directory.GetFiles(Globals.CampaignsBasePath,"*.xml"))
			{
				Campaign c = Campaign.LoadFromFile(f);
				// Hashtable.Add throws if two campaign files carry the same Name, which ends the
				// check before any server call.
				campaignsOnHD.Add(c.Name,c.CampaignVersion);
			}

			foreach( string f in Directory.GetFiles(Globals.LevelsBasePath,"*.xml"))
			{
				Level c = Level.LoadFromFile(f);
				// Levels are keyed by file name, which matches how btnSynch_Click names downloaded
				// level files.
				levelsOnHD.Add(Path.GetFileNameWithoutExtension(c.filename),c.LevelVersion);
			}
	
			Thread t = new Thread(new ThreadStart(this.GetCampaignsAndLevelsOnServer));
			t.Start();
		}


		private void ReactOnCampaignsAndLevelsReceived()
		{
			// Absent locally, the row shows download and the entry is queued; with versions
			// differing, e.g. local 2 and server 3, it is queued with both shown; equal versions
			// give a row but no download.
			foreach( CampaignWS.CampaignEntry entry in campaignsOnServer)
			{
				if ( campaignsOnHD[entry.CampaignName] ==null ) 
				{
					campaignsToDownload.Add(entry);
					DataGridItems.Add(new GridItem( entry.CampaignName,"Campaign","download",entry.CampaignVersion.ToString() ) );
				}
				else
				{
					// Any local version that differs, higher or lower, counts as needing a
					// download.
					if ((byte)campaignsOnHD[entry.CampaignName]!=entry.CampaignVersion) 
					{
						campaignsToDownload.Add(entry);
						DataGridItems.Add(new GridItem( entry.CampaignName,"Campaign",campaignsOnHD[entry.CampaignName].ToString() ,entry.CampaignVersion.ToString() ) );
					}
					else
					{
						DataGridItems.Add(new GridItem( entry.CampaignName,"Campaign",campaignsOnHD[entry.CampaignName].ToString() ,entry.CampaignVersion.ToString() ) );
					}
				}
			}

			foreach( LevelWS.LevelEntry entry in levelsOnServer)
			{
				if ( levelsOnHD[entry.LevelName] ==null ) 
				{
					levelsToDownload.Add(entry);
					DataGridItems.Add(new GridItem( entry.LevelName,"Level","download",entry.LevelVersion.ToString() ) );
				}
				else
				{
					if ((byte)levelsOnHD[entry.LevelName] != entry.LevelVersion) 
					{
						levelsToDownload.Add(entry);
						DataGridItems.Add(new GridItem( entry.LevelName,"Level",levelsOnHD[entry.LevelName].ToString() ,entry.LevelVersion.ToString() ) );
					}
					else
					{
						DataGridItems.Add(new GridItem( entry.LevelName,"Level",levelsOnHD[entry.LevelName].ToString() ,entry.LevelVersion.ToString() ) );
					}
				}
			}

			this.dgDifferences.DataSource=DataGridItems;
			// A second check binds the same list again, which the grid ignores; Refresh rebuilds its rows.
			((CurrencyManager)this.BindingContext[DataGridItems]).Refresh();
			this.SetBestSizeForColumns();
			this.dgDifferences.Refresh();
		}
	

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			SetBestSizeForColumns();
		}


		private void SetBestSizeForColumns()
		{
			int width;
			int scrollBarWidth;

			if (dgDifferences.DataSource!=null)
			{
				scrollBarWidth=0;
				// Fewer visible rows than items means a vertical scrollbar is showing.
				if (dgDifferences.VisibleRowCount<((ArrayList)dgDifferences.DataSource).Count)
				{
					// vscrollbar needs space when visible
					scrollBarWidth=18;
				}
				
				// With a 624-pixel client width the columns get (624-18-4)/4 = 150 each with a
				// scrollbar, 155 without.
				width = (dgDifferences.ClientSize.Width-scrollBarWidth-4)/4;
				// Non-positive widths, as when the control is collapsed, leave the columns
				// unchanged.
				if (width>0)
				{
					// set new size
					NameStyle.Width=width;
					TypeStyle.Width=width;
					Your_VersionStyle.Width=width;
					Server_VersionStyle.Width=width;
				}
			}
		}

		private void btnSynch_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor oldCursor;
			oldCursor = Cursor;

			try 
			{
				Cursor=Cursors.WaitCursor;

				// Both queues come from the last comparison; if none has completed, they are empty
				// and the loops do nothing.
				filesToDownload = levelsToDownload.Count+campaignsToDownload.Count;
				filesLoaded = 0;
 
				progressBarDownloadStatus.Maximum = filesToDownload;
				progressBarDownloadStatus.Minimum = 0;
				progressBarDownloadStatus.Step = 1;
				progressBarDownloadStatus.Value = 0;
				progressBarDownloadStatus.Visible = true;

 
				CampaignWS.CampaignWS CWS = new CampaignWS.CampaignWS();
				CWS.Timeout=Globals.Config.WebServiceTimeout;
				LevelWS.LevelWS LWS = new LevelWS.LevelWS();
				LWS.Timeout=Globals.Config.WebServiceTimeout;
				// Downloads run one after another on the UI thread, so the control stays busy
				// until all finish.
				foreach( CampaignWS.CampaignEntry entry in campaignsToDownload)
				{
					try 
					{
						byte[] data;
						data = CWS.GetCampaignData(entry.CampaignName,entry.CampaignVersion);
						string filenameIncludingPath = Globals.CampaignsBasePath+entry.CampaignName+".xml";
						// Server names are appended straight to the base path, so the file is
						// written only when the resolved path lies directly in that folder.
						if (IsFileInBaseFolder(Globals.CampaignsBasePath, filenameIncludingPath))
						{
							if (System.IO.File.Exists(filenameIncludingPath))
							{
								// The old file is deleted first because FileMode.CreateNew throws
								// when the file already exists.
								System.IO.File.Delete(filenameIncludingPath);
							}
							using (System.IO.FileStream FS = new System.IO.FileStream(filenameIncludingPath,System.IO.FileMode.CreateNew))
							{
								FS.Write( data,0, data.Length);
								FS.Close();
							}
						}
					}
					catch {}

					// The counter advances even when a download or write failed, since the inner
					// catch ignores it, so the bar reaches its maximum.
					filesLoaded++;
					progressBarDownloadStatus.Value = filesLoaded;
				}
				foreach( LevelWS.LevelEntry entry in levelsToDownload)
				{
					try 
					{
						byte[] data;
						data = LWS.GetLevelData(entry.LevelName,entry.LevelVersion);
						string filenameIncludingPath = Globals.LevelsBasePath+entry.LevelName+".xml";
						if (IsFileInBaseFolder(Globals.LevelsBasePath, filenameIncludingPath))
						{
							if (System.IO.File.Exists(filenameIncludingPath))
							{
								System.IO.File.Delete(filenameIncludingPath);
							}
							using (System.IO.FileStream FS = new System.IO.FileStream(filenameIncludingPath,System.IO.FileMode.CreateNew))
							{
								FS.Write( data,0, data.Length);
								FS.Close();
							}
						}
					}
					catch {}

					filesLoaded++;
					progressBarDownloadStatus.Value = filesLoaded;
				}
				// The disk scan runs now, but the server part finishes on its own thread after
				// this method returns.
				CheckDifferences();
				btnDone.Text="Done";
			}
			catch
			{
				// Reached for failures outside the per-file blocks, such as errors from the disk
				// scan in CheckDifferences.
				MessageBox.Show("Error synchronizing!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
				Cursor=oldCursor;
				progressBarDownloadStatus.Visible = false;
			}
		}

		/// <summary>
		/// Its property names match the column MappingNames, which is how the DataGrid finds each
		/// cell's value.
		/// </summary>
		class GridItem 
		{
			private string mName;

			public GridItem( string Name,string Type, string Your_Version,string Server_Version ) 
			{
				mName=Name;
				mType=Type;
				mYour_Version=Your_Version;
				mServer_Version=Server_Version;
			}
			public string mType;
			public string mYour_Version;
			public string mServer_Version;
			
			public string Name 
			{
				get { return mName;}
			}

			public string Type 
			{
				get { return mType;}
			}
			public string Your_Version 
			{
				get { return mYour_Version;}
			}
			public string Server_Version 
			{
				get { return mServer_Version;}
			}
		}

		private static bool IsFileInBaseFolder(string basePath, string filenameIncludingPath)
		{
			// An empty base means the current directory, given a trailing separator so the prefix
			// test cannot match a sibling folder whose name starts the same.
			string baseFull = string.IsNullOrEmpty(basePath)
				? Path.GetFullPath(".").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar
				: Path.GetFullPath(basePath);
			string fullPath = Path.GetFullPath(filenameIncludingPath);
			// A name such as ..\x resolves outside the base and fails this prefix test.
			if (!fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			string rest = fullPath.Substring(baseFull.Length);
			// The remainder must be a bare file name: Levels\a.xml passes under Levels\, while
			// Levels\sub\a.xml fails.
			return rest.Length > 0 && rest.IndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) < 0;
		}

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// Clearing the binding empties the grid before the control is sent back and hidden.
			this.dgDifferences.DataSource=null;
			this.SendToBack();
			this.Hide();
		}

		

	}
}
