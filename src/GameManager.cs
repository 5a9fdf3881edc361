/*
 * Runs a match scene from setup to results. Awake locks the cursor, makes sure a GameMode exists
 * and starts initiate, which spawns the mode's combatants and switches the state to playing. While
 * playing, Update refreshes the HUD and leader panel, and the pause methods switch
 * GlobalVals.currentGameState, Time.timeScale and the cursor together. Offline, botsUpdate casts
 * sight rays for bots. DoGameOver ranks AllPlayers by kills, counts up and banks the coin summary,
 * then shows the winner's avatar. Goto_RosterMenu returns to the main menu. The static self,
 * SpawnSpots and AI lists are shared with other scripts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Advertisements;

//Game Logic, basic HUD and Win/Lose measurement script.
public class GameManager : MonoBehaviour 
{
	//// GENERAL VARS AND REFERENCES ///////
	public static GameManager self;

	// General Game Vars.
	public GameManager GAMEmanager;
	public Camera HUDCamera;
	public static int respawnDelay = 4;

	//UIObjects
	public GameObject UIOBJ_gameState_playing;
	public GameObject UIOBJ_gameState_paused;
	public GameObject UIOBJ_gameState_respawning;
	public GameObject UIOBJ_gameState_ending;
	public Transform UIOBJ_AvatarHolder;
	public GameObject UIOBJ_Winners;
	public Text UIL_Winner;
	public EndGameCard[] UIOBJ_CharCards;

	//Game data and Refs
	public static GameObject[] SpawnSpots;

	public List<CharacterScript> AllPlayers = new List<CharacterScript>();//This one is to compile the winners stats at game over.
	public List<AiScript> AllBOTS = new List<AiScript>();
	public CharacterScript LocalPlayer;
	public static List<pickupScript> AllPickups = new List<pickupScript> ();		//Used For AI;
	public static List<itemOfInterest> MapDefencePoints = new List<itemOfInterest>();//Used For AI


	public LayerMask AiSightMask;
	public LayerMask MaskPlayers;
	public LayerMask Mask_AI_potentialTargets;
	public WeaponScript[] AllWeapons;

	//Controls
	public uiButton_WeaponSelect[] SelectionButtons;
	public touchButtons TOUCHbuttons;
	public FadeTo[] HitDirIndicators;

	//UI controls
	public Text myHealth;
	public Text myKills;
	public Image myHealthBAR;
	public Text PauseTitle;

	public Text CurrentTargetName;
	public Text MatchMessage;

	public		GameObject[]		PickupWeapons;


	//Coins Count;
	public int Coins_fromKills;
	public int Coins_pickedUp;
	public int Coins_fromBonus;
	public int Coins_Total;
	public GameObject UIOBJ_GotoRoster;

	//HUD
	public uiHud_killMsg UIHUD_KillMsg;
	public uiHud_Coins UIHUD_CoinMsg;
	public Image crosshair;
	public static Image hud_crosshair;

	// Leader
	public MoveTo anm_leader;
	public Image UIL_LeaderTexture;
	public Text UIL_LeaderScore;
	/// <summary>
	/// Leader shown last; OnLeaderUpdate compares it by reference so the leader animation replays
	/// only when the top player changes.
	/// </summary>
	private CharacterScript stamp_lastLeader;
	/// <summary>
	/// Time.time after which Update may refresh the leader panel again; each refresh sets it one
	/// second ahead.
	/// </summary>
	private float stamp_listUpdate;

	// Aim Assist
	public GameObject AimAssistHelper_Normal;
	public ScaleTo anm_scale_heal;
	public FadeTo anm_fade_heal;
	public GameObject hud_obj_hitmarker;

	//Audio
	public AudioSource music_player;

	public AudioClip uiSfx_hitmarker;
	public AudioClip uiSfx_coins;
	public AudioClip uiSfx_gotWeap;
	public AudioClip gameSfx_won;
	public AudioClip gameSfx_lost;
	public AudioClip music_summary;
	public AudioClip music_winner;
	public AudioClip uiSfx_hitmarker_bat;

	/// Replays
	private bool isForfeit;
	private bool ReplayReady;
	public GameObject ReplayOptions;
	//Time flow
	public GameObject menObj_Lobby;
	public Text LoadingDots;
	private bool AdLoaded;
	/// <summary>
	/// Set only when the local player tops the final ranking; LoadRosterMenu shows an ad only in
	/// that case.
	/// </summary>
	private bool WonMatch;
	/// <summary>
	/// Accumulates scaled delta time in Update, so it stops growing while an offline pause holds
	/// timeScale at 0.
	/// </summary>
	public float MatchTime;

	public Text coins_kills;
	public Text coins_found;
	public Text coins_bonus;
	public Text coins_victory;
	public Text coins_total;

	void Awake()
	{
		self = this;
		GlobalVals.MaskPlayers = MaskPlayers;
		hud_crosshair = crosshair;
		// Falls back to 0.5 when no sensitivity has been saved.
		GlobalVals.game_lookSensitivity = PlayerPrefs.GetFloat("game_lookSensitivity",0.5f);
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		// Stays RESTARTING until initiate sets PLAYING, so Update ignores Escape until then.
		GlobalVals.currentGameState = GameState.GAME_RESTARTING;
		if(ModeManager.currentGameMode == null)
		{
			ModeManager.currentGameMode = new GameMode();
		}

		StartCoroutine(initiate());

		// Bot sight rays are cast here only in offline matches.
		if(!PhotonNetwork.connected)
		{
			StartCoroutine(botsUpdate());
		}



		LoadScreen.self.Hide();
		// The listener volume scales every sound in the scene, not only the music.
		AudioListener.volume = GlobalVals.game_musicVolume;
	}

	void Start()
	{
	}

	#region "Ads"
	void OnInterstisialsLoaded()
	{
		AdLoaded = true;
		Debug.Log("OnAddLoaded");
	}
	void OnInterstisialsOpen()
	{

	}
	void OnInterstisialsClosed()
	{

	}
	#endregion

	// ........REPLAYS..................

	void RecordingStarted()
	{
	
	}
	
	void RecordingStopped()
	{
		// Replay options appear once recording has stopped.
		ReplayOptions.SetActive(true);		
	}
	void ReadyForRecording(bool ready)
	{
		ReplayReady = true;
	}
	public void OpenEveryplay()
	{

	}
	public void EditVideo()
	{

	}

	public void ShareVideo()
	{
	}

	IEnumerator initiate()
	{
		// Waits until the end of the first frame, so it runs after that frame's Start calls.
		yield return new WaitForEndOfFrame();
		// get ref to spawn pos
		SpawnSpots = GameObject.FindGameObjectsWithTag("Respawn");
		menObj_Lobby.SetActive(false);

		MatchMessage.text = ModeManager.currentGameMode.ConditionMessage;
		//setup local player characters
		if(ModeManager.currentGameMode.Combatants != null)
		{
			// Begins at slot 1, so slot 0 is never instantiated here.
			for(int i = 1; i < ModeManager.currentGameMode.Combatants.Length; i++)
			{
				if(ModeManager.currentGameMode.Combatants[i] != null)
				{
					GameObject combatant = Instantiate(ModeManager.currentGameMode.Combatants[i],Vector3.zero,Quaternion.identity) as GameObject;
					// SelectionID keeps the slot index; DoGameOver uses it to instantiate the
					// winner's prefab again.
					combatant.GetComponent<CharacterScript>().SelectionID = i;
				}
			}
		}
		GlobalVals.currentGameState = GameState.GAME_PLAYING;
		Destroy(GlobalVals.LoadScreenOBJ_active);
		music_player.Play();
		if(ModeManager.currentGameMode.SaveReplay == 1)
		{
		}
	}

	void OnLevelWasLoaded()
	{
		// These static lists outlive the scene, so entries from the previous level are cleared
		// here.
		AllPickups.Clear();
		MapDefencePoints.Clear();
		Resources.UnloadUnusedAssets();
		// In performance mode, fog is turned off for the newly loaded level.
		if(GlobalVals.game_graphicMode == GraphicsMode.PERFORMANCE)
		{
			RenderSettings.fog = false;
			
		}
	}

	public void Goto_RosterMenu()
	{
		StartCoroutine(LoadRosterMenu());

	}

	IEnumerator LoadRosterMenu()
	{
		// A pause may have left timeScale at 0, so it is reset before the load-screen transition
		// runs.
		Time.timeScale = 1;

		if(WonMatch)
		{
			GetComponent<AdController>().ShowAdvertisement();
		}

		if(PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
			// Adds this match's kills to the multiplayer total only when the match was online.
			GlobalVals.Stat_TotalMPKills += LocalPlayer.myKills;
		}
			LoadScreen.self.Show();
			// Holds until the load screen has finished its transition, then loads MainMenu.
			while(LoadScreen.self.transitioning)
			{
				yield return null;
			}
			Application.LoadLevel("MainMenu");
		
		// inRoom is read after Disconnect was requested above. GotoRoster is set to true only when
		// no room remains.
		if(!PhotonNetwork.inRoom)
		{
			GlobalVals.GotoRoster = true;
			
		}
		else
		{
			GlobalVals.GotoRoster = false;
		}
	}

	public IEnumerator DoGameOver()
	{
		// Frees the cursor so the result screens can be clicked.
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
		music_player.Stop();
		GlobalVals.currentGameState = GameState.GAME_ENDING;
		yield return new WaitForSeconds(0.25f);
		UIOBJ_gameState_playing.SetActive(false);


		//Send Message to Clear
		foreach(GameObject go in FindObjectsOfType<GameObject>())
		{
			// DontRequireReceiver lets objects without an OnGameOver handler pass silently.
			go.SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
		}

		//Online Version
		if(PhotonNetwork.inRoom)
		{
			// Online, characters of departed players can be destroyed, and Unity's null check
			// reports them as null. They are pruned before sorting.
			int i = 0;
			while(i < AllPlayers.Count)
			{
				// The index advances only past an entry that stays, so adjacent removed entries are all
				// checked.
				if(AllPlayers[i] == null)
					AllPlayers.Remove(AllPlayers[i]);
				else
					i++;
			}
		}


		//OrderPlayers;
		AllPlayers = AllPlayers.OrderByDescending(x => x.myKills).ToList();

		// A forfeit skips the whole coin summary and goes straight to the winner display.
		if(!isForfeit)
		{
			UIOBJ_gameState_ending.SetActive(true);

			yield return new WaitForSeconds(1f);
			music_player.clip = music_summary;
			music_player.Play();

			coins_kills.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			// Counts from 0 to the amount inclusive. For 5 coins it shows 0 through 5, which is
			// six ticks of 0.065 s.
			for(int i = 0; i < Coins_fromKills+1; i++)
			{
				coins_kills.text = i.ToString();
				AudioSource.PlayClipAtPoint(uiSfx_coins,GlobalVals.CamTrans.position);
				yield return new WaitForSeconds(0.065f);
			}

			yield return new WaitForSeconds(0.5f);
			coins_found.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			for(int i = 0; i < Coins_pickedUp+1; i++)
			{
				coins_found.text = i.ToString();
				AudioSource.PlayClipAtPoint(uiSfx_coins,GlobalVals.CamTrans.position);
				yield return new WaitForSeconds(0.065f);
			}
			yield return new WaitForSeconds(0.5f);
			// Coins from bonus! From the game mode
			switch(ModeManager.currentGameMode.Difficulty)
			{
				case 1:
					Coins_fromBonus = Mathf.CeilToInt(Coins_fromKills * 0.25f);
				break;
				case Diff.HEAVY:
					Coins_fromBonus = Mathf.CeilToInt(Coins_fromKills * 0.5f);
				break;
			}


			coins_victory.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			int VictoryCoins = 0;
			// Grants 10 when the top-ranked player is not a bot. Online, it is also granted
			// whenever LocalPlayer is the net-local player, whoever leads.
			if(!AllPlayers[0].isBOT || (PhotonNetwork.connected && LocalPlayer.isNetLocal))
				VictoryCoins = 10;
			for(int i = 0; i < VictoryCoins+1; i++)
			{
				coins_victory.text = i.ToString();
				AudioSource.PlayClipAtPoint(uiSfx_coins,GlobalVals.CamTrans.position);
				yield return new WaitForSeconds(0.065f);
			}

			coins_bonus.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			for(int i = 0; i < Coins_fromBonus+1; i++)
			{
				coins_bonus.text = i.ToString();
				AudioSource.PlayClipAtPoint(uiSfx_coins,GlobalVals.CamTrans.position);
				yield return new WaitForSeconds(0.065f);
			}

			// Adds the four shown amounts. For example, 5 + 3 + 10 + 2 = 20.
			Coins_Total = Coins_fromKills + Coins_pickedUp + VictoryCoins +Coins_fromBonus;

			yield return new WaitForSeconds(0.5f);
			coins_total.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			for(int i = 0; i < Coins_Total+1; i++)
			{
				coins_total.text = i.ToString();
				AudioSource.PlayClipAtPoint(uiSfx_coins,GlobalVals.CamTrans.position);
				yield return new WaitForSeconds(0.05f);
			}
			// Coins are banked and saved before any scene change can happen.
			DataManager.CurrentPlayerData.Coins += Coins_Total;
			DataManager.self.Save();
			yield return new WaitForSeconds(2f);
			UIOBJ_gameState_ending.SetActive(false);

			// Quick play starts the roster load here, but this coroutine still continues into the
			// winner display.
			if(ModeManager.currentGameMode.type == GameType.QUICK_PLAY)
			{
				Goto_RosterMenu();
			}
		}
		music_player.clip = music_winner;
		music_player.PlayDelayed(0.1f);
		UIOBJ_Winners.SetActive(true);

		//In case you get destroyed....
		for(int i = 0;i < AllPlayers.Count; i++)
		{

				// Match result UI and coins
			UIOBJ_CharCards[i].UIT_AvatarIcon.sprite = AllPlayers[i].icon;

			// Bots and remote players are shown by name. The local player appears as a green
			// "YOU".
			if(AllPlayers[i].isBOT || AllPlayers[i].isNetRemote)
				UIOBJ_CharCards[i].UIT_AvatarName.text = AllPlayers[i].myName;
			else
			{
				UIOBJ_CharCards[i].UIT_AvatarName.text = "YOU";
				UIOBJ_CharCards[i].UIT_AvatarName.color = Color.green;
			}

			UIOBJ_CharCards[i].UIT_AvatarKills.text = "" + AllPlayers[i].myKills;



			// Each character leaves the scene once its card is filled.
			if(AllPlayers[i].gameObject != null) Destroy(AllPlayers[i].gameObject);



		}
		// The winner is AllPlayers[0] after the sort. Its SelectionID picks the Combatants prefab
		// for a display copy.
		GameObject Avatar = Instantiate(ModeManager.currentGameMode.Combatants[AllPlayers[0].SelectionID],Vector3.zero,UIOBJ_AvatarHolder.rotation) as GameObject;
		// Collider, AI, rigidbody and nav agent are all disabled or removed so the copy stays put
		// as a display model.
		Avatar.GetComponent<Collider>().enabled= false;
		AiScript AvatarScript = Avatar.GetComponent<AiScript>();
		AvatarScript.enabled= false;
		Destroy(AvatarScript.GetComponent<Rigidbody>());
		AvatarScript.GetComponent<Collider>().enabled = false;
		AvatarScript.myNavAgent.enabled = false;

		// Without root motion, the win animation cannot carry the model away from the holder.
		AvatarScript.myAnimator.applyRootMotion = false;
		if(!AllPlayers[0].isBOT && !AllPlayers[0].isNetRemote)
		{
			//Wins
			// Victory is yours!
			WonMatch = true;

			AudioSource.PlayClipAtPoint(gameSfx_won,GlobalVals.CamTrans.position);
			UIL_Winner.text = "You Win !";

			if(MissionManager.currentMission != null)
			{
				// Marks the active mission as completed only on a local win.
				MissionManager.CompletedSuccessfully = true;
			}
		}
		else
		{
			AudioSource.PlayClipAtPoint(gameSfx_lost,GlobalVals.CamTrans.position);
			UIL_Winner.text = "" + AllPlayers[0].myName + " Wins !";
		}

		Avatar.transform.parent = UIOBJ_AvatarHolder.transform;
		// The model is scaled 100 times in the holder's space and offset -100 on local z.
		Avatar.transform.localPosition = new Vector3(0f,0f,-100);
		Avatar.transform.localScale = new Vector3(100f,100f,100f);
		AvatarScript.myAnimator.Play("MenuPose");
		yield return new WaitForSeconds(0.25f);
		// MenuPose is held for 0.25 s before the mode-specific WinPose plays.
		AvatarScript.myAnimator.Play(AvatarScript.WinPose);
		if(PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		yield return new WaitForSeconds(3f);
		// The roster button appears 3 s after the winner animation starts.
		UIOBJ_GotoRoster.SetActive(true);

	}

	void StopEveryplayRecording()
	{
	}


	IEnumerator botsUpdate()
	{
		// Loops for the whole life of this component.
		while(true)
		{
			int i = 0;
			// Checks one bot per frame. With 8 bots, a full pass spans 8 frames before the 0.15 s
			// wait.
			while(i < AllBOTS.Count)
			{
				// A ray is cast only for a living bot whose target exists and is nearer than
				// scanRange. In every other case, sight is reset.
				if(AllBOTS[i].myHealth>0 && AllBOTS[i].currentTarget != null 

				   && AllBOTS[i].DistanceToTarget < AllBOTS[i].scanRange)
				{
					// The hit is written into the bot's SightHit. The ray runs from muzzle to the
					// target's muzzle, is limited to the weapon's ShotRange and is filtered by
					// AiSightMask.
					Physics.Raycast(AllBOTS[i].BulletOrigin.position, (AllBOTS[i].currentTarget.BulletOrigin.position - AllBOTS[i].BulletOrigin.position),
					                out AllBOTS[i].SightHit,AllBOTS[i].currentWeapon.ShotRange, AiSightMask);
				}
				else
				{
					AllBOTS[i].CanSeeTarget = 0;
				}
				yield return null;
				
				i++;
				
			}
			yield return new WaitForSeconds(0.15f);
		}
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Relocks only while playing, so pause and end screens keep a free cursor after refocus.
		if(focusStatus == true && GlobalVals.currentGameState == GameState.GAME_PLAYING)
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
	}
	
	//Updates
	void Update()
	{
		// Play time
		MatchTime += Time.deltaTime;
		// HUD
		myHealth.text = "" + (int)LocalPlayer.myHealth;
		myKills.text = "" + LocalPlayer.myKills;
		// Health is on a 0–100 scale; 45 health gives a fill of 0.45.
		myHealthBAR.fillAmount = LocalPlayer.myHealth*0.01f;

		// ESC Button Check;
		if(Input.GetKeyDown(KeyCode.Escape) && GlobalVals.currentGameState == GameState.GAME_PLAYING)
		{
			OnPauseRequest();
		}

		// Update Leader
		if(Time.time > stamp_listUpdate && AllPlayers.Count > 0)
		{
			OnLeaderUpdate();
			stamp_listUpdate = Time.time + 1;
		}

	}

	public void OnWeaponSelect(uiButton_WeaponSelect Weap)
	{
		// Choosing the weapon already held does nothing.
		if(LocalPlayer.currentWeapon.Type != Weap.Type)
		{
			GlobalVals.ManuallyChoseWeapon = true;
			LocalPlayer.currentWeapon.gameObject.SetActive(false);
			// AllWeapons is indexed by the WeaponType integer value, so its order must follow that
			// enum.
			LocalPlayer.currentWeapon = AllWeapons[(int)Weap.Type];
			LocalPlayer.currentWeapon.gameObject.SetActive(true);
		}
	}

	public void OnPauseRequest()
	{
		UIOBJ_gameState_playing.SetActive(false);
		// Offline, time is frozen. Online, the match keeps running and the pause panel is titled
		// OPTIONS instead.
		if(!PhotonNetwork.inRoom)
		{
			Time.timeScale = 0;
		}
		else
		{
			PauseTitle.text = "OPTIONS";
		}
		Cursor.lockState = CursorLockMode.Confined;
		Cursor.visible = true;
		UIOBJ_gameState_paused.SetActive(true);
		GlobalVals.currentGameState = GameState.GAME_PAUSED;
		TOUCHbuttons.SendMessage("OnPauseGame");
	}

	public void OnPauseCancelled()
	{
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		UIOBJ_gameState_paused.SetActive(false);
		// Restores normal time, which undoes an offline pause.
		Time.timeScale = 1;
		UIOBJ_gameState_playing.SetActive(true);
		GlobalVals.currentGameState = GameState.GAME_PLAYING;
		TOUCHbuttons.SendMessage("OnResumeGame");
	}

	public void OnGameOverRequest()
	{
		StopEveryplayRecording();
	

		// Leaves for the roster menu at once, without the coin summary.
		Goto_RosterMenu();
	}

	// STAT FUNCTIONS
	#region StatFunctions
	public void OnLeaderUpdate()
	{
		// OrderByDescending is stable, so players tied on kills keep their earlier relative order.
		AllPlayers = AllPlayers.OrderByDescending(x => x.myKills).ToList();

		//Leader is listed!! yay
		if(AllPlayers[0].myKills>0)
		{
			anm_leader.transform.parent.gameObject.SetActive(true);
		}
		UIL_LeaderTexture.sprite = AllPlayers[0].icon;
		UIL_LeaderScore.text = "" + AllPlayers[0].myKills;
		if(AllPlayers[0] != stamp_lastLeader)
		{
			anm_leader.enabled = true;
			stamp_lastLeader = AllPlayers[0];
		}

	}

	public void OnHitMarker()
	{
		// Switching off and then on again re-enables the hitmarker, so its effect restarts on
		// every hit.
		hud_obj_hitmarker.SetActive(false);
		hud_obj_hitmarker.SetActive(true);

		// Club hits get their own sound; every other weapon uses the common hitmarker sound.
		if(LocalPlayer.currentWeapon.Type == WeaponType.Club)
		{
			AudioSource.PlayClipAtPoint(uiSfx_hitmarker_bat,GlobalVals.CamTrans.position);
		}
		else
		AudioSource.PlayClipAtPoint(uiSfx_hitmarker,GlobalVals.CamTrans.position);
		
	}

	public void OnGotHealth()
	{
		anm_scale_heal.enabled = true;
		anm_fade_heal.Play();
	}

	public void OnGotWeapon(WeaponType type)
	{

		// The same sound plays for every weapon type; type is not read.
		AudioSource.PlayClipAtPoint(uiSfx_gotWeap,GlobalVals.CamTrans.position);
	}
	#endregion
	//////

	// Remote Players
	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		for(int a = 0;a < AllPlayers.Count;a++)
		{
			// Null entries are removed as well as the disconnected player's characters.
			if(AllPlayers[a] == null || AllPlayers[a].myPhotonview.owner == player)
			{
				// Removing at index a shifts the rest down, so a is stepped back to check the entry
				// that moves into slot a.
				AllPlayers.Remove(AllPlayers[a]);
				a--;
			}
		}
	}

}
