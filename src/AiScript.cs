/*
 * Drives a computer-controlled shooter character in a Unity match, on top of the CharacterScript
 * base it inherits from. Start removes network components when offline, attaches the weapon
 * holder, switches off ragdoll colliders and adds an aim assist helper; GetRespawn then places the
 * bot and starts customUpdate. customUpdate waits for GAME_PLAYING and then launches the
 * weaponUpdate and objectiveUpdate loops beside itself. It picks a state from health and ammo and
 * steers animation, weaponUpdate fires bursts while the sight ray meets a Player or AI layer and
 * picks targets, and objectiveUpdate turns the state into pickup or map-point destinations. The
 * loops share currentTarget, CanSeeTarget, currentDestination and AttackTime; on death
 * customUpdate credits the kill and respawns, while OnGameOver sets MatchOver so every loop ends
 * without a death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AiScript : CharacterScript
{
    /// <summary>
    /// Written each frame by customUpdate and read by objectiveUpdate to choose which kind of
    /// pickup to look for.
    /// </summary>
    public BotState currentState;

    public float DistanceToTarget;
    public GameObject WeapHolder;

    Vector3 TargetPosition;
    /// <summary>
    /// Seconds of sight: grows while SightHit meets a Player or AI layer and shrinks otherwise; a
    /// negative value makes weaponUpdate look for a new target, and GetNewTarget resets it to 0.
    /// </summary>
    public float CanSeeTarget;

    GameObject GotoItem;
    float InteractionsCheckThreshold;
    itemOfInterest currentDestination;
    /// <summary>
    /// Time before which Grab_Objective won't re-plan on arrival; GetBestOffensivePoint sets it 5
    /// or 10 s ahead.
    /// </summary>
    float PointChangeThreshold = 0;
    /// <summary>
    /// Next time customUpdate re-runs GetHighestPriorityWeapon, kept 5 s apart.
    /// </summary>
    float WeaponChangeThreshold = 0;
    bool isStrafing;

    /// <summary>
    /// Position at the end of the previous frame, written in LateUpdate and used by customUpdate to
    /// get the strafe direction.
    /// </summary>
    Vector3 LastPosition;
    public RaycastHit SightHit;
    public Color debug_pos_color;
    GameObject AimAssistObject;

    private bool MatchOver = false;
    public float myAttackRange = 20;
	/// <summary>
	/// Lower bound for scanRange, so short-range weapons still scan at least 20 units.
	/// </summary>
	float minAttackRange = 20;
    public float scanRange;
    public Vector2 AttackDelayRange = new Vector2(2, 3);
    public Vector2 AttackDurationRange = new Vector2(2, 3);
    /// <summary>
    /// End time of the current burst; while it lies ahead customUpdate keeps the bot strafing and
    /// facing its target, and 0 means no burst.
    /// </summary>
    float AttackTime = 0;
    /// <summary>
    /// Earliest time objectiveUpdate may pick a new offensive point while hunting, set 2 s ahead.
    /// </summary>
    float toTargetThreshold;



    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
		// Outside a Photon room the network components are removed, so the bot runs purely
		// locally.
		if (!PhotonNetwork.inRoom)
		{
			Destroy(GetComponent<netScript_avatar>());
			Destroy(GetComponent<PlayerSyncSerialization>());
			Destroy(GetComponent<PhotonView>());
		}

		// Outside GAME_PLAYING the script disables itself and returns before init, the weapon
		// holder and GetRespawn, so no loop is started for this bot.
		if (GlobalVals.currentGameState != GameState.GAME_PLAYING) {
			enabled = false; return;
		}
		// KingOfCards bots respawn after 2 s; all others use the game-wide delay.
		if (my_Ability == Abilities.KingOfCards) {
			respawnTime = 2;
		} else {
			respawnTime = GameManager.respawnDelay;
		}

		// Example: my_speedBonus 2 gives 0.8 + 0.2 = 1.0, normal animation speed.
		myAnimator.speed = 0.8f + my_speedBonus * 0.1f;

		// Set thinking color
		debug_pos_color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 1);

		init ();

		GAMEmanager.AllBOTS.Add(this);

        // ADD WEAPON TO BOT
        Transform[] myBodyParts = GetComponentsInChildren<Transform>();
        // Every child Transform named RightHand gets its own copy of the WeapHolder prefab, and
        // WEAPmanager ends up pointing at the last copy created.
        for (int i = 0; i < myBodyParts.Length; i++)
        {
            if (myBodyParts[i].name == "RightHand")
            {
                GameObject hold = (GameObject)Instantiate(WeapHolder, Vector3.zero, Quaternion.identity);
                hold.transform.parent = myBodyParts[i];
                // The copy takes the prefab's own local position, rotation and scale, so the
                // prefab's transform sets the offset in the hand.
                hold.transform.localPosition = WeapHolder.transform.localPosition;
                hold.transform.localRotation = WeapHolder.transform.localRotation;
                hold.transform.localScale = WeapHolder.transform.localScale;
                WEAPmanager = hold.GetComponent<WeaponHolder>();
                WEAPmanager.AIscript = this;


            }
        }

        // Disable all the Ragdoll Colliders
		Rigidbody[] RagdollPhysics = GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < RagdollPhysics.Length; i++) {
			// Only kinematic bodies have their collider switched off; non-kinematic ones keep
			// theirs.
			if (RagdollPhysics[i].isKinematic)
            {
                RagdollPhysics[i].GetComponent<Collider>().enabled = false;
            }
		}

        // The helper follows the bot as a child and carries the bot's name; GetRespawn shows it
        // and the death sequence hides it.
        AimAssistObject = (GameObject)Instantiate(GAMEmanager.AimAssistHelper_Normal, myTrans.position, Quaternion.identity);
        AimAssistObject.transform.parent = myTrans;
        AimAssistObject.name = myName;



        GetRespawn();
        // With the default (2,3) ranges, case 1 gives pauses of 1.5–2.25 s and bursts of 3–4.5 s,
        // and HEAVY gives pauses of 1–1.5 s and bursts of 4–6 s; any other value keeps the
        // defaults.
        switch(ModeManager.currentGameMode.Difficulty)
        {
            case 1:
                AttackDelayRange *= 0.75f;
                AttackDurationRange *= 1.5f;
                break;
            case Diff.HEAVY:
                AttackDelayRange *= 0.5f;
                AttackDurationRange *= 2.0f;
                break;
        }


    }

    /// <summary>
    /// Resets the bot for a new life: Start calls it for the first spawn and customUpdate after
    /// each death, once respawnTime has passed.
    /// </summary>
    void GetRespawn()
    {
        // With no bonus health is exactly 50, just above the Retreating threshold in customUpdate.
        myHealth = 50 + my_healthBonus * 10;

        // Enable GameObjects
        AimAssistObject.SetActive(true);

        //Re-Enable Renderers on body
        for (int i = 0; i < myRenderers.Length; i++)
        {
            myRenderers[i].enabled = true;
        }

        // Get Position
        myNavAgent.enabled = false;
        // The NavMeshAgent is off while the transform is moved and turned on again after, at a
        // random spawn spot with up to 1 unit of jitter on x and z.
        Transform mySpawnPos = GameManager.SpawnSpots[Random.Range(0, GameManager.SpawnSpots.Length)].transform;
        myTrans.position = mySpawnPos.position + (new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f)));
        myTrans.rotation = mySpawnPos.rotation;
        myNavAgent.enabled = true;

        // Re-Enable Collider
        GetComponent<Collider>().enabled = true;

        // Re-Start all coroutines; a weapon loop still in its pause from before the death ends here.
        StopCoroutine("weaponUpdate");
        StartCoroutine("customUpdate");
        WEAPmanager.OnSpawned();
        myAnimator.Play("NoTarget");
    }





    // --------------------------------------------------------------- OTHER


    /*
     * For changing Bot Priority, allows bot to hightest weapon possible 
     */
    void GetHighestPriorityWeapon()
    {

        // The weapon left behind lets go of its trigger; the burst presses the chosen one.
        currentWeapon.TriggerPressed = false;
        // Only weapons with ammo and a Priority above 0 can win, and on equal priority the earlier
        // index is kept.
        int highest = 0;
        WeaponScript highest_wep = null;
        // Index 0 is the default weapon: it is never ranked here and serves only as the fallback.
        // Example: slot 1 priority 3 with ammo and slot 2 priority 5 with an empty clip picks slot
        // 1.
        for (int i = 1; i < WEAPmanager.Weapons.Length; i++)
        {
            if (WEAPmanager.Weapons[i].ammoClip > 0 && WEAPmanager.Weapons[i].Priority > highest)
            {
                highest = WEAPmanager.Weapons[i].Priority;
                highest_wep = WEAPmanager.Weapons[i];
            }
            WEAPmanager.Weapons[i].gameObject.SetActive(false);
        }
        if (highest == 0)
        {
            // All weapons have no ammo - default weapon will be ued
            currentWeapon = WEAPmanager.Weapons[0];
        }
        else if (highest_wep != null)
        {
            currentWeapon = highest_wep;
        }

        // The chosen weapon is shown again, even if the loop just hid it.
        currentWeapon.gameObject.SetActive(true);
    }

    void GetBestWeapon()
    {
    }

    itemOfInterest Grab_Objective(pickupType Type)
    {
        // find active items of the given type, returns the last one found.
        int objects_found = 0;
        itemOfInterest found_object = null;

        // Matches come in OverlapSphere order (radius 50, potential-target mask), so the returned
        // item is not necessarily the nearest.
        Collider[] itemsFound = Physics.OverlapSphere(myTrans.position, 50.0f, GAMEmanager.Mask_AI_potentialTargets);
        if (itemsFound.Length > 0)
        {
            for (int i = 0; i < itemsFound.Length; i++)
            {
                if (itemsFound[i].CompareTag("ITEM"))
                {
                    itemOfInterest Obj = itemsFound[i].GetComponent<itemOfInterest>();
                    if (Obj.Class == Type && Obj.Active)
                    {
                        found_object = Obj;
                        objects_found++;
                    }
                }

            }
        }

        // A new roaming point is chosen when nothing matched, the agent is within 0.1 of its
        // destination and PointChangeThreshold has passed, or when the tracked destination pickup
        // has gone inactive.
        if ((objects_found == 0 && Vector3.Distance(myTrans.position, myNavAgent.destination) < 0.1f && Time.time > PointChangeThreshold) || (currentDestination != null && !currentDestination.Active))
        {
            GetBestOffensivePoint();
        }
        return found_object;
    }

    void GetBestOffensivePoint()
    {
        // Random.Range(0,4) on ints yields 0 to 3, so one time in four the bot heads for the
        // nearest defence point and holds it 5 s; otherwise a random point is held 10 s.
        if (Random.Range(0, 4) < 1)
        {
            PointChangeThreshold = Time.time + 5.0f;
            // Find Objectives
            float lastDistance = 9999;
            for (int i = 0; i < GameManager.MapDefencePoints.Count; i++)
            {
                float Dist = Vector3.Distance(myTrans.position, GameManager.MapDefencePoints[i].myTrans.position);
                // Points under 1 unit away are skipped so the bot doesn't choose the point it
                // stands on. Example: points at 0.5, 12 and 30 units pick the one at 12.
                if (Dist < 1)
                {
                    continue;
                }
                if (Dist < lastDistance)
                {
                    myNavAgent.destination = GameManager.MapDefencePoints[i].myTrans.position;
                    lastDistance = Dist;
                }
            }
        }
        else
        {
            PointChangeThreshold = Time.time + 10.0f;
            myNavAgent.destination = GameManager.MapDefencePoints[Random.Range(0, GameManager.MapDefencePoints.Count)].myTrans.position;
        }
    }


    // --------------------------------------------------------------- COROUTINES

    // Fix for all weapons being auto instead of manual
    IEnumerator weaponUpdate()
    {
        while (myHealth > 0 && !MatchOver)
        {
            // Example with mySpeed 4 and bonus 2: a Gunslinger holding a pistol gets 4*1.5+1 = 7,
            // any other bot 4*0.5+1 = 3.
            if (my_Ability == Abilities.Gunslinger && currentWeapon.Type == WeaponType.Pistol)
            {
                myNavAgent.speed = mySpeed * 1.5f + my_speedBonus * 0.5f;
            }
            else
            {
                myNavAgent.speed = mySpeed * 0.5f + my_speedBonus * 0.5f;
            }

            // do great while on a target to target move.
            myAttackRange = currentWeapon.ShotRange;

            // A ShotRange of 8 gives a scanRange of 20; 50 gives 50.
            scanRange = Mathf.Clamp(myAttackRange, minAttackRange, 999);

            // check Bot & Player
            if (SightHit.collider != null)
            {
                GameObject ColObj = SightHit.collider.gameObject;
                if (LayerMask.LayerToName(ColObj.layer) == "Player" || LayerMask.LayerToName(ColObj.layer) == "AI")
                {
                    if (CanSeeTarget < 0) CanSeeTarget = 0;
                    CanSeeTarget += Time.deltaTime;

                    // The burst loop below yields each frame, so the rest of this loop, including
                    // the target recheck, waits until the burst and the following pause from
                    // AttackDelayRange are over.
                    AttackTime = Time.time + Random.Range(AttackDurationRange.x, AttackDurationRange.y);

                    // The trigger is held every frame for the burst length. The burst stops early
                    // on death or loss of sight; a sight check that meets anything else lowers
                    // CanSeeTarget here too.
                    while (Time.time < AttackTime)
                    {
                        if (SightHit.collider != null && LayerMask.LayerToName(SightHit.collider.gameObject.layer) != "Player" && LayerMask.LayerToName(SightHit.collider.gameObject.layer) != "AI") CanSeeTarget -= Time.deltaTime;
                        if (myHealth <= 0 || CanSeeTarget <= 0) break;
                        currentWeapon.TriggerPressed = true;
                        yield return null;
                    }
                    AttackTime = 0;
                    currentWeapon.TriggerPressed = false;
                    yield return new WaitForSeconds(Random.Range(AttackDelayRange.x, AttackDelayRange.y));

                    // An emptied clip after the pause switches weapon at once instead of waiting
                    // for customUpdate's 5 s check.
                    if (currentWeapon.ammoClip <= 0)
                    {
                        GetHighestPriorityWeapon();
                    }
                }
                else
                {
                    CanSeeTarget -= Time.deltaTime;
                }
            }

            // Recheck Target
     	    if (currentTarget == null || (currentTarget != null && currentTarget.myHealth <= 0 || CanSeeTarget < 0))
            {
                // A missing, dead or lost target (CanSeeTarget below 0) starts GetNewTarget as a
                // separate coroutine alongside this loop.
                StartCoroutine(GetNewTarget());
            }
            yield return null;
        }
    }

    IEnumerator GetNewTarget()
    {
        // Picks the nearest living entry of AllPlayers other than this bot; with none,
        // currentTarget stays null and no move is started.
        currentTarget = null;
        float LastDist = 9999;
        for (int i = 0; i < GAMEmanager.AllPlayers.Count; i++)
        {
            if (GAMEmanager.AllPlayers[i].myTrans == myTrans || GAMEmanager.AllPlayers[i].myHealth <= 0)
            {
                continue;
            }
            float Dist = Vector3.Distance(GAMEmanager.AllPlayers[i].myTrans.position, myTrans.position);
            if (Dist < LastDist)
            {
                currentTarget = GAMEmanager.AllPlayers[i];
                LastDist = Dist;
            }
        }
        yield return null;
        if (currentTarget != null) StartCoroutine(GotoBestOffensivePos(true));
        CanSeeTarget = 0;
    }

    IEnumerator GotoBestOffensivePos(bool ForceUpdate)
    {
        // Starting at the target's own position forces at least one pass; each frame a point
        // within ±3 on the target's local x and z is tried until one lies 3 or more units from
        // where the target is now.
        Vector3 newPos = currentTarget.myTrans.position;
        while (Vector3.Distance(newPos, currentTarget.myTrans.position) < 3.0f)
        {
            newPos = currentTarget.myTrans.TransformPoint(new Vector3(Random.Range(-3f, 3f), 0, Random.Range(-3f, 3f)));
            yield return null;
        }
        TargetPosition = newPos;
        myNavAgent.SetDestination(TargetPosition);
    }


    IEnumerator objectiveUpdate()
    {
        while (myHealth > 0 && !MatchOver)
        {
            // Set Destination
            if (currentState == BotState.Retreating)
            {
                // Retreating bots look for health first and fall back to weapons; Preparing bots,
                // or any bot with CanSeeTarget at or below 0, do the reverse. Each Grab_Objective
                // call may also re-plan the roaming point.
                currentDestination = Grab_Objective(pickupType.Health);
                if (currentDestination == null)
                {
                    currentDestination = Grab_Objective(pickupType.Weapon);
                }
            }
            else if (currentState == BotState.Preparing || CanSeeTarget <= 0)
            {
                currentDestination = Grab_Objective(pickupType.Weapon);
                if (currentDestination == null)
                {
                    currentDestination = Grab_Objective(pickupType.Health);
                }
            }
            else if (currentTarget && Time.time > toTargetThreshold)
            {
                // reset for a better spot
                GetBestOffensivePoint();
                // A hunting bot that sees its target moves to a fresh offensive point at most
                // every 2 s.
                toTargetThreshold = Time.time + 2.0f;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }


    IEnumerator customUpdate()
    {
        // Waiting for the end of the frame lets Start finish, including the difficulty scaling
        // after GetRespawn, before the loops begin.
        yield return new WaitForEndOfFrame();
        while (GlobalVals.currentGameState != GameState.GAME_PLAYING) { yield return null; }

        // Start Coroutines & Start Movement
        StartCoroutine("weaponUpdate");
        StartCoroutine("objectiveUpdate");

        // The weapon and objective loops, and this first pickup search, start only once the match
        // is GAME_PLAYING. This also applies after each respawn.
        currentDestination = Grab_Objective(pickupType.Weapon);

        while (myHealth > 0 && !MatchOver)
        {

            // Update Bot Distance
            if (currentTarget != null)
            {
                DistanceToTarget = Vector3.Distance(myTrans.position, currentTarget.myTrans.position);
            }

            // Update Current Desiion
            if (myHealth < 50)
            {
                // Health below 50 means Retreating; otherwise more than 30% of the default clip
                // means Hunting, else Preparing. Example: defaultClipSize 30 gives 9, so 10 rounds
                // hunt and 9 prepare.
                currentState = BotState.Retreating;
            }
            else if (currentWeapon.ammoClip > (currentWeapon.defaultClipSize * 0.3f))
            {
                currentState = BotState.Hunting;
            }
            else
            {
                currentState = BotState.Preparing;
            }

            if (currentDestination != null && currentDestination.Active)
            {
                // An active destination pickup overrides, every frame, the point set by
                // GetBestOffensivePoint or GotoBestOffensivePos.
                myNavAgent.destination = currentDestination.transform.position;
            }

            // Update Horizontal and Vertical velocity
            if (CanSeeTarget > 0 && DistanceToTarget <= myAttackRange)
            {
                // Strafing needs sight and the target within myAttackRange; a running burst
                // (AttackTime ahead) keeps the strafe pose even without them.
                isStrafing = true;
            }
            else
            {
                isStrafing = false;
            }
            if (currentTarget != null && (isStrafing || Time.time < AttackTime))
            {
                myAnimator.SetBool("isStrafing", true);
                // LastPosition is last frame's position, so this vector points back along the
                // movement; negating it gives the movement direction in the bot's local axes for
                // the blend tree.
                Vector3 destRelativePos = myTrans.InverseTransformPoint(LastPosition).normalized;

                myAnimator.SetFloat("Horizontal", -destRelativePos.x);
                myAnimator.SetFloat("Vertical", -destRelativePos.z);



                // Scripted Lazy bots body doesnt turns - if bots pass their target ever

                myNavAgent.updateRotation = false;
                // The bot turns on the flat plane toward the target with a Slerp factor of 25
                // times the frame time, about 0.4 at 60 fps, so the turn completes within a few
                // frames.
                Vector3 vectorToTarget = currentTarget.myTrans.position - myTrans.position;
                vectorToTarget.y = 0;
                myTrans.rotation = Quaternion.Slerp(myTrans.rotation, Quaternion.LookRotation(vectorToTarget), Time.deltaTime * 25);

            }
            else
            {
                myNavAgent.updateRotation = true;
                if (!FakeMultiplayer.Connected)
                {
                    myAnimator.SetBool("isStrafing", false);
                }
                // Vertical stays 1 until the last unit of path, then follows remainingDistance
                // down so the walk blends out on arrival; 0.4 left gives 0.4.
                if (myNavAgent.remainingDistance > 1)
                {
                    myAnimator.SetFloat("Vertical", 1.0f);
                }
                else
                {
                    myAnimator.SetFloat("Vertical", myNavAgent.remainingDistance);
                }
            }
            // Reset Destination
            if (currentDestination != null && !currentDestination.Active)
            {
                currentDestination = null;
            }

            // FOrce check for a new weapon
            if (Time.time > WeaponChangeThreshold)
            {
                WeaponChangeThreshold = Time.time + 5.0f;
                GetHighestPriorityWeapon();
            }

            // Sound Effect
            if (LastHealth != myHealth)
            {
                // Assign new target
                if (LastAttacker != null)
                {
                    // A change in health retargets onto LastAttacker only when the bot has lost
                    // sight or its target is dead; a pain sound plays one time in seven.
                    if (CanSeeTarget < 0 || (currentTarget != null && currentTarget.myHealth <= 0))
                    {
                        currentTarget = LastAttacker;
                    }
                }

				if (Random.Range(0,7) < 1)
				{
                    GetComponent<AudioSource>().clip = sfx_Pain[Random.Range(0, sfx_Pain.Length)];
					GetComponent<AudioSource>().Play();
				}

                // Storing the new health makes this block run once per change rather than every
                // frame.
                LastHealth = myHealth;
            }

            yield return null;
        }
        // A loop ended by the game over is no death: no kill credited, no death sequence, no respawn.
        if (MatchOver) yield break;

        // Do Extra Kills
        if (LastAttacker != null)
        {
            // Reaching the mode's GoalScore starts DoGameOver on the game manager.
            LastAttacker.myKills++;
            if (LastAttacker.myKills >= ModeManager.currentGameMode.GoalScore)
            {
                GAMEmanager.StartCoroutine("DoGameOver");
            }
        }

        StartCoroutine("CreateRagdoll");
        WEAPmanager.OnKilled();
        currentWeapon.Drop();
        AimAssistObject.SetActive(false);
        // Target and sight are cleared so the respawned bot starts without either.
        currentTarget = null;
        CanSeeTarget = 0;
        // Wait until death
        yield return new WaitForSeconds(respawnTime);
        // Bots respawn
        GetRespawn();
    }

    void OnGameOver()
    {
        // Setting MatchOver also ends customUpdate at its next check through the early yield
        // break, so no death sequence follows.
        StopCoroutine("weaponUpdate");
        StopCoroutine("objectiveUpdate");
        myAnimator.speed = 0;
        MatchOver = true;
        myNavAgent.enabled = false;

        enabled = false;
    }
    void LateUpdate()
    {
        LastPosition = myTrans.position;
    }
    void OnTriggerEnter(Collider Col)
    {
        if (Col.CompareTag("ITEM"))
        {
            // The weapon is re-picked right after the item is taken, so a picked-up gun is used
            // without waiting for the 5 s check.
            OnTakeItem(Col);
            GotoItem = null;
            GetHighestPriorityWeapon();
        }
    }
}
