public enum WeaponType
{
	Fist,
	Pistol,
	Magnum,
	Club
}
