using UnityEngine;

/// <summary>
/// A fired projectile: flies forward and hurts the first fighter its trigger touches.
/// </summary>
public class Projectile : MonoBehaviour {

	public CharacterScript myOwner;
	public Collider myCollider;
	public float speed = 30f;
	public float damage = 50f;
	public float lifeTime = 3f;

	void Start() {
		Destroy(gameObject, lifeTime);
	}

	void Update() {
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	void OnTriggerEnter(Collider Col) {
		CharacterScript victim = Col.GetComponent<CharacterScript>();
		if (victim != null && victim != myOwner)
		{
			// Online only the owner's own copy deals damage, by RPC as the hitscan shot does; the others are for show.
			if (!PhotonNetwork.inRoom)
				victim.takeDamage(myOwner, damage);
			else if (myOwner.isNetLocal)
				victim.myPhotonview.RPC("takeDamage", PhotonTargets.All, damage, myOwner.myNetScript.myPhotonview.viewID);
			Destroy(gameObject);
		}
	}
}
