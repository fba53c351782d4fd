// Stand-in for the Windows Tao.Platform.Windows binding (Gdi), over GLX/X11:
// pixel formats are GLX visuals, fonts are descriptions later matched to X core fonts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    /// <summary>
    /// The gdi32 functions, structures and constants called by the game.
    /// </summary>
    public static class Gdi
    {
        #region Constants
        /// <summary>Font weight: bold.</summary>
        public const int FW_BOLD = 700;
        /// <summary>Font weight: default.</summary>
        public const int FW_DONTCARE = 0;
        /// <summary>Character set: ANSI.</summary>
        public const int ANSI_CHARSET = 0;
        /// <summary>Output precision: prefer TrueType fonts.</summary>
        public const int OUT_TT_PRECIS = 4;
        /// <summary>Clipping precision: default.</summary>
        public const int CLIP_DEFAULT_PRECIS = 0;
        /// <summary>Output quality: antialiased.</summary>
        public const int ANTIALIASED_QUALITY = 4;
        /// <summary>Pitch: default.</summary>
        public const int DEFAULT_PITCH = 0;
        /// <summary>Font family: any.</summary>
        public const int FF_DONTCARE = 0;
        /// <summary>Pixel format flag: the buffer can draw to a window.</summary>
        public const int PFD_DRAW_TO_WINDOW = 0x00000004;
        /// <summary>Pixel format flag: the buffer supports OpenGL drawing.</summary>
        public const int PFD_SUPPORT_OPENGL = 0x00000020;
        /// <summary>Pixel format flag: the buffer is double-buffered.</summary>
        public const int PFD_DOUBLEBUFFER = 0x00000001;
        /// <summary>Pixel type: RGBA.</summary>
        public const byte PFD_TYPE_RGBA = 0;
        /// <summary>Layer type: main plane.</summary>
        public const byte PFD_MAIN_PLANE = 0;
        #endregion // Constants

        #region Structures
        /// <summary>
        /// Describes the pixel format of a drawing surface.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            /// <summary>Size of this structure (40).</summary>
            public short nSize;
            /// <summary>Version of this structure (1).</summary>
            public short nVersion;
            /// <summary>PFD_* flags.</summary>
            public int dwFlags;
            /// <summary>PFD_TYPE_RGBA.</summary>
            public byte iPixelType;
            /// <summary>Colour buffer bits.</summary>
            public byte cColorBits;
            /// <summary>Red bits.</summary>
            public byte cRedBits;
            /// <summary>Red shift.</summary>
            public byte cRedShift;
            /// <summary>Green bits.</summary>
            public byte cGreenBits;
            /// <summary>Green shift.</summary>
            public byte cGreenShift;
            /// <summary>Blue bits.</summary>
            public byte cBlueBits;
            /// <summary>Blue shift.</summary>
            public byte cBlueShift;
            /// <summary>Alpha bits.</summary>
            public byte cAlphaBits;
            /// <summary>Alpha shift.</summary>
            public byte cAlphaShift;
            /// <summary>Accumulation buffer bits.</summary>
            public byte cAccumBits;
            /// <summary>Accumulation red bits.</summary>
            public byte cAccumRedBits;
            /// <summary>Accumulation green bits.</summary>
            public byte cAccumGreenBits;
            /// <summary>Accumulation blue bits.</summary>
            public byte cAccumBlueBits;
            /// <summary>Accumulation alpha bits.</summary>
            public byte cAccumAlphaBits;
            /// <summary>Depth buffer bits.</summary>
            public byte cDepthBits;
            /// <summary>Stencil buffer bits.</summary>
            public byte cStencilBits;
            /// <summary>Auxiliary buffers.</summary>
            public byte cAuxBuffers;
            /// <summary>PFD_MAIN_PLANE.</summary>
            public byte iLayerType;
            /// <summary>Overlay and underlay planes.</summary>
            public byte bReserved;
            /// <summary>Not used.</summary>
            public int dwLayerMask;
            /// <summary>Transparent colour of an underlay plane.</summary>
            public int dwVisibleMask;
            /// <summary>Not used.</summary>
            public int dwDamageMask;
        } // PIXELFORMATDESCRIPTOR

        /// <summary>
        /// A point with float coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTFLOAT
        {
            /// <summary>Horizontal coordinate.</summary>
            public float x;
            /// <summary>Vertical coordinate.</summary>
            public float y;
        } // POINTFLOAT

        /// <summary>
        /// Placement and orientation of a glyph built by Wgl.wglUseFontOutlines, in em units.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct GLYPHMETRICSFLOAT
        {
            /// <summary>Width of the smallest box enclosing the glyph.</summary>
            public float gmfBlackBoxX;
            /// <summary>Height of the smallest box enclosing the glyph.</summary>
            public float gmfBlackBoxY;
            /// <summary>Upper left corner of that box, relative to the glyph origin.</summary>
            public POINTFLOAT gmfptGlyphOrigin;
            /// <summary>Horizontal advance to the next glyph origin.</summary>
            public float gmfCellIncX;
            /// <summary>Vertical advance to the next glyph origin.</summary>
            public float gmfCellIncY;
        } // GLYPHMETRICSFLOAT
        #endregion // Structures

        #region Fonts
        /// <summary>
        /// What a font handle stands for: matched to an X core font when glyphs are built.
        /// </summary>
        internal class FontDescription
        {
            public string Family;
            public int Height;
            public bool Bold;
            public bool Italic;
        } // FontDescription

        private static Dictionary<IntPtr, FontDescription> fonts = new Dictionary<IntPtr, FontDescription>();
        private static Dictionary<IntPtr, IntPtr> selectedFonts = new Dictionary<IntPtr, IntPtr>();
        private static Dictionary<IntPtr, FontDescription> selectedDescriptions = new Dictionary<IntPtr, FontDescription>();
        private static int nextFontHandle = 1;

        /// <summary>
        /// Creates a logical font. Only height, weight, italic and family name are kept.
        /// </summary>
        /// <returns>A font handle</returns>
        public static IntPtr CreateFont(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight,
            bool fdwItalic, bool fdwUnderline, bool fdwStrikeOut, int fdwCharSet, int fdwOutputPrecision,
            int fdwClipPrecision, int fdwQuality, int fdwPitchAndFamily, string lpszFace)
        {
            FontDescription font = new FontDescription();
            font.Family = lpszFace;
            font.Height = Math.Abs(nHeight);
            font.Bold = fnWeight >= 600;
            font.Italic = fdwItalic;

            IntPtr handle = new IntPtr(nextFontHandle++);
            fonts[handle] = font;
            return handle;
        } // CreateFont

        /// <summary>
        /// Selects a font into a device context.
        /// </summary>
        /// <returns>The previously selected font, or IntPtr.Zero</returns>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj)
        {
            IntPtr previous;
            if (!selectedFonts.TryGetValue(hdc, out previous))
            {
                previous = IntPtr.Zero;
            }
            FontDescription font;
            if (fonts.TryGetValue(hgdiobj, out font))
            {
                selectedFonts[hdc] = hgdiobj;
                selectedDescriptions[hdc] = font;
            }
            return previous;
        } // SelectObject

        /// <summary>
        /// Deletes a font handle. A device context it was selected into keeps its description.
        /// </summary>
        /// <returns>true if the handle was a font</returns>
        public static bool DeleteObject(IntPtr hObject)
        {
            return fonts.Remove(hObject);
        } // DeleteObject

        /// <summary>
        /// The font selected into a device context (kept after DeleteObject), or null.
        /// </summary>
        internal static FontDescription SelectedFont(IntPtr hdc)
        {
            FontDescription font;
            return selectedDescriptions.TryGetValue(hdc, out font) ? font : null;
        } // SelectedFont
        #endregion // Fonts

        #region Pixel formats
        /// <summary>
        /// The GLX visual (XVisualInfo*) picked by ChoosePixelFormat.
        /// </summary>
        internal static IntPtr ChosenVisual = IntPtr.Zero;

        /// <summary>
        /// Picks a GLX visual matching the descriptor (RGBA, double buffer if asked, depth buffer).
        /// </summary>
        /// <returns>The visual id as the pixel format number, 0 if none matches</returns>
        public static int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR ppfd)
        {
            IntPtr display = User.Display;
            if (display == IntPtr.Zero)
            {
                return 0;
            }

            List<int> attributes = new List<int>();
            attributes.Add(Native.GLX_RGBA);
            if ((ppfd.dwFlags & PFD_DOUBLEBUFFER) != 0)
            {
                attributes.Add(Native.GLX_DOUBLEBUFFER);
            }
            attributes.AddRange(new int[] { Native.GLX_RED_SIZE, 1, Native.GLX_GREEN_SIZE, 1, Native.GLX_BLUE_SIZE, 1 });
            if (ppfd.cDepthBits > 0)
            {
                attributes.AddRange(new int[] { Native.GLX_DEPTH_SIZE, Math.Min((int)ppfd.cDepthBits, 24) });
            }
            if (ppfd.cStencilBits > 0)
            {
                attributes.AddRange(new int[] { Native.GLX_STENCIL_SIZE, ppfd.cStencilBits });
            }
            attributes.Add(0);

            IntPtr visual = Native.glXChooseVisual(display, Native.XDefaultScreen(display), attributes.ToArray());
            if (visual == IntPtr.Zero)
            {
                return 0;
            }
            if (ChosenVisual != IntPtr.Zero)
            {
                Native.XFree(ChosenVisual);
            }
            ChosenVisual = visual;
            return VisualId(visual);
        } // ChoosePixelFormat

        /// <summary>
        /// Sets the pixel format: succeeds for the format ChoosePixelFormat returned.
        /// </summary>
        /// <returns>true if the format is the chosen GLX visual</returns>
        public static bool SetPixelFormat(IntPtr hdc, int iPixelFormat, ref PIXELFORMATDESCRIPTOR ppfd)
        {
            return ChosenVisual != IntPtr.Zero && VisualId(ChosenVisual) == iPixelFormat;
        } // SetPixelFormat

        /// <summary>
        /// Reads XVisualInfo.visualid (the field after the Visual pointer).
        /// </summary>
        private static int VisualId(IntPtr visualInfo)
        {
            return (int)Marshal.ReadIntPtr(visualInfo, IntPtr.Size).ToInt64();
        } // VisualId
        #endregion // Pixel formats
    } // Gdi
} // Tao.Platform.Windows
