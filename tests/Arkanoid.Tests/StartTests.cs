/*
 * Three tests that drive the game program. The first starts the program, copies its top-level menu
 * captions, and checks that Stop succeeds and no log file is left behind. The second loads a
 * half-length copy of a bundled model and expects an end-of-stream error within ten seconds. The
 * third opens About from the "?" menu and checks that its text shows the name, version and build.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Arkanoid.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainOpensTheMainWindowWithItsMenus()
        {
            Form window = GameProgram.Start();
            string[] menus = null;
            // The captions are copied into plain strings inside OnUi, so the asserts below do not
            // touch the window after Stop.
            GameProgram.OnUi(delegate
            {
                menus = new string[window.Menu.MenuItems.Count];
                for (int i = 0; i < menus.Length; i++)
                    menus[i] = window.Menu.MenuItems[i].Text;
            });
            Assert.True(GameProgram.Stop());
            Assert.Equal(new[] { "Game", "Settings", "Editor", "?" }, menus);
            Assert.False(File.Exists(GameProgram.LogFile));
        }

        /// <summary>
        /// A model file cut off inside its chunks ends the load with an error, where the start
        /// would otherwise hang on it.
        /// </summary>
        [Fact]
        public void ATruncatedModelFileEndsItsLoadWithAnError()
        {
            string model = Path.GetTempFileName();
            byte[] whole = File.ReadAllBytes(Path.Combine(Application.StartupPath, "Models", "PU_Money.3ds"));
            // Keeping only the first half of the bytes cuts the file off partway through its
            // chunks.
            Array.Resize(ref whole, whole.Length / 2);
            File.WriteAllBytes(model, whole);
            Exception error = null;
            // Loading on a separate thread lets a hang show up as a failed Join. The background
            // flag stops a stuck thread from keeping the test process alive.
            Thread load = new Thread(delegate ()
            {
                try { new Model3DS().Load(model); }
                catch (Exception e) { error = e; }
            });
            load.IsBackground = true;
            load.Start();
            bool ended = load.Join(10000);
            // The temp file is deleted before any assert can fail and skip its cleanup.
            File.Delete(model);
            Assert.True(ended, "the load never ended");
            Assert.IsType<EndOfStreamException>(error);
        }

        [Fact]
        public void AboutShowsNameVersionAndBuild()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("?", "About");
            About about = GameProgram.WaitForForm<About>();
            string text = "";
            GameProgram.OnUi(delegate
            {
                // Each control's text goes on its own line, so each Contains check can match text
                // from any label.
                foreach (Control control in about.Controls)
                    text += control.Text + "\n";
            });
            GameProgram.CloseDialog(about);
            Assert.Contains(Globals.ApplicationName, text);
            Assert.Contains(Globals.ApplicationVersion, text);
            Assert.Contains(Globals.ApplicationBuildNumber, text);
            Assert.True(GameProgram.Stop());
        }
    }
}
