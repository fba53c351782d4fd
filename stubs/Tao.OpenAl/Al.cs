// Stand-in for the Tao.OpenAl binding (Al): only the members the game calls, bound to OpenAL Soft's libopenal.so.1.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenAl
{
    /// <summary>
    /// OpenAL functions and constants called by the game.
    /// </summary>
    public static class Al
    {
        private const string Lib = "libopenal.so.1";

        #region Constants
        public const int AL_FALSE = 0;
        public const int AL_NO_ERROR = 0;
        public const int AL_PITCH = 0x1003;
        public const int AL_POSITION = 0x1004;
        public const int AL_VELOCITY = 0x1006;
        public const int AL_LOOPING = 0x1007;
        public const int AL_BUFFER = 0x1009;
        public const int AL_GAIN = 0x100A;
        public const int AL_ORIENTATION = 0x100F;
        public const int AL_SOURCE_STATE = 0x1010;
        public const int AL_PLAYING = 0x1012;
        public const int AL_BUFFERS_PROCESSED = 0x1016;
        public const int AL_FORMAT_MONO16 = 0x1101;
        public const int AL_FORMAT_STEREO16 = 0x1103;
        public const int AL_INVALID_NAME = 0xA001;
        public const int AL_INVALID_ENUM = 0xA002;
        public const int AL_INVALID_VALUE = 0xA003;
        public const int AL_INVALID_OPERATION = 0xA004;
        public const int AL_OUT_OF_MEMORY = 0xA005;
        #endregion

        #region Functions
        [DllImport(Lib)] public static extern void alGenBuffers(int n, [Out] int[] buffers);
        [DllImport(Lib)] public static extern void alGenBuffers(int n, ref int buffer);
        [DllImport(Lib)] public static extern void alBufferData(int buffer, int format, byte[] data, int size, int frequency);
        [DllImport(Lib)] public static extern void alGenSources(int n, out int source);
        [DllImport(Lib)] public static extern void alDeleteSources(int n, ref int source);
        [DllImport(Lib)] public static extern void alGetSourcei(int source, int pname, out int value);
        [DllImport(Lib)] public static extern void alSourcei(int source, int pname, int value);
        [DllImport(Lib)] public static extern void alSourcef(int source, int pname, float value);
        [DllImport(Lib)] public static extern void alSource3f(int source, int pname, float x, float y, float z);
        [DllImport(Lib)] public static extern void alSourcePlay(int source);
        [DllImport(Lib)] public static extern void alSourceStop(int source);
        [DllImport(Lib)] public static extern void alSourceQueueBuffers(int source, int n, int[] buffers);
        [DllImport(Lib)] public static extern void alSourceQueueBuffers(int source, int n, ref int buffer);
        [DllImport(Lib)] public static extern void alSourceUnqueueBuffers(int source, int n, ref int buffer);
        [DllImport(Lib)] public static extern void alListener3f(int pname, float x, float y, float z);
        [DllImport(Lib)] public static extern void alListenerfv(int pname, float[] values);
        [DllImport(Lib)] public static extern int alGetError();
        #endregion
    }
}
