using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// The engine stand-in holds the scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game through the example's scene, in a data folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected Game game;

	protected GameTest()
	{
		Directory.CreateDirectory(dataDir);
	}

	protected Game Start()
	{
		game = Game.Start(dataDir);
		return game;
	}

	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
			game.Command(command);
	}

	// Runs the commands and returns what the game printed meanwhile.
	protected string Output(params string[] commands)
	{
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Do(commands);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	protected int TileCount()
	{
		int count = 0;
		foreach (string cell in Game.Grid(game.board))
			if (cell != null)
				count++;
		return count;
	}

	// The names of the open panels, in the scene's order.
	protected string Open()
	{
		return string.Join(" ", game.OpenPanels());
	}

	// A board's rows, top first, as Board takes them: "2 . 4", "#" for the stone.
	protected static string[] Rows(GameObject board)
	{
		string[,] grid = Game.Grid(board);
		int n = grid.GetLength(0);
		var rows = new string[n];
		for (int row = 0; row < n; row++)
		{
			var cells = new string[n];
			for (int x = 0; x < n; x++)
				cells[x] = grid[row, x] ?? ".";
			rows[row] = string.Join(" ", cells);
		}
		return rows;
	}

	// Asserts the game board's rows; "?" is the tile the move spawned, a 2 or a 4.
	protected void AssertBoard(params string[] rows)
	{
		string expected = string.Join(" | ", rows);
		Assert.Contains(string.Join(" | ", Rows(game.board)), new[] { expected.Replace("?", "2"), expected.Replace("?", "4") });
	}

	// A move as the game keeps it: rows top first, "." empty, "#" the stone; its highest number is
	// the game's highest so far.
	protected static HistoryData Board(int score, int combo, params string[] rows)
	{
		var data = new HistoryData { score = score, combo = combo, grid_type = (eGRID_TYPE)rows.Length };
		for (int row = 0; row < rows.Length; row++)
		{
			string[] cells = rows[row].Split(' ');
			for (int x = 0; x < cells.Length; x++)
				if (cells[x] != ".")
				{
					int number = cells[x] == "#" ? 0 : int.Parse(cells[x]);
					data.tiles.Add(new TileData { x = x, y = rows.Length - 1 - row, number = number });
					data.number = Math.Max(data.number, number);
				}
		}
		return data;
	}

	// Saves the moves as the game does when left, with their mode; the next start plays on from the last.
	protected void Save(params HistoryData[] history)
	{
		for (int i = 0; i < history.Length; i++)
			history[i].index = i + 1;
		HistoryData last = history[history.Length - 1];
		SetPrefs("GameMode=" + (int)last.game_type, "GridType=" + (int)last.grid_type);
		Write("history.dat", new List<HistoryData>(history));
	}

	// Saves a full 3x3 board but its bottom row. A left swipe can't move the upper rows, so it
	// moves the bottom row and spawns at the bottom right, under a 16: with no pair left, the game is over.
	protected void SaveLastRow(string bottomRow, int score = 0, int combo = 0)
	{
		Save(Board(score, combo, "2 4 2", "4 2 16", bottomRow));
	}

	protected void SetPrefs(params string[] lines)
	{
		File.AppendAllLines(Path.Combine(dataDir, "PlayerPrefs.txt"), lines);
	}

	protected string[] SavedPrefs()
	{
		return File.ReadAllLines(Path.Combine(dataDir, "PlayerPrefs.txt"));
	}

	protected void SaveStars(int points)
	{
		Write("userdata.dat", new UserData { star_point = points });
	}

	protected int SavedStars()
	{
		return Read<UserData>("userdata.dat").star_point;
	}

	protected void Write(string file, object data)
	{
		using (FileStream stream = File.Create(Path.Combine(dataDir, file)))
			new BinaryFormatter().Serialize(stream, data);
	}

	protected T Read<T>(string file)
	{
		using (FileStream stream = File.OpenRead(Path.Combine(dataDir, file)))
			return (T)new BinaryFormatter().Deserialize(stream);
	}

	public void Dispose()
	{
		Directory.Delete(dataDir, true);
	}
}
