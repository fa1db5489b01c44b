/*
 * Runs the map scene's UI. On Start it registers the main camera with EasyTouch, starts lobby
 * music, tries Game Center login, runs a chain of opening popups that always ends with the daily
 * bonus, fills the coin and heart labels, and places the player's and friends' face markers on the
 * map. OnCheckButtonDots turns the mail and achievement badges on or off. On pause or quit it
 * schedules local notifications for a heart refill and three reminders, and on resume it cancels
 * them. All shared state is read from and written to StaticValues and the MapUIObjects.Instance
 * holder.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;
using Facebook.Unity;

#endregion

public partial class MapUIEvent : MonoBehaviour
{
    private float _dtsum;
    public bool _isActiveSide;
    public bool _isScrolling;
    private readonly List<Toggle> _inviteList = new List<Toggle>();
    private readonly List<Toggle> _askList = new List<Toggle>();
    private readonly List<Toggle> _sendList = new List<Toggle>();
    private Sprite _originGiftPic;
    private static MapUIEvent _instance;

	/// <summary>
	/// Main resources are set before anything else runs in the scene.
	/// </summary>
	private void Awake()
	{
		MainScript.Instance.SetMainResource ();

        // When the iPad mini flag is set, unused assets are unloaded as the scene starts.
        if (StaticValues._isIpadMini)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing schedules notifications; resuming cancels every pending one, so they only fire
        // while the app is in the background.
        if (pauseStatus) {
            // As on quit, nothing is scheduled before a user is loaded.
            if (StaticValues._user == null) {
                return;
            }
            long nowTime = StaticValues.nowTime ();
            if (StaticValues._user.unlimitedTime <= nowTime) {
                // heartTime is the moment hearts are full, so time is the seconds still missing
                // and heartCount the number of missing hearts, rounded up. Example: with a refill
                // time of 1800 and 2500 s left, ceil(1.39) gives 2.
                long time = StaticValues._user.heartTime - nowTime;
                int heartCount = Mathf.CeilToInt ((float)time / (float)StaticValues._refillTime);
                if (heartCount < 0) {
                    heartCount = 0;
                }
                // The refill notification (id 0) is scheduled only when hearts are missing and
                // unlimited hearts are not running. It fires when the hearts are full.
                if (heartCount > 0) {
                    NotificationManager.SendWithAppIcon (0, System.TimeSpan.FromSeconds (time), Define.APPNAME, "Full of hearts now!", new Color (1f, 0.3f, 0.15f), NotificationIcon.Bell);
                }
            }
            // The three reminders are scheduled on every pause, whatever the heart state.
            SetNotifications();
        } else {
            NotificationManager.CancelAll ();
        }
    }

    private void OnApplicationQuit(){
        // Pending notifications are cleared before the same set is scheduled again, so a quit
        // after a pause leaves one set of ids 0 to 3.
        NotificationManager.CancelAll ();
        long nowTime = StaticValues.nowTime ();
        if (StaticValues._user == null) {
            return;
        }
        if (StaticValues._user.unlimitedTime <= nowTime) {
            long time = StaticValues._user.heartTime - nowTime;
            int heartCount = Mathf.CeilToInt ((float)time / (float)StaticValues._refillTime);
            if (heartCount < 0) {
                heartCount = 0;
            }
            if (heartCount > 0) {
                NotificationManager.SendWithAppIcon (0, System.TimeSpan.FromSeconds (time), Define.APPNAME, "Full of hearts now!", new Color (1f, 0.3f, 0.15f), NotificationIcon.Bell);
            }
        }
        SetNotifications();
    }

    /// <summary>
    /// Schedules reminders with ids 1, 2 and 3, using localized texts. Each delay comes from
    /// StaticValues.GetDelayTimeByTime with the same first three arguments and a last argument of
    /// 1, 3 or 7.
    /// </summary>
    private void SetNotifications(){
        string Noti_Descript_1 = LocalizationManager.GetTermTranslation ("Noti_Descript_1");
        string Noti_Descript_2 = LocalizationManager.GetTermTranslation ("Noti_Descript_2");
        string Noti_Descript_3 = LocalizationManager.GetTermTranslation ("Noti_Descript_3");
        NotificationManager.SendWithAppIcon (1, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20,0,0,1)), Define.APPNAME, Noti_Descript_1, new Color (1f, 0.3f, 0.15f), NotificationIcon.Bell);
        NotificationManager.SendWithAppIcon (2, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20,0,0,3)), Define.APPNAME, Noti_Descript_2, new Color (1f, 0.3f, 0.15f), NotificationIcon.Bell);
        NotificationManager.SendWithAppIcon (3, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20,0,0,7)), Define.APPNAME, Noti_Descript_3, new Color (1f, 0.3f, 0.15f), NotificationIcon.Bell);
    }

    /// <summary>
    /// Logs a button click to Google Analytics with category "ClickButton", the given action, label
    /// "ClickedBtn" and value 0. Nothing is logged when no analytics instance exists.
    /// </summary>
    public void LogBtnAnalytics(string eventName){
        if (GoogleAnalyticsV4.getInstance() != null) {
            GoogleAnalyticsV4.getInstance().LogEvent("ClickButton", eventName, "ClickedBtn", 0);
        }
    }

    /// <summary>
    /// Same as LogBtnAnalytics, but with category "Event" and label "RewardedVideo".
    /// </summary>
    private void LogAnalytics(string eventName){
        if (GoogleAnalyticsV4.getInstance() != null) {
            GoogleAnalyticsV4.getInstance().LogEvent("Event", eventName, "RewardedVideo", 0);
        }
    }

    /// <summary>
    /// Sets up the map on scene start. The popup chain, labels, markers, badges and friend faces
    /// are prepared here in that order.
    /// </summary>
    private void Start()
    {
        BannerAds.Instance.Hide(BannerAds.BannerType.Medium);

        if (GoogleAnalyticsV4.getInstance() != null) {
            GoogleAnalyticsV4.getInstance().LogEvent("Event", "Login", string.Empty, 0);
            GoogleAnalyticsV4.getInstance().LogScreen("Map Scene");
        }

        // EasyTouch is given only the main camera, so map touches are read through it.
        AddEasyTouch(MapUIObjects.Instance._mainCamera);

        // Lobby music plays only when a user is loaded with sound on and the source exists.
        if (StaticValues._user != null && StaticValues._user.isSound && MapUIObjects.Instance._lobbyBg != null)
        {
            MapUIObjects.Instance._lobbyBg.Play();
        }

        // Game Center login is tried only online and only if it has not failed before.
        if (StaticValues.InternetStatus() && StaticValues._isCanceledGameCenter == 0)
        {
            Static.Instance.LoginGameCenter((success) =>
            {
                if (success)
                {
                    Debug.Log("Authenticated, checking achievements");
                }
                else
                {
                    Debug.Log("Failed to authenticate");
                    // A failed login is stored in PlayerPrefs, so later starts skip the login
                    // attempt.
                    StaticValues._isCanceledGameCenter = 1;
                    PlayerPrefs.SetInt("IsCanceledGameCenter", StaticValues._isCanceledGameCenter);
                    PlayerPrefs.Save();
                }
            }, () =>
            {
                
            });
        }

        // The scene fade panel is hidden once the map is ready.
        if (MapUIObjects.Instance._panelSceneFade != null)
        {
            MapUIObjects.Instance._panelSceneFade.SetActive(false);
        }

        // The popup chain runs only while _isOpenEvent is false. That flag is set only in the
        // delayed daily-bonus callback, so if the chain never reaches it, the chain runs again on
        // the next start.
        if(StaticValues._isOpenEvent == false)
        {
            // OnShowPanelPromotion calls this callback right away, so the chain starts in this
            // frame.
            OnShowPanelPromotion(() => {
                MapUIObjects.Instance._promotionBtn.SetActive(true);
                // The promotion button appears by fading its image alpha from 0 to 1 and scaling
                // from 0 to 1, both over 0.5 s.
                MapUIObjects.Instance._promotionBtn.GetComponent<Button>().image.color = new Color(1f, 1f, 1f, 0f);
                MapUIObjects.Instance._promotionBtn.GetComponent<Button>().image.DOFade(1f, 0.5f);
                MapUIObjects.Instance._promotionBtn.transform.localScale = Vector3.zero;
                MapUIObjects.Instance._promotionBtn.transform.DOScale(1f, 0.5f);

                if (MapUIObjects.Instance._inviteDot != null)
                {
                    MapUIObjects.Instance._inviteDot.SetActive(true);
                }
                // Players below stage 15 go straight to the daily bonus and skip the event and
                // invite panels.
                if (StaticValues._user != null && StaticValues._user.stageNum < 15)
                {
                    // Every branch ends the same way: after a 0.2 s DOTween delay the daily bonus
                    // opens and _isOpenEvent is set.
                    Sequence s = DOTween.Sequence();
                    s.AppendInterval(0.2f);
                    s.AppendCallback(()=>{

                        OnShowPanelDailyBonus();
                        StaticValues._isOpenEvent = true;
                    });
                }
                else
                {
                    // When the event is open, the next step waits until the event panel's close
                    // button calls back.
                    if (StaticValues.IsOpenEvent())
                    {
                        OnShowPanelEvent(() =>
                        {

                            // The friend panel is offered only when logged in to Facebook and
                            // online.
                            if (FB.IsLoggedIn && StaticValues.InternetStatus())
                            {
                                // With invites closed, the daily bonus follows the event panel
                                // directly.
                                if (StaticValues.IsOpenInvite())
                                {
                                    OnShowPanelFriend(() =>
                                    {
                                        Sequence s = DOTween.Sequence();
                                        s.AppendInterval(0.2f);
                                        s.AppendCallback(()=>{
                                            OnShowPanelDailyBonus();
                                            StaticValues._isOpenEvent = true;
                                        });
                                    });
                                }
                                else
                                {
                                    Sequence s = DOTween.Sequence();
                                    s.AppendInterval(0.2f);
                                    s.AppendCallback(()=>{
                                        OnShowPanelDailyBonus();
                                        StaticValues._isOpenEvent = true;
                                    });
                                }
                            }
                            else
                            {
                                Sequence s = DOTween.Sequence();
                                s.AppendInterval(0.2f);
                                s.AppendCallback(()=>{
                                    OnShowPanelDailyBonus();
                                    StaticValues._isOpenEvent = true;
                                });
                            }
                        });
                    }
                    else if (FB.IsLoggedIn && StaticValues.InternetStatus())
                    {
                        // As above: with invites closed, the daily bonus comes at once.
                        if (StaticValues.IsOpenInvite())
                        {
                            OnShowPanelFriend(() =>
                            {
                                Sequence s = DOTween.Sequence();
                                s.AppendInterval(0.2f);
                                s.AppendCallback(()=>{
                                    OnShowPanelDailyBonus();
                                    StaticValues._isOpenEvent = true;
                                });
                            });
                        }
                        else
                        {
                            Sequence s = DOTween.Sequence();
                            s.AppendInterval(0.2f);
                            s.AppendCallback(()=>{
                                OnShowPanelDailyBonus();
                                StaticValues._isOpenEvent = true;
                            });
                        }
                    }
                    else
                    {
                        Sequence s = DOTween.Sequence();
                        s.AppendInterval(0.2f);
                        s.AppendCallback(()=>{
                            OnShowPanelDailyBonus();
                            StaticValues._isOpenEvent = true;
                        });
                    }
                }
            });
        }


        // "N0" adds group separators and drops decimals, e.g. 30000 becomes "30,000" in an en-US
        // culture.
        if (MapUIObjects.Instance._textCoinCount != null && StaticValues._user != null)
        {
            MapUIObjects.Instance._textCoinCount.text = StaticValues._user.coinCount.ToString("N0");
        }

        // 하트 타임 갱신
        long nowTime = StaticValues.nowTime();
        if (StaticValues._user != null)
        {
            // Without unlimited hearts the label counts down to the next heart. With unlimited
            // hearts it shows the time left on that bonus.
            if (StaticValues._user.unlimitedTime <= nowTime)
            {
                long time = StaticValues._user.heartTime - nowTime;
                int heartCount = Mathf.CeilToInt((float)time / (float)StaticValues._refillTime);
                if (heartCount < 0){
                    heartCount = 0;
                }
                
                // Zero missing hearts, including a heartTime already past, shows "FULL".
                if (heartCount == 0)
                {
                    MapUIObjects.Instance._textHeartTime.text = "FULL";
                }
                else
                {
                    // time modulo the refill time is the wait for the next single heart. Example:
                    // 2500 s with a refill time of 1800 leaves 700 s, shown as "11:40".
                    int mm = (int)time % StaticValues._refillTime / 60;
                    int ss = (int)time % StaticValues._refillTime % 60;

                    MapUIObjects.Instance._textHeartTime.text = string.Format("{0:00}:{1:00}", mm, ss);
                }
                // The heart count is five minus the missing hearts, e.g. 2 missing gives 3.
                StaticValues._user.heartCount = 5 - heartCount;
                // int.Parse needs the label to already hold an integer; otherwise it throws.
                if (int.Parse(MapUIObjects.Instance._textHeartCount.text) != StaticValues._user.heartCount)
                {
                    MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();
                }
            }
            else
            {
                long time = StaticValues._user.unlimitedTime - nowTime;
                
                // 24 hours or more left shows whole days rounded up; a partial day counts as one.
                // Example: 90000 s is 1 day plus 3600 s, shown as "2 days".
                if(time/3600 >= 24){
                    int day = ((int)time)/86400;
                    int restTime = 0;
                    if (((int)time) % 86400 > 0){
                        restTime = 1;
                    }
                    string txtDay = (day+restTime).ToString() + " day";
                    if (day+restTime > 1){
                        txtDay = (day+restTime).ToString() + " days";
                    }
                    MapUIObjects.Instance._textHeartTime.text = txtDay;
                }else{
                    // Under a day shows total minutes and seconds, so minutes can exceed two
                    // digits.
                    int mm = (int)time / 60;
                    int ss = (int)time % 60;

                    MapUIObjects.Instance._textHeartTime.text = string.Format("{0:00}:{1:00}", mm, ss);
                }
                
                // While unlimited hearts run, the first child of the heart-count label is switched
                // on.
                MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(true);
            }
            
            // Each map section holds 30 stages. Example: stage 45 gives section 1 and offset 14.
            int stageMapIdx = (StaticValues._user.stageNum-1)/30;
            int gridGuideMapIndex = MapUIObjects.Instance._gridGuideMap.transform.GetChild(stageMapIdx).childCount;
            // The marker goes into the second-to-last child of its section's guide grid, so every
            // section needs at least two children there.
            Transform gridGuideMap = MapUIObjects.Instance._gridGuideMap.transform.GetChild(stageMapIdx).GetChild(gridGuideMapIndex - 2);
            GameObject guideFaceM = Instantiate(MapUIObjects.Instance._guideFaceM);
            guideFaceM.transform.SetParent(gridGuideMap);
            guideFaceM.transform.localScale = new Vector3(1f, 1f, 1f);
            int guideFaceMIdx = (StaticValues._user.stageNum - 1) % 30;
            // Player markers sit at x −41 and move up 5 units per stage within the section; friend
            // markers use x 41.
            guideFaceM.transform.rectTransform().anchoredPosition = new Vector3(-41f, guideFaceMIdx * 5);
            if (FB.IsLoggedIn && StaticValues.InternetStatus())
            {
                // The Facebook photo is loaded only when logged in and online; otherwise the
                // prefab image stays.
                guideFaceM.transform.GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._loginUser.facebookPicUrl, () =>
                {
                });
            }
            // The marker is kept in StaticValues so it can be reached after Start.
            StaticValues._guideFaceM = guideFaceM;
            CarObject.Instance.InitCar();
        }
        CarObject.Instance.InitCar();

        OnCheckButtonDots();

        // loadFriends runs its whole body before its only yield, so friend faces are placed during
        // Start.
        StartCoroutine(loadFriends());
    }

    /// <summary>
    /// Refreshes the mail and achievement badges. It is public, so it can run again after the state
    /// changes.
    /// </summary>
    public void OnCheckButtonDots()
    {
        if (FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            // The mail count is requested by Facebook account when logged in, otherwise as a
            // guest. Offline, the mail badge is left as it is.
            WebManager.Instance.GetMailCountFacebook(() =>
            {
                MapUIObjects.Instance._mailDot.SetActive(true);
            }, () =>
            {
                // In the second callback the badge depends only on whether in-game mail is
                // waiting.
                if (StaticValues._mailInGame != null && StaticValues._mailInGame.Count > 0)
                {
                    MapUIObjects.Instance._mailDot.SetActive(true);
                }
                else
                {
                    MapUIObjects.Instance._mailDot.SetActive(false);
                }
            });
        }
        else if (StaticValues.InternetStatus())
        {
            WebManager.Instance.GetMailCountGuest(() =>
            {
                MapUIObjects.Instance._mailDot.SetActive(true);
            }, () =>
            {
                if (StaticValues._mailInGame != null && StaticValues._mailInGame.Count > 0)
                {
                    MapUIObjects.Instance._mailDot.SetActive(true);
                }
                else
                {
                    MapUIObjects.Instance._mailDot.SetActive(false);
                }
            });
        }

        // isAllDone becomes true if any single achievement can be claimed, not only when all can.
        bool isAllDone = false;
        for (int i = 0; i < Define.ACHIEVE_ITEMS.Count; i++)
        {
            if (Define.ACHIEVE_ITEMS[i].type == AchieveType.Complete)
            {
                // A Complete achievement can be claimed once the number of stage records reaches
                // endId and its reward, at the same index, has not been received.
                if (StaticValues._stages.Count >= Define.ACHIEVE_ITEMS[i].endId && StaticValues._achieveReceivedRewards[i] == false)
                {
                    isAllDone = true;
                }
            }
            else if (Define.ACHIEVE_ITEMS[i].type == AchieveType.All3Star)
            {
                if (StaticValues._stages.Count >= Define.ACHIEVE_ITEMS[i].endId)
                {
                    int stars = 0;
                    // Stage ids are 1-based and the list is 0-based, so stages startId to endId
                    // are summed inclusively. Example: 1 to 30 reads entries 0 to 29.
                    for (int j = Define.ACHIEVE_ITEMS[i].startId - 1; j < Define.ACHIEVE_ITEMS[i].endId; j++)
                    {
                        stars += StaticValues._stages[j].getStars;
                    }
                    
                    // An All3Star achievement needs the star total to equal maxCount exactly.
                    if (Define.ACHIEVE_ITEMS[i].maxCount == stars && StaticValues._achieveReceivedRewards[i] == false)
                    {
                        isAllDone = true;
                    }
                }
            }
        }

        if (isAllDone)
        {
            MapUIObjects.Instance._achiveDot.SetActive(true);
        }
        else
        {
            MapUIObjects.Instance._achiveDot.SetActive(false);
        }
    }

    /// <summary>
    /// Shows no panel and calls the callback at once, so the chain continues in the same call.
    /// </summary>
    public void OnShowPanelPromotion(System.Action callback)
    {
        callback();
    }

    /// <summary>
    /// Parameterless overload for UI buttons; closing the panel continues nothing.
    /// </summary>
    public void OnShowPanelEvent(){
        OnShowPanelEvent(() => {

        });
    }

    /// <summary>
    /// Builds the event offer panel from its prefab. The callback runs only when the close button
    /// is pressed.
    /// </summary>
    public void OnShowPanelEvent(System.Action callback)
    {
        PlayBook();

        GameObject panel = Instantiate(MapUIObjects.Instance._panelEventObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = Vector3.zero;
        // The panel is placed under the panels parent with zero position and sizeDelta and a scale
        // of one.
        panel.transform.rectTransform().sizeDelta = Vector2.zero;
        panel.transform.localScale = Vector3.one;
        // Controls are found by child index under the root: 0 close, 1 and 2 price labels, 6 buy,
        // 7 toggle. Reordering the prefab breaks this.
        Transform panelRoot = panel.transform.GetChild(0);

        // close button
        panelRoot.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
        {
            // The callback runs before the panel is destroyed, which lets Start's chain move on to
            // the next popup.
            callback();
            OnCloseLoadingImage();
            DestroyImmediate(panel);
        });

        // price - heart
        string priceTextHeart = UnityIap.Instance.GetProductPrice(Define.BundleId + ".heart7day");
        // A price label is replaced only when the store returns a non-empty price; otherwise the
        // prefab text stays.
        if (!string.IsNullOrEmpty(priceTextHeart))
        {
            panelRoot.GetChild(1).GetComponent<Text>().text = priceTextHeart;
        }

        // price - life time
        string priceTextLifeTime = UnityIap.Instance.GetProductPrice(Define.EVENT_ITEM_IDS);
        if (!string.IsNullOrEmpty(priceTextLifeTime))
        {
            panelRoot.GetChild(2).GetComponent<Text>().text = priceTextLifeTime;
        }

        // buy button
        panelRoot.GetChild(6).GetComponent<Button>().onClick.AddListener(() =>
        {
            // The loading image stays up until one of the success or failure paths below closes
            // it.
            OnStartLoadingImage();

            // The product bought is EVENT_ITEM_IDS, the same id whose price fills label 2.
            UnityIap.Instance.BuyProductID(Define.EVENT_ITEM_IDS, (JSONObject receipt) => {

                // Successful purchase
                if (receipt != null) {

                    // Create json data to send
                    JSONObject purchase = new JSONObject(JSONObject.Type.OBJECT);
                    // The receipt is sent to the server with the user id, the Facebook id (empty
                    // when no login user exists), the bundle id, the app version and the platform
                    // name.
                    purchase.AddField("receipt", receipt);
                    purchase.AddField("user_id", StaticValues._user.userId);
                    if (StaticValues._loginUser != null)
                    {
                        purchase.AddField("facebook_id", StaticValues._loginUser.facebookId);
                    }
                    else
                    {
                        purchase.AddField("facebook_id", string.Empty);
                    }
                    purchase.AddField("bundle_id", Application.bundleIdentifier);
                    purchase.AddField("app_version", Application.version);
                    purchase.AddField("platform", "Google");

                    // Verify purchase with server
                    WebManager.Instance.SetPayLog(purchase, (JSONObject result) => {
                        // A reward is granted only when the server's result_packet status is 0;
                        // other results just close the loading image.
                        if (result != null && result["result_packet"]["status"].n == 0)
                        {
                            OnCloseLoadingImage();

                            int preCoin = StaticValues._user.coinCount;
                            // The reward is 30000 coins and 72 hours (259200 s) of unlimited
                            // hearts.
                            StaticValues._user.coinCount += 30000;
                            
                            long nowTime = StaticValues.nowTime();
                            // Active unlimited time is extended; expired time restarts from now.
                            // Example: 1 h left becomes 73 h.
                            if (StaticValues._user.unlimitedTime > nowTime)
                            {
                                StaticValues._user.unlimitedTime += 72*60*60;
                            }
                            else
                            {
                                StaticValues._user.unlimitedTime = (int)nowTime + 72*60*60;
                            }

                            StaticValues.SaveUserData();
                            // The coin label animates from the old count to the new one after the
                            // data is saved.
                            OnSetCoinText(preCoin, StaticValues._user.coinCount);
                        }
                        else
                        {
                            OnCloseLoadingImage();
                        }
                    }, () =>
                    {
                        OnCloseLoadingImage();
                    });
                }
                else
                {
                    OnCloseLoadingImage();
                }
            }, () =>
            {
                OnCloseLoadingImage();
            });
        });

        // With a stored value of 0 the toggle writes 1 when checked and 0 when unchecked. With a
        // stored value of 1 the toggle is hidden.
        if (StaticValues.LoadOpenEvent() == 0)
        {
            panelRoot.GetChild(7).GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    StaticValues.SaveOpenEvent(1);
                }
                else
                {
                    StaticValues.SaveOpenEvent(0);
                }
            });
        }
        else if (StaticValues.LoadOpenEvent() == 1)
        {
            panelRoot.GetChild(7).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the click handler, shows the list and sets StaticValues._isOnPromotionPanel.
    /// </summary>
    public void OnShowPanelPromotionList(GameObject panel)
    {
        OnButtonClick();
        panel.SetActive(true);
        StaticValues._isOnPromotionPanel = true;
    }

    /// <summary>
    /// Reverse of OnShowPanelPromotionList: hides the list and clears the flag.
    /// </summary>
    public void OnClosePanelPromotionList(GameObject panel)
    {
        OnButtonClick();
        panel.SetActive(false);
        StaticValues._isOnPromotionPanel = false;
    }

    // 터치 등 이벤트를 게임에 사용할 수 있도록 카메라 추가
    public void AddEasyTouch(Camera camera)
    {
        // Clearing first leaves exactly one touch camera, the one given.
        MapUIObjects.Instance._easyTouch.touchCameras.Clear();
        MapUIObjects.Instance._easyTouch.touchCameras.Add(new ECamera(camera, false));
    }

    // sound 나 gameplay 에서만 사용하도록
    public void SetActiveParent(bool isVisible)
    {
        // The UI's parent object and the main camera are shown or hidden together.
        transform.parent.gameObject.SetActive(isVisible);
        MapUIObjects.Instance._mainCamera.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Places friend faces on the map: one guide marker per stage, up to five stacked faces per
    /// stage, and a button on each stack that spreads or collapses it.
    /// </summary>
    private IEnumerator loadFriends()
    {
        if (StaticValues._friends != null)
        {
            List<int> friendAboveCnts = new List<int>();
            List<bool> friendPicClicked = new List<bool>();
            List<List<GameObject>> friendPics = new List<List<GameObject>>();
            // Per-stage lists, indexed by stage number minus one, hold the face count, the spread
            // state and the face objects.
            for (int i = 0; i < StaticValues._maxMapIndex; i++)
            {
                friendAboveCnts.Add(0);
                friendPicClicked.Add(false);
                friendPics.Add(new List<GameObject>());
            }

            for (int i = 0; i < StaticValues._friends.Count; i++)
            {
                // Friends past the last stage are clamped to it, which also changes their stored
                // stageNum. A stageNum below 1 would index −1.
                if (StaticValues._friends[i].stageNum > StaticValues._maxMapIndex)
                {
                    StaticValues._friends[i].stageNum = StaticValues._maxMapIndex;
                }
                int index = StaticValues._friends[i].stageNum-1;

                // Only the first friend on a stage gets a guide marker, at x 41 and 5 units per
                // stage offset.
                if (friendAboveCnts[index] < 1)
                {
                    int stageMapIdx = (StaticValues._friends[i].stageNum-1)/30;
                    int gridGuideMapIndex = MapUIObjects.Instance._gridGuideMap.transform.GetChild(stageMapIdx).childCount;
                    Transform gridGuideMap = MapUIObjects.Instance._gridGuideMap.transform.GetChild(stageMapIdx).GetChild(gridGuideMapIndex - 2);
                    GameObject guideFaceF = Instantiate(MapUIObjects.Instance._guideFaceF);
                    guideFaceF.transform.SetParent(gridGuideMap);
                    guideFaceF.transform.localScale = new Vector3(1f, 1f, 1f);
                    int guideFaceFIdx = (StaticValues._friends[i].stageNum - 1) % 30;
                    guideFaceF.transform.rectTransform().anchoredPosition = new Vector3(41f, guideFaceFIdx * 5);
                    guideFaceF.transform.GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._friends[i].picUrl, () =>
                    {
                    });
                }

                // At most five faces are made per stage; extra friends on that stage get none.
                if (friendAboveCnts[index] < 5)
                {
                    int stageMapIdx = (StaticValues._friends[i].stageNum - 1) / 30;
                    Transform gridStages = MapUIObjects.Instance._gridMaps.transform.GetChild(stageMapIdx).GetChild(0);
                    GameObject friend = Instantiate(MapUIObjects.Instance._friendFace);
                    friend.transform.SetParent(MapUIObjects.Instance._gridMaps.transform.GetChild(stageMapIdx));
                    friend.transform.localScale = new Vector3(1f, 1f, 1f);

                    Vector3 stage = new Vector3();
                    // The stage button is found by a child name equal to the stage number. If none
                    // matches, the face is placed relative to (0, 0).
                    for (int j = 0; j < gridStages.childCount; j++)
                    {
                        if (gridStages.GetChild(j).gameObject.name.CompareTo(StaticValues._friends[i].stageNum.ToString()) == 0)
                        {
                            stage = gridStages.GetChild(j).rectTransform().anchoredPosition;
                            break;
                        }
                    }
                    // Faces sit 80 left and 30 above the stage and stack 10 units apart. Example:
                    // the third face is at y + 50.
                    friend.transform.rectTransform().anchoredPosition = new Vector3(stage.x - 80f, stage.y + 30f + 10 * friendAboveCnts[index]);
                    friend.transform.GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._friends[i].picUrl, () =>
                    {
                    });
                    friendPics[index].Add(friend);
                    friendAboveCnts[index]++;
                }
            }

            // For each stage with faces, the draw order is set and a toggle button is attached to
            // its first face.
            for (int i = 0; i < friendPics.Count; i++)
            {
                if (friendPics[i].Count > 0)
                {
                    int idx = 0;
                    // Sibling indexes are given in reverse from 1, so the first face ends up last
                    // and is drawn on top. Index 0, the stage grid, stays first.
                    for (int j = friendPics[i].Count - 1; j >= 0; j--)
                    {
                        friendPics[i][j].transform.SetSiblingIndex(idx + 1);
                        idx++;
                    }
                    // A per-stage copy of i is captured, so each listener uses its own stage
                    // rather than the final loop value.
                    int index = i;

                    // Only the top face gets a Button, so a click there moves the whole stack.
                    friendPics[i][0].AddComponent<Button>().onClick.AddListener(() =>
                    {
                        // Each click flips the stack between spread and collapsed. Face 0 never
                        // moves.
                        friendPicClicked[index] = !friendPicClicked[index];
                        if (friendPicClicked[index])
                        {
                            for (int j = 0; j < friendPics[index].Count; j++)
                            {
                                friendPics[index][j].transform.rectTransform().DOKill(true);
                                Vector2 v = friendPics[index][j].transform.rectTransform().anchoredPosition;
                                // Face j moves 52·j units (62 − 10) each way, with later faces
                                // animating longer, so spreading and collapsing cancel out
                                // exactly; a move still running is finished first.
                                friendPics[index][j].transform.rectTransform().DOAnchorPosY(v.y + 62 * j - 10 * j, 0.2f + j * 0.1f);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < friendPics[index].Count; j++)
                            {
                                friendPics[index][j].transform.rectTransform().DOKill(true);
                                Vector2 v = friendPics[index][j].transform.rectTransform().anchoredPosition;
                                friendPics[index][j].transform.rectTransform().DOAnchorPosY(v.y - 62 * j + 10 * j, 0.2f + j * 0.1f);
                            }
                        }
                    });
                }
            }
        }
        // The coroutine yields once at the end, after all work is done.
        yield return null;
    }
}
