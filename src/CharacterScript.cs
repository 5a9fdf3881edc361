/*
 * Holds the state and combat logic of one character, human or bot, offline or in a Photon room.
 * init() must run first: it caches components, finds the GameManager and registers the character
 * there. Damage arrives either by direct call offline or by the takeDamage RPC online. Kill
 * credit, healing, ammo and taunts then flow back to the attacker through OnKillConfirmed or the
 * OnRemoteKillConfirmed RPC. CreateRagdoll runs on death to credit the kill offline, swap the body
 * for a physical doll and hide the original renderers.
 */
using UnityEngine;
using System.Collections;

public class CharacterScript : Photon.MonoBehaviour
{
	//########################
	// MAIN
	//########################
	
	public Abilities my_Ability;
	public 	  int SelectionID;
	
	public bool isBOT;
	public bool isNetLocal;
	public bool isNetRemote;
	
	public NavMeshAgent myNavAgent;
	
	public float my_speedBonus = 5.0f;
	public float my_healthBonus = 5.0f;
	public float my_accuracyBonus = 5.0f;
		
	public int myCost;
	public int myKills;
	
	public Texture2D myIcon;
	public Sprite icon;

	public string WinPose="win_Happy";
	public float mySpeed=4.0f;
	public string myName=string.Empty;
	
	public int MonsterAttackDamage=30;
	public int respawnTime=3;	
	public float myHealth=100.0f;
	
	public int CurrentWeaponID=1;
	public float LastHealth;
	
	public Transform  myTrans;
	public Collider   myCollider;
	public Animator   myAnimator;
	public Renderer[]  myRenderers;
	public Rigidbody[] MyJoints;
	public GameObject myRagdoll;
	
	public PhotonView  myPhotonview;
	public CharacterScript LastAttacker;
		
	public Transform   BulletOrigin;
	public CharacterScript  currentTarget;

	public GameManager GAMEmanager;   
	public WeaponScript        currentWeapon;
	public WeaponScript[]  AllWeapons;
	public WeaponHolder WEAPmanager;
	
	public AudioSource myAudio;
	public AudioClip[] sfx_Pain;
	public AudioClip[] sfx_Taunts;
	public AudioClip[] sfx_Deaths;

	public netScript_avatar myNetScript;
	
	//################################################
	// INIT
	//################################################
	
	
	public void init()
	{
		// Because this flag is set just above, the registration check below adds the character to
		// AllPlayers only when not in a Photon room, and in Monsters mode only if it is not a bot.
		isNetLocal=true;
		
		myTrans = transform;
		myCollider = (Collider)GetComponent(typeof(Collider));
		myAudio = (AudioSource) GetComponent(typeof(AudioSource));
		
		GAMEmanager = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		
		if (ModeManager.currentGameMode.type != GameType.Monsters || !isBOT)
		if (!isNetLocal || !PhotonNetwork.inRoom) GAMEmanager.AllPlayers.Add(this);

		if (!isBOT)
		{
			// The one non-bot character becomes the local player and shares its weapon list with
			// the manager.
			GAMEmanager.LocalPlayer = this;
			GAMEmanager.AllWeapons = AllWeapons;
		}
		else
		{
			// Bots collect their rigidbodies here so CreateRagdoll can copy their pose onto the
			// doll.
			MyJoints = GetComponentsInChildren<Rigidbody>();
		}
		
		myRenderers = GetComponentsInChildren<Renderer>();
	}
	
	//######################################
	public void takeDamage( CharacterScript Char , float dmg)
	{
		LastAttacker = Char;
		
		// Human players on LIGHT difficulty take 85% damage, so a 40 hit costs 34 health.
		if (!isBOT && ModeManager.currentGameMode.Difficulty==Diff.LIGHT) dmg *= 0.85f;
		myHealth -= dmg;
		
		// Char must not be null, since it is dereferenced here; only hits from non-bots raise the
		// hit marker.
		if (!LastAttacker.isBOT) GAMEmanager.OnHitMarker();
	}
	
