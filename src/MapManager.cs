using UnityEngine;

public class MapManager : MonoBehaviour
{
	public static MapManager self;
	public Map[] AllMaps;

	void Awake()
	{
		self = this;
	}
}
