/*
 * Drives one weapon's firing for a local player, a bot or a networked copy of a remote player.
 * OnEnable starts the customUpdate coroutine. It waits for myOwner, sets the spread and range
 * once, then fires whenever TriggerPressed is set, the owner is alive and the clip is not empty,
 * waiting FireRate seconds after each shot. A player's shot runs OnPlayerWeaponFired and sends an
 * OnFireWeapon RPC so other clients replay it through OnNetWeaponFired; a bot's shot runs
 * OnBOTWeaponFired. Raycast shots share the ShotHitInfo field with CreateImpactEffect and the
 * tracer fields with Update, which draws and shrinks the tracer each frame.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeaponScript : MonoBehaviour {
	public int Priority;
	/// <summary>
	/// For a local owner, only a weapon with this set writes its Type as the owner's network weapon
	/// ID; a non-HUD weapon of a local non-bot owner stops its firing loop instead.
	/// </summary>
	public bool isHUDweap = true;

	//General Attributes
	public WeaponType Type;
	/// <summary>
	/// customUpdate polls each frame until this is not null, and nothing fires before then.
	/// </summary>
	public CharacterScript myOwner;
	public bool CanSnipe;
	private Vector3 defaultPos;
	
	/// <summary>
	/// Rounds left; each shot of a non-Magnum weapon takes one, and the firing loop stops at zero.
	/// Drop passes what is left to the pickup.
	/// </summary>
	public int ammoClip = 32;
	public int defaultClipSize = 128;
	/// <summary>
	/// Base spread; customUpdate turns it into _accuracy once, scaled up for bots by difficulty.
	/// </summary>
	public float Accuracy = 0.1f;
	public float weaponDamage = 10;
	/// <summary>
	/// Seconds the firing loop waits after each shot; halved once for an Engineer owner.
	/// </summary>
	public float FireRate = 0.05f;
	/// <summary>
	/// Seconds between the fire animation and sound and the muzzle flash and bullets of a player's
	/// shot.
	/// </summary>
	public float FireDelay = 0.05f;
	public int ShotRange = 250;
	public float bulletThickness = 0.1f;
	/// <summary>
	/// Each shot casts this many rays or spawns this many projectiles, each with its own random
	/// spread.
	/// </summary>
	public int BulletsPerShot = 1;
	public float fieldOfView = 20;
	public float tracerMoveSpeed = 50;
	public string[] fireAnimName = new string[] {"Fire"};

	public float BulletForce = 1f;

	public bool TriggerPressed;

	public ParticleSystem MyMuzzle;
	public Transform CamTrans;
	private RaycastHit ShotHitInfo;
	public GameObject impactFX_Concrete;
	public GameObject impactFX_Blood;

	public LayerMask potentialObjects;
	 
	//spinners

	public Transform Barrel;
	private float BarrelRotation;

	//Pickup Ref
	public GameObject PickupModel;

	//BULLET TRACER UI

	private Color lineColor;
	public LineRenderer lineRenderer;
	public Vector3 lineStartPos;
	/// <summary>
	/// Moving end of the tracer: set at the muzzle or weapon when a shot hits, then moved toward
	/// lineStartPos by Update until the two meet.
	/// </summary>
	private Vector3 lineEndPos;

	//projectile weapon stuff
	public GameObject Projectile;

	private AudioSource myAudio;
	private Animation myAnim;
	private AnimationState currentAnim;

	/// <summary>
	/// Largest random offset per axis added to a shot direction; stays zero until customUpdate sets
	/// it.
	/// </summary>
	private float _accuracy;

	/// <summary>
	/// Each enable starts a new customUpdate by name, and deactivating the object stops its
	/// coroutines, so the loop rechecks the owner each time the weapon is shown. The rest position
	/// is stored only until the first initialization, so a later pose set by OnSnipe is never saved
	/// as the rest position.
	/// </summary>
	private void OnEnable()
	{
		myAudio = GetComponent<AudioSource>();
		myAnim = GetComponent<Animation>();

		if (!initialized)
        {
            defaultPos = transform.localPosition;
        }
		
		StartCoroutine("customUpdate");
	}

	/// <summary>
	/// Moves the weapon to a fixed scoped pose in local space; unlike OnSnipeCancel it does not
	/// check CanSnipe.
	/// </summary>
	public void OnSnipe()
	{
		transform.localPosition = new Vector3(.039f, -.17f, -.1f);
	}

	public void OnSnipeCancel()
    {
        // defaultPos is only used once customUpdate has initialized, which happens after OnEnable
        // stored it.
        if (!CanSnipe || !initialized)
        {
            return;
        }

        transform.localPosition = defaultPos; 
	}
	
	/// <summary>
	/// Reads ShotHitInfo from the raycast just made, so it must be called right after that raycast.
	/// Hits tagged Blood or Player get blood and anything else gets concrete, both facing along the
	/// surface normal; damage goes through the CharacterScript on the hit transform only when
	/// DealDamage is true.
	/// </summary>
	void CreateImpactEffect(Collider ShotCollider, Boolean DealDamage){
		if(ShotCollider.CompareTag("Blood") || ShotCollider.CompareTag("Player")){
			Instantiate(impactFX_Blood,ShotHitInfo.point,Quaternion.LookRotation(ShotHitInfo.normal));
			if(DealDamage){
				CharacterScript sc = ShotHitInfo.transform.GetComponent<CharacterScript>();
				sc.takeDamage(myOwner, weaponDamage);
			}
		}
		else{
			Instantiate(impactFX_Concrete,ShotHitInfo.point,Quaternion.LookRotation(ShotHitInfo.normal));
		}
	}
	
	public void OnNetWeaponFired()
	{
		// Magnum shots never use up the clip.
		if(Type != WeaponType.Magnum)
			ammoClip--;
			
		myAudio.PlayOneShot(myAudio.clip);
		if(MyMuzzle != null)
			MyMuzzle.Play(true);
			
		// Replays a remote player's shot for its effects only: CreateImpactEffect is called with
		// false, so no damage is dealt here.
		for(int i=0;i<BulletsPerShot;i++)
		{
			// Spread adds an independent random offset in [-_accuracy, _accuracy] to each axis of
			// the owner's forward. customUpdate stops before it sets _accuracy for a remote owner,
			// so it is zero and remote shots fly straight.
			Vector3 ShotDirection = myOwner.myTrans.forward + (new Vector3(Random.Range(-_accuracy,_accuracy),Random.Range(-_accuracy,_accuracy),Random.Range(-_accuracy,_accuracy)));
			
			
			if(Projectile)
			{
				GameObject lastProj;
				Projectile projScript;
				
 				lastProj = (GameObject)Instantiate(Projectile,myOwner.BulletOrigin.position,Quaternion.LookRotation(ShotDirection));
				projScript = lastProj.GetComponent<Projectile>();
				projScript.myOwner = myOwner; 
				
				// Stops the projectile from colliding with the shooter's own collider.
				if(projScript.myCollider != null)
					Physics.IgnoreCollision(projScript.myCollider,myOwner.myCollider);
			}
			else
			{
				Physics.Raycast(myOwner.BulletOrigin.position,ShotDirection,out ShotHitInfo,ShotRange,potentialObjects);
				Collider ShotCollider = ShotHitInfo.collider;
				
				if(ShotCollider != null)
				{
					if(lineRenderer != null)
					{
						lineRenderer.enabled = true;
						lineColor = Color.white;
						
						// Update draws the tracer from these, as for the player's shot.
						lineEndPos = MyMuzzle.transform.position;
						lineStartPos = ShotHitInfo.point;
					}
					CreateImpactEffect(ShotCollider,false); 
				}
			}
		}
	}
	
	/// <summary>
	/// Started by customUpdate for each player shot. The animation and sound begin at once, while
	/// the muzzle flash and bullets follow FireDelay seconds later.
	/// </summary>
	public IEnumerator OnPlayerWeaponFired()
	{
		if(Type != WeaponType.Magnum)
			ammoClip--;

		// Random.Range with ints excludes the upper bound, so the index stays inside fireAnimName,
		// which must hold at least one name.
		currentAnim = myAnim[fireAnimName[Random.Range(0, fireAnimName.Length)]];
		myAnim.CrossFade(currentAnim.name);
		// Rewinds the clip so a shot fired while it is still playing restarts it.
		currentAnim.time = 0;
		
		if(!CanSnipe)
        {
            myAnim.CrossFadeQueued("Idle");
        }
        else if (ControlManager.self.hudObjectSnipe.activeSelf)
        {
            ControlManager.self.anm_snipe.enabled = true;
        }
        else
        {
            myAnim.CrossFadeQueued("Idle");
        }
		
		myAudio.PlayOneShot(myAudio.clip);

		yield return new WaitForSeconds(FireDelay);
		if(MyMuzzle != null)
			MyMuzzle.Play(true);
		
		for (int i = 0; i < BulletsPerShot; i++)
		{
			// Aims along the camera with the spread added to its unit forward vector: with
			// _accuracy 0.13, each axis shifts by at most 0.13.
			Vector3 ShotDirection = CamTrans.forward + new Vector3(Random.Range(-_accuracy, _accuracy), Random.Range(-_accuracy, _accuracy), Random.Range(-_accuracy, _accuracy));

			if (Projectile)
			{
				GameObject lastProj = (GameObject) Instantiate(Projectile, CamTrans.position, Quaternion.LookRotation(ShotDirection));
				Projectile projScript = lastProj.GetComponent<Projectile>();
				projScript.myOwner = myOwner;
				if (projScript.myCollider != null)
				{
					Physics.IgnoreCollision(projScript.myCollider, myOwner.myCollider); 
					// In a room the local player's network avatar collider is ignored as well.
					if(PhotonNetwork.inRoom)
                        Physics.IgnoreCollision(projScript.myCollider, myOwner.myNetScript.myCollider);
                    
                }
			}
			else
			{
				Physics.Raycast(CamTrans.position, ShotDirection, out ShotHitInfo, ShotRange, potentialObjects);
				Collider ShotCollider = ShotHitInfo.collider;
				Debug.Log(ShotCollider);
				if (ShotCollider != null)
				{
					if (lineRenderer != null)
					{
						lineRenderer.enabled = true;
						lineEndPos = transform.position;
						lineStartPos = ShotHitInfo.point;
					}
					// Offline the hit is resolved here with damage. In a room only the local
					// owner's shots count, and only colliders tagged Blood are affected: they take
					// damage through an RPC to all clients carrying the damage and the shooter's
					// view ID.
					if(!PhotonNetwork.inRoom)
						CreateImpactEffect(ShotCollider,true); 
					else
					{
						if(myOwner.isNetLocal)
							if(ShotCollider.CompareTag("Blood"))
							{
								CreateImpactEffect(ShotCollider,false);
								ShotCollider.GetComponent<PhotonView>().RPC("takeDamage",PhotonTargets.All,weaponDamage,myOwner.myNetScript.myPhotonview.viewID);
							}
					}
				}
			}
		}
	}
	
	void OnBOTWeaponFired()
	{
		if(Type != WeaponType.Magnum)
			ammoClip--;
			
		myAudio.PlayOneShot(myAudio.clip);
		if(MyMuzzle != null)
			MyMuzzle.Play(true);
			
		for(int i=0;i<BulletsPerShot;i++)
		{
			// Aims from the bot's origin to the target's origin without normalizing, so the offset
			// shrinks relative to distance. With _accuracy 1.8, a target 20 units away gets at
			// most 1.8 per axis against a length of 20, while at 5 units the same offset bends the
			// shot far more.
			Vector3 ShotDirection = myOwner.currentTarget.BulletOrigin.position - myOwner.BulletOrigin.position + (new Vector3(Random.Range(-_accuracy,_accuracy),Random.Range(-_accuracy,_accuracy),Random.Range(-_accuracy,_accuracy)));
			
			
			if(Projectile)
			{
				GameObject lastProj;
				Projectile projScript;
				
 				lastProj = (GameObject)Instantiate(Projectile,myOwner.BulletOrigin.position,Quaternion.LookRotation(ShotDirection));
				projScript = lastProj.GetComponent<Projectile>();
				projScript.myOwner = myOwner; 
				
				if(projScript.myCollider != null)
					Physics.IgnoreCollision(projScript.myCollider,myOwner.myCollider);
			}
			else
			{
				Physics.Raycast(myOwner.BulletOrigin.position,ShotDirection * 0.5f,out ShotHitInfo,ShotRange,potentialObjects);
				Collider ShotCollider = ShotHitInfo.collider;
				
				if(ShotCollider != null)
				{
					if(lineRenderer != null)
					{
						lineRenderer.enabled = true;
						lineColor = Color.white;
						
						// Update draws the tracer from these, as for the player's shot.
						lineEndPos = MyMuzzle.transform.position;
						lineStartPos = ShotHitInfo.point;
					}
					// Bot hits always deal damage through CreateImpactEffect.
					CreateImpactEffect(ShotCollider,true);
				}
			}
		}
	}
	
	private bool initialized;
	
	/// <summary>
	/// Only local owners get past the first check, and of those only HUD weapons and bots. The
	/// one-time setup below changes fields in place, and the initialized flag keeps those changes
	/// from compounding on later enables.
	/// </summary>
	IEnumerator customUpdate()
	{
        //wait for owner to be assigned
        while (myOwner == null)
        {
            yield return null;
        }
        
		
		if(myOwner.isNetLocal)
		{
			if(isHUDweap)
			{	
				if(myOwner.myNetScript != null)
					myOwner.myNetScript.CurrentWeaponID = (int)Type;
            }
			else if(!myOwner.isBOT)
			{	StopCoroutine("customUpdate");
				yield break; // a stop from inside takes effect only at the next yield
			}
		}
		else
		{	StopCoroutine("customUpdate");
			yield break;
		}

		// A player's scoped weapon starts unscoped each time it is enabled, on the weapon and in
		// the ControlManager HUD.
		if(!myOwner.isBOT && CanSnipe)
		{
            OnSnipeCancel();
            ControlManager.self.OnSnipeCancel();

            if(Application.isMobilePlatform)
                ControlManager.self.processSnipeButton();
		}

		if(!initialized)
		{
            // Bot spread grows with the difficulty multiplier and with a lower accuracy bonus.
            // With Accuracy 0.1, bonus 3 and range 250: easy gives 1.4 + 1 = 2.4 and range 112,
            // normal 0.8 + 1 = 1.8 and range 187, hard 0.2 + 1 = 1.2 with full range.
            if (myOwner.isBOT)
            {
                switch (ModeManager.currentGameMode.Difficulty)
                {
                    case Diff.LIGHT: //easy
                        _accuracy = (Accuracy * 14f) + ((5 - myOwner.my_accuracyBonus) * .5f);
                        ShotRange = (int)(ShotRange * .45f);
                        break;
                    case 1: //normal
                        _accuracy = (Accuracy * 8f) + ((5 - myOwner.my_accuracyBonus) * .5f);
                        ShotRange = (int)(ShotRange * .75f);
                        break;
                    case Diff.HEAVY: //hard
                        _accuracy = (Accuracy * 2f) + ((5 - myOwner.my_accuracyBonus) * .5f);
                        break;
                }
            }
            else
			    _accuracy = Accuracy + (((5 - myOwner.my_accuracyBonus)) * .015f);

			     

			if(myOwner.my_Ability == Abilities.Engineer)
				FireRate *= .5f;

			initialized = true;
		}

		yield return new WaitForSeconds(.2f);
		
		while(true)
		{
			// Checked every frame. After a shot the loop waits FireRate and then one more frame,
			// so the real gap is slightly over FireRate.
			if(TriggerPressed && myOwner.myHealth > 0 && ammoClip > 0)
			{
				if(myOwner.isBOT)
					OnBOTWeaponFired();
				else
				{
					// The other clients replay this shot through OnFireWeapon; damage only comes
					// from the local shot.
					StartCoroutine(OnPlayerWeaponFired());
					if(myOwner.myNetScript != null)
						myOwner.myNetScript.myPhotonview.RPC("OnFireWeapon",PhotonTargets.Others); 
				}
				
				yield return new WaitForSeconds(FireRate);
			}
			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
         
		// Spin ramps toward 15 degrees per frame at 25 per second while the trigger is held,
		// reaching it in 0.6 s, and eases back to 0 at 5 per second, taking 3 s.
		if(Barrel)
		{
			if(TriggerPressed)
				BarrelRotation = Mathf.MoveTowards(BarrelRotation,15,Time.deltaTime * 25f);
			else
				BarrelRotation = Mathf.MoveTowards(BarrelRotation,0,Time.deltaTime * 5f);

			Barrel.eulerAngles -= new Vector3(0,0,BarrelRotation);
		}
	
		if(lineRenderer != null)
		{
			
			// The tracer's end slides toward the hit point at tracerMoveSpeed units per second and
			// is hidden once they meet, so a 50-unit shot at the default speed shows for 1 s.
			if(lineRenderer.enabled)
			{
				lineRenderer.SetPosition(0,lineStartPos);
				lineRenderer.SetPosition(1,lineEndPos);
				
				if(lineEndPos != lineStartPos)
					lineEndPos = Vector3.MoveTowards(lineEndPos,lineStartPos,Time.deltaTime * tracerMoveSpeed);
				else
					lineRenderer.enabled = false;
			}
		}
        // Only players read input here; a bot's TriggerPressed is left unchanged.
        if (myOwner)
        {
            if (!myOwner.isBOT)
            {
                if (GlobalVals.DEBUG_CONTROLS && !Application.isMobilePlatform)
                {
                    TriggerPressed = Input.GetMouseButton(0);
                }
                else
                {
                    TriggerPressed = ControlManager.inputShoot;
                }
            }
        }
	}

	/// <summary>
	/// Leaves a pickup carrying the remaining rounds. An empty weapon or a Magnum leaves nothing,
	/// and the snipe HUD is only cancelled when a pickup is made.
	/// </summary>
	public void Drop()
	{
		if(Type != WeaponType.Magnum && ammoClip > 0)
		{
			GameObject lastModel = (GameObject)Instantiate(PickupModel,transform.position,transform.rotation);
            lastModel.GetComponent<pickupScript>().Amount = ammoClip;
            
			if(CanSnipe)
				ControlManager.self.OnSnipeCancel();		
		}
	}
}
