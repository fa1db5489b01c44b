/*
 * Prepares the login screen. It keeps the screen awake, initialises the animation helper, shows
 * the title image that matches the system language, and initialises the Facebook SDK if needed.
 * Whether the SDK was just initialised or already running, InitLoad then shows the play button for
 * a logged-in user or the guest and Facebook buttons otherwise, plus the game service button.
 */
using DG.Tweening;
using Facebook.Unity;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    public Image _titleBase;
    public Image _titleJapan;
    public Image _titleChina;

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DGSingleton<DGAnimation>.Instance.Init();

        if (Application.systemLanguage == SystemLanguage.ChineseSimplified || 
            Application.systemLanguage == SystemLanguage.ChineseTraditional || 
            Application.systemLanguage == SystemLanguage.Chinese) {
            _titleChina.gameObject.SetActive(true);
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese) {
            _titleJapan.gameObject.SetActive(true);
        }else
        {
            _titleBase.gameObject.SetActive(true);
        }

        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
            Debug.Log("FB Init");
        }
        else
        {
            FB.ActivateApp();
            Debug.Log("FB ActivateApp");
            InitLoad();
        }
    }

    private void InitCallback()
    {
        // InitLoad runs on both outcomes, so the buttons still appear even if the SDK failed to
        // start.
        if (FB.IsInitialized)
        {
            Debug.Log("FB Initialized");
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }

        InitLoad();

    }
    private void InitLoad()
    {
        if (FB.IsLoggedIn)
        {
            LoadUIObject.Instance._btnPlay.SetActive(true);
        }
        else
        {
            LoadUIObject.Instance._btnGuest.SetActive(true);
            LoadUIObject.Instance._btnFacebook.SetActive(true);
        }

        LoadUIObject.Instance._btnGameService.SetActive(true);
    }

    /// <summary>
    /// Stops game time while the SDK's own interface covers the game, and restores normal speed
    /// once the game is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    

    void Start()
    {

    }
}
