public enum pickupType
{
	Health,
	Weapon,
	Coins
}
