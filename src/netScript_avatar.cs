/*
 * Sets up and runs the network copy of a character. OnPhotonInstantiate copies visuals, sounds and
 * stats from the prefab's AiScript, destroys it, clones the weapon holder into the RightHand bone
 * and calls net_init, which registers the avatar and starts one of two loops. On the owning
 * client, localUpdate keeps the avatar under the local player and checks the kill goal. On other
 * clients, remoteUpdate shows, hides and arms the avatar from the health and weapon ID received by
 * OnPhotonSerializeView. Shots arrive through the OnFireWeapon RPC, and players who join later are
 * brought up to date by UpdateNewlyConnectedPlayer.
 */
using UnityEngine;

public class netScript_avatar : CharacterScript {

	public GameObject WeapHolder;
	/// <summary>
	/// The local player this avatar follows; localUpdate reads it and the serializer sends its
	/// health.
	/// </summary>
	public CharacterScript pScript;
		
	PhotonMessageInfo ownerInfo;
	GameObject AimAssistObject;
	
	void net_init () {	
		
		GetComponent<NavMeshAgent>().enabled = false;	
		
		GAMEmanager.AllPlayers.Add(this);
		myName = myPhotonview.owner.name;
	    
		// The owner's copy is hidden and follows the local player; other clients see it and get an
		// aim-assist helper named after the player and parented to it.
		if(myPhotonview.isMine)
		{
			isNetLocal = true;
			// Both loops first wait for the end of the frame, so they do not touch WEAPmanager
			// before OnPhotonInstantiate, which sets it after net_init, has finished.
			StartCoroutine(localUpdate());
            
			for (int i = 0; i < myRenderers.Length; i++)
            {
                myRenderers[i].enabled = false;
            }	
		}
		else
		{
			isNetRemote = true;
			StartCoroutine(remoteUpdate());
			AimAssistObject = (GameObject)Instantiate(GAMEmanager.AimAssistHelper_Normal,myTrans.position,Quaternion.identity);
			AimAssistObject.transform.parent = myTrans;
			AimAssistObject.name = myName;
            
		}
	}
	
	void OnPhotonInstantiate (PhotonMessageInfo info) {
        ownerInfo = info;
		
        myPhotonview = this.photonView;
		
		if(pScript == null)
		{
			if(myPhotonview.isMine)
				myNetScript = this;
		}
		
		AiScript scAI = GetComponent<AiScript>();		
		
		myAnimator = scAI.myAnimator;
		
		myTrans = transform;
		myCollider = GetComponent<Collider>();
		myAudio = GetComponent<AudioSource>();
		
		GAMEmanager = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

		myRenderers = GetComponentsInChildren<Renderer>();
		 
		myAnimator.Play("NoTarget");
		myAnimator.SetBool("isStrafing",true);
		
		WeapHolder = scAI.WeapHolder;
		BulletOrigin = scAI.BulletOrigin;
		// some BulletOrigin's will not exist on the net Avatar, so we make one :)
		GameObject netweap_origin = new GameObject ("net_fire_point");
        netweap_origin.transform.SetParent(transform);
        netweap_origin.transform.localPosition = new Vector3(0, 0.8415636f, 0);
		if (BulletOrigin == null) BulletOrigin = netweap_origin.transform;
		
		icon 						= scAI.icon;  
		sfx_Deaths 					= scAI.sfx_Deaths;
		sfx_Taunts 					= scAI.sfx_Taunts;
		sfx_Pain 					= scAI.sfx_Pain;
		myRagdoll 					= scAI.myRagdoll;

	    my_Ability 					= scAI.my_Ability;
		my_speedBonus 				= scAI.my_speedBonus;
		my_healthBonus 				= scAI.my_healthBonus;
		my_accuracyBonus 			= scAI.my_accuracyBonus;

		Destroy(scAI);
		
		net_init();
		
		Transform[] transforms = GetComponentsInChildren<Transform>();
		// Every child named RightHand gets a copy of the weapon holder with the prefab's local
		// pose; if there are several, WEAPmanager ends up on the last one.
		foreach (Transform trans in transforms) {
			if(trans.name == "RightHand"){
				GameObject newWeaponHolder = (GameObject)Instantiate(WeapHolder,Vector3.zero,Quaternion.identity);
				newWeaponHolder.transform.parent = trans;
				newWeaponHolder.transform.localPosition = WeapHolder.transform.localPosition;
				newWeaponHolder.transform.localRotation = WeapHolder.transform.localRotation;
				newWeaponHolder.transform.localScale = WeapHolder.transform.localScale;
				WEAPmanager = newWeaponHolder.GetComponent<WeaponHolder>();
				WEAPmanager.AIscript = this;
			}
		}

		Rigidbody[] ragBodies = GetComponentsInChildren<Rigidbody>();
		// Colliders on kinematic bodies are switched off, and the main collider is enabled below.
		foreach(Rigidbody rb in ragBodies)
		{
			if(rb.isKinematic)
			{
				rb.GetComponent<Collider>().enabled = false;
			}
		}
		
		this.myCollider.enabled = true;

    }

