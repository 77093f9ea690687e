/*
 * Switches between three item tabs, with index 0 for undo, 1 for hammer and 2 for merge. The
 * selected tab's button is disabled and only its panel is active. Enabling the panel always opens
 * the undo tab, and the hammer apply charges 10 points before GameManager.OnHammer runs.
 */
using UnityEngine;

public class ItemChoicePanel : MonoBehaviour {
	[SerializeField]
	UIButton[]	itemBtns;

	[SerializeField]
	GameObject[] choicePanels;

	// Use this for initialization
	void Start () {
		
	}

	void OnEnable()
	{
		// Indexes 0 to 2 are used directly, so both arrays need at least three entries.
		choicePanels[0].SetActive(true);
		choicePanels[1].SetActive(false);
		choicePanels[2].SetActive(false);

		itemBtns[0].isEnabled = false;
		itemBtns[1].isEnabled = true;
		itemBtns[2].isEnabled = true;
	}

	void UpdateBtnsDisabled(int btn_index)
	{
		for(int i=0; i<itemBtns.Length; ++i)
		{
			if(i == btn_index)
			{
				itemBtns[i].isEnabled = false;
			}
			else
			{
				itemBtns[i].isEnabled = true;
			}
		}
	}

	void UpdatePanelEnable(int btn_index)
	{
		for(int i=0; i<choicePanels.Length; ++i)
		{
			if(i == btn_index)
			{
				choicePanels[i].SetActive(true);
			}
			else
			{
				choicePanels[i].SetActive(false);
			}
		}
	}


	public void OnUndo()
	{
		UpdateBtnsDisabled(0);
		UpdatePanelEnable(0);
	}


	public void OnHammer()
	{
		UpdateBtnsDisabled(1);
		UpdatePanelEnable(1);
	}

	public void OnMerge()
	{
		UpdateBtnsDisabled(2);
		UpdatePanelEnable(2);
	}

	public void OnHammerApply()
	{
		// Nothing happens on the board when the spend fails; only the "LackPoints" toast is shown.
		bool enoughAdPoints = GameManager.Instance.SpentUserAdPoints(10, false);
		if(enoughAdPoints)
		{
			GameManager.Instance.OnHammer();
		}
		else
		{
			Singleton<ToastPopup>.Instance.ShowToastBox(Localization.Get("LackPoints"), ToastPopup.TOAST_BOX_POS_TYPE.MIDDLE, ToastPopup.TOAST_BOX_SHOW_TYPE.TOAST_BOX_SHORT);
		}

	}
}
