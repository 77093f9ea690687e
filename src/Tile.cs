/*
 * One board tile, holding its grid cell, number and merge flags. MergeTileTarget adds the target's
 * number into the base tile, marks both as merging and moves the target's cell onto the base.
 * UpdatePosition then tweens each tile to its cell. When the move ends, the base tile redraws,
 * pulses and reports to GameManager for scoring, and the absorbed tile asks GameManager to remove
 * it. Explode and GameOverTile are separate color fades for hammer and game-over effects.
 */
using System;
using UnityEngine;

public class Tile : MonoBehaviour
{
	int	x;
	int	y;
	int	number;
	bool	bMerge;
	/// <summary>
	/// True only on the tile that survives a merge; the absorbed tile has bMerge set without this
	/// flag.
	/// </summary>
	bool	bMergeBaseTile;
	public UILabel tileLabel;
	Color resultTileColor;
	Color explodeTileColor;
	string resultNumberColor;
	bool bBonusEnable;

	public int tileX	{
		get { return x; }
	}

	public int tileY	{
		get { return y; }
	}

	public int tileNumber {
		get { return number; }
	}

	public bool IsMerged {
		get { return bMerge; }
	}

	public void setIsMerge(bool _bMerge) {
		bMerge = _bMerge;
	}
	
	public bool IsMergeBaseTile {
		get{ return bMergeBaseTile; }
	}

	public bool IsBonusEnable{
		get{ return bBonusEnable; }
	}

