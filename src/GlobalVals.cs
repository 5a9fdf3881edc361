using UnityEngine;
using System.Collections.Generic;

public static class GlobalVals
{
	public static LayerMask MaskPlayers;
	public static float game_lookSensitivity;
	public static float game_musicVolume = 1;
	public static GameState currentGameState;
	public static GameObject LoadScreenOBJ_active;
	public static GraphicsMode game_graphicMode;
	public static int Stat_TotalMPKills;
	public static bool GotoRoster;
	public static Transform CamTrans;
	public static bool ManuallyChoseWeapon;
	public static List<aimAssist_target> aimAssist_potentialTargets = new List<aimAssist_target>();
	public static Vector2 leftFingerInput;
	public static Vector2 rightFingerInput;
	public static bool[] GetTouch;
	public static bool[] GetTouchDown;
	public static bool DEBUG_CONTROLS;
	public static float AimAssistCutdown = 1;
}
