// The host's part of the game, as Unity would do it: builds the game's scene with every serialized
// field set, runs frames, turns commands into touches, keys, clicks and popup values, and prints the
// screen as text. The tests drive the game through this class too.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class Game
{
	// Every command also runs this much simulated time.
	public const float CommandSeconds = 0.4f;

	public GameManager manager;
	/// <summary>
	/// Set by BuildScene. Swipe starts at boardPanel's position, CellPosition and Screen read
	/// board's children, and Screen prints historyBoard only while it is shown. prefabs is the
	/// inactive container of the tile, cell and popup templates.
	/// </summary>
	public GameObject boardPanel, board, historyBoard, prefabs;
	/// <summary>
	/// Every panel in scene order; OpenPanels reports them in this order.
	/// </summary>
	public GameObject[] panels;

	// Starts the game with its data (PlayerPrefs, saves) in dataPath, as a new start of the program.
	public static Game Start(string dataPath)
	{
		UnityHost.Reset(dataPath);
		var game = new Game();
		// The root is still inactive here, so no script has run Awake or OnEnable yet.
		// SetActive(true) runs them down the tree after every field is set and skips the closed
		// panels, which wake the first time they open.
		GameObject root = game.BuildScene();
		root.SetActive(true);
		UnityHost.Run(CommandSeconds);
		return game;
	}

	/// <summary>
	/// Parents the object first and then adds components, so under an inactive parent AddComponent
	/// holds back Awake and OnEnable until the tree becomes active.
	/// </summary>
	static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	static T Make<T>(string name, GameObject parent) where T : Component
	{
		return Make(name, parent, typeof(T)).GetComponent<T>();
	}

	// What the scene file holds for a script's [SerializeField] and public fields.
	static void Set(object script, string field, object value)
	{
		// GetField finds the script's own fields and public inherited ones, but not private fields
		// of a base class. An unknown name gives null and the call throws, so a renamed field
		// fails as soon as the scene is built.
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
	}

	static UISprite Sprite(string name, GameObject parent, int width, int height)
	{
		var sprite = Make<UISprite>(name, parent);
		sprite.SetDimensions(width, height);
		return sprite;
	}

	/// <summary>
	/// The method is looked up by name only when the list runs, through Behaviour.Call. A private
	/// handler therefore works, and a misspelt one is skipped without an error.
	/// </summary>
	static void Wire(List<EventDelegate> list, MonoBehaviour target, string method)
	{
		list.Add(new EventDelegate(target, method));
	}

	GameObject BuildScene()
	{
		var root = new GameObject("UI Root");
		root.SetActive(false);

		prefabs = Make("Prefabs", root);
		// Inactive so the templates never wake. Each template's own active flag stays true, so a
		// clone, which starts without a parent, wakes as soon as Instantiate builds it.
		prefabs.SetActive(false);
		GameObject tilePrefab = Make("Tile", prefabs, typeof(UISprite), typeof(Tile), typeof(BoxCollider2D));
		tilePrefab.tag = "Tile";
		// The label hangs under the tile, and Instantiate points each clone's tileLabel at the
		// clone's own label.
		tilePrefab.GetComponent<Tile>().tileLabel = Make<UILabel>("Label", tilePrefab);
		GameObject cellPrefab = Make("TileCellBG", prefabs, typeof(UISprite));
		GameObject scorePrefab = Make("GetScore", prefabs, typeof(GetScore));
		scorePrefab.GetComponent<GetScore>().label = Make<UILabel>("ScorePopup", scorePrefab);
		GameObject comboPrefab = Make("ComboLabel", prefabs, typeof(ComboLabel));
		comboPrefab.GetComponent<ComboLabel>().label = Make<UILabel>("ComboText", comboPrefab);
		GameObject bonusPrefab = Make("BonusScore", prefabs, typeof(BonusScoreLabel), typeof(UILabel));

		GameObject gm = Make("GameManager", root, typeof(AudioSource), typeof(GameManager));
		manager = gm.GetComponent<GameManager>();
		Set(manager, "nguiCamera", Make<Camera>("Camera", root));
		Set(manager, "modeTitle", Make<UILabel>("ModeTitle", root));
		Set(manager, "score", Make<UILabel>("Score", root));
		Set(manager, "bestScore", Make<UILabel>("Best", root));
		Set(manager, "starPointLabel", Make<UILabel>("StarPoints", root));
		Set(manager, "googlePlayLeaderBoard", Make<UIButton>("LeaderBoardButton", root));
		Set(manager, "googlePlayArchiveBoard", Make<UIButton>("AchievementsButton", root));

		UISprite panelBG = Sprite("BoardPanel", root, 720, 720);
		boardPanel = panelBG.gameObject;
		var boardCollider = boardPanel.AddComponent<BoxCollider2D>();
		boardCollider.size = new Vector2(720, 720);
		boardPanel.tag = "Board";
		board = Make("Board", boardPanel, typeof(UISprite));
		Set(manager, "boardPanelBG", panelBG);
		Set(manager, "boardBG", board.GetComponent<UISprite>());
		Set(manager, "comboContainer", Make("Combo", root));
		GameObject recycled = Make("TileContainer", root);
		// Inactive, so anything moved under it is no longer active in the hierarchy and drops out
		// of FindObjectsOfType and Labels.
		recycled.SetActive(false);
		Set(manager, "tileContainer", recycled);
		Set(manager, "tilePrefab", tilePrefab);
		Set(manager, "tileCellBGPrefab", cellPrefab);
		Set(manager, "getScorePrefab", scorePrefab);
		Set(manager, "comboLabelPrefab", comboPrefab);
		Set(manager, "bonusScorePrefab", bonusPrefab);
		var clip = new AudioClip();
		clip.name = "BlockMove";
		manager.blockMoveClip = clip;
		manager.touchScreenToResult = Make("TouchScreenToResult", root);
		manager.touchScreenToResult.SetActive(false);

		// Panels: all closed at the start.
		var pause = Make<PausePanel>("PausePanel", root);
		var toggle = Make<UIToggle>("Sound", pause.gameObject);
		// Set before the handler is wired: the value goes from false to true and runs onChange
		// while the list is still empty, so OnChangeSE does not run while the scene is built.
		toggle.value = true;
		Wire(toggle.onChange, manager, "OnChangeSE");
		Set(pause, "toggle", toggle);
		Set(pause, "googlePlayBtn", Make<UIButton>("GooglePlayButton", pause.gameObject));
		Set(pause, "googlePlayStatusLabel", Make<UILabel>("GooglePlayStatus", pause.gameObject));
		Set(pause, "sndOnBtn", Make<UIButton>("SoundOnButton", pause.gameObject));
		Set(pause, "sndOffBtn", Make<UIButton>("SoundOffButton", pause.gameObject));
		manager.pausePanel = pause.gameObject;

		manager.restartPanel = Make("RestartPanel", root);

		var result = Make<ResultPanel>("ResultPanel", root);
		foreach (string field in new[] { "bestScoreValue", "bestNumberValue", "bestComboValue", "scoreValue", "numberValue", "comboValue" })
			Set(result, field, Make<UILabel>(field, result.gameObject));
		manager.resultPanel = result;

		var mode = Make<PlayModePanel>("PlayModePanel", root);
		// Each tuple holds the popup's object name, the panel field it fills and the panel handler
		// its onChange calls. The set command finds a popup by this name, ignoring case.
		foreach (var popup in new[] { ("Grid", "gridPopupList", "OnChangeGridMode"), ("Mode", "modePopupList", "OnChangeGameMode"), ("Variant", "funnyPopupList", "OnChangeFunnyType") })
		{
			var list = Make<UIPopupList>(popup.Item1, mode.gameObject);
			Wire(list.onChange, mode, popup.Item3);
			Set(mode, popup.Item2, list);
		}
		Set(manager, "gameModePanel", mode);

		var item = Make<ItemChoicePanel>("ItemChoicePanel", root);
		Set(item, "itemBtns", new[] { Make<UIButton>("UndoTab", item.gameObject), Make<UIButton>("HammerTab", item.gameObject), Make<UIButton>("MergeTab", item.gameObject) });
		// It sits under the item panel, so it wakes only the first time the item panel opens.
		var history = Make<HistoryChoicePanel>("HistoryChoicePanel", item.gameObject);
		Set(history, "historyPanel", Sprite("HistoryPanel", history.gameObject, 720, 1000));
		UISprite historySprite = Sprite("HistoryBoard", history.gameObject, 540, 540);
		historyBoard = historySprite.gameObject;
		Set(history, "historyBoard", historySprite);
		GameObject historyRecycled = Make("HistoryTileContainer", history.gameObject);
		historyRecycled.SetActive(false);
		Set(history, "tileContainer", historyRecycled);
		Set(history, "undoTitle", Make<UILabel>("UndoTitle", history.gameObject));
		Set(history, "applyBtn", Make<UIButton>("ApplyButton", history.gameObject));
		GameObject starContainer = Make("StarPointCost", history.gameObject);
		Set(history, "startPointContainer", starContainer);
		Set(history, "starPointCostValue", Make<UILabel>("StarPointCostValue", starContainer));
		Set(history, "tilePrefab", tilePrefab);
		Set(history, "tileCellBGPrefab", cellPrefab);
		var hammer = Make<HammerChoicePanel>("HammerChoicePanel", item.gameObject);
		Set(hammer, "hammerComment", Make<UILabel>("HammerComment", hammer.gameObject));
		GameObject merge = Make("MergeChoicePanel", item.gameObject);
		Set(item, "choicePanels", new[] { history.gameObject, hammer.gameObject, merge });
		Set(manager, "itemChoicePanel", item);

		var ad = Make<AdPopupPanel>("AdPopupPanel", root);
		Set(manager, "adPopupPanel", ad);

		panels = new[] { pause.gameObject, manager.restartPanel, result.gameObject, mode.gameObject, item.gameObject, history.gameObject, hammer.gameObject, merge, ad.gameObject };
		foreach (GameObject panel in panels)
			if (panel.transform.parent == root.transform)
				panel.SetActive(false);
		return root;
	}

	// Runs one command line; false on "quit" or once the game has quit.
	public bool Command(string line)
	{
		// Splits into at most three words, and the third keeps the rest of the line with its
		// spaces, so "set Variant a b" sets the value "a b".
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
		case "quit":
			return false;
		case "left": Swipe(-1, 0); break;
		case "right": Swipe(1, 0); break;
		case "up": Swipe(0, 1); break;
		case "down": Swipe(0, -1); break;
		case "tap":
			Vector2 cell = CellPosition(int.Parse(words[1]), int.Parse(words[2]));
			UnityHost.Touch(TouchPhase.Began, cell);
			UnityHost.Touch(TouchPhase.Ended, cell);
			break;
		case "escape": UnityHost.KeyUp(KeyCode.Escape); break;
		case "click": Click(words[1]); break;
		case "set": SetValue(words[1], words[2]); break;
		case "wait": UnityHost.Run(float.Parse(words[1])); break;
		case "pause": UnityHost.ApplicationPause(true); break;
		// An unknown command runs no time and keeps the loop going.
		default:
			Console.WriteLine("unknown command: " + line);
			return true;
		}
		// Runs after every known command, so "wait 1" advances 1.4 s in all.
		UnityHost.Run(CommandSeconds);
		// Gives false once Application.quitRequested is set during those frames, so Program stops
		// reading.
		return !Application.quitRequested;
	}

	// A swipe on the board: touch began in its middle, moved 100 points that way, ended.
	void Swipe(int dx, int dy)
	{
		// Uses the board panel's world position: "left" from (0, 0) touches (0, 0), moves to
		// (-100, 0) and ends there.
		Vector2 from = boardPanel.transform.position;
		Vector2 to = new Vector2(from.x + dx * 100, from.y + dy * 100);
		UnityHost.Touch(TouchPhase.Began, from);
		UnityHost.Touch(TouchPhase.Moved, to);
		UnityHost.Touch(TouchPhase.Ended, to);
	}

	// The middle of board cell x,y, laid out as the game lays the cells: a 25-point margin and a
	// 10-point gap between cells of the cell backgrounds' width.
	Vector2 CellPosition(int x, int y)
	{
		// Takes the first active non-tile sprite under the board as a cell background. Tiles carry
		// a UISprite too, so their Tile component is what excludes them.
		int width = Children<UISprite>(board, false)[0].width;
		Vector3 origin = board.transform.position;
		// Y grows upward, which matches Grid putting tileY 0 on the bottom row. With width 160,
		// cell 1,2 lies at origin + (25 + 170 + 80, 25 + 340 + 80) = (275, 445).
		return new Vector2(origin.x + 25 + x * (width + 10) + width * 0.5f, origin.y + 25 + y * (width + 10) + width * 0.5f);
	}

	// What an NGUI button does: calls the public handler on the active object, e.g. GameManager.OnPause.
	void Click(string target)
	{
		string[] parts = target.Split('.');
		// Searches only scripts on active objects, in creation order, and uses the first with that
		// class name, so a handler on a closed panel prints "no active". GetMethod finds public
		// methods only, and Invoke passes no arguments.
		foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
			if (script.GetType().Name == parts[0])
			{
				script.GetType().GetMethod(parts[1]).Invoke(script, null);
				return;
			}
		Console.WriteLine("no active " + parts[0]);
	}

	// A popup's or the sound toggle's value, by the object's name; its onChange runs.
	void SetValue(string name, string value)
	{
		// Every active popup and toggle with that name gets the value. One that already holds the
		// value runs no onChange, and the Sound toggle is found only while the pause panel is
		// open.
		foreach (UIPopupList popup in Object.FindObjectsOfType<UIPopupList>())
			if (popup.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				popup.value = value;
		foreach (UIToggle toggle in Object.FindObjectsOfType<UIToggle>())
			if (toggle.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				toggle.value = bool.Parse(value);
	}

	// The active children of a board that are (or, with tiles false, are not) tiles.
	static List<T> Children<T>(GameObject parent, bool tiles) where T : Component
	{
		var found = new List<T>();
		for (int i = 0; i < parent.transform.childCount; i++)
		{
			GameObject child = parent.transform.GetChild(i).gameObject;
			// Checks activeSelf rather than activeInHierarchy, so the children still count while
			// the board's panel is hidden. Only direct children are examined.
			if (child.activeSelf && child.GetComponent<T>() != null && (child.GetComponent<Tile>() != null) == tiles)
				found.Add(child.GetComponent<T>());
		}
		return found;
	}

	// The board's numbers, top row first: "." is an empty cell and "#" the stone tile.
	public static string[,] Grid(GameObject boardObject)
	{
		// Gets the side length from the count of cell backgrounds: 16 gives 4, and 25 gives 5.
		int n = (int)Math.Round(Math.Sqrt(Children<UISprite>(boardObject, false).Count));
		var grid = new string[n, n];
		foreach (Tile tile in Children<Tile>(boardObject, true))
			if (tile.tileX < n && tile.tileY < n && !(tile.IsMerged && !tile.IsMergeBaseTile))
				grid[n - 1 - tile.tileY, tile.tileX] = tile.tileNumber == 0 ? "#" : tile.tileNumber.ToString();
		return grid;
	}

	static void PrintGrid(StringBuilder sb, string[,] grid)
	{
		for (int row = 0; row < grid.GetLength(0); row++)
		{
			for (int x = 0; x < grid.GetLength(1); x++)
				sb.Append((grid[row, x] ?? ".").PadLeft(6));
			sb.AppendLine();
		}
	}

	// The names of the open panels, in the scene's order.
	public List<string> OpenPanels()
	{
		var open = new List<string>();
		foreach (GameObject panel in panels)
			if (panel.activeInHierarchy)
				open.Add(panel.name);
		return open;
	}

	public string Screen()
	{
		var sb = new StringBuilder();
		PrintGrid(sb, Grid(board));
		if (historyBoard.activeInHierarchy)
		{
			sb.AppendLine("undo preview:");
			PrintGrid(sb, Grid(historyBoard));
		}
		List<string> open = OpenPanels();
		sb.AppendLine("open: " + (open.Count == 0 ? "-" : string.Join(", ", open)));
		foreach (UILabel label in Labels())
			sb.AppendLine(label.name + ": " + label.text);
		return sb.ToString();
	}

	// Every active label with text, but the tiles' own.
	public static List<UILabel> Labels()
	{
		var found = new List<UILabel>();
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			if (label.text != string.Empty && label.transform.parent.GetComponent<Tile>() == null)
				found.Add(label);
		return found;
	}

	public static string Label(string name)
	{
		// Returns the first match in Labels' order, or null when the label is inactive, empty or
		// missing.
		foreach (UILabel label in Labels())
			if (label.name == name)
				return label.text;
		return null;
	}
}
