/*
 * Serializable snapshot of one game state: its counters, the mode settings and the list of tiles.
 * The constructor starts with zeroed counters and an empty tile list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HistoryData {
	public int	index;
	public int	score;
	public int	combo;
	public int	step;	
	public int 	number;
	public eGAME_TYPE	game_type;
	public eGRID_TYPE	grid_type;
	public eFUNNY_TYPE	funny_type;
	public List<TileData>	tiles;

	//no data
	public HistoryData()
	{
		tiles = new List<TileData>();
		index = 0;
		score = 0;
		combo = 0;
		step = 0;
		number = 0;
	}
}
