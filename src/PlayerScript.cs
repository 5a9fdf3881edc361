using UnityEngine;
using System.Collections;

/// <summary>
/// The local player (seat 0): moves by the axes or the left finger, takes items, dies, and
/// respawns after GameManager.respawnDelay.
/// </summary>
public class PlayerScript : CharacterScript
{
	public Transform CamTrans;
	public string netAvatarPrefab = "NetPlayer";

	bool isDead;

	IEnumerator Start()
	{
		init();
		GlobalVals.CamTrans = CamTrans;
		for (int i = 0; i < AllWeapons.Length; i++)
		{
			AllWeapons[i].myOwner = this;
			AllWeapons[i].CamTrans = CamTrans;
			AllWeapons[i].gameObject.SetActive(false);
		}
		currentWeapon = AllWeapons[DataManager.CurrentPlayerData.StartWeapon];
		currentWeapon.gameObject.SetActive(true);

		foreach (GameObject go in FindObjectsOfType<GameObject>())
			go.SendMessage("OnPlayerStart", this, SendMessageOptions.DontRequireReceiver);

		// GameManager.initiate gathers the spawn spots, then sets the game playing.
		while (GlobalVals.currentGameState != GameState.GAME_PLAYING)
			yield return null;
		Spawn();

		if (PhotonNetwork.inRoom)
		{
			GameObject avatar = PhotonNetwork.Instantiate(netAvatarPrefab, myTrans.position, myTrans.rotation, 0);
			myNetScript = avatar.GetComponent<netScript_avatar>();
			myNetScript.pScript = this;
		}
	}

	void Spawn()
	{
		Transform spot = GameManager.SpawnSpots[Random.Range(0, GameManager.SpawnSpots.Length)].transform;
		myTrans.position = spot.position;
		myTrans.rotation = spot.rotation;
		myHealth = 100;
		// Online the avatar takes the hits (takeDamage by RPC, which ignores a dead avatar), so it lives again too.
		if (myNetScript != null) myNetScript.myHealth = myHealth;
	}

	void Update()
	{
		if (isDead || GlobalVals.currentGameState != GameState.GAME_PLAYING)
			return;
		if (myHealth <= 0)
		{
			StartCoroutine(Die());
			return;
		}

		Vector2 move;
		if (Application.isMobilePlatform)
			move = GlobalVals.leftFingerInput;
		else
			move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		myTrans.position += myTrans.TransformDirection(new Vector3(move.x, 0, move.y)) * mySpeed * Time.deltaTime;
	}

	IEnumerator Die()
	{
		isDead = true;
		// Online the killer's own client counts the kill (OnRemoteKillConfirmed).
		if (LastAttacker != null && !PhotonNetwork.inRoom)
		{
			LastAttacker.myKills++;
			if (LastAttacker.myKills >= ModeManager.currentGameMode.GoalScore)
				GAMEmanager.StartCoroutine("DoGameOver");
		}
		StartCoroutine("CreateRagdoll");
		currentWeapon.Drop();
		currentWeapon.gameObject.SetActive(false);
		GAMEmanager.UIOBJ_gameState_respawning.SetActive(true);
		GAMEmanager.UIOBJ_gameState_playing.SetActive(false);

		yield return new WaitForSeconds(GameManager.respawnDelay);

		Spawn();
		myCollider.enabled = true;
		for (int i = 0; i < myRenderers.Length; i++)
			myRenderers[i].enabled = true;
		currentWeapon.gameObject.SetActive(true);
		GAMEmanager.UIOBJ_gameState_respawning.SetActive(false);
		GAMEmanager.UIOBJ_gameState_playing.SetActive(true);
		isDead = false;
	}

	void OnTriggerEnter(Collider Col)
	{
		if (Col.CompareTag("ITEM"))
			OnTakeItem(Col);
	}

	void OnGameOver()
	{
		StopAllCoroutines();
		enabled = false;
	}
}
