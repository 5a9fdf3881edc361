using UnityEngine;

/// <summary>
/// The dead body spawned by CharacterScript.CreateRagdoll; its renderer is shown a frame later.
/// </summary>
public class RagdollScript : MonoBehaviour {

	public Renderer renderer;
}