	// Use this for initialization
	void Awake()
	{
		resultNumberColor = "e9e6e2ff";
		resultTileColor = new Color(120/255.0f, 120/255.0f, 120/255.0f, 1.0f);
		explodeTileColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);
		ClearData();
	}

	public void setPosition(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public void UpdatePosition()
	{
		Vector3 pos = this.transform.localPosition;
		int width = GetComponent<UISprite>().width;
		
		// Matches the board layout: a 25-unit margin, 10-unit gaps, and half a width to reach the
		// cell centre.
		float fx = 25 + x * 10 + x * width + width * 0.5f;
		float fy = 25 + y * 10 + y * width + width * 0.5f;
		float t = 0.1f;
		
		TweenPosition tp = TweenPosition.Begin(this.gameObject, t, new Vector3(fx, fy, pos.z));
		tp.AddOnFinished(new EventDelegate(this, "UpdatePositionEnded"));
		
		// The absorbed tile's label fades while it slides under the base tile.
		if(bMerge && !bMergeBaseTile) {
			TweenAlpha.Begin(tileLabel.gameObject, t, 0.0f);
		}
	}
	
	void UpdatePositionEnded()
	{
		if(bMerge)
		{
			if(bMergeBaseTile)
			{
				bMerge = false;
				bMergeBaseTile = false;
				UpdateTileLayout();
				
				// A brief pulse to 110% size; UpdateOriginScale returns it to normal once it
				// finishes.
				TweenScale ts = TweenScale.Begin(this.gameObject, 0.01f, new Vector3(1.10f, 1.10f, 1.0f));
				ts.AddOnFinished(new EventDelegate(this, "UpdateOriginScale"));
				GameManager.Instance.AddGetScoreAtTile(this);
			}
			else
			{
				bMerge = false;
				bMergeBaseTile = false;
				GameManager.Instance.RemoveTile(this);	
			}
		}
		else
		{
			bMerge = false;
			bMergeBaseTile = false;
		}
	}
	
	void UpdateOriginScale()
	{
		TweenScale.Begin(this.gameObject, 0.01f, new Vector3(1.0f, 1.0f, 1.0f));
	}

	public bool MergeTileTarget(Tile targetTile)
	{
		// Only equal numbers merge, so the base doubles: 8 + 8 gives 16.
		if(number != targetTile.tileNumber)
			return false;

		bMerge = true;
		bMergeBaseTile = true;
		number += targetTile.tileNumber;
		targetTile.setIsMerge(true);
		// The target moves into the base cell and is removed after its slide, in
		// UpdatePositionEnded.
		targetTile.setPosition(x, y);
		return true;
	}

	public void GameResultTile()
	{
		if(number == 0)
			bBonusEnable = false;
		else
			bBonusEnable = true;
	}

	public void SetNumber(int number)
	{
		this.number = number;
		UpdateTileLayout();
	}

	public void Initialize(eGAME_TYPE eGameType, eFUNNY_TYPE eFunnyType)
	{
		ClearData();
		if(eFunnyType == eFUNNY_TYPE.FUNNY_FROM_NUMBER_1)
		{
			// Random.Range with ints excludes the top value, so rand is 0 to 9999. Under FROM +1,
			// this gives 1 at 10%, 2 at 80% and 4 at 10%; otherwise 2 at 90% and 4 at 10%.
			int rand = UnityEngine.Random.Range(0,10000);
			if(rand < 1000)
				rand = 0;
			else if(rand < 9000)
				rand = 1;
			else 
				rand = 2;

			number = (int)Mathf.Pow(2, rand);
		}
		else
		{		
			int rand = UnityEngine.Random.Range(0,10000);
			if (rand < 9000)
				rand = 1;
			else
				rand = 2;
			number = (int)Mathf.Pow(2, rand);
		}
		UpdateTileLayout();
	}

	public void SetZeroNumber()
	{
		number = 0;
		UpdateTileLayout();
	}

	void UpdateTileLayout()
	{
		TileColorPair pair = Singleton<GameConfig>.Instance.FindTileColorPair(this.tileNumber);
		UIWidget uw = gameObject.GetComponent<UIWidget>();
		uw.color = pair.bgColor;
		
		if(this.tileNumber == 0)
		{
			// A zero tile shows its background color with no label.
			tileLabel.text = string.Empty;
			  	
		}
		else
		{
			// The text is wrapped in an NGUI color tag taken from the number's color pair.
			tileLabel.text = string.Format("[{0}]{1}", pair.textColor, this.tileNumber);
		}
		
	}

	public void AppearTween()
	{
		// The tile starts at zero scale and grows to full size after a 0.1 s delay.
		this.transform.localScale = Vector3.zero;
		TweenScale tscale = TweenScale.Begin(this.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f));
		tscale.delay = 0.1f;

		TweenAlpha tAlpha = TweenAlpha.Begin(tileLabel.gameObject, 0.05f, 1);
		tAlpha.delay = 0.1f;
	}

	public void TileSize(int width, int height)
	{
		UISprite us = gameObject.GetComponent<UISprite>();
		us.SetDimensions( width , height );
		BoxCollider2D bx = gameObject.GetComponent<BoxCollider2D>();
		if(bx != null)
		{
			bx.size = new Vector2(width, height);
		}

	}

	public void ClearData()
	{
		bMerge = false;
		bMergeBaseTile = false;
		number = 0;
		x = 0;
		y = 0;
		bBonusEnable = false;

		// Makes the label fully opaque again, in case it was faded during a merge.
		TweenAlpha.Begin(tileLabel.gameObject, 0, 1);
	}

	System.Action<Tile>	_explode_callback;

	public bool IsEnableExplode()
	{
		return number != 0;
	}

	public void Explode(System.Action<Tile> cb)
	{
		if( !IsEnableExplode() )
			return;

		_explode_callback = cb;

		// Fades the tile's color to zero alpha. When the fade ends, NGUI calls cbExplode by name
		// on this object.
		TweenColor tc = TweenColor.Begin(gameObject, 0.1f, explodeTileColor);
		tc.callWhenFinished = "cbExplode";
		tc.eventReceiver = gameObject;
		tc.PlayForward();
	}

	void cbExplode(UITweener tw)
	{
		tw.eventReceiver = null;
		// Clears the by-name hook on the tweener once the fade has finished.
		tw.callWhenFinished = string.Empty;

		if(_explode_callback != null)
		{
			_explode_callback(this);
		}		
	}

	public void GameOverTile()
	{
		// Only tiles with a number are greyed and relabelled; empty cells keep their look.
		if(number > 0)
		{
			TweenColor tc = TweenColor.Begin(gameObject, 0.2f, resultTileColor);
			tc.PlayForward();
			tileLabel.text = string.Format("[{0}]{1}", resultNumberColor, this.tileNumber);
		}
	}

}
