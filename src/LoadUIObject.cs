/*
 * Holds the start-up scene's UI references: the loading bar, mask and text, the log-in buttons,
 * the intro-end canvas, the exit panel and two audio sources. LoadUIEvent reads and changes them
 * through Instance.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LoadUIObject : MonoBehaviour
{
    public Transform _loadingBar;
    /// <summary>
    /// LoadUIEvent sets this width between 0 and 451 to show loading progress.
    /// </summary>
    public Transform _loadingMask;
    public TextMeshProUGUI _loadingText;

    public GameObject _btnGuest;
    public GameObject _btnFacebook;
    public GameObject _btnPlay;
    public GameObject _btnGameService;

    public GameObject _introEndCanvas;
    public GameObject _panelExit;

    public AudioSource  _loadBg;
    public AudioSource  _buttonClick;

    /////////////////////////////////////////////////
    private static LoadUIObject _instance;
    /// <summary>
    /// Found in the scene on first use. A fallback created on a new "UILayer" object has every
    /// reference unassigned.
    /// </summary>
    public static LoadUIObject Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(LoadUIObject)) as LoadUIObject;
                if (!_instance)
                {
                    GameObject uiLayer = new GameObject("UILayer");
                    _instance = uiLayer.AddComponent(typeof(LoadUIObject)) as LoadUIObject;
                }
            }
            return _instance;
        }
    }
    /////////////////////////////////////////////////
}
