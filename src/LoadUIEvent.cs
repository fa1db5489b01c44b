/*
 * Runs the start-up scene: it restores the saved sound settings, resets the achievement reward
 * flags, plays the intro-end animation and background music, and registers for push notifications.
 * Each button starts a log-in chain: a new Facebook log-in, an existing Facebook session, or a
 * guest. Every chain updates the shared loading bar and text on LoadUIObject, fills StaticValues
 * with user and friend data, and ends in LoadMapScene. A failed Facebook step either falls back to
 * OnLoginGuest, which then runs OnLoginGameCenter, or skips ahead to the map scene. Pausing,
 * quitting or confirming exit schedules local notifications: one for full hearts and three
 * reminders.
 */
using System;
using System.Diagnostics;
using System.Collections;
using GoogleMobileAds.Api;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using DG.Tweening;
using I2.Loc;
using TMPro;

using Facebook.Unity;
using HutongGames;
using Stores;

using Assets.SimpleAndroidNotifications;
using SimpleJSON;

public class LoadUIEvent : MonoBehaviour 
{
    /// <summary>
    /// Decides whether OnLoadBg plays the background music. It starts true and is overwritten in
    /// Start from the saved settings.
    /// </summary>
    bool _isSound = true;
    /// <summary>
    /// Decides whether OnButtonClick plays the click sound. It has the same default and source as
    /// _isSound.
    /// </summary>
    bool _isEffect = true;
    void Start()
    {
        // This only runs on devices flagged as iPad mini. It releases assets that are no longer
        // referenced before the scene sets up.
        if (StaticValues._isIpadMini == true)
            Resources.UnloadUnusedAssets();

        StaticValues._isLoggingInFB = true;
        // The value is 0 when nothing is stored. OnLoginGameCenter only tries to authenticate
        // while this is 0, and a failed authentication stores 1, so later launches skip it.
        StaticValues._isCanceledGameCenter = PlayerPrefs.GetInt("IsCanceledGameCenter", 0);

        // An empty string means nothing was ever saved, so both sound flags keep their default of
        // true.
        string strCrypt = PlayerPrefs.GetString("UserData", string.Empty);
        if (strCrypt != string.Empty)
        {
            // The stored value is Base64 text and must be decoded before the JSON parse.
            strCrypt = DGMisc.DecodeBase64(strCrypt);
            // Any decode or parse error is caught and ignored. The sound flags then keep whatever
            // values they had reached.
            try
            {
                var jsonNode = new JSONObject(strCrypt);
                if (jsonNode != null)
                {
                    string facebookId = jsonNode["FacebookId"].str;
                    // For a real account, the settings live in a second record keyed by that id.
                    // For example, FacebookId "12345" makes the next line read the PlayerPrefs key
                    // "12345". A "Guest" record holds IsSound and IsEffect directly.
                    if (facebookId.CompareTo("Guest") != 0)
                    {
                        strCrypt = PlayerPrefs.GetString(facebookId, string.Empty);
                        // If no record exists for that id, the flags stay at their defaults.
                        if (strCrypt != string.Empty)
                        {
                            strCrypt = DGMisc.DecodeBase64(strCrypt);
                            jsonNode = new JSONObject(strCrypt);
                            if (jsonNode != null)
                            {
                                _isSound = jsonNode["IsSound"].b;
                                _isEffect = jsonNode["IsEffect"].b;
                            }
                        }
                    }
                    else
                    {
                        _isSound = jsonNode["IsSound"].b;
                        _isEffect = jsonNode["IsEffect"].b;
                    }
                }
            }
            catch
            {
            }
        }

        // Rebuilds the reward flags with one false per entry in Define.ACHIEVE_ITEMS. This happens
        // every time the scene starts, and the capacity is set up front.
        StaticValues._achieveReceivedRewards = new List<bool>(Define.ACHIEVE_ITEMS.Count);
        for (int i = 0; i < Define.ACHIEVE_ITEMS.Count; i++)
            StaticValues._achieveReceivedRewards.Add(false);

        // When arriving from the intro, the music starts only after the "Intro2" animation
        // finishes and its callback hides the canvas. Otherwise the canvas is hidden and the music
        // starts at once.
        if (StaticValues._isFromIntro == true)
        {
            LoadUIObject.Instance._introEndCanvas.GetComponent<AnimatorCallback>().Play("Intro2", () =>
            {
                StaticValues._isFromIntro = false;
                LoadUIObject.Instance._introEndCanvas.SetActive(false);

                OnLoadBg();
            });
        }
        else
        {
            LoadUIObject.Instance._introEndCanvas.SetActive(false);

            OnLoadBg();
        }

        // The screen view is logged only when an analytics instance exists.
        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogScreen("Load Scene");

        RegisterForPushNotifications();
    }

