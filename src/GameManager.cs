/*
 * Runs a sliding-tile number game on a square grid. Swipes on the board slide and merge tiles, new
 * tiles spawn, and score, combo and per-mode records are tracked. A single eGameStatus field gates
 * every input path and every panel toggle. Awake reads settings and records from PlayerPrefs and
 * starts the GPGSMng login. Start loads the user data file, then either rebuilds the last saved
 * board from the history file or starts a fresh game. Each successful move snapshots the board
 * into moveHistory, which is written to disk on pause and used for undo. Tiles, labels and cell
 * backgrounds are pooled in paired use/recycle lists rather than destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine.SocialPlatforms;

/// <summary>
/// Awake overwrites the static Instance with whichever GameManager wakes, so with two in a scene
/// the last one to wake is the one other code reaches.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager Instance = null;

	/// <summary>
	/// Update handles swipes only in PLAYING and tile taps only in HAMMER_CHOICE. Each panel toggle
	/// moves only between PLAYING and its own state. OnApplicationPause compares with "&gt; READY",
	/// so the declared order of these values matters.
	/// </summary>
	public enum eGAME_STATUS : int
	{
		kGAME_STATUS_READY,
		kGAME_STATUS_PLAYING,
		kGAME_STATUS_PAUSE,
		kGAME_STATUS_AD_POPUP,
		kGAME_STATUS_MODE,
		kGAME_STATUS_RESTART,
		kGAME_STATUS_ITEM_CHOICE,
		kGAME_STATUS_HISTORY_CHOICE,
		kGAME_STATUS_HAMMER_CHOICE,
		kGAME_STATUS_GAME_OVER,
		kGAME_STATUS_RESULT,
		kGAME_STATUS_RESULT_COMPLETE,
		kGAME_STATUS_END,
	}

	/// <summary>
	/// The first four values index directionMap, so their order must match the vectors added in
	/// Awake. NONE means no direction has been decided for the current drag, and END means this
	/// drag has already produced a move.
	/// </summary>
	public enum eDIRECTION_TYPE : int
	{
		kDIRECTION_LEFT,
		kDIRECTION_RIGHT,
		kDIRECTION_UP,
		kDIRECTION_DOWN,
		kDIRECTION_NONE,
		kDIRECTION_END
	}

	/// <summary>
	/// The three read-only properties expose the current game, grid and funny type. The values
	/// change only through Awake, LoadHistory, AtHistoryBack and SetModePlay.
	/// </summary>
	public eGAME_TYPE GameType {
		get	{ 
			return eCurGameType;	
		}
	}

	public eGRID_TYPE GridType {
		get { 
			return eCurGridType;
		}
	}

	public eFUNNY_TYPE FunnyType {
		get {
			return eCurFunnyType;
		}
	}
	
	/// <summary>
	/// Holds star_point, the currency that the hammer spends and AddUserAdPoints grants. It is
	/// loaded in Start and written back by SaveUserData.
	/// </summary>
	[SerializeField]
    private UserData userData;
    /// <summary>
    /// The integer value of this enum is used directly as the board's side length (TILE_CELL_COUNT
    /// = (int)eCurGridType), and anything below GRID_3X3 is clamped up to it.
    /// </summary>
    private eGRID_TYPE eCurGridType = eGRID_TYPE.GRID_4X4;
	/// <summary>
	/// Holds one snapshot per successful move; the last entry always describes the board currently
	/// shown. AddHistory caps it at 101 entries.
	/// </summary>
	[SerializeField]
	private List<HistoryData> moveHistory;
	/// <summary>
	/// Every pooled kind of object has a "use" list of live instances and a "recycle" list of
	/// parked ones. Tiles in useTileList are exactly the tiles that occupy board cells, and the
	/// counting and searching methods depend on that.
	/// </summary>
	private List<Tile> useTileList;
	private List<Tile> recycleTileList;
	private List<UISprite> useTileCellBGList;
	private List<UISprite> recycledTileCellBGList;
	private List<GetScore> useScoreList;
	private List<GetScore> recycleScoreList;
	private List<ComboLabel> useComboList;
	private List<ComboLabel> recycleComboList;
	private List<BonusScoreLabel> useBonusScoreList;
	private List<BonusScoreLabel> recycleBonusScoreList;

	[SerializeField]
	private Camera nguiCamera;
	[SerializeField]
	private UILabel starPointLabel;

	[SerializeField]
	private UISprite boardPanelBG;
	[SerializeField]
	private UISprite boardBG;

	[SerializeField]
	private UILabel score;
	[SerializeField]
	private UILabel bestScore;

	[SerializeField]
	private UILabel modeTitle;

	[SerializeField]
	private UIButton googlePlayLeaderBoard;
	[SerializeField]
	private UIButton googlePlayArchiveBoard;

	private List<string> modeStr;

	[SerializeField]
	private GameObject tilePrefab;
	[SerializeField]
	private GameObject tileCellBGPrefab;	// tile 배경
	[SerializeField]
	private GameObject getScorePrefab;
	[SerializeField]
	private GameObject comboLabelPrefab;
	[SerializeField]
	private GameObject bonusScorePrefab;
	/// <summary>
	/// Recycled tiles, labels and cell backgrounds are reparented here and zeroed, which takes them
	/// off the board without destroying them.
	/// </summary>
	[SerializeField]
	private GameObject tileContainer;
	[SerializeField]
	private GameObject comboContainer;

	public ResultPanel resultPanel;
	[SerializeField]
	private PlayModePanel gameModePanel;
	[SerializeField]
	private ItemChoicePanel itemChoicePanel;
	[SerializeField]
	private AdPopupPanel adPopupPanel;

	public GameObject pausePanel;
	public GameObject restartPanel;

	public AudioClip blockMoveClip;

	public GameObject touchScreenToResult;

	/// <summary>
	/// The current game, funny and status values. Together with eCurGridType, the game and funny
	/// types form the PlayerPrefs key prefix for every best record.
	/// </summary>
	private eGAME_TYPE eCurGameType;
	private eFUNNY_TYPE eCurFunnyType;
	private eGAME_STATUS eGameStatus;

	private bool bSoundEffectOn;

	/// <summary>
	/// These are counters for the running game. moveCount, maxNumber and iScore are restored from
	/// history, while maxCombo is reset only by GameStart.
	/// </summary>
	private int moveCount;
	private int maxCombo;
	private int maxNumber;
	/// <summary>
	/// Best records are loaded per mode key by GetBestRecordByGameMode and saved by
	/// SetBestRecordByGameMode. bestScoreRecord is raised live during play so the best label can
	/// follow the score.
	/// </summary>
	private int bestScoreRecord;
	private int bestMoveCountRecord;
	private int bestComboRecord;
	private int bestNumberRecord;
	private int bestRemainScoreRecord;

	/// <summary>
	/// Cell count squared, set only in UpdateTileBG. IsCellsAvailable compares the tile count
	/// against it, so it must be recomputed whenever the grid changes.
	/// </summary>
	private int TILE_MAX_COUNT;
	/// <summary>
	/// This is the pixel size of one cell, recomputed from the board width in UpdateTileBG.
	/// RecycledTile also sizes tiles with it, so UpdateTileBG must run before tiles are created.
	/// </summary>
	private int TILE_WIDTH = 100;
    private int TILE_CELL_COUNT = (int)eGRID_TYPE.GRID_4X4;
	/// <summary>
	/// Initial tile count: GameStart sets 2 for classic and 3 for stone-tile. Any other game type
	/// keeps the last value set.
	/// </summary>
	private int startTileCount;

	/// <summary>
	/// firstPosition is where the current touch began. A swipe direction is chosen only once the
	/// finger has moved more than maxDistance screen pixels from it.
	/// </summary>
	private Vector2 firstPosition;
	private float maxDistance;
	/// <summary>
	/// Holds the swipe state for the current drag (see eDIRECTION_TYPE). It is reset only by a
	/// touch Ended phase that lands on the board, and by GameStart.
	/// </summary>
	private eDIRECTION_TYPE eDirection = eDIRECTION_TYPE.kDIRECTION_NONE;
	private List<Vector2> directionMap;

	/// <summary>
	/// historyIndex only grows during a game, so snapshot indices increase strictly; AtHistoryBack
	/// relies on that to find the entries to drop.
	/// </summary>
	private int iScore;
	private int iCombo;
	private int historyIndex;

	/// <summary>
	/// A local cache of achievement states filled by LoadAchievementCallback, so achievement IDs
	/// that are already complete are not reported again.
	/// </summary>
	private List<AchievementData> userAchievements;
	/// <summary>
	/// This is the result of FindFarthestPosition. first is the last free cell a tile can slide to,
	/// and second is the next cell beyond it, which is either blocked by a tile or out of bounds.
	/// </summary>
	private struct tDoubleVector
	{
		public Vector2 first;
		public Vector2 second;
	};

	void Awake(){
		Instance = this;

		startTileCount = 2;

		iScore = 0;
		iCombo = 0;
		
		maxDistance = 30f;

		historyIndex = 0;
		
		// A missing key defaults to 1, so sound effects start enabled.
		bSoundEffectOn = PlayerPrefs.GetInt("SoundEffect", 1) != 0;
		
		// The stored ints are cast back to enums, defaulting to classic, 4x4 and no funny mode on
		// first launch.
		eCurGameType = (eGAME_TYPE)PlayerPrefs.GetInt("GameMode", (int)eGAME_TYPE.kGAME_TYPE_CLASSIC);
		eCurGridType = (eGRID_TYPE)PlayerPrefs.GetInt("GridType", (int)eGRID_TYPE.GRID_4X4);
		eCurFunnyType = (eFUNNY_TYPE)PlayerPrefs.GetInt("FunnyType", (int)eFUNNY_TYPE.FUNNY_NONE);

		// This must follow the three reads above, because the record keys are built from the game,
		// grid and funny types.
		GetBestRecordByGameMode();

		useTileList = new List<Tile>();
		recycleTileList = new List<Tile>();
		useScoreList = new List<GetScore>();
		recycleScoreList = new List<GetScore>();
		useComboList = new List<ComboLabel>();
		recycleComboList = new List<ComboLabel>();
		useBonusScoreList = new List<BonusScoreLabel>();
		recycleBonusScoreList = new List<BonusScoreLabel>();
		useTileCellBGList = new List<UISprite>();
		recycledTileCellBGList = new List<UISprite>();

		moveHistory = new List<HistoryData>();

		// The language is set before the Localization.Get calls below so that they return strings
		// in the device language.
		Localization.language = Application.systemLanguage.ToString();

		modeStr = new List<string>();
		modeStr.Add(Localization.Get("ClassicDesc"));
		modeStr.Add(Localization.Get("ClassicPlus1Desc"));
		modeStr.Add(Localization.Get("StoneTileDesc"));
		modeStr.Add(Localization.Get("StoneTilePlus1Desc"));

		// Up maps to +y because tile and cell positions grow upward in board space (25 + row *
		// (TILE_WIDTH + 10)). This matches a swipe angle near 90 degrees.
		directionMap = new List<Vector2> ();
		directionMap.Add (new Vector2 (-1, 0));	// for kDIRECTION_LEFT
		directionMap.Add (new Vector2 (1, 0));	// for kDIRECTION_RIGHT
		directionMap.Add (new Vector2 (0, 1));	// for kDIRECTION_UP
		directionMap.Add (new Vector2 (0, -1));	// for kDIRECTION_DOWN

		// Login is asynchronous; once it finishes, GPGSLoginCallback loads the achievement cache.
		Singleton<GPGSMng>.Instance.InitializeGPGS();
		Singleton<GPGSMng>.Instance.LoginGPGS(GPGSLoginCallback);
	}
	// Use this for initialization
	void Start () {
		// User data is loaded first so that star_point is shown before the board is built.
		LoadUserData();
		InitGame();
	}

	#region GPGS Login & Achievements
	/// <summary>
	/// Achievements are requested whatever bLogin is.
	/// </summary>
	public void GPGSLoginCallback(bool bLogin)
	{
		Singleton<GPGSMng>.Instance.LoadAchievements(LoadAchievementCallback);
	}

	// Achievement List Load Callback
	private void LoadAchievementCallback(IAchievement[] achievements)
	{
		if(userAchievements == null)
		{
			userAchievements = new List<AchievementData>();
		}

        foreach(IAchievement achieve in achievements)
		{
			AchievementData data = new AchievementData();
			data.completed = achieve.completed;
			data.id = achieve.id;
			userAchievements.Add(data);
		}
	}
	/// <summary>
	/// Builds one text block with a line for each score (user ID, date and value) between separator
	/// lines, and shows it as a long toast. An empty array shows a fixed message instead. The two
	/// callbacks below work the same way for combo and highest number.
	/// </summary>
	private void LoadLeaderBoardBestScoreCallback(IScore[] scores)
	{

		string str;

		if(scores.Length > 0)
		{
			str = "==========\n";
			foreach(IScore score in scores)
			{
				str += score.userID + " " + score.date + " " + score.value + "\n==========\n";
			}
		}
		else
		{
			str = "No Leaderboard Best Score";
		}

		Singleton<ToastPopup>.Instance.ShowToastBox(str, ToastPopup.TOAST_BOX_POS_TYPE.MIDDLE, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_LONG_LONG);
	}

	private void LoadLeaderBoardBestComboCallback(IScore[] scores)
	{
		string str;

		if(scores.Length > 0)
		{
			str = "==========\n";
			foreach(IScore score in scores)
			{
				str += score.userID + " " + score.date + " " + score.value + "\n==========\n";
			}
		}
		else
		{
			str = "No Leaderboard Best Combo";
		}
		
		Singleton<ToastPopup>.Instance.ShowToastBox(str, ToastPopup.TOAST_BOX_POS_TYPE.MIDDLE, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_LONG_LONG);
	}

	private void LoadLeaderBoardBestNumberCallback(IScore[] scores)
	{
		string str;
		if(scores.Length > 0)
		{
			str = "==========\n";
			foreach(IScore score in scores)
			{
				str += score.userID + " " + score.date + " " + score.value + "\n==========\n";
			}
		}
		else
		{
			str = "No Leaderboard Best Number";
		}

		Singleton<ToastPopup>.Instance.ShowToastBox(str, ToastPopup.TOAST_BOX_POS_TYPE.MIDDLE, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_LONG_LONG);
	}

	/// <summary>
	/// Returns false when the cache is null, empty or lacks the id; otherwise it returns the
	/// completed flag of the first matching entry.
	/// </summary>
	bool IsCompleteAchievement(string achieve_id)
	{
		if(userAchievements == null)
		{
			userAchievements = new List<AchievementData>();
			return false;
		}

		if(userAchievements.Count == 0) return false;

		foreach(AchievementData achieve in userAchievements)
		{
			if(achieve.id == achieve_id)
			{
				return achieve.completed;
			}
		}

		return false;
	}
	
	#endregion

	/// <summary>
	/// LoadHistory restores the counters and mode from the saved file when it exists. If it yielded
	/// any snapshots, the file is deleted and the board is rebuilt from the last snapshot;
	/// otherwise a new game starts.
	/// </summary>
	private void InitGame() {
		LoadHistory();
		
		if(moveHistory.Count > 0)
		{
    		DeleteHistory();
			HistoryStart();
		}
		else
		{
			GameStart();
		}

	}
	/// <summary>
	/// Clears the cell backgrounds and lays out a fresh TILE_CELL_COUNT x TILE_CELL_COUNT grid of
	/// them. It also recomputes TILE_CELL_COUNT, TILE_MAX_COUNT and TILE_WIDTH, which later tile
	/// placement depends on.
	/// </summary>
	private void UpdateTileBG()
	{
		RemoveAllTileCellBG();

		TILE_CELL_COUNT = (int)eCurGridType;
		if(TILE_CELL_COUNT < (int)eGRID_TYPE.GRID_3X3)
		{
			TILE_CELL_COUNT = (int)eGRID_TYPE.GRID_3X3;
		}
		TILE_MAX_COUNT = TILE_CELL_COUNT * TILE_CELL_COUNT;

        int iScreenWidth = boardPanelBG.width;
        int iScreenHeight = boardPanelBG.height;
		// A 30-pixel margin is left on each side of the panel.
		int iBoardWidth = iScreenWidth - 60;
		
		// The board has a 25-pixel inner margin on each side and 10 pixels between cells. For a
		// 720-wide panel on 4x4, iBoardWidth is 660 and (660 - (30 + 50)) / 4 = 145, which refills
		// 4*145 + 3*10 + 50 = 660. The division is integer, so the value is already whole before
		// Mathf.Ceil.
		TILE_WIDTH = (int)Mathf.Ceil((iBoardWidth - (10 * (TILE_CELL_COUNT - 1) + 50)) / TILE_CELL_COUNT);
		
		boardBG.SetDimensions(iBoardWidth, iBoardWidth);
		// This shifts the board left by half its width and places its bottom 20 pixels above
		// -iScreenHeight/2. All cell and tile coordinates are measured from this local origin.
		boardBG.transform.localPosition = new Vector3(-iBoardWidth * 0.5f, -iScreenHeight / 2 + 20, 0f);

		// i is the column (x) and j is the row (y). A cell background sits at its corner offset 25
		// + i*(TILE_WIDTH+10); for example, i = 2 with width 145 gives 335. Tiles add
		// TILE_WIDTH*0.5 on top of this to sit at the cell's centre.
		for (int i = 0; i < TILE_CELL_COUNT; i++) {
			for(int j=0;j<TILE_CELL_COUNT;j++)
			{
				UISprite _tileCellBG = RecycledTileCellBG();
				_tileCellBG.SetDimensions(TILE_WIDTH, TILE_WIDTH);
				_tileCellBG.transform.localPosition = new Vector3(25 + (i * 10) + (i * TILE_WIDTH), 25 + (j * 10) +(j * TILE_WIDTH), 0f);
				useTileCellBGList.Add(_tileCellBG);
			}
		}
	}

	#region Game Record
	/// <summary>
	/// Keys have the form "&lt;game&gt;_&lt;grid&gt;_&lt;funny&gt;_&lt;Name&gt;" using the enum
	/// integers, so each combination of mode, grid and funny type keeps separate records. Missing
	/// keys read as 0.
	/// </summary>
	private void GetBestRecordByGameMode()
	{
		string sBestScoreKey = string.Format("{0}_{1}_{2}_BestScoreRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		bestScoreRecord = PlayerPrefs.GetInt(sBestScoreKey, 0);

		sBestScoreKey = string.Format("{0}_{1}_{2}_BestMoveCountRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		bestMoveCountRecord = PlayerPrefs.GetInt(sBestScoreKey, 0);
		
		sBestScoreKey = string.Format("{0}_{1}_{2}_BestComboRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		bestComboRecord = PlayerPrefs.GetInt(sBestScoreKey, 0);
		
		sBestScoreKey = string.Format("{0}_{1}_{2}_BestNumberRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		bestNumberRecord = PlayerPrefs.GetInt(sBestScoreKey, 0);
		
		sBestScoreKey = string.Format("{0}_{1}_{2}_BestRemainScoreRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		bestRemainScoreRecord = PlayerPrefs.GetInt(sBestScoreKey, 0);

	}

	/// <summary>
	/// The best move count takes the larger value here. Score and remain-score bests are written
	/// every time because they are raised elsewhere (MoveTiles and CalcResultBonus). Combo and
	/// number are written only when beaten, and PlayerPrefs.Save flushes everything.
	/// </summary>
	private void SetBestRecordByGameMode()
	{
		if(bestMoveCountRecord < moveCount)
		{
			bestMoveCountRecord = moveCount;
		}
		string sBestScoreKey = string.Format("{0}_{1}_{2}_BestScoreRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		PlayerPrefs.SetInt(sBestScoreKey, bestScoreRecord);
		
		sBestScoreKey = string.Format("{0}_{1}_{2}_BestMoveCountRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		PlayerPrefs.SetInt(sBestScoreKey, bestMoveCountRecord);
		
		sBestScoreKey = string.Format("{0}_{1}_{2}_BestRemainScoreRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
		PlayerPrefs.SetInt(sBestScoreKey, bestRemainScoreRecord);
		
		if(bestComboRecord < maxCombo)
		{
			bestComboRecord = maxCombo;
			sBestScoreKey = string.Format("{0}_{1}_{2}_BestComboRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
			PlayerPrefs.SetInt(sBestScoreKey, bestComboRecord);
		}
		
		if(bestNumberRecord < maxNumber)
		{
			bestNumberRecord = maxNumber;
			sBestScoreKey = string.Format("{0}_{1}_{2}_BestNumberRecord", (int)eCurGameType, (int)eCurGridType, (int)eCurFunnyType);
			PlayerPrefs.SetInt(sBestScoreKey, bestNumberRecord);
		}

		PlayerPrefs.Save();
	}

	#endregion
	/// <summary>
	/// Restores a saved game: the title and grid are rebuilt first so that TILE_WIDTH is correct
	/// before the tiles are recreated.
	/// </summary>
	private void HistoryStart()
	{
		UpdateModeTitle();
		UpdateTileBG();

		UpdateLastHistoryTiles();
		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
	}
	/// <summary>
	/// Replaces every tile on the board with those in the last snapshot, so moveHistory must not be
	/// empty. Tiles stored with number 0 get SetZeroNumber, the same call GameStart uses for the
	/// first tile in stone-tile mode.
	/// </summary>
	private void UpdateLastHistoryTiles()
	{
		RemoveAllTile();
		RemoveAllBonusScore();
		
		int _grid = (int)eCurGridType;
		if(_grid < (int)eGRID_TYPE.GRID_3X3)
		{
			_grid = (int)eGRID_TYPE.GRID_3X3;
			eCurGridType = eGRID_TYPE.GRID_3X3;
		}
		
		TILE_CELL_COUNT = _grid;
		
		HistoryData _data = moveHistory[moveHistory.Count - 1];
		for(int i=0;i<_data.tiles.Count;i++) {
			TileData _tData = _data.tiles[i];
			Tile _newTile = RecycledTile();
			_newTile.setPosition(_tData.x, _tData.y);
			// The tile is centred in its cell: for column 1 at width 145 this gives x = 25 + 145 +
			// 10 + 72.5 = 252.5.
			_newTile.transform.localPosition = new Vector3(25 + (_newTile.tileX * TILE_WIDTH) + (_newTile.tileX * 10) + (TILE_WIDTH * 0.5f),
			                                               25 + (_newTile.tileY * TILE_WIDTH) + (_newTile.tileY * 10) + (TILE_WIDTH * 0.5f), 0f);
			_newTile.SetNumber(_tData.number);
			useTileList.Add(_newTile);

			if(_newTile.tileNumber == 0) _newTile.SetZeroNumber();
		}
		
		UpdateLayoutInfo();
	}
	/// <summary>
	/// Resets the board and all per-game counters, then places startTileCount tiles on random empty
	/// cells. Tile numbers are left as RecycledTile's Initialize sets them. No snapshot is added,
	/// so moveHistory stays empty until the first successful move.
	/// </summary>
	private void GameStart() {
		UpdateModeTitle();
		UpdateTileBG();

		RemoveAllTile();
		RemoveAllBonusScore();

		moveHistory.Clear();
		historyIndex = 0;
		iScore = 0;
		iCombo = 0;
		maxCombo = 0;
		maxNumber = 0;
		eDirection = eDIRECTION_TYPE.kDIRECTION_NONE;
		
		moveCount = 0;
		switch(eCurGameType)
		{
		case eGAME_TYPE.kGAME_TYPE_CLASSIC:
			startTileCount = 2;
			break;
		case eGAME_TYPE.kGAME_TYPE_STONE_TILE:
			startTileCount = 3;
			break;
		}
		// UpdateTileBG has already clamped TILE_CELL_COUNT; this also rewrites eCurGridType so the
		// title, history and record keys use the clamped grid.
		int _grid = (int)eCurGridType;
		if(_grid < (int)eGRID_TYPE.GRID_3X3)
		{
			_grid = (int)eGRID_TYPE.GRID_3X3;
			eCurGridType = eGRID_TYPE.GRID_3X3;
		}

		TILE_CELL_COUNT = _grid;
		for(int i=0;i<startTileCount;i++) {
			Tile _newTile = RecycledTile();
			// Random cells are retried until an empty one is found, which ends because 2 or 3
			// start tiles always fit into at least 9 cells.
			while(true)
			{
				int x = UnityEngine.Random.Range(0, TILE_CELL_COUNT);
				int y = UnityEngine.Random.Range(0, TILE_CELL_COUNT);
				
				if (!IsExistPosTile(x, y))
				{
					_newTile.setPosition(x, y);
					break;
				}
			}
			
			_newTile.transform.localPosition = new Vector3(25 + (_newTile.tileX * TILE_WIDTH) + (_newTile.tileX * 10) + (TILE_WIDTH * 0.5f),
			                                               25 + (_newTile.tileY * TILE_WIDTH) + (_newTile.tileY * 10) + (TILE_WIDTH * 0.5f), 0f);
			
			useTileList.Add(_newTile);
		}

		if(eCurGameType == eGAME_TYPE.kGAME_TYPE_STONE_TILE)
		{
			// In stone-tile mode, the first placed tile becomes the number-0 tile.
			useTileList[0].SetZeroNumber();
		}

		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
		UpdateLayoutInfo();
	}
	// Update is called once per frame
	void Update () {
		Vector2 touchPos = Vector2.zero;
		// The back key closes or toggles whatever panel matches the current status, and opens
		// pause while playing. In any other status, it does nothing.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(eGameStatus == eGAME_STATUS.kGAME_STATUS_ITEM_CHOICE)
			{
				OnItem();
			}
			else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_HAMMER_CHOICE)
			{
				OnHammer();
			}
			else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PAUSE || eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
			{
				OnPause();
			}
			else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_MODE)
			{
				OnModeSetting();
			}
			else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_AD_POPUP)
			{
				OnAdPopup();
			}
		}

		// In RESULT_COMPLETE, the first new touch anywhere moves the status to END and opens the
		// result panel, and no swipe is processed in that frame.
		if(Input.touchCount > 0)
		{
			TouchPhase touchPhase = Input.GetTouch(0).phase;
			if(touchPhase == TouchPhase.Began && eGameStatus == eGAME_STATUS.kGAME_STATUS_RESULT_COMPLETE)
			{
				eGameStatus = eGAME_STATUS.kGAME_STATUS_END;
				touchScreenToResult.SetActive(false);
				ShowGameResult();
				return;
			}
		}

		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{

			if(Input.touchCount > 0)
			{
				touchPos = Input.GetTouch(0).position;
				// Touches whose ray does not hit a "Board" collider are ignored completely,
				// including their Ended phase.
				if(IsEnableTouchBoard(touchPos) == false)
				{
					return;
				}

				TouchPhase phase = Input.GetTouch(0).phase;
				
				if (phase == TouchPhase.Began)
				{
					firstPosition = touchPos;
				}
				else if (phase == TouchPhase.Moved)
				{
					if (eDirection == eDIRECTION_TYPE.kDIRECTION_NONE)
					{
						// The direction is chosen once per drag, on the first Moved frame past 30
						// pixels.
						float distance = Vector2.Distance(firstPosition, touchPos);
						if (distance > maxDistance)
						{
							// Atan2 gives the drag angle, which is mapped to 0-360 and split into
							// four 90-degree sectors. For example, a drag from (100,100) to
							// (80,140) gives about 116.6 degrees, which is UP. The else branch
							// cannot be reached for angles in that range.
							float angle = Mathf.Atan2(touchPos.y - firstPosition.y, touchPos.x - firstPosition.x);
							
							float getAngle = angle * Mathf.Rad2Deg;
							if (getAngle < 0) {
								getAngle = getAngle + 360;
							}
		
							if (getAngle >= 0f && getAngle <= 45f || getAngle > 315f) {
								eDirection = eDIRECTION_TYPE.kDIRECTION_RIGHT;
							}
							else if (getAngle > 45f && getAngle <= 135f) {
								eDirection = eDIRECTION_TYPE.kDIRECTION_UP;
							}
							else if (getAngle > 135f && getAngle <= 225f) {
								eDirection = eDIRECTION_TYPE.kDIRECTION_LEFT;
							}
							else if (getAngle > 225f && getAngle <= 315f) {
								eDirection = eDIRECTION_TYPE.kDIRECTION_DOWN;
							}
							else {
								eDirection = eDIRECTION_TYPE.kDIRECTION_NONE;
							}
						}
					}
					
					// After one move, the direction becomes END, so a single drag produces at most
					// one move until Ended resets it.
					if (eDirection != eDIRECTION_TYPE.kDIRECTION_NONE && eDirection != eDIRECTION_TYPE.kDIRECTION_END) {
						MoveTiles(eDirection);
						eDirection = eDIRECTION_TYPE.kDIRECTION_END;
					}
				}
				else if (phase == TouchPhase.Ended)
				{
					// End drag
					eDirection = eDIRECTION_TYPE.kDIRECTION_NONE;
					firstPosition = Vector2.zero;

				}
			}
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_HAMMER_CHOICE)
		{
			if(Input.touchCount > 0)
			{
				
				touchPos = Input.GetTouch(0).position;
				if(IsEnableTouchBoard(touchPos) == false)
				{
					return;
				}
				// In hammer mode, only the release over a tile counts; Began and Moved do nothing.
				TouchPhase phase = Input.GetTouch(0).phase;
				if (phase == TouchPhase.Began ) {
					
				}else if (phase == TouchPhase.Moved) {
					
				}else if (phase == TouchPhase.Ended) {
					
					Tile _tile = GetEnableTouchTile(touchPos);
					if(_tile != null)
					{
						// Tiles that refuse explosion are rejected before any points are spent.
						if(_tile.IsEnableExplode() == false)
						{
							Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("DisableDelete"), ToastPopup.TOAST_BOX_POS_TYPE.BOTTOM, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_SHORT);
							return;
						}



						// The hammer costs 10 points, which are deducted and saved at once. The
						// status stays HAMMER_CHOICE until TileExplodeCallback sets it back to
						// PLAYING.
						bool bSpent = SpentUserAdPoints(10, true);
						if(bSpent == false)
						{
							Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("LackPoints"), ToastPopup.TOAST_BOX_POS_TYPE.BOTTOM, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_SHORT);
							return;
						}

						_tile.Explode(TileExplodeCallback);

						// An achievement report is sent on every hammer use; the result is
						// ignored.
						Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_USE_HAMMER", (bool success) => {
							if(success)
							{
								
							}
						});

						Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("UsedHammerItem"), ToastPopup.TOAST_BOX_POS_TYPE.BOTTOM, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_SHORT);

					}
				}
			}
		}
	}
	/// <summary>
	/// Called when a hammered tile finishes exploding. It takes the tile off the board list, pools
	/// it and returns to normal play.
	/// </summary>
	private void TileExplodeCallback(Tile tile)
	{
		useTileList.Remove(tile);
		RemoveTile(tile);

		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
	}

	/// <summary>
	/// Casts a ray from the NGUI camera through the screen point and returns the Tile component of
	/// the first hit tagged "Tile", in the order the physics query returns hits. It returns null
	/// when there is no such hit.
	/// </summary>
	private Tile GetEnableTouchTile(Vector2 pos)
	{
		Ray ray = nguiCamera.ScreenPointToRay(pos);
		RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll (ray, Mathf.Infinity); 
		for (int i=0;i<hits.Length;i++)
		{
			if(hits [i].collider.gameObject.tag == "Tile")
			{
				return hits [i].collider.gameObject.GetComponent<Tile>();
			}
		}

		return null;
	}

	/// <summary>
	/// Uses the same ray test as GetEnableTouchBoard, but only reports whether any hit collider is
	/// tagged "Board".
	/// </summary>
	private bool IsEnableTouchBoard(Vector2 pos)
	{
		bool bEnable = false;
		Ray ray = nguiCamera.ScreenPointToRay(pos);
		RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll (ray, Mathf.Infinity); 
		for (int i=0;i<hits.Length;i++)
		{
			if(hits [i].collider.gameObject.tag == "Board")
			{
				bEnable = true;
				break;
			}
		}
		return bEnable;
	}

	/// <summary>
	/// Plays through the AudioSource on this GameObject, and only when the sound setting is on.
	/// </summary>
	private void PlayBlockMoveSound(AudioClip aClip)
	{
		if (this.bSoundEffectOn == true) {
			this.GetComponent<AudioSource>().PlayOneShot(aClip);
		}
	}
	/// <summary>
	/// Acts only in END. It deletes the history file so the next launch does not resume a finished
	/// board, saves records, then shows the final score, highest number and max combo. It is
	/// reached directly from Update and by name through Invoke in AllTileDisabled.
	/// </summary>
	private void ShowGameResult()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_END)
		{
			if(resultPanel == null)
			{
				return;
			}
			
			DeleteHistory();
			
			SetBestRecordByGameMode();
			UpdateLayoutInfo();
			
			resultPanel.SetResultScore(iScore, maxNumber, maxCombo);
			resultPanel.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Calls GameResultTile on every tile, then sums the numbers of tiles whose IsBonusEnable is
	/// set; for example, bonus tiles 4, 8 and 16 give 28. A sum above the stored best becomes the
	/// new remain-score record before saving.
	/// </summary>
	private void CalcResultBonus()
	{
		int sumBonus = 0;
		foreach(Tile curTile in useTileList)
		{
			curTile.GameResultTile();
			
			if(curTile.IsBonusEnable == false)	continue;
			sumBonus = sumBonus + curTile.tileNumber;
		}
		
		if(sumBonus > bestRemainScoreRecord)
		{
			// Best Update
			bestRemainScoreRecord = sumBonus;
		}
		
		SetBestRecordByGameMode();
		UpdateLayoutInfo();
	}

	/// <summary>
	/// Performs one swipe. Tiles are visited from the wall they move toward, slid to their farthest
	/// free cell, or merged into an equal neighbour beyond it. If anything moved, the method spawns
	/// a tile, updates combo and score, snapshots history, reports achievements and checks for game
	/// over. A swipe that moves nothing changes no state.
	/// </summary>
	private void MoveTiles(eDIRECTION_TYPE eDir) {
		Vector2 vectorDir = directionMap[(int)eDir];
		Vector2 cell = Vector2.zero;

		// For RIGHT, x is visited 3, 2, 1, 0 on 4x4, so the tile nearest the right wall settles
		// first and the tiles behind it slide up against it.
		List<int> traversalX = BuildTraversals(vectorDir, true);
		List<int> traversalY = BuildTraversals(vectorDir, false);

		bool moved = false;
		int merged = 0;
		bool isMerged = false;
		foreach(int xPos in traversalX) {
			foreach(int yPos in traversalY) {
				Tile tile = FindTileAtCoord(xPos, yPos);
				
				if(tile != null) {
					cell.x = xPos;
					cell.y = yPos;
					
					tDoubleVector positions = FindFarthestPosition(cell, vectorDir);
					Tile next = FindTileAtCoord((int)positions.second.x, (int)positions.second.y);
					
					// Merges only into an equal tile that has not already merged during this
					// swipe, so one tile never absorbs two others in a single move.
					if(next != null && next.tileNumber == tile.tileNumber && !next.IsMerged) {
						
						next.MergeTileTarget(tile);

						// Score for the move is the sum of next.tileNumber read after
						// MergeTileTarget, and maxNumber tracks the largest such value.
						merged = merged + next.tileNumber;
						isMerged = true;

						// The absorbed tile leaves useTileList at once, so later lookups in this
						// swipe and the cell count see the merged cell as a single tile.
						useTileList.Remove(tile);

						if(next.tileNumber > maxNumber)
						{
							maxNumber = next.tileNumber;
						}

					} else {
						tile.setPosition((int)positions.first.x, (int)positions.first.y);
					}
					
					tile.UpdatePosition();
					
					// A move counts only if some tile's coordinates changed; otherwise no tile is
					// spawned and nothing is recorded.
					if(xPos != tile.tileX || yPos != tile.tileY) {
						moved = true;
					}
				}
			}
		}
		
		if(moved) {
			moveCount++;
			// block move sound add
			PlayBlockMoveSound(blockMoveClip);
			
			// The new tile is placed before the snapshot and the game-over check, so both include
			// it.
			AddRandomTile();
			
			// The combo grows on each consecutive moving swipe that merges and resets on a moving
			// swipe without a merge. On the third merging swipe in a row, iCombo is 3, the label
			// shows 2 and the score gains merged + 2.
			if(isMerged)
			{
				++iCombo;
				
				if(iCombo > 1) {
					AddComboLabel(iCombo-1);
				}
			}
			else
			{
				iCombo = 0;
			}
			
			int _bonusCombo = 0;
			if(iCombo > 1)
			{
				_bonusCombo = iCombo - 1;
			}
			
			if(maxCombo < iCombo)
			{
				maxCombo = iCombo;
			}
			
			iScore += merged + _bonusCombo;
			
			if(iScore > bestScoreRecord)
			{
				bestScoreRecord = iScore;
			}
			
			UpdateLayoutInfo();
			
			AddHistory();
			
			CheckAchievementBoard();
		
			// check game over
			if(IsMovesAvailable() == true)
			{
				
			}
			else
			{
				eGameStatus = eGAME_STATUS.kGAME_STATUS_END;
				
				CalcResultBonus();
				CheckGameOverAchievement();
				
				StartCoroutine(AllTileDisabled());
			}
		} else {
		}
	}

	/// <summary>
	/// Greys out the tiles one at a time, 0.1 s apart, then shows the result 0.5 s later. With 16
	/// tiles, the result appears after about 2.1 s.
	/// </summary>
	IEnumerator AllTileDisabled()
	{
		foreach(var tile in useTileList)
		{
			tile.GameOverTile();
			yield return new WaitForSeconds(0.1f);
		}

		Invoke("ShowGameResult", 0.5f);
	}

	/// <summary>
	/// Called after every moving swipe. Tile tiers use exact equality on maxNumber, so each call
	/// reports only the tier matching the current maximum. Combo tiers use exact equality too, and
	/// maxCombo rises by at most 1 per move, so each combo value is passed through. Score tiers use
	/// "greater than" in descending order, so only the highest threshold passed is reported per
	/// call. IDs already marked complete in the cache are skipped.
	/// </summary>
	private void CheckAchievementBoard()
	{

		if(maxNumber == 32768)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_32768_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_32768_TILE", (bool success) => {
					if(success)
					{

					}
				});
			}

		}
		else if(maxNumber == 16384)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_16384_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_16384_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxNumber == 8192)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_8192_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_8192_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxNumber == 4096)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_4096_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_4096_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxNumber == 2048)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_2048_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_2048_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxNumber == 1024)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_1024_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_1024_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxNumber == 512)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_512_TILE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_512_TILE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}

		if(maxCombo == 100)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_100") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_100", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxCombo == 50)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_50") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_50", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxCombo == 30)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_30") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_30", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxCombo == 20)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_20") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_20", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxCombo == 10)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_10") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_10", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(maxCombo == 5)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_COMBO_5") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_COMBO_5", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}

		// While the highest tile equals 2048, the current move count is submitted to the moves
		// leaderboard after every move.
		if(maxNumber == 2048)
		{
			Singleton<GPGSMng>.Instance.SetLeaderBoard("YOUR_LEADERBOARD_ID_BEST_2048_MOVES", moveCount, (bool success) => {
				if(success)
				{
					
				}
			});
		}
		
		if(iScore > 100000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_100000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_100000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 50000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_50000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_50000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 30000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_30000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_30000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 20000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_20000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_20000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 10000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_10000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_10000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 5000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_5000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_5000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 2000)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_2000_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_2000_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
		else if(iScore > 500)
		{
			if(IsCompleteAchievement("YOUR_ACHIEVEMENT_ID_500_SCORE") == false)
			{
				Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_500_SCORE", (bool success) => {
					if(success)
					{
						
					}
				});
			}
		}
	}

	/// <summary>
	/// Submits the final score, max combo and highest number to their leaderboards once, at game
	/// over.
	/// </summary>
	private void CheckGameOverAchievement()
	{
		// Update Leader Board
		// Score
		Singleton<GPGSMng>.Instance.SetLeaderBoard ("YOUR_LEADERBOARD_ID_BEST_SCORE", iScore, (bool success) => {
			if(success)
			{
				
			}
		});
		
		// Combo
		Singleton<GPGSMng>.Instance.SetLeaderBoard("YOUR_LEADERBOARD_ID_BEST_COMBO", maxCombo, (bool success) => {
			if(success)
			{
				
			}
		});
		
		Singleton<GPGSMng>.Instance.SetLeaderBoard("YOUR_LEADERBOARD_ID_HIGHEST_NUMBER", maxNumber, (bool success) => {
			if(success)
			{
				
			}
		});
	}

	/// <summary>
	/// Grants earn_point stars once per achievement id, marks that id complete in the local cache
	/// so repeat calls give nothing, and ignores amounts below 1.
	/// </summary>
	private void AddStarPointByAchievement(string achievement_id, int earn_point)
	{
		if(earn_point < 1) return;

		if(IsCompleteAchievement(achievement_id) == false)
		{
			AddUserAdPoints(earn_point);
			
			string toastMsg = string.Format(Localization.Get("AchieveEarnPoints"), earn_point);
			Singleton<ToastPopup>.Instance.ShowToastBox(toastMsg, ToastPopup.TOAST_BOX_POS_TYPE.BOTTOM, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_SHORT);

			if(userAchievements == null)
			{
				userAchievements = new List<AchievementData>();
			}

			var achieve = new AchievementData();
			achieve.completed = true;
			achieve.id = achievement_id;

			userAchievements.Add(achieve);
		}
	}

	#region History
	/// <summary>
	/// Records the current board, counters and mode as a new snapshot. The oldest entry is dropped
	/// only while the count exceeds 100 before the add, so the list holds at most 101 snapshots.
	/// </summary>
	private void AddHistory()
	{
		HistoryData _hData = new HistoryData();
		foreach(Tile _tile in useTileList)
		{
			TileData _tData = new TileData();
			_tData.x = _tile.tileX;
			_tData.y = _tile.tileY;
			_tData.number = _tile.tileNumber;
			_hData.tiles.Add(_tData);
		}

		// The pre-increment gives the first snapshot of a game index 1.
		_hData.index = ++historyIndex;
		_hData.score = iScore;
		_hData.combo = iCombo;
		
		_hData.game_type = eCurGameType;
		_hData.grid_type = eCurGridType;
		
		_hData.step = moveCount;
		_hData.number = maxNumber;
		
		if(moveHistory.Count > 100)
		{
			moveHistory.RemoveAt(0);
		}
		moveHistory.Add(_hData);
	}

	/// <summary>
	/// Removes and returns the newest snapshot, or returns null when the list is empty.
	/// </summary>
	private HistoryData PopHistory()
	{
		HistoryData _hist = null;
		if(moveHistory.Count > 0)
		{
			_hist = moveHistory[moveHistory.Count - 1];
			moveHistory.Remove(_hist);
			return _hist;
		}
		
		return _hist;
	}

	/// <summary>
	/// Serializes the whole history list to the save file with BinaryFormatter. An empty history
	/// writes nothing and leaves any existing file untouched.
	/// </summary>
	private void SaveHistory()
	{
		if(moveHistory.Count > 0)
		{
			// save file
			BinaryFormatter _bf = new BinaryFormatter();
			FileStream file = null;
			if(File.Exists(Singleton<GameConfig>.Instance.saveDataFileName))
			{
				file = File.OpenWrite(Singleton<GameConfig>.Instance.saveDataFileName);
			}
			else
			{
				file = File.Create(Singleton<GameConfig>.Instance.saveDataFileName);
			}
			
			_bf.Serialize(file, moveHistory);
			file.Close();
		}
	}
	
	/// <summary>
	/// Replaces moveHistory with the saved list and restores score, combo, mode, grid, move count,
	/// highest number and index from its last snapshot. Without a file, nothing changes.
	/// </summary>
	private void LoadHistory()
	{
		if(File.Exists(Singleton<GameConfig>.Instance.saveDataFileName))
		{
			BinaryFormatter _bf = new BinaryFormatter();
			FileStream file = File.Open(Singleton<GameConfig>.Instance.saveDataFileName, FileMode.Open);
			
			moveHistory.Clear();
			moveHistory = (List<HistoryData>)_bf.Deserialize(file);
			file.Close();
			
			HistoryData _hd = moveHistory[moveHistory.Count-1];
			iScore = _hd.score;
			iCombo = _hd.combo;
			eCurGameType = _hd.game_type;
			eCurGridType = _hd.grid_type;
			
			moveCount = _hd.step;
			maxNumber = _hd.number;
			historyIndex = _hd.index;
		}
	}

	/// <summary>
	/// Removing the file keeps InitGame from restoring this board on the next launch.
	/// </summary>
	private void DeleteHistory()
	{
		if(File.Exists(Singleton<GameConfig>.Instance.saveDataFileName))
		{
			File.Delete(Singleton<GameConfig>.Instance.saveDataFileName);
		}
	}

	#endregion 
	/// <summary>
	/// "N0" formats with group separators and no decimals for the current culture; for example,
	/// 12345 becomes "12,345" in en-US.
	/// </summary>
	private void UpdateLayoutInfo()
	{
		score.text = iScore.ToString("N0");
		bestScore.text = bestScoreRecord.ToString("N0");
	}
	/// <summary>
	/// Adds a tile only when fewer than TILE_MAX_COUNT tiles exist, so the random retry loop below
	/// always finds a free cell eventually.
	/// </summary>
	private void AddRandomTile()
	{
		if (IsCellsAvailable() == true)
		{
			Tile _newTile = RecycledTile();

			while(true)
			{
				int x = UnityEngine.Random.Range(0, TILE_CELL_COUNT);
				int y = UnityEngine.Random.Range(0, TILE_CELL_COUNT);
				
				if (IsCellAvailable(x, y) == true)
				{
					_newTile.setPosition(x, y);
					break;
				}
			}
			
			_newTile.transform.localPosition = new Vector3(25 + (_newTile.tileX * TILE_WIDTH) + (_newTile.tileX * 10) + (TILE_WIDTH * 0.5f),
           	                                            25 + (_newTile.tileY * TILE_WIDTH) + (_newTile.tileY * 10) + (TILE_WIDTH * 0.5f), 0f);

			_newTile.AppearTween();
			useTileList.Add(_newTile);
		}
	}
	/// <summary>
	/// Returns the indices 0..n-1, reversed when the swipe points toward higher values on that
	/// axis. For example, RIGHT on 4x4 gives x order 3, 2, 1, 0 and y order 0, 1, 2, 3.
	/// </summary>
	private List<int> BuildTraversals(Vector2 direction, bool isX) {
		List<int> traversal = new List<int>();
		
		for(int i=0;i<TILE_CELL_COUNT;i++) {
			traversal.Add(i);
		}
		
		if(isX) {
			if(direction.x == 1) {
				traversal.Reverse();
			}
		} else {
			if(direction.y == 1) {
				traversal.Reverse();
			}
		}
		
		return traversal;
	}
	
	/// <summary>
	/// Steps from the cell in the given direction until the next cell is out of bounds or occupied;
	/// the do-while always takes at least one step. For a lone tile at (0,1) moving right on 4x4,
	/// it returns first (3,1) and second (4,1), which FindTileAtCoord treats as empty because it is
	/// out of bounds.
	/// </summary>
	private tDoubleVector FindFarthestPosition(Vector2 cell, Vector2 direction) {
		tDoubleVector _dv = new tDoubleVector();

		Vector2 previous;
		// Progress towards the vector direction until an obstacle is found
		do {
			previous = cell;
			cell.x = previous.x + direction.x;
			cell.y = previous.y + direction.y;
		} while (IsWithinBounds(cell) && IsCellAvailable(cell));
		
		_dv.first = previous;
		_dv.second = cell;
		return _dv;
	}
	
	private bool IsWithinBounds(Vector2 pos)
	{
		return IsWithinBounds((int)pos.x, (int)pos.y);
	}
	
	private bool IsWithinBounds(int x, int y)
	{
		return x >= 0 && x < TILE_CELL_COUNT && y >= 0 && y < TILE_CELL_COUNT;
	}

	private bool IsCellAvailable(Vector2 pos)
	{
		return IsCellAvailable((int)pos.x, (int)pos.y);
	}
	
	private bool IsCellAvailable(int x, int y)
	{
		return !IsExistPosTile(x, y);
	}
	
	private bool IsExistPosTile(Vector2 pos)
	{
		return IsExistPosTile((int)pos.x, (int)pos.y);
	}
	
	private bool IsExistPosTile(int x, int y)
	{
		return FindTileAtCoord(x, y) != null;
	}
	
	private Tile FindTileAtCoord(Vector2 coord)
	{
		return FindTileAtCoord((int)coord.x, (int)coord.y);
	}
	
	/// <summary>
	/// A linear search over the board tiles. Out-of-bounds coordinates give null. When two tiles
	/// share a cell mid-merge, only an unmerged tile or the merge base tile is returned.
	/// </summary>
	private Tile FindTileAtCoord(int x, int y)
	{
		if(!IsWithinBounds(x, y)) return null;

		Tile _rtile = null;
		foreach(Tile t_obj in useTileList)
		{
			if(t_obj.tileX == x && t_obj.tileY == y)
			{
				if(t_obj.IsMerged == false
				   || (t_obj.IsMerged == true && t_obj.IsMergeBaseTile == true) )
				{
					_rtile = t_obj;
					break;
				}
			}
		}
		
		return _rtile;
	}
	
	/// <summary>
	/// Returns true if any tile has an orthogonal neighbour with the same number, checking all four
	/// directionMap vectors for every cell.
	/// </summary>
	private bool IsTileMatchAvailable ()
	{
		for(int x=0;x<TILE_CELL_COUNT;x++)
		{
			for(int y=0;y<TILE_CELL_COUNT;y++)
			{
				Tile _tile = FindTileAtCoord(x, y);
				
				if(_tile != null)
				{
					for(int j = 0; j < directionMap.Count; j++)
					{
						Vector2 _vector = directionMap[j];
						
						Tile _other = FindTileAtCoord((_tile.tileX + (int)_vector.x), (_tile.tileY + (int)_vector.y));
						
						if(_other != null && _other.tileNumber == _tile.tileNumber)
						{
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Based on the count alone, so it depends on useTileList holding exactly the tiles on the
	/// board.
	/// </summary>
	private bool IsCellsAvailable()
	{
		return useTileList.Count < TILE_MAX_COUNT;
	}
	
	private bool IsMovesAvailable()
	{
		return IsCellsAvailable () || IsTileMatchAvailable();
	}

	/// <summary>
	/// The tiles are copied into a queue first because removing from useTileList while enumerating
	/// it with foreach would throw.
	/// </summary>
	private void RemoveAllTile()
	{
		Queue<Tile> _qObj = new Queue<Tile>();
		foreach(Tile _obj in useTileList)
		{
			_qObj.Enqueue (_obj);
		}
			
		while(_qObj.Count > 0){
			Tile _obj = _qObj.Dequeue();

			useTileList.Remove(_obj);
			RemoveTile(_obj);
		}
	}

	/// <summary>
	/// Parks a tile in the pool. It does not touch useTileList, so callers must remove the tile
	/// from that list themselves.
	/// </summary>
	public void RemoveTile(Tile t)
	{
		if(t == null)
		{
			return;
		}
		
		t.ClearData();

		Transform _tr = t.transform;
		_tr.parent = tileContainer.transform;
		_tr.localPosition = Vector3.zero;
		NGUITools.MarkParentAsChanged(t.gameObject);
		
		recycleTileList.Add(t);
	}
	
	/// <summary>
	/// Reuses the last pooled tile or instantiates the prefab under the board, then initializes it
	/// for the current game and funny type and sizes it to TILE_WIDTH. The caller sets the cell,
	/// the position and adds it to useTileList.
	/// </summary>
	public Tile RecycledTile()
	{
		Tile t = null;
		
		if(recycleTileList.Count > 0)
		{
			t = recycleTileList[recycleTileList.Count-1];

			t.Initialize(eCurGameType, eCurFunnyType);
			
			recycleTileList.Remove(t);
		
			t.TileSize(TILE_WIDTH, TILE_WIDTH);
			t.transform.parent = boardBG.transform;
			NGUITools.MarkParentAsChanged(t.gameObject);
			
			t.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject obj = NGUITools.AddChild(boardBG.gameObject, tilePrefab);
			
			if(obj != null)
			{
				t = obj.gameObject.GetComponent<Tile>();
				t.Initialize(eCurGameType, eCurFunnyType);
				
				t.transform.localPosition = Vector3.zero;
				t.TileSize(TILE_WIDTH, TILE_WIDTH);
			}
		}
		
		return t;
	}
	
	/// <summary>
	/// Shows the tile's number as a score popup 40 units above the tile.
	/// </summary>
	public void AddGetScoreAtTile(Tile showTile)
	{
		GetScore _newScore = RecycledScore();
		if(_newScore)
		{
			useScoreList.Add(_newScore);
			
			Vector3 _pos = showTile.transform.localPosition;
			_pos.y += 40;
			_newScore.transform.localPosition = _pos;
			
			_newScore.SetScore(showTile.tileNumber);
			
			_newScore.ShowScore();
		}
	}
	
	/// <summary>
	/// The object is pooled only if it was actually in use, so a repeated removal cannot put the
	/// same object into the pool twice. RemoveCombo and RemoveBonusScore follow the same rule.
	/// </summary>
	public void RemoveScore(GetScore _score)
	{
		if(_score == null)
		{
			return;
		}
		
		bool bRemove = useScoreList.Remove(_score);
		if(bRemove)
		{
			Transform _tr = _score.transform;
			_tr.parent = tileContainer.transform;
			_tr.localPosition = Vector3.zero;
			NGUITools.MarkParentAsChanged(_score.gameObject);
			
			recycleScoreList.Add(_score);
		}
	}
	
	/// <summary>
	/// Pops the newest pooled popup and reinitializes it, or instantiates a new one under the
	/// board; in both cases it starts at the board origin.
	/// </summary>
	private GetScore RecycledScore()
	{
		GetScore _newScore = null;
		
		if(recycleScoreList.Count > 0)
		{
			_newScore = recycleScoreList[recycleScoreList.Count-1];
			_newScore.Initialize();
			
			recycleScoreList.Remove(_newScore);
			
			_newScore.transform.parent = boardBG.transform;
			NGUITools.MarkParentAsChanged(_newScore.gameObject);
			
			_newScore.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject obj = NGUITools.AddChild(boardBG.gameObject, getScorePrefab);
			if(obj != null)
			{
				_newScore = obj.gameObject.GetComponent<GetScore>();
				_newScore.Initialize();
				
				_newScore.transform.localPosition = Vector3.zero;
			}
		}
		
		return _newScore;
	}
	
	/// <summary>
	/// Combo labels appear at the origin of comboContainer rather than over a tile.
	/// </summary>
	private void AddComboLabel(int _comboValue)
	{
		ComboLabel _newCombo = RecycledCombo();
		if(_newCombo != null)
		{
			useComboList.Add(_newCombo);
			
			_newCombo.transform.localPosition = Vector3.zero;
			
			_newCombo.SetComboScore(_comboValue);
			_newCombo.ShowCombo();
		}
	}
	
	public void RemoveCombo(ComboLabel _combo)
	{
		if(_combo == null)
		{
			return;
		}
		
		bool bRemove = useComboList.Remove(_combo);
		if(bRemove)
		{
			Transform _tr = _combo.transform;
			_tr.parent = tileContainer.transform;
			_tr.localPosition = Vector3.zero;
			NGUITools.MarkParentAsChanged(_combo.gameObject);
			
			recycleComboList.Add(_combo);
		}
	}
	
	private ComboLabel RecycledCombo()
	{
		ComboLabel _newCombo = null;
		
		if(recycleComboList.Count > 0)
		{
			_newCombo = recycleComboList[recycleComboList.Count-1];
			_newCombo.Initialize();
			
			recycleComboList.Remove(_newCombo);
			
			_newCombo.transform.parent = comboContainer.transform;
			NGUITools.MarkParentAsChanged(_newCombo.gameObject);
			
			_newCombo.transform.localPosition = Vector3.zero;
		}
		else
		{
			
			GameObject obj = NGUITools.AddChild(comboContainer.gameObject, comboLabelPrefab);
			if(obj != null)
			{
				_newCombo = obj.gameObject.GetComponent<ComboLabel>();
				_newCombo.Initialize();
				
				_newCombo.transform.localPosition = Vector3.zero;
			}
		}
		
		return _newCombo;
	}
	
	private void RemoveAllBonusScore()
	{
		Queue<BonusScoreLabel> _qObj = new Queue<BonusScoreLabel>();
		foreach(BonusScoreLabel _obj in useBonusScoreList)
		{
			_qObj.Enqueue (_obj);
		}
		
		while(_qObj.Count > 0){
			BonusScoreLabel _obj = _qObj.Dequeue();
			
			RemoveBonusScore(_obj);
		}
	}
	
	private void RemoveBonusScore(BonusScoreLabel _score)
	{
		if(_score == null)
		{
			return;
		}
		
		bool bRemove = useBonusScoreList.Remove(_score);
		if(bRemove)
		{
			Transform _tr = _score.transform;
			_tr.parent = tileContainer.transform;
			_tr.localPosition = Vector3.zero;
			NGUITools.MarkParentAsChanged(_score.gameObject);
			
			recycleBonusScoreList.Add(_score);
		}
	}
	
	/// <summary>
	/// Cell backgrounds are copied into a queue before being moved to the recycle list, for the
	/// same enumeration reason as RemoveAllTile.
	/// </summary>
	private void RemoveAllTileCellBG()
	{
		Queue<UISprite> _qObj = new Queue<UISprite>();
		foreach(UISprite _obj in useTileCellBGList)
		{
			_qObj.Enqueue (_obj);
		}
		
		while(_qObj.Count > 0){
			UISprite _obj = _qObj.Dequeue();
			
			useTileCellBGList.Remove(_obj);

			Transform _tr = _obj.transform;
			_tr.parent = tileContainer.transform;
			_tr.localPosition = Vector3.zero;
			NGUITools.MarkParentAsChanged(_obj.gameObject);

			recycledTileCellBGList.Add(_obj);
		}
	}

	/// <summary>
	/// Pooled backgrounds are reparented back under the board; new ones come from tileCellBGPrefab.
	/// UpdateTileBG sets their size and position.
	/// </summary>
	public UISprite RecycledTileCellBG()
	{
		UISprite _newTileCellBG = null;
		
		if(recycledTileCellBGList.Count > 0)
		{
			_newTileCellBG = recycledTileCellBGList[recycledTileCellBGList.Count-1];

			recycledTileCellBGList.Remove(_newTileCellBG);
			
			_newTileCellBG.transform.parent = boardBG.transform;
			NGUITools.MarkParentAsChanged(_newTileCellBG.gameObject);
			
			_newTileCellBG.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject obj = NGUITools.AddChild(boardBG.gameObject, tileCellBGPrefab);
			_newTileCellBG = obj.GetComponent<UISprite>();
			_newTileCellBG.transform.localPosition = Vector3.zero;
		}
		
		return _newTileCellBG;
	}

	private BonusScoreLabel RecycledBonusScore()
	{
		BonusScoreLabel _newBonus = null;
		
		if(recycleBonusScoreList.Count > 0)
		{
			_newBonus = recycleBonusScoreList[recycleBonusScoreList.Count-1];
			
			recycleBonusScoreList.Remove(_newBonus);
			
			_newBonus.transform.parent = boardBG.transform;
			NGUITools.MarkParentAsChanged(_newBonus.gameObject);
			
			_newBonus.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject obj = NGUITools.AddChild(boardBG.gameObject, bonusScorePrefab);
			if(obj != null)
			{
				_newBonus = obj.gameObject.GetComponent<BonusScoreLabel>();
				
				_newBonus.transform.localPosition = Vector3.zero;
			}
		}
		
		return _newBonus;
	}

	#region Button Event Function
	/// <summary>
	/// Toggles between PLAYING and PAUSE along with the pause panel; in any other status, it does
	/// nothing.
	/// </summary>
	public void OnPause()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{
			pausePanel.SetActive(true);

			eGameStatus = eGAME_STATUS.kGAME_STATUS_PAUSE;
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PAUSE)
		{
			pausePanel.SetActive(false);

			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
		}
	}
	
	/// <summary>
	/// Reads UIToggle.current, so it only works when called from an NGUI toggle event.
	/// ChangeSoundValue below takes the value directly.
	/// </summary>
	public void OnChangeSE()
	{
		bSoundEffectOn = UIToggle.current.value;
		PlayerPrefs.SetInt("SoundEffect", (bSoundEffectOn ? 1 : 0));
		PlayerPrefs.Save();
	}

	public void ChangeSoundValue(bool onOff)
	{
		bSoundEffectOn = onOff;
		PlayerPrefs.SetInt("SoundEffect", (bSoundEffectOn ? 1 : 0));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Clears the result panel, hides it and starts a new game; GameStart sets the status back to
	/// PLAYING.
	/// </summary>
	public void OnRetryAgain()
	{
		if(resultPanel == null)
		{
			return;
		}
		
		resultPanel.SetResultScore(0, 0, 0);
		
		resultPanel.gameObject.SetActive(false);
		
		GameStart();
	}
	
	/// <summary>
	/// The mode, restart, item and ad-popup toggles all follow the same pattern: they open their
	/// panel from PLAYING and close it from their own state.
	/// </summary>
	public void OnModeSetting()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_MODE;

			gameModePanel.gameObject.SetActive(true);
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_MODE)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;

			gameModePanel.gameObject.SetActive(false);
		}
	}
	
	public void OnRestartPopup()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_RESTART;

			restartPanel.SetActive(true);
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_RESTART)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
			
			restartPanel.SetActive(false);
		}
	}

	public void OnItem()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_ITEM_CHOICE;

			itemChoicePanel.gameObject.SetActive(true);
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_ITEM_CHOICE)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
			
			itemChoicePanel.gameObject.SetActive(false);
		}
	}

	public void OnAdPopup()
	{
		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_PLAYING)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_AD_POPUP;
			
			adPopupPanel.gameObject.SetActive(true);
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_AD_POPUP)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
			
			adPopupPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The hammer needs at least two tiles on the board. From the item panel, the panel closes, but
	/// HAMMER_CHOICE begins only 0.1 s later; until then the status stays ITEM_CHOICE, and Update
	/// ignores board touches. From hammer mode, this cancels back to play.
	/// </summary>
	public void OnHammer()
	{
		if(useTileList.Count < 2) return;

		if(eGameStatus == eGAME_STATUS.kGAME_STATUS_ITEM_CHOICE)
		{
			StartCoroutine(PreparedHammer());
			
			itemChoicePanel.gameObject.SetActive(false);
		}
		else if(eGameStatus == eGAME_STATUS.kGAME_STATUS_HAMMER_CHOICE)
		{
			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
			Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("Canceled"), ToastPopup.TOAST_BOX_POS_TYPE.TOP, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_MIDDLE);
		}
	}

	IEnumerator PreparedHammer()
	{
		yield return new WaitForSeconds(0.1f);
		
		eGameStatus = eGAME_STATUS.kGAME_STATUS_HAMMER_CHOICE;
		
		Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("HammerCancelNotice"), ToastPopup.TOAST_BOX_POS_TYPE.TOP, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_LONG_LONG);
	}
	public void OnRestartNo()
	{
		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;

		restartPanel.SetActive(false);
	}
	
	/// <summary>
	/// Saves user data, deletes the saved history and starts a new game in the current mode.
	/// </summary>
	public void OnRestartYes()
	{
		SaveUserData();

		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
		restartPanel.SetActive(false);
		
		DeleteHistory();

		GameStart();		
	}
	
	/// <summary>
	/// Applies the chosen mode and stores each changed value in PlayerPrefs. If anything changed,
	/// it reloads the records for the new key, discards the saved history and starts a new game;
	/// otherwise the current board carries on. The mode panel is closed in both cases.
	/// </summary>
	public void SetModePlay(eGAME_TYPE mode, eGRID_TYPE grid_type, eFUNNY_TYPE funny_type)
	{
		eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;


		bool bChanged = false;
		
		if (this.eCurGameType != mode)
		{
			this.eCurGameType = mode;
			PlayerPrefs.SetInt ("GameMode", (int)this.eCurGameType);

			bChanged = true;
		}

		if (this.eCurGridType != grid_type)
		{
			this.eCurGridType = grid_type;
			PlayerPrefs.SetInt ("GridType", (int)this.eCurGridType);

			bChanged = true;
		}
		
		if (this.eCurFunnyType != funny_type)
		{
			this.eCurFunnyType = funny_type;
			PlayerPrefs.SetInt ("FunnyType", (int)this.eCurFunnyType);
			
			bChanged = true;
		}

		if(bChanged)
		{
			GetBestRecordByGameMode();
			
			DeleteHistory();
			
			GameStart();
		}

		gameModePanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Builds a title such as "CLASSIC 4x4 " (with a trailing space when there is no funny type). A
	/// value with no matching case leaves its part empty.
	/// </summary>
	private void UpdateModeTitle() {
		string _title = string.Empty;
		switch (eCurGameType) {
		case eGAME_TYPE.kGAME_TYPE_CLASSIC:
			_title = "CLASSIC";
			break;
		case eGAME_TYPE.kGAME_TYPE_STONE_TILE:
			_title = "STONE TILE";
			break;
		}
		
		string _grid = string.Empty;
		switch(eCurGridType)
		{
		case eGRID_TYPE.GRID_3X3:
			_grid = "3x3";
			break;
		case eGRID_TYPE.GRID_4X4:
			_grid = "4x4";
			break;
		case eGRID_TYPE.GRID_5X5:
			_grid = "5x5";
			break;
		case eGRID_TYPE.GRID_6X6:
			_grid = "6x6";
			break;
		case eGRID_TYPE.GRID_7X7:
			_grid = "7x7";
			break;
		case eGRID_TYPE.GRID_8X8:
			_grid = "8x8";
			break;
		}

		string _funny = string.Empty;
		switch(eCurFunnyType)
		{
		case eFUNNY_TYPE.FUNNY_NONE:
			_funny = string.Empty;
			break;
		case eFUNNY_TYPE.FUNNY_FROM_NUMBER_1:
			_funny = "FROM +1";
			break;
		case eFUNNY_TYPE.FUNNY_TIME_LIMIT:
			_funny = "TIME LIMIT";
			break;
		case eFUNNY_TYPE.FUNNY_MOVE_LIMIT:
			_funny = "MOVE LIMIT";
			break;
		}
		
		modeTitle.text = string.Format("{0} {1} {2}", _title, _grid, _funny);
	}
	
	public void OnGameExit()
	{
		SaveUserData();
		Application.Quit ();
	}
	#endregion Button Event Function
	

	/// <summary>
	/// Saves the board history unless the game has ended, and saves user data once play has moved
	/// past READY.
	/// </summary>
	void OnApplicationPause() {
		if(eGameStatus != eGAME_STATUS.kGAME_STATUS_END)
		{
			SaveHistory();
		}
		
		if(eGameStatus > eGAME_STATUS.kGAME_STATUS_READY && userData != null)
			SaveUserData();
	}
	
	/// <summary>
	/// Deletes the history file whenever a history exists in memory.
	/// </summary>
	void OnApplicationResume() {
		if(moveHistory.Count > 0)
		{
			DeleteHistory();
		}
	}

	/// <summary>
	/// last_index counts back from the newest snapshot. With 5 snapshots, 0 gives the newest and 2
	/// gives index 2; values that fall outside the list give null.
	/// </summary>
	public HistoryData GetHistoryLastIndex(int last_index)
	{
		int _index = moveHistory.Count - 1 - last_index;
		if(_index < 0 || _index > moveHistory.Count - 1)
		{
			return null;
		}

		return moveHistory[_index];
	}

	/// <summary>
	/// Undo: drops every snapshot with an index greater than data.index, restores the counters and
	/// mode from the remaining newest snapshot, and redraws the board. historyIndex is not lowered,
	/// so later snapshots still get larger indices.
	/// </summary>
	public void AtHistoryBack(HistoryData data)
	{
		if(data != null)
		{
			Queue<HistoryData> _qObj = new Queue<HistoryData>();
			foreach(HistoryData _hist in moveHistory)
			{
				if(data.index < _hist.index)
				{
					_qObj.Enqueue(_hist);
				}
			}

			while(_qObj.Count > 0)
			{
				HistoryData _obj = _qObj.Dequeue();
				moveHistory.Remove(_obj);
			}

			HistoryData _hd = moveHistory[moveHistory.Count - 1];
			iScore = _hd.score;
			iCombo = _hd.combo;
			eCurGameType = _hd.game_type;
			eCurGridType = _hd.grid_type;

			moveCount = _hd.step;
			maxNumber = _hd.number;

			UpdateLastHistoryTiles();

			Singleton<GPGSMng>.Instance.SetAchievementBoard("YOUR_ACHIEVEMENT_ID_HISTORY_BACK", (bool success) => {
				if(success)
				{
					
				}
			});

			eGameStatus = eGAME_STATUS.kGAME_STATUS_PLAYING;
			itemChoicePanel.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Reads the user data file if present, otherwise starts from a new UserData, then shows its
	/// star points.
	/// </summary>
	private void LoadUserData () {
		
		if(File.Exists(Singleton<GameConfig>.Instance.userDataFileName))
		{
			BinaryFormatter _bf = new BinaryFormatter();
			FileStream file = File.Open(Singleton<GameConfig>.Instance.userDataFileName, FileMode.Open);
			userData = (UserData)_bf.Deserialize(file);
			file.Close();
		}
		else
		{
			userData = new UserData();
		}
		
		starPointLabel.text = userData.star_point.ToString();
	}
	
	
	/// <summary>
	/// Rebuilds user data from a byte array, or starts fresh on null, then reinitializes the game,
	/// which rebuilds the board from saved history or starts a new one.
	/// </summary>
	private void LoadedUserDataCallback(byte[] data)
	{
		if (data != null)
		{
			BinaryFormatter _bf = new BinaryFormatter();
			MemoryStream _msm = new MemoryStream ();
			_msm.Write(data, 0, data.Length);
			_msm.Position = 0;
			
			userData = (UserData)_bf.Deserialize(_msm);
			_msm.Close();
		}
		else
		{
			userData = new UserData();
		}
		
		
		InitGame();
		
	}
	
	/// <summary>
	/// Serializes userData to its file, opening the existing file or creating a new one; nothing is
	/// written when userData is null.
	/// </summary>
	private void SaveUserData()
	{
		if(userData != null)
		{
			BinaryFormatter _bf = new BinaryFormatter();
			FileStream file = null;
			if(File.Exists(Singleton<GameConfig>.Instance.userDataFileName))
			{
				file = File.OpenWrite(Singleton<GameConfig>.Instance.userDataFileName);
			}
			else
			{
				file = File.Create(Singleton<GameConfig>.Instance.userDataFileName);
			}
			
			_bf.Serialize(file, userData);
			file.Close();
			
		}
	}


	public UserData GetUserData()
	{
		return userData;
	}
	
	/// <summary>
	/// When not logged in, this starts a login instead of opening the board, so the user has to tap
	/// again after logging in. OnArchiveBoardOpen works the same way.
	/// </summary>
	public void OnLeaderBoardOpen()
	{
		if(Singleton<GPGSMng>.Instance.bLogin)
		{
			Singleton<GPGSMng>.Instance.OpenLeaderBoard(null);
		}
		else
		{
			Singleton<GPGSMng>.Instance.LoginGPGS(GPGSLoginCallback);
		}
	}
	
	public void OnArchiveBoardOpen()
	{
		if(Singleton<GPGSMng>.Instance.bLogin)
		{
			Singleton<GPGSMng>.Instance.OpenAchievementBoard();
		}
		else
		{
			Singleton<GPGSMng>.Instance.LoginGPGS(GPGSLoginCallback);
		}
	}
	
	/// <summary>
	/// Adds points, caps the total at 200 with a toast, refreshes the label and saves. For example,
	/// 195 + 10 ends at 200.
	/// </summary>
	public void AddUserAdPoints(int add_points)
	{
		if(userData != null)
		{
			userData.star_point += add_points;
		}
		else
		{
			userData = new UserData();
			userData.star_point = add_points;
		}

		if(userData.star_point > 200)
		{
			userData.star_point = 200;
			string toastMsg = string.Format(Localization.Get("MaxStarPoint"), 200);
			Singleton<ToastPopup>.Instance.ShowToastBox(toastMsg, ToastPopup.TOAST_BOX_POS_TYPE.BOTTOM, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_MIDDLE);
		}
		
		starPointLabel.text = userData.star_point.ToString();

		SaveUserData();
	}

	/// <summary>
	/// With is_immediately_spend true, the cost is deducted and saved and the label refreshed; for
	/// example, 25 stars with cost 10 leaves 15. With false, it only reports whether the cost is
	/// affordable. A missing userData is replaced by a new one and the call fails.
	/// </summary>
	public bool SpentUserAdPoints(int cost_points, bool is_immediately_spend = true)
	{
		if(is_immediately_spend)
		{
			if(userData != null)
			{
				if(userData.star_point < cost_points)
				{
					return false;
				}
				
				userData.star_point -= cost_points;
			}
			else
			{
				userData = new UserData();
				return false;
			}
			
			SaveUserData();
		}
		else
		{
			if(userData != null)
			{
				if(userData.star_point < cost_points)
				{
					return false;
				}
				
				return true;
			}
			else
			{
				userData = new UserData();
				return false;
			}
		}

		starPointLabel.text = userData.star_point.ToString();
		
		return true;
	}
}
