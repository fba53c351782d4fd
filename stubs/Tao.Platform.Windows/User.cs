// Stand-in for the Windows Tao.Platform.Windows binding (User), over GLX/X11:
// a "device context" is the X11 window itself, drawn through one shared X display connection.
using System;

namespace Tao.Platform.Windows
{
    /// <summary>
    /// The user32 function called by the game.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// The X display all GLX calls go through, opened on first use.
        /// </summary>
        internal static IntPtr Display
        {
            get
            {
                if (display == IntPtr.Zero)
                {
                    display = Native.XOpenDisplay(IntPtr.Zero);
                }
                return display;
            }
        }
        private static IntPtr display = IntPtr.Zero;

        /// <summary>
        /// Returns the device context of a window. Under Mono's Windows Forms the handle of a
        /// control is its X11 window id, so the window itself serves as the device context.
        /// </summary>
        /// <param name="hWnd">Window handle (an X11 window id)</param>
        /// <returns>The device context (the same X11 window id), or IntPtr.Zero if no X display can be opened</returns>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            if (Display == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            return hWnd;
        } // GetDC
    } // User
} // Tao.Platform.Windows
