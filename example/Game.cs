// Unity's part of the example: the scenes and prefabs that the editor would hold, built in code,
// with blank placeholders for art and sound ("MainMenu" at 0, then one scene per map).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code every scene and prefab the game needs and registers them with Engine, so scenes
/// can be loaded by name. Register is the entry point. It resets Engine and the game's statics,
/// fixes the platform flags and the random seed, names the layers and lists the maps. It then
/// builds the prefabs, registers the menu and one builder per map, loads the menu and runs two
/// frames. BuildPrefabs must come before any scene builder, because the menu and map builders read
/// the prefab fields it fills and the Fighters array. Obj, Label and Tween are the small helpers
/// from which everything else is assembled.
/// </summary>
public static class Game
{
	/// <summary>
	/// Layer numbers used both on objects and in bit masks, where a layer's bit is 1 shifted left
	/// by its number: PlayerLayer gives 256, AILayer 512, ItemLayer 1024 and AimLayer 2048. Layers
	/// 5 and 2 are Unity's built-in UI and Ignore Raycast layers. Layers 8 to 11 are named in
	/// Register.
	/// </summary>
	public const int PlayerLayer = 8, AILayer = 9, ItemLayer = 10, AimLayer = 11, UILayer = 5, NoRaysLayer = 2;
	/// <summary>
	/// The playable maps in scene order. MapPage makes one slot per entry, and BuildMap uses a
	/// map's index in this array to size its arena.
	/// </summary>
	public static Map[] Maps;
	/// <summary>
	/// The bot prefabs that the menu offers as combatants, filled by BuildPrefabs.
	/// </summary>
	public static GameObject[] Fighters;
	/// <summary>
	/// Read when the main menu is built and passed to its FakeMultiplayer, so a change only reaches
	/// the next menu load. Play's online word sets the live instance directly instead.
	/// </summary>
	public static string CheckUri = "http://127.0.0.1:8642/";
	/// <summary>
	/// Prefabs made once by BuildPrefabs and then read by the scene builders and by the set-up of
	/// other prefabs.
	/// </summary>
	static GameObject weaponHolder, ragdoll, aimHelper, impact, projectile, loadingSign;
	/// <summary>
	/// One pickup prefab per WeaponType, indexed by the type's number. Weapon reads it as each
	/// weapon's PickupModel, so it must be filled before any weapon is built.
	/// </summary>
	static GameObject[] weaponPickups;

	/// <summary>A new start of the program: fresh statics, the layers, the prefabs and the scenes.</summary>
	public static void Register(string dataFolder)
	{
		// Engine is reset first and the statics second, so each Register starts with a fresh
		// engine and the fields the game had before it ever ran.
		Engine.Reset();
		FreshStatics();
		Engine.Echo = false;
		// A fixed seed makes every run draw the same sequence from Unity's random generator, so a
		// run of the same words repeats its random choices, such as the spawn spot that Play's
		// join word picks.
		UnityEngine.Random.InitState(1);
		// Saved data goes to the folder the caller gives.
		Application.persistentDataPath = dataFolder;
		// The run starts as an editor session on a desktop player. Play's phone word later
		// switches these flags to a mobile device.
		Application.isEditor = true;
		Application.isMobilePlatform = false;
		Application.platform = RuntimePlatform.LinuxPlayer;
		// Only the four game layers get names here. The masks in Weapon, BuildMap, BuildHud and
		// BuildPlayer refer to these same numbers.
		Layers.LayerNames[PlayerLayer] = "Player";
		Layers.LayerNames[AILayer] = "AI";
		Layers.LayerNames[ItemLayer] = "Items";
		Layers.LayerNames[AimLayer] = "AimAssist";
		// Maps must be assigned before the prefabs and scene builders, because MapPage and
		// BuildMap read this array.
		Maps = new[]
		{
			new Map { Name = "Warehouse", Scene = "Warehouse", Cost = 0 },
			new Map { Name = "Rooftops", Scene = "Rooftops", Cost = 30 },
			new Map { Name = "Docks", Scene = "Docks", Cost = 80 },
		};
		// Prefabs come before scene registration because every scene builder reads the prefab
		// fields.
		BuildPrefabs();
		// The menu is registered first, and the map scenes follow in Maps order.
		Engine.RegisterScene("MainMenu", BuildMenu);
		foreach (Map map in Maps)
		{
			// Each registered builder closes over its own map.
			Map m = map;
			Engine.RegisterScene(m.Scene, () => BuildMap(m));
		}
		// Running two frames after the load lets the new menu objects start up before the caller
		// acts.
		Engine.LoadScene("MainMenu");
		Engine.RunFrames(2);
	}