	[PunRPC] public void takeDamage(float dmg,int atkrID)
	{
		// Ignoring hits on an already dead character keeps the kill RPC below from being sent
		// twice.
		if (myHealth <= 0.0f) return;
		
		
		
		// The easy-mode reduction applies only offline; in a room every client takes the full
		// value.
		if (!isBOT && ModeManager.currentGameMode.Difficulty==Diff.LIGHT && !PhotonNetwork.inRoom) dmg *= 0.85f;
		
		//send feedback (at least until we have a better networking system):
		PhotonView atkr = PhotonView.Find(atkrID);
		if (isNetLocal && atkr!=null)
		{	atkr.RPC("confirmHit",atkr.owner);
			LastAttacker = atkr.GetComponent<CharacterScript>();
		}
		
		if (atkr!=null)
		{
			LastAttacker = atkr.GetComponent<CharacterScript>();
			GAMEmanager.LocalPlayer.LastAttacker = LastAttacker;
		}
		
		myHealth -= dmg;
		if (isNetLocal) GAMEmanager.LocalPlayer.myHealth = myHealth;
		// The kill is reported once, by the client that owns the victim, to the owner of the
		// attacker's view.
		if (myHealth <= 0.0f && isNetLocal && LastAttacker != null)
		LastAttacker.myPhotonview.RPC("OnRemoteKillConfirmed",LastAttacker.myPhotonview.owner,myPhotonview.viewID);
	}
	
	
	[PunRPC] public void confirmHit()
	{
		GAMEmanager.OnHitMarker();
	}
	
	[PunRPC] 
	public void OnRemoteKillConfirmed(int vctmID)
	{
		myKills++;
		// The new count is mirrored into the local player, since this RPC runs on the attacker's
		// own object.
		GameManager.self.LocalPlayer.myKills = myKills;
		GAMEmanager.OnLeaderUpdate();
		
		PhotonView victim = PhotonView.Find(vctmID);
		if (victim!=null)
		{
			GAMEmanager.UIHUD_KillMsg.GetKill(victim.GetComponent<CharacterScript>(),this);
		}
		
		
		// MrHeali heals 10 on each kill, and that health is also written to the net script.
		if (my_Ability == Abilities.MrHeali)
		{	myHealth+=10.0f;
			myNetScript.myHealth+=10.0f;
		}
		else
		if (my_Ability == Abilities.Leech)
		{	currentWeapon.ammoClip += (int) Mathf.Ceil(currentWeapon.defaultClipSize*0.1f);
		}
		
		// This condition guards the nested if below: DeathMatch always taunts, while Monsters
		// taunts only when Random.Range(0,4) gives 0, one time in four.
		if (
			ModeManager.currentGameMode.type == GameType.DeathMatch 
			||(ModeManager.currentGameMode.type == GameType.Monsters && Random.Range(0,4)< 1) 
			)

		if (myNetScript.myHealth>0.0f)
		{
			if (sfx_Taunts.Length>0)
			{
				myAudio.clip = sfx_Taunts[Random.Range(0,sfx_Taunts.Length)];
				myAudio.Play();
			}
		}
		
		
	}
	
	//########################
	public void OnKillConfirmed() 
	{
		// This is the offline counterpart of OnRemoteKillConfirmed, called from CreateRagdoll when
		// not in a room.
		if (ModeManager.currentGameMode.type != GameType.Monsters) 
		GAMEmanager.OnLeaderUpdate();
		
		if (my_Ability == Abilities.MrHeali)
		{	myHealth+=10.0f;
		}
		else
		if (my_Ability == Abilities.Leech)
		{	currentWeapon.ammoClip += (int) Mathf.Ceil(currentWeapon.defaultClipSize*0.1f);
		}
		
		if (
			ModeManager.currentGameMode.type == GameType.DeathMatch 
			||(ModeManager.currentGameMode.type == GameType.Monsters && Random.Range(0,4)< 1) 
			)

		if (myHealth>0.0f)
		{
			if (sfx_Taunts.Length>0)
			{
				myAudio.clip = sfx_Taunts[Random.Range(0,sfx_Taunts.Length)];
				myAudio.Play();
			}
		}
	}
	
