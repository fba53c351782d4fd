/*
 * Serializable record naming one campaign and its version, as exchanged with the campaign service.
 */
using System.Xml.Serialization;

namespace Arkanoid.CampaignWS
{
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://campaignserver.example/Arkanoid/")]
	public class CampaignEntry {
    
		public string CampaignName;
    
		public byte CampaignVersion;
	}
}
