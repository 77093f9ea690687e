/*
 * Settings panel for sound and the Google Play Games login. SoundCheck turns the "SoundEffect"
 * PlayerPrefs value into toggle and button states, and it runs again after each sound change is
 * sent to GameManager. The login button either logs out at once or starts a login and waits for
 * GPGSLoginCallback. Both paths record the result in the "GPGSLogin" pref.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour {
	[SerializeField]
	UIToggle	toggle;
	[SerializeField]
	UIButton	googlePlayBtn;
	[SerializeField]
	UILabel		googlePlayStatusLabel;
	[SerializeField]
	UIButton	sndOnBtn;
	[SerializeField]
	UIButton	sndOffBtn;


	// Use this for initialization
	void Awake () {
		SoundCheck();
	}

	void OnEnable()
	{
		SoundCheck();

		if(Singleton<GPGSMng>.Instance.bLogin)//login
		{
			googlePlayStatusLabel.text = "LogOut";
		}
		else
		{
			googlePlayStatusLabel.text = "LogIn";
		}
	}

	void SoundCheck()
	{
		if(PlayerPrefs.HasKey("SoundEffect"))
		{
			int val = PlayerPrefs.GetInt("SoundEffect");
			toggle.value = val != 0;
			// The button for the current setting is disabled: a stored 1 disables "on", and any
			// other value disables "off".
			if(val == 1)
			{
				sndOnBtn.isEnabled = false;
				sndOffBtn.isEnabled = true;
			}
			else
			{
				sndOnBtn.isEnabled = true;
				sndOffBtn.isEnabled = false;
			}
		}
		else
		{
			// With no saved key, sound counts as on.
			toggle.value = true;
			sndOnBtn.isEnabled = false;
			sndOffBtn.isEnabled = true;
		}
	}


	public void SoundOn()
	{
		GameManager.Instance.ChangeSoundValue(true);
		SoundCheck();
	}

	public void SoundOff()
	{
		GameManager.Instance.ChangeSoundValue(false);
		SoundCheck();
	}

	public void OnGooglePlay()
	{
		if(Singleton<GPGSMng>.Instance.bLogin)
		{
			Singleton<GPGSMng>.Instance.LogoutGPGS();
			googlePlayStatusLabel.text = "LogIn";
			PlayerPrefs.SetInt("GPGSLogin", 0);
			PlayerPrefs.Save();
		}
		else
		{
			// The label is not changed here; it is updated when GPGSLoginCallback reports the
			// result.
			Singleton<GPGSMng>.Instance.LoginGPGS(GPGSLoginCallback);
		}
	}

	public void GPGSLoginCallback(bool bLogin)
	{
		if(bLogin)
		{
			googlePlayStatusLabel.text = "LogOut";
			PlayerPrefs.SetInt("GPGSLogin", 1);
			PlayerPrefs.Save();
		}
		else
		{
			googlePlayStatusLabel.text = "LogIn";
			PlayerPrefs.SetInt("GPGSLogin", 0);
			PlayerPrefs.Save();
		}
		// The result is passed on to GameManager after the label and pref are updated.
		GameManager.Instance.GPGSLoginCallback(bLogin);
	}

	public void OpenUrlAppRate()
	{
		Application.OpenURL("market://details?id=com.quaberel.unlimited2048");
	}
}
