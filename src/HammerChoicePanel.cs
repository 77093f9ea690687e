/*
 * Fills the hammer prompt with the same 10-point cost that ItemChoicePanel.OnHammerApply charges.
 */
using UnityEngine;

public class HammerChoicePanel : MonoBehaviour {
	[SerializeField]
	UILabel hammerComment;

	// Use this for initialization
	void Start () {
		
	}

	void OnEnable()
	{
		hammerComment.text = string.Format(Localization.Get("ChoiceHammer"), 10);
	}
}
