using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Arkanoid.Tests
{
    /// <summary>
    /// Runs the game as its Main does, on a UI thread of its own, for the tests that drive it.
    /// </summary>
    public static class GameProgram
    {
        private static Thread mMain;
        /// <summary>
        /// Menu clicks whose handlers have not returned yet, e.g. one that shows a modal dialog.
        /// </summary>
        private static int mClicksRunning;

        public static string LogFile
        {
            get { return Path.Combine(Application.StartupPath, "log.txt"); }
        }

        /// <summary>
        /// Starts Main unless it runs already; returns the shown main window.
        /// </summary>
        public static global::Arkanoid.Arkanoid Start()
        {
            if (mMain == null || !mMain.IsAlive)
            {
                File.Delete(LogFile);
                Globals.MainWindowInstance = null;
                mClicksRunning = 0;
                mMain = new Thread(delegate ()
                {
                    typeof(global::Arkanoid.Arkanoid).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                });
                mMain.SetApartmentState(ApartmentState.STA);
                mMain.Start();
                // Mono sets Visible before it creates the handle that Invoke needs.
                WaitUntil(delegate { return Globals.MainWindowInstance != null && Globals.MainWindowInstance.Visible && Globals.MainWindowInstance.IsHandleCreated; });
            }
            return Globals.MainWindowInstance;
        }

        /// <summary>
        /// Closes the main window and waits for Main to return; false if it did not. The menu
        /// handlers must have returned first: under Mono, closing the main window from inside a
        /// dialog's modal loop leaves Main running.
        /// </summary>
        public static bool Stop()
        {
            WaitUntil(delegate { return mClicksRunning == 0; });
            OnUi(delegate { Globals.MainWindowInstance.Close(); });
            return mMain.Join(20000);
        }

        /// <summary>
        /// Waits for Main to return by itself, e.g. after Game › Exit; false if it did not.
        /// </summary>
        public static bool WaitForEnd()
        {
            return mMain.Join(20000);
        }

        /// <summary>
        /// Closes a modal dialog and waits until its ShowDialog has returned (Mono destroys the
        /// handle then). Until then the dialog's message loop runs, and a Stop meanwhile loses the
        /// main window's quit message to it, so Main never returns.
        /// </summary>
        public static void CloseDialog(Form dialog)
        {
            OnUi(delegate { dialog.Close(); });
            WaitUntil(delegate { return !dialog.IsHandleCreated; });
        }

        /// <summary>
        /// Runs action on the game's UI thread and waits for it.
        /// </summary>
        public static void OnUi(MethodInvoker action)
        {
            Globals.MainWindowInstance.Invoke(action);
        }

        /// <summary>
        /// Runs action on the game's UI thread without waiting, e.g. a click that opens a modal dialog.
        /// </summary>
        public static void PostOnUi(MethodInvoker action)
        {
            Globals.MainWindowInstance.BeginInvoke(action);
        }

        /// <summary>
        /// Clicks the main window's menu item with the given texts, e.g. "Game", "New".
        /// </summary>
        public static void ClickMenu(string menu, string item)
        {
            Interlocked.Increment(ref mClicksRunning);
            PostOnUi(delegate
            {
                try
                {
                    foreach (MenuItem top in Globals.MainWindowInstance.Menu.MenuItems)
                        if (top.Text == menu)
                            foreach (MenuItem sub in top.MenuItems)
                                if (sub.Text == item)
                                    sub.PerformClick();
                }
                finally
                {
                    Interlocked.Decrement(ref mClicksRunning);
                }
            });
        }

        /// <summary>
        /// Waits for an open form of type T, e.g. a modal dialog, and returns it.
        /// </summary>
        public static T WaitForForm<T>() where T : Form
        {
            T found = null;
            WaitUntil(delegate
            {
                OnUi(delegate
                {
                    foreach (Form form in Application.OpenForms)
                        if (form is T && form.Visible)
                            found = (T)form;
                });
                return found != null;
            });
            return found;
        }

        /// <summary>
        /// Polls condition for up to 30 seconds; fails with Main's log if Main ended meanwhile.
        /// </summary>
        public static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 300; i++)
            {
                Assert.True(mMain.IsAlive, File.Exists(LogFile) ? File.ReadAllText(LogFile) : "Main ended");
                if (condition())
                    return;
                Thread.Sleep(100);
            }
            Assert.True(condition(), "timed out");
        }
    }
}
