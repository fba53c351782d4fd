using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Tao.OpenAl;
using Mp3Sharp;

/// <summary>
/// Implements MP3 streaming through a background thread.
/// </summary>
public class MP3Streaming
{
	/// <summary>
	/// MP3 streaming decoder.
	/// </summary>
	private Mp3Stream stream;
	private int[] buffers = new int[2];
	private int source;
    private int format;
	private string mFilename;

	/// <summary>
	/// After the music file ends, this gets run.
	/// </summary>
	public event MusicFinishedHandler MusicFinished;

	/// <summary>
	/// Allocates the two buffers and the one source once per instance. The gain of 0.2 is set here
	/// and again whenever the catch block recreates the source.
	/// </summary>
	public MP3Streaming()
	{
		Al.alGenBuffers(2, buffers);
		check();
		
		Al.alGenSources(1, out source);
		check();

		Al.alSourcef(source, Al.AL_GAIN, 0.2f);
		check();
	}

	/// <summary>
	/// Filename of MP3 file to play.
	/// </summary>
	public string filename
	{
		get
		{
			return mFilename;
		}
		set
		{
			mFilename = value;
		}
	}

	/// <summary>
	/// Thread start point.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
    public void start()
    {
		// Synchronized locks on this instance, so a start called while another is still running
		// waits until the first one returns.
		stream = new Mp3Stream(filename);
    	try
        {
			stream.DecodeFrames(1); // Read in a frame so we can get the Format.
			// Any format other than 16-bit mono is played as 16-bit stereo.
			if (stream.Format == SoundFormat.Pcm16BitMono)
				format = Al.AL_FORMAT_MONO16;
			else
				format = Al.AL_FORMAT_STEREO16;

			playback();

			while (update() == true)
			{
				if(!playing())
				{
					// The source stops when both buffers drain before update refills them, so it
					// is restarted with two fresh buffers.
					if(!playback())
						Console.WriteLine("MP3 abruptly stopped.");
					else
						Console.WriteLine("MP3 stream was interrupted.");
				}

				Thread.Sleep(1);
			}

			// Let the queued buffers play out, so that the next start finds the source stopped.
			while (playing())
				Thread.Sleep(1);

			stream.Close();

			// According to msdn: 
			// http://msdn.microsoft.com/library/en-us/dv_vstechart/html/vctskManagedcodeEvents.asp
			// if none of the clients (internal/external) are listening
			// to a multicast delegate, it is equal to a null reference.
			if(MusicFinished != null)
				MusicFinished();
        }
        catch(Exception)
        {
			// Deleting and regenerating the source drops every queued buffer. A new source has the
			// default gain, so 0.2 is set again.
			Al.alSourceStop(source);
			check();
			Al.alDeleteSources(1, ref source);
			check();
			Al.alGenSources(1, out source);
			check();
			Al.alSourcef(source, Al.AL_GAIN, 0.2f);
			check();

            stream.Close();
        }
    }

	/// <summary>
	/// Check if the source is playing.
	/// </summary>
	/// <returns>
	/// True if the source is in the playing state.
	/// </returns>
	public bool playing()
	{
		int state;

		Al.alGetSourcei(source, Al.AL_SOURCE_STATE, out state);

		return (state == Al.AL_PLAYING);
	}

	/// <summary>
	/// Start playing two buffers at once.
	/// </summary>
	/// <returns>
	/// True if both buffers have data or the source is already playing.
	/// </returns>
	private bool playback()
	{
		if (playing())
			return true;

		// A stopped source still holds its queued buffers, and OpenAL refuses to refill a queued
		// buffer; unqueue them all first.
		Al.alSourcei(source, Al.AL_BUFFER, 0);

		// Both buffers must be filled. If either comes back empty, nothing is queued and false
		// reports the stream as finished.
		if (!Stream(buffers[0]))    
			return false;
								   
		if (!Stream(buffers[1]))    
			return false;
		
		Al.alSourceQueueBuffers(source, 2, buffers);
		Al.alSourcePlay(source);

		return true;
	}

	/// <summary>
	/// Poll the buffers and update the file stream if a buffer has finished playingback.
	/// </summary>
	/// <returns>
	/// True if there is still data to be streamed.
	/// </returns>
	public bool update()
	{
		int processed;
		bool active = true;

		Al.alGetSourcei(source, Al.AL_BUFFERS_PROCESSED, out processed);

		while((processed-- > 0) && active != false)
		{
			int buffer = 0;

			// Buffers are unqueued one at a time so each can be refilled and requeued before the
			// next.
			Al.alSourceUnqueueBuffers(source, 1, ref buffer);
			check();

			active = Stream(buffer);

			// A buffer the stream could not refill would replay its old data.
			if (active)
				Al.alSourceQueueBuffers(source, 1, ref buffer);
			check();
		}

		return active;        
	}

	/// <summary>
	/// Read a new buffer and add it to the internal queue.
	/// </summary>
	/// <param name="buffer">
	/// The buffer that has finished playing and has been de-queued.
	/// </param>
	/// <returns>
	/// True if there is still data to be streamed.
	/// </returns>
    public bool Stream(int buffer) 
    {
		// 4096 * 6 = 24576 bytes. As 16-bit stereo that is 6144 sample frames, about 0.14 s at
		// 44100 Hz.
		int BufferSize = 4096 * 6;
 		byte[] data = new byte[BufferSize];
		int size = 0;

		size = stream.Read(data, 0, data.Length);
		if(size != BufferSize)
		{
			Console.WriteLine("Didn't completely fill buffer");
		}
		// A short read is still queued at its actual size. Only an empty read ends the stream.
		if(size == 0)
		{
			return false;
		}

		Al.alBufferData(buffer, format, data, size, stream.Frequency);
		check();

		return true;
	}

	/// <summary>
	/// Check OpenAL error.
	/// </summary>
	public static void check()
	{
		// Errors are only logged, and the caller carries on.
		int error = Al.alGetError();

		if (error != Al.AL_NO_ERROR)
			Console.WriteLine("OpenAL Error - {0}", error);
	}

	public delegate void MusicFinishedHandler();
}