    System.Collections.IEnumerator localUpdate()
    {
        yield return new WaitForEndOfFrame();
		
		int stamp_weapID = -1;
		
        while(true)
        {
			// Each frame the avatar sits 1.5 units below the local player, with the same rotation
			// and weapon.
			myTrans.position = new Vector3(pScript.myTrans.position.x,pScript.myTrans.position.y - 1.5f,pScript.myTrans.position.z);
			myTrans.rotation = pScript.myTrans.rotation;

            currentWeapon = pScript.currentWeapon;

			if(stamp_weapID != CurrentWeaponID)
			{
				stamp_weapID = CurrentWeaponID;
			}
			
            // Reaching the goal starts the game over here and ends this loop through the break.
            if (myKills >= ModeManager.currentGameMode.GoalScore)
			{
				GAMEmanager.StartCoroutine("DoGameOver");
				// The others get the game-over call (this client started it above); buffered, so players who join later receive it too.
				myPhotonview.RPC("GetGameOVer",PhotonTargets.OthersBuffered);
                break;
            }

            yield return null;
        }
    }

    [PunRPC]
	void GetGameOVer()
	{
		GAMEmanager.StartCoroutine("DoGameOver");
	}

	System.Collections.IEnumerator remoteUpdate()
    {
        yield return new WaitForEndOfFrame();

        int stamp_weapID = -1;


        while (true)
        {
            // For each life: wait while dead, show after 0.1 s, follow weapon changes while alive,
            // then hide, start a ragdoll and wait 1 s.
            while (myHealth <= 0)
            {
                yield return null;
            }
            
            yield return new WaitForSeconds(.1f);

            for (int i = 0; i < myRenderers.Length; i++)
            {
                myRenderers[i].enabled = true;
            }
            WEAPmanager.gameObject.SetActive(true);

            myCollider.enabled = true;

            AimAssistObject.SetActive(true);

            while (myHealth > 0)
            {
                if (stamp_weapID != CurrentWeaponID)
                { 
					// IDs outside the weapon list are ignored but still stamped, so a bad ID is
					// not retried every frame.
					if (CurrentWeaponID >= 0 && CurrentWeaponID < WEAPmanager.Weapons.Length)
					{
						WEAPmanager.SelectWeapon(CurrentWeaponID);
						currentWeapon = WEAPmanager.Weapons[CurrentWeaponID];
					}
                    stamp_weapID = CurrentWeaponID;
                }
                yield return null;
            }

            for (int i = 0; i < myRenderers.Length; i++)
            {
                myRenderers[i].enabled = false;
            }

            WEAPmanager.gameObject.SetActive(false);

            StartCoroutine("CreateRagdoll");
            myCollider.enabled = false;
            AimAssistObject.SetActive(false);

            yield return new WaitForSeconds(1);


            yield return null;
        }
    }

    [PunRPC]
    void OnFireWeapon()
	{
	    currentWeapon.OnNetWeaponFired(); 
	}

    void OnPhotonSerializeView(PhotonStream stream,PhotonMessageInfo info)
    {
	    if(!myAnimator)
	        return;

	    Vector2 syncMovement = Vector2.zero;

	    // Writes and reads must stay in the same order: movement, weapon ID, health, kills. The
	    // owner sends its input axes (left-finger input on mobile) and the local player's health
	    // from pScript; receivers feed the axes to the animator.
	    if(stream.isWriting)
	    {
	        if (Application.isMobilePlatform)
	            syncMovement = new Vector2(GlobalVals.leftFingerInput.x, GlobalVals.leftFingerInput.y);
	        else
            syncMovement = new Vector2(Input.GetAxis("Horizontal"),Input.GetAxis("Vertical"));

	        stream.Serialize(ref syncMovement);
	        stream.Serialize(ref CurrentWeaponID);
	        stream.Serialize(ref pScript.myHealth);
            stream.Serialize(ref myKills);
	    }
        else
        {
	        syncMovement = (Vector2)stream.ReceiveNext();     
			myAnimator.SetFloat("Horizontal",syncMovement.x);
			myAnimator.SetFloat("Vertical",syncMovement.y);

			CurrentWeaponID = (int)stream.ReceiveNext();
			myHealth = (float)stream.ReceiveNext();
            myKills = (int)stream.ReceiveNext();
	    }
    }

    [PunRPC]
    void UpdateNewlyConnectedPlayer(Vector3 Pos,float Hp, int Kills)
    {
        transform.position = Pos;
        myHealth = Hp;
        myKills = Kills;

        if (isNetLocal)
        {
            GAMEmanager.LocalPlayer.myHealth = Hp;
        }
    }
    
    /// <summary>
    /// When a player joins, each client's own avatar sends its position, health and kills to that
    /// player only.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (isNetLocal)
        {
            myPhotonview.RPC("UpdateNewlyConnectedPlayer", player, transform.position,myHealth,myKills);
        }
    }
}
