public enum GraphicsMode
{
	QUALITY,
	PERFORMANCE
}
