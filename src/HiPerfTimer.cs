/*
 * Reads the Windows high-resolution performance counter in seconds and reports the time elapsed
 * between successive reads.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Arkanoid
{
	public class HiPerfTimer
	{
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		private long freq;
		private double freqReziproke;
		private double mMeasurepoint = 0;
		
		public HiPerfTimer()
		{
			if(!QueryPerformanceFrequency(out freq))
				throw new Win32Exception();

			// Kept as a reciprocal so each read turns counts into seconds with one multiply.
			freqReziproke = 1.0f / freq;
		}

		public double GetCurrentTime
		{
			get 
			{
				long PerfCount;
				QueryPerformanceCounter(out PerfCount);
				return PerfCount * freqReziproke;
			}
		}

		public double GetElapsedSeconds
		{
			get
			{
				// The first read measures from zero, so it returns the raw counter time.
				double mThisMeasurepoint = GetCurrentTime;
				double mElapsedSeconds = mThisMeasurepoint - mMeasurepoint;
				mMeasurepoint = mThisMeasurepoint;

				return mElapsedSeconds;
			}
		}
	}
}
