using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Starts the program as the example does (its scenes, prefabs and words), with saved data in a new folder.
static class Scene
{
	public static string Folder;

	public static Play Start(params string[] words)
	{
		Folder = Path.Combine(Path.GetTempPath(), "fps-tests-" + Guid.NewGuid().ToString("N"));
		return Restart(words);
	}

	/// <summary>A new start of the program on the same saved data.</summary>
	public static Play Restart(params string[] words)
	{
		Game.Register(Folder);
		Play play = new Play(TextWriter.Null);
		play.Run(words);
		return play;
	}

	/// <summary>Runs frames until the condition holds (ten seconds at most).</summary>
	public static void Until(Func<bool> condition)
	{
		for (int i = 0; i < 500 && !condition(); i++) Engine.RunFrames(1);
	}

	public static AiScript Bot(Abilities ability)
	{
		return GameManager.self.AllBOTS.First(b => b.my_Ability == ability);
	}
}
