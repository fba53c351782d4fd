using System.IO;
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

        [Fact]
        public void AboutShowsNameVersionAndBuild()
        {
            GameProgram.Start();
            GameProgram.ClickMenu("?", "About");
            About about = GameProgram.WaitForForm<About>();
            string text = "";
            GameProgram.OnUi(delegate
            {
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
