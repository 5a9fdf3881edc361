public enum GameType
{
	QUICK_PLAY,
	DeathMatch,
	Monsters
}
