/// <summary>
/// Values of GameMode.Difficulty.
/// </summary>
public static class Diff
{
	public const int LIGHT = 0;
	public const int HEAVY = 2;
}
