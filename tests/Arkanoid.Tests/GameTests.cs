/*
 * Plays the shipped game end to end while stepping it from the test thread. NewGame starts the
 * program through GameProgram, picks the only campaign and pauses the game's own frame loop; Play
 * then calls GameUpdate on the UI thread with fixed frame times, so each run repeats exactly. Keys
 * and clicks reach the OpenGL panel as real X events, the mouse is fed straight to OnMouseMove,
 * and game state is read from private fields by reflection. Most tests call GameProgram.Stop
 * before their last asserts, so Main has returned even when one of those asserts fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Arkanoid.Tests
{
    /// <summary>
    /// A whole game of the shipped Classic campaign, started with Game › New and stepped with fixed
    /// frame times; keys and clicks come through the X server as a player's do.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Every simulated frame lasts one thirtieth of a second, so Play makes 30 GameUpdate calls
        /// per second of game time.
        /// </summary>
        private const double Frame = 1 / 30.0;

        /// <summary>X keysyms of the keys the game reads.</summary>
        private const int XkRight = 0xff53, XkEscape = 0xff1b, XkF2 = 0xffbf;

        /// <summary>
        /// Passed to alGetSourcei to read how many buffers the music source holds queued.
        /// </summary>
        private const int AlBuffersQueued = 0x1015;

        /// <summary>
        /// While a level runs, the first Game menu item is disabled and the third enabled; after
        /// Stop they swap.
        /// </summary>
        [Fact]
        public void NewPlaysTheChosenCampaignsFirstLevelAndStopReturnsToTheMenu()
        {
            GameInstance game = NewGame();
            Level level = Get<Level>(game, "mCurrentLevel");
            Assert.Equal("level1.xml", Path.GetFileName(level.filename));
            Assert.Equal("default", level.Skinname);
            Assert.Equal(GameInstance.GameState.BallOnShuttle, State(game));
            Assert.Equal(3, Get<int>(game, "mBallsTillDeath"));
            Assert.Equal(0, Get<int>(game, "mPoints"));
            MenuItem gameMenu = Globals.MainWindowInstance.Menu.MenuItems[0];
            Assert.False(gameMenu.MenuItems[0].Enabled);
            Assert.True(gameMenu.MenuItems[2].Enabled);

            GameProgram.ClickMenu("Game", "Stop");
            // The Stop click is posted, so the menu items are only checked once the panel reports
            // OpenGL switched off.
            GameProgram.WaitUntil(delegate { return !Globals.MainWindowInstance.OGLPanel.OpenGLEnabled; });
            Assert.True(gameMenu.MenuItems[0].Enabled);
            Assert.False(gameMenu.MenuItems[2].Enabled);
            Assert.True(GameProgram.Stop());
        }

        /// <summary>
        /// The shuttle follows the ball for up to 60 game seconds, and Play ends early only if the
        /// state leaves BallInAir. The state assert therefore proves no ball was lost, and each
        /// broken block must have paid at least 10 points.
        /// </summary>
        [Fact]
        public void ClickedBallBouncesOffTheShuttleAndBreaksBlocksForPoints()
        {
            GameInstance game = NewGame();
            Level level = Get<Level>(game, "mCurrentLevel");
            Launch(game);
            Play(game, 60, delegate { return State(game) != GameInstance.GameState.BallInAir; }, Under);
            int destroyed = 0;
            // Cells of type 0 are left out of the count whatever their health.
            foreach (Block block in level.mLevelArray)
                if (block.BlockType != 0 && block.CurrentHealth == 0)
                    destroyed++;
            Assert.True(GameProgram.Stop());
            Assert.Equal(GameInstance.GameState.BallInAir, State(game));
            Assert.True(destroyed > 5);
            Assert.True(Get<int>(game, "mPoints") >= 10 * destroyed);
        }

        /// <summary>
        /// The game starts with 3 balls. The first two losses each take one and put a new ball on
        /// the shuttle; the third leaves 0 and reaches GameOver.
        /// </summary>
        [Fact]
        public void EachLostBallCountsAndTheLastOneEndsTheGameInSubmitScore()
        {
            GameInstance game = NewGame();
            // balls is the count expected after each loss: 2, then 1.
            for (int balls = 2; balls >= 1; balls--)
            {
                Launch(game);
                // Away keeps the shuttle on the side of the field opposite the ball, so the ball
                // is lost within the 30 seconds.
                Play(game, 30, delegate { return State(game) != GameInstance.GameState.BallInAir; }, Away);
                Assert.Equal(balls, Get<int>(game, "mBallsTillDeath"));
                Assert.Equal(GameInstance.GameState.BallOnShuttle, State(game));
            }
            Launch(game);
            Play(game, 30, delegate { return State(game) == GameInstance.GameState.GameOver; }, Away);
            Assert.Equal(0, Get<int>(game, "mBallsTillDeath"));
            AssertGameEndsInSubmitScore(game);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void ClearedLevelGivesItsBonusCountsTheTimeDownAndTheLastEndsTheGame()
        {
            GameInstance game = NewGame();
            Launch(game);
            // Up to 900 game seconds (27000 frames) with the shuttle under the ball, until the
            // first level's countdown begins.
            Play(game, 900, delegate { return State(game) == GameInstance.GameState.PointsCountdown; }, Under);
            Level first = Get<Level>(game, "mCurrentLevel");
            Assert.True(first.LevelFinished());
            int points = Get<int>(game, "mPoints");
            // Running time is rounded up to whole seconds. For example, 42.3 s of play gives 43,
            // the number of points the countdown takes off.
            int seconds = (int)Math.Ceiling(first.RunningTime);
            // Power-ups still falling would land on the frozen shuttle during the countdown.
            Get<ArrayList>(first, "mActivePowerups").Clear();
            // The level's bonus is added on the countdown's first frame.
            Play(game, Frame);
            Assert.Equal(points + first.LevelFinishBonusPoints, Get<int>(game, "mPoints"));
            // The countdown gets one second more than the running time to reach the next level's
            // ball on the shuttle. Aim is null, since the shuttle plays no part here.
            Play(game, 1 + seconds, delegate { return State(game) == GameInstance.GameState.BallOnShuttle; }, null);
            Assert.Equal(points + first.LevelFinishBonusPoints - seconds, Get<int>(game, "mPoints"));
            Level second = Get<Level>(game, "mCurrentLevel");
            Assert.Equal("level2.xml", Path.GetFileName(second.filename));
            Assert.Equal("space", second.Skinname);
            // Classic holds two levels, so clearing the second goes to GameOver instead of another
            // countdown.
            Launch(game);
            Play(game, 900, delegate { return State(game) == GameInstance.GameState.GameOver; }, Under);
            Assert.True(second.LevelFinished());
            AssertGameEndsInSubmitScore(game);
            Assert.True(GameProgram.Stop());
        }

        /// <summary>
        /// Power-ups of every type from 1 below PowerupCount fall from y 40, 50 units right of the
        /// shuttle, and the shuttle catches them all within a second. Together they give a
        /// destroyer ball, a 150-wide shuttle, 10 points and a fourth ball; the timed effects still
        /// hold 9.5 seconds after the spawn and are gone by 10.5.
        /// </summary>
        [Fact]
        public void CaughtPowerupsActAndTheTimedOnesEndAfterTenSeconds()
        {
            GameInstance game = NewGame();
            Level level = Get<Level>(game, "mCurrentLevel");
            Shuttle shuttle = Get<Shuttle>(game, "mShuttle");
            Ball ball = Get<Ball>(game, "mBall");
            GameProgram.OnUi(delegate
            {
                for (int type = 1; type < Powerups.PowerupCount; type++)
                    level.SpawnPowerup((int)shuttle.CurrentPos + 50, 40, type);
            });
            Play(game, 1);
            Assert.True(ball.IsDestroyerBall);
            Assert.Equal(150, shuttle.mShuttleSize[0]);
            Assert.Equal(10, Get<int>(game, "mPoints"));
            Assert.Equal(4, Get<int>(game, "mBallsTillDeath"));
            Play(game, 8.5);
            Assert.True(ball.IsDestroyerBall);
            Play(game, 1);
            Assert.False(ball.IsDestroyerBall);
            // The shuttle is back to its width of 100 once the timed effect ends.
            Assert.Equal(100, shuttle.mShuttleSize[0]);
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void ArrowKeyBlowsWindUntilTheGaugeIsEmpty()
        {
            GameInstance game = NewGame();
            Ball ball = Get<Ball>(game, "mBall");
            PowerupManager powerups = Get<PowerupManager>(game, "mPowerupManager");
            Launch(game);
            // The key event reaches the game through the UI thread's message loop, not through
            // Play, so the test waits until mKeys has recorded it.
            Key(XkRight, true);
            GameProgram.WaitUntil(delegate { return (bool)Get<Hashtable>(game, "mKeys")[Keys.Right]; });
            Play(game, 1, delegate { return false; }, Under);
            // After one second of wind, the ball's gravity has an x part of 500 and the gauge
            // reads between 75 and 77.
            Assert.Equal(500.0f, Ball.gravity.x);
            Assert.True(ball.windAllowed);
            Assert.InRange(Get<float>(powerups, "mCurrentWindPower"), 75f, 77f);
            // Up to 4 more seconds drain the gauge below 1, which ends windAllowed.
            Play(game, 4, delegate { return !ball.windAllowed; }, Under);
            Assert.False(ball.windAllowed);
            Assert.True(Get<float>(powerups, "mCurrentWindPower") < 1f);
            // The release is also awaited, so mKeys shows the key up again before the program
            // stops.
            Key(XkRight, false);
            GameProgram.WaitUntil(delegate { return !(bool)Get<Hashtable>(game, "mKeys")[Keys.Right]; });
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void EscapePausesAndFreesTheCursorAndAClickResumes()
        {
            GameInstance game = NewGame();
            OpenGLPanel panel = Globals.MainWindowInstance.OGLPanel;
            // NewGame paused the frame loop; Escape has to set the flag again.
            GameProgram.OnUi(delegate { game.Pause = false; });
            Key(XkEscape, true);
            Key(XkEscape, false);
            // One Escape both pauses the game and releases the captured cursor; a click on the
            // panel then undoes both.
            GameProgram.WaitUntil(delegate { return game.Pause && !panel.CurserCaptured; });
            Click();
            GameProgram.WaitUntil(delegate { return !game.Pause && panel.CurserCaptured; });
            Assert.True(GameProgram.Stop());
        }

        [Fact]
        public void RestartAndF2StartTheCampaignOver()
        {
            GameInstance game = NewGame();
            Launch(game);
            Play(game, 30, delegate { return Get<int>(game, "mPoints") > 0; }, Under);
            // The Restart click is posted. The wait sees the points back at 0 and the ball on the
            // shuttle.
            GameProgram.ClickMenu("Game", "Restart (F2)");
            GameProgram.WaitUntil(delegate { return Get<int>(game, "mPoints") == 0 && State(game) == GameInstance.GameState.BallOnShuttle; });

            // The frame loop is paused again, so from here only Play steps the game.
            GameProgram.OnUi(delegate { game.Pause = true; });
            Launch(game);
            Play(game, 30, delegate { return Get<int>(game, "mPoints") > 0; }, Under);
            Key(XkF2, true);
            GameProgram.WaitUntil(delegate { return (bool)Get<Hashtable>(game, "mKeys")[Keys.F2]; });
            // F2 takes effect during GameUpdate, so one frame after mKeys shows it pressed, the
            // campaign restarts at level number 0.
            Play(game, Frame);
            Key(XkF2, false);
            Assert.Equal(0, Get<int>(game, "mPoints"));
            Assert.Equal(GameInstance.GameState.BallOnShuttle, State(game));
            Assert.Equal(0, Get<int>(game, "mCurrentLevelNumber"));
            Assert.True(GameProgram.Stop());
        }

        /// <summary>
        /// F2, or Stop and New, in the countdown after the last ball is lost starts over; the
        /// level cleared next still gives its bonus.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartingOverInTheCountdownKeepsTheNextLevelsBonus(bool stopAndNew)
        {
            GameInstance game = NewGame();
            // Three balls lost in a row lead to the countdown after the last one.
            for (int ball = 0; ball < 3; ball++)
            {
                Launch(game);
                Play(game, 30, delegate { return State(game) != GameInstance.GameState.BallInAir; }, Away);
            }
            Assert.Equal(GameInstance.GameState.PointsCountdown, State(game));
            // Both branches start over one frame into that countdown.
            Play(game, Frame);
            if (stopAndNew)
            {
                GameProgram.ClickMenu("Game", "Stop");
                GameProgram.WaitUntil(delegate { return !Globals.MainWindowInstance.OGLPanel.OpenGLEnabled; });
                NewGame();
            }
            else
            {
                Key(XkF2, true);
                GameProgram.WaitUntil(delegate { return (bool)Get<Hashtable>(game, "mKeys")[Keys.F2]; });
                Play(game, Frame);
                Key(XkF2, false);
                GameProgram.WaitUntil(delegate { return !(bool)Get<Hashtable>(game, "mKeys")[Keys.F2]; });
            }
            Launch(game);
            // The first level is then cleared, and its countdown's first frame must add the bonus
            // again.
            Play(game, 900, delegate { return State(game) == GameInstance.GameState.PointsCountdown; }, Under);
            int points = Get<int>(game, "mPoints");
            Play(game, Frame);
            Assert.Equal(points + Get<Level>(game, "mCurrentLevel").LevelFinishBonusPoints, Get<int>(game, "mPoints"));
            Assert.True(GameProgram.Stop());
        }

        /// <summary>
        /// A ball flying up and left past a block's lower left corner, which it misses by about one
        /// unit, leaves the block whole.
        /// </summary>
        [Fact]
        public void BallPassesABlockCornerItDoesNotTouch()
        {
            GameInstance game = NewGame();
            Ball ball = Get<Ball>(game, "mBall");
            // The ball is tested against a Level of its own, with a block of type 1 at [5, 5].
            Level level = new Level();
            level[5, 5] = new Block();
            level[5, 5].BlockType = 1;
            int[] corner = level.BlockIndexToPosition(new int[] { 5, 5 }, Corner.BottomLeft);
            int health = level[5, 5].CurrentHealth, points = 0;
            GameProgram.OnUi(delegate
            {
                // The ball starts 1 unit right of the corner and 14 below it, at z 50. It heads up
                // and left along about (-0.707, 0.707, 0).
                Set(ball, "mPosition", new Vector3(corner[0] + 1, corner[1] - 14, 50));
                Set(ball, "mDirection", Vector3.Normalize(new Vector3(-1, 1, 0)));
                // A single frame in BallInAir; the points passed by ref are not checked.
                ball.update(Frame, Get<Shuttle>(game, "mShuttle"), level, GameInstance.GameState.BallInAir, ref points);
            });
            // Stop comes first, so the program ends even if the health check fails.
            Assert.True(GameProgram.Stop());
            Assert.Equal(health, level[5, 5].CurrentHealth);
        }

        /// <summary>
        /// A restart stops the music, which makes its OpenAL source anew; the tune after it plays at
        /// the gain the first source was given.
        /// </summary>
        [Fact]
        public void MusicPlaysAtTheSameGainAfterARestart()
        {
            // The tune must be in the Music folder before New starts the music.
            string tune = WriteSilentTune();
            NewGame();
            MP3Streaming streamer = Get<MP3Streaming>(Globals.Music, "streamer");
            // The first play thread is kept so the wait below can tell the old source's end from
            // the new one's start.
            Thread first = Get<Thread>(Globals.Music, "PlayThread");
            GameProgram.WaitUntil(streamer.playing);
            float before = Gain(streamer);
            GameProgram.ClickMenu("Game", "Restart (F2)");
            GameProgram.WaitUntil(delegate { return !first.IsAlive && streamer.playing(); });
            float after = Gain(streamer);
            Assert.True(GameProgram.Stop());
            File.Delete(tune);
            // The first source plays at gain 0.2, and the source made after the restart must match
            // it.
            Assert.Equal(0.2f, before);
            Assert.Equal(before, after);
        }

        /// <summary>
        /// A source that ran dry (the stream could not keep up) is started again with both buffers
        /// refilled, not queued twice.
        /// </summary>
        [Fact]
        public void MusicStartsAgainAfterItsSourceRanDry()
        {
            string tune = WriteSilentTune();
            NewGame();
            MP3Streaming streamer = Get<MP3Streaming>(Globals.Music, "streamer");
            GameProgram.WaitUntil(streamer.playing);
            int source = Get<int>(streamer, "source"), queued;
            // Stopping the source through OpenAL directly leaves it as a stream that fell behind
            // would.
            Tao.OpenAl.Al.alSourceStop(source);
            GameProgram.WaitUntil(streamer.playing);
            Tao.OpenAl.Al.alGetSourcei(source, AlBuffersQueued, out queued);
            Assert.True(GameProgram.Stop());
            File.Delete(tune);
            // After the streamer starts the source again, it must report exactly 2 queued buffers.
            Assert.Equal(2, queued);
        }

        /// <summary>
        /// A tune that ends has played out what its source had queued, so the next tune starts on
        /// a stopped source instead of after a stale buffer.
        /// </summary>
        [Fact]
        public void ATuneHasPlayedOutWhenItEnds()
        {
            // A one-second tune of 39 frames ends soon after New starts it.
            string tune = WriteSilentTune(1);
            // Start comes before the handler is added, so Globals.Music exists before the tune can
            // end.
            GameProgram.Start();
            MP3Streaming streamer = Get<MP3Streaming>(Globals.Music, "streamer");
            int playingAtEnd = -1;
            // CompareExchange keeps only the first MusicFinished call's answer: 1 if the streamer
            // still reported playing, else 0. Later calls find the value no longer -1 and change
            // nothing.
            MP3Streaming.MusicFinishedHandler finished = delegate { Interlocked.CompareExchange(ref playingAtEnd, streamer.playing() ? 1 : 0, -1); };
            streamer.MusicFinished += finished;
            NewGame();
            GameProgram.WaitUntil(delegate { return playingAtEnd != -1; });
            // The handler is removed before Stop, so stopping the music does not reach it.
            streamer.MusicFinished -= finished;
            Assert.True(GameProgram.Stop());
            File.Delete(tune);
            Assert.Equal(0, playingAtEnd);
        }

        /// <summary>
        /// Writes some seconds of silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, mono, 417
        /// bytes each, about 38 a second) into the music folder, for the next start of the program to play.
        /// </summary>
        private static string WriteSilentTune(int seconds = 10)
        {
            string tune = Path.Combine(Application.StartupPath, "Music", "silence.mp3");
            // The frame's bytes after the first four stay zero.
            byte[] frame = new byte[417];
            new byte[] { 0xFF, 0xFB, 0x90, 0xC0 }.CopyTo(frame, 0);
            using (FileStream file = File.Create(tune))
                for (int i = 0; i < 38.3 * seconds; i++)
                    file.Write(frame, 0, frame.Length);
            return tune;
        }

        [Fact]
        public void SavingALoadedCampaignAgainKeepsTheMD5ItsLoaderReports()
        {
            string shipped = Path.Combine(Application.StartupPath, "Campaigns", "Classic.xml");
            string copy = Path.GetTempFileName();
            Campaign campaign = Campaign.LoadFromFile(shipped);
            campaign.SaveToFile(copy);
            Campaign again = Campaign.LoadFromFile(copy);
            File.Delete(copy);
            // The loader's MD5Hash is the MD5 of the file's bytes.
            Assert.Equal(MD5.Create().ComputeHash(File.ReadAllBytes(shipped)), campaign.MD5Hash);
            // Because the hash covers the whole file, equal hashes mean the saved copy has the
            // shipped bytes.
            Assert.Equal(campaign.MD5Hash, again.MD5Hash);
            Assert.Equal(new object[] { "level1.xml", "level2.xml" }, again.levelNames.ToArray());
        }

        /// <summary>
        /// A campaign or level made from its file holds what the file holds, as the loader's does.
        /// </summary>
        [Fact]
        public void ACampaignOrLevelMadeFromItsFileHoldsWhatTheFileHolds()
        {
            GameProgram.Start();
            Campaign campaign = new Campaign(Path.Combine(Application.StartupPath, "Campaigns", "Classic.xml"));
            Assert.Equal(new object[] { "level1.xml", "level2.xml" }, campaign.levelNames.ToArray());
            string file = Path.Combine(Application.StartupPath, "Levels", "level2.xml");
            Level level = new Level(file), loaded = Level.LoadFromFile(file);
            Assert.True(GameProgram.Stop());
            Assert.Equal("space", level.Skinname);
            Converter<Block, int> type = delegate (Block block) { return block.BlockType; };
            // Both levels must hold the same block type in every cell, in array order.
            Assert.Equal(Array.ConvertAll(loaded.mLevelArray, type), Array.ConvertAll(level.mLevelArray, type));
        }

        /// <summary>
        /// Starts the program, plays Game › New with the chooser's campaign and pauses the frame
        /// loop, so the test steps the game itself.
        /// </summary>
        private static GameInstance NewGame()
        {
            GameProgram.Start();
            GameProgram.WaitUntil(delegate { return Globals.MainWindowInstance.IsHandleCreated; });
            // New is posted, since it opens the modal CampaignChooser and an Invoke would wait
            // until the chooser closed.
            GameProgram.ClickMenu("Game", "New");
            CampaignChooser chooser = GameProgram.WaitForForm<CampaignChooser>();
            GameProgram.OnUi(delegate
            {
                // Only the shipped Classic campaign may be offered.
                Assert.Equal(new object[] { "Classic" }, new ArrayList(chooser.cbCampaigns.Items).ToArray());
                chooser.AcceptButton.PerformClick();
            });
            GameProgram.WaitUntil(delegate { return Globals.MainWindowInstance.OGLPanel.OpenGLEnabled; });
            // With the game's own loop paused, only Play advances the game from here.
            GameProgram.OnUi(delegate { Globals.GameInstance.Pause = true; });
            return Globals.GameInstance;
        }

        private static void Play(GameInstance game, double seconds)
        {
            // done never holds, so the full time runs; Play(game, Frame) makes exactly one update.
            Play(game, seconds, delegate { return false; }, null);
        }

        /// <summary>
        /// Steps the game by Frame for up to seconds until done holds; aim, if given, turns the
        /// ball's x into where the mouse puts the shuttle's left end.
        /// </summary>
        private static void Play(GameInstance game, double seconds, Func<bool> done, Func<float, float> aim)
        {
            GameProgram.OnUi(delegate
            {
                // Frame / 2 absorbs rounding in the summed t. For seconds 1, t is about 1.0 on the
                // 31st check, which fails against 0.983, so 30 frames run. done is checked before
                // every frame, so a condition already true runs none.
                for (double t = 0; t < seconds - Frame / 2 && !done(); t += Frame)
                {
                    if (aim != null)
                        game.OnMouseMove((int)(aim(Get<Ball>(game, "mBall").Position.x) * Globals.OGLPanelWidth / 500), 0);
                    // All frames run inside one Invoke, so no other UI message comes between them.
                    game.GameUpdate(Frame);
                }
            });
        }

        /// <summary>
        /// Keeps the shuttle under the ball, hitting it at a spot that changes as the ball crosses
        /// the field.
        /// </summary>
        private static float Under(float x)
        {
            // For x 250: 250 - 50 + (6 % 5) * 15 - 30 = 185, so the ball meets the shuttle 65
            // units from its left end. The middle term runs from 0 to 60, so the hit spot lies 20
            // to 80 units from the left end and shifts every 40 units of x.
            return x - 50 + (int)x / 40 % 5 * 15 - 30;
        }

        private static float Away(float x)
        {
            // A ball left of x 300 sends the shuttle's left end to 500, the field's right edge;
            // otherwise it goes to 0.
            return x < 300 ? 500 : 0;
        }

        /// <summary>
        /// From GameOver the next frame adds 50 points a ball left and the one after opens
        /// SubmitScore with the points; closing it starts the campaign over.
        /// </summary>
        private static void AssertGameEndsInSubmitScore(GameInstance game)
        {
            // Each ball left adds 50. For example, 1200 points with 2 balls left expects 1300;
            // after the last ball is lost, the points stay as they are.
            int points = Get<int>(game, "mPoints") + 50 * Get<int>(game, "mBallsTillDeath");
            Play(game, Frame);
            // The second frame is posted, since it opens SubmitScore modally and an Invoke would
            // block until the dialog closed.
            GameProgram.PostOnUi(delegate { game.GameUpdate(Frame); });
            SubmitScore score = GameProgram.WaitForForm<SubmitScore>();
            GameProgram.OnUi(delegate
            {
                Assert.Equal(points.ToString(), score.Controls["lblPoints"].Text);
                score.Close();
            });
            // Starting the campaign over resets the game to 0 points and 3 balls.
            GameProgram.WaitUntil(delegate { return Get<int>(game, "mPoints") == 0 && Get<int>(game, "mBallsTillDeath") == 3; });
        }

        private static T Get<T>(object owner, string field)
        {
            // With these flags, GetField finds only fields declared on the runtime type itself,
            // not private fields of its base classes. A missing name gives a null FieldInfo, and
            // GetValue then throws.
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Set(object owner, string field, object value)
        {
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
        }

        private static GameInstance.GameState State(GameInstance game)
        {
            return Get<GameInstance.GameState>(game, "mGameState");
        }

        /// <summary>
        /// Reads a float property of an OpenAL source straight from the system library.
        /// </summary>
        [DllImport("libopenal.so.1")]
        private static extern void alGetSourcef(int source, int param, out float value);

        private static float Gain(MP3Streaming streamer)
        {
            float gain;
            // Reads the AL_GAIN property of the streamer's own source.
            alGetSourcef(Get<int>(streamer, "source"), Tao.OpenAl.Al.AL_GAIN, out gain);
            return gain;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Sends an X key or button event (XKeyEvent and XButtonEvent share their layout) to the
        /// OpenGL panel's window, as the server does for the window under the pointer.
        /// </summary>
        private static void SendEvent(int type, Func<IntPtr, int> detail)
        {
            // The test opens an X connection of its own rather than using the program's.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr window = IntPtr.Zero;
            // The panel's handle is read on the UI thread, which owns it.
            GameProgram.OnUi(delegate { window = Globals.MainWindowInstance.OGLPanel.Handle; });
            // 24 longs is the size of an XEvent on a 64-bit client; slots not set here stay zero.
            long[] xevent = new long[24];
            xevent[0] = type;
            // Slot 4 holds the window, after the type, serial, send_event and display slots.
            xevent[4] = (long)window;
            // Slot 8 packs x and y, both 10, as two 32-bit ints.
            xevent[8] = 10L | 10L << 32;
            // Slot 10 holds the state in its low half, left at 0, and the keycode or button number
            // in its high half.
            xevent[10] = (long)detail(display) << 32;
            // Slot 11 sets same_screen to true.
            xevent[11] = 1;
            // With no propagation and an empty mask, the server delivers the event to the client
            // that created the window, which is the game.
            XSendEvent(display, window, false, IntPtr.Zero, xevent);
            // Closing the connection flushes the queued request to the server.
            XCloseDisplay(display);
        }

        private static void Key(int keysym, bool down)
        {
            // X event types 2 and 3 are KeyPress and KeyRelease; the keysym is mapped to the
            // server's keycode.
            SendEvent(down ? 2 : 3, delegate (IntPtr display) { return XKeysymToKeycode(display, (IntPtr)keysym); });
        }

        private static void Click()
        {
            // X event types 4 and 5 are ButtonPress and ButtonRelease. Both use button 1 at panel
            // point 10,10.
            SendEvent(4, delegate { return 1; });
            SendEvent(5, delegate { return 1; });
        }

        private static void Launch(GameInstance game)
        {
            // A click on the panel launches the ball from the shuttle; the wait covers the event's
            // trip through X.
            Click();
            GameProgram.WaitUntil(delegate { return State(game) == GameInstance.GameState.BallInAir; });
        }
    }
}
