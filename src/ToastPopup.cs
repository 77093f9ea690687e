/*
 * Shows one message at a time on a label it makes in Awake. ShowToastBox sets the text, height and
 * countdown and shows the label, and Update hides it when the countdown runs out. A new message
 * replaces the current one and restarts its timer.
 */
using UnityEngine;

public class ToastPopup : Singleton<ToastPopup> {
	public enum TOAST_BOX_POS_TYPE : int
	{
		TOP,
		MIDDLE,
		BOTTOM,
	}

	public enum TOAST_BOX_SHOW_TYPE : int
	{
		TOAST_BOX_SHORT,
		TOAST_BOX_MIDDLE,
		TOAST_BOX_LONG_LONG,
	}

	// Indexed by TOAST_BOX_POS_TYPE and TOAST_BOX_SHOW_TYPE.
	static readonly float[] posY = { 300f, 0f, -300f };
	static readonly float[] showSeconds = { 1.5f, 2.5f, 4.0f };

	UILabel	toastLabel;
	float	remainTime;

	void Awake()
	{
		// The popup is created from code, so it makes its own label.
		GameObject obj = new GameObject("Toast");
		obj.transform.parent = transform;
		toastLabel = obj.AddComponent<UILabel>();
		obj.SetActive(false);
	}

	void Update()
	{
		// remainTime stays at or below zero between messages, so Update does nothing then.
		if(remainTime > 0f)
		{
			remainTime -= Time.deltaTime;
			if(remainTime <= 0f)
				toastLabel.gameObject.SetActive(false);
		}
	}

	public void ShowToastBox(string msg, TOAST_BOX_POS_TYPE posType, TOAST_BOX_SHOW_TYPE showType)
	{
		toastLabel.text = msg;
		toastLabel.transform.localPosition = new Vector3(0, posY[(int)posType], 0);
		remainTime = showSeconds[(int)showType];
		toastLabel.gameObject.SetActive(true);
	}
}
