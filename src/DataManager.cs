using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Keeps the player's data across scenes and saves it, with the custom mode's Difficulty and
/// SaveReplay, to an xml file in Application.persistentDataPath.
/// </summary>
public class DataManager : MonoBehaviour
{
	public static DataManager self;
	public static PlayerData CurrentPlayerData;

	public class SaveFile
	{
		public PlayerData Player;
		public int Difficulty;
		public int SaveReplay;
	}

	string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "PlayerData.xml"); }
	}

	void Awake()
	{
		if (self != null) { Destroy(gameObject); return; }

		DontDestroyOnLoad(gameObject);
		self = this;
		Load();
	}

	void Start()
	{
		// One entry per map; maps added since the last save start locked.
		if(MapManager.self != null && CurrentPlayerData.UnlockedMaps.Length < MapManager.self.AllMaps.Length)
			System.Array.Resize(ref CurrentPlayerData.UnlockedMaps, MapManager.self.AllMaps.Length);
	}

	void Load()
	{
		CurrentPlayerData = new PlayerData();
		ModeManager.customGameMode = new GameMode();
		// The custom match is a deathmatch: it ends on the winner screen and its roster button.
		ModeManager.customGameMode.type = GameType.DeathMatch;
		if(!File.Exists(FilePath)) return;

		using (FileStream stream = File.OpenRead(FilePath))
		{
			SaveFile file = (SaveFile)new XmlSerializer(typeof(SaveFile)).Deserialize(stream);
			CurrentPlayerData = file.Player;
			ModeManager.customGameMode.Difficulty = file.Difficulty;
			ModeManager.customGameMode.SaveReplay = file.SaveReplay;
		}
	}

	public void Save()
	{
		SaveFile file = new SaveFile();
		file.Player = CurrentPlayerData;
		file.Difficulty = ModeManager.customGameMode.Difficulty;
		file.SaveReplay = ModeManager.customGameMode.SaveReplay;
		Directory.CreateDirectory(Application.persistentDataPath);
		using (FileStream stream = File.Create(FilePath))
		{
			new XmlSerializer(typeof(SaveFile)).Serialize(stream, file);
		}
	}
}
