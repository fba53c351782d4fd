// Stand-in for the game's server: the XML shapes of the four web services, as the game's SOAP
// clients (src/CampaignWS, src/HighscoreWS, src/LevelWS, src/VersionWS) send and read them.
using System.ServiceModel;
using System.Xml.Serialization;

namespace GameServer;

public static class Ns
{
	public const string Campaign = "http://campaignserver.example/Arkanoid/";
	public const string Games = "http://games.example/Arkanoid/";
}

/// <summary>Same members, in the same order, as the clients' ReturnCode enums; sent as its name.</summary>
[XmlType(Namespace = Ns.Games)]
public enum ReturnCode
{
	OK,
	InvalidGamePassword,
	InvalidUserPassword,
	UnknownUser,
	NoScoreAvailable,
	NewScoreTooLow,
	OldVersion,
	UnknownCampaign,
	Cheater,
	LevelFromOtherUserExists,
	LevelsMissingInCampaign,
}

[XmlType(Namespace = Ns.Campaign)]
public class CampaignEntry
{
	public string CampaignName;
	public byte CampaignVersion;
}

[XmlType(Namespace = Ns.Games)]
public class LevelEntry
{
	public string LevelName;
	public byte LevelVersion;
}

[XmlType(Namespace = Ns.Games)]
public class HighscoreEntry
{
	public string PlayerName;
	public int Score;
	public DateTime SubmitDate;
}

[XmlType(Namespace = Ns.Games)]
public class HallOfFameEntry
{
	public string PlayerName;
	public int Score;
}

// Parameter names are the element names the clients send (GetCampaignData's "campaignVerson"
// included); the SOAPAction is the namespace followed by the method name.

[ServiceContract(Namespace = Ns.Campaign, Name = "CampaignWSSoap")]
[XmlSerializerFormat]
public interface ICampaignWS
{
	[OperationContract(Action = Ns.Campaign + "SubmitCampaign")]
	ReturnCode SubmitCampaign(string campaignName, byte campaignVersion, ref object[] LevelNames, byte[] XmlData, byte[] MD5Hash, string gamePassword, string userName, string userPassword);

	[OperationContract(Action = Ns.Campaign + "GetCampaignListOnServer")]
	CampaignEntry[] GetCampaignListOnServer();

	[OperationContract(Action = Ns.Campaign + "GetCampaignData")]
	byte[] GetCampaignData(string campaignName, byte campaignVerson);
}

[ServiceContract(Namespace = Ns.Games, Name = "HighscoreWSSoap")]
[XmlSerializerFormat]
public interface IHighscoreWS
{
	[OperationContract(Action = Ns.Games + "GetHighscores")]
	ReturnCode GetHighscores(string campaignName, byte campaignVersion, string gamePassword, out HighscoreEntry[] highscores);

	[OperationContract(Action = Ns.Games + "GetHallOfFame")]
	ReturnCode GetHallOfFame(string gamePassword, out HallOfFameEntry[] hallOfFame);

	[OperationContract(Action = Ns.Games + "SubmitScore")]
	ReturnCode SubmitScore(string campaignName, byte campaignVersion, byte[] MD5Hash, int score, string gamePassword, string userName, string userPassword);
}

[ServiceContract(Namespace = Ns.Games, Name = "LevelWSSoap")]
[XmlSerializerFormat]
public interface ILevelWS
{
	[OperationContract(Action = Ns.Games + "SubmitLevel")]
	ReturnCode SubmitLevel(string levelName, byte levelVersion, byte[] XmlData, byte[] MD5Hash, string gamePassword, string userName, string userPassword);

	[OperationContract(Action = Ns.Games + "GetLevelListOnServer")]
	LevelEntry[] GetLevelListOnServer();

	[OperationContract(Action = Ns.Games + "GetLevelData")]
	byte[] GetLevelData(string levelName, byte levelVersion);
}

[ServiceContract(Namespace = Ns.Games, Name = "VersionWSSoap")]
[XmlSerializerFormat]
public interface IVersionWS
{
	[OperationContract(Action = Ns.Games + "GetLastestVersion")]
	string GetLastestVersion();
}
