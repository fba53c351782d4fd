using System;
using System.IO;
using System.Reflection;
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
            string log = Path.Combine(Application.StartupPath, "log.txt");
            File.Delete(log);
            string[] menus = null;
            Thread main = new Thread(delegate ()
            {
                typeof(global::Arkanoid.Arkanoid).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            });
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            for (int i = 0; i < 300 && (Globals.MainWindowInstance == null || !Globals.MainWindowInstance.Visible) && main.IsAlive; i++)
                Thread.Sleep(100);
            Form window = Globals.MainWindowInstance;
            Assert.True(main.IsAlive, File.Exists(log) ? File.ReadAllText(log) : "Main ended");
            window.Invoke((MethodInvoker)delegate
            {
                menus = new string[window.Menu.MenuItems.Count];
                for (int i = 0; i < menus.Length; i++)
                    menus[i] = window.Menu.MenuItems[i].Text;
                window.Close();
            });
            Assert.True(main.Join(20000));
            Assert.Equal(new[] { "Game", "Settings", "Editor", "?" }, menus);
            Assert.False(File.Exists(log));
        }
    }
}