	//########################################
	void OnJackExplode()
	{
		// Every player collider within 10 units is found, and each other character takes 40
		// damage, sent to all clients by RPC in a room or applied directly offline.
		Collider[] PlayerGrenade = Physics.OverlapSphere(transform.position,10.0f,GlobalVals.MaskPlayers);
		for(int i=0; i<  PlayerGrenade.Length; i++)
		{
			CharacterScript vctm = PlayerGrenade[i].GetComponent<CharacterScript>();
			
			if (vctm!=null && vctm != this)
			{
					if (PhotonNetwork.inRoom)
					vctm.myPhotonview.RPC("takeDamage",PhotonTargets.All,40.0f,myPhotonview.viewID);
					else
					vctm.takeDamage(this,40.0f); 
			}
		}
	}
	
	//######################################
	public  IEnumerator CreateRagdoll() 
	{
		myAudio.Stop();
		myAudio.clip = sfx_Deaths[Random.Range(0,sfx_Deaths.Length)];
		myAudio.Play();
		
		// COUNT MY  KILLS
		if (LastAttacker!=null && !PhotonNetwork.inRoom)
		{
			// Offline, the killer is credited here; online this is done by the
			// OnRemoteKillConfirmed RPC.
			LastAttacker.OnKillConfirmed();
			if (!LastAttacker.isBOT)GAMEmanager.UIHUD_KillMsg.GetKill(this,LastAttacker);
		}
		
		// Turn off colider: prevent re-triggers from grnds.
		GetComponent<Collider>().enabled = false;
		
		bool createDoll = false;		
		// PLAYER IN THIRD-PERSON 
		
		if (!isBOT && !isNetRemote)
		{
			//###### MAKE THIRD CAM TARGET THE DUDE WHO KILLED ME ######
			if (LastAttacker != null) MouseLook.lastTarget = LastAttacker.myTrans;
		}
		else
		if (isNetRemote || myRenderers[0].isVisible || !isBOT)
		{
			createDoll = true;
		}
		
		// CREATE RAGDOLL
		if (createDoll || my_Ability == Abilities.Jack) // force Jack's explosion
		{
			
			if (my_Ability == Abilities.Jack && isNetLocal)
			OnJackExplode();
			
			
			GameObject RD = (GameObject) Instantiate(myRagdoll,myTrans.position,myTrans.rotation);
			
			Rigidbody[] RagdollPieces = RD.GetComponentsInChildren<Rigidbody>();
			RagdollScript dollScript = RD.GetComponent<RagdollScript>();
			
			//apply forces to dead body
			for(int i=0; i<RagdollPieces.Length; i++)
			{
				//use transforms of joints & non-renderer colliders
				for(int j=0; j<MyJoints.Length; j++)
				{
					// Joints are matched by name, so the doll's rigidbodies must share names with
					// MyJoints to take over the death pose.
					if (MyJoints[j].name == RagdollPieces[i].name)
					{
						RagdollPieces[i].rotation =MyJoints[j].rotation;
						RagdollPieces[i].position =MyJoints[j].position;
					}
				}
				
				//make doll phsyical
				RagdollPieces[i].isKinematic=false;
				RagdollPieces[i].GetComponent<Collider>().enabled=true;
				
				//add bullet forces
				if (ModeManager.currentGameMode.type != GameType.Monsters &&LastAttacker!=null)
				RagdollPieces[i].AddForce((myTrans.position-LastAttacker.myTrans.position)*LastAttacker.currentWeapon.BulletForce,ForceMode.VelocityChange);
				else
				if (LastAttacker!=null)
				RagdollPieces[i].AddForce(( myTrans.position-LastAttacker.myTrans.position).normalized*LastAttacker.currentWeapon.BulletForce,ForceMode.VelocityChange);
				
			}
			
			//wait a moment to show doll
			yield return new WaitForEndOfFrame();
			// The doll's renderer is switched on only after a frame has ended, once its pieces are
			// posed.
			dollScript.renderer.enabled = true;
		}


		// turn off renderers
		for(int i=0; i<myRenderers.Length; i++)
		myRenderers[i].enabled = false;	
		
	}
	
	public void OnTakeItem(Collider Col)
	{
		// The collider must carry a pickupScript; the pickup itself decides what this character
		// receives.
		Col.GetComponent<pickupScript>().Take(this);
	}
}
