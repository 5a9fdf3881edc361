// The user's side of the example: each word is a click, a key or some seconds of play, after which
// it prints what the screen shows (the scene, the page or game state, and the texts that changed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Drives the game from a list of words and prints a running account of what the screen shows. Run
/// pairs each word with its argument and hands it to Do. Do checks that the matching page or state
/// is showing, calls the menu or game method, feeds fake input through Input and advances Engine by
/// frames or seconds. Show then compares what is visible with what it last printed and prints only
/// the differences. The fields hold that last printed state and the joined players, so one Play
/// should follow one session in order.
/// </summary>
public class Play
{
	readonly TextWriter output;
	/// <summary>
	/// The texts printed by the last Show, keyed by their object path, used to spot what changed or
	/// disappeared.
	/// </summary>
	readonly Dictionary<string, string> shown = new Dictionary<string, string>();
	/// <summary>
	/// The last printed line of each section. lastOnline starts at the offline text, so the network
	/// line only prints once something changes or a message is sent.
	/// </summary>
	string lastHeader, lastFighters, lastHud, lastOnline = "offline, multiplayer kills 0";
	/// <summary>
	/// lastCoins starts at -1 so the first Show always prints the saved coins. lastPlayerID starts
	/// at 1, so the first joined player gets ID 2.
	/// </summary>
	int lastCoins = -1, lastAds, lastExceptions, lastPlayerID = 1;
	/// <summary>
	/// Players added by the join word, by name, so the leave word can find them.
	/// </summary>
	readonly Dictionary<string, PhotonPlayer> others = new Dictionary<string, PhotonPlayer>();

	public Play(TextWriter output) { this.output = output; }

	public void Run(params string[] words)
	{
		for (int i = 0; i < words.Length; i++)
		{
			string word = words[i];
			// A word that takes an argument uses the next word. When there is no next word, the
			// argument is "0".
			string arg = i + 1 < words.Length ? words[i + 1] : "0";
			output.WriteLine("> " + word + (Takes(word) ? " " + arg : ""));
			// Skips the argument so it is not run as a word of its own. For "pick 2 ok", pick runs
			// with 2 and then ok runs.
			if (Takes(word)) i++;
			// The number of messages already sent, so Show lists only those sent while this word
			// ran.
			int sent = PhotonView.sent.Count;
			Do(word, arg);
			Show(sent);
		}
	}

	static bool Takes(string word)
	{
		// The words that take an argument.
		return new[] { "difficulty", "remove", "edit", "pick", "map", "online", "room", "join", "leave", "fight", "idle", "weapon", "stick", "look" }.Contains(word);
	}

	/// <summary>
	/// int.Parse throws a FormatException when the argument is not a whole number.
	/// </summary>
	static int N(string arg) { return int.Parse(arg); }

