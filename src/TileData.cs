using UnityEngine;

[System.Serializable]
public class TileData {
	public int	x;
	public int	y;
	public int	number;

	public TileData()
	{
		// The cell starts at -1, outside any grid index.
		x = -1;
		y = -1;
		number = 0;
	}
}
