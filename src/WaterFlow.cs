/*
 * Scrolls the renderer's main texture each frame, offsetting it by elapsed game time times
 * per-axis speed.
 */
using UnityEngine;

public class WaterFlow : MonoBehaviour {

	public float m_SpeedU = 0.1f;
	public float m_SpeedV = -0.1f;
	void Update () {
		float OffsetU = Time.time * m_SpeedU;
		float OffsetV = Time.time * m_SpeedV;
		if (GetComponent<Renderer>()) {
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(OffsetU,OffsetV);//把偏移量传入_MainTex
		}
	}
} 
