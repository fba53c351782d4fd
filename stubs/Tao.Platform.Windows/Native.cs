// Stand-in for the Windows Tao.Platform.Windows binding: the X11 (libX11.so.6), GLX and
// OpenGL (libGL.so.1) entry points the Wgl, Gdi and User stand-ins are built on.
using System;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    /// <summary>
    /// Native X11, GLX and OpenGL functions.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// Declares the X11 calls from libX11.so.6 and the GLX and OpenGL calls from libGL.so.1
        /// that the Gdi, User and Wgl classes here are built on, where Tao.Platform.Windows itself
        /// binds the Windows gdi32, user32 and opengl32 libraries; LoadFont turns a GDI-style font
        /// description into X core font names to try.
        /// </summary>
        private const string X11 = "libX11.so.6";
        private const string GL = "libGL.so.1";

        #region Constants
        public const int GLX_RGBA = 4;
        public const int GLX_DOUBLEBUFFER = 5;
        public const int GLX_RED_SIZE = 8;
        public const int GLX_GREEN_SIZE = 9;
        public const int GLX_BLUE_SIZE = 10;
        public const int GLX_DEPTH_SIZE = 12;
        public const int GLX_STENCIL_SIZE = 13;
        public const int ZPixmap = 2;
        public const int GL_LINES = 0x0001;
        public const int GL_QUADS = 0x0007;
        public const int GL_COMPILE = 0x1300;
        #endregion // Constants

        #region Structures
        /// <summary>
        /// Metrics of one X core font glyph, in pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct XCharStruct
        {
            public short lbearing;
            public short rbearing;
            public short width;
            public short ascent;
            public short descent;
            public ushort attributes;
        } // XCharStruct

        /// <summary>
        /// The head of Xlib's XFontStruct (everything up to the font ascent and descent).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct XFontStruct
        {
            public IntPtr ext_data;
            public IntPtr fid;
            public uint direction;
            public uint min_char_or_byte2;
            public uint max_char_or_byte2;
            public uint min_byte1;
            public uint max_byte1;
            public int all_chars_exist;
            public uint default_char;
            public int n_properties;
            public IntPtr properties;
            public XCharStruct min_bounds;
            public XCharStruct max_bounds;
            public IntPtr per_char;
            public int ascent;
            public int descent;
        } // XFontStruct
        #endregion // Structures

        #region X11
        [DllImport(X11)] public static extern IntPtr XOpenDisplay(IntPtr displayName);
        [DllImport(X11)] public static extern int XDefaultScreen(IntPtr display);
        [DllImport(X11)] public static extern IntPtr XRootWindow(IntPtr display, int screen);
        [DllImport(X11)] public static extern int XFree(IntPtr data);
        [DllImport(X11)] public static extern IntPtr XLoadQueryFont(IntPtr display, string name);
        [DllImport(X11)] public static extern int XFreeFont(IntPtr display, IntPtr fontStruct);
        [DllImport(X11)] public static extern int XTextExtents(IntPtr fontStruct, byte[] text, int count,
            out int direction, out int fontAscent, out int fontDescent, out XCharStruct overall);
        [DllImport(X11)] public static extern IntPtr XCreatePixmap(IntPtr display, IntPtr drawable, uint width, uint height, uint depth);
        [DllImport(X11)] public static extern int XFreePixmap(IntPtr display, IntPtr pixmap);
        [DllImport(X11)] public static extern IntPtr XCreateGC(IntPtr display, IntPtr drawable, UIntPtr valueMask, IntPtr values);
        [DllImport(X11)] public static extern int XFreeGC(IntPtr display, IntPtr gc);
        [DllImport(X11)] public static extern int XSetForeground(IntPtr display, IntPtr gc, UIntPtr pixel);
        [DllImport(X11)] public static extern int XSetFont(IntPtr display, IntPtr gc, IntPtr font);
        [DllImport(X11)] public static extern int XFillRectangle(IntPtr display, IntPtr drawable, IntPtr gc, int x, int y, uint width, uint height);
        [DllImport(X11)] public static extern int XDrawString(IntPtr display, IntPtr drawable, IntPtr gc, int x, int y, byte[] text, int length);
        [DllImport(X11)] public static extern IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, UIntPtr planeMask, int format);
        [DllImport(X11)] public static extern UIntPtr XGetPixel(IntPtr image, int x, int y);
        [DllImport(X11)] public static extern int XDestroyImage(IntPtr image);
        #endregion // X11

        #region GLX
        [DllImport(GL)] public static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attributes);
        [DllImport(GL)] public static extern IntPtr glXCreateContext(IntPtr display, IntPtr visualInfo, IntPtr shareList, bool direct);
        [DllImport(GL)] public static extern void glXDestroyContext(IntPtr display, IntPtr context);
        [DllImport(GL)] public static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        [DllImport(GL)] public static extern IntPtr glXGetCurrentContext();
        [DllImport(GL)] public static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);
        [DllImport(GL)] public static extern IntPtr glXGetProcAddressARB(string name);
        [DllImport(GL)] public static extern IntPtr glXQueryExtensionsString(IntPtr display, int screen);
        [DllImport(GL)] public static extern void glXUseXFont(IntPtr font, int first, int count, int listBase);
        #endregion // GLX

        #region OpenGL
        [DllImport(GL)] public static extern void glNewList(int list, int mode);
        [DllImport(GL)] public static extern void glEndList();
        [DllImport(GL)] public static extern void glBegin(int mode);
        [DllImport(GL)] public static extern void glEnd();
        [DllImport(GL)] public static extern void glNormal3f(float x, float y, float z);
        [DllImport(GL)] public static extern void glVertex3f(float x, float y, float z);
        [DllImport(GL)] public static extern void glTranslatef(float x, float y, float z);
        [DllImport(GL)] public static extern void glBitmap(int width, int height, float xorig, float yorig, float xmove, float ymove, byte[] bitmap);
        [DllImport(GL)] public static extern int glGetError();
        #endregion // OpenGL

        #region X core fonts
        /// <summary>
        /// Loads the X core font closest to a font description at a pixel size: the family itself,
        /// then Helvetica, then the misc "fixed" font.
        /// </summary>
        /// <returns>An XFontStruct*, IntPtr.Zero if not even "fixed" loads</returns>
        public static IntPtr LoadFont(IntPtr display, Gdi.FontDescription font, int pixels)
        {
            string family = (font != null && !string.IsNullOrEmpty(font.Family)) ? font.Family.ToLowerInvariant() : "helvetica";
            string weight = (font != null && font.Bold) ? "bold" : "medium";
            string[] slants = (font != null && font.Italic) ? new string[] { "i", "o" } : new string[] { "r" };

            foreach (string name in new string[] { family, "helvetica", "fixed" })
            {
                foreach (string slant in slants)
                {
                    IntPtr fontStruct = XLoadQueryFont(display,
                        "-*-" + name + "-" + weight + "-" + slant + "-normal--" + pixels + "-*-*-*-*-*-iso8859-1");
                    if (fontStruct != IntPtr.Zero)
                    {
                        return fontStruct;
                    }
                }
            }
            return XLoadQueryFont(display, "fixed");
        } // LoadFont
        #endregion // X core fonts
    } // Native
} // Tao.Platform.Windows
