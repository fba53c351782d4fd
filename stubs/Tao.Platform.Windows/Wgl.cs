// Stand-in for the Windows Tao.Platform.Windows binding (Wgl), over GLX/X11:
// rendering contexts are GLX contexts, font display lists are built from X core fonts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    /// <summary>
    /// The opengl32 (wgl) functions and constants called by the game.
    /// </summary>
    public static class Wgl
    {
        #region Constants
        /// <summary>Swap the main plane.</summary>
        public const int WGL_SWAP_MAIN_PLANE = 0x00000001;
        /// <summary>wglUseFontOutlines: glyphs drawn as line segments.</summary>
        public const int WGL_FONT_LINES = 0;
        /// <summary>wglUseFontOutlines: glyphs drawn as solid polygons.</summary>
        public const int WGL_FONT_POLYGONS = 1;
        #endregion // Constants

        #region Contexts
        /// <summary>
        /// Creates a direct GLX context with the visual Gdi.ChoosePixelFormat picked.
        /// </summary>
        /// <returns>The context, IntPtr.Zero on failure</returns>
        public static IntPtr wglCreateContext(IntPtr hdc)
        {
            if (User.Display == IntPtr.Zero || Gdi.ChosenVisual == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            return Native.glXCreateContext(User.Display, Gdi.ChosenVisual, IntPtr.Zero, true);
        } // wglCreateContext

        /// <summary>
        /// Makes a context current on a window; a zero context releases the current one.
        /// </summary>
        /// <returns>true on success</returns>
        public static bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc)
        {
            if (User.Display == IntPtr.Zero)
            {
                return false;
            }
            if (hglrc == IntPtr.Zero)
            {
                return Native.glXMakeCurrent(User.Display, IntPtr.Zero, IntPtr.Zero);
            }
            return Native.glXMakeCurrent(User.Display, hdc, hglrc);
        } // wglMakeCurrent

        /// <summary>
        /// Deletes a context, releasing it first if it is current.
        /// </summary>
        /// <returns>true if a context was deleted</returns>
        public static bool wglDeleteContext(IntPtr hglrc)
        {
            if (hglrc == IntPtr.Zero || User.Display == IntPtr.Zero)
            {
                return false;
            }
            if (Native.glXGetCurrentContext() == hglrc)
            {
                Native.glXMakeCurrent(User.Display, IntPtr.Zero, IntPtr.Zero);
            }
            Native.glXDestroyContext(User.Display, hglrc);
            return true;
        } // wglDeleteContext

        /// <summary>
        /// Swaps the buffers of a window. Does nothing while no context is current.
        /// </summary>
        /// <returns>true if the buffers were swapped</returns>
        public static bool wglSwapLayerBuffers(IntPtr hdc, int fuPlanes)
        {
            if (User.Display == IntPtr.Zero || Native.glXGetCurrentContext() == IntPtr.Zero)
            {
                return false;
            }
            Native.glXSwapBuffers(User.Display, hdc);
            return true;
        } // wglSwapLayerBuffers

        /// <summary>
        /// Looks up an OpenGL extension function (glXGetProcAddressARB).
        /// </summary>
        /// <returns>The function's address, IntPtr.Zero if unknown</returns>
        public static IntPtr wglGetProcAddress(string lpszProc)
        {
            return Native.glXGetProcAddressARB(lpszProc);
        } // wglGetProcAddress

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SwapIntervalMESA(uint interval);

        /// <summary>
        /// Sets the swap interval through GLX_MESA_swap_control when the display offers it.
        /// The address from wglGetProcAddress is not needed under GLX.
        /// </summary>
        /// <returns>true if the interval was set</returns>
        public static bool wglSwapIntervalEXT(IntPtr proc, int interval)
        {
            IntPtr display = User.Display;
            if (display == IntPtr.Zero || Native.glXGetCurrentContext() == IntPtr.Zero)
            {
                return false;
            }
            string extensions = Marshal.PtrToStringAnsi(Native.glXQueryExtensionsString(display, Native.XDefaultScreen(display)));
            IntPtr function = Native.glXGetProcAddressARB("glXSwapIntervalMESA");
            if (extensions == null || !extensions.Contains("GLX_MESA_swap_control") || function == IntPtr.Zero)
            {
                return false;
            }
            SwapIntervalMESA swapInterval = (SwapIntervalMESA)Marshal.GetDelegateForFunctionPointer(function, typeof(SwapIntervalMESA));
            return swapInterval((uint)Math.Max(interval, 0)) == 0;
        } // wglSwapIntervalEXT
        #endregion // Contexts

        #region Fonts
        /// <summary>
        /// Pixel size of the X core font the outline glyphs are traced from.
        /// </summary>
        private const int OutlinePixels = 48;

        /// <summary>
        /// Builds bitmap display lists listBase..listBase+count-1 for the characters first..first+count-1
        /// of the font selected into the device context (X core font "fixed" if none), with glXUseXFont.
        /// </summary>
        /// <returns>true if the lists were built</returns>
        public static bool wglUseFontBitmaps(IntPtr hdc, int first, int count, int listBase)
        {
            IntPtr display = User.Display;
            if (display == IntPtr.Zero || Native.glXGetCurrentContext() == IntPtr.Zero)
            {
                return false;
            }
            Gdi.FontDescription font = Gdi.SelectedFont(hdc);
            IntPtr fontStruct = font != null
                ? Native.LoadFont(display, font, font.Height > 0 ? font.Height : 13)
                : Native.XLoadQueryFont(display, "fixed");
            if (fontStruct == IntPtr.Zero)
            {
                return false;
            }
            Native.XFontStruct head = (Native.XFontStruct)Marshal.PtrToStructure(fontStruct, typeof(Native.XFontStruct));
            Native.glXUseXFont(head.fid, first, count, listBase);

            // Mesa compiles a glyph without ink (the space) as a 0x0 glBitmap, which fails inside
            // a display list (GL_OUT_OF_MEMORY) and so never moves the raster position: rebuild
            // such glyphs as a blank 1x1 bitmap that only moves it, and clear that error.
            for (int i = 0; i < count; i++)
            {
                int character = first + i;
                if (character < 0 || character > 255)
                {
                    continue;
                }
                int direction, fontAscent, fontDescent;
                Native.XCharStruct metrics;
                Native.XTextExtents(fontStruct, new byte[] { (byte)character }, 1,
                    out direction, out fontAscent, out fontDescent, out metrics);
                if (metrics.rbearing <= metrics.lbearing || metrics.ascent + metrics.descent <= 0)
                {
                    Native.glNewList(listBase + i, Native.GL_COMPILE);
                    Native.glBitmap(1, 1, 0, 0, metrics.width, 0, new byte[] { 0, 0, 0, 0 });
                    Native.glEndList();
                }
            }
            Native.glGetError();

            Native.XFreeFont(display, fontStruct);
            return true;
        } // wglUseFontBitmaps

        /// <summary>
        /// Builds display lists listBase..listBase+count-1 drawing the characters first..first+count-1
        /// of the font selected into the device context as flat or extruded glyphs, one em high.
        /// Each glyph is traced from an X core font bitmap: the lit pixels become quads in the
        /// z = 0 plane, extruded towards negative z by extrusion (WGL_FONT_POLYGONS), or their
        /// outline becomes line segments (WGL_FONT_LINES). Each list ends by moving the origin
        /// to the next glyph.
        /// </summary>
        /// <param name="deviation">Ignored: the glyphs follow the bitmap's pixels</param>
        /// <param name="lpgmf">Receives each glyph's metrics in em units (may be null)</param>
        /// <returns>true if the lists were built</returns>
        public static bool wglUseFontOutlines(IntPtr hdc, int first, int count, int listBase,
            float deviation, float extrusion, int format, Gdi.GLYPHMETRICSFLOAT[] lpgmf)
        {
            IntPtr display = User.Display;
            if (display == IntPtr.Zero || Native.glXGetCurrentContext() == IntPtr.Zero || count <= 0)
            {
                return false;
            }
            IntPtr fontStruct = Native.LoadFont(display, Gdi.SelectedFont(hdc), OutlinePixels);
            if (fontStruct == IntPtr.Zero)
            {
                return false;
            }
            Native.XFontStruct head = (Native.XFontStruct)Marshal.PtrToStructure(fontStruct, typeof(Native.XFontStruct));

            // Every glyph gets a cell on one 16 column pixmap, origin at (originX, baseline) in its cell.
            int originX = Math.Max(0, -head.min_bounds.lbearing) + 1;
            int baseline = Math.Max(head.ascent, (int)head.max_bounds.ascent) + 1;
            int cellWidth = originX + Math.Max((int)head.max_bounds.rbearing, (int)head.max_bounds.width) + 1;
            int cellHeight = baseline + Math.Max(head.descent, (int)head.max_bounds.descent) + 1;
            int rows = (count + 15) / 16;
            bool[,] pixels = RenderGlyphs(display, head.fid, first, count, originX, baseline, cellWidth, cellHeight, rows);

            float unit = 1.0f / (head.ascent + head.descent);
            for (int i = 0; i < count; i++)
            {
                int character = first + i;
                Native.XCharStruct metrics = new Native.XCharStruct();
                if (character >= 0 && character < 256)
                {
                    int direction, fontAscent, fontDescent;
                    Native.XTextExtents(fontStruct, new byte[] { (byte)character }, 1,
                        out direction, out fontAscent, out fontDescent, out metrics);
                }
                if (lpgmf != null && i < lpgmf.Length)
                {
                    lpgmf[i].gmfBlackBoxX = (metrics.rbearing - metrics.lbearing) * unit;
                    lpgmf[i].gmfBlackBoxY = (metrics.ascent + metrics.descent) * unit;
                    lpgmf[i].gmfptGlyphOrigin.x = metrics.lbearing * unit;
                    lpgmf[i].gmfptGlyphOrigin.y = metrics.ascent * unit;
                    lpgmf[i].gmfCellIncX = metrics.width * unit;
                    lpgmf[i].gmfCellIncY = 0;
                }

                Native.glNewList(listBase + i, Native.GL_COMPILE);
                GlyphTracer tracer = new GlyphTracer(pixels, (i % 16) * cellWidth, (i / 16) * cellHeight,
                    cellWidth, cellHeight, originX, baseline, unit);
                if (format == WGL_FONT_LINES)
                {
                    tracer.DrawOutline();
                }
                else
                {
                    tracer.DrawSolid(extrusion);
                }
                Native.glTranslatef(metrics.width * unit, 0, 0);
                Native.glEndList();
            }

            Native.XFreeFont(display, fontStruct);
            return true;
        } // wglUseFontOutlines

        /// <summary>
        /// Draws the characters first..first+count-1 into a 1 bit pixmap, one cell each, 16 per row,
        /// and reads the lit pixels back.
        /// </summary>
        private static bool[,] RenderGlyphs(IntPtr display, IntPtr font, int first, int count,
            int originX, int baseline, int cellWidth, int cellHeight, int rows)
        {
            int width = 16 * cellWidth;
            int height = rows * cellHeight;
            IntPtr root = Native.XRootWindow(display, Native.XDefaultScreen(display));
            IntPtr pixmap = Native.XCreatePixmap(display, root, (uint)width, (uint)height, 1);
            IntPtr gc = Native.XCreateGC(display, pixmap, UIntPtr.Zero, IntPtr.Zero);
            Native.XSetForeground(display, gc, UIntPtr.Zero);
            Native.XFillRectangle(display, pixmap, gc, 0, 0, (uint)width, (uint)height);
            Native.XSetForeground(display, gc, new UIntPtr(1));
            Native.XSetFont(display, gc, font);
            for (int i = 0; i < count; i++)
            {
                int character = first + i;
                if (character >= 0 && character < 256)
                {
                    Native.XDrawString(display, pixmap, gc, (i % 16) * cellWidth + originX,
                        (i / 16) * cellHeight + baseline, new byte[] { (byte)character }, 1);
                }
            }

            IntPtr image = Native.XGetImage(display, pixmap, 0, 0, (uint)width, (uint)height, new UIntPtr(1), Native.ZPixmap);
            bool[,] pixels = new bool[height, width];
            if (image != IntPtr.Zero)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        pixels[y, x] = Native.XGetPixel(image, x, y) != UIntPtr.Zero;
                    }
                }
                Native.XDestroyImage(image);
            }
            Native.XFreeGC(display, gc);
            Native.XFreePixmap(display, pixmap);
            return pixels;
        } // RenderGlyphs

        /// <summary>
        /// Turns the lit pixels of one glyph cell into OpenGL geometry in em units.
        /// </summary>
        private class GlyphTracer
        {
            private bool[,] pixels;
            private int left, top, width, height, originX, baseline;
            private float unit;

            /// <summary>
            /// A glyph drawn at (originX, baseline) in the cell at (left, top) of pixels; one pixel is unit em.
            /// </summary>
            public GlyphTracer(bool[,] pixels, int left, int top, int width, int height, int originX, int baseline, float unit)
            {
                this.pixels = pixels;
                this.left = left;
                this.top = top;
                this.width = width;
                this.height = height;
                this.originX = originX;
                this.baseline = baseline;
                this.unit = unit;
            } // GlyphTracer

            /// <summary>Whether pixel (x, y) of the cell is lit; outside the cell nothing is.</summary>
            private bool Lit(int x, int y)
            {
                return x >= 0 && y >= 0 && x < width && y < height && pixels[top + y, left + x];
            }

            /// <summary>Em units right of the glyph origin of pixel corner column x.</summary>
            private float X(int x)
            {
                return (x - originX) * unit;
            }

            /// <summary>Em units above the baseline of pixel corner row y.</summary>
            private float Y(int y)
            {
                return (baseline - y) * unit;
            }

            /// <summary>
            /// Front face (z = 0, facing +z), and when extruded the back face and the side walls,
            /// all counter-clockwise seen from outside.
            /// </summary>
            public void DrawSolid(float depth)
            {
                List<int[]> rectangles = Rectangles();
                Native.glBegin(Native.GL_QUADS);
                Native.glNormal3f(0, 0, 1);
                foreach (int[] r in rectangles)
                {
                    Native.glVertex3f(X(r[0]), Y(r[3]), 0);
                    Native.glVertex3f(X(r[2]), Y(r[3]), 0);
                    Native.glVertex3f(X(r[2]), Y(r[1]), 0);
                    Native.glVertex3f(X(r[0]), Y(r[1]), 0);
                }
                if (depth > 0)
                {
                    float z = -depth;
                    Native.glNormal3f(0, 0, -1);
                    foreach (int[] r in rectangles)
                    {
                        Native.glVertex3f(X(r[0]), Y(r[3]), z);
                        Native.glVertex3f(X(r[0]), Y(r[1]), z);
                        Native.glVertex3f(X(r[2]), Y(r[1]), z);
                        Native.glVertex3f(X(r[2]), Y(r[3]), z);
                    }
                    foreach (int[] e in Edges())
                    {
                        // The glyph is on the right of a to b, so the outward normal is on the left.
                        float ax = X(e[0]), ay = Y(e[1]), bx = X(e[2]), by = Y(e[3]);
                        float length = (float)Math.Sqrt((bx - ax) * (bx - ax) + (by - ay) * (by - ay));
                        Native.glNormal3f((ay - by) / length, (bx - ax) / length, 0);
                        Native.glVertex3f(ax, ay, 0);
                        Native.glVertex3f(bx, by, 0);
                        Native.glVertex3f(bx, by, z);
                        Native.glVertex3f(ax, ay, z);
                    }
                }
                Native.glEnd();
            } // DrawSolid

            /// <summary>
            /// The outline of the lit pixels as line segments in the z = 0 plane.
            /// </summary>
            public void DrawOutline()
            {
                Native.glBegin(Native.GL_LINES);
                Native.glNormal3f(0, 0, 1);
                foreach (int[] e in Edges())
                {
                    Native.glVertex3f(X(e[0]), Y(e[1]), 0);
                    Native.glVertex3f(X(e[2]), Y(e[3]), 0);
                }
                Native.glEnd();
            } // DrawOutline

            /// <summary>
            /// Lit pixels merged into rectangles {x0, y0, x1, y1} (pixel corners, y downwards):
            /// runs along each row, grown downwards while the next row has the same run.
            /// </summary>
            private List<int[]> Rectangles()
            {
                List<int[]> done = new List<int[]>();
                Dictionary<long, int[]> open = new Dictionary<long, int[]>();
                for (int y = 0; y <= height; y++)
                {
                    Dictionary<long, int[]> next = new Dictionary<long, int[]>();
                    int x = 0;
                    while (y < height && x < width)
                    {
                        if (!Lit(x, y))
                        {
                            x++;
                            continue;
                        }
                        int start = x;
                        while (Lit(x, y))
                        {
                            x++;
                        }
                        long key = ((long)start << 32) | (uint)x;
                        int[] rectangle;
                        if (open.TryGetValue(key, out rectangle))
                        {
                            open.Remove(key);
                            rectangle[3] = y + 1;
                        }
                        else
                        {
                            rectangle = new int[] { start, y, x, y + 1 };
                        }
                        next[key] = rectangle;
                    }
                    done.AddRange(open.Values);
                    open = next;
                }
                return done;
            } // Rectangles

            /// <summary>
            /// Boundary edges between lit and unlit pixels, merged into straight runs {x0, y0, x1, y1}
            /// (pixel corners), directed so that the lit side is on the right seen from +z
            /// in em units (y upwards).
            /// </summary>
            private List<int[]> Edges()
            {
                List<int[]> edges = new List<int[]>();
                for (int y = 0; y <= height; y++)
                {
                    // Horizontal edges on the line between rows y-1 and y.
                    for (int x = 0; x < width; )
                    {
                        bool above = Lit(x, y - 1), below = Lit(x, y);
                        if (above == below)
                        {
                            x++;
                            continue;
                        }
                        int start = x;
                        while (x < width && Lit(x, y - 1) == above && Lit(x, y) == below)
                        {
                            x++;
                        }
                        if (below)
                        {
                            edges.Add(new int[] { start, y, x, y });    // top of the glyph: left to right
                        }
                        else
                        {
                            edges.Add(new int[] { x, y, start, y });    // bottom of the glyph: right to left
                        }
                    }
                }
                for (int x = 0; x <= width; x++)
                {
                    // Vertical edges on the line between columns x-1 and x.
                    for (int y = 0; y < height; )
                    {
                        bool leftLit = Lit(x - 1, y), rightLit = Lit(x, y);
                        if (leftLit == rightLit)
                        {
                            y++;
                            continue;
                        }
                        int start = y;
                        while (y < height && Lit(x - 1, y) == leftLit && Lit(x, y) == rightLit)
                        {
                            y++;
                        }
                        if (rightLit)
                        {
                            edges.Add(new int[] { x, y, x, start });    // left of the glyph: upwards
                        }
                        else
                        {
                            edges.Add(new int[] { x, start, x, y });    // right of the glyph: downwards
                        }
                    }
                }
                return edges;
            } // Edges
        } // GlyphTracer
        #endregion // Fonts
    } // Wgl
} // Tao.Platform.Windows
