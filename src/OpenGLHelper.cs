using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;

using Tao.OpenGl;
using Tao.Platform.Windows;

namespace Arkanoid
{
    /// <summary>
    /// Static helpers for loading textures, drawing axis-aligned geometry, drawing text and
    /// creating the OpenGL context. Every drawing and texture call here needs a current rendering
    /// context.
    /// </summary>
    public class OpenGLHelper
    {
        #region Textures
        /// <summary>
        /// Returns -1 when the file does not exist, otherwise the new texture name. Images whose
        /// pixel area is above MaxTexSize squared are scaled down first, keeping their aspect
        /// ratio.
        /// </summary>
        public static int LoadTexture(string path, TextureType textpe)
        {
            if (!File.Exists(path)) 
            {
                return -1;
            } // if
            // The file is read fully into memory, so the bitmap does not keep the file itself open
            // while it lives.
            Bitmap bitmap = (Bitmap) Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));

            double CurrentTexSize = bitmap.Width * bitmap.Height;
            double MaxTexSize = Globals.Config.MaxTexSize * Globals.Config.MaxTexSize;
            if (CurrentTexSize > MaxTexSize)
            {
                // Scaling both sides by the square root of the area ratio brings the area down to
                // the limit. Example: 2048x1024 with MaxTexSize 1024 gives ratio 0.5, a factor of
                // about 0.707, and a 1448x724 bitmap.
                double Ratio = MaxTexSize / CurrentTexSize;
                double NewTexSizeX = Math.Sqrt(Ratio) * bitmap.Width;
                double NewTexSizeY = (NewTexSizeX * bitmap.Height) / bitmap.Width;
                // The using disposes the unscaled bitmap once the scaled copy exists.
                using (Bitmap original = bitmap)
                    bitmap = new Bitmap(original, new System.Drawing.Size(Convert.ToInt32(NewTexSizeX), Convert.ToInt32(NewTexSizeY)));
            }
            // OpenGL keeps its own copy of the pixels, so the bitmap can be disposed as soon as
            // the upload returns.
            using (bitmap)
                return LoadTexture(bitmap, textpe);
        } // LoadTexture(string path)

        /// <summary>
        /// Textures loaded without a type repeat in both directions.
        /// </summary>
        public static int LoadTexture(string path)
        {
            return LoadTexture(path, TextureType.Repeating);
        }

        /// <summary>
        /// Uploads the bitmap with mipmaps and returns the new texture name, leaving that texture
        /// bound. Pixels are locked as 24-bit, so any alpha channel is dropped.
        /// </summary>
        public static int LoadTexture(Bitmap bitmap, TextureType textype)
        {
            // Bitmap image data
            GraphicsUnit units = GraphicsUnit.Pixel;
            RectangleF bounds = bitmap.GetBounds(ref units);
            Rectangle rectangle = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width,(int)bounds.Height);

            // Lock image data so we can access it
            int m_Stride = (int)bounds.Width * 3;
            if ((m_Stride % 4) != 0)
                m_Stride = 4 * (m_Stride / 4 + 1);
            // 24bpp GDI+ data stores each pixel as blue, green, red, hence GL_BGR_EXT below. GDI+
            // pads rows to a multiple of 4 bytes, which matches OpenGL's default unpack alignment
            // of 4. Changing that alignment elsewhere would skew images whose row length is not a
            // multiple of 4.
            BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // Create buffer for texture name
            int[] texNamesBuffer = new int[1];

            unsafe 
            {
                // Get texture name/number
                Gl.glGenTextures(1, texNamesBuffer);
                // Load texture as the current texture
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texNamesBuffer[0]);

                // Specifiy image wrapping type
                switch (textype) 
                {
                    case TextureType.Repeating:
                        Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
                        Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
                        break;
                    // Clamping stops sky faces from sampling texels of the opposite edge at their
                    // borders, which would show as seams.
                    case TextureType.Sky:
                        Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
                        Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
                        break;
                    // Billboards keep the wrap mode OpenGL gives a new texture by default.
                    case TextureType.Billboard:
                        break;
                } // switch

                // Linear magnification, mipmapped minification
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D,
                    Gl.GL_TEXTURE_MAG_FILTER,
                    Gl.GL_LINEAR);
                // A mipmapped minification filter needs every mip level present, or the texture is
                // incomplete. gluBuild2DMipmaps below supplies them.
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D,
                    Gl.GL_TEXTURE_MIN_FILTER,
                    Gl.GL_LINEAR_MIPMAP_LINEAR);

                // Specify the texture to use
                Gl.glTexImage2D(Gl.GL_TEXTURE_2D,
                    0,
                    Gl.GL_RGB,
                    (int) bounds.Width,
                    (int) bounds.Height,
                    0, Gl.GL_BGR_EXT,
                    Gl.GL_UNSIGNED_BYTE,
                    (void *) bitmapData.Scan0);

                // Create MipMapped textures (quality enhancement for scaling)
                Glu.gluBuild2DMipmaps(Gl.GL_TEXTURE_2D, Gl.GL_RGB,
                    (int) bounds.Width,
                    (int) bounds.Height,
                    Gl.GL_BGR_EXT,
                    Gl.GL_UNSIGNED_BYTE,
                    (void *) bitmapData.Scan0);

                // Unlock the image data
                bitmap.UnlockBits(bitmapData);

                // Return the texture number
                return texNamesBuffer[0];
            } // unsafe
        } // loadTexture(Bitmap bitmap)
        #endregion // Textures

        #region Drawing
        /// <summary>
        /// Given the lower-left corner of a cuboid and its size, draw it in OpenGL.<br/>
        ///		TexIDs can have zero entries, in which case no texture is applied. 
        ///		                   It can have one entry, in which case the cuboid is textured with one image.
        ///		                   It can have six entries, in which case each face of the cuboid has its own image.<br/>
        /// Cuboid faces:<br/>
        /// 0= -z, 1=+z, 2=+y, 3=-y, 4=+x, 5=-x<br/>
        /// </summary>
        /// <param name="lowerleft">An array of three integers describing the lower-left point of the cuboid.</param>
        /// <param name="size">An array of three integers describing the length of our cuboids sides.</param>
        /// <param name="TexIDs">An array of integers corresponding to the textures to use on the cuboids faces</param>
        /// <param name="color">Color to use in texturing (if no textures are supplied)</param> 
        public static void DrawCuboid(int[] lowerleft, int[] size, int[] TexIDs, Color color)
        {
            // The eight corners: indices 0 to 3 lie on the lower z face and 4 to 7 on the upper
            // one. Each set goes (x0,y0), (x1,y0), (x1,y1), (x0,y1).
            int[,] vertices =
                {
                    {lowerleft[0], lowerleft[1], lowerleft[2]},
                    {size[0]+lowerleft[0], lowerleft[1], lowerleft[2]},
                    {size[0]+lowerleft[0], size[1]+lowerleft[1], lowerleft[2]},
                    {lowerleft[0], size[1]+lowerleft[1], lowerleft[2]},
                    {lowerleft[0], lowerleft[1], size[2]+lowerleft[2]},
                    {size[0]+lowerleft[0], lowerleft[1], size[2]+lowerleft[2]},
                    {size[0]+lowerleft[0], size[1]+lowerleft[1], size[2]+lowerleft[2]},
                    {lowerleft[0], size[1]+lowerleft[1], size[2]+lowerleft[2]}
                };
            // Each row lists a face's corners counter-clockwise as seen from outside, so those
            // faces survive back-face culling. Row order must match the normals rows and the face
            // numbering of TexIDs.
            int[,] facevertices = {{1, 0, 3, 2}, // face1: -z
                                      {4, 5, 6, 7}, // face2: +z
                                      {7, 6, 2, 3}, // face3: +y
                                      {0, 1, 5, 4}, // face4: -y
                                      {2, 6, 5, 1}, // face5: +x
                                      {7, 3, 0, 4}  // face6: -x
                                 };
            float[,] normals = {{0.0f, 0.0f,-1.0f},
                                   {0.0f, 0.0f, 1.0f},
                                   {0.0f, 1.0f, 0.0f},
                                   {0.0f,-1.0f, 0.0f},
                                   {1.0f, 0.0f, 0.0f},
                                   {-1.0f, 0.0f, 0.0f}
                              };

            // Color is set only when untextured. Textured cuboids keep whatever current color was
            // last set.
            if (TexIDs.Length == 0)
            {
                Gl.glColor3ub(color.R, color.G, color.B);
            }

            for (int i = 0; i < 6; ++i)
            {
                // A texture cannot be bound between glBegin and glEnd, so binding happens here,
                // before each face's glBegin. With one texture it is bound once, for face 0.
                if (TexIDs.Length == 1) //If there's 1 texture, apply it to all faces.
                {
                    if (i == 0) Gl.glBindTexture(Gl.GL_TEXTURE_2D, TexIDs[0]);
                }
                else if (TexIDs.Length > 1) //If there's more than one, they correspond to the faces.
                {
                    // Any length above 1 is indexed up to 5, so TexIDs must then hold six entries.
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, TexIDs[i]);
                }

                Gl.glBegin(Gl.GL_QUADS);

                Gl.glNormal3f(normals[i, 0], normals[i, 1], normals[i, 2]);

                if (TexIDs.Length > 0)
                {
                    // Corners get texture coordinates (0,0), (1,0), (1,1), (0,1) in row order, so
                    // each face shows the whole image once.
                    Gl.glTexCoord2i(0, 0);
                }
                Gl.glVertex3i(vertices[facevertices[i, 0], 0],
                              vertices[facevertices[i, 0], 1],
                              vertices[facevertices[i, 0], 2]);

                if (TexIDs.Length > 0)
                {
                    Gl.glTexCoord2i(1, 0);
                }
                Gl.glVertex3i(vertices[facevertices[i, 1], 0],
                              vertices[facevertices[i, 1], 1],
                              vertices[facevertices[i, 1], 2]);

                if (TexIDs.Length > 0)
                {
                    Gl.glTexCoord2i(1, 1);
                }
                Gl.glVertex3i(vertices[facevertices[i, 2], 0],
                              vertices[facevertices[i, 2], 1],
                              vertices[facevertices[i, 2], 2]);

                if (TexIDs.Length > 0)
                {
                    Gl.glTexCoord2i(0, 1);
                }
                Gl.glVertex3i(vertices[facevertices[i, 3], 0],
                              vertices[facevertices[i, 3], 1],
                              vertices[facevertices[i, 3], 2]);
                Gl.glEnd();
            }
        } // DrawCuboid

        /// <summary>
        /// Draws one quad. Exactly one entry of size is expected to be zero, naming the axis the
        /// rectangle is flat along. A texID of -1 draws in flat color. The normal is used as given,
        /// not derived from the corners.
        /// </summary>
        public static void DrawAxisAlignedTexturedRectangle(int[] lowerleft, int[] size,
            float[] normal, int texID, Color color)
        {
            if (texID == -1)
            {
                Gl.glColor3ub(color.R, color.G, color.B);
            }
            else
            {
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texID);
            }

            Gl.glNormal3f(normal[0], normal[1], normal[2]); 
            Gl.glBegin(Gl.GL_QUADS);
            if (texID != -1) Gl.glTexCoord2i(0, 0);
            Gl.glVertex3i(lowerleft[0], lowerleft[1],
                lowerleft[2] + size[2]);
            if (texID != -1) Gl.glTexCoord2i(1, 0);
            // On XZ rectangles (size[1] zero) the second and fourth corners swap z, so the four
            // points still go around the rectangle. Example: lowerleft (0,0,0) and size (4,0,2)
            // give (0,0,2), (4,0,2), (4,0,0), (0,0,0).
            if (size[1] == 0)
            {
                Gl.glVertex3i(lowerleft[0] + size[0],
                    lowerleft[1],
                    lowerleft[2] + size[2]);
            }
            else
            {
                Gl.glVertex3i(lowerleft[0] + size[0],
                    lowerleft[1],
                    lowerleft[2]);
            }
            if (texID != -1) Gl.glTexCoord2i(1, 1);
            Gl.glVertex3i(lowerleft[0] + size[0],
                lowerleft[1] + size[1],
                lowerleft[2]);
            if (texID != -1) Gl.glTexCoord2i(0, 1);
            if (size[1] == 0)
            {
                Gl.glVertex3i(lowerleft[0],
                    lowerleft[1]+size[1],
                    lowerleft[2]);
            }
            else
            {
                Gl.glVertex3i(lowerleft[0],
                    lowerleft[1] + size[1],
                    lowerleft[2] + size[2]);
            }
            Gl.glEnd();
        } // DrawAxisAlignedTexturedRectangle

        /// <summary>
        /// Given the lower-left corner of a rectangle and its size, draw it in OpenGL.
        /// </summary>
        /// <param name="lowerleft">An array of three integers describing the lower-left point of the rectangle.</param>
        /// <param name="size">An array of three integers describing the length of the rectangle's sides.</param>
        /// <param name="color">Color to use in texturing (if no textures are supplied)</param> 
        public static void DrawTexturedRectangle(int[] lowerleft, int[] size,
            float[] normal, int texID, Color color, int subdivisions, bool reverse)
        {
            // Draws the rectangle as a grid of subdivisions by subdivisions cells, which gives
            // per-vertex lighting more points than a single quad. The texture spans the whole
            // rectangle once, not once per cell. Subdivisions must be positive; with zero or less,
            // no cell is drawn along any axis that has a size.
            if (texID == -1)
            {
                Gl.glColor3ub(color.R, color.G, color.B);
            }
            else
            {
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texID);
            }

            Gl.glNormal3f(normal[0], normal[1], normal[2]);
            // With GL_QUADS every four vertices close one quad, so a single glBegin covers all
            // cells as long as each cell emits exactly four.
            Gl.glBegin(Gl.GL_QUADS);

            // Example: size (100,0,50) with 4 subdivisions gives cells 25 by 12.5 and divisions
            // (4,1,4), so 16 quads.
            double[] chunk = {
                                (double)size[0]/subdivisions,
                                (double)size[1]/subdivisions,
                                (double)size[2]/subdivisions
                            };
            // The flat axis gets a single pass, so the three loops visit subdivisions squared
            // cells.
            int[] divisions =
            {
                size[0]==0?1:subdivisions,
                size[1]==0?1:subdivisions,
                size[2]==0?1:subdivisions
            };

            int[] counter = new int[3];
            for (counter[0] = 0; counter[0] < divisions[0]; counter[0]++)
            for (counter[1] = 0; counter[1] < divisions[1]; counter[1]++)
            for (counter[2] = 0; counter[2] < divisions[2]; counter[2]++)
            {
                double[] drawpoint = {
                                         lowerleft[0]+counter[0]*chunk[0],
                                         lowerleft[1]+counter[1]*chunk[1],
                                         lowerleft[2]+counter[2]*chunk[2]
                                     };
                try
                {
                    // i and j pick the two in-plane axes used for u and v. These are x and y when
                    // z is flat, x and z when y is flat, and z and y when x is flat. If more than
                    // one size is zero, the later check wins.
                    int i = 0, j = 1;
                    if (size[2] == 0) { i = 0; j = 1; }
                    if (size[1] == 0) { i = 0; j = 2; }
                    if (size[0] == 0) { i = 2; j = 1; }

                    // reverse emits the corners in the opposite order. This flips the winding and
                    // so which side counts as front.
                    int[] vcoords = { 1, 2, 3, 4 };
                    if (reverse)
                    {
                        vcoords[0] = 4; vcoords[1] = 3; vcoords[2] = 2; vcoords[3] = 1;
                    }
                    for (int vertex = 0; vertex <= 3; vertex++)
                    {
                        switch (vcoords[vertex])
                        {
                            case 1:
                                if (texID != -1)
                                {
                                    // Coordinates are fractions of the whole rectangle: for a cell
                                    // with counter[i] 1 of 4, u runs from 0.25 to 0.5. v is
                                    // counted from the far end of the j axis, except on XZ
                                    // rectangles, where it is not flipped.
                                    if (size[0] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(subdivisions - counter[j]) / (double)divisions[j]);
                                    else if (size[1] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(counter[j] + 1) / (double)divisions[j]);
                                    else
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(subdivisions - counter[j]) / (double)divisions[j]);
                                }
                                Gl.glVertex3d(
                                    drawpoint[0],
                                    drawpoint[1],
                                    drawpoint[2] + chunk[2]);
                                break;
                            case 2:
                                if (texID != -1)
                                {
                                    if (size[0] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(subdivisions - counter[j]) / (double)divisions[j]);
                                    else if (size[1] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(counter[j] + 1) / (double)divisions[j]);
                                    else
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(subdivisions - counter[j]) / (double)divisions[j]);
                                }
                                // This is the same corner order as in
                                // DrawAxisAlignedTexturedRectangle: on XZ rectangles the second
                                // and fourth corners swap z, so the cell is not degenerate.
                                if (chunk[1] == 0.0)
                                {
                                    Gl.glVertex3d(
                                        drawpoint[0] + chunk[0],
                                        drawpoint[1],
                                        drawpoint[2] + chunk[2]);
                                }
                                else
                                {
                                    Gl.glVertex3d(
                                        drawpoint[0] + chunk[0],
                                        drawpoint[1],
                                        drawpoint[2]);
                                }
                                break;
                            case 3:
                                if (texID != -1)
                                {
                                    if (size[0] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(subdivisions - counter[j] - 1) / (double)divisions[j]);
                                    else if (size[1] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(counter[j]) / (double)divisions[j]);
                                    else
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(subdivisions - counter[j] - 1) / (double)divisions[j]);
                                }
                                Gl.glVertex3d(
                                    drawpoint[0] + chunk[0],
                                    drawpoint[1] + chunk[1],
                                    drawpoint[2]);
                                break;
                            case 4:
                                if (texID != -1)
                                {
                                    if (size[0] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i] + 1) / (double)divisions[i],
                                            (double)(subdivisions - counter[j] - 1) / (double)divisions[j]);
                                    else if (size[1] == 0)
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(counter[j]) / (double)divisions[j]);
                                    else
                                        Gl.glTexCoord2d(
                                            (double)(counter[i]) / (double)divisions[i],
                                            (double)(subdivisions - counter[j] - 1) / (double)divisions[j]);
                                }
                                if (chunk[1] == 0.0)
                                {
                                    Gl.glVertex3d(
                                        drawpoint[0],
                                        drawpoint[1] + chunk[1],
                                        drawpoint[2]);
                                }
                                else
                                {
                                    Gl.glVertex3d(
                                        drawpoint[0],
                                        drawpoint[1] + chunk[1],
                                        drawpoint[2] + chunk[2]);
                                }
                                break;
                        }
                    }
                }
                catch
                {
                }
            }

            Gl.glEnd();
        } // DrawTexturedRectangle

        #endregion // Drawing

        #region Fonts
        /// <summary>
        /// Outline glyphs are built as display lists at Globals.FontListBase. Font2D.Init builds
        /// its lists at the same base, so whichever Init ran last decides what both DrawString
        /// methods draw.
        /// </summary>
        public class Font3D
        {
            private static float mChardepth = 0;
            private static Gdi.GLYPHMETRICSFLOAT[] glyphMetrics;

            public static void Init(IntPtr HDC, string fontName, String familyName, float chardepth, 
                float deviation, bool solid, int escape, int orientation, bool bold, bool italic, bool underline, bool strikeout)
            {
                // Kept for measureString, which reports it as the string's depth.
                mChardepth = chardepth;

                // create a font handle
                IntPtr HFont = Gdi.CreateFont(0, 0, escape, orientation, 
                    bold? Gdi.FW_BOLD : Gdi.FW_DONTCARE, 
                    italic, 
                    underline, 
                    strikeout, 
                    Gdi.ANSI_CHARSET, 
                    Gdi.OUT_TT_PRECIS, 
                    Gdi.CLIP_DEFAULT_PRECIS, 
                    Gdi.ANTIALIASED_QUALITY, 
                    Gdi.DEFAULT_PITCH | Gdi.FF_DONTCARE, 
                    familyName);

                // Select Our Font Into The Device Context
                IntPtr oldFont = Gdi.SelectObject(HDC, HFont);

                // Create Space For 256 Char Outlines
                glyphMetrics = new Gdi.GLYPHMETRICSFLOAT[256];

                // Builds 256 Characters Starting At Character 0
                Wgl.wglUseFontOutlines(HDC, 0, 255, Globals.FontListBase, deviation, 
                    chardepth, solid ? Wgl.WGL_FONT_POLYGONS : Wgl.WGL_FONT_LINES, glyphMetrics);
                // A GDI object still selected into a device context should not be deleted, so the
                // old font goes back in first. The display lists already built no longer need the
                // font.
                Gdi.SelectObject(HDC, oldFont);         // Deselect The Font, So It Can Be Deleted
                Gdi.DeleteObject(HFont);                // Delete The Font
            } // Init

            /// <summary>
            /// Width is the sum of each glyph's advance, height the tallest glyph box, and depth
            /// the extrusion from Init. Init must have run first, and every character must be below
            /// 256 to index glyphMetrics. An empty string measures as zero.
            /// </summary>
            private static Vector3 measureString(string text)
            {
                float width = 0;
                float height = 0;
                foreach (char c in text)
                {
                    width += glyphMetrics[c].gmfCellIncX;
                    if (height < glyphMetrics[c].gmfBlackBoxY) height = glyphMetrics[c].gmfBlackBoxY;
                }
                return new Vector3(width, height, mChardepth);
            } // measureString

            /// <summary>
            /// Draws str centered on (x, y, z). Translations after glScalef are in scaled units, so
            /// x and y are divided by size to land in the caller's units. z is not divided, since z
            /// is not scaled. Example: with size 10, a string 3 units wide starts 15 units left of
            /// x.
            /// </summary>
            public static void DrawString(int x, int y, int z, Color color, string str, float size)
            {
                float translatex = 0;
                float translatey = 0;
                float translatez = 0;

                Vector3 length = measureString(str);

                translatey -= length.y / 2;
                translatex -= length.x / 2;

                Gl.glPushMatrix();
                // Pushing every attribute restores texturing and color afterwards, so unlike
                // Font2D.DrawString this needs no glEnable at the end.
                Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
                Gl.glScalef(size, size, 1.0f);
                Gl.glTranslatef(translatex, translatey, translatez);
                Gl.glTranslatef((float)x / size, (float)y / size, (float)z);
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glColor3ub(color.R, color.G, color.B);
                Gl.glListBase(Globals.FontListBase);
                Gl.glCallLists(str.Length, Gl.GL_UNSIGNED_BYTE, str);
                Gl.glPopAttrib();
                Gl.glPopMatrix();
            } // DrawString
        } // Font3D class

        /// <summary>
        /// Bitmap glyphs drawn at a raster position given in panel pixels, measured from the top
        /// left.
        /// </summary>
        public class Font2D
        {
            /// <summary>
            /// Builds lists 0 to 255 at Globals.FontListBase, replacing any built there by
            /// Font3D.Init.
            /// </summary>
            public static void Init(IntPtr HDC)
            {
                // Builds 256 Characters Starting At Character 0
                Wgl.wglUseFontBitmaps(HDC, 0, 255, Globals.FontListBase);
            }

            public static void DrawString(int x, int y, Color color, string str)
            {
                ASCIIEncoding encoding = new ASCIIEncoding();
                // ASCIIEncoding turns every character outside ASCII into '?', so each byte indexes
                // one of the lists built in Init.
                byte[] buffer = encoding.GetBytes(str);

                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glColor3ub(color.R, color.G, color.B);   
                PositionText(x, y);
                Gl.glListBase(Globals.FontListBase);
                Gl.glCallLists(buffer.Length, Gl.GL_UNSIGNED_BYTE, buffer);
                // Texturing is always left enabled afterwards, whatever its state before the call.
                Gl.glEnable(Gl.GL_TEXTURE_2D);
            } // DrawString

            /// <summary>
            /// Moves the raster position to panel pixel (x, y) regardless of the scene's matrices.
            /// The attribute pop restores the viewport and matrix mode but not the raster position,
            /// which is what this leaves behind.
            /// </summary>
            public static void PositionText(int x, int y)
            {
                Gl.glPushAttrib(Gl.GL_TRANSFORM_BIT | Gl.GL_VIEWPORT_BIT);

                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glPushMatrix();
                Gl.glLoadIdentity();

                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glPushMatrix();
                Gl.glLoadIdentity();

                // Window y grows downward while OpenGL's grows upward, and the font height is
                // subtracted so y names the top of the text. Example: a 600-pixel panel, 16-pixel
                // font and y of 10 give 574.
                y = Globals.OGLPanelHeight - Globals.Font2DHeight - y;
                Gl.glViewport(x - 1, y - 1, 0, 0);
                // With identity matrices this point maps to the corner of the zero-sized viewport
                // and lies inside the clip volume, so the raster position is valid.
                Gl.glRasterPos4f(0, 0, 0, 1);

                Gl.glPopMatrix();

                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glPopMatrix();

                Gl.glPopAttrib();
            }
        } // Font2D class
        #endregion // Fonts

        #region Creation
        /// <summary>
        /// Create an OpenGL window.
        /// </summary>
        /// <remarks>
        /// HDC and RC will contain handles to the new window.
        /// HWND is the handle to our panel control, which we should pass in as part of our window.
        /// </remarks>
        public class WindowCreator
        {
            [DllImport("kernel32")]
            public static extern uint GetLastError();

            /// <summary>
            /// Create a rendering context for the given window and set up for OpenGL drawing
            /// </summary>
            /// <param name="HWND">Owner window handle</param>
            /// <param name="HDC">Device Context</param>
            /// <param name="RC">Handle to the rendering context</param>
            /// <returns>0 for success, !0 for failure</returns>
            /// <remarks>Defaults to a 32-bit color buffer, 32-bit depth buffer, 0-bit stencil, and double-buffering</remarks>
            public static uint CreateRenderingContext(IntPtr HWND, ref IntPtr HDC, ref IntPtr refRC)
            {
                //Default exit status
                uint ExitStatus = 0;

                //Get a device device context for our trial window
                HDC = User.GetDC(HWND);

                //Hack to ensure device context is up and running
                Wgl.wglSwapLayerBuffers(HDC, Wgl.WGL_SWAP_MAIN_PLANE);

                // PIXELFORMATDESCRIPTOR specifies properties of our OpenGL context
                Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();
                pfd.nSize = 40; // Size of this data structure (always 40)
                pfd.nVersion = 1; // Version of this data structure (always 1)
                pfd.dwFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DOUBLEBUFFER; 
                // requested flags: draw to window, support OpenGL, and do double-buffering
                pfd.iPixelType = Gdi.PFD_TYPE_RGBA;
                // ChoosePixelFormat treats these as a request and returns the closest format the
                // driver offers. The actual color and depth bits can differ from those asked for.
                pfd.cColorBits = 32;
                pfd.cRedBits = 0;
                pfd.cRedShift = 0;
                pfd.cGreenBits = 0;
                pfd.cGreenShift = 0;
                pfd.cBlueBits = 0;
                pfd.cBlueShift = 0;
                pfd.cAlphaBits = 0;
                pfd.cAlphaShift = 0;
                pfd.cAccumBits = 0;
                pfd.cAccumRedBits = 0;
                pfd.cAccumGreenBits = 0;
                pfd.cAccumBlueBits = 0;
                pfd.cAccumAlphaBits = 0;
                pfd.cDepthBits = 32;
                pfd.cStencilBits = 0;
                pfd.cAuxBuffers = 0;
                pfd.iLayerType = Gdi.PFD_MAIN_PLANE;
                pfd.bReserved = 0;
                pfd.dwLayerMask = 0;
                pfd.dwVisibleMask = 0;
                pfd.dwDamageMask = 0;


                int ChosenPixelFormat = 0;   //Match a pixel format
                ChosenPixelFormat = Gdi.ChoosePixelFormat(HDC, ref pfd); //Use pixel format and find one that matches it
                if (ChosenPixelFormat == 0)  //If no pixel format created, exit with return
                {
                    ExitStatus = GetLastError();
                    return ExitStatus;
                } // if


                bool BoolReturn = true;    //For bool return values
                BoolReturn = Gdi.SetPixelFormat(HDC, ChosenPixelFormat, ref pfd);   //Set closest matching pixel format

                if (!BoolReturn)    //If the selected pixel format wasn't set, exit with an error
                {
                    ExitStatus = GetLastError();
                    return ExitStatus;
                } // if


                // The pixel format must be set on the device context before a rendering context
                // can be created for it.
                refRC = Wgl.wglCreateContext(HDC);   //Create an OpenGL rendering context based on the device context

                if (refRC == IntPtr.Zero)    // If no rendering context was made, exit with an error
                {
                    ExitStatus = GetLastError();
                    return ExitStatus;
                } // if


                //Make this gl context the current one with the current device context
                BoolReturn = Wgl.wglMakeCurrent(HDC, refRC);

                //If we couldn't swap gl context to current, 
                //  delete the rendering context and return an error
                if (!BoolReturn)
                {
                    ExitStatus = GetLastError();

                    //Delete gl rendering context
                    Wgl.wglDeleteContext(refRC);
                    // Callers detect failure by refRC being zero, as OpenGLPanel.enableOpenGL
                    // does. Failures before wglCreateContext leave refRC as it was passed in, so
                    // that check only works if the caller passes zero.
                    refRC = IntPtr.Zero;

                    return ExitStatus;
                } // if

                // wglSwapIntervalEXT is an extension that may be missing. Any failure is ignored
                // and the driver's swap interval stays in effect. With an interval of 0, the
                // OpenGLPanel paint loop is not held to the display refresh.
                try
                {
                    //Make sure VSync is off for our new context
                    Wgl.wglSwapIntervalEXT(Wgl.wglGetProcAddress("wglSwapIntervalEXT"), 0);
                }
                catch { }

                return 0;
            } // RenderingContext

        } // WindowCreator
        #endregion // Creation

    } // OpenGLHelper
} // Arkanoid
