/*
 * One highscore row from the service: player name, score and submit time.
 */
using System.Xml.Serialization;

namespace Arkanoid.HighscoreWS
{
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://games.example/Arkanoid/")]
	public class HighscoreEntry {
    
		public string PlayerName;
    
		public int Score;
    
		public System.DateTime SubmitDate;
	}
}
