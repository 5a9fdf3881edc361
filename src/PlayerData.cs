[System.Serializable]
public class PlayerData
{
	public int Coins;
	public bool[] UnlockedMaps = new bool[] { true };
	public int StartWeapon = (int)WeaponType.Pistol;
}