	/// <summary>
	/// Every writable static field of the game's assembly, mapped to the value it held when it was
	/// first read.
	/// </summary>
	static Dictionary<FieldInfo, object> startValues;

	/// <summary>The game's static fields as a new process has them (read once, before the game runs).</summary>
	static void FreshStatics()
	{
		// The snapshot is taken only on the first call, so it keeps the values from before any
		// game code ran. Later calls only restore from it.
		if (startValues == null)
		{
			startValues = new Dictionary<FieldInfo, object>();
			// Types with open generic parameters are skipped, because their static fields cannot
			// be read without type arguments.
			foreach (Type t in typeof(GameManager).Assembly.GetTypes())
				if (!t.ContainsGenericParameters)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsLiteral && !f.IsInitOnly) startValues[f] = f.GetValue(null);
		}
		// A recorded value that is a list is replaced by a new instance of its type, made with its
		// parameterless constructor, so a collection filled in one run is not carried into the
		// next. Null and all other values are put back exactly as recorded.
		foreach (KeyValuePair<FieldInfo, object> start in startValues)
			start.Key.SetValue(null, start.Value is IList ? Activator.CreateInstance(start.Value.GetType()) : start.Value);
	}

	// ------------------------------------------------------------------ building blocks

	static GameObject Obj(string name, Transform parent = null, float x = 0, float z = 0, bool active = true)
	{
		// Every built object comes from here: named, optionally parented, placed at local x and z
		// with height 0.
		GameObject go = new GameObject(name);
		// Passing false keeps the given position relative to the parent instead of the world.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, 0, z);
		// Objects made inactive here are switched on later by game code. Play's Page and Show only
		// see active ones.
		go.SetActive(active);
		return go;
	}

	static Text Label(string name, Transform parent, string text = "", bool active = true)
	{
		// Returns the Text component rather than its object, so callers use .gameObject where they
		// need the object.
		Text t = Obj(name, parent, active: active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static T Tween<T>(GameObject go) where T : MonoBehaviour
	{
		T tween = go.AddComponent<T>();
		// Sets the tween's public Curve field by reflection, so T must declare a field of that
		// name. The curve runs in a straight line from 0 to 1.
		typeof(T).GetField("Curve").SetValue(tween, AnimationCurve.Linear(0, 0, 1, 1));
		// A ScaleTo tween pops from normal size to 1.2 times. Play's Key reads a weapon button's
		// scale above 1 as the current weapon.
		if (tween is ScaleTo pop) { pop.StartScale = Vector3.one; pop.EndScale = Vector3.one * 1.2f; }
		// Tweens start disabled and only run once game code enables them.
		tween.enabled = false;
		return tween;
	}

	/// <summary>
	/// Art and sound are empty objects carrying only a name, which is what Show prints for the
	/// seats' sprites.
	/// </summary>
	static Sprite Art(string name) { return new Sprite { name = name }; }
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }
	static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }

	// ------------------------------------------------------------------ prefabs

	static void BuildPrefabs()
	{
		// A prefab with no set-up step. Every weapon uses it for both its blood and its concrete
		// impact.
		impact = Engine.Prefab("Impact", null);
		// The aim assist's zone around a bot: only the aim assist's cast sees its layer, and the hit
		// reports the helper's body, which is on the AI layer (not kinematic, so the ragdoll set-up
		// of bots and avatars leaves it alone).
		aimHelper = Engine.Prefab("AimAssistHelper", go =>
		{
			go.layer = AILayer;
			go.AddComponent<Rigidbody>();
			GameObject zone = Obj("Zone", go.transform);
			zone.layer = AimLayer;
			zone.AddComponent<SphereCollider>().radius = 1.5f;
		});
		// The loading screen's sign, a single LOADING... label.
		loadingSign = Engine.Prefab("LoadingSign", go => Label("Loading", go.transform, "LOADING..."));
		projectile = Engine.Prefab("Projectile", go =>
		{
			// On the Ignore Raycast layer, so raycasts pass through the projectile. Its trigger
			// collider is handed to the Projectile script.
			go.layer = NoRaysLayer;
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = 0.2f;
			go.AddComponent<Projectile>().myCollider = col;
		});
		weaponPickups = new GameObject[4];
		// Runs over the four WeaponType values 0 to 3, the same order Weapon and the HUD use.
		for (int i = 0; i < 4; i++)
		{
			// Declared inside the loop, so each set-up lambda keeps its own type instead of the
			// loop's final value.
			WeaponType type = (WeaponType)i;
			// Named after the type, such as PistolPickup. These are drops with an amount of 0,
			// unlike the pickups placed on a map.
			weaponPickups[i] = Engine.Prefab(type + "Pickup", go => Pickup(go, pickupType.Weapon, type, 0, true));
		}
		weaponHolder = Engine.Prefab("WeaponHolder", go =>
		{
			WeaponHolder holder = go.AddComponent<WeaponHolder>();
			// The bots' shared holder: four weapons in WeaponType order, built without the HUD
			// extras.
			holder.Weapons = new WeaponScript[4];
			for (int i = 0; i < 4; i++) holder.Weapons[i] = Weapon(go.transform, (WeaponType)i, false);
		});
		ragdoll = Engine.Prefab("Ragdoll", go =>
		{
			// The ragdoll's body renderer starts switched off.
			Renderer body = Obj("Body", go.transform).AddComponent<Renderer>();
			body.enabled = false;
			go.AddComponent<RagdollScript>().renderer = body;
			Joint(go.transform);
		});
		// Arguments after the name are the ability, then the speed, health and accuracy bonuses.
		Fighters = new[]
		{
			Fighter("Rex", Abilities.None, 5, 5, 5),
			Fighter("King", Abilities.KingOfCards, 4, 5, 5),
			Fighter("Slinger", Abilities.Gunslinger, 6, 4, 5),
			Fighter("Doc", Abilities.MrHeali, 4, 6, 4),
			Fighter("Leech", Abilities.Leech, 5, 4, 6),
			Fighter("Jack", Abilities.Jack, 5, 5, 4),
			Fighter("Tinker", Abilities.Engineer, 4, 5, 6),
		};
		// Photon's resource "NetPlayer": a fighter with a view and netScript_avatar, which takes what it needs from the AiScript.
		GameObject netPlayer = Fighter("NetPlayer", Abilities.None, 5, 5, 5);
		// The view and the avatar script are added to the fighter prefab after Fighter returns it.
		netPlayer.AddComponent<PhotonView>();
		// The avatar's joints are whatever rigidbodies the NetPlayer hierarchy holds when this
		// line runs.
		netPlayer.AddComponent<netScript_avatar>().MyJoints = netPlayer.GetComponentsInChildren<Rigidbody>();
		// Registered under the same name that Play's join word instantiates for a joining player.
		PhotonNetwork.RegisterPrefab("NetPlayer", netPlayer);
	}

	static void Pickup(GameObject go, pickupType kind, WeaponType type, int amount, bool isDrop)
	{
		// The ITEM tag and the Items layer put pickups into the AI's target mask, which BuildMap
		// sets to the Items layer alone.
		go.tag = "ITEM";
		go.layer = ItemLayer;
		SphereCollider col = go.AddComponent<SphereCollider>();
		// A trigger sphere of radius 1 reports overlaps without blocking movement.
		col.isTrigger = true;
		col.radius = 1;
		// kind sets the item's class for itemOfInterest, while the type, amount and drop flag go
		// to pickupScript.
		go.AddComponent<itemOfInterest>().Class = kind;
		pickupScript pickup = go.AddComponent<pickupScript>();
		pickup.Type = type;
		pickup.Amount = amount;
		pickup.isDrop = isDrop;
	}

	static void Joint(Transform parent)
	{
		// Every character gets this Hips body: kinematic, on the Ignore Raycast layer and with its
		// collider switched off. Physics therefore never moves it, and it never stops a ray.
		GameObject hips = Obj("Hips", parent);
		hips.layer = NoRaysLayer;
		hips.AddComponent<Rigidbody>().isKinematic = true;
		hips.AddComponent<SphereCollider>().enabled = false;
	}

	/// <summary>The four weapons, in WeaponType order: the club throws a projectile, the magnum can snipe.</summary>
	static WeaponScript Weapon(Transform parent, WeaponType type, bool hud)
	{
		// Each weapon object is named after its type, under the given parent. Its sound clip is
		// named type plus _shot, such as Pistol_shot.
		GameObject go = Obj(type.ToString(), parent);
		go.AddComponent<AudioSource>().clip = Clip(type + "_shot");
		WeaponScript w = go.AddComponent<WeaponScript>();
		// Only the player's weapons are HUD weapons. They get an Animation and a fixed accuracy of
		// 0.03.
		if (hud)
		{
			go.AddComponent<Animation>();
			w.Accuracy = 0.03f;
		}
		w.Type = type;
		w.isHUDweap = hud;
		w.impactFX_Blood = w.impactFX_Concrete = impact;
		// A weapon's pickup model is the drop prefab for its type, which BuildPrefabs made
		// earlier.
		w.PickupModel = weaponPickups[(int)type];
		// Layers 0, 8 and 9 give 1 + 256 + 512 = 769, the same mask BuildMap gives AiSightMask.
		w.potentialObjects = (1 << 0) | (1 << PlayerLayer) | (1 << AILayer);
		switch (type)
		{
			case WeaponType.Fist:
				// The fist keeps Priority at its default, with 999 rounds, 10 damage and a range
				// of 3.
				w.ammoClip = w.defaultClipSize = 999; w.weaponDamage = 10; w.FireRate = 0.5f; w.ShotRange = 3;
				break;
			case WeaponType.Pistol:
				// A HUD pistol gets 999 rounds and a bot's pistol 30. Both deal 20 damage with a
				// range of 60.
				w.Priority = 1; w.ammoClip = w.defaultClipSize = hud ? 999 : 30; w.weaponDamage = 20; w.FireRate = 0.3f; w.ShotRange = 60;
				break;
			case WeaponType.Magnum:
				// Magnum and club start with an empty clip, with clip sizes of 12 and 6. Only the
				// magnum sets CanSnipe.
				w.Priority = 3; w.ammoClip = 0; w.defaultClipSize = 12; w.weaponDamage = 40; w.FireRate = 0.8f; w.ShotRange = 100; w.CanSnipe = true;
				break;
			case WeaponType.Club:
				// The club's shots use the projectile prefab. Its damage is left at the script's
				// default.
				w.Priority = 2; w.ammoClip = 0; w.defaultClipSize = 6; w.FireRate = 1; w.ShotRange = 30; w.Projectile = projectile;
				break;
		}
		return w;
	}

	static GameObject Fighter(string name, Abilities ability, float speed, float health, float accuracy)
	{
		// Each fighter prefab's set-up reads weaponHolder and ragdoll from the static fields at
		// the moment it runs.
		return Engine.Prefab(name, go =>
		{
			// Bots are tagged Blood and sit on the AI layer, which the weapon and sight masks
			// include.
			go.tag = "Blood";
			go.layer = AILayer;
			AiScript ai = go.AddComponent<AiScript>();
			go.AddComponent<SphereCollider>().radius = 0.6f;
			go.AddComponent<AudioSource>();
			ai.myNavAgent = go.AddComponent<NavMeshAgent>();
			ai.myAnimator = go.AddComponent<Animator>();
			Obj("Body", go.transform).AddComponent<Renderer>();
			// The right hand sits offset 0.3 to the side and 0.2 forward from the fighter's
			// centre.
			Obj("RightHand", go.transform, 0.3f, 0.2f);
			ai.BulletOrigin = Obj("BulletOrigin", go.transform).transform;
			Joint(go.transform);
			// Marked as bots. Play's Describe prints bots and remote characters by name and the
			// local player as YOU.
			ai.isBOT = true;
			ai.myName = name;
			ai.icon = Art(name);
			ai.my_Ability = ability;
			ai.my_speedBonus = speed;
			ai.my_healthBonus = health;
			ai.my_accuracyBonus = accuracy;
			ai.WeapHolder = weaponHolder;
			ai.myRagdoll = ragdoll;
			ai.sfx_Pain = Clips("pain");
			ai.sfx_Deaths = Clips("death");
			ai.sfx_Taunts = Clips("taunt");
		});
	}

	// ------------------------------------------------------------------ the main menu

	static void BuildMenu()
	{
		// Each menu-scene manager lives on its own object.
		Obj("DataManager").AddComponent<DataManager>();
		GameObject load = Obj("LoadScreen");
		LoadScreen screen = load.AddComponent<LoadScreen>();
		screen.cGroup = load.AddComponent<CanvasGroup>();
		// The load screen starts fully transparent.
		screen.cGroup.alpha = 0;
		screen.loadingSign = loadingSign;
		// Takes Game.CheckUri as it stands when the menu scene is built.
		Obj("FakeMultiplayer").AddComponent<FakeMultiplayer>().CheckUri = CheckUri;
		Obj("ModeManager").AddComponent<ModeManager>();
		// The map manager gets the same array the map page is built from.
		Obj("MapManager").AddComponent<MapManager>().AllMaps = Maps;

		GameObject root = Obj("Menu");
		menuMain menu = root.AddComponent<menuMain>();
		menu.AllCombatants = Fighters;
		// Only the main page starts active, so Page and Show at first see just that page.
		menu.menPage_Main = Obj("menPage_Main", root.transform);
		Label("Title", menu.menPage_Main.transform, "MAIN MENU");
		menu.generalButtons = Obj("GeneralButtons", root.transform, active: false);
		menu.menPage_CustomMatch = CustomPage(root.transform);
		menu.menPage_MapSelection = MapPage(root.transform);
		menu.menPage_CharSelect = Obj("menPage_CharSelect", root.transform, active: false);
		// The roster sits on the character page, and Play's pick word calls it.
		menu.roster = menu.menPage_CharSelect.AddComponent<rosterMenu>();
		menu.menPage_Shop = Obj("menPage_Shop", root.transform, active: false);
		Label("Title", menu.menPage_Shop.transform, "SHOP: GET MORE COINS");
		// The searching popup starts hidden, and its Message label starts empty.
		GameObject popup = Obj("FakeMP_Searching", root.transform, active: false);
		menu.FakeMP_Searching = popup.AddComponent<popup_searching>();
		menu.FakeMP_Searching.message = Label("Message", popup.transform);
	}

	static GameObject CustomPage(Transform parent)
	{
		GameObject page = Obj("menPage_CustomMatch", parent, active: false);
		customMenu custom = page.AddComponent<customMenu>();
		custom.iconAddCombatant = Art("add");
		custom.Title = Label("Title", page.transform);
		custom.coinMultiplier = Label("CoinBonus", page.transform);
		// The coin-bonus label pops through a ScaleTo tween.
		custom.anm_scale_coinMultiplier = Tween<ScaleTo>(custom.coinMultiplier.gameObject);
		// OK and Warning start shown and Waiting starts hidden. Play's ok word only moves on while
		// the OK object is active.
		custom.obj_Okay = Label("OK", page.transform, "OK").gameObject;
		custom.obj_Warning = Label("Warning", page.transform, "A match needs two fighters!").gameObject;
		custom.obj_Waiting = Label("Waiting", page.transform, "Waiting for the battle...", false).gameObject;
		custom.obj_Difficulty = Obj("Difficulty", page.transform);
		// Three difficulty buttons, Difficulty0 to Difficulty2, each with an Outline. Play's
		// difficulty word passes its number to SetDifficulty.
		custom.buttonsDifficulty = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			custom.buttonsDifficulty[i] = Obj("Difficulty" + i, custom.obj_Difficulty.transform);
			custom.buttonsDifficulty[i].AddComponent<Outline>();
		}
		// Four seats with IDs 0 to 3. Play's Seat finds a seat by that ID, and Show prints the
		// seats' sprite names in this order.
		for (int i = 0; i < 4; i++)
		{
			GameObject seat = Obj("Seat" + i, page.transform);
			rosterButton button = seat.AddComponent<rosterButton>();
			button.ID = i;
			button.image = seat.AddComponent<Image>();
			button.anm_scale_portrait = Tween<ScaleTo>(seat);
			button.bttnRemove = Obj("Remove", seat.transform);
		}
		return page;
	}

	static GameObject MapPage(Transform parent)
	{
		GameObject page = Obj("menPage_MapSelection", parent, active: false);
		mapMenu maps = page.AddComponent<mapMenu>();
		maps.map_name = Label("MapName", page.transform);
		maps.map_desc = Label("MapDesc", page.transform);
		maps.map_cost = Label("MapCost", page.transform);
		// Both arrays have one entry per map, and their index matches the map's index in Maps.
		maps.map_locked = new GameObject[Maps.Length];
		maps.map_values = new Text[Maps.Length];
		for (int i = 0; i < Maps.Length; i++)
		{
			GameObject slot = Obj("Map" + i, page.transform);
			Label("Name", slot.transform, Maps[i].Name);
			maps.map_locked[i] = Obj("Locked", slot.transform);
			// The cost label sits inside the Locked object, so it is hidden whenever that object
			// is.
			maps.map_values[i] = Label("Cost", maps.map_locked[i].transform);
		}
		maps.obj_RecordMatch = Obj("RecordMatch", page.transform);
		// The replay button sits inside RecordMatch, with its text starting at OFF.
		maps.obj_ReplayButton = Obj("Replay", maps.obj_RecordMatch.transform);
		maps.obj_ReplayButton.AddComponent<Outline>();
		maps.obj_ReplayButtonText = Label("ReplayText", maps.obj_ReplayButton.transform, "OFF");
		maps.obj_ReplayWarning = Label("ReplayWarning", maps.obj_RecordMatch.transform);
		return page;
	}

	// ------------------------------------------------------------------ a map

	static void BuildMap(Map map)
	{
		// Half the arena's width grows with the map's index: 12 for Warehouse, 16 for Rooftops, 20
		// for Docks.
		float size = 12 + 4 * Array.IndexOf(Maps, map);
		GameObject manager = Obj("GameManager");
		manager.tag = "GameController";
		GameManager gm = manager.AddComponent<GameManager>();
		manager.AddComponent<AdController>();
		gm.music_player = manager.AddComponent<AudioSource>();
		gm.music_player.clip = Clip("music_match");
		gm.uiSfx_hitmarker = Clip("hitmarker");
		gm.uiSfx_hitmarker_bat = Clip("hitmarker_bat");
		gm.uiSfx_coins = Clip("coins");
		gm.uiSfx_gotWeap = Clip("got_weapon");
		gm.gameSfx_won = Clip("won");
		gm.gameSfx_lost = Clip("lost");
		gm.music_summary = Clip("music_summary");
		gm.music_winner = Clip("music_winner");
		// Sight sees layers 0, 8 and 9 (769), the player mask holds 8 and 9 (768), and AI targets
		// see only Items (1024).
		gm.AiSightMask = (1 << 0) | (1 << PlayerLayer) | (1 << AILayer);
		gm.MaskPlayers = (1 << PlayerLayer) | (1 << AILayer);
		gm.Mask_AI_potentialTargets = 1 << ItemLayer;
		// The aim helper prefab, which BuildPrefabs put on the AI layer with a zone on the
		// AimAssist layer.
		gm.AimAssistHelper_Normal = aimHelper;

		for (int i = 0; i < 4; i++)
			Obj("Spawn" + i, null, i % 2 == 0 ? -size : size, i < 2 ? -size : size).tag = "Respawn";
		for (int i = 0; i < 3; i++)
			Obj("DefencePoint" + i, null, (i - 1) * size * 0.6f, size * 0.3f).AddComponent<itemOfInterest>();
		for (int i = 0; i < 2; i++)
			Obj("Pillar" + i, null, 0, (i * 2 - 1) * size * 0.5f).AddComponent<SphereCollider>().radius = 1.5f;
		// The map's own pickups are not drops. They sit 0.7 · size from the centre and carry 40
		// health, 6 magnum rounds, 4 clubs and 5 coins.
		Pickup(Obj("HealthPickup", null, 0, size * 0.7f), pickupType.Health, WeaponType.Fist, 40, false);
		Pickup(Obj("MagnumPickup", null, -size * 0.7f, 0), pickupType.Weapon, WeaponType.Magnum, 6, false);
		Pickup(Obj("ClubPickup", null, size * 0.7f, -size * 0.3f), pickupType.Weapon, WeaponType.Club, 4, false);
		Pickup(Obj("CoinsPickup", null, size * 0.7f, size * 0.3f), pickupType.Coins, WeaponType.Fist, 5, false);

		BuildHud(gm);
		BuildPlayer();
	}

	static void BuildHud(GameManager gm)
	{
		Transform hud = Obj("HUD").transform;
		// Everything shown during play hangs under this panel, so hiding it hides the whole
		// in-match HUD.
		GameObject playing = Obj("UIOBJ_gameState_playing", hud);
		gm.UIOBJ_gameState_playing = playing;
		Transform p = playing.transform;
		gm.myHealth = Label("Health", p);
		gm.myKills = Label("Kills", p);
		gm.myHealthBAR = Obj("HealthBar", p).AddComponent<Image>();
		gm.crosshair = Obj("Crosshair", p).AddComponent<Image>();
		gm.MatchMessage = Label("MatchMessage", p);
		gm.CurrentTargetName = Label("TargetName", p);
		GameObject leader = Obj("Leader", p, active: false);
		// The leader panel starts hidden, and its slide starts from x -300.
		gm.anm_leader = Tween<MoveTo>(Obj("LeaderSlide", leader.transform));
		gm.anm_leader.From = new Vector3(-300, 0, 0);
		gm.UIL_LeaderTexture = Obj("LeaderIcon", leader.transform).AddComponent<Image>();
		gm.UIL_LeaderScore = Label("LeaderScore", leader.transform);
		// The kill and coin messages start hidden, each with the text label its script writes to.
		GameObject kill = Obj("KillMsg", p, active: false);
		gm.UIHUD_KillMsg = kill.AddComponent<uiHud_killMsg>();
		gm.UIHUD_KillMsg.Text = Label("KillText", kill.transform);
		GameObject coin = Obj("CoinMsg", p, active: false);
		gm.UIHUD_CoinMsg = coin.AddComponent<uiHud_Coins>();
		gm.UIHUD_CoinMsg.Text = Label("CoinText", coin.transform);
		GameObject heal = Obj("HealFlash", p);
		heal.AddComponent<Image>();
		// The heal flash has a scale tween and a fade tween. The fade does not start on enable and
		// fades from half-transparent green.
		gm.anm_scale_heal = Tween<ScaleTo>(heal);
		gm.anm_fade_heal = Tween<FadeTo>(heal);
		gm.anm_fade_heal.playOnEnable = false;
		gm.anm_fade_heal.From = new Color(0, 1, 0, 0.5f);
		gm.hud_obj_hitmarker = Obj("Hitmarker", p, active: false);
		// Four buttons, Weapon1 to Weapon4. Button i selects WeaponType i on key Alpha1 + i, so
		// key 1 is the fist. Play's Key reads each button's CanvasGroup alpha and its scale.
		gm.SelectionButtons = new uiButton_WeaponSelect[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject b = Obj("Weapon" + (i + 1), p);
			uiButton_WeaponSelect select = b.AddComponent<uiButton_WeaponSelect>();
			select.Type = (WeaponType)i;
			select.m_keyCode = KeyCode.Alpha1 + i;
			select.image = b.AddComponent<Image>();
			select.Ammo = Label("Ammo", b.transform);
			select.anm_scale_getAmmo = Tween<ScaleTo>(Obj("AmmoPop", b.transform));
			b.AddComponent<CanvasGroup>();
			b.AddComponent<Button>();
			gm.SelectionButtons[i] = select;
		}
		// The on-screen stick: an outline texture and a pad texture under one object.
		GameObject stick = Obj("Joystick", p);
		customJoyStick joy = stick.AddComponent<customJoyStick>();
		joy.moveOutline = Obj("Outline", stick.transform).AddComponent<GUITexture>();
		joy.movePad = Obj("Pad", stick.transform).AddComponent<GUITexture>();

		// The touch keys: colliders in front of the orthographic GUI camera, away from the map.
		GameObject gui = Obj("GUICamera");
		// The keys are children of this camera, so their local positions are measured from its
		// centre.
		gui.transform.position = new Vector3(0, -100, 0);
		Camera cam = gui.AddComponent<Camera>();
		cam.orthographic = true;
		gm.HUDCamera = cam;
		gm.TOUCHbuttons = gui.AddComponent<touchButtons>();
		gm.TOUCHbuttons.GUIcamera = cam;
		// Touch rays see only layer 5 (mask 32), where all twelve keys sit.
		gm.TOUCHbuttons.buttonOnlyMask = 1 << UILayer;
		gm.TOUCHbuttons.Buttons = new Collider[12];
		// Twelve keys, named by the KEYS value of their index, in two rows of six. x is 7 - (i mod
		// 6) · 1.2, and y is -3.5 for the first six and -2.3 for the rest, so key 7 sits at (5.8,
		// -2.3). Play's ScreenPointOf turns these positions into screen points.
		for (int i = 0; i < 12; i++)
		{
			GameObject key = Obj("Touch_" + (touchButtons.KEYS)i, gui.transform);
			key.transform.localPosition = new Vector3(7 - (i % 6) * 1.2f, i < 6 ? -3.5f : -2.3f, 0.5f);
			key.layer = UILayer;
			SphereCollider col = key.AddComponent<SphereCollider>();
			col.radius = 0.4f;
			gm.TOUCHbuttons.Buttons[i] = col;
		}
		GameObject control = Obj("ControlManager");
		ControlManager controls = control.AddComponent<ControlManager>();
		// The sniper scope starts hidden and scales in through a tween. Show mentions it while it
		// is active.
		controls.hudObjectSnipe = Obj("SnipeScope", p, active: false);
		controls.anm_snipe = Tween<ScaleTo>(controls.hudObjectSnipe);

		// The paused, respawning, ending and winners panels start hidden, and only the playing
		// panel and the lobby start shown.
		GameObject paused = Obj("UIOBJ_gameState_paused", hud, active: false);
		gm.UIOBJ_gameState_paused = paused;
		gm.PauseTitle = Label("PauseTitle", paused.transform, "PAUSED");
		Label("Leave", paused.transform, "BACK TO ROSTER");
		gm.UIOBJ_gameState_respawning = Label("Respawning", hud, "RESPAWNING...", false).gameObject;
		GameObject ending = Obj("UIOBJ_gameState_ending", hud, active: false);
		gm.UIOBJ_gameState_ending = ending;
		// The ending panel's five coin rows.
		gm.coins_kills = Row(ending, "Kills");
		gm.coins_found = Row(ending, "Found");
		gm.coins_victory = Row(ending, "Victory");
		gm.coins_bonus = Row(ending, "Bonus");
		gm.coins_total = Row(ending, "Total");
		GameObject winners = Obj("UIOBJ_Winners", hud, active: false);
		gm.UIOBJ_Winners = winners;
		gm.UIL_Winner = Label("Winner", winners.transform);
		gm.UIOBJ_AvatarHolder = Obj("AvatarHolder", winners.transform).transform;
		gm.UIOBJ_CharCards = new EndGameCard[4];
		// Four end-of-game cards, each an image with name and kill labels.
		for (int i = 0; i < 4; i++)
		{
			EndGameCard card = Obj("Card" + (i + 1), winners.transform).AddComponent<EndGameCard>();
			card.UIT_AvatarIcon = card.gameObject.AddComponent<Image>();
			card.UIT_AvatarName = Label("Name", card.transform);
			card.UIT_AvatarKills = Label("Kills", card.transform);
			gm.UIOBJ_CharCards[i] = card;
		}
		// Starts hidden. Play's roster word uses it only when it is active.
		gm.UIOBJ_GotoRoster = Label("UIOBJ_GotoRoster", winners.transform, "BACK TO ROSTER", false).gameObject;
		gm.menObj_Lobby = Obj("Lobby", hud);
		gm.LoadingDots = Label("LoadingDots", gm.menObj_Lobby.transform, "...");
		gm.ReplayOptions = Obj("ReplayOptions", hud, active: false);
		// Empty arrays rather than null, so the game sees no hit-direction indicators and no
		// pickup weapons.
		gm.HitDirIndicators = new FadeTo[0];
		gm.PickupWeapons = new GameObject[0];
	}

	static Text Row(GameObject ending, string name)
	{
		// Each row is a hidden Row_ object holding a label named Coins plus the name, such as
		// CoinsKills, that starts at 0.
		return Label("Coins" + name, Obj("Row_" + name, ending.transform, active: false).transform, "0");
	}

	static void BuildPlayer()
	{
		GameObject go = Obj("Player");
		go.tag = "Player";
		// The local player is on the Player layer, which the sight and weapon masks include.
		go.layer = PlayerLayer;
		PlayerScript player = go.AddComponent<PlayerScript>();
		go.AddComponent<SphereCollider>().radius = 0.6f;
		go.AddComponent<AudioSource>();
		// MouseLook on the body turns it around the vertical axis, and the one on the camera tilts
		// the view. Play's look word drives Mouse X on a desktop.
		go.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
		Obj("Body", go.transform).AddComponent<Renderer>();
		GameObject cam = Obj("Camera", go.transform);
		// The MainCamera tag marks this as the scene's main camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
		// Aim assist casts see only layer 11 (mask 2048), where the helpers' zones are.
		cam.AddComponent<AimController>().AimAssistCollisionMask = 1 << AimLayer;
		// Shots start from the camera itself.
		player.CamTrans = player.BulletOrigin = cam.transform;
		player.AllWeapons = new WeaponScript[4];
		// The player's four weapons are HUD versions under the camera, in WeaponType order.
		for (int i = 0; i < 4; i++) player.AllWeapons[i] = Weapon(cam.transform, (WeaponType)i, true);
		player.myName = "Player";
		player.icon = Art("player");
		player.myRagdoll = ragdoll;
		// The player has no joints of its own.
		player.MyJoints = new Rigidbody[0];
		player.sfx_Pain = Clips("pain");
		player.sfx_Deaths = Clips("death");
		player.sfx_Taunts = Clips("taunt");
	}
}
