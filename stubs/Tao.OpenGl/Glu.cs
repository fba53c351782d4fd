// Stand-in for the Tao.OpenGl binding (Glu): only the members the game calls, bound to Mesa's libGLU.so.1.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenGl
{
    /// <summary>
    /// GLU functions called by the game.
    /// </summary>
    public static class Glu
    {
        private const string Lib = "libGLU.so.1";

        /// <summary>
        /// Handle of a GLU quadric object.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct GLUquadric
        {
            public IntPtr Data;
        }

        [DllImport(Lib, EntryPoint = "gluNewQuadric")] private static extern IntPtr NewQuadric();
        [DllImport(Lib, EntryPoint = "gluSphere")] private static extern void Sphere(IntPtr quad, double radius, int slices, int stacks);
        [DllImport(Lib)] public static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);
        [DllImport(Lib)] public static extern unsafe int gluBuild2DMipmaps(int target, int internalFormat, int width, int height, int format, int type, void* data);

        public static GLUquadric gluNewQuadric()
        {
            GLUquadric quadric;
            quadric.Data = NewQuadric();
            return quadric;
        }

        public static void gluSphere(GLUquadric quad, double radius, int slices, int stacks)
        {
            Sphere(quad.Data, radius, slices, stacks);
        }
    }
}
