// Stand-in for the game's server: the four web services. No game password and no user password
// is checked; the user name is kept as the owner of what it submits and as the player of a score.
using System.Xml;

namespace GameServer;

public class CampaignWS(Store store) : ICampaignWS
{
	public ReturnCode SubmitCampaign(string campaignName, byte campaignVersion, ref object[] LevelNames, byte[] XmlData, byte[] MD5Hash, string gamePassword, string userName, string userPassword)
	{
		// The names arrive as xsd:string items; read them whatever the serializer made of them.
		List<string> names = (LevelNames ?? new object[0])
			.Select(o => o is XmlNode[] nodes ? string.Concat(nodes.Select(n => n.InnerText)) : o?.ToString() ?? "")
			.ToList();
		var item = new Item { Name = campaignName, Version = campaignVersion, User = userName, Data = XmlData ?? new byte[0], LevelNames = names };
		List<string> missing = null;
		ReturnCode rc = store.Locked(s =>
		{
			Item old = Store.Find(s.Campaigns, campaignName);
			if (old != null && !Store.SameUser(old.User, userName))
				return ReturnCode.LevelFromOtherUserExists;
			missing = names.Where(n => Store.Find(s.Levels, Store.LevelKey(n)) == null).ToList();
			if (missing.Count > 0)
				return ReturnCode.LevelsMissingInCampaign;
			return Store.Put(s.Campaigns, item);
		}, save: true);
		// LevelNames goes back to the caller: the names not found on the level service when
		// that is why the campaign was refused, otherwise the names as sent.
		if (rc == ReturnCode.LevelsMissingInCampaign)
			LevelNames = missing.Cast<object>().ToArray();
		Console.WriteLine($"SubmitCampaign {campaignName} v{campaignVersion} by {userName}: {rc}");
		return rc;
	}

	public CampaignEntry[] GetCampaignListOnServer() => store.Locked(s =>
		s.Campaigns.Select(c => new CampaignEntry { CampaignName = c.Name, CampaignVersion = c.Version }).ToArray());

	public byte[] GetCampaignData(string campaignName, byte campaignVerson) => store.Locked(s =>
	{
		Item c = Store.Find(s.Campaigns, campaignName);
		return c != null && c.Version == campaignVerson ? c.Data : null;
	});
}

public class LevelWS(Store store) : ILevelWS
{
	public ReturnCode SubmitLevel(string levelName, byte levelVersion, byte[] XmlData, byte[] MD5Hash, string gamePassword, string userName, string userPassword)
	{
		var item = new Item { Name = levelName, Version = levelVersion, User = userName, Data = XmlData ?? new byte[0] };
		ReturnCode rc = store.Locked(s => Store.Put(s.Levels, item), save: true);
		Console.WriteLine($"SubmitLevel {levelName} v{levelVersion} by {userName}: {rc}");
		return rc;
	}

	public LevelEntry[] GetLevelListOnServer() => store.Locked(s =>
		s.Levels.Select(l => new LevelEntry { LevelName = l.Name, LevelVersion = l.Version }).ToArray());

	public byte[] GetLevelData(string levelName, byte levelVersion) => store.Locked(s =>
	{
		Item l = Store.Find(s.Levels, levelName);
		return l != null && l.Version == levelVersion ? l.Data : null;
	});
}

public class HighscoreWS(Store store) : IHighscoreWS
{
	/// <summary>Each player's best score for the campaign version, highest first.</summary>
	public ReturnCode GetHighscores(string campaignName, byte campaignVersion, string gamePassword, out HighscoreEntry[] highscores)
	{
		HighscoreEntry[] list = null;
		ReturnCode rc = store.Locked(s =>
		{
			ReturnCode check = Store.CheckCampaign(s, campaignName, campaignVersion);
			if (check == ReturnCode.OK)
				list = s.Scores
					.Where(x => string.Equals(x.Campaign, campaignName, StringComparison.OrdinalIgnoreCase) && x.Version == campaignVersion)
					.OrderByDescending(x => x.Points).ThenBy(x => x.Date)
					.Select(x => new HighscoreEntry { PlayerName = x.Player, Score = x.Points, SubmitDate = x.Date })
					.ToArray();
			return check;
		});
		highscores = list ?? new HighscoreEntry[0];
		return rc;
	}

	/// <summary>
	/// Per player, the sum of their best score in each campaign (over all its versions),
	/// highest first.
	/// </summary>
	public ReturnCode GetHallOfFame(string gamePassword, out HallOfFameEntry[] hallOfFame)
	{
		hallOfFame = store.Locked(s => s.Scores
			.GroupBy(x => x.Player, StringComparer.OrdinalIgnoreCase)
			.Select(p => new HallOfFameEntry
			{
				PlayerName = p.First().Player,
				Score = p.GroupBy(x => x.Campaign, StringComparer.OrdinalIgnoreCase).Sum(c => c.Max(x => x.Points)),
			})
			.OrderByDescending(e => e.Score).ThenBy(e => e.PlayerName)
			.ToArray());
		return ReturnCode.OK;
	}

	/// <summary>
	/// Keeps a player's best score per campaign version: a score not above the player's
	/// earlier one is refused with NewScoreTooLow.
	/// </summary>
	public ReturnCode SubmitScore(string campaignName, byte campaignVersion, byte[] MD5Hash, int score, string gamePassword, string userName, string userPassword)
	{
		ReturnCode rc = store.Locked(s =>
		{
			if (string.IsNullOrEmpty(userName))
				return ReturnCode.UnknownUser;
			ReturnCode check = Store.CheckCampaign(s, campaignName, campaignVersion);
			if (check != ReturnCode.OK)
				return check;
			Score old = s.Scores.FirstOrDefault(x => string.Equals(x.Campaign, campaignName, StringComparison.OrdinalIgnoreCase)
				&& x.Version == campaignVersion && Store.SameUser(x.Player, userName));
			if (old != null && old.Points >= score)
				return ReturnCode.NewScoreTooLow;
			if (old != null)
				s.Scores.Remove(old);
			s.Scores.Add(new Score { Campaign = Store.Find(s.Campaigns, campaignName).Name, Version = campaignVersion, Player = userName, Points = score, Date = DateTime.Now });
			return ReturnCode.OK;
		}, save: true);
		Console.WriteLine($"SubmitScore {campaignName} v{campaignVersion} by {userName}: {score} {rc}");
		return rc;
	}
}

public class VersionWS(ServerSettings settings) : IVersionWS
{
	public string GetLastestVersion() => settings.Version;
}

public record ServerSettings(string Version);
