/*
 * Runs the splash step: it flags a screen of exactly 768 by 1024, loads the main resources and
 * shows the second logo after 0.3 seconds. It also sets up push notifications, cancels pending
 * Android notifications and creates a medium banner, then loads LoadScene when the 1.8-second
 * sequence ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class Intro : MonoBehaviour {

    void Awake()
    {
        if(Screen.width == 768 && Screen.height == 1024)
        {
            StaticValues._isIpadMini = true;
        }
    }

	void Start ()
	{
		Sequence mySeq = DOTween.Sequence().AppendInterval(0.3f);
		MainScript.Instance.SetMainResource();

		mySeq.AppendCallback(() => {
			IntroUIObjects.Instance._logoImage2.SetActive(true);
		});

		mySeq.AppendInterval(1.5f);

		OneSignal.StartInit(Define.OneSignalId, Define.GoogleProjId)
			.InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
			.Settings(new System.Collections.Generic.Dictionary<string,bool> {{"kOSSettingsAutoPrompt", false}})
			.EndInit();

		Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();

		// The banner is created here but hidden right away.
		BannerAds.Instance.Init(BannerAds.BannerType.Medium);
		BannerAds.Instance.Hide(BannerAds.BannerType.Medium);

		mySeq.OnComplete( () => {
			SceneManager.LoadScene("LoadScene");
		});

	}
}