	void Do(string word, string arg)
	{
		switch (word)
		{
			case "custom": if (Page("Main")) menuMain.self.MainToCustom(); break;
			// Menu words act only when Page finds their page on the screen. Otherwise Page prints
			// a note and nothing is clicked.
			case "difficulty": if (Page("CustomMatch")) customMenu.self.SetDifficulty(N(arg)); break;
			case "remove": if (Page("CustomMatch")) customMenu.self.RemoveCombatant(Seat(N(arg))); break;
			case "edit": if (Page("CustomMatch")) customMenu.self.EditCombatant(Seat(N(arg))); break;
			case "pick": if (Page("CharSelect")) menuMain.self.roster.PickCombatant(N(arg)); break;
			case "ok":
				// Requires the custom page with its OK object active. Otherwise only a note is
				// printed.
				if (Page("CustomMatch") && customMenu.self.obj_Okay.activeInHierarchy) menuMain.self.CustomToMapSelection();
				else output.WriteLine("  (no OK button on this screen)");
				break;
			case "map":
				if (Page("MapSelection")) UnityEngine.Object.FindObjectOfType<mapMenu>().SetMap(N(arg));
				// The two seconds run even when the map page is not showing, which gives a scene
				// load time to finish.
				Engine.RunSeconds(2);
				break;
			case "replay": if (Page("MapSelection")) UnityEngine.Object.FindObjectOfType<mapMenu>().ToggleReplay(); break;
			case "shop": if (Application.loadedLevel == 0) menuMain.self.Goto_Shop(); break;
			case "back":
				// In the menu with the shop page active, back calls CustomToMapSelection.
				// Everywhere else it presses Escape.
				if (Application.loadedLevel == 0 && menuMain.self.menPage_Shop.activeSelf) menuMain.self.CustomToMapSelection();
				else Press(KeyCode.Escape);
				break;
			case "online":
				// Points the live FakeMultiplayer at the given address and starts its init
				// coroutine by name. It then gets half a second to run.
				FakeMultiplayer.instance.CheckUri = arg;
				FakeMultiplayer.instance.StartCoroutine("init");
				Engine.RunSeconds(0.5f);
				break;
			case "cancel": FakeMultiplayer.instance.Cancel(); break;
			case "room": PhotonNetwork.HostJoinRoom(arg); break;
			case "join":
				// Joining needs a running match inside a room.
				if (GameManager.self == null || !PhotonNetwork.inRoom) { output.WriteLine("  (others join during a match in a room)"); break; }
				// Another player joins, and that player's client makes its avatar at a spawn spot.
				PhotonPlayer joining = others[arg] = new PhotonPlayer(++lastPlayerID, arg, false);
				// The connection and the avatar are made during the next frame through InFrame, on
				// the GameManager's coroutines. The avatar spawns at a spot picked at random from
				// GameManager.SpawnSpots. A repeated name replaces the entry, so leave then
				// reaches only the latest player with that name.
				GameManager.self.StartCoroutine(InFrame(() =>
				{
					PhotonNetwork.HostPlayerConnected(joining);
					PhotonNetwork.HostInstantiate(joining, "NetPlayer", GameManager.SpawnSpots[UnityEngine.Random.Range(0, GameManager.SpawnSpots.Length)].transform.position, Quaternion.identity);
				}));
				break;
			case "leave":
				// Only names added by join can leave. The entry is removed before the disconnect
				// is reported.
				if (others.Remove(arg, out PhotonPlayer gone)) PhotonNetwork.HostPlayerDisconnected(gone);
				else output.WriteLine("  (no player " + arg + " joined)");
				break;
			case "fight": Fight(float.Parse(arg)); break;
			case "idle": Idle(float.Parse(arg)); break;
			// Presses Alpha plus the number, so "weapon 2" presses Alpha2, which the HUD gives to
			// the button for WeaponType 1, the pistol.
			case "weapon": Press(KeyCode.Alpha0 + N(arg)); break;
			case "pause": Press(KeyCode.Escape); break;
			case "phone":
				// The device can only change in the menu scene, so a match keeps the device it
				// started with.
				if (Application.loadedLevel == 0)
				{
					Application.isMobilePlatform = true;
					Application.isEditor = false;
					Application.platform = RuntimePlatform.Android;
				}
				else output.WriteLine("  (the device is chosen before a match)");
				break;
			case "stick":
				// The stick drag starts 20% across and 30% up the screen and moves 5 pixels up
				// each frame.
				if (Application.isMobilePlatform) Drag(new Vector2(Screen.width * 0.2f, Screen.height * 0.3f), new Vector2(0, 5), float.Parse(arg));
				else output.WriteLine("  (the stick is on a phone's screen: say phone first)");
				Pose();
				break;
			case "look":
				// On a phone, the look drag starts 70% across and 60% up and moves 20 pixels right
				// each frame.
				if (Application.isMobilePlatform) Drag(new Vector2(Screen.width * 0.7f, Screen.height * 0.6f), new Vector2(20, 0), float.Parse(arg));
				else
				{
					// On a desktop, Mouse X is held at 4 for the given time and then set back to
					// 0.
					Input.SetAxis("Mouse X", 4);
					Engine.RunSeconds(float.Parse(arg));
					Input.SetAxis("Mouse X", 0);
				}
				Pose();
				break;
			case "snipe":
				if (GameManager.self == null) break;
				// A one-frame tap on the ShotSec touch key at its screen point. On a desktop the
				// mouse moves there and clicks.
				Hold(ScreenPointOf(GameManager.self.TOUCHbuttons, touchButtons.KEYS.ShotSec));
				Engine.RunFrames(1);
				Lift();
				break;
			case "aim":
				AimController aim = UnityEngine.Object.FindObjectOfType<AimController>();
				if (aim != null)
				{
					// Flips the aim controller's enabled flag and prints the new setting.
					aim.enabled = !aim.enabled;
					output.WriteLine("  aim assist: " + (aim.enabled ? "on" : "off"));
				}
				else output.WriteLine("  (no aim assist toggle on this screen)");
				break;
			case "resume": GameManager.self.OnPauseCancelled(); break;
			case "roster":
				// After a match the roster button is the hidden-then-shown UIOBJ_GotoRoster.
				// During a match the pause panel is opened if needed and game over is requested.
				// Both paths then wait two seconds for the scene to load.
				if (GameManager.self != null && GameManager.self.UIOBJ_GotoRoster.activeInHierarchy)
				{
					GameManager.self.Goto_RosterMenu();
					Engine.RunSeconds(2);
				}
				else if (GameManager.self != null && (GameManager.self.UIOBJ_gameState_playing.activeInHierarchy || GameManager.self.UIOBJ_gameState_paused.activeInHierarchy))
				{
					// In a match: Escape if needed, then the pause panel's button.
					if (!GameManager.self.UIOBJ_gameState_paused.activeInHierarchy) Press(KeyCode.Escape);
					GameManager.self.OnGameOverRequest();
					Engine.RunSeconds(2);
				}
				else output.WriteLine("  (no roster button on this screen)");
				break;
			default: output.WriteLine("  (unknown word)"); break;
		}
		// Every word ends with two more frames, so what it started has shown up before Show runs.
		Engine.RunFrames(2);
	}

