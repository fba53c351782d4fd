/*
 * A level the server lists: its name and its version byte, 0 to 255.
 */
using System.Xml.Serialization;

namespace Arkanoid.LevelWS
{
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://games.example/Arkanoid/")]
	public class LevelEntry {
    
		public string LevelName;
    
		public byte LevelVersion;
	}
}
