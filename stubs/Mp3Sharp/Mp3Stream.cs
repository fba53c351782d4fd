// Stand-in for the Mp3Sharp decoder: the members the game calls, handing on to the NLayer package.
using System;
using NLayer;

namespace Mp3Sharp
{
    /// <summary>
    /// PCM layout of the decoded samples.
    /// </summary>
    public enum SoundFormat
    {
        Pcm16BitMono,
        Pcm16BitStereo
    }

    /// <summary>
    /// Reads an MP3 file as 16-bit little-endian PCM.
    /// </summary>
    public class Mp3Stream
    {
        private string mFileName;
        private MpegFile mFile;
        private float[] mSamples = new float[0];

        public Mp3Stream(string fileName)
        {
            mFileName = fileName;
        }

        /// <summary>
        /// Opens the file, reading its first frame header; format and frequency are known then.
        /// </summary>
        public void DecodeFrames(int frameCount)
        {
            mFile = new MpegFile(mFileName);
        }

        public SoundFormat Format
        {
            get
            {
                return mFile.Channels == 1 ? SoundFormat.Pcm16BitMono : SoundFormat.Pcm16BitStereo;
            }
        }

        public int Frequency
        {
            get
            {
                return mFile.SampleRate;
            }
        }

        /// <summary>
        /// Fills buffer with whole 16-bit samples; returns the bytes written, 0 at the end of the stream.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            int wanted = count / 2 / mFile.Channels * mFile.Channels;
            if (mSamples.Length < wanted)
            {
                mSamples = new float[wanted];
            }
            int read = mFile.ReadSamples(mSamples, 0, wanted);
            for (int i = 0; i < read; i++)
            {
                short sample = (short)(Math.Max(-1f, Math.Min(1f, mSamples[i])) * short.MaxValue);
                buffer[offset + 2 * i] = (byte)sample;
                buffer[offset + 2 * i + 1] = (byte)(sample >> 8);
            }
            return read * 2;
        }

        public void Close()
        {
            if (mFile != null)
            {
                mFile.Dispose();
            }
        }
    }
}