	/// <summary>Whether that menu page is on the screen, so that its buttons can be clicked.</summary>
	bool Page(string name)
	{
		// Pages exist only in scene 0, so in a map scene the lookup is skipped and the word is
		// refused. The search is for the live object named menPage_ plus the name.
		GameObject page = Application.loadedLevel == 0 ? Engine.Live.FirstOrDefault(g => g.name == "menPage_" + name) : null;
		if (page != null && page.activeInHierarchy) return true;
		output.WriteLine("  (not on this screen)");
		return false;
	}

	static rosterButton Seat(int id)
	{
		// First throws an InvalidOperationException when no seat has that ID. CustomPage builds
		// seats 0 to 3.
		return UnityEngine.Object.FindObjectsOfType<rosterButton>().First(b => b.ID == id);
	}

	/// <summary>Runs the action during the next frame, where Photon dispatches what comes in (so Destroy calls in it end with that frame).</summary>
	static IEnumerator InFrame(Action action)
	{
		// Waits one frame before running the action.
		yield return null;
		action();
	}

	static void Press(KeyCode key)
	{
		// The key is held for exactly one frame.
		Input.Press(key);
		Engine.RunFrames(1);
	}

	/// <summary>Runs the seconds, showing the screen each second.</summary>
	void Idle(float seconds)
	{
		// Runs the time in steps of at most one second, printing after each. For 2.5 seconds it
		// runs 1, 1 and then 0.5.
		for (float t = 0; t < seconds; t += 1)
		{
			Engine.RunSeconds(Math.Min(1, seconds - t));
			Show();
		}
	}

