using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace Arkanoid
{
	/// <summary>
	/// Plays the MP3 files of the music folder, choosing a new one when a file ends.
	/// </summary>
	public class Music
	{
		public ArrayList musicnames = new ArrayList();

		Thread PlayThread;
		MP3Streaming streamer = new MP3Streaming();

		public Music()
		{
			musicnames.AddRange(Directory.GetFiles(Globals.MusicBasePath, "*.mp3"));
            streamer.MusicFinished += new MP3Streaming.MusicFinishedHandler(OnMusicEnding);
		}

		public void Play(string name)
		{
			// No music, nothing to be played...
			if (this.musicnames.Count == 0)
				return;

			// Create path of music file, specified by paramater name
			string file = Globals.MusicBasePath + name + ".mp3";

			// If parameter name is empty, choose a file randomly
			// and create its path
			if (name.Equals(""))
			{
				Random rand = new Random();
				// Contains compares full path strings, so a named file must build exactly the path
				// that GetFiles returned.
				file = this.musicnames[rand.Next(0, this.musicnames.Count)].ToString();
			}
			
			// Check if the user specified file actually exists
			if (musicnames.Contains(file))
			{
				streamer.filename = file;
				// When a track ends this runs on the streaming thread. The new thread waits on the
				// synchronized start until the old one returns.
				PlayThread = new Thread(new ThreadStart(streamer.start));
				PlayThread.IsBackground = true;
				// Highest priority helps the buffers get refilled before the source drains.
				PlayThread.Priority = ThreadPriority.Highest;
				PlayThread.Start();
			}

		}

		public void Stop()
		{
            if (PlayThread != null)
            {
                if (PlayThread.IsAlive)
                    PlayThread.Abort();
            }
		}

		private void OnMusicEnding()
		{
			this.Play("");
		}
    }
}
