public enum BotState
{
	Hunting,
	Retreating,
	Preparing
}
