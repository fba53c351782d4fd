/*
 * Main window of the game and the program's start-up point. Main first fills the shared Globals
 * with folder paths below the start-up directory and starts OpenAL. It then creates the shared
 * game objects and the window, and runs the message loop until the window closes. Two panels fill
 * the client area; the menu handlers decide which one is in front. The Game menu's enabled flags
 * switch between an idle state and a running-game state. Key presses and releases are forwarded to
 * the shared game instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Arkanoid {
  public class Arkanoid : System.Windows.Forms.Form {
    /// <summary>
    /// Both panels are docked to fill the same area, so only the one brought to the front is
    /// visible.
    /// </summary>
    public OpenGLPanel  OGLPanel;
    private Synchronizer SynchPanel;

    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem mnQMAbout;
    private System.Windows.Forms.MenuItem mnGame;
    private System.Windows.Forms.MenuItem mnGameNew;
    private System.Windows.Forms.MenuItem mnGameExit;
    private System.Windows.Forms.MenuItem mnQM;
    private System.Windows.Forms.MenuItem mnQMHelp;
    private System.Windows.Forms.MenuItem mnLeveleditorStart;
    private System.Windows.Forms.MenuItem mnGameStop;

    private System.Windows.Forms.MenuItem mnGameRestart;
    private System.Windows.Forms.MenuItem mnGameHighscores;
    private System.Windows.Forms.MenuItem mnEditor;
    private System.Windows.Forms.MenuItem mnCampaignBuilderStart;
    private System.Windows.Forms.MenuItem mnSynchronize;

    private System.Windows.Forms.MenuItem sep1;
    private System.Windows.Forms.MenuItem sep2;

    private System.Windows.Forms.MenuItem mnSettings;
    private System.Windows.Forms.MenuItem mnSettingsConfig;
    
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    
    private System.Windows.Forms.MenuItem mnSettingsUser;
    private System.Windows.Forms.MenuItem mnQMSep1;
    private System.Windows.Forms.MenuItem mnQmCheckVersion;
    private System.Windows.Forms.MenuItem mnGameHallofFame;

    public Arkanoid() {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) {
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
    private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Arkanoid));
			this.OGLPanel = new OpenGLPanel();
			this.SynchPanel = new Synchronizer();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnGame = new System.Windows.Forms.MenuItem();
			this.mnGameNew = new System.Windows.Forms.MenuItem();
			this.mnGameRestart = new System.Windows.Forms.MenuItem();
			this.mnGameStop = new System.Windows.Forms.MenuItem();
			this.sep1 = new System.Windows.Forms.MenuItem();
			this.mnGameHighscores = new System.Windows.Forms.MenuItem();
			this.mnGameHallofFame = new System.Windows.Forms.MenuItem();
			this.mnSynchronize = new System.Windows.Forms.MenuItem();
			this.sep2 = new System.Windows.Forms.MenuItem();
			this.mnGameExit = new System.Windows.Forms.MenuItem();
			this.mnSettings = new System.Windows.Forms.MenuItem();
			this.mnSettingsConfig = new System.Windows.Forms.MenuItem();
			this.mnSettingsUser = new System.Windows.Forms.MenuItem();
			this.mnEditor = new System.Windows.Forms.MenuItem();
			this.mnLeveleditorStart = new System.Windows.Forms.MenuItem();
			this.mnCampaignBuilderStart = new System.Windows.Forms.MenuItem();
			this.mnQM = new System.Windows.Forms.MenuItem();
			this.mnQMHelp = new System.Windows.Forms.MenuItem();
			this.mnQMAbout = new System.Windows.Forms.MenuItem();
			this.mnQMSep1 = new System.Windows.Forms.MenuItem();
			this.mnQmCheckVersion = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// OGLPanel
			// 
			this.OGLPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.OGLPanel.Location = new System.Drawing.Point(0, 0);
			this.OGLPanel.Name = "OGLPanel";
			this.OGLPanel.Size = new System.Drawing.Size(800, 600);
			this.OGLPanel.TabIndex = 0;
			// 
			// SynchPanel
			// 
			this.SynchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SynchPanel.Location = new System.Drawing.Point(0, 0);
			this.SynchPanel.Name = "SynchPanel";
			this.SynchPanel.Size = new System.Drawing.Size(800, 600);
			this.SynchPanel.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnGame,
            this.mnSettings,
            this.mnEditor,
            this.mnQM});
			// 
			// mnGame
			// 
			this.mnGame.Index = 0;
			this.mnGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnGameNew,
            this.mnGameRestart,
            this.mnGameStop,
            this.sep1,
            this.mnGameHighscores,
            this.mnGameHallofFame,
            this.mnSynchronize,
            this.sep2,
            this.mnGameExit});
			this.mnGame.Text = "Game";
			// 
			// mnGameNew
			// 
			this.mnGameNew.Index = 0;
			this.mnGameNew.Text = "New";
			this.mnGameNew.Click += new System.EventHandler(this.mnGameNew_Click);
			// 
			// mnGameRestart
			// 
			this.mnGameRestart.Enabled = false;
			this.mnGameRestart.Index = 1;
			this.mnGameRestart.Text = "Restart (F2)";
			this.mnGameRestart.Click += new System.EventHandler(this.mnGameRestart_Click);
			// 
			// mnGameStop
			// 
			this.mnGameStop.Enabled = false;
			this.mnGameStop.Index = 2;
			this.mnGameStop.Text = "Stop";
			this.mnGameStop.Click += new System.EventHandler(this.mnGameStop_Click);
			// 
			// sep1
			// 
			this.sep1.Index = 3;
			this.sep1.Text = "-";
			// 
			// mnGameHighscores
			// 
			this.mnGameHighscores.Index = 4;
			this.mnGameHighscores.Text = "Highscores";
			this.mnGameHighscores.Click += new System.EventHandler(this.mnGameHighscores_Click);
			// 
			// mnGameHallofFame
			// 
			this.mnGameHallofFame.Index = 5;
			this.mnGameHallofFame.Text = "Hall of Fame";
			this.mnGameHallofFame.Click += new System.EventHandler(this.mnGameHallofFame_Click);
			// 
			// mnSynchronize
			// 
			this.mnSynchronize.Index = 6;
			this.mnSynchronize.Text = "Synchronize Levels";
			this.mnSynchronize.Click += new System.EventHandler(this.mnSynchronize_Click);
			// 
			// sep2
			// 
			this.sep2.Index = 7;
			this.sep2.Text = "-";
			// 
			// mnGameExit
			// 
			this.mnGameExit.Index = 8;
			this.mnGameExit.Text = "Exit";
			this.mnGameExit.Click += new System.EventHandler(this.mnGameExit_Click);
			// 
			// mnSettings
			// 
			this.mnSettings.Index = 1;
			this.mnSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnSettingsConfig,
            this.mnSettingsUser});
			this.mnSettings.Text = "Settings";
			// 
			// mnSettingsConfig
			// 
			this.mnSettingsConfig.Index = 0;
			this.mnSettingsConfig.Text = "Configure Game";
			this.mnSettingsConfig.Click += new System.EventHandler(this.mnSettingsConfig_Click);
			// 
			// mnSettingsUser
			// 
			this.mnSettingsUser.Index = 1;
			this.mnSettingsUser.Text = "Set User";
			this.mnSettingsUser.Click += new System.EventHandler(this.mnSettingsUser_Click);
			// 
			// mnEditor
			// 
			this.mnEditor.Index = 2;
			this.mnEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnLeveleditorStart,
            this.mnCampaignBuilderStart});
			this.mnEditor.Text = "Editor";
			// 
			// mnLeveleditorStart
			// 
			this.mnLeveleditorStart.Index = 0;
			this.mnLeveleditorStart.Text = "Leveleditor";
			this.mnLeveleditorStart.Click += new System.EventHandler(this.mnLeveleditorStart_Click);
			// 
			// mnCampaignBuilderStart
			// 
			this.mnCampaignBuilderStart.Index = 1;
			this.mnCampaignBuilderStart.Text = "Campaignbuilder";
			this.mnCampaignBuilderStart.Click += new System.EventHandler(this.mnCampaignBuilderStart_Click);
			// 
			// mnQM
			// 
			this.mnQM.Index = 3;
			this.mnQM.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnQMHelp,
            this.mnQMAbout,
            this.mnQMSep1,
            this.mnQmCheckVersion});
			this.mnQM.Text = "?";
			// 
			// mnQMHelp
			// 
			this.mnQMHelp.Index = 0;
			this.mnQMHelp.Text = "Help";
			this.mnQMHelp.Click += new System.EventHandler(this.mnQMHelp_Click);
			// 
			// mnQMAbout
			// 
			this.mnQMAbout.Index = 1;
			this.mnQMAbout.Text = "About";
			this.mnQMAbout.Click += new System.EventHandler(this.mnQMAbout_Click);
			// 
			// mnQMSep1
			// 
			this.mnQMSep1.Index = 2;
			this.mnQMSep1.Text = "-";
			// 
			// mnQmCheckVersion
			// 
			this.mnQmCheckVersion.Index = 3;
			this.mnQmCheckVersion.Text = "Check Version";
			this.mnQmCheckVersion.Click += new System.EventHandler(this.mnQmCheckVersion_Click);
			// 
			// Arkanoid
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.OGLPanel);
			this.Controls.Add(this.SynchPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Arkanoid";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Arkanoid";
			this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main() {
      try {
        // Every path ends in a backslash, so callers can append a file name directly. They are
        // assigned before any of the shared objects below are constructed.
        Globals.TexBasePath = Application.StartupPath + @"\Textures\";
        Globals.SoundBasePath = Application.StartupPath + @"\Sounds\";
        Globals.BlockTypesBasePath = Application.StartupPath + @"\GameElements\";
        Globals.LevelsBasePath = Application.StartupPath + @"\Levels\";
        Globals.CampaignsBasePath = Application.StartupPath + @"\Campaigns\";
        Globals.SkinBasePath = Application.StartupPath + @"\Skins\";
        Globals.MusicBasePath = Application.StartupPath + @"\Music\";
        Globals.ModelBasePath = Application.StartupPath + @"\Models\";
        Globals.ParticlesBasePath = Application.StartupPath + @"\Particle\";
  
        // OpenAL is initialised before the music and sound objects exist; alGetError reads and
        // clears any error flag left over from initialisation.
        Tao.OpenAl.Alut.alutInit();
        Tao.OpenAl.Al.alGetError();

        Globals.Textures = new Textures();
        Globals.BlockTypes = new BlockTypes(BlockTypes.defaultfilename);
        Globals.Skins = new Skins();
        Globals.Models = new Models();
        Globals.GameInstance = new GameInstance();
        Globals.Music = new Music();

        // The window must exist before Sounds is created, because Sounds takes it as its
        // constructor argument.
        Globals.MainWindowInstance = new Arkanoid();
        Globals.Sounds = new Sounds( Globals.MainWindowInstance );
				
        // Run blocks until the main window closes; only after a normal return are the music
        // stopped and ALUT shut down.
        Application.Run(Globals.MainWindowInstance);

        Globals.Music.Stop();
        Tao.OpenAl.Alut.alutExit();
      } catch (Exception e) {
        // Any exception from start-up or from the message loop ends here. File.CreateText
        // overwrites log.txt, so the log holds only the last failure, first the message and then
        // the full trace.
        TextWriter outfile = File.CreateText(Application.StartupPath + @"\log.txt");
        outfile.WriteLine(e.Message);
        outfile.WriteLine(e.ToString());
        outfile.Flush();
        outfile.Close();
      }
    }


    protected override void OnKeyDown(KeyEventArgs e) {
      // Escape first releases a captured cursor. The key is still passed on to the game like every
      // other key.
      if (e.KeyCode == Keys.Escape) {
        if (OGLPanel.CurserCaptured) {
          OGLPanel.FreeCursorFromPanel();
        }
      }

      Globals.GameInstance.OnKeyPress(e.KeyCode);

      base.OnKeyDown (e);
    }
    protected override void OnKeyUp(KeyEventArgs e) {
      Globals.GameInstance.OnKeyRelease(e.KeyCode);

      base.OnKeyUp (e);
    }


    /// <summary>
    /// The main window stays hidden while the modal editor is open. ShowDialog blocks, so Show runs
    /// only after the editor closes.
    /// </summary>
    private void mnLeveleditorStart_Click(object sender, System.EventArgs e) {
      LevelEditor lvle = new LevelEditor();
      this.Hide();

      lvle.ShowDialog();
      lvle.Dispose();

      this.Show();
    }

    private void mnQMAbout_Click(object sender, System.EventArgs e) {
      About ab = new About();
      ab.ShowDialog();
      ab.Dispose();
    }

    private void mnGameNew_Click(object sender, System.EventArgs e) {
      // The synchroniser panel is hidden before the campaign chooser opens, so the game panel is
      // the visible one.
      SynchPanel.Hide();
			OGLPanel.BringToFront();

			CampaignChooser ccsr = new CampaignChooser();
      if (ccsr.ShowDialog() == DialogResult.OK) {
        OGLPanel.Refresh();

        // While a game runs, the editor, settings, New and synchronise entries are disabled, and
        // Restart and Stop are enabled. Stop reverses exactly these flags.
        mnEditor.Enabled = false;
        mnSettings.Enabled = false;
        mnGameNew.Enabled = false;
        mnGameRestart.Enabled = true;
        mnGameStop.Enabled = true;
				mnSynchronize.Enabled = false;

        // The campaign file is the chosen entry's text plus ".xml". For example, an entry
        // "Classic" gives CampaignsBasePath + "Classic.xml".
        OGLPanel.enableOpenGL( Globals.CampaignsBasePath + ccsr.cbCampaigns.SelectedItem.ToString() + ".xml" );
      }
      ccsr.Dispose();


    }

    private void mnGameExit_Click(object sender, System.EventArgs e) {
      Application.Exit();
    }

    private void mnGameRestart_Click(object sender, System.EventArgs e) {
      Globals.GameInstance.Restart();
      // Restarting the game also confines the cursor to the panel again.
      OGLPanel.ClipCursorToPanel();
    }

    private void mnGameStop_Click(object sender, System.EventArgs e) {
      // Rendering is turned off and skins are unloaded before the menu returns to its idle state.
      OGLPanel.disableOpenGL();
			Globals.Skins.UnloadSkins();

			mnEditor.Enabled = true;
      mnSettings.Enabled = true;
      mnGameNew.Enabled = true;
      mnGameRestart.Enabled = false;
      mnGameStop.Enabled = false;
      mnSynchronize.Enabled = true;
    }

    private void mnGameHighscores_Click(object sender, System.EventArgs e) {
      Highscores HSfrm = new Highscores();
      HSfrm.ShowDialog();
      HSfrm.Dispose();
    }

		private void mnCampaignBuilderStart_Click(object sender, System.EventArgs e) {
			CampaignBuilder cbdr = new CampaignBuilder();
			this.Hide();

			cbdr.ShowDialog();
			cbdr.Dispose();

			this.Show();
		}

    private void mnQMHelp_Click(object sender, System.EventArgs e) {
      Help help = new Help(Application.StartupPath + "\\" + Help.helpFilename);
      help.ShowDialog();
    }
    private void mnSynchronize_Click(object sender, System.EventArgs e) {
      // The synchroniser is shown in front of the game panel, then compares levels. The Game menu
      // flags are left as they are.
      SynchPanel.Show();
      SynchPanel.BringToFront();
      SynchPanel.CheckDifferences();
    }

    private void mnSettingsUser_Click(object sender, System.EventArgs e) {
      SetUser usr = new SetUser();
      usr.ShowDialog();
      usr.Dispose();
    }

    private void mnSettingsConfig_Click(object sender, System.EventArgs e) {
      Configure cfgdlg = new Configure();
      cfgdlg.ShowDialog();
      cfgdlg.Dispose();
    }

    private void mnQmCheckVersion_Click(object sender, System.EventArgs e)
    {
      string version = "0.0.0.0";
      // The cursor is read from the global main window but set on this form. These are the same
      // object when this form is the main window.
      Cursor oldCurser = Globals.MainWindowInstance.Cursor;
      try 
      {
        this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
        VersionWS.VersionWS vws = new global::Arkanoid.VersionWS.VersionWS();
        // The web-service timeout comes from the loaded configuration.
        vws.Timeout = Globals.Config.WebServiceTimeout;
        version = vws.GetLastestVersion();
      } 
      catch (Exception)
      {
        // Any failure while contacting the service shows this message and leaves the handler,
        // after the finally block has restored the cursor.
        MessageBox.Show("The version server is not reachable. Please try again later.", "Version Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      finally 
      {
        // The cursor is restored even when the call fails.
        this.Cursor = oldCurser;
      }

      Version latestVer = new Version( version );
      Version currentVer = new Version( "1.1.8.3" );
      if (currentVer.CompareTo(latestVer) >= 0)
        MessageBox.Show("Your Version (1.1.8.3) is up to date!", "Version Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
      else
      {
        MessageBox.Show("The latest version is " + version + " - please update your Version (1.1.8.3) !", "Version Check", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        // Opening the download page needs a browser; where none is set up (Mono without
        // xdg-open) Process.Start throws, and the message above has told the user already.
        try
        {
          System.Diagnostics.Process.Start("http://downloads.example/Software/Arkanoid/Arkanoid.aspx");
        }
        catch (System.ComponentModel.Win32Exception)
        {
        }
      }
    }

    private void mnGameHallofFame_Click(object sender, System.EventArgs e)
    {
      HallofFame HOFfrm = new HallofFame();
      HOFfrm.ShowDialog();
      HOFfrm.Dispose();
    }
    /// <summary>
    /// Returns the form itself.
    /// </summary>
    public Arkanoid Instance {
      get 
      {
        return this;
      }
    }
  }
}
