// Stand-in for the game's server: keeps what the game submits in one JSON file (state.json) in
// the data folder, and in memory while running.
using System.Text.Json;

namespace GameServer;

public class Item
{
	public string Name { get; set; }
	public byte Version { get; set; }
	public string User { get; set; }
	public byte[] Data { get; set; }
	public List<string> LevelNames { get; set; } = new();
}

public class Score
{
	public string Campaign { get; set; }
	public byte Version { get; set; }
	public string Player { get; set; }
	public int Points { get; set; }
	public DateTime Date { get; set; }
}

public class State
{
	public List<Item> Campaigns { get; set; } = new();
	public List<Item> Levels { get; set; } = new();
	public List<Score> Scores { get; set; } = new();
}

public class Store
{
	static readonly StringComparison Cmp = StringComparison.OrdinalIgnoreCase;
	readonly string file;
	readonly object gate = new();
	public State State { get; }

	public Store(string folder)
	{
		Directory.CreateDirectory(folder);
		file = Path.Combine(folder, "state.json");
		State = File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file)) : new State();
	}

	/// <summary>Runs f under the store's lock and writes the file afterwards when save is set.</summary>
	public T Locked<T>(Func<State, T> f, bool save = false)
	{
		lock (gate)
		{
			T result = f(State);
			if (save)
			{
				string tmp = file + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(State, new JsonSerializerOptions { WriteIndented = true }));
				File.Move(tmp, file, true);
			}
			return result;
		}
	}

	public static Item Find(List<Item> items, string name) =>
		items.FirstOrDefault(i => string.Equals(i.Name, name ?? "", Cmp));

	public static bool SameUser(string a, string b) => string.Equals(a ?? "", b ?? "", Cmp);

	/// <summary>
	/// A campaign names its levels by file name ("level1.xml", see Campaign.this[]); the level
	/// service knows them without ".xml" (Synchronizer adds it back when saving).
	/// </summary>
	public static string LevelKey(string campaignLevelName)
	{
		string n = campaignLevelName ?? "";
		n = n.Substring(Math.Max(n.LastIndexOf('\\'), n.LastIndexOf('/')) + 1);
		return n.EndsWith(".xml", Cmp) ? n[..^4] : n;
	}

	/// <summary>
	/// Stores a campaign or level under its name: refused when another user submitted that name
	/// or when the version is older than the stored one; the same or a newer version replaces it.
	/// </summary>
	public static ReturnCode Put(List<Item> items, Item item)
	{
		if (string.IsNullOrEmpty(item.User))
			return ReturnCode.UnknownUser;
		Item old = Find(items, item.Name);
		if (old != null && !SameUser(old.User, item.User))
			return ReturnCode.LevelFromOtherUserExists;
		if (old != null && item.Version < old.Version)
			return ReturnCode.OldVersion;
		if (old != null)
			items.Remove(old);
		items.Add(item);
		return ReturnCode.OK;
	}

	/// <summary>UnknownCampaign for a name or a newer version never received, OldVersion for an older one.</summary>
	public static ReturnCode CheckCampaign(State s, string name, byte version)
	{
		Item c = Find(s.Campaigns, name);
		if (c == null || version > c.Version)
			return ReturnCode.UnknownCampaign;
		return version < c.Version ? ReturnCode.OldVersion : ReturnCode.OK;
	}
}