	/// <summary>The user keeps the crosshair on the nearest opponent and holds the fire key.</summary>
	void Fight(float seconds)
	{
		// The frame count is rounded up. For example, 1 second at a step of 0.02 makes 50 frames.
		int frames = (int)Math.Ceiling(seconds / Engine.Step);
		for (int f = 0; f < frames; f++)
		{
			GameManager gm = GameManager.self;
			CharacterScript me = gm != null ? gm.LocalPlayer : null;
			// The target is the nearest character that is alive, has an enabled collider and is
			// neither the player nor its own net script. There is none when there is no local
			// player or the state is not GAME_PLAYING.
			CharacterScript target = me == null || GlobalVals.currentGameState != GameState.GAME_PLAYING ? null : gm.AllPlayers
				.Where(c => c != null && c != me && c != me.myNetScript && c.myHealth > 0 && c.myCollider != null && c.myCollider.enabled)
				.OrderBy(c => Vector3.Distance(c.myTrans.position, me.myTrans.position)).FirstOrDefault();
			if (target != null)
			{
				Vector3 to = target.myTrans.position - me.myTrans.position;
				// Only the horizontal direction counts. A zero vector has no direction to look
				// along, so it is skipped.
				to.y = 0;
				if (to.sqrMagnitude > 0) me.myTrans.rotation = Quaternion.LookRotation(to);
			}
			// The primary fire key stays held while there is a target and is released when there
			// is none.
			Hold(target != null ? ScreenPointOf(gm.TOUCHbuttons, touchButtons.KEYS.Shot_pri) : (Vector3?)null);
			Engine.Frame(Engine.Step);
			// Prints once every 1/Step frames, which is about once per second of play.
			if (f % (int)(1 / Engine.Step) == 0) Show();
		}
		Lift();
	}

	/// <summary>Holds a finger (on a phone) or the mouse button on that point of the screen, or lifts it.</summary>
	static void Hold(Vector3? point)
	{
		// Whether the pointer was already down, read before the input changes. On a phone a new
		// press begins with Began and then stays Stationary. Releasing turns a held touch into
		// Ended, and with nothing held the touch list is emptied.
		bool held = Application.isMobilePlatform ? Input.touches.Length > 0 && Input.touches[0].phase != TouchPhase.Ended : Input.GetMouseButton(0);
		if (!Application.isMobilePlatform)
		{
			// On a desktop the mouse moves to the point, and the left button is down exactly when
			// there is a point.
			if (point != null) Input.mousePosition = point.Value;
			Input.SetMouseButton(0, point != null);
		}
		else if (point != null) Input.touches = new[] { Finger(point.Value, held ? TouchPhase.Stationary : TouchPhase.Began, Vector2.zero) };
		else Input.touches = held ? new[] { Finger(Input.touches[0].position, TouchPhase.Ended, Vector2.zero) } : new Touch[0];
	}

	static void Lift()
	{
		// Two calls one frame apart. The first ends a held touch, the frame lets the game see
		// Ended, and the second clears the list.
		Hold(null);
		Engine.RunFrames(1);
		Hold(null);
	}

	static Touch Finger(Vector2 at, TouchPhase phase, Vector2 delta)
	{
		// Every simulated touch uses finger 1.
		return new Touch { fingerId = 1, position = at, phase = phase, deltaPosition = delta };
	}

	/// <summary>A finger touches the point and moves by step each frame for the seconds, then lifts.</summary>
	static void Drag(Vector2 at, Vector2 step, float seconds)
	{
		// Began is shown alone for one frame. Each following frame adds step to the position and
		// reports it as the delta. Ended lasts one frame, and then no touches remain.
		Input.touches = new[] { Finger(at, TouchPhase.Began, Vector2.zero) };
		Engine.RunFrames(1);
		// Runs seconds divided by Step frames, rounded up.
		for (float t = 0; t < seconds; t += Engine.Step)
		{
			at += step;
			Input.touches = new[] { Finger(at, TouchPhase.Moved, step) };
			Engine.RunFrames(1);
		}
		Input.touches = new[] { Finger(at, TouchPhase.Ended, Vector2.zero) };
		Engine.RunFrames(1);
		Input.touches = new Touch[0];
	}

