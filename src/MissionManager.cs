public static class MissionManager
{
	public static object currentMission;
	public static bool CompletedSuccessfully;
}
