/*
 * Previews earlier board states and lets the player pay points to roll back to one. On each enable
 * it reads the grid size from PlayerPrefs and rebuilds the background cells. It then shows the
 * most recent history entry that GameManager.GetHistoryLastIndex returns. The arrow buttons step
 * history_index between 1 and 10, redrawing tiles only when an entry exists, and apply spends 1 +
 * history_index points. Tiles and cell sprites are pooled: the use lists hold what is on the
 * board, and the recycled lists hold what is parked under tileContainer for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HistoryChoicePanel : MonoBehaviour {
	[SerializeField]
	UISprite	historyBoard;
	[SerializeField]
	GameObject	tileContainer;
	[SerializeField]
	UISprite	historyPanel;
	[SerializeField]
	UILabel		undoTitle;
	[SerializeField]
	UIButton	applyBtn;
	[SerializeField]
	UILabel		starPointCostValue;
	[SerializeField]
	GameObject	startPointContainer;

	[SerializeField]
	GameObject	tilePrefab;
	[SerializeField]
	GameObject	tileCellBGPrefab;
	List<Tile>	useTileList;
	List<Tile>	recycledTileList;
	List<UISprite>	useTileBGList;
	List<UISprite>	recycledTileBGList;
	int TILE_WIDTH;
	eGRID_TYPE	eCurGridType;
	int	TILE_CELL_COUNT;

	/// <summary>
	/// Steps back into history, starting at 1; the arrows keep it within 1 to 10.
	/// </summary>
	int	history_index;

	void Awake()
	{
		TILE_WIDTH = 0;
		TILE_CELL_COUNT = (int)eGRID_TYPE.GRID_4X4;

		useTileList = new List<Tile>();
		recycledTileList = new List<Tile>();
		useTileBGList = new List<UISprite>();
		recycledTileBGList = new List<UISprite>();
	}

	// Use this for initialization
	void Start () {
		InitHistoryPanelData();
		UpdateTileBG();
	}

	void OnEnable()
	{
		InitHistoryPanelData();
		UpdateTileBG();
		RemoveAllHistoryTiles();
		// If there is no entry at index 1, the panel shows "NoHistory" and disables apply, so
		// OnApplyHistoryBack is never reached from an empty history.
		if(UpdateHistoryTiles(history_index))
		{
			UpdateUndoInfo();
			applyBtn.isEnabled = true;
		}
		else
		{
			undoTitle.text = Localization.Get("NoHistory");
			applyBtn.isEnabled = false;
		}
	}

	void InitHistoryPanelData()
	{
		eCurGridType = (eGRID_TYPE)PlayerPrefs.GetInt("GridType", (int)eGRID_TYPE.GRID_4X4);
		TILE_CELL_COUNT = (int)eCurGridType;
		history_index = 1;
	}

	void UpdateTileBG()
	{
		RemoveAllHistoryTileBG();

		int width = historyPanel.width;
		int height = historyPanel.height;
		int rootWidth = width - (180);
		// Leaves a 25-unit margin on each side and 10 units between cells. Example: a panel 700
		// wide gives rootWidth 520; with 4 cells, (520 - (30 + 50)) / 4 = 110 per cell.
		TILE_WIDTH =  (int)Mathf.Ceil((rootWidth - (10 * (TILE_CELL_COUNT - 1) + 50)) / TILE_CELL_COUNT);

		historyBoard.SetDimensions(rootWidth, rootWidth);
		historyBoard.transform.localPosition = new Vector3(-rootWidth * 0.5f, -height/2 + 160, 0);

		//Cell Background
		for(int x =0; x < TILE_CELL_COUNT ; ++x ) {
			for(int y =0; y < TILE_CELL_COUNT ; ++y ){
				UISprite cell_bg = RecycledTileBG();
				cell_bg.SetDimensions(TILE_WIDTH, TILE_WIDTH);

				// Cells are placed from their corner. With TILE_WIDTH 110, column 3 starts at 25 +
				// 30 + 330 = 385 and ends at 495, which keeps the 25 margin inside 520.
				cell_bg.transform.localPosition = new Vector3(25 + x * 10 + (x * TILE_WIDTH), 25 + y * 10 + (y * TILE_WIDTH), 0);
				useTileBGList.Add(cell_bg);
			}
		} 
	}

	void RemoveAllHistoryTileBG()
	{
		// The sprites are copied into a queue first because useTileBGList is changed while the
		// loop drains it.
		Queue<UISprite> queue = new Queue<UISprite>();
		foreach(UISprite _sprite in useTileBGList)
		{
			queue.Enqueue( _sprite );
		}

		while(queue.Count > 0 )
		{
			var cell_bg = queue.Dequeue();
			useTileBGList.Remove(cell_bg);
			Transform tr = cell_bg.transform;
			// Parked items go back under tileContainer at the origin; MarkParentAsChanged lets
			// NGUI pick up the new parent.
			tr.parent = tileContainer.transform;
			tr.localPosition = Vector2.zero;
			NGUITools.MarkParentAsChanged(cell_bg.gameObject);

			recycledTileBGList.Add(cell_bg);
		}
	}

	void RemoveAllHistoryTiles()
	{
		Queue<Tile> queue = new Queue<Tile>();
		foreach(Tile _tile in useTileList)
		{
			queue.Enqueue(_tile);
		}

		while(queue.Count > 0)
		{
			var tile = queue.Dequeue();
			useTileList.Remove(tile);
			Transform tr = tile.transform;
			tr.parent = tileContainer.transform;
			tr.localPosition = Vector2.zero;
			NGUITools.MarkParentAsChanged(tile.gameObject);
			// Clears the tile's number and flags so a reused tile carries nothing over from its
			// last preview.
			tile.ClearData();
			recycledTileList.Add(tile);
		}
	}

	Tile RecycledTile()
	{
		Tile tile = null;
		if(recycledTileList.Count > 0)
		{
			// Takes from the end of the pool. Initialize rolls a random start number, which
			// UpdateHistoryTiles then overwrites with the stored one.
			tile = recycledTileList[recycledTileList.Count-1];
			tile.Initialize(eGAME_TYPE.kGAME_TYPE_CLASSIC, eFUNNY_TYPE.FUNNY_NONE);
			recycledTileList.Remove(tile);
			tile.TileSize(TILE_WIDTH, TILE_WIDTH);
			Transform tr = tile.gameObject.transform;
			tr.parent = historyBoard.gameObject.transform;
			NGUITools.MarkParentAsChanged(tile.gameObject);
			tile.gameObject.transform.localPosition = Vector3.zero;
		}
		else
		{
			// When the pool is empty, a new tile is made as a child of historyBoard and sized to
			// the current TILE_WIDTH.
			GameObject newObject = NGUITools.AddChild(historyBoard.gameObject, tilePrefab);
			if(newObject != null)
			{
				tile = newObject.gameObject.GetComponent<Tile>();
				tile.Initialize( eGAME_TYPE.kGAME_TYPE_CLASSIC, eFUNNY_TYPE.FUNNY_NONE);
				tile.gameObject.transform.localPosition = Vector3.zero;
				tile.TileSize( TILE_WIDTH, TILE_WIDTH );
			}
		}
		return	tile;
	}

	UISprite RecycledTileBG()
	{
		UISprite sprite = null;
		if(recycledTileBGList.Count > 0)
		{
			sprite = recycledTileBGList[recycledTileBGList.Count-1];
			recycledTileBGList.Remove(sprite);
			Transform tr = sprite.transform;
			tr.parent = historyBoard.gameObject.transform;
			NGUITools.MarkParentAsChanged(sprite.gameObject);
			sprite.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject newObject = NGUITools.AddChild(historyBoard.gameObject, tileCellBGPrefab);
			
			sprite = newObject.GetComponent<UISprite>();
			sprite.transform.localPosition = Vector3.zero;
		}

		return	sprite;
	}

	bool UpdateHistoryTiles(int index)
	{
		// A null result means there is no snapshot at that depth. The current tiles stay on screen
		// and the caller keeps its old index.
		var _history = GameManager.Instance.GetHistoryLastIndex(index);
		if(_history == null)
			return	false;

		RemoveAllHistoryTiles();

		TILE_CELL_COUNT = (int)eCurGridType;
		if(TILE_CELL_COUNT < (int)eGRID_TYPE.GRID_3X3)
			TILE_CELL_COUNT = (int)eGRID_TYPE.GRID_3X3;

		for(int i=0; i<_history.tiles.Count; ++i )
		{
			TileData td = _history.tiles[i];
			Tile tile = RecycledTile();
			tile.setPosition(td.x, td.y);
			// Uses the same cell spacing as UpdateTileBG, plus half a tile width. For cell (1,0)
			// with width 110: x = 25 + 110 + 10 + 55 = 200.
			tile.gameObject.transform.localPosition = new Vector3(25 + tile.tileX * TILE_WIDTH + (tile.tileX*10) + TILE_WIDTH * 0.5f, 25 + tile.tileY * TILE_WIDTH + ( tile.tileY*10) + TILE_WIDTH*0.5f , 0);
			tile.SetNumber(td.number);
			useTileList.Add(tile);
			// A stored number of 0 is drawn as an empty tile with no label.
			if(tile.tileNumber == 0)
				tile.SetZeroNumber();
		}
		return	true;
	}

	void UpdateUndoInfo()
	{
		//Undo
		undoTitle.text = string.Format("Undo -{0}", history_index);

		//Star Point  cost
		int needPoints = 1 + history_index;
		// The cost grows with depth: undoing 3 steps costs 4 points.
		starPointCostValue.text = string.Format("[ff0000]{0}", needPoints);
	}

	public void OnLeftArrow()
	{
		int index = history_index - 1;
		if(index < 1 )
			index = 1;
		if(UpdateHistoryTiles(index))
		{
			history_index = index;
			UpdateUndoInfo();
		}
	}

	public void OnRightArrow()
	{
		int index = history_index + 1;
		if(index > 10)
			index = 10;
		if(UpdateHistoryTiles(index))
		{
			history_index = index;
			UpdateUndoInfo();
		}
	}

	public void OnApplyHistoryBack()
	{
		var _history = GameManager.Instance.GetHistoryLastIndex(history_index);
		if(_history == null)
			return;

		int needPoints = 1 + history_index;
		// The history entry is re-fetched here, so the charge is made only when a snapshot exists
		// at the shown depth.
		bool enoughAdPoints = GameManager.Instance.SpentUserAdPoints(needPoints, true);
		if(enoughAdPoints)
		{
			GameManager.Instance.AtHistoryBack(_history);
		}
		else
		{
			Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("LackPoints"), ToastPopup.TOAST_BOX_POS_TYPE.MIDDLE, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_MIDDLE);
		}
	}


	public void OnAdView()
	{
		if(UnityAdsHelper.IsReady())
		{
			UnityAdsHelper.ShowAd("rewardedVideoZone", cbFinishedAdView);
		}
	}

	/// <summary>
	/// Each finished rewarded ad grants one point toward the costs above.
	/// </summary>
	void cbFinishedAdView()
	{
		GameManager.Instance.AddUserAdPoints(1);
	}

}
