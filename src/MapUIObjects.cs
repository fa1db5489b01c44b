/*
 * Holds references to the map screen's panels, row templates, sprites, sounds and text fields as
 * public fields that other code reads through the static Instance. The event panel code, for
 * example, indexes _panelEventObject's children by position and instantiates the _noteListAsk,
 * _noteListSend and _moreButton templates. The class has no logic of its own beyond locating or
 * creating the single instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapUIObjects : MonoBehaviour
{
    public Transform _panelsParent;

    // panel GameObject 
    public GameObject _panelStartObject;
    public GameObject _panelMailObject;
    public GameObject _panelFriendsObject;
    public GameObject _panelAchieveObject;
    public GameObject _panelHeartObject;
    public GameObject _panelSettingObject;
    public GameObject _panelSendOrAskObject;
    public GameObject _panelEventObject;
    public GameObject _panelShopObject;
    public GameObject _panelSelectFriendObject;

    public GameObject _panelDailyBonusObject;

    public GameObject _panelSupport;
    public GameObject _panelUnlockMap;
    public GameObject _panelUnlockMapMini;
    public GameObject _panelTimerPopup;

    public GameObject _panelMessage;
    public GameObject _panelRateUs;

    public GameObject _mailDot;
    public GameObject _inviteDot;
    public GameObject _achiveDot;

    public GameObject _panelCredit;
    public GameObject _panelPromotion;
    public GameObject _panelEventCoupon;

    public GameObject _panelSceneFade;

    public HedgehogTeam.EasyTouch.EasyTouch _easyTouch;
    public Camera _mainCamera;

    public GameObject _guideFaceF;
    public GameObject _guideFaceM;
    public GameObject _friendFace;

    public GameObject _panelGuideMap;
    public GameObject _panelGuideBg;
    public GameObject _gridGuideMap;

    public GameObject _promotionBtn;

    public GameObject _noteAchieveList;
    public GameObject _heartFBAskFriend;
    public Toggle[] _heartFBPlayers;
    public Toggle[] _heartFBRequests;
    public GameObject _inviteTabButton;

    public Sprite _shopBuyBtnG;
    public Sprite _shopBuyBtn;
    public Sprite _shopBuyBtnG2;
    public Sprite _shopBuyBtn2;

    public Animator _dailyBonusBtnAnim;
    public Transform _dailyBonusBtnImage;
    public GameObject _dailyBonusBtnBlend;

    public GameObject _fbRankList;

    public GameObject _noteList;
    public GameObject _noteListChecker;
    public GameObject _noteListAsk;
    public GameObject _noteListSend;
    public GameObject _noteListMail;
    public GameObject _noteListGMMail;
    public GameObject _selectFriendList;
    public GameObject _moreButton;

    public GameObject _loadingImage;

    public GridLayoutGroup _gridMaps;

    public AudioSource _lobbyBg;
    public AudioSource _buttonClick;
    public AudioSource _book;

    public Sprite[] _medals;

    public TMPro.TextMeshProUGUI _textCashCount;
    public TMPro.TextMeshProUGUI _textCoinCount;
    public TMPro.TextMeshProUGUI _textHeartCount;
    public TMPro.TextMeshProUGUI _textHeartTime;

    public Animator _coinAnimator;

    public UnityEngine.UI.Text _textSettingSupportId;

    public GameObject _panelLoading;
    public Transform _loadingProgress;

    public Sprite[] _stageNums;
    public Sprite[] _buttonTab;
    public Sprite _lockerUnLock;
    public Sprite[] _lockerChains;

    /// <summary>
    /// This caches the instance found or created by Instance.
    /// </summary>
    private static  MapUIObjects _instance;

    public static MapUIObjects Instance
    {
        get
        {
            // Unity overloads == for destroyed objects, so a cached instance that has been
            // destroyed also counts as null here and triggers a fresh search.
            if (_instance == null)
            {
                // The first access searches the loaded scene for an existing component and keeps
                // it for later calls.
                _instance = FindObjectOfType(typeof(MapUIObjects)) as MapUIObjects;

                if (_instance == null)
                {
                    // If none exists, a new GameObject named UILayer is created with a fresh
                    // component. Every reference field on that component is unset.
                    _instance = new GameObject("UILayer").AddComponent(typeof(MapUIObjects)) as MapUIObjects;
                }
            }

            return _instance;
        }
    }
}
