using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in holds the scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game through the example's scene, in a data folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected Game game;

	protected Game Start()
	{
		Directory.CreateDirectory(dataDir);
		game = Game.Start(dataDir);
		return game;
	}

	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
			game.Command(command);
	}

	protected int TileCount()
	{
		int count = 0;
		foreach (string cell in Game.Grid(game.board))
			if (cell != null)
				count++;
		return count;
	}

	public void Dispose()
	{
		Directory.Delete(dataDir, true);
	}
}
