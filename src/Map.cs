[System.Serializable]
public class Map
{
	public string Name;
	public string Scene;
	public int Cost;
}
