/*
 * Lets the player pick game mode, grid size and special rule from three popup lists. InitPopup
 * reads the stored choices from PlayerPrefs and shows them. It runs on Awake and on every enable,
 * so reopening the panel drops any choice that was not applied. The OnChange handlers only map
 * popup text to enum values in fields. Nothing reaches GameManager until OnApplyModePopup sends
 * all three together.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayModePanel : MonoBehaviour {
	[SerializeField]
	UIPopupList gridPopupList;
	[SerializeField]
	UIPopupList modePopupList;
	[SerializeField]
	UIPopupList	funnyPopupList;

	List<string> modeDescStr;

	eGAME_TYPE	eGameMode;
	eGRID_TYPE	eGridType;
	eFUNNY_TYPE	eFunnyType;

	// Use this for initialization
	void Awake () {
		modeDescStr = new List<string>();
		// Sets the language from the system language name before the localized mode descriptions
		// are read.
		Localization.language = Application.systemLanguage.ToString();
		modeDescStr.Add(Localization.Get("ClassicDesc"));
		modeDescStr.Add(Localization.Get("StoneTileDesc"));

		InitPopup();
	}

	void Start () {
		
	}

	void InitPopup()
	{
		eGameMode = (eGAME_TYPE)PlayerPrefs.GetInt("GameMode", (int)eGAME_TYPE.kGAME_TYPE_CLASSIC);
		// A stored value that no case matches leaves the popup showing whatever it already held.
		switch(eGameMode)
		{
		case eGAME_TYPE.kGAME_TYPE_CLASSIC:
			modePopupList.value = "CLASSIC";
			break;
		case eGAME_TYPE.kGAME_TYPE_STONE_TILE:
			modePopupList.value = "STONE TILE";
			break;
		}

		eGridType = (eGRID_TYPE)PlayerPrefs.GetInt("GridType", (int)eGRID_TYPE.GRID_4X4);
		switch(eGridType)
		{
		case eGRID_TYPE.GRID_3X3:
			gridPopupList.value = "3x3";
			break;
		case eGRID_TYPE.GRID_4X4:
			gridPopupList.value = "4x4";
			break;
		case eGRID_TYPE.GRID_5X5:
			gridPopupList.value = "5x5";
			break;
		case eGRID_TYPE.GRID_6X6:
			gridPopupList.value = "6x6";
			break;
		case eGRID_TYPE.GRID_7X7:
			gridPopupList.value = "7x7";
			break;
		case eGRID_TYPE.GRID_8X8:
			gridPopupList.value = "8x8";
			break;
		default:
			break;
		}

		eFunnyType = (eFUNNY_TYPE)PlayerPrefs.GetInt("FunnyType", (int)eFUNNY_TYPE.FUNNY_NONE);
		switch(eFunnyType)
		{
		case eFUNNY_TYPE.FUNNY_NONE:
			funnyPopupList.value = "NONE";
			break;
		case eFUNNY_TYPE.FUNNY_FROM_NUMBER_1:
			funnyPopupList.value = "FROM +1";
			break;
		case eFUNNY_TYPE.FUNNY_TIME_LIMIT:
			funnyPopupList.value = "TIME LIMIT";
			break;
		case eFUNNY_TYPE.FUNNY_MOVE_LIMIT:
			funnyPopupList.value = "MOVE LIMIT";
			break;
		}
	}

	void OnEnable()
	{
		InitPopup();
	}

	public void OnChangeGameMode()
	{
		// These strings must match the popup's item text exactly. Any other text leaves eGameMode
		// unchanged.
		string mode = modePopupList.value;
		if(mode == "CLASSIC")
		{
			eGameMode = eGAME_TYPE.kGAME_TYPE_CLASSIC;
		}
		else if(mode == "STONE TILE")
		{
			eGameMode = eGAME_TYPE.kGAME_TYPE_STONE_TILE;
		}
		else
		{
		
		}

	}

	public void OnChangeGridMode()
	{
		// An unmatched value leaves eGridType as it was, so a missing item is ignored.
		string val = gridPopupList.value;

		if(val == "3x3")
		{
			eGridType = eGRID_TYPE.GRID_3X3;
		}
		else if(val == "4x4")
		{
			eGridType = eGRID_TYPE.GRID_4X4;
		}
		else if(val == "5x5")
		{
			eGridType = eGRID_TYPE.GRID_5X5;
		}
		else if(val == "6x6")
		{
			eGridType = eGRID_TYPE.GRID_6X6;
		}
		else if(val == "7x7")
		{
			eGridType = eGRID_TYPE.GRID_7X7;
		}
		else if(val == "8x8")
		{
			eGridType = eGRID_TYPE.GRID_8X8;
		}
	}

	public void OnChangeFunnyType()
	{
		string val = funnyPopupList.value;

		if(val == "NONE")
		{
			eFunnyType = eFUNNY_TYPE.FUNNY_NONE;
		}
		else if(val == "FROM +1")
		{
			eFunnyType = eFUNNY_TYPE.FUNNY_FROM_NUMBER_1;
		}
		else if(val == "TIME LIMIT")
		{
			eFunnyType = eFUNNY_TYPE.FUNNY_TIME_LIMIT;
		}
		else if(val == "MOVE LIMIT")
		{
			eFunnyType = eFUNNY_TYPE.FUNNY_MOVE_LIMIT;
		}


	}

	public void OnApplyModePopup()
	{
		// Applies the three current fields, which hold either the stored choices or whatever the
		// popups changed since the last enable.
		GameManager.Instance.SetModePlay(eGameMode, eGridType, eFunnyType);
	}

}
