/*
 * Runs the map screen's per-frame upkeep and its handlers for hearts, friends, ads, coins and side
 * panels. Update does nothing while the scene fade panel is active. Otherwise it turns Escape into
 * closing the open UI layer or leaving to LoadScene, and once a second it calls RefillHeart and
 * checks whether the daily bonus button should shine. Heart state lives in StaticValues._user as
 * timestamps: heartTime marks when hearts will be full and unlimitedTime marks the end of
 * unlimited play. RefillHeart, the ad rewards and the coin purchases all read or write these
 * timestamps. Three toggle-driven lists collect Facebook friends for invites, heart requests and
 * heart gifts, and each send handler empties its list after a successful result.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using System;
using System.Linq;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.SceneManagement;

using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class MapUIEvent : MonoBehaviour
{
    /// <summary>
    /// Per-frame entry point. Input and timers are handled here, with no event subscriptions.
    /// </summary>
    void Update()
    {
        if ((Time.frameCount % 30) == 0)
        {
            GC.Collect();
        }

        // While the fade panel is up, the early return skips the Escape handling and also the
        // one-second heart and daily-bonus refresh below.
        if (MapUIObjects.Instance._panelSceneFade != null && MapUIObjects.Instance._panelSceneFade.activeSelf == true)
        {
            return;
        }

        // Escape works on the first matching layer only: open child panels, then the side map,
        // then the promotion list, then the loading image. If none of these is open, it leaves the
        // map for LoadScene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (MapUIObjects.Instance._panelsParent != null && MapUIObjects.Instance._panelsParent.childCount > 0)
            {
                // A loading image that is still showing is hidden before the panels under it are
                // torn down.
                if (MapUIObjects.Instance._loadingImage.activeSelf == true)
                {
                    OnCloseLoadingImage();
                }
                StaticValues._isOnStartPanel = false;
                // The loop walks the children from last to first. DestroyImmediate detaches child
                // i at once, and the lower indices still to be visited stay valid.
                for (int i = MapUIObjects.Instance._panelsParent.childCount - 1; i >= 0; i--)
                {
                    // The promotion popup is matched by exact GameObject name. It gets an animated
                    // close, and the follow-up panel chain runs only inside its completion
                    // callback.
                    if (MapUIObjects.Instance._panelsParent.GetChild(i).name.CompareTo("PromotionPopup") == 0)
                    {
                        GameObject panel = MapUIObjects.Instance._panelsParent.GetChild(i).gameObject;
                        panel.GetComponent<PromotionPopup>().OnClose(() =>
                        {
                            // The promotion button reappears by fading its image alpha from 0 to 1
                            // and scaling it from 0 to 1, both over half a second.
                            MapUIObjects.Instance._promotionBtn.SetActive(true);
                            MapUIObjects.Instance._promotionBtn.GetComponent<Button>().image.color = new Color(1f, 1f, 1f, 0f);
                            MapUIObjects.Instance._promotionBtn.GetComponent<Button>().image.DOFade(1f, 0.5f);
                            MapUIObjects.Instance._promotionBtn.transform.localScale = new Vector3(0f, 0f, 0f);
                            MapUIObjects.Instance._promotionBtn.transform.DOScale(1f, 0.5f);

                            MapUIObjects.Instance._inviteDot.SetActive(true);

                            // Players below stage 15 go straight to the daily bonus. At stage 15
                            // or later, the chain goes event panel, then friend panel if logged in
                            // to Facebook and online, then daily bonus.
                            if (StaticValues._user.stageNum < 15)
                            {
                                // The 0.2-second interval lets the promotion popup finish closing
                                // before the daily bonus panel opens. _isOpenEvent is set only
                                // once that panel has been asked to show.
                                Sequence mySequence = DOTween.Sequence();
                                mySequence.AppendInterval(0.2f)
                                .AppendCallback(() =>
                                {
                                    OnShowPanelDailyBonus();
                                    StaticValues._isOpenEvent = true;
                                });
                                Destroy(panel);
                                return;
                            }
                            else
                            {
                                // Each branch ends in the same delayed daily bonus call. Only the
                                // optional event and friend panels that come before it differ.
                                if (StaticValues.IsOpenEvent() == true)
                                {
                                    OnShowPanelEvent(() =>
                                    {
                                        if (FB.IsLoggedIn == true && StaticValues.InternetStatus())
                                        {
                                            OnShowPanelFriend(() =>
                                            {
                                                Sequence mySequence = DOTween.Sequence();
                                                mySequence.AppendInterval(0.2f)
                                                .AppendCallback(() =>
                                                {
                                                    OnShowPanelDailyBonus();
                                                    StaticValues._isOpenEvent = true;
                                                });
                                            });
                                        }
                                        else
                                        {
                                            Sequence mySequence = DOTween.Sequence();
                                            mySequence.AppendInterval(0.2f)
                                            .AppendCallback(() =>
                                            {
                                                OnShowPanelDailyBonus();
                                                StaticValues._isOpenEvent = true;
                                            });
                                        }
                                    });
                                }
                                else
                                {
                                    if (FB.IsLoggedIn == true && StaticValues.InternetStatus())
                                    {
                                        OnShowPanelFriend(() =>
                                        {
                                            Sequence mySequence = DOTween.Sequence();
                                            mySequence.AppendInterval(0.2f)
                                            .AppendCallback(() =>
                                            {
                                                OnShowPanelDailyBonus();
                                                StaticValues._isOpenEvent = true;
                                            });
                                        });
                                    }
                                    else
                                    {
                                        Sequence mySequence = DOTween.Sequence();
                                        mySequence.AppendInterval(0.2f)
                                        .AppendCallback(() =>
                                        {
                                            OnShowPanelDailyBonus();
                                            StaticValues._isOpenEvent = true;
                                        });
                                    }
                                }
                            }
                            // The stage under 15 branch destroys the popup before its early return.
                            Destroy(panel);
                        });
                    }
                    else
                    {
                        // Panels other than the promotion popup are removed immediately, and
                        // _isOpenEvent is raised for each one.
                        StaticValues._isOpenEvent = true;
                        DestroyImmediate(MapUIObjects.Instance._panelsParent.GetChild(i).gameObject);
                    }
                }
            }
            else if (_isActiveSide == true)
            {
                // When no panels are open, Escape on an expanded side map collapses it through the
                // same toggle the side button uses.
                OnShowSideMap();
            }
            else if (StaticValues._isOnPromotionPanel == true)
            {
                StaticValues._isOnPromotionPanel = false;
                PromotionList.Instance.m_panel.gameObject.SetActive(false);
            }
            else if (MapUIObjects.Instance._loadingImage != null && MapUIObjects.Instance._loadingImage.activeSelf == true)
            {
                OnCloseLoadingImage();
            }
            else
            {
                // The event flag is cleared before leaving the map scene.
                StaticValues._isOpenEvent = false;
                SceneManager.LoadScene("LoadScene");
            }
        }

        // Accumulates frame time so the work below runs about once per second rather than every
        // frame. The sum is reset to zero, not reduced by one second.
        _dtsum += Time.deltaTime;
        if (_dtsum >= 1f)
        {
            _dtsum = 0f;

            RefillHeart();

            // The shine check runs only while the blend overlay is hidden, so an animation already
            // playing is not restarted each second.
            if (MapUIObjects.Instance._dailyBonusBtnBlend != null && MapUIObjects.Instance._dailyBonusBtnBlend.activeSelf == false)
            {
                DateTime cdt = StaticValues.nowDate();
                // Builds an eight-digit yyyyMMdd integer from zero-padded month and day, so any
                // later calendar day compares as a larger number.
                int today = int.Parse(string.Format("{0}{1}{2}", cdt.Year, String.Format("{0:00}", cdt.Month), String.Format("{0:00}", cdt.Day)));

                // A stored bonus day earlier than today means the bonus is unclaimed. The shine
                // animation restarts from time 0 on all layers, and the overlay and button scale
                // are set to visible.
                if (StaticValues._user.dailyBonusTime < today)
                {
                    if (MapUIObjects.Instance._dailyBonusBtnAnim != null)
                    {
                        MapUIObjects.Instance._dailyBonusBtnAnim.Play("DailyButtonShiny", -1, 0f);
                        MapUIObjects.Instance._dailyBonusBtnBlend.SetActive(true);
                        MapUIObjects.Instance._dailyBonusBtnImage.localScale = new Vector3(1, 1, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recomputes the heart count and timer text from timestamps instead of counting ticks, so time
    /// spent outside the scene is included. It does nothing until a user is loaded.
    /// </summary>
    void RefillHeart()
    {
        if (StaticValues._user != null)
        {
            long now = StaticValues.nowTime();
            if (StaticValues._user.unlimitedTime <= now)
            {
                // Child 0 of the heart count text is the unlimited-hearts marker. It is hidden
                // once unlimited time has run out.
                if (MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.activeSelf == true)
                {
                    MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(false);
                }

                // heartTime is the moment all hearts will be full. The missing hearts are the
                // remaining time divided by one refill period, rounded up. With a refill time of
                // 1800 and 2500 seconds left, ceil(1.39) = 2 hearts are missing.
                long diff = StaticValues._user.heartTime - now;
                int heartCount = Mathf.CeilToInt((float)diff / (float)StaticValues._refillTime);
                if (heartCount < 0)
                    heartCount = 0;

                // A heartTime at or before now gives a non-positive diff. The missing count is
                // then clamped to 0 and the text shows FULL.
                if (heartCount == 0)
                {
                    MapUIObjects.Instance._textHeartTime.text = "FULL";
                }
                else
                {
                    // The remainder of one refill period is the time until the next heart. In the
                    // example above, 2500 % 1800 = 700 seconds, which shows as 11:40.
                    int m = ((int)diff % StaticValues._refillTime) / 60;
                    int s = ((int)diff % StaticValues._refillTime) % 60;
                    MapUIObjects.Instance._textHeartTime.text = string.Format("{0:00}:{1:00}", m, s);
                }

                // Hearts are 5 minus the missing count. Saving happens only when this differs from
                // the number already displayed, so the once-a-second tick does not write user data
                // every time.
                StaticValues._user.heartCount = (5 - heartCount);
                if (int.Parse(MapUIObjects.Instance._textHeartCount.text) != StaticValues._user.heartCount)
                {
                    MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();
                    StaticValues.SaveUserData();
                }
            }
            else
            {
                // While unlimited time is active, the label shows its remaining length instead of
                // a refill timer. Days are shown from 24 hours up, hours from 1 hour up, and mm:ss
                // below that.
                long diff = StaticValues._user.unlimitedTime - now;
                if ((diff / 3600) >= 24)
                {
                    // Whole days are rounded up when any seconds remain. A diff of 90000 gives day
                    // 1 and mod 1, so the text is 2 days.
                    int day = (int)diff / 86400;
                    int mod = 0;
                    if ((int)diff % 86400 > 0)
                        mod = 1;
                    // day and mod are both int, so day + mod is summed before the string is
                    // joined. 1 + 1 gives "2 day", not "11 day".
                    string str = day + mod + " day";
                    if ((day + mod) > 1)
                    {
                        str = day + mod + " days";
                    }

                    MapUIObjects.Instance._textHeartTime.text = str;
                }
                else if ((diff / 3600) >= 1)
                {
                    // Hours are truncated, not rounded up, and padded to two digits. A diff of
                    // 5400 gives 01 hour, and 18000 gives 05 hours.
                    int hour = (int)diff / 3600;
                    string str = string.Format("{0:00} hours", hour);
                    if (hour < 2)
                    {
                        str = string.Format("{0:00} hour", hour);
                    }
                    MapUIObjects.Instance._textHeartTime.text = str;
                }
                else
                {
                    int m = (int)diff / 60;
                    int s = (int)diff % 60;
                    MapUIObjects.Instance._textHeartTime.text = string.Format("{0:00}:{1:00}", m, s);
                }
                // Shows the unlimited marker on every tick while unlimited time lasts.
                MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Lazy singleton. It finds an existing MapUIEvent in the scene, or creates a new GameObject
    /// named UILayer with one attached, and caches the result in _instance.
    /// </summary>
    public static MapUIEvent Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(MapUIEvent)) as MapUIEvent;
                if (!_instance)
                {
                    _instance = new GameObject("UILayer").AddComponent(typeof(MapUIEvent)) as MapUIEvent;
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Marks the game as not running and clears the end-game type before the puzzle scene loads.
    /// </summary>
    public void OnGoMapEditor()
    {
        StaticValues._isRunning = false;
        StaticValues._endGameType = EndGameType.None;
        SceneManager.LoadScene("PuzzleScene");
    }

    /// <summary>
    /// Stop before Play restarts the click sound, so rapid clicks do not overlap. It plays only
    /// when effects are enabled.
    /// </summary>
    public void OnButtonClick()
    {
        if (StaticValues._user.isEffect == true && MapUIObjects.Instance._buttonClick != null)
        {
            MapUIObjects.Instance._buttonClick.Stop();
            MapUIObjects.Instance._buttonClick.Play();
        }
    }

    public void PlayBook()
    {
        if (StaticValues._user.isEffect == true && MapUIObjects.Instance._book != null)
        {
            MapUIObjects.Instance._book.Stop();
            MapUIObjects.Instance._book.Play();
        }
    }

    /// <summary>
    /// Same restart as PlayBook, but with a 0.15-second delay.
    /// </summary>
    public void PlayStartBook()
    {
        if (StaticValues._user.isEffect == true && MapUIObjects.Instance._book != null)
        {
            MapUIObjects.Instance._book.Stop();
            MapUIObjects.Instance._book.PlayDelayed(0.15f);
        }
    }

    /// <summary>
    /// Resumes the paused lobby music only when sound is enabled.
    /// </summary>
    public void OnResumeLobbyBg()
    {
        if (StaticValues._user.isSound == true && MapUIObjects.Instance._lobbyBg != null)
            MapUIObjects.Instance._lobbyBg.UnPause();
    }

    /// <summary>
    /// The same button both disconnects and connects. When logged in, online, and Game Center has
    /// not been cancelled, it logs out of Facebook and then tries a Game Center login. Otherwise it
    /// starts a Facebook login.
    /// </summary>
    public void OnFacebookConnect(Button button)
    {
        if (FB.IsLoggedIn == true && StaticValues.InternetStatus() && StaticValues._isCanceledGameCenter == 0)
        {
            FB.LogOut();
            StaticValues.SaveUserData();


            Static.Instance.LoginGameCenter((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Authenticated, checking achievements");
                }
                else
                {
                    Debug.Log("Failed to authenticate");

                    // A failed Game Center login is saved to PlayerPrefs as cancelled. This keeps
                    // the logout branch from being taken on later presses.
                    StaticValues._isCanceledGameCenter = 1;
                    PlayerPrefs.SetInt("IsCanceledGameCenter", StaticValues._isCanceledGameCenter);
                    PlayerPrefs.Save();
                }
            },
            () =>
            {
            });
        }
        else
        {
            // Asks for profile, email and friends read permissions. LoadScene reloads whatever the
            // login result is, so the new login state is picked up on the next pass.
            var perms = new List<string>() { "public_profile", "email", "user_friends" };

            FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
            {
                SceneManager.LoadScene("LoadScene");
            });
        }
    }

    /// <summary>
    /// A ticked toggle joins the list and an unticked one leaves it, so only ticked friends are sent.
    /// </summary>
    public void OnAddInviteList(Toggle t)
    {
        // Selections are capped at 50. At the cap, a toggle that is being unticked can still leave
        // the list. Any toggle is forced off, so nothing new can be added.
        if (_inviteList.Count < 50)
        {
            if (t.isOn == false)
            {
                _inviteList.Remove(t);
            }
            else if (_inviteList.Contains(t) == false)
            {
                _inviteList.Add(t);
            }
        }
        else
        {
            if (_inviteList.Contains(t) == true && t.isOn == false)
            {
                _inviteList.Remove(t);
            }
            t.isOn = false;
        }
    }

    public void OnSendInvite()
    {
        // Collects the Facebook id stored in each ticked toggle's InviteData, in the order the
        // toggles were ticked.
        List<string> to = new List<string>();
        for (int i = 0; i < _inviteList.Count; i++)
        {
            to.Add(_inviteList[i].GetComponent<InviteData>()._facebookId);
        }

        string toId = to.ToCommaSeparateList();
        WebManager.Instance.FBAppRequest(
            "Come on! Play this game with me!",
            to,
            null,
            null,
            null,
            "",
            "",
            delegate(IAppRequestResult result)
            {
                // Only a request that completed without cancel or error removes the invited rows.
                // Each row is the toggle's parent object, and removing it stops the same friend
                // from being invited again from this list.
                if (result != null && result.Cancelled == false && result.Error == null)
                {
                    for (int i = 0; i < _inviteList.Count; i++)
                    {
                        DestroyImmediate(_inviteList[i].transform.parent.gameObject);
                    }
                    _inviteList.Clear();
                }
            });
    }

    /// <summary>
    /// Same 50-entry rule as OnAddInviteList, applied to the heart request list.
    /// </summary>
    public void OnAddAskList(Toggle t)
    {
        if (_askList.Count < 50)
        {
            if (t.isOn == false)
            {
                _askList.Remove(t);
            }
            else if (_askList.Contains(t) == false)
            {
                _askList.Add(t);
            }
        }
        else
        {
            if (_askList.Contains(t) == true && t.isOn == false)
            {
                _askList.Remove(t);
            }
            t.isOn = false;
        }
    }

    public void OnAskHeartToFriends()
    {
        // The ids are added to a JSONObject of OBJECT type and passed to WebManager in that form.
        JSONObject to = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < _askList.Count; i++)
        {
            to.Add(_askList[i].GetComponent<InviteData>()._facebookId);
        }

        // On success, each friend's model is marked as asked when one is attached, its row is
        // destroyed, and the list is emptied. The failure callback leaves the list and rows as
        // they are.
        WebManager.Instance.AskHeartToFriends(to, (JSONObject aResult) =>
        {
            for (int i = 0; i < _askList.Count; i++)
            {
                if(_askList[i].GetComponent<InviteData>()._friend != null)
                {
                    _askList[i].GetComponent<InviteData>()._friend.isAskHeart = true;
                }
                DestroyImmediate(_askList[i].transform.parent.gameObject);
            }
            _askList.Clear();
        },
        () =>
        {
        });
    }

    /// <summary>
    /// Same 50-entry rule as OnAddInviteList, applied to the heart gift list.
    /// </summary>
    public void OnAddSendList(Toggle t)
    {
        if (_sendList.Count < 50)
        {
            if (t.isOn == false)
            {
                _sendList.Remove(t);
            }
            else if (_sendList.Contains(t) == false)
            {
                _sendList.Add(t);
            }
        }
        else
        {
            if (_sendList.Contains(t) == true && t.isOn == false)
            {
                _sendList.Remove(t);
            }
            t.isOn = false;
        }
    }

    public void OnSendHeartToFriends()
    {
        JSONObject to = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < _sendList.Count; i++)
        {
            to.Add(_sendList[i].GetComponent<InviteData>()._facebookId);
        }

        // Mirrors OnAskHeartToFriends, but sets isSendHeart on each friend before removing its
        // row.
        WebManager.Instance.SendHeartToFriends(to, (JSONObject aResult) =>
        {
            for (int i = 0; i < _sendList.Count; i++)
            {
                if (_sendList[i].GetComponent<InviteData>()._friend != null)
                {
                    _sendList[i].GetComponent<InviteData>()._friend.isSendHeart = true;
                }
                DestroyImmediate(_sendList[i].transform.parent.gameObject);
            }
            _sendList.Clear();
        },
        () =>
        {
        });
    }

    /// <summary>
    /// The popup's first child is a grid of reward rows. Row j is matched to
    /// Define.ACHIEVE_ITEMS[j] by index, so grid order and array order must line up. The array must
    /// have at least as many entries as the grid has rows.
    /// </summary>
    void SetAchieveRewardBtns(Transform popup)
    {
        Transform grid = popup.GetChild(0);

        GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements((IAchievement[] achievements) =>
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                if (achievements[i].completed)
                {
                    for (int j = 0; j < grid.childCount; j++)
                    {
                        Transform btn = grid.GetChild(j);
                        // For each completed achievement, the row with the same id gets its second
                        // child button enabled and its sprite changed to the shop buy sprite.
                        if (achievements[i].id.CompareTo(Define.ACHIEVE_ITEMS[j].achieveId) == 0)
                        {
                            btn.GetChild(1).GetComponent<Button>().enabled = true;
                            btn.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Shows a rewarded video. On success it extends unlimited hearts and saves. If unlimited time
    /// is still running, the reward is added to its end. If it has lapsed, the new period starts
    /// from now.
    /// </summary>
    public void OnShowAdsForHeart(Action ok, Action fail)
    {
        DGSingleton<AdMobScript>.Instance.ShowRewardVideo(() =>
                              {
                                  Debug.Log("The ad was successfully shown.");

                                    long now = StaticValues.nowTime();
                                  if (StaticValues._user.unlimitedTime > now)
                                  {
                                      StaticValues._user.unlimitedTime += StaticValues._freeHeartTime;
                                  }
                                  else
                                  {
                                      StaticValues._user.unlimitedTime = (int)now + StaticValues._freeHeartTime;
                                  }
                                  StaticValues.SaveUserData();

                                  // The text is set to 00:00 and the marker shown right away. The
                                  // next RefillHeart tick, within about a second, replaces this
                                  // with the real remaining time.
                                  MapUIObjects.Instance._textHeartTime.text = "00:00";
                                  MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(true);

                                  LogAnalytics("GetHeart");

                                  ok();
                              },
                                  () =>
                              {
                                  // When no ad can be shown, a localized message appears and then
                                  // the caller's fail callback runs.
                                  string message = LocalizationManager.GetTermTranslation("UI_Message_NOAds");
                                  OnShowPanelMessage(message);

                                  fail();
                              });
    }


    /// <summary>
    /// Same reward flow as the overload above, but with no callbacks for the caller.
    /// </summary>
    public void OnShowAdsForHeart()
    {
        DGSingleton<AdMobScript>.Instance.ShowRewardVideo(() =>
                          {
                              Debug.Log("The ad was successfully shown.");

                              long now = StaticValues.nowTime();
                              if (StaticValues._user.unlimitedTime > now)
                              {
                                  StaticValues._user.unlimitedTime += StaticValues._freeHeartTime;
                              }
                              else
                              {
                                  StaticValues._user.unlimitedTime = (int)now + StaticValues._freeHeartTime;
                              }
                              StaticValues.SaveUserData();

                              MapUIObjects.Instance._textHeartTime.text = "00:00";
                              MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(true);

                              LogAnalytics("GetHeart");
                          },
                              () =>
                          {
                              string message = LocalizationManager.GetTermTranslation("UI_Message_NOAds");
                              OnShowPanelMessage(message);
                          });
    }

    /// <summary>
    /// The support email body ends with a support id. It comes from the logged-in account when
    /// logged in to Facebook and online, and from the local user otherwise.
    /// </summary>
    public void OnContactUs()
    {
        if (FB.IsLoggedIn == true && StaticValues.InternetStatus())
        {
            DGSingleton<DGNative>.Instance.PopEmailWindow(Define.EmailTitle, Define.EmailText + StaticValues._loginUser.supportId, Define.EmailUrl);
        }
        else
        {
            DGSingleton<DGNative>.Instance.PopEmailWindow(Define.EmailTitle, Define.EmailText + StaticValues._user.supportId, Define.EmailUrl);
        }
    }

    /// <summary>
    /// Does nothing when the value has not changed. The coin animator is enabled only while the
    /// coin animation plays and is turned off in its completion callback. The label counts from old
    /// to new over one second in N0 format.
    /// </summary>
    public void OnSetCoinText(int oldValue, int newValue)
    {
        if (oldValue != newValue)
        {
            MapUIObjects.Instance._coinAnimator.enabled = true;
            MapUIObjects.Instance._coinAnimator.GetComponent<AnimatorCallback>().Play("Coin_ani", () =>
                    {
                        MapUIObjects.Instance._coinAnimator.enabled = false;
                    });

            DGSingleton<DGAnimation>.Instance.AnimateNumberTMPro(MapUIObjects.Instance._textCoinCount, oldValue, newValue, 1.0f, "N0");
        }
    }

    /// <summary>
    /// Buys a full set of hearts only when below 5. It charges the price, animates the coin label,
    /// and sets heartTime to now so RefillHeart finds no missing hearts. The popup is destroyed
    /// only after a successful purchase.
    /// </summary>
    public void OnBuyFullHeartByCoin(int price, GameObject popup)
    {
        if (StaticValues._user.heartCount < 5)
        {
            if (StaticValues._user.coinCount >= price)
            {
                StaticValues._user.coinCount -= price;
                // The balance has already been reduced, so the previous value is rebuilt by adding
                // the price back for the animation's start.
                OnSetCoinText(StaticValues._user.coinCount + price, StaticValues._user.coinCount);

                long now = StaticValues.nowTime();
                StaticValues._user.heartCount = 5;
                StaticValues._user.heartTime = (int)now;

                MapUIObjects.Instance._textHeartTime.text = "FULL";
                MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();
                StaticValues.SaveUserData();

                DestroyImmediate(popup);
            }
            else
            {
                // Not enough coins opens shop tab 1 and leaves the popup open.
                OnShowPanelShop(1);
            }
        }
    }

    /// <summary>
    /// Same purchase as the overload above, for callers that have no popup to close.
    /// </summary>
    public void OnBuyFullHeartByCoin(int price)
    {
        if (StaticValues._user.heartCount < 5)
        {
            if (StaticValues._user.coinCount >= price)
            {
                StaticValues._user.coinCount -= price;
                OnSetCoinText(StaticValues._user.coinCount + price, StaticValues._user.coinCount);

                long now = StaticValues.nowTime();
                StaticValues._user.heartCount = 5;
                StaticValues._user.heartTime = (int)now;

                MapUIObjects.Instance._textHeartTime.text = "FULL";
                MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();
                StaticValues.SaveUserData();
            }
            else
            {
                OnShowPanelShop(1);
            }
        }
    }

    /// <summary>
    /// Moves the camera so theme number times the map cell height sits at its y position. The
    /// duration is a third of a second per cell travelled: a move of 6 cells takes 2 seconds.
    /// </summary>
    public void OnGuideTheme(int theme)
    {
        // _isScrolling ignores further calls until the current tween completes.
        if (_isScrolling == false)
        {
            _isScrolling = true;

            float value = MapUIObjects.Instance._gridMaps.cellSize.y * theme;
            float offset = Math.Abs(value - Camera.main.transform.position.y) / MapUIObjects.Instance._gridMaps.cellSize.y;
            // The scroll panel's images are refreshed on every tween update while the camera
            // moves.
            Camera.main.transform.DOMoveY(value, offset / 3f).OnUpdate(() =>
            {
                ScrollPanel.Instance.ShowImages();
            })
            .OnComplete(() =>
            {
                _isScrolling = false;
            });
        }
    }

    /// <summary>
    /// Toggles the side guide map. Sibling index 1 of the guide panel is the tab button. Its first
    /// child is mirrored through x scale so the icon faces the direction the panel will move next.
    /// </summary>
    public void OnShowSideMap()
    {
        if (_isActiveSide == false)
        {
            _isActiveSide = true;

            // Opening slides the tab to -390 and the panel to 0 over half a second. The panel and
            // its background are activated before the slide so the slide is visible.
            MapUIObjects.Instance._panelGuideMap.transform.parent.GetChild(1).GetComponent<RectTransform>().DOAnchorPosX(-390f, 0.5f);
            MapUIObjects.Instance._panelGuideMap.transform.parent.GetChild(1).GetChild(0).localScale = new Vector3(1f, 1f, 1f);

            // DOKill stops any slide still running, so quick repeated toggles do not leave two
            // tweens moving the same panel.
            MapUIObjects.Instance._panelGuideMap.GetComponent<RectTransform>().DOKill();
            MapUIObjects.Instance._panelGuideMap.SetActive(true);
            MapUIObjects.Instance._panelGuideBg.SetActive(true);
            MapUIObjects.Instance._panelGuideMap.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.5f);
        }
        else
        {
            _isActiveSide = false;

            MapUIObjects.Instance._panelGuideMap.transform.parent.GetChild(1).GetComponent<RectTransform>().DOAnchorPosX(60f, 0.5f);
            MapUIObjects.Instance._panelGuideMap.transform.parent.GetChild(1).GetChild(0).localScale = new Vector3(-1f, 1f, 1f);

            MapUIObjects.Instance._panelGuideMap.GetComponent<RectTransform>().DOKill();
            // Closing slides the panel to 450 and deactivates it and its background only after the
            // slide ends.
            MapUIObjects.Instance._panelGuideMap.GetComponent<RectTransform>().DOAnchorPosX(450f, 0.5f)
                          .OnComplete(() =>
            {
                MapUIObjects.Instance._panelGuideMap.SetActive(false);
                MapUIObjects.Instance._panelGuideBg.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Both loading-image helpers do nothing when the image reference is missing.
    /// </summary>
    public void OnCloseLoadingImage()
    {
        if (MapUIObjects.Instance._loadingImage != null)
        {
            MapUIObjects.Instance._loadingImage.SetActive(false);
        }
    }

    public void OnStartLoadingImage()
    {
        if (MapUIObjects.Instance._loadingImage != null)
        {
            MapUIObjects.Instance._loadingImage.SetActive(true);
        }
    }

    /// <summary>
    /// Flips the item's selection flag first and then acts on its new value. Selecting charges the
    /// price, and deselecting refunds it.
    /// </summary>
    public void OnSelectStartItem(Transform button, int index)
    {
        StaticValues._startItems[index] = !StaticValues._startItems[index];

        if (StaticValues._startItems[index] == true)
        {
            // If the player cannot afford the item, the flag is flipped back to false and shop tab
            // 1 opens, so no coins change hands.
            if (StaticValues._user.coinCount >= Define.START_ITEM_PRICE[index])
            {
                button.gameObject.SetActive(StaticValues._startItems[index]);

                StaticValues._user.coinCount -= Define.START_ITEM_PRICE[index];
                if (StaticValues._user.coinCount < 0)
                    StaticValues._user.coinCount = 0;

                // The balance has already been reduced, so the price is added back to give the
                // animation its starting value.
                OnSetCoinText(StaticValues._user.coinCount + Define.START_ITEM_PRICE[index], StaticValues._user.coinCount);
            }
            else
            {
                StaticValues._startItems[index] = false;
                OnShowPanelShop(1);
            }
        }
        else
        {
            // The button's active state records a paid selection. A refund happens only when the
            // button is showing, so an item that was never paid for is never refunded.
            if (button.gameObject.activeSelf == true)
            {
                button.gameObject.SetActive(StaticValues._startItems[index]);

                StaticValues._user.coinCount += Define.START_ITEM_PRICE[index];
                OnSetCoinText(StaticValues._user.coinCount - Define.START_ITEM_PRICE[index], StaticValues._user.coinCount);
            }
        }
    }
}
