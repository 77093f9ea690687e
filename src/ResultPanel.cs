/*
 * Shows the finished game's score, top number and combo next to the best records stored in
 * PlayerPrefs. The records are keyed by the current GameManager game, grid and special-rule types.
 */
using UnityEngine;

public class ResultPanel : MonoBehaviour {
	[SerializeField]
	UILabel	bestScoreValue;
	[SerializeField]
	UILabel bestNumberValue;
	[SerializeField]
	UILabel	bestComboValue;

	[SerializeField]
	UILabel scoreValue;
	[SerializeField]
	UILabel numberValue;
	[SerializeField]
	UILabel comboValue;

	public void SetResultScore(int score, int number, int combo)
	{
		// Fills only the current-run labels. The best values are refreshed separately on each
		// enable.
		scoreValue.text = score.ToString();
		numberValue.text = number.ToString();
		comboValue.text = combo.ToString();
	}

	void OnEnable()
	{
		InitBestRecord();
	}

	void InitBestRecord()
	{
		string strKey;
		GameManager gm = GameManager.Instance;
		//BestScore
		strKey = string.Format("{0}_{1}_{2}_BestScoreRecord", (int)gm.GameType, (int)gm.GridType, (int)gm.FunnyType);
		int bestScore = PlayerPrefs.GetInt(strKey);
		bestScoreValue.text = bestScore.ToString();
		//Number
		strKey = string.Format("{0}_{1}_{2}_BestNumberRecord", (int)gm.GameType, (int)gm.GridType, (int)gm.FunnyType);
		int bestNumber = PlayerPrefs.GetInt(strKey);
		bestNumberValue.text = bestNumber.ToString();
		//Combo
		strKey = string.Format("{0}_{1}_{2}_BestComboRecord", (int)gm.GameType, (int)gm.GridType, (int)gm.FunnyType);
		int bestCombo = PlayerPrefs.GetInt(strKey);
		bestComboValue.text = bestCombo.ToString();

	}
}
