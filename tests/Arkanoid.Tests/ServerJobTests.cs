using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Arkanoid.Tests
{
    /// <summary>
    /// The jobs that talk to the game server, run from the game's menus against the stand-in
    /// server test.sh starts (App.config points the services at it). All tests of a run share that
    /// server, so every campaign, level and player made here is named with a suffix of its own.
    /// </summary>
    public class ServerJobTests
    {
        private readonly string mId = Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void SubmitLevelSendsTheLevelSavedInTheLevelEditor()
        {
            GameProgram.Start();
            Globals.Config.UserName = "editor" + mId;
            GameProgram.ClickMenu("Editor", "Leveleditor");
            LevelEditor editor = GameProgram.WaitForForm<LevelEditor>();
            string file = GameFile("Levels", "made" + mId);
            ClickMenu(editor, "Level", "Save as...");
            ChooseFile(Field<FileDialog>(editor, "saveLevelDialog"), file);
            Assert.StartsWith("Level saved as", WaitForMessage());
            ClickMenu(editor, "EvraRel", "Submit Level to EvraRel...");
            Assert.Equal("Level submitted.", ClickSubmit(GameProgram.WaitForForm<SubmitLevel>()));
            GameProgram.CloseDialog(editor);
            Assert.Equal(File.ReadAllBytes(file), new LevelWS.LevelWS().GetLevelData("made" + mId, Level.LoadFromFile(file).LevelVersion));
            File.Delete(file);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void CampaignbuilderSubmitsACampaignWithItsLevels()
        {
            GameProgram.Start();
            Globals.Config.UserName = "builder" + mId;
            PutLevel("built" + mId, 1);
            Assert.Equal("Campaign built" + mId + " submitted.", BuildAndSubmit("built" + mId));
            Assert.Equal(File.ReadAllBytes(GameFile("Campaigns", "built" + mId)), new CampaignWS.CampaignWS().GetCampaignData("built" + mId, 1));
            StopAndDelete("built" + mId);
        }

        [Fact]
        public void CampaignbuilderNamesTheLevelsTheServerLacks()
        {
            GameProgram.Start();
            Globals.Config.UserName = "builder" + mId;
            File.Copy(GameFile("Levels", "level1"), GameFile("Levels", "local" + mId));
            Assert.StartsWith("These levels of the campaign are not on the server:\n    local" + mId + ".xml\n", BuildAndSubmit("local" + mId));
            Assert.DoesNotContain(new CampaignWS.CampaignWS().GetCampaignListOnServer(), delegate (CampaignWS.CampaignEntry entry) { return entry.CampaignName == "local" + mId; });
            StopAndDelete("local" + mId);
        }

        [Fact]
        public void SubmitScoreSendsThePointsAndTheConfiguredPlayer()
        {
            Campaign campaign = StartWithCampaign("scorer");
            GameProgram.PostOnUi(delegate { new SubmitScore(4321, campaign).ShowDialog(Globals.MainWindowInstance); });
            Assert.Equal("Score submitted.", ClickSubmit(GameProgram.WaitForForm<SubmitScore>()));
            HighscoreWS.HighscoreEntry[] scores;
            Assert.Equal(HighscoreWS.ReturnCode.OK, new HighscoreWS.HighscoreWS().GetHighscores(campaign.Name, campaign.CampaignVersion, "", out scores));
            Assert.Equal("scorer" + mId, Assert.Single(scores).PlayerName);
            Assert.Equal(4321, scores[0].Score);
            StopAndDelete(campaign.Name);
        }

        [Fact]
        public void HighscoresListTheScoresOfTheChosenCampaign()
        {
            Campaign campaign = StartWithCampaign("ranked");
            PutScore(campaign, 777);
            DataGrid grid = ShowHighscores(campaign.Name);
            object[] row = null;
            int shown = 0;
            GameProgram.OnUi(delegate
            {
                row = new object[] { grid[0, 0], grid[0, 1], grid[0, 2], grid[0, 3] };
                shown = grid.VisibleRowCount;
            });
            GameProgram.CloseDialog(grid.FindForm());
            Assert.Equal(new object[] { "1.", "ranked" + mId, 777 }, new object[] { row[0], row[1], row[2] });
            Assert.InRange((DateTime)row[3], DateTime.Now.AddMinutes(-5), DateTime.Now);
            Assert.Equal(1, shown);
            StopAndDelete(campaign.Name);
        }

        [Fact]
        public void HighscoresTellOfACampaignTheServerNeverReceived()
        {
            GameProgram.Start();
            Campaign campaign = new Campaign();
            campaign.levelNames.Add("level1.xml");
            campaign.SaveToFile(GameFile("Campaigns", "unsent" + mId));
            DataGrid grid = ShowHighscores("unsent" + mId);
            string text = null;
            Rectangle area = Rectangle.Empty;
            GameProgram.OnUi(delegate
            {
                Control label = grid.Parent.Controls["lblConnecting"];
                text = label.Visible ? label.Text : "";
                area = label.RectangleToScreen(label.ClientRectangle);
            });
            // The text must also be drawn: Mono once left this label an unpainted box.
            int textPixels = 0;
            for (int i = 0; i < 30 && textPixels == 0; i++)
            {
                Thread.Sleep(100);
                textPixels = DarkPixelsOnScreen(area);
            }
            GameProgram.CloseDialog(grid.FindForm());
            Assert.Equal("This campaign is not listed on the server!", text);
            Assert.NotEqual(0, textPixels);
            File.Delete(campaign.filename);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void HallOfFameListsPlayersWithRanksAndScores()
        {
            Campaign campaign = StartWithCampaign("famous");
            PutScore(campaign, 99999);
            GameProgram.ClickMenu("Game", "Hall of Fame");
            HallofFame hallOfFame = GameProgram.WaitForForm<HallofFame>();
            DataGrid grid = Field<DataGrid>(hallOfFame, "dgHallOfFame");
            string rank = null;
            int expectedRank = 0, score = 0, shown = 0;
            GameProgram.WaitUntil(delegate
            {
                GameProgram.OnUi(delegate
                {
                    BindingManagerBase rows = grid.BindingContext[grid.DataSource, grid.DataMember];
                    for (int i = 0; i < rows.Count; i++)
                        if ((string)grid[i, 2] == "famous" + mId)
                        {
                            expectedRank = i + 1;
                            rank = (string)grid[i, 0];
                            score = (int)grid[i, 1];
                        }
                    shown = grid.VisibleRowCount;
                });
                return rank != null && shown > 0 && hallOfFame.Cursor != Cursors.WaitCursor;
            });
            GameProgram.CloseDialog(hallOfFame);
            Assert.Equal(expectedRank + ".", rank);
            Assert.Equal(99999, score);
            StopAndDelete(campaign.Name);
        }

        [Fact]
        public void SynchronizeDownloadsWhatTheDiskLacksAndTheCampaignThenPlays()
        {
            GameProgram.Start();
            Globals.Config.UserName = "shared" + mId;
            string[] before = Directory.GetFiles(GameFile("Campaigns", "")).Concat(Directory.GetFiles(GameFile("Levels", ""))).ToArray();
            string missing = PutLevel("missing" + mId, 1);
            Campaign campaign = PutCampaign("shared" + mId, missing);
            string older = PutLevel("older" + mId, 2);
            File.Delete(missing);
            File.Delete(campaign.filename);
            File.Copy(GameFile("Levels", "level1"), older, true);
            GameProgram.ClickMenu("Game", "Synchronize Levels");
            Synchronizer synchronizer = Field<Synchronizer>(Globals.MainWindowInstance, "SynchPanel");
            DataGrid grid = Field<DataGrid>(synchronizer, "dgDifferences");
            Hashtable rows = new Hashtable();
            GameProgram.WaitUntil(delegate
            {
                GameProgram.OnUi(delegate
                {
                    for (int i = 0; grid.DataSource != null && i < ((IList)grid.DataSource).Count; i++)
                        rows[grid[i, 0]] = grid[i, 1] + " " + grid[i, 2] + " " + grid[i, 3];
                });
                return rows.ContainsKey("older" + mId);
            });
            Assert.Equal("Campaign download 1", rows["shared" + mId]);
            Assert.Equal("Level download 1", rows["missing" + mId]);
            Assert.Equal("Level 1 2", rows["older" + mId]);
            GameProgram.OnUi(delegate { Field<Button>(synchronizer, "btnSynch").PerformClick(); });
            Assert.Equal(new CampaignWS.CampaignWS().GetCampaignData("shared" + mId, 1), File.ReadAllBytes(campaign.filename));
            Assert.Equal(2, Level.LoadFromFile(older).LevelVersion);
            // The check after synchronizing refills the same list; a level the server has gained
            // meanwhile needs a row of the grid's own, as the next check shows.
            File.Delete(PutLevel("later" + mId, 1));
            rows.Clear();
            GameProgram.ClickMenu("Game", "Synchronize Levels");
            GameProgram.WaitUntil(delegate
            {
                GameProgram.OnUi(delegate
                {
                    for (int i = 0; i < ((IList)grid.DataSource).Count; i++)
                        rows[grid[i, 0]] = grid.GetCellBounds(i, 0);
                });
                return rows.ContainsKey("later" + mId);
            });
            GameProgram.ClickMenu("Game", "New");
            CampaignChooser chooser = GameProgram.WaitForForm<CampaignChooser>();
            GameProgram.OnUi(delegate
            {
                chooser.cbCampaigns.SelectedItem = "shared" + mId;
                Field<Button>(chooser, "btnOK").PerformClick();
            });
            Level playing = null;
            GameProgram.WaitUntil(delegate
            {
                playing = Field<Level>(Globals.GameInstance, "mCurrentLevel");
                return playing != null && playing.filename.EndsWith("missing" + mId + ".xml");
            });
            GameProgram.ClickMenu("Game", "Stop");
            foreach (string file in Directory.GetFiles(GameFile("Campaigns", "")).Concat(Directory.GetFiles(GameFile("Levels", ""))))
                if (Array.IndexOf(before, file) < 0)
                    File.Delete(file);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void CheckVersionSaysTheGameIsUpToDate()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("?", "Check Version");
            Assert.Equal("Your Version (1.1.8.3) is up to date!", WaitForMessage());
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void CheckVersionTellsThatTheServerIsUnreachable()
        {
            GameProgram.Start();
            const string key = "Arkanoid.VersionWS.VersionWS";
#pragma warning disable 618 // the game reads its service addresses this way
            NameValueCollection settings = System.Configuration.ConfigurationSettings.AppSettings;
#pragma warning restore 618
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            string url = settings[key];
            settings[key] = "http://127.0.0.1:9/VersionWS.asmx";
            GameProgram.ClickMenu("?", "Check Version");
            string message = WaitForMessage();
            settings[key] = url;
            Assert.Equal("The version server is not reachable. Please try again later.", message);
            Assert.True(GameProgram.Stop());
        }

        /// <summary>
        /// The path of name.xml in the game's folder, e.g. Levels; with an empty name, the folder.
        /// </summary>
        private static string GameFile(string folder, string name)
        {
            return Path.Combine(Application.StartupPath, folder, name == "" ? "" : name + ".xml");
        }

        /// <summary>
        /// Starts the game with a player of this test's own and puts a campaign of one new level,
        /// both named name and the test's suffix, on the server.
        /// </summary>
        private Campaign StartWithCampaign(string name)
        {
            GameProgram.Start();
            Globals.Config.UserName = name + mId;
            return PutCampaign(name + mId, PutLevel(name + mId, 1));
        }

        /// <summary>
        /// Stops the game and deletes the campaign and the level of that name.
        /// </summary>
        private static void StopAndDelete(string name)
        {
            Assert.True(GameProgram.Stop());
            File.Delete(GameFile("Levels", name));
            File.Delete(GameFile("Campaigns", name));
        }

        /// <summary>
        /// Copies the shipped level1.xml to Levels\name.xml with the given LevelVersion and submits
        /// it as the configured player, as the level editor's Submit Level does; returns the file.
        /// </summary>
        private static string PutLevel(string name, byte version)
        {
            Level level = Level.LoadFromFile(GameFile("Levels", "level1"));
            level.LevelVersion = version;
            level.SaveToFile(GameFile("Levels", name));
            level = Level.LoadFromFile(level.filename);
            Assert.Equal(LevelWS.ReturnCode.OK, new LevelWS.LevelWS().SubmitLevel(name, version, File.ReadAllBytes(level.filename), level.MD5Hash, "", Globals.Config.UserName, Globals.Config.UserPasswordPlain));
            return level.filename;
        }

        /// <summary>
        /// Saves a campaign of the level file in Campaigns\name.xml and submits it as the configured
        /// player, as the Campaignbuilder does; returns the campaign as the game loads it.
        /// </summary>
        private static Campaign PutCampaign(string name, string levelFile)
        {
            Campaign campaign = new Campaign();
            campaign.levelNames.Add(Path.GetFileName(levelFile));
            campaign.SaveToFile(GameFile("Campaigns", name));
            campaign = Campaign.LoadFromFile(campaign.filename);
            object[] levelNames = campaign.levelNames.ToArray();
            Assert.Equal(CampaignWS.ReturnCode.OK, new CampaignWS.CampaignWS().SubmitCampaign(name, campaign.CampaignVersion, ref levelNames, File.ReadAllBytes(campaign.filename), campaign.MD5Hash, "", Globals.Config.UserName, Globals.Config.UserPasswordPlain));
            return campaign;
        }

        /// <summary>
        /// Submits points in campaign for the configured player, as SubmitScore does at game over.
        /// </summary>
        private static void PutScore(Campaign campaign, int points)
        {
            Assert.Equal(HighscoreWS.ReturnCode.OK, new HighscoreWS.HighscoreWS().SubmitScore(campaign.Name, campaign.CampaignVersion, campaign.MD5Hash, points, "", Globals.Config.UserName, Globals.Config.UserPasswordPlain));
        }

        /// <summary>
        /// Opens the Campaignbuilder, puts Levels\name.xml into a new campaign, saves it as
        /// Campaigns\name.xml and submits it from the builder's menu; closes the builder and
        /// returns the message shown.
        /// </summary>
        private static string BuildAndSubmit(string name)
        {
            GameProgram.ClickMenu("Editor", "Campaignbuilder");
            CampaignBuilder builder = GameProgram.WaitForForm<CampaignBuilder>();
            GameProgram.OnUi(delegate
            {
                Field<ListBox>(builder, "lbLevels").SelectedItem = name + ".xml";
                Field<Button>(builder, "btnAdd").PerformClick();
            });
            ClickMenu(builder, "Campaign", "Save as...");
            ChooseFile(Field<FileDialog>(builder, "saveCampaignDialog"), GameFile("Campaigns", name));
            Assert.StartsWith("Campaign saved as", WaitForMessage());
            ClickMenu(builder, "Campaign", "Submit Campaign to EvraRel...");
            string message = WaitForMessage();
            GameProgram.CloseDialog(builder);
            return message;
        }

        /// <summary>
        /// Clicks Submit in a SubmitLevel or SubmitScore dialog, closes it and returns the result
        /// it showed.
        /// </summary>
        private static string ClickSubmit(Form dialog)
        {
            string result = null;
            GameProgram.OnUi(delegate
            {
                Field<Button>(dialog, "btnSubmit").PerformClick();
                result = Field<Label>(dialog, "lblResult").Text;
            });
            GameProgram.CloseDialog(dialog);
            return result;
        }

        /// <summary>
        /// Opens Game › Highscores, chooses the campaign and waits for its answer; returns the grid.
        /// </summary>
        /// <summary>
        /// Counts the pixels in an area of the X display that are as dark as text.
        /// </summary>
        private static int DarkPixelsOnScreen(Rectangle area)
        {
            using (Bitmap shot = new Bitmap(area.Width, area.Height))
            {
                using (Graphics graphics = Graphics.FromImage(shot))
                    graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                int dark = 0;
                for (int x = 0; x < area.Width; x++)
                    for (int y = 0; y < area.Height; y++)
                        if (shot.GetPixel(x, y).GetBrightness() < 0.25f)
                            dark++;
                return dark;
            }
        }

        private static DataGrid ShowHighscores(string campaignName)
        {
            GameProgram.ClickMenu("Game", "Highscores");
            Highscores highscores = GameProgram.WaitForForm<Highscores>();
            ComboBox campaigns = Field<ComboBox>(highscores, "cbCampaigns");
            Func<bool> answered = delegate
            {
                bool enabled = false;
                GameProgram.OnUi(delegate { enabled = campaigns.Enabled; });
                return enabled;
            };
            GameProgram.WaitUntil(answered);
            GameProgram.OnUi(delegate { campaigns.SelectedItem = campaignName; });
            GameProgram.WaitUntil(answered);
            return Field<DataGrid>(highscores, "dgHighscores");
        }

        /// <summary>
        /// Clicks the item of a form's own menu, e.g. "Campaign", "Save as...", without waiting
        /// for the dialogs it opens.
        /// </summary>
        private static void ClickMenu(Form form, string menu, string item)
        {
            GameProgram.PostOnUi(delegate { MenuItemOf(MenuItemOf(form.Menu, menu), item).PerformClick(); });
        }

        private static MenuItem MenuItemOf(Menu menu, string text)
        {
            foreach (MenuItem item in menu.MenuItems)
                if (item.Text == text)
                    return item;
            return null;
        }

        /// <summary>
        /// Waits for the file dialog to show, then enters path as the file name and clicks its
        /// Open or Save button.
        /// </summary>
        private static void ChooseFile(FileDialog dialog, string path)
        {
            ComboBox fileName = Field<ComboBox>(dialog, "fileNameComboBox");
            bool shown = false;
            GameProgram.WaitUntil(delegate
            {
                GameProgram.OnUi(delegate { shown = fileName.Visible; });
                return shown;
            });
            GameProgram.OnUi(delegate
            {
                fileName.Text = path;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            });
        }

        /// <summary>
        /// Waits for a message box, closes it and returns its text (Mono's MessageBoxForm keeps it
        /// in msgbox_text).
        /// </summary>
        private static string WaitForMessage()
        {
            Type boxType = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
            Form box = (Form)typeof(GameProgram).GetMethod("WaitForForm").MakeGenericMethod(boxType).Invoke(null, null);
            string text = Field<string>(box, "msgbox_text");
            GameProgram.CloseDialog(box);
            return text;
        }

        /// <summary>
        /// Reads a private field, declared by the object's class or one it derives from.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(target);
            }
        }
    }
}
