/*
 * Loads every JPEG in the texture folder into memory keyed by lower-case file name. On request it
 * uploads them all to OpenGL as repeating textures, whose indices GetOpenGLIndex then returns.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;

namespace Arkanoid
{
	public class Textures
	{
		private Hashtable OpenGLIndices = new Hashtable();

		//Zu einem Bild wird das ensprecheden ReadOnly interne dinge gepackt
		public readonly Hashtable Images = new Hashtable();

		public Textures()
		{
			string[] files = Directory.GetFiles(Globals.TexBasePath, "*.jpg");
			foreach(string f in files)
				Images.Add(Path.GetFileNameWithoutExtension(f).ToLower(), Image.FromStream(new MemoryStream(File.ReadAllBytes(f))));
		}

		public Image this[string name]
		{
			get { return (Image)Images[name]; }
		}

		public int GetOpenGLIndex(string name)
		{
			// Valid only after LoadAllTextureIntoOpenGL; an unknown name throws on the unboxing
			// cast.
			return (int)OpenGLIndices[name];
		}

		public void LoadAllTextureIntoOpenGL()
		{
			OpenGLIndices.Clear();
			
			foreach(string s in Images.Keys)
			{
				OpenGLIndices.Add(s, OpenGLHelper.LoadTexture((Bitmap)Images[s], TextureType.Repeating));
			}
		}
	}
}
