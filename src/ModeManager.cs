/*
 * Holds the match settings. GameMode bundles the mode type, map, four combatant slots, goal score
 * and difficulty. ModeManager exposes them statically and resets currentGameMode on Awake.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class GameMode 
{
	public GameType type;
	public int SaveReplay;
	public Map map;
	public GameObject[] Combatants = new GameObject[4];
	public int GoalScore = 20;
	public int Difficulty = Diff.HEAVY; //0 = much easier; 1 = easy; 2 = normal;
	public string ConditionMessage = "Get 20 kills to win!";
}
public class ModeManager : MonoBehaviour 
{
	public static ModeManager self;
	public static GameMode currentGameMode;
	public static GameMode customGameMode;

	void Awake()
	{
		self = this;
		currentGameMode = new GameMode();
		currentGameMode.Combatants = new GameObject[4];
	}

	void Update () 
	{
	
	}
}
