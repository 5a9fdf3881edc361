using UnityEngine;

/// <summary>
/// Marks a place bots care about: a pickup (with a pickupScript on the same object) or, without
/// one, a map defence point.
/// </summary>
public class itemOfInterest : MonoBehaviour {

	public pickupType Class;
	public bool Active = true;
	public Transform myTrans;

	void Awake() {
		myTrans = transform;
	}

	void Start() {
		if (GetComponent<pickupScript>() == null)
			GameManager.MapDefencePoints.Add(this);
	}
}