	/// <summary>Where the player stands and looks.</summary>
	void Pose()
	{
		// Prints nothing outside a match or without a local player.
		if (GameManager.self == null || GameManager.self.LocalPlayer == null) return;
		Transform me = GameManager.self.LocalPlayer.myTrans;
		Vector3 view = GlobalVals.CamTrans.eulerAngles;
		// The camera's x angle runs from 0 to 360, and values above 180 mean looking up. So 350
		// prints 10° up, while 20 prints -20°, looking down.
		output.WriteLine(string.Format("    you: at ({0:0.0}, {1:0.0}), facing {2:0}°, view {3:0}° up", me.position.x, me.position.z,
			view.y, view.x > 180 ? 360 - view.x : 0 - view.x));
	}

	/// <summary>Where a touch key lies on the screen, seen through the orthographic GUI camera.</summary>
	public static Vector3 ScreenPointOf(touchButtons buttons, touchButtons.KEYS key)
	{
		Camera cam = buttons.GUIcamera;
		// The key's position is relative to the GUI camera, whose view reaches orthographicSize up
		// and down and that size times the aspect left and right.
		Vector3 local = buttons.Buttons[(int)key].transform.localPosition;
		float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
		// Each axis maps -extent..extent to 0..screen size. With a size of 5 on 800×600, key 5 at
		// (1, -3.5) gives x = (1/6.67 + 1)/2 · 800 = 460 and y = (-0.7 + 1)/2 · 600 = 90.
		return new Vector3((local.x / (cam.orthographicSize * aspect) + 1) / 2 * UnityEngine.Screen.width,
			(local.y / cam.orthographicSize + 1) / 2 * UnityEngine.Screen.height, 0);
	}

