public enum Abilities
{
	None,
	KingOfCards,
	Gunslinger,
	MrHeali,
	Leech,
	Jack,
	Engineer
}
