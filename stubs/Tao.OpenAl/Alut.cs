// Stand-in for the Tao.OpenAl binding (Alut): only the members the game calls, bound to freealut's libalut.so.0.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Tao.OpenAl
{
    /// <summary>
    /// ALUT functions called by the game.
    /// </summary>
    public static class Alut
    {
        private const string Lib = "libalut.so.0";

        /// <summary>
        /// Native sample memory of each array handed out by alutLoadWAVFile, freed by alutUnloadWAV.
        /// </summary>
        private static Hashtable mNativeData = new Hashtable();

        [DllImport(Lib, EntryPoint = "alutInit")] [return: MarshalAs(UnmanagedType.I1)] private static extern bool Init(IntPtr argcp, IntPtr argv);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] public static extern bool alutExit();
        [DllImport(Lib, EntryPoint = "alutLoadWAVFile", CharSet = CharSet.Ansi)]
        private static extern void LoadWAVFile(string file, out int format, out IntPtr data, out int size, out int frequency, out byte loop);
        [DllImport(Lib, EntryPoint = "alutUnloadWAV")] private static extern void UnloadWAV(int format, IntPtr data, int size, int frequency);

        public static void alutInit()
        {
            Init(IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Loads a WAV file; data stays null when the file can't be read. Windows path separators
        /// are accepted, as on Windows.
        /// </summary>
        public static void alutLoadWAVFile(string file, ref int format, ref byte[] data, ref int size, ref int frequency, ref int loop)
        {
            IntPtr native;
            byte nativeLoop;
            LoadWAVFile(file.Replace('\\', '/'), out format, out native, out size, out frequency, out nativeLoop);
            loop = nativeLoop;
            if (native == IntPtr.Zero)
            {
                data = null;
                return;
            }
            data = new byte[size];
            Marshal.Copy(native, data, 0, size);
            mNativeData[data] = native;
        }

        public static void alutUnloadWAV(int format, ref byte[] data, int size, int frequency)
        {
            if (data == null || !mNativeData.Contains(data))
            {
                return;
            }
            UnloadWAV(format, (IntPtr)mNativeData[data], size, frequency);
            mNativeData.Remove(data);
            data = null;
        }
    }
}