	/// <summary>Prints what changed on the screen since it was last shown.</summary>
	public void Show(int sentFrom = int.MaxValue)
	{
		// The header is the scene name followed by the active menu pages with "menPage_" (8
		// letters) cut off, or, in a map, the game state.
		string header = "[" + Application.loadedLevelName + "] " + (Application.loadedLevel == 0
			? string.Join(" ", Engine.Live.Where(g => g.name.StartsWith("menPage_") && g.activeInHierarchy).Select(g => g.name.Substring(8)))
			: GlobalVals.currentGameState.ToString());
		bool sameScreen = header == lastHeader;
		if (!sameScreen)
		{
			// The header prints only when it changes, with the play time to one decimal.
			output.WriteLine(string.Format("{0,7:0.0}s {1}", Time.time, header));
			lastHeader = header;
		}
		Dictionary<string, string> now = new Dictionary<string, string>();
		foreach (Text text in Engine.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Text>()))
		{
			string key = text.name;
			// The key is the text's path up to but not including the topmost object, so the main
			// page's title is menPage_Main/Title.
			for (Transform t = text.transform.parent; t != null && t.parent != null; t = t.parent) key = t.name + "/" + key;
			// Empty texts are left out.
			if (text.text != "") now[key] = text.text;
		}
		if (customMenu.self != null && customMenu.self.isActiveAndEnabled)
			now["seats"] = string.Join(" | ", Enumerable.Range(0, 4).Select(i => Seat(i).image.sprite.name));
		if (ModeManager.currentGameMode != null)
			now["mode"] = ModeManager.currentGameMode.type + ", difficulty " + ModeManager.currentGameMode.Difficulty + ", " + ModeManager.currentGameMode.ConditionMessage;
		foreach (KeyValuePair<string, string> entry in now)
			if (!shown.TryGetValue(entry.Key, out string was) || was != entry.Value) output.WriteLine("    " + entry.Key + ": " + entry.Value);
		// On the same screen, keys that disappeared are reported as hidden. After a screen change
		// they are dropped without a line.
		if (sameScreen)
			foreach (string key in shown.Keys.Except(now.Keys)) output.WriteLine("    " + key + ": (hidden)");
		shown.Clear();
		foreach (KeyValuePair<string, string> entry in now) shown[entry.Key] = entry.Value;
		if (GameManager.self != null && GlobalVals.currentGameState != GameState.GAME_RESTARTING)
		{
			// The fighters line prints when it changes and is not empty. It is not built while the
			// game is restarting.
			string fighters = string.Join(" | ", GameManager.self.AllPlayers.Where(c => c != null).Select(Describe));
			if (fighters != lastFighters && fighters.Length > 0) output.WriteLine("    fighters: " + fighters);
			lastFighters = fighters;
		}
		GameManager gm = GameManager.self;
		// Built only while the playing panel is active. Otherwise it is null, so the next playing
		// panel prints it again.
		string hud = gm != null && gm.UIOBJ_gameState_playing.activeInHierarchy ? "weapon keys " + string.Join(" ", gm.SelectionButtons.Select(Key))
			+ (ControlManager.self.hudObjectSnipe.activeSelf ? ", sniper scope" : "") : null;
		if (hud != null && hud != lastHud) output.WriteLine("    hud: " + hud);
		lastHud = hud;
		// Prints the saved coins whenever the amount differs from the last printed value.
		if (DataManager.CurrentPlayerData != null && DataManager.CurrentPlayerData.Coins != lastCoins)
		{
			lastCoins = DataManager.CurrentPlayerData.Coins;
			output.WriteLine("    saved coins: " + lastCoins);
		}
		string online = (PhotonNetwork.inRoom ? "in the room as " + PhotonNetwork.player.name : "offline") + ", multiplayer kills " + GlobalVals.Stat_TotalMPKills;
		// Messages sent since sentFrom, grouped by method and target with a count when repeated.
		// The default of int.MaxValue skips them all, so Idle and Fight list none.
		string sent = string.Join("; ", PhotonView.sent.Skip(sentFrom).GroupBy(s => s.method + " to " + s.target).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : "")));
		// The network line prints when the room state or kill count changed, or when this word
		// sent messages.
		if (online != lastOnline || sent != "") output.WriteLine("    photon: " + online + (sent != "" ? ", sent " + sent : ""));
		lastOnline = online;
		// Reports each change in the ad count as one shown interstitial.
		if (Advertisement.shownCount != lastAds)
		{
			lastAds = Advertisement.shownCount;
			output.WriteLine("    ad: an interstitial was shown");
		}
		if (Engine.ExceptionCount != lastExceptions)
		{
			lastExceptions = Engine.ExceptionCount;
			// Prints the first line of the first logged exception, cut at the first newline.
			output.WriteLine("    (" + lastExceptions + " script exceptions so far; the first: "
				+ Engine.Logs.First(l => l.StartsWith("Exception")).Split((char)10)[0] + ")");
		}
	}

	/// <summary>A weapon key as the HUD shows it: [current], (faded when empty).</summary>
	static string Key(uiButton_WeaponSelect b)
	{
		// The digit comes from the key code, so Alpha3 gives 3.
		string key = "" + (b.m_keyCode - KeyCode.Alpha0);
		// A scale above 1 means the ScaleTo pop to 1.2, which Key prints in brackets as the
		// current weapon.
		if (b.transform.localScale.x > 1) key = "[" + key + "]";
		// A CanvasGroup alpha below 1 adds parentheses, so a faded current weapon prints as ([2]).
		return b.GetComponent<CanvasGroup>().alpha < 1 ? "(" + key + ")" : key;
	}

	static string Describe(CharacterScript c)
	{
		// Gives lines such as "Rex 80hp 2k Pistol:27". The local player prints as YOU, and health
		// of 0 or less prints as dead.
		string name = c.isBOT || c.isNetRemote ? c.myName : "YOU";
		// The weapon part is left out when the character holds none.
		string weapon = c.currentWeapon != null ? " " + c.currentWeapon.Type + ":" + c.currentWeapon.ammoClip : "";
		return name + " " + (c.myHealth > 0 ? (int)c.myHealth + "hp" : "dead") + " " + c.myKills + "k" + weapon;
	}
}
