/*
 * Plays short sound effects through OpenAL. At construction it fixes the listener at the origin
 * facing down negative z and loads every WAV in the sound folder into a buffer keyed by its
 * lower-case file name. Playback looks up that buffer, reuses any source that has stopped or adds
 * a new one to the pool, and sets gain and a left-right position from the panning value. Enum
 * events reach the same path through the EventName table.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Tao.Platform.Windows;
using System.IO;
using Tao.OpenAl;


namespace Arkanoid
{
	public class Sounds
	{
		private Hashtable buffers = new Hashtable();

		//Pool von Sources
		private ArrayList sources = new ArrayList();

		//Eine StringRepräsentation für jeden Sound
		public readonly string[] EventName = new string[] {"None", "level_start", "game_over", "ball_lost", "metal_bounce5", "metal_bounce4", "collect_powerup1"};
		/// <summary>
		/// EventName is indexed by this enum's values, so both must keep the same order.
		/// </summary>
		public enum Event {None, Level_Start, Game_Over, Ball_Lost, Bounce_Wall, Bounce_Shuttle, Collect_Powerup};

		public Sounds(Control owner)
		{
			Al.alListener3f(Al.AL_POSITION, 0f, 0f, 0f);
			Al.alListener3f(Al.AL_VELOCITY, 0f, 0f, 0f);
			Al.alListenerfv(Al.AL_ORIENTATION, new float[] {0f,0f,-1f,0f,1f,0f});

			LoadFromBaseDirectory();
		}

		public string[] GetAllSoundNames()
		{
			// "None" is added as a pseudo entry and sorted with the real names, so it need not
			// come first.
			ArrayList names = new ArrayList(buffers.Keys.Count + 1);
			names.Add("None");

			foreach(string s in buffers.Keys)
				names.Add(s);

			names.Sort();
			return (string[])names.ToArray(typeof(string));
		}

		public void Play(Sounds.Event eventName) { Play(eventName, 0); }
		public void Play(Sounds.Event eventName, int panning)
		{
			if(eventName == Event.None)
				return;

			Play(EventName[(int)eventName], panning);
		}

		public void Play(string soundName) { Play(soundName, 0); }
		public void Play(string soundName, int panning)
		{
			int source = -1;

			//Suche nach einer freien Quelle
			foreach(int s in sources)
			{
				int state;

				Al.alGetSourcei(s, Al.AL_SOURCE_STATE, out state);
				if(state != Al.AL_PLAYING)
				{
					source = s;
					break;
				}
			}

			//Wurde keine Quelle gefunden wird eine neue generiert.
			if(source == -1)
			{
				// If OpenAL cannot create another source, the sound is silently skipped.
				Al.alGenSources(1, out source);
				if(Al.alGetError() != Al.AL_NO_ERROR)
					return;
				sources.Add(source);
			}

			// Keys are lower-case; a name with no loaded buffer yields null and the unboxing cast
			// throws.
			int buffer = (int)buffers[soundName];

			// Attach buffer to source
			Al.alSourcei(source, Al.AL_BUFFER, buffer);
			Al.alSourcef(source, Al.AL_PITCH, 1.0f);
			Al.alSourcef(source, Al.AL_GAIN, 0.5f);
			Al.alSourcei(source, Al.AL_LOOPING, Al.AL_FALSE);
				
			// Position in 3D Space
			Al.alSource3f(source, Al.AL_POSITION, (panning * 0.001f), 0.0f, 0.0f);
			// The position set above scales panning by 0.001, so the -1000..1000 range used by
			// callers places the source between x -1 and 1.
			Al.alSource3f(source, Al.AL_VELOCITY, 0.0f, 0.0f, 0.0f);

			// Error-Ausgabe
			int err = Al.alGetError();
			if(err != Al.AL_NO_ERROR)
			{
				throw(new Sounds.SoundException("Error applying settings for source."));
			}

			// Source abspielen
			Al.alSourcePlay(source);
		}

		private void LoadFromBaseDirectory()
		{
			try
			{
				string[] files = Directory.GetFiles(Globals.SoundBasePath, "*.wav");
				foreach(string f in files)
				{
					//Erstelle OpenAL-Buffer
					int buffer = 0;
					Al.alGenBuffers(1, ref buffer);
					if(Al.alGetError() != Al.AL_NO_ERROR)
						throw(new Sounds.SoundException(""));

					//Lade die WAV-File in den Buffer
					int format=0,size=0,frequency=0,loop=0;
					byte[] data = null;
					Alut.alutLoadWAVFile(f, ref format, ref data, ref size, ref frequency, ref loop);
					if(data == null)
						throw(new Sounds.SoundException(Path.GetFileNameWithoutExtension(f).ToLower()+" could not be loaded!"));
					else
						Al.alBufferData(buffer, format, data, size, frequency);

					//Lösche temporäre Daten der WAV-File
					Alut.alutUnloadWAV(format, ref data, size, frequency);

					//Speichere jeden Buffer mit dem Dateinamen ohne Extension in einer Map
					buffers.Add(Path.GetFileNameWithoutExtension(f).ToLower(), buffer);
				}
			}
			catch(Exception e)
			{
				// Any failure, including a WAV that cannot be loaded, is rethrown as a
				// SoundException carrying the original message.
				throw(new Sounds.SoundException("Sound Exception in Constructor of Sound \n"+e.Message));
			}
		}

		/// <summary>
		/// Turns an OpenAL error code into its constant name; unlisted codes give an empty string.
		/// </summary>
		private string GetALErrorString(int err)
		{
			switch(err)
			{
				case Al.AL_NO_ERROR:
					return @"AL_NO_ERROR";

				case Al.AL_INVALID_NAME:
					return @"AL_INVALID_NAME";

				case Al.AL_INVALID_ENUM:
					return @"AL_INVALID_ENUM";

				case Al.AL_INVALID_VALUE:
					return @"AL_INVALID_VALUE";

				case Al.AL_INVALID_OPERATION:
					return @"AL_INVALID_OPERATION";

				case Al.AL_OUT_OF_MEMORY:
					return @"AL_OUT_OF_MEMORY";
			}

			return "";
		}

		public class SoundException : ApplicationException
		{
			public SoundException(string str) : base(str)
			{
			}
		}

	}
}
