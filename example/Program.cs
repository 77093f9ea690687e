// Starts the game and reads commands, one a line, from standard input until end of input or "quit";
// prints the screen after each. The data folder is GAME_DATA_DIR (default: ./gamedata).
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Game game = Game.Start(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");
		Console.Write(game.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!game.Command(line))
				break;
			Console.Write(game.Screen());
		}
		UnityHost.Shutdown();
	}
}
