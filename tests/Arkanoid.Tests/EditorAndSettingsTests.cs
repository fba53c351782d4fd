/*
 * Tests that drive the running game through its own menus and dialogs on the UI thread: each test
 * starts the program with GameProgram.Start, changes controls inside GameProgram.OnUi, and reads
 * the result back after reopening a form, reloading a file or restarting. Menu clicks that may
 * open a modal dialog are posted with ClickFormMenu rather than run and waited on, so the next
 * step has to wait for the dialog or message box by its type name and answer it. The tests share
 * Globals and files on disk: levels, campaigns and config.xml. Each test that writes one of these
 * deletes it or resets it in a finally block, and each run ends with GameProgram.Stop, which must
 * return true.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Arkanoid.Tests
{
    /// <summary>
    /// The level editor, the campaign builder, the settings dialogs, help and exit, as the main
    /// window's menus open them.
    /// </summary>
    public class EditorAndSettingsTests
    {
        /// <summary>
        /// The level name carries its extension because it is typed into both the Save and Open
        /// dialogs and deleted as is.
        /// </summary>
        private const string TestLevel = "EditorTestLevel.xml";
        /// <summary>
        /// The campaign is saved under this bare name but opened and deleted as this name plus
        /// ".xml".
        /// </summary>
        private const string TestCampaign = "EditorTestCampaign";

        [Fact]
        public void LevelEditorSavesALevelAndOpensItAgain()
        {
            GameProgram.Start();
            // Registers a tune so the editor's music combo can offer "tune", which is selected
            // below and expected back after reopening.
            GameProgram.OnUi(delegate { Globals.Music.musicnames.Add(Globals.MusicBasePath + "tune.mp3"); });
            try
            {
                LevelEditor editor = OpenLevelEditor();
                ClickFormMenu(editor, "Level", "New");
                // Starting a new level shows a message box that must be closed before the editor
                // takes input again.
                CloseMessageBox();
                GameProgram.OnUi(delegate
                {
                    Find<ComboBox>(editor, "comboBoxBlockTypeName").SelectedItem = "Green";
                    // Paints cell (0,0) with the Green type selected just before.
                    PressMouse(editor, MouseButtons.Left, 0, 0);
                    Find<ComboBox>(editor, "comboBoxBlockPowerup").SelectedItem = "Money";
                    Find<ComboBox>(editor, "comboBoxBlockTypeName").SelectedItem = "Blue";
                    PressMouse(editor, MouseButtons.Left, 1, 0);
                    // A middle press on (0,0) picks that cell's block type back into the type
                    // combo, so the left press that follows paints (2,3) Green rather than Blue.
                    PressMouse(editor, MouseButtons.Middle, 0, 0);
                    PressMouse(editor, MouseButtons.Left, 2, 3);
                    Find<ComboBox>(editor, "comboBoxMusic").SelectedItem = "tune";
                    Find<ComboBox>(editor, "comboBoxSkin").SelectedItem = "space";
                    TextBox points = Find<TextBox>(editor, "tbxLevelFinishPoints");
                    // The box is focused before its text is set, the way a user typing into it
                    // would.
                    points.Focus();
                    points.Text = "350";
                });
                ClickFormMenu(editor, "Level", "Save as...");
                AnswerFileDialog(TestLevel);
                CloseMessageBox();
                // Leaving the editor returns to the main window; the editor is reopened only once
                // that window is visible again.
                ClickFormMenu(editor, "EvraRel", "Exit");
                GameProgram.WaitUntil(delegate { return EditorClosedAndMainShown(); });

                editor = OpenLevelEditor();
                ClickFormMenu(editor, "Level", "Open...");
                AnswerFileDialog(TestLevel);
                CloseMessageBox();
                string shown = null;
                GameProgram.OnUi(delegate
                {
                    // Reads music, skin, finish points and power-up as the reopened level shows
                    // them, in the order the expected string lists them.
                    shown = Find<ComboBox>(editor, "comboBoxMusic").Text + " " + Find<ComboBox>(editor, "comboBoxSkin").Text + " "
                        + Find<TextBox>(editor, "tbxLevelFinishPoints").Text + " " + Find<ComboBox>(editor, "comboBoxBlockPowerup").Text;
                    // Cell (3,3) was never painted, so its middle press is expected to read "new
                    // BlockType".
                    foreach (int[] cell in new int[][] { new int[] { 0, 0 }, new int[] { 1, 0 }, new int[] { 2, 3 }, new int[] { 3, 3 } })
                    {
                        PressMouse(editor, MouseButtons.Middle, cell[0], cell[1]);
                        shown += " " + Find<ComboBox>(editor, "comboBoxBlockTypeName").Text;
                    }
                    editor.Close();
                });
                // The trace behind this string: tune, space and 350 come from the settings above,
                // Money from the power-up, then Green at (0,0), Blue at (1,0), Green at (2,3) and
                // "new BlockType" for the empty (3,3).
                Assert.Equal("tune space 350 Money Green Blue Green new BlockType", shown);
            }
            finally
            {
                // Runs whether the test passes or fails: it removes the saved level and the
                // default level file, then stops the program.
                File.Delete(Globals.LevelsBasePath + TestLevel);
                File.Delete(Level.defaultfilename);
                Assert.True(GameProgram.Stop());
            }
        }

        [Fact]
        public void CampaignBuilderSavesTheLevelOrderWhichNewAndHighscoresList()
        {
            GameProgram.Start();
            try
            {
                CampaignBuilder builder = OpenCampaignBuilder();
                GameProgram.OnUi(delegate
                {
                    // Each item is selected in the available-levels list and then added, so the
                    // campaign list becomes level2, level1, level2.
                    foreach (string level in new string[] { "level2.xml", "level1.xml", "level2.xml" })
                    {
                        Find<ListBox>(builder, "lbLevels").SelectedItem = level;
                        Find<Button>(builder, "btnAdd").PerformClick();
                    }
                    // Up moves the selected entry one place higher; the expected order level2,
                    // level2, level1 shows this is the last entry added.
                    Find<Button>(builder, "btnUp").PerformClick();
                });
                ClickFormMenu(builder, "Campaign", "Save as...");
                AnswerFileDialog(TestCampaign);
                CloseMessageBox();
                ClickFormMenu(builder, "Campaign", "Exit");
                GameProgram.WaitUntil(delegate { return EditorClosedAndMainShown(); });

                builder = OpenCampaignBuilder();
                ClickFormMenu(builder, "Campaign", "Open...");
                AnswerFileDialog(TestCampaign + ".xml");
                string order = null;
                // The opened campaign's list may fill after the dialog closes, so the test polls
                // until the joined item text is no longer empty.
                GameProgram.WaitUntil(delegate
                {
                    GameProgram.OnUi(delegate { order = string.Join(" ", ItemsOf(Find<ListBox>(builder, "lbCampaignLevels").Items)); });
                    return order != "";
                });
                GameProgram.OnUi(delegate { builder.Close(); });
                Assert.Equal("level2.xml level2.xml level1.xml", order);

                // A saved campaign must appear in the chooser that Game › New opens.
                GameProgram.ClickMenu("Game", "New");
                CampaignChooser chooser = GameProgram.WaitForForm<CampaignChooser>();
                string chosen = null;
                GameProgram.OnUi(delegate
                {
                    chosen = string.Join(" ", ItemsOf(chooser.cbCampaigns.Items));
                    chooser.Close();
                });
                Assert.Contains(TestCampaign, chosen);

                GameProgram.ClickMenu("Game", "Highscores");
                Highscores highscores = GameProgram.WaitForForm<Highscores>();
                ComboBox listed = null;
                // The combo is looked up once on the UI thread and then polled for its Enabled
                // state.
                GameProgram.OnUi(delegate { listed = Find<ComboBox>(highscores, "cbCampaigns"); });
                // The scores are fetched on a worker thread; the form may close once it is done.
                GameProgram.WaitUntil(delegate
                {
                    bool done = false;
                    GameProgram.OnUi(delegate { done = listed.Enabled; });
                    return done;
                });
                GameProgram.OnUi(delegate
                {
                    chosen = string.Join(" ", ItemsOf(listed.Items));
                    highscores.Close();
                });
                Assert.Contains(TestCampaign, chosen);
            }
            finally
            {
                File.Delete(Globals.CampaignsBasePath + TestCampaign + ".xml");
                Assert.True(GameProgram.Stop());
            }
        }

        [Fact]
        public void ConfigureSavesTheSettingsAndShowsThemAfterARestart()
        {
            GameProgram.Start();
            try
            {
                // Every changed value is set away from what the defaults show, so the check after
                // the restart can only pass if the values were saved.
                Configure configure = OpenDialog<Configure>("Configure Game");
                GameProgram.OnUi(delegate
                {
                    Find<CheckBox>(configure, "cbxParticleEffects").Checked = false;
                    Find<CheckBox>(configure, "cbxLighting").Checked = false;
                    Find<ComboBox>(configure, "cbMaxTexSize").SelectedItem = "256";
                    Find<NumericUpDown>(configure, "nudTimeout").Value = 5000;
                    // The dialog's accept button saves the settings; Restart then reads them from
                    // config.xml.
                    configure.AcceptButton.PerformClick();
                });
                Restart();
                configure = OpenDialog<Configure>("Configure Game");
                string shown = null;
                GameProgram.OnUi(delegate
                {
                    shown = Find<CheckBox>(configure, "cbxParticleEffects").Checked + " " + Find<CheckBox>(configure, "cbxLighting").Checked + " "
                        + Find<ComboBox>(configure, "cbMaxTexSize").Text + " " + Find<NumericUpDown>(configure, "nudTimeout").Value;
                    configure.Close();
                });
                // Booleans print as False, and a NumericUpDown value of 5000 prints without
                // decimals.
                Assert.Equal("False False 256 5000", shown);
                Assert.True(GameProgram.Stop());
            }
            finally
            {
                // Removes config.xml so later tests start with default settings.
                ResetConfig();
            }
        }

        [Fact]
        public void SetUserSavesTheNameAndOnlyTheEncryptedPassword()
        {
            GameProgram.Start();
            try
            {
                SetUser user = OpenDialog<SetUser>("Set User");
                GameProgram.OnUi(delegate
                {
                    Find<TextBox>(user, "tbxPlayer").Text = "Alice";
                    Find<TextBox>(user, "tbxPassword").Text = "s3cret!";
                    user.AcceptButton.PerformClick();
                });
                Restart();
                // config.xml is read back through the game's decrypting reader; the user name must
                // appear in plain text, and the password text must not appear anywhere in it.
                TextReader reader = Crypter.GetDecryptingTextReader(Application.StartupPath + "\\config.xml", false);
                string saved = reader.ReadToEnd();
                reader.Close();
                Assert.Contains("<UserName>Alice</UserName>", saved);
                Assert.DoesNotContain("s3cret", saved);
                user = OpenDialog<SetUser>("Set User");
                string shown = null;
                GameProgram.OnUi(delegate
                {
                    shown = Find<TextBox>(user, "tbxPlayer").Text + " " + Find<TextBox>(user, "tbxPassword").Text;
                    user.Close();
                });
                // The dialog still shows the password after the restart, so it is recovered from
                // whatever the file stores in its place.
                Assert.Equal("Alice s3cret!", shown);
                Assert.True(GameProgram.Stop());
            }
            finally
            {
                ResetConfig();
            }
        }

        [Fact]
        public void HelpShowsTheHelpText()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("?", "Help");
            Help help = GameProgram.WaitForForm<Help>();
            string text = null;
            GameProgram.OnUi(delegate
            {
                // Text holds the plain text of the box, so a "\rtf" substring would mean the help
                // file was shown as raw RTF source instead of rendered.
                text = Find<RichTextBox>(help, "richTextBox1").Text;
                help.Close();
            });
            Assert.Contains("Starting a game", text);
            Assert.DoesNotContain("\\rtf", text);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void HelpRegisterLinkWithoutABrowserLeavesTheGameRunning()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("?", "Help");
            Help help = GameProgram.WaitForForm<Help>();
            LinkLabel link = Find<LinkLabel>(help, "llbRegister");
            // Raised as a click on the link raises it; this machine has no browser to open.
            Exception thrown = Record.Exception(delegate
            {
                // OnLinkClicked is protected, so it is reached by reflection and given the label's
                // first link. Any exception it throws on the UI thread is expected to reach
                // Record.Exception and fail the test.
                GameProgram.OnUi(delegate { typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }); });
            });
            // The Help form is closed before the assertions so that a failing test still leaves no
            // dialog open.
            GameProgram.CloseDialog(help);
            Assert.Null(thrown);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void ExitEndsMain()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("Game", "Exit");
            Assert.True(GameProgram.WaitForEnd());
            // A normal exit leaves no log file behind.
            Assert.False(File.Exists(GameProgram.LogFile));
        }

        /// <summary>
        /// Opening a level rebuilds the editor's combo boxes; that must not change the loaded
        /// level's music and power-ups, nor the power-up of the block type being painted.
        /// </summary>
        [Fact]
        public void OpeningALevelKeepsItsMusicAndPowerUpsAndTheBlockTypes()
        {
            GameProgram.Start();
            Level saved = new Level();
            // The assertion below expects this block to reload with special power-up 4.
            saved[0, 0] = new Block(1, 4);
            saved.Musicname = "tune";
            saved.SaveToFile(Globals.LevelsBasePath + TestLevel);
            GameProgram.OnUi(delegate { Globals.Music.musicnames.Add(Globals.MusicBasePath + "tune.mp3"); });
            try
            {
                LevelEditor editor = OpenLevelEditor();
                // The power-up of block type 3 is noted before the open rebuilds the combo boxes,
                // and it is compared again after the save.
                int bluePowerUp = Globals.BlockTypes[3].PowerUp;
                // Selecting type 3 makes it the type being painted, the one whose power-up the
                // combo rebuild could otherwise overwrite.
                GameProgram.OnUi(delegate { Find<ComboBox>(editor, "comboBoxBlockTypeName").SelectedIndex = 3; });
                ClickFormMenu(editor, "Level", "Open...");
                AnswerFileDialog(TestLevel);
                CloseMessageBox();
                // Saving writes the level back exactly as the editor holds it after the open, so
                // the reload checks what opening did to it.
                ClickFormMenu(editor, "Level", "Save");
                CloseMessageBox();
                GameProgram.OnUi(delegate { editor.Close(); });

                Level reloaded = Level.LoadFromFile(Globals.LevelsBasePath + TestLevel);
                Assert.Equal("tune", reloaded.Musicname);
                Assert.Equal(4, reloaded[0, 0].SpecialPowerUp);
                // A nonzero starting value lets the next check catch a reset to zero.
                Assert.NotEqual(0, bluePowerUp);
                Assert.Equal(bluePowerUp, Globals.BlockTypes[3].PowerUp);
            }
            finally
            {
                File.Delete(Globals.LevelsBasePath + TestLevel);
                File.Delete(Level.defaultfilename);
                Assert.True(GameProgram.Stop());
            }
        }

        [Fact]
        public void ACampaignIsPlayedInItsLevelOrder()
        {
            GameProgram.Start();
            // The levels are added in the reverse of their file names' order, so the check shows
            // that the campaign order is followed rather than name order.
            Campaign campaign = new Campaign();
            campaign.levelNames.Add("level2.xml");
            campaign.levelNames.Add("level1.xml");
            campaign.SaveToFile(Globals.CampaignsBasePath + TestCampaign + ".xml");
            try
            {
                StartCampaign(TestCampaign);
                Assert.Equal("level2.xml", Path.GetFileName(CurrentLevel().filename));
                // Marking the level finished through the private state field makes the game move
                // on without playing the level.
                GameProgram.OnUi(delegate { SetGameField("mGameState", GameInstance.GameState.LevelFinished); });
                GameProgram.WaitUntil(delegate { return Path.GetFileName(CurrentLevel().filename) == "level1.xml"; });
                GameProgram.ClickMenu("Game", "Stop");
            }
            finally
            {
                File.Delete(Globals.CampaignsBasePath + TestCampaign + ".xml");
                Assert.True(GameProgram.Stop());
            }
        }

        [Fact]
        public void TheGameRunsWithoutLightingAndParticlesWhenTheyAreSwitchedOff()
        {
            GameProgram.Start();
            // Both flags are switched off before the game starts.
            Globals.Config.OpenGLLightingEnabled = false;
            Globals.Config.ParticleEffectsEnabled = false;
            ParticleProbe probe = new ParticleProbe();
            try
            {
                StartCampaign("Classic");
                float[] lighting = new float[16];
                GameProgram.OnUi(delegate
                {
                    // glGetFloatv writes 0 into the first element when lighting is disabled; only
                    // that element is read.
                    Tao.OpenGl.Gl.glGetFloatv(Tao.OpenGl.Gl.GL_LIGHTING, lighting);
                    ParticleSystemManager.Instance.AddOneTimeParticleSystem(probe);
                    // The probe is added and a manager update is run by hand; the probe must stay
                    // un-updated while particle effects are off.
                    ParticleSystemManager.Instance.Update(0.01);
                });
                GameProgram.ClickMenu("Game", "Stop");
                Assert.Equal(0f, lighting[0]);
                Assert.False(probe.Updated);
            }
            finally
            {
                ResetConfig();
                Assert.True(GameProgram.Stop());
            }
        }

        /// <summary>
        /// A particle system that only notes whether the manager updated it.
        /// </summary>
        private class ParticleProbe : ParticleSystem
        {
            /// <summary>
            /// Set by Update and read by the test after the manager's update.
            /// </summary>
            public bool Updated = false;

            public override void Render()
            {
            }

            public override void Update(double elapsedSeconds)
            {
                Updated = true;
            }

            public override void Reset()
            {
            }
        }

        private static LevelEditor OpenLevelEditor()
        {
            GameProgram.ClickMenu("Editor", "Leveleditor");
            return GameProgram.WaitForForm<LevelEditor>();
        }

        private static CampaignBuilder OpenCampaignBuilder()
        {
            GameProgram.ClickMenu("Editor", "Campaignbuilder");
            return GameProgram.WaitForForm<CampaignBuilder>();
        }

        /// <summary>
        /// Opens a dialog from the Settings menu by its item text and waits for a form of type T.
        /// </summary>
        private static T OpenDialog<T>(string item) where T : Form
        {
            GameProgram.ClickMenu("Settings", item);
            return GameProgram.WaitForForm<T>();
        }

        /// <summary>
        /// Game › New with the given campaign chosen; returns once the game runs.
        /// </summary>
        private static void StartCampaign(string name)
        {
            GameProgram.ClickMenu("Game", "New");
            CampaignChooser chooser = GameProgram.WaitForForm<CampaignChooser>();
            GameProgram.OnUi(delegate
            {
                chooser.cbCampaigns.SelectedItem = name;
                chooser.AcceptButton.PerformClick();
            });
            // CurrentLevel stays null until OpenGL is enabled and a level is loaded, so this wait
            // ends only once play has begun.
            GameProgram.WaitUntil(delegate { return CurrentLevel() != null; });
        }

        private static Level CurrentLevel()
        {
            Level level = null;
            GameProgram.OnUi(delegate
            {
                // Before OpenGL is enabled the level is left null, and callers treat that as "not
                // started yet".
                if (Globals.MainWindowInstance.OGLPanel.OpenGLEnabled)
                    level = (Level)typeof(GameInstance).GetField("mCurrentLevel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Globals.GameInstance);
            });
            return level;
        }

        private static void SetGameField(string name, object value)
        {
            // Writes a private field of the game instance by reflection; callers run it on the UI
            // thread.
            typeof(GameInstance).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Globals.GameInstance, value);
        }

        /// <summary>
        /// Presses a mouse button over a cell of the level editor's level panel.
        /// </summary>
        private static void PressMouse(LevelEditor editor, MouseButtons button, int column, int row)
        {
            // A cell becomes a point 5 pixels inside it: column times 22 and row times 12, so cell
            // (2,3) is pressed at (49, 41).
            MouseEventArgs args = new MouseEventArgs(button, 1, column * 22 + 5, row * 12 + 5, 0);
            // The panel's mouse-down handler is called directly with a null sender, which skips
            // real mouse input; the caller must already be on the UI thread.
            typeof(LevelEditor).GetMethod("PanelLevel_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { null, args });
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too and takes the first match; a missing name throws
            // IndexOutOfRangeException and the cast throws if the type differs.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Turns list or combo items into their display text so they can be joined and compared.
        /// </summary>
        private static string[] ItemsOf(System.Collections.IList items)
        {
            string[] texts = new string[items.Count];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = items[i].ToString();
            return texts;
        }

        /// <summary>
        /// Clicks an item of a form's own menu without waiting, as it may open a modal dialog.
        /// </summary>
        private static void ClickFormMenu(Form form, string menu, string item)
        {
            GameProgram.PostOnUi(delegate
            {
                // Every sub-item whose text matches is clicked; if no menu or item matches,
                // nothing happens and the caller's next wait times out.
                foreach (MenuItem top in form.Menu.MenuItems)
                    if (top.Text == menu)
                        foreach (MenuItem sub in top.MenuItems)
                            if (sub.Text == item)
                                sub.PerformClick();
            });
        }

        /// <summary>
        /// Waits for Mono's file dialog, types the file name into it and presses Save or Open.
        /// </summary>
        private static void AnswerFileDialog(string fileName)
        {
            // Finds the dialog by its type name, then types the name and accepts it in one UI
            // call.
            Form dialog = WaitForFormNamed("DialogForm");
            GameProgram.OnUi(delegate
            {
                TypeIntoFileNameBox(dialog, fileName);
                dialog.AcceptButton.PerformClick();
            });
        }

        /// <summary>
        /// The file name box is the dialog's only plain editable combo box.
        /// </summary>
        private static void TypeIntoFileNameBox(Control parent, string fileName)
        {
            foreach (Control control in parent.Controls)
            {
                // The test is on the exact ComboBox type, so subclasses are skipped; every match
                // gets the text, and the recursion walks all nested controls.
                if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                    control.Text = fileName;
                TypeIntoFileNameBox(control, fileName);
            }
        }

        /// <summary>
        /// Waits for a message box and closes it with its button.
        /// </summary>
        private static void CloseMessageBox()
        {
            // Matches the message box form by its type name, then presses its accept button.
            Form box = WaitForFormNamed("MessageBoxForm");
            GameProgram.OnUi(delegate { box.AcceptButton.PerformClick(); });
        }

        private static Form WaitForFormNamed(string typeName)
        {
            Form found = null;
            GameProgram.WaitUntil(delegate
            {
                GameProgram.OnUi(delegate
                {
                    // Only visible forms count; if more than one matches, the last one listed is
                    // returned.
                    foreach (Form form in Application.OpenForms)
                        if (form.GetType().Name == typeName && form.Visible)
                            found = form;
                });
                return found != null;
            });
            return found;
        }

        private static bool EditorClosedAndMainShown()
        {
            bool shown = false;
            // The editors hide the main window while they are open, so its being visible again
            // marks the editor as closed.
            GameProgram.OnUi(delegate { shown = Globals.MainWindowInstance.Visible; });
            return shown;
        }

        /// <summary>
        /// Ends the program and starts it again, which reads config.xml as a new process does.
        /// </summary>
        private static void Restart()
        {
            Assert.True(GameProgram.Stop());
            // The settings are reloaded from config.xml before the new start, so the new run sees
            // what the previous one saved.
            Globals.Config = Config.Load();
            GameProgram.Start();
        }

        /// <summary>
        /// Back to the default settings, as when the game starts without config.xml.
        /// </summary>
        private static void ResetConfig()
        {
            File.Delete(Application.StartupPath + "\\config.xml");
            // A fresh Config gives the default settings without reading any file.
            Globals.Config = new Config();
        }
    }
}