    /////////////////////////////////////////////////
    #region OnesignalId
    void RegisterForPushNotifications()
    {
        // IdsAvailable is registered to receive the OneSignal id and push token before push
        // registration is requested.
        OneSignal.IdsAvailableCallback callBack = new OneSignal.IdsAvailableCallback(IdsAvailable);
        OneSignal.IdsAvailable(callBack);

        OneSignal.RegisterForPushNotifications();
    }

    public void IdsAvailable(string oneSignalId, string pushToken)
    {
    }
    #endregion

    /////////////////////////////////////////////////
    #region Game Noti
    void OnApplicationPause(bool pauseStatus)
    {
        // True means the app is going to the background, so notifications are scheduled. False
        // means it has resumed, so every pending notification is cancelled.
        if (pauseStatus == true)
        {
            long nowTime = StaticValues.nowTime();
            // The hearts notification is only considered when no unlimited-hearts period is still
            // running, that is when unlimitedTime is at or before now.
            if (StaticValues._user != null && 
                StaticValues._user.unlimitedTime <= nowTime)
            {
                // delay is the time left until the hearts are full, and it is passed to
                // TimeSpan.FromSeconds below. With a positive refill time, the count is above zero
                // exactly when delay is positive. For example, heartTime 900 ahead with a refill
                // time of 300 gives 3, so a notification is sent. A heartTime in the past gives a
                // negative count, which is clamped to 0, so nothing is sent.
                long delay = StaticValues._user.heartTime - nowTime;
                int newHeartCount = Mathf.CeilToInt((float)delay / (float)StaticValues._refillTime);
                if (newHeartCount < 0)
                    newHeartCount = 0;
                if (newHeartCount > 0)
                {
                    // Id 0 is used only for the hearts notification; SetNotifications uses ids 1
                    // to 3.
                    NotificationManager.SendWithAppIcon(0, System.TimeSpan.FromSeconds(delay), Define.APPNAME, "Full of hearts now!",
                        new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);
                }
            }
            // The reminders are scheduled on every pause, whether or not the hearts notification
            // was sent.
            SetNotifications();
        }
        else
        {
            NotificationManager.CancelAll();
        }
    }

    void OnApplicationQuit()
    {
        // All notifications are cancelled first, then the same set that a pause schedules is
        // scheduled again.
        NotificationManager.CancelAll();
        long nowTime = StaticValues.nowTime();
        if (StaticValues._user != null &&
            StaticValues._user.unlimitedTime <= nowTime)
        {
            long delay = StaticValues._user.heartTime - nowTime;
            int newHeartCount = Mathf.CeilToInt((float)delay / (float)StaticValues._refillTime);
            if (newHeartCount < 0)
                newHeartCount = 0;
            if (newHeartCount > 0)
            {
                NotificationManager.SendWithAppIcon(0, System.TimeSpan.FromSeconds(delay), Define.APPNAME, "Full of hearts now!",
                    new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);
            }
        }
        SetNotifications();
    }

