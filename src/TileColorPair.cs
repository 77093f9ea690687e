using UnityEngine;

public class TileColorPair {
	public Color	bgColor;
	// An NGUI colour code such as "776e65ff".
	public string	textColor;

	public TileColorPair(Color bgColor, string textColor)
	{
		this.bgColor = bgColor;
		this.textColor = textColor;
	}
}
