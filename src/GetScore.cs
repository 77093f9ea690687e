/*
 * Drives a floating "+score" label. Initialize makes the label opaque at once and SetScore fills
 * in the text. ShowScore then lifts the label and fades it, and asks GameManager to remove it once
 * the move ends.
 */
using UnityEngine;

public class GetScore : MonoBehaviour {
	public UILabel	label;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Initialize()
	{
		TweenAlpha.Begin(label.gameObject, 0, 1);
	}

	public void SetScore(int iScore)
	{
		// The N0 format adds group separators and no decimals, so 12345 shows as "+12,345".
		label.text = string.Format("+{0:N0}", iScore);
	}

	public void ShowScore()
	{
		Vector3 vRet = transform.localPosition;
		// The rise and the fade both end at 0.5 s: the fade waits 0.3 s, then runs for 0.2 s.
		vRet.y += 50;
		TweenPosition tRet = TweenPosition.Begin(gameObject, 0.5f, vRet);
		tRet.method = UITweener.Method.EaseOut;
		tRet.AddOnFinished(new EventDelegate(this, "ShowScoreAnimationEnded"));

		TweenAlpha tAlpha = TweenAlpha.Begin(label.gameObject, 0.2f, 0.0f);
		tAlpha.delay = 0.3f;
	}

	void ShowScoreAnimationEnded()
	{
		GameManager.Instance.RemoveScore(this);
	}
}