    /// <summary>
    /// Schedules three localized reminders with ids 1, 2 and 3. Their delays come from
    /// GetDelayTimeByTime with the same first three arguments and last arguments of 1, 3 and 7.
    /// </summary>
    void SetNotifications()
    {
        string descript1 = LocalizationManager.GetTermTranslation("Noti_Descript_1");
        string descript2 = LocalizationManager.GetTermTranslation("Noti_Descript_2");
        string descript3 = LocalizationManager.GetTermTranslation("Noti_Descript_3");

        NotificationManager.SendWithAppIcon(1, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20, 0, 0, 1)),
            Define.APPNAME, descript1, new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);

        NotificationManager.SendWithAppIcon(2, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20, 0, 0, 3)),
            Define.APPNAME, descript2, new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);

        NotificationManager.SendWithAppIcon(3, System.TimeSpan.FromSeconds(StaticValues.GetDelayTimeByTime(20, 0, 0, 7)),
            Define.APPNAME, descript3, new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);
    }
    #endregion

    /////////////////////////////////////////////////
    #region UpdateClick
    public void OnAchievements()
    {
        // The achievements UI opens on success, on failure and from the second callback alike; the
        // outcome only changes what is logged.
        Static.Instance.LoginGameCenter((success) =>
        {
            if (success)
            {
                UnityEngine.Debug.Log("Authenticated, checking achievements");

                Social.ShowAchievementsUI();
            }
            else
            {
                UnityEngine.Debug.Log("Failed to authenticate");

                Social.ShowAchievementsUI();
            }
        }, () =>
        {
            Social.ShowAchievementsUI();
        });
    }

    public void OnLoginFacebook()
    {
        // Resets the per-stage failure counters to exactly _maxMapIndex zeros.
        StaticValues._stageFailedCount.Clear();
        for (int i = 0; i < StaticValues._maxMapIndex; i++)
            StaticValues._stageFailedCount.Add(0);

        // The locally saved user is loaded before any network step starts.
        StaticValues.LoadUserData();

        LoadUIObject.Instance._btnGuest.SetActive(false);
        LoadUIObject.Instance._btnFacebook.SetActive(false);

        LoadUIObject.Instance._loadingBar.gameObject.SetActive(true);
        LoadUIObject.Instance._loadingText.text = "Connecting Facebook...";
        // The mask width grows from its current value to 451 over 3 seconds at a constant rate, so
        // after 1.5 seconds from 0 it is about 225. It is a timed fill for each step, not real
        // network progress.
        LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear);

        if (StaticValues.InternetStatus() == true)
        {
            // Read and publish permissions are asked for in two requests, one after the other; any
            // failure up to the profile call falls back to guest login.
            FB.LogInWithReadPermissions(read_perms, (ILoginResult result) =>
            {
                // Both the log-in state and the connection are checked again, because the user can
                // cancel the read-permission dialog.
                if (FB.IsLoggedIn && StaticValues.InternetStatus() == true)
                {
                    AccessToken token = AccessToken.CurrentAccessToken;

                    // result2 is not examined; the profile request follows whatever the
                    // publish-permission dialog returns.
                    FB.LogInWithPublishPermissions(publish_perms, (ILoginResult result2) =>
                    {
                        UnityEngine.Debug.Log("login 2 success");
                        // Asks for the id, name, square picture, gender, locale and email fields
                        // that MakeFacebookData reads.
                        FB.API("me?fields=id,name,picture.type(square),gender,locale,email", HttpMethod.GET, (gResult) =>
                        {
                            // A failed profile request drops to the guest path before any login
                            // user is built.
                            if (gResult.Error != null)
                            {
                                OnLoginGuest();
                                return;
                            }
                            JSONObject node = new JSONObject(gResult.RawResult);
                            MakeFacebookData(node);
                            // Starts the next step on the bar. DOKill(true) completes the running
                            // tween, so it jumps to 451. The bar then shrinks to 0 in 0.1 seconds,
                            // and a new 3-second fill waits out that 0.1 seconds so the two tweens
                            // do not overlap.
                            LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                            LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(0, 18), 0.1f);
                            LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear).SetDelay(0.1f);

                            LoadUIObject.Instance._loadingText.text = "Getting Server Data...";
                            // A successful server log-in moves on to the friend request; its
                            // failure callback, below, falls back to guest.
                            WebManager.Instance.FacebookLogin(() =>
                            {
                                LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(0, 18), 0.1f);
                                LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear).SetDelay(0.1f);

                                LoadUIObject.Instance._loadingText.text = "Getting Friends Data...";
                                WebManager.Instance.FBGetGameFriend((friendNode) =>
                                {
                                    // A null friend list, or the friend request's failure
                                    // callback, goes straight to the map scene. In that case
                                    // StaticValues._friends keeps whatever it already held.
                                    if (friendNode != null)
                                    {
                                        LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                        // The friend list is replaced, not appended to, on each
                                        // successful fetch.
                                        StaticValues._friends = new List<FriendData>();

                                        JSONObject jsonIds = new JSONObject(JSONObject.Type.OBJECT);

                                        // Each entry in the "data" array becomes one FriendData
                                        // with its id, name and picture url. The same id is added
                                        // to jsonIds, which is sent to the server.
                                        for (int i = 0; i < friendNode["data"].Count; i++)
                                        {
                                            var friend = friendNode["data"][i];
                                            string facebookId = friend["id"].str;
                                            jsonIds.Add(facebookId);

                                            string friendName = friend["name"].str;

                                            var picture = friend["picture"];
                                            var pData = picture["data"];
                                            string url = pData["url"].str;

                                            FriendData fData = new FriendData();
                                            fData.facebookId = facebookId;
                                            fData.friendName = friendName;
                                            fData.picUrl = url;

                                            StaticValues._friends.Add(fData);
                                        }

                                        JSONObject friendIDs = new JSONObject(JSONObject.Type.OBJECT);
                                        friendIDs.AddField("facebook_ids", jsonIds);

                                        WebManager.Instance.GetFriendData(friendIDs, (fResult) =>
                                        {
                                            LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                            // Each friend is compared with every friend_packet
                                            // entry, so the cost is friends times packets. A match
                                            // sets stageNum from map_level. If several entries
                                            // match, the last one wins. Friends with no match keep
                                            // their default stageNum.
                                            for (int i = 0; i < StaticValues._friends.Count; i++)
                                            {
                                                for (int j = 0; j < fResult["friend_packet"].Count; j++)
                                                {
                                                    if (fResult["friend_packet"][j]["facebook_id"].str.CompareTo(StaticValues._friends[i].facebookId) == 0)
                                                    {
                                                        StaticValues._friends[i].stageNum = int.Parse(fResult["friend_packet"][j]["map_level"].str);
                                                    }
                                                }
                                            }
                                            StartCoroutine(LoadMapScene());
                                        }, () =>
                                        {
                                            LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                            StartCoroutine(LoadMapScene());
                                        });
                                    }
                                    else
                                    {
                                        LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                        StartCoroutine(LoadMapScene());
                                    }
                                }, () =>
                                {
                                    LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                    StartCoroutine(LoadMapScene());
                                });
                            }, () =>
                            {
                                OnLoginGuest();
                            });
                        }, null);
                    });
                }
                else
                {
                    OnLoginGuest();
                }
            });
        }
        else
        {
            OnLoginGuest();
        }
    }

    /// <summary>
    /// Continues a Facebook session that already exists, so it goes straight to the profile request
    /// without the two log-in dialogs. It differs from OnLoginFacebook in that a failed friend
    /// request falls back to guest instead of loading the map.
    /// </summary>
    public void OnPlay()
    {
        StaticValues._stageFailedCount.Clear();
        for (int i = 0; i < StaticValues._maxMapIndex; i++)
            StaticValues._stageFailedCount.Add(0);

        StaticValues.LoadUserData();

        LoadUIObject.Instance._btnPlay.SetActive(false);

        LoadUIObject.Instance._loadingBar.gameObject.SetActive(true);
        // With no session or no connection, the guest path runs instead.
        if (FB.IsLoggedIn && StaticValues.InternetStatus() == true)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            LoadUIObject.Instance._loadingText.text = "Connecting Facebook...";
            LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear);
            FB.API("me?fields=id,name,picture.type(square),gender,locale,email", HttpMethod.GET, (gResult) =>
            {
                if (gResult.Error == null)
                {
                    JSONObject node = new JSONObject(gResult.RawResult);
                    MakeFacebookData(node);

                    LoadUIObject.Instance._loadingText.text = "Getting Server Data...";
                    LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                    LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(0, 18), 0.1f);
                    LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear).SetDelay(0.1f);
                    WebManager.Instance.FacebookLogin(() =>
                    {
                        LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                        LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(0, 18), 0.1f);
                        LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear).SetDelay(0.1f);

                        LoadUIObject.Instance._loadingText.text = "Getting Friends Data...";
                        WebManager.Instance.FBGetGameFriend((friendNode) =>
                        {
                            // The mask tween is completed here, before the null check, so both
                            // branches below start from a full bar.
                            LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                            if (friendNode != null)
                            {
                                StaticValues._friends = new List<FriendData>();
                                JSONObject jsonIds = new JSONObject(JSONObject.Type.OBJECT);

                                for (int i = 0; i < friendNode["data"].Count; i++)
                                {
                                    var friend = friendNode["data"][i];
                                    string facebookId = friend["id"].str;
                                    jsonIds.Add(facebookId);

                                    string friendName = friend["name"].str;

                                    var picture = friend["picture"];
                                    var pData = picture["data"];
                                    string url = pData["url"].str;

                                    FriendData fData = new FriendData();
                                    fData.facebookId = facebookId;
                                    fData.friendName = friendName;
                                    fData.picUrl = url;

                                    StaticValues._friends.Add(fData);
                                }

                                JSONObject friendIDs = new JSONObject(JSONObject.Type.OBJECT);
                                friendIDs.AddField("facebook_ids", jsonIds);

                                WebManager.Instance.GetFriendData(friendIDs, (fResult) =>
                                {
                                    LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                    for (int i = 0; i < StaticValues._friends.Count; i++)
                                    {
                                        for (int j = 0; j < fResult["friend_packet"].Count; j++)
                                        {
                                            if (fResult["friend_packet"][j]["facebook_id"].str.CompareTo(StaticValues._friends[i].facebookId) == 0)
                                            {
                                                StaticValues._friends[i].stageNum = int.Parse(fResult["friend_packet"][j]["map_level"].str);
                                            }
                                        }
                                    }
                                    StartCoroutine(LoadMapScene());
                                }, () =>
                                {
                                    LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                    StartCoroutine(LoadMapScene());
                                });
                            }
                            else
                            {
                                LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                                StartCoroutine(LoadMapScene());
                            }
                        }, () =>
                        {
                            OnLoginGuest();
                        });
                    }, () =>
                    {
                        OnLoginGuest();
                    });
                }
                else
                {
                    OnLoginGuest();
                }
            }, null);
        }
        else
        {
            OnLoginGuest();
        }
    }

    public void OnLoginGuest()
    {
        //hide buttons and facebook, show text
        LoadUIObject.Instance._btnGuest.SetActive(false);
        LoadUIObject.Instance._btnFacebook.SetActive(false);

        LoadUIObject.Instance._loadingBar.gameObject.SetActive(true);
        // Clearing the login user marks this session as a guest for the rest of the game, and a
        // Facebook session left by a failed log-in ends with it.
        StaticValues._loginUser = null;
        if (FB.IsLoggedIn)
            FB.LogOut();

        // Goes on to platform sign-in, which loads and saves the local user and opens the map
        // scene.
        OnLoginGameCenter();
    }
    #endregion

    #region GameCenter
    public void OnLoginGameCenter()
    {
        // The failure counters are reset again, because the guest path can be reached without
        // OnLoginFacebook or OnPlay running first.
        StaticValues._stageFailedCount.Clear();
        for (int i = 0; i < StaticValues._maxMapIndex; i++)
            StaticValues._stageFailedCount.Add(0);

        // Sign-in is tried only when online and never cancelled before. Otherwise the local data
        // is used directly in the else branch.
        if (StaticValues.InternetStatus() == true && StaticValues._isCanceledGameCenter == 0)
        {
            LoadUIObject.Instance._loadingText.text = "Connecting Google Play...";
            LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear);
            // The Init callback only logs. Authenticate is called straight after, without waiting
            // for it.
            CGoogleplayGameServiceManager.Init((success) =>
            {
                if (success == true)
                    UnityEngine.Debug.Log("Success");
                else
                    UnityEngine.Debug.Log("Failed");
            });

            // On success, the user data is loaded through its callback and then saved. The guest
            // server log-in is sent with empty callbacks, and the map scene starts without waiting
            // for its reply.
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    LoadUIObject.Instance._loadingText.text = "Getting User Data...";
                    LoadUIObject.Instance._loadingMask.rectTransform().DOKill(true);
                    LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(0, 18), 0.1f);
                    LoadUIObject.Instance._loadingMask.rectTransform().DOSizeDelta(new Vector2(451, 18), 3.0f).SetEase(Ease.Linear).SetDelay(0.1f);

                    UnityEngine.Debug.Log("Authenticated, checking achievements");
                    StaticValues.LoadUserData((result) =>
                    {
                        StaticValues.SaveUserData();
                        StaticValues.SaveUserMapData();
                        StaticValues.SaveUserAchieveData();

                        WebManager.Instance.GuestLogin(() =>
                        {
                        }, () =>
                        {
                        });
                        StartCoroutine(LoadMapScene());
                    });
                }
                else
                {
                    UnityEngine.Debug.Log("Failed to authenticate");

                    StaticValues.LoadUserData();
                    // Persisting 1 makes later launches skip authentication, because Start reads
                    // this key back.
                    StaticValues._isCanceledGameCenter = 1;
                    PlayerPrefs.SetInt("IsCanceledGameCenter", StaticValues._isCanceledGameCenter);
                    PlayerPrefs.Save();

                    StaticValues.SaveUserData();
                    StaticValues.SaveUserMapData();
                    StaticValues.SaveUserAchieveData();

                    WebManager.Instance.GuestLogin(() =>
                    {
                    }, () =>
                    {
                    });
                    StartCoroutine(LoadMapScene());
                }
            });
        }
        else
        {
            // Offline or after a cancellation, the user is loaded and saved the same way, then the
            // map scene opens.
            StaticValues.LoadUserData();

            StaticValues.SaveUserData();
            StaticValues.SaveUserMapData();
            StaticValues.SaveUserAchieveData();

            WebManager.Instance.GuestLogin(() =>
            {
            }, () =>
            {
            });
            StartCoroutine(LoadMapScene());
        }
    }
    #endregion

    /////////////////////////////////////////////////
    #region Result
    void MakeFacebookData(JSONObject node)
    {
        if (node != null)
        {
            string facebookId = node["id"].str;
            string facebookName = node["name"].str;

            var picture = node["picture"];
            var data = picture["data"];

            string url = data["url"].str;

            StaticValues._loginUser = new LoginUserData();
            StaticValues._loginUser.facebookId = facebookId;
            StaticValues._loginUser.facebookPicUrl = url;
            StaticValues._loginUser.facebookName = facebookName;
            // The token comes from the current access token, not from the JSON.
            StaticValues._loginUser.facebookToken = AccessToken.CurrentAccessToken.TokenString;

            if (node["gender"] != null)
                StaticValues._loginUser.facebookGender = node["gender"].str;
            if (node["locale"] != null)
                StaticValues._loginUser.facebookLocale = node["locale"].str;
            if (node["email"] != null)
                StaticValues._loginUser.facebookEmail = node["email"].str;

            // _facebookId is set before the save, load, save sequence below, so all of those calls
            // run with the new id in place.
            StaticValues._facebookId = facebookId;
            StaticValues.SaveUserData();
            StaticValues.SaveUserMapData();
            StaticValues.SaveUserAchieveData();

            StaticValues.LoadUserData();
            StaticValues.SaveUserData();
            StaticValues.SaveUserMapData();
            StaticValues.SaveUserAchieveData();

            // After the reload, the coin, gem and stage counts of StaticValues._user are copied
            // onto the login user.
            StaticValues._loginUser.coinCount = StaticValues._user.coinCount;
            StaticValues._loginUser.gemCount = StaticValues._user.gemCount;
            StaticValues._loginUser.stageNum = StaticValues._user.stageNum;
        }
    }

    /// <summary>
    /// Loads MapScene asynchronously and drives the bar from the load progress instead of a timed
    /// tween.
    /// </summary>
    IEnumerator LoadMapScene()
    {
        LoadUIObject.Instance._loadingText.text = "Loading Lobby...";
        LoadUIObject.Instance._loadingMask.rectTransform().sizeDelta = new Vector2(0, 18);
        var async = SceneManager.LoadSceneAsync("MapScene");
        while (!async.isDone)
        {
            // Unity reports load progress up to 0.9 before the scene activates, so progress is
            // divided by 0.9. For example, 0.45 gives a width of 225.5 and "50%", and 0.9 gives
            // 451 and "100%".
            if (async.progress <= 0.9f)
            {
                LoadUIObject.Instance._loadingMask.rectTransform().sizeDelta = new Vector2(451 * (async.progress / 0.9f), 18);
                var pCnt = async.progress / 0.9f * 100;
                int intPCnt = Mathf.RoundToInt(pCnt);
                LoadUIObject.Instance._loadingText.text = "Loading Lobby..." + intPCnt.ToString() + "%";
            }
            // Any other yielded value waits one frame, so the progress is checked once per frame
            // until the load is done.
            yield return true;
        }
    }

    public void OnGoToEditor()
    {
        // Loads the puzzle scene synchronously, bypassing the log-in flow.
        SceneManager.LoadScene("PuzzleScene");
    }
    #endregion

    /////////////////////////////////////////////////
    private static LoadUIEvent _instance;
    /// <summary>
    /// Gets the instance lazily. It first looks for one already in the scene, and if none exists it
    /// creates a "UILayer" GameObject with a new component. The check uses Unity's object test, so
    /// a destroyed instance counts as missing.
    /// </summary>
    public static LoadUIEvent Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(LoadUIEvent)) as LoadUIEvent;
                if (!_instance)
                {
                    GameObject uiLayer = new GameObject("UILayer");
                    _instance = uiLayer.AddComponent(typeof(LoadUIEvent)) as LoadUIEvent;
                }
            }
            return _instance;
        }
    }
    /////////////////////////////////////////////////
    List<string> read_perms = new List<string>() { "public_profile", "email", "user_friends" };
    /// <summary>
    /// Requested in the second log-in dialog, after the read permissions.
    /// </summary>
    List<string> publish_perms = new List<string>() { "publish_actions" };

    #region CallbackEvents
    void Update()
    {
        // Escape, which Unity also raises for the Android back key, toggles the exit panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (LoadUIObject.Instance._panelExit.activeSelf == true)
                OnExitNo();
            else
                OnShowExit();
        }
    }

    public void OnShowExit()
    {
        LoadUIObject.Instance._panelExit.SetActive(true);
        // The panel's first child grows from zero to full size in 0.3 seconds with an overshoot
        // ease. The medium banner shown here is hidden again by OnExitNo.
        LoadUIObject.Instance._panelExit.transform.GetChild(0).localScale = new Vector3(0, 0, 0);
        LoadUIObject.Instance._panelExit.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
        BannerAds.Instance.Show(BannerAds.BannerType.Medium);
    }

    public void OnExitYes()
    {
        // The same notifications as on quit are scheduled here, because the process is ended
        // directly right after.
        NotificationManager.CancelAll();
        long nowTime = StaticValues.nowTime();
        if (StaticValues._user != null && 
            StaticValues._user.unlimitedTime <= nowTime)
        {
            long delay = StaticValues._user.heartTime - nowTime;
            int newHeartCount = Mathf.CeilToInt((float)delay / (float)StaticValues._refillTime);
            if (newHeartCount < 0)
                newHeartCount = 0;
            if (newHeartCount > 0)
            {
                NotificationManager.SendWithAppIcon(0, System.TimeSpan.FromSeconds(delay), Define.APPNAME, "Full of hearts now!",
                    new Color(1, 0.3f, 0.15f), NotificationIcon.Bell);
            }
        }
        SetNotifications();
        Process.GetCurrentProcess().Kill();
    }

    public void OnExitNo()
    {
        OnButtonClick();
        BannerAds.Instance.Hide(BannerAds.BannerType.Medium);
        LoadUIObject.Instance._panelExit.SetActive(false);
    }

    public void OnLoadMoreGame()
    {
        Application.OpenURL(Define.MoreGameUrl);
    }

    public void OnButtonClick()
    {
        if (_isEffect == true)
        {
            // Stopping before playing restarts the click from the beginning when buttons are
            // pressed in quick succession.
            LoadUIObject.Instance._buttonClick.Stop();
            LoadUIObject.Instance._buttonClick.Play();
        }
    }

    public void OnLoadBg()
    {
        if (_isSound == true)
        {
            LoadUIObject.Instance._loadBg.Play();
        }
    }
    #endregion
}
