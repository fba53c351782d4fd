// Stand-in for the Tao.OpenGl binding (Gl): only the members the game calls, bound to Mesa's libGL.so.1.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenGl
{
    /// <summary>
    /// OpenGL 1.x functions and constants called by the game.
    /// </summary>
    public static class Gl
    {
        private const string Lib = "libGL.so.1";

        #region Constants
        public const int GL_TRUE = 1;
        public const int GL_ONE = 1;
        public const int GL_TRIANGLES = 0x0004;
        public const int GL_TRIANGLE_STRIP = 0x0005;
        public const int GL_QUADS = 0x0007;
        public const int GL_LEQUAL = 0x0203;
        public const int GL_SRC_ALPHA = 0x0302;
        public const int GL_BACK = 0x0405;
        public const int GL_FRONT_AND_BACK = 0x0408;
        public const int GL_CULL_FACE = 0x0B44;
        public const int GL_LIGHTING = 0x0B50;
        public const int GL_LIGHT_MODEL_TWO_SIDE = 0x0B52;
        public const int GL_LIGHT_MODEL_AMBIENT = 0x0B53;
        public const int GL_COLOR_MATERIAL = 0x0B57;
        public const int GL_DEPTH_TEST = 0x0B71;
        public const int GL_MODELVIEW_MATRIX = 0x0BA6;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_NICEST = 0x1102;
        public const int GL_AMBIENT = 0x1200;
        public const int GL_DIFFUSE = 0x1201;
        public const int GL_SPECULAR = 0x1202;
        public const int GL_POSITION = 0x1203;
        public const int GL_CONSTANT_ATTENUATION = 0x1207;
        public const int GL_LINEAR_ATTENUATION = 0x1208;
        public const int GL_QUADRATIC_ATTENUATION = 0x1209;
        public const int GL_COMPILE = 0x1300;
        public const int GL_UNSIGNED_BYTE = 0x1401;
        public const int GL_EMISSION = 0x1600;
        public const int GL_SHININESS = 0x1601;
        public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
        public const int GL_MODELVIEW = 0x1700;
        public const int GL_PROJECTION = 0x1701;
        public const int GL_RGB = 0x1907;
        public const int GL_SMOOTH = 0x1D01;
        public const int GL_LINEAR = 0x2601;
        public const int GL_LINEAR_MIPMAP_LINEAR = 0x2703;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800;
        public const int GL_TEXTURE_MIN_FILTER = 0x2801;
        public const int GL_TEXTURE_WRAP_S = 0x2802;
        public const int GL_TEXTURE_WRAP_T = 0x2803;
        public const int GL_REPEAT = 0x2901;
        public const int GL_LIGHT0 = 0x4000;
        public const int GL_BGR_EXT = 0x80E0;
        public const int GL_CLAMP_TO_EDGE = 0x812F;
        public const int GL_LIGHT_MODEL_COLOR_CONTROL = 0x81F8;
        public const int GL_SEPARATE_SPECULAR_COLOR = 0x81FA;
        public const int GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const int GL_VIEWPORT_BIT = 0x00000800;
        public const int GL_TRANSFORM_BIT = 0x00001000;
        public const int GL_COLOR_BUFFER_BIT = 0x00004000;
        public const int GL_ALL_ATTRIB_BITS = unchecked((int)0xFFFFFFFF);
        #endregion

        #region Functions
        [DllImport(Lib)] public static extern void glBegin(int mode);
        [DllImport(Lib)] public static extern void glEnd();
        [DllImport(Lib)] public static extern void glPushMatrix();
        [DllImport(Lib)] public static extern void glPopMatrix();
        [DllImport(Lib)] public static extern void glLoadIdentity();
        [DllImport(Lib)] public static extern void glMatrixMode(int mode);
        [DllImport(Lib)] public static extern void glPushAttrib(int mask);
        [DllImport(Lib)] public static extern void glPopAttrib();
        [DllImport(Lib)] public static extern void glEnable(int cap);
        [DllImport(Lib)] public static extern void glDisable(int cap);
        [DllImport(Lib)] public static extern void glBlendFunc(int sfactor, int dfactor);
        [DllImport(Lib)] public static extern void glBindTexture(int target, int texture);
        [DllImport(Lib)] public static extern void glCullFace(int mode);
        [DllImport(Lib)] public static extern void glDepthFunc(int func);
        [DllImport(Lib)] public static extern void glShadeModel(int mode);
        [DllImport(Lib)] public static extern void glHint(int target, int mode);
        [DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
        [DllImport(Lib)] public static extern void glClear(int mask);
        [DllImport(Lib)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glClearDepth(double depth);
        [DllImport(Lib)] public static extern int glGenLists(int range);
        [DllImport(Lib)] public static extern void glNewList(int list, int mode);
        [DllImport(Lib)] public static extern void glEndList();
        [DllImport(Lib)] public static extern void glCallList(int list);
        [DllImport(Lib)] public static extern void glDeleteLists(int list, int range);
        [DllImport(Lib)] public static extern void glListBase(int listBase);
        [DllImport(Lib, CharSet = CharSet.Ansi)] public static extern void glCallLists(int n, int type, string lists);
        [DllImport(Lib)] public static extern void glCallLists(int n, int type, byte[] lists);
        [DllImport(Lib)] public static extern void glColor3ub(byte red, byte green, byte blue);
        [DllImport(Lib)] public static extern void glColor3b(byte red, byte green, byte blue);
        [DllImport(Lib)] public static extern void glColor3f(float red, float green, float blue);
        [DllImport(Lib)] public static extern void glColor4f(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glNormal3f(float nx, float ny, float nz);
        [DllImport(Lib)] public static extern void glVertex3f(float x, float y, float z);
        [DllImport(Lib)] public static extern void glVertex3i(int x, int y, int z);
        [DllImport(Lib)] public static extern void glVertex3d(double x, double y, double z);
        [DllImport(Lib)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(Lib)] public static extern void glTexCoord2i(int s, int t);
        [DllImport(Lib)] public static extern void glTexCoord2d(double s, double t);
        [DllImport(Lib)] public static extern void glTranslatef(float x, float y, float z);
        [DllImport(Lib)] public static extern void glRotatef(float angle, float x, float y, float z);
        [DllImport(Lib)] public static extern void glScalef(float x, float y, float z);
        [DllImport(Lib)] public static extern void glRasterPos4f(float x, float y, float z, float w);
        [DllImport(Lib)] public static extern void glMaterialfv(int face, int pname, float[] parameters);
        [DllImport(Lib)] public static extern void glLightfv(int light, int pname, float[] parameters);
        [DllImport(Lib)] public static extern void glLightModelfv(int pname, float[] parameters);
        [DllImport(Lib)] public static extern void glLightModeli(int pname, int param);
        [DllImport(Lib)] public static extern void glLightf(int light, int pname, float param);
        [DllImport(Lib)] public static extern void glGetFloatv(int pname, [Out] float[] parameters);
        [DllImport(Lib)] public static extern void glGenTextures(int n, [Out] int[] textures);
        [DllImport(Lib)] public static extern void glTexParameterf(int target, int pname, float param);
        [DllImport(Lib)] public static extern unsafe void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, void* pixels);
        #endregion
    }
}
