/*
 * Lists the folder names under the skin base path at construction and loads a Skin lazily on first
 * request by name. The Skin is cached until UnloadSkins discards the cache, and names not in the
 * list give null.
 */
using System;
using System.Collections;
using System.IO;

namespace Arkanoid
{
	public class Skins
	{
		public ArrayList skinnames = new ArrayList();
		private Hashtable skins = new Hashtable();

		public Skins()
		{
			foreach(string path in Directory.GetDirectories(Globals.SkinBasePath))
			{
				// Keeps only the folder name.
				skinnames.Add(Path.GetFileName(path));
			}
		}

		public void UnloadSkins()
		{
			skins = new Hashtable();
		}

		public Skin this[string name]
		{
			get 
			{
				if(skins.ContainsKey(name))
					return (Skin)skins[name];

				if(skinnames.Contains(name))
				{
					Skin skin = new Skin(Globals.SkinBasePath+name);
					skins.Add(name, skin);
					return skin;
				}

				return null;
			}
		}
	}
}
