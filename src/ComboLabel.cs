using UnityEngine;

public class ComboLabel : MonoBehaviour {
	public UILabel	label;

	public void Initialize()
	{
		TweenAlpha.Begin(label.gameObject, 0, 1);
		transform.localScale = Vector3.one;
	}

	public void SetComboScore(int iCombo)
	{
		label.text = string.Format("COMBO +{0}", iCombo);
	}

	public void ShowCombo()
	{
		// The label grows for 0.3 s, then fades out; it goes back to the pool when the fade ends.
		TweenScale.Begin(gameObject, 0.3f, new Vector3(1.2f, 1.2f, 1.0f)).method = UITweener.Method.EaseOut;
		TweenAlpha tAlpha = TweenAlpha.Begin(label.gameObject, 0.5f, 0.0f);
		tAlpha.delay = 0.5f;
		tAlpha.AddOnFinished(new EventDelegate(this, "ShowComboAnimationEnded"));
	}

	void ShowComboAnimationEnded()
	{
		GameManager.Instance.RemoveCombo(this);
	}
}
