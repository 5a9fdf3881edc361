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
			victim.takeDamage(myOwner, damage);
			Destroy(gameObject);
		}
	}
}
