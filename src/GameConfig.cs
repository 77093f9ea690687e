/*
 * Supplies the save file paths under Application.persistentDataPath and the colour pair for a
 * tile's number. FindTileColorPair picks the pair by counting how many doublings from 1 fit under
 * the number.
 */
using UnityEngine;

public class GameConfig : Singleton<GameConfig> {
	// Index 0 is the stone tile, then 1, 2, 4, 8 ... Larger numbers take the last pair.
	static readonly TileColorPair[] tileColorPairs = {
		new TileColorPair(new Color(90/255.0f, 84/255.0f, 78/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(238/255.0f, 228/255.0f, 218/255.0f, 1.0f), "776e65ff"),
		new TileColorPair(new Color(238/255.0f, 228/255.0f, 218/255.0f, 1.0f), "776e65ff"),
		new TileColorPair(new Color(237/255.0f, 224/255.0f, 200/255.0f, 1.0f), "776e65ff"),
		new TileColorPair(new Color(242/255.0f, 177/255.0f, 121/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(245/255.0f, 149/255.0f, 99/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(246/255.0f, 124/255.0f, 95/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(246/255.0f, 94/255.0f, 59/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(237/255.0f, 207/255.0f, 114/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(237/255.0f, 204/255.0f, 97/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(237/255.0f, 200/255.0f, 80/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(237/255.0f, 197/255.0f, 63/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(237/255.0f, 194/255.0f, 46/255.0f, 1.0f), "f9f6f2ff"),
		new TileColorPair(new Color(60/255.0f, 58/255.0f, 50/255.0f, 1.0f), "f9f6f2ff"),
	};

	public string saveDataFileName {
		get { return Application.persistentDataPath + "/history.dat"; }
	}

	public string userDataFileName {
		get { return Application.persistentDataPath + "/userdata.dat"; }
	}

	public TileColorPair FindTileColorPair(int number)
	{
		int index = 0;
		// Each n = 1, 2, 4, ... that is not above number adds one: 0 gives index 0 (stone), 1
		// gives 1, 8 gives 4, and 3 gives 2, the same as 2. From 4096 on, the index stops at 13,
		// the last pair.
		for(int n = 1; n <= number && index < tileColorPairs.Length - 1; n *= 2)
			++index;
		return tileColorPairs[index];
	}
}
