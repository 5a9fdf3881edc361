// The example's start: Unity's part for the game's scripts. The words are the user's actions;
// saved data goes to the folder given by --data, or GAME_DATA, or ./savedata.
using System;
using System.Collections.Generic;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		List<string> words = new List<string>(args);
		string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.CurrentDirectory, "savedata");
		int option = words.IndexOf("--data");
		if (option >= 0)
		{
			data = words[option + 1];
			words.RemoveRange(option, 2);
		}
		Game.Register(data);
		Play play = new Play(Console.Out);
		play.Show();
		play.Run(words.ToArray());
		return 0;
	}
}
