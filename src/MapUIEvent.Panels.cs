/*
 * Builds and wires the map screen's popup panels: achievements, map unlock, settings, rate-us,
 * credits, heart send/ask and the Facebook heart exchange. Each panel is instantiated from a
 * prefab held by MapUIObjects.Instance and placed under the shared panels parent. Its buttons are
 * found by child index and given listeners that mostly play OnButtonClick and then destroy the
 * panel. Player state lives in StaticValues; button handlers change it and persist it through
 * StaticValues save methods and WebManager. OnStartLoadingImage and OnCloseLoadingImage bracket
 * the asynchronous work, and every child index is tied to its prefab's hierarchy order.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MapUIEvent : MonoBehaviour
{
    /// <summary>
    /// Shows the achievement list and counts how many finished, unclaimed rewards exist, so that
    /// the map's achievement dot can be hidden once all of them are claimed.
    /// </summary>
    public void OnShowPanelAchieve()
    {
        GameObject panel = Instantiate(MapUIObjects.Instance._panelAchieveObject);
        // SetParent keeps the world position by default, so the lines below reset local position
        // and scale to fit the panel into its new parent.
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        // A zero sizeDelta makes the rect exactly its anchor area, so the panel's final size comes
        // from the prefab's anchors.
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        // Closing also hides the loading image, because the player can close the panel before the
        // tween below completes and reaches its own OnCloseLoadingImage.
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnCloseLoadingImage();
            // DestroyImmediate removes the panel at once, so any later callback that still holds
            // panel sees a destroyed object.
            DestroyImmediate(panel);
        });
        // grid is the container that receives one instantiated row per achievement.
        var grid = popup.GetChild(2).GetChild(0);
        OnStartLoadingImage();
        // The counter is rebuilt from zero by the loop below: it rises once for each claimable row
        // and falls once for each claim.
        StaticValues._achieveCount = 0;
        // The relative move of zero distance does not shift the grid; its half-second duration
        // only delays row creation while the loading image is shown.
        grid.DOMoveX(0f, 0.5f).SetRelative(true).OnComplete(() =>
        {
            OnCloseLoadingImage();
            int i;
            // i is declared outside the loop, so every closure would share one variable that ends
            // at ACHIEVE_ITEMS.Count; the handlers must read the per-row copy id_index instead.
            for (i = 0; i < Define.ACHIEVE_ITEMS.Count; i++)
            {
                GameObject achieveList = Instantiate(MapUIObjects.Instance._noteAchieveList, new Vector3(0f, 0f), Quaternion.identity);
                achieveList.transform.SetParent(grid);
                achieveList.transform.localScale = new Vector3(1f, 1f, 1f);
                int id_index = i;
                // The claim handler adds the reward, marks it received, saves it to the web and to
                // local storage, animates the coin text, and greys and disables its own button so
                // each row can be claimed once per panel.
                achieveList.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                    StaticValues._user.gemCount += Define.ACHIEVE_ITEMS[id_index].gemCount;
                    StaticValues._user.coinCount += Define.ACHIEVE_ITEMS[id_index].coinCount;
                    StaticValues._achieveReceivedRewards[id_index] = true;
                    WebManager.Instance.SaveUserAchievements();
                    WebManager.Instance.SaveUserFacebookAchievements();
                    StaticValues.SaveUserData();
                    StaticValues.SaveUserAchieveData();
                    // The old balance is recovered by subtracting the reward back out. With 500
                    // coins and a 100-coin reward, the balance becomes 600 and the call is
                    // OnSetCoinText(500, 600).
                    OnSetCoinText(StaticValues._user.coinCount - Define.ACHIEVE_ITEMS[id_index].coinCount, StaticValues._user.coinCount);
                    achieveList.transform.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG2;
                    achieveList.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation("UI_Done_Btn");
                    achieveList.transform.GetChild(1).GetComponent<Button>().enabled = false;
                    StaticValues._achieveCount--;
                    // When the last claimable reward is taken, the counter is clamped at zero and
                    // the map's notification dot is hidden.
                    if(StaticValues._achieveCount <= 0)
                    {
                        StaticValues._achieveCount = 0;
                        MapUIObjects.Instance._achiveDot.SetActive(false);
                    }
                });
                // Each row starts with its claim button disabled; only the completed-and-unclaimed
                // branches below enable it.
                achieveList.transform.GetChild(1).GetComponent<Button>().enabled = false;
                achieveList.transform.GetChild(2).GetComponent<Text>().text = Define.ACHIEVE_ITEMS[id_index].title;
                achieveList.transform.GetChild(3).GetComponent<Text>().text = Define.ACHIEVE_ITEMS[id_index].subDesc;
                // A gem reward takes precedence: a row with both gems and coins shows only the gem
                // badge. A row with neither leaves both badges as the prefab has them.
                if (Define.ACHIEVE_ITEMS[id_index].gemCount > 0)
                {
                    achieveList.transform.GetChild(4).gameObject.SetActive(true);                    
                    achieveList.transform.GetChild(4).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = "x" + Define.ACHIEVE_ITEMS[id_index].gemCount;
                    achieveList.transform.GetChild(5).gameObject.SetActive(false);
                }
                else if(Define.ACHIEVE_ITEMS[id_index].coinCount > 0)
                {
                    achieveList.transform.GetChild(4).gameObject.SetActive(false);
                    achieveList.transform.GetChild(5).gameObject.SetActive(true);
                    achieveList.transform.GetChild(5).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = "x" + Define.ACHIEVE_ITEMS[id_index].coinCount;
                }

                // Level achievements measure progress by the number of recorded stages, which is
                // StaticValues._stages.Count.
                if (Define.ACHIEVE_ITEMS[i].type == AchieveType.Level)
                {
                    // The achievement is complete once the stage count reaches endId, and the bar
                    // is then full whether or not the reward was already taken.
                    if (StaticValues._stages.Count >= Define.ACHIEVE_ITEMS[i].endId)
                    {
                        achieveList.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 1;
                        if(StaticValues._achieveReceivedRewards[i] == false)
                        {
                            achieveList.transform.GetChild(1).GetComponent<Button>().enabled = true;
                            achieveList.transform.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
                            // Counted only when the reward is still unclaimed, so already-claimed
                            // rows never keep the dot visible.
                            StaticValues._achieveCount++;
                        }
                        else
                        {
                            achieveList.transform.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG2;
                            achieveList.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation("UI_Done_Btn");
                        }
                    }
                    else if(StaticValues._stages.Count > (Define.ACHIEVE_ITEMS[i].startId - 1))
                    {
                        int curCount = StaticValues._stages.Count - (Define.ACHIEVE_ITEMS[i].startId - 1);
                        // The float cast is needed because integer division would round every
                        // partial value down to 0.
                        float fillamount = (float)curCount / Define.ACHIEVE_ITEMS[i].maxCount;
                        achieveList.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = fillamount;
                    }
                }                
                else if(Define.ACHIEVE_ITEMS[i].type == AchieveType.All3Star)
                {
                    // Star achievements sum the stars over stages startId through endId, read at
                    // zero-based indices startId-1 up to endId-1.
                    if (StaticValues._stages.Count >= Define.ACHIEVE_ITEMS[i].endId)
                    {
                        int star3count = 0;
                        // With startId 1 and endId 10, j runs over indices 0 to 9, which is ten
                        // stages.
                        for(int j = Define.ACHIEVE_ITEMS[i].startId - 1; j < Define.ACHIEVE_ITEMS[i].endId; j++)
                        {
                            star3count += StaticValues._stages[j].getStars;
                        }
                        // Completion needs the star sum to equal maxCount exactly. With ten stages
                        // and maxCount 30, that means three stars on every one of them.
                        if(Define.ACHIEVE_ITEMS[i].maxCount == star3count)
                        {
                            achieveList.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 1;
                            if (StaticValues._achieveReceivedRewards[i] == false)
                            {
                                achieveList.transform.GetChild(1).GetComponent<Button>().enabled = true;
                                achieveList.transform.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
                                StaticValues._achieveCount++;                                
                            }
                            else
                            {
                                achieveList.transform.GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG2;
                                achieveList.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = LocalizationManager.GetTermTranslation("UI_Done_Btn");
                            }
                        }
                        else
                        {
                            // Short of the full count, the bar shows the fraction of stars earned.
                            // For example, 24 stars out of 30 gives 0.8.
                            float fillamount = (float)star3count / Define.ACHIEVE_ITEMS[i].maxCount;
                            achieveList.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = fillamount;
                        }
                    }
                    else if(StaticValues._stages.Count > Define.ACHIEVE_ITEMS[i].startId - 1)
                    {
                        int star3count = 0;
                        for (int j = Define.ACHIEVE_ITEMS[i].startId - 1; j < StaticValues._stages.Count; j++)
                        {
                            star3count += StaticValues._stages[j].getStars;
                        }
                        float fillamount = (float)star3count / Define.ACHIEVE_ITEMS[i].maxCount;
                        achieveList.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = fillamount;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Offers the unlock only when theme is the player's current theme and stageNum is a multiple
    /// of 30. For example, 30 gives (29 % 30) == 29 and 60 gives 59 % 30 == 29, while 0 gives -1 in
    /// C# and so does not match.
    /// </summary>
    public void OnShowPanelUnlockMap(int theme)
    {
        if(StaticValues._user.themeId == theme && (StaticValues._user.stageNum - 1) % 30 == 29)
        {
            PlayBook();
            OnShowPanelUnlockMini();
        }
    }

    public void OnShowPanelUnlockMini()
    {
        // The unlock panel has three buttons: close, watch a reward video, or pay 3000 coins. Both
        // paid paths end in OpenMap.
        GameObject panel = Instantiate(MapUIObjects.Instance._panelUnlockMapMini);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            DestroyImmediate(panel);
        });
        popup.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate 
        {
            OnButtonClick();
            // The first callback closes the panel, logs the event and opens the map. The second
            // callback is empty, so the panel stays open on that path.
            AdMobScript.Instance.ShowRewardVideo(() =>
            {
                DestroyImmediate(panel);
                LogAnalytics("OpenMap");
                OpenMap();
            },
            () => 
            {
            });
        });
        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
            OnButtonClick();
            // The 3000 coins are taken only when the balance covers them; the new balance is saved
            // by SaveUserData inside OpenMap.
            if (StaticValues._user.coinCount >= 3000)
            {
                int prevCoin = StaticValues._user.coinCount;
                StaticValues._user.coinCount -= 3000;
                if (StaticValues._user.coinCount < 0)
                    StaticValues._user.coinCount = 0;
                OnSetCoinText(prevCoin, StaticValues._user.coinCount);

                DestroyImmediate(panel);
                OpenMap();
            }
            else
            {
                // With too few coins the shop opens on top, and the unlock panel stays open behind
                // it.
                OnShowPanelShop(1);
            }
        });
    }

    /// <summary>
    /// Advances the player into the next theme by appending an empty stage record, then derives the
    /// stage number and theme from the new stage count.
    /// </summary>
    public void OpenMap()
    {
        // Adding a record grows _stages.Count by one, and that count becomes the new current
        // stage.
        StaticValues._stages.Add(new StageClearData());
        StaticValues._user.stageNum = StaticValues._stages.Count;
        StaticValues._selectedStageNum = StaticValues._user.stageNum;

        // The theme is the integer quotient. With 30 recorded stages, adding one gives 31, and 31
        // / 30 = theme 1.
        var currTheme = StaticValues._user.stageNum / 30;
        StaticValues._user.themeId = currTheme;
        // The map data is uploaded only when a logged-in user exists; local saving below happens
        // in every case.
        if (StaticValues._loginUser != null)
        {
            var stageData = StaticValues.makeMapData(currTheme);
            WebManager.Instance.SaveStageData(currTheme, stageData, () =>
            {
            });
        }
        StaticValues.SaveUserData();
        StaticValues.SaveUserMapData();
        // The car moves only after the new stage and theme are stored, so it reads the updated
        // values.
        CarObject.Instance.MoveNextTheme();
    }

    public void OnShowPanelSetting()
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelSettingObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        // With a Facebook login and a working connection, the support id comes from the logged-in
        // account; otherwise it comes from the local user record.
        if (Facebook.Unity.FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            popup.GetChild(13).GetComponent<Text>().text = "SUPPORT ID : " + StaticValues._loginUser.supportId;
        }
        else
        {
            popup.GetChild(13).GetComponent<Text>().text = "SUPPORT ID : " + StaticValues._user.supportId;
        }

        // Child 1 closes the panel, and children 9, 10 and 11 open the credits, contact and coupon
        // screens on top of it.
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {            
            OnButtonClick();
            DestroyImmediate(panel);
        });
        popup.GetChild(9).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelCredit();
        });
        popup.GetChild(10).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnContactUs();
        });
        popup.GetChild(11).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelEventCoupon();
        });
    }

    /// <summary>
    /// Opening the panel always records the first rate-us flag. Above level 50 it also records the
    /// other two flags, even if the player never taps Rate.
    /// </summary>
    public void OnShowPanelRateUs(int level)
    {
        PlayBook();
        StaticValues.SaveOpenRateUs1();
        if (level > 50)
        {
            StaticValues.SaveOpenRateUs();
            StaticValues.SaveOpenRateUs2();
        }
        GameObject panel = Instantiate(MapUIObjects.Instance._panelRateUs);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            DestroyImmediate(panel);
        });
        // Rating records both remaining flags before leaving for the store review page given by
        // Define.ReviewUrl.
        popup.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            StaticValues.SaveOpenRateUs();
            StaticValues.SaveOpenRateUs2();
            Application.OpenURL(Define.ReviewUrl);
            DestroyImmediate(panel);
        });
    }

    public void OnShowPanelCredit()
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelCredit);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            DestroyImmediate(panel);
        });
        // Child 3 opens the supporters panel over the credits, which stay open.
        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelSupporters();
        });
    }

    /// <summary>
    /// Offers heart options. The ad and coin buttons are usable only while no unlimited-heart
    /// period is running, meaning unlimitedTime is at or before now.
    /// </summary>
    public void OnShowPanelSendOrAsk()
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelSendOrAskObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        if (StaticValues._user.unlimitedTime <= StaticValues.nowTime())
        {
            popup.GetChild(4).GetComponent<Button>().enabled = true;
            popup.GetChild(4).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
            // Buying a full refill is only offered below 5 hearts; at 5 or more it is greyed and
            // disabled.
            if (StaticValues._user.heartCount < 5)
            {
                popup.GetChild(5).GetComponent<Button>().enabled = true;
                popup.GetChild(5).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
            }
            else
            {
                popup.GetChild(5).GetComponent<Button>().enabled = false;
                popup.GetChild(5).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            }
        }
        else
        {
            // During an unlimited period both purchase buttons are greyed and disabled.
            popup.GetChild(4).GetComponent<Button>().enabled = false;
            popup.GetChild(4).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            popup.GetChild(5).GetComponent<Button>().enabled = false;
            popup.GetChild(5).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
        }
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            DestroyImmediate(panel);
        });
        // Children 2 and 3 open the heart panel with type 1 and type 0, which chooses the tab it
        // opens on and the action of its send button.
        popup.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelHeart(1);
        });
        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelHeart(0);
        });
        popup.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            popup.GetChild(4).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
            // The panel closes only in the first callback; the second callback is empty, so the
            // panel then stays open.
            OnShowAdsForHeart(() =>
            {
                DestroyImmediate(panel);
            },
            () => {
            });
        });
        popup.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            popup.GetChild(5).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn;
            // 4000 is the coin price passed on, together with the panel, to OnBuyFullHeartByCoin.
            OnBuyFullHeartByCoin(4000, panel);
        });
    }

    /// <summary>
    /// Builds the heart exchange panel. With a Facebook login and a connection it shows three tabs;
    /// each tab clears both friend grids, switches which child controls are shown and refills the
    /// grids from WebManager. type picks the tab it opens on and what the send button does.
    /// </summary>
    public void OnShowPanelHeart(int type)
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelHeartObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0f, 0f);
        panel.transform.rectTransform().sizeDelta = new Vector2(0f, 0f);
        panel.transform.localScale = new Vector3(1f, 1f, 1f);
        var popup = panel.transform.GetChild(0);
        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            // Closing also hides the loading image, since Facebook requests started by the tabs
            // may still be pending.
            OnCloseLoadingImage();
            DestroyImmediate(panel);
        });

        var fbObject = popup.GetChild(2);
        var nonFBObject = popup.GetChild(3);
        if (Facebook.Unity.FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            // The loading image started here is hidden by whichever request callback finishes
            // first.
            OnStartLoadingImage();
            fbObject.gameObject.SetActive(true);
            nonFBObject.gameObject.SetActive(false);
            var gridAsk = fbObject.GetChild(1).GetChild(0);
            var gridSend = fbObject.GetChild(2).GetChild(0);
            var fbToggles = fbObject.GetChild(0);
            // First tab: the ask grid is filled with standby players, and the send grid with
            // friends from the "not_installed" list.
            fbToggles.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(param =>
            {
                if (param)
                {
                    // The loops run backwards because DestroyImmediate removes each child at once,
                    // which would shift the indices of the later children.
                    for (int i = gridAsk.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridAsk.GetChild(i).gameObject);
                    }
                    for (int i = gridSend.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridSend.GetChild(i).gameObject);
                    }
                    fbObject.GetChild(3).GetComponent<Toggle>().isOn = true;
                    fbObject.GetChild(5).gameObject.SetActive(true);
                    fbObject.GetChild(10).gameObject.SetActive(true);
                    fbObject.GetChild(9).gameObject.SetActive(false);
                    fbObject.GetChild(7).gameObject.SetActive(false);
                    fbObject.GetChild(12).gameObject.SetActive(false);
                    fbObject.GetChild(11).gameObject.SetActive(false);

                    // Two requests run at once, and each closes the loading image, so it can
                    // disappear before the other grid is filled.
                    WebManager.Instance.FBGetStandbyPlayer(gridAsk, () =>
                    {
                        OnCloseLoadingImage();
                    });

                    WebManager.Instance.FBGetGameFriend("not_installed", (fbData) =>
                    {
                        // Each entry of fbData["data"] supplies the id used for the picture and
                        // the name shown in the row.
                        for (int i = 0; i < fbData["data"].Count; i++)
                        {
                            var friend = Instantiate(MapUIObjects.Instance._heartFBAskFriend, new Vector3(.2f * i, 0f), Quaternion.identity);
                            friend.transform.SetParent(gridSend);
                            friend.transform.localScale = new Vector3(1f, 1f, 1f);
                            // The profile-picture path is built from the friend's id and then
                            // loaded into the row's first child image.
                            var path = "http://graph.facebook.com/" + fbData["data"][i]["id"].str + "/picture?width=256&height=256";
                            ImageUIManager.GetInstance.FBLoadImage(path, friend.transform.GetChild(0).GetComponent<Image>(), true);
                            friend.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = fbData["data"][i]["name"].str;                            
                        }
                        OnCloseLoadingImage();
                    }, OnCloseLoadingImage);
                }
            });
            // Second tab: the ask grid shows friends from "outgoing_requests" and switches on
            // children 9 and 7 instead of 5 and 10.
            fbToggles.GetChild(1).GetComponent<Toggle>().onValueChanged.AddListener(param =>
            {
                if (param)
                {
                    for (int i = gridAsk.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridAsk.GetChild(i).gameObject);
                    }
                    for (int i = gridSend.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridSend.GetChild(i).gameObject);
                    }
                    fbObject.GetChild(2).GetComponent<Toggle>().isOn = true;
                    fbObject.GetChild(5).gameObject.SetActive(false);
                    fbObject.GetChild(10).gameObject.SetActive(false);
                    fbObject.GetChild(9).gameObject.SetActive(true);
                    fbObject.GetChild(7).gameObject.SetActive(true);
                    fbObject.GetChild(12).gameObject.SetActive(false);
                    fbObject.GetChild(11).gameObject.SetActive(false);

                    WebManager.Instance.FBGetGameFriend("outgoing_requests", (fbData) =>
                    {
                        for (int i = 0; i < fbData["data"].Count; i++)
                        {
                            var friend = Instantiate(MapUIObjects.Instance._heartFBAskFriend, new Vector3(.2f * i, 0f), Quaternion.identity);
                            friend.transform.SetParent(gridAsk);
                            friend.transform.localScale = new Vector3(1f, 1f, 1f);
                            var path = "http://graph.facebook.com/" + fbData["data"][i]["id"].str + "/picture?width=256&height=256";
                            ImageUIManager.GetInstance.FBLoadImage(path, friend.transform.GetChild(0).GetComponent<Image>(), true);
                            friend.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = fbData["data"][i]["name"].str;                            
                        }
                        OnCloseLoadingImage();
                    }, OnCloseLoadingImage);
                }
            });
            // Third tab: incoming requests fill the send grid, and each row keeps its _fbId so the
            // accept button on child 6 can read it.
            fbObject.GetChild(3).GetComponent<Toggle>().onValueChanged.AddListener(param =>
            {
                if (param)
                {
                    for (int i = gridAsk.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridAsk.GetChild(i).gameObject);
                    }
                    for (int i = gridSend.childCount - 1; i >= 0; i--)
                    {
                        DestroyImmediate(gridSend.GetChild(i).gameObject);
                    }
                    fbObject.GetChild(5).gameObject.SetActive(false);
                    fbObject.GetChild(10).gameObject.SetActive(false);
                    fbObject.GetChild(9).gameObject.SetActive(false);
                    fbObject.GetChild(7).gameObject.SetActive(false);
                    fbObject.GetChild(12).gameObject.SetActive(true);
                    fbObject.GetChild(11).gameObject.SetActive(true);

                    WebManager.Instance.FBGetGameFriend("incoming_requests", (fbData) =>
                    {
                        for (int i = 0; i < fbData["data"].Count; i++)
                        {
                            var friend = Instantiate(MapUIObjects.Instance._heartFBAskFriend, new Vector3(.32f * i, 0f), Quaternion.identity);
                            // The id is stored on the row component, because the accept handler
                            // finds ids by row position, not from this response.
                            friend.GetComponent<HeartFBAskFriend>()._fbId = fbData["data"][i]["id"].str;
                            friend.transform.SetParent(gridSend);
                            friend.transform.localScale = new Vector3(1f, 1f, 1f);
                            var path = "http://graph.facebook.com/" + fbData["data"][i]["id"].str + "/picture?width=256&height=256";
                            ImageUIManager.GetInstance.FBLoadImage(path, friend.transform.GetChild(0).GetComponent<Image>(), true);
                            friend.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = fbData["data"][i]["name"].str;
                        }
                        OnCloseLoadingImage();
                    }, OnCloseLoadingImage);
                }
            });
            // The send button's action depends on the type given when the panel opened, not on the
            // tab currently shown.
            fbObject.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
            {
                if (type == 0)
                {
                    // Usable hearts are the current count plus the time left in an unlimited
                    // period divided by RECOVER_HEART_TIME. With 2 hearts, 1200 remaining and a
                    // recover time of 600, that gives 2 + 2 = 4.
                    var resCount = StaticValues._user.heartCount;
                    var unixTime = StaticValues._user.unlimitedTime;
                    if (unixTime > StaticValues.nowTime())
                        resCount += (int)((unixTime - StaticValues.nowTime()) / Define.RECOVER_HEART_TIME);
                    var needCount = Define.HEART_SEND_PLAYET_COUNT;
                    // Too few hearts closes the whole panel and shows a message instead of
                    // sending.
                    if (needCount > resCount)
                    {
                        OnCloseLoadingImage();
                        OnNotEnoughtHeart();
                        DestroyImmediate(panel);
                        return;
                    }
                }
                int friendCount = 0;
                List<string> fbIdArray = new List<string>();
                // The toggles are those of gridAsk's rows, in row order, so toggle i is child i.
                MapUIObjects.Instance._heartFBPlayers = gridAsk.GetComponentsInChildren<Toggle>();
                for (int i = 0; i < MapUIObjects.Instance._heartFBPlayers.Length; i++)
                {
                    if (MapUIObjects.Instance._heartFBPlayers[i].isOn)
                    {
                        friendCount++;
                        fbIdArray.Add(gridAsk.GetChild(i).GetComponent<HeartFBAskFriend>()._fbId);
                    }
                }
                // With nothing selected, the handler only hides the loading image.
                if (friendCount > 0)
                {
                    // Type 0 accepts hearts from the selected friends and then moves to the toggle
                    // on child 4. Other types send to the selected friends and, after the message,
                    // go back to the toggle on child 3.
                    if (type == 0)
                        WebManager.Instance.FBAcceptHeart(fbIdArray, () =>
                        {
                            // After accepting, both grids are cleared and the send grid is
                            // refilled from "not_installed".
                            for (int i = gridAsk.childCount - 1; i >= 0; i--)
                            {
                                DestroyImmediate(gridAsk.GetChild(i).gameObject);
                            }
                            for (int i = gridSend.childCount - 1; i >= 0; i--)
                            {
                                DestroyImmediate(gridSend.GetChild(i).gameObject);
                            }
                            fbObject.GetChild(4).GetComponent<Toggle>().isOn = true;
                            fbObject.GetChild(5).gameObject.SetActive(false);
                            fbObject.GetChild(10).gameObject.SetActive(true);
                            fbObject.GetChild(9).gameObject.SetActive(false);
                            fbObject.GetChild(7).gameObject.SetActive(false);
                            fbObject.GetChild(12).gameObject.SetActive(false);
                            fbObject.GetChild(11).gameObject.SetActive(false);

                            WebManager.Instance.FBGetGameFriend("not_installed", (fbData) =>
                            {
                                for (int i = 0; i < fbData["data"].Count; i++)
                                {
                                    var friend = Instantiate(MapUIObjects.Instance._heartFBAskFriend, new Vector3(.32f * i, 0f), Quaternion.identity);
                                    friend.transform.SetParent(gridSend);
                                    friend.transform.localScale = new Vector3(1f, 1f, 1f);
                                    var path = "http://graph.facebook.com/" + fbData["data"][i]["id"].str + "/picture?width=256&height=256";
                                    ImageUIManager.GetInstance.FBLoadImage(path, friend.transform.GetChild(0).GetComponent<Image>(), true);
                                    friend.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = fbData["data"][i]["name"].str;
                                }
                                OnCloseLoadingImage();
                            }, OnCloseLoadingImage);
                        });
                    else
                        WebManager.Instance.FBSendPalyer(fbIdArray, () =>
                        {
                            // After sending, the message is shown and the callback clears and
                            // refills both grids the same way as the first tab.
                            OpenStickerPopup(4, panel, () =>
                            {
                                for (int i = gridAsk.childCount - 1; i >= 0; i--)
                                {
                                    DestroyImmediate(gridAsk.GetChild(i).gameObject);
                                }
                                for (int i = gridSend.childCount - 1; i >= 0; i--)
                                {
                                    DestroyImmediate(gridSend.GetChild(i).gameObject);
                                }
                                fbObject.GetChild(3).GetComponent<Toggle>().isOn = true;
                                fbObject.GetChild(5).gameObject.SetActive(true);
                                fbObject.GetChild(10).gameObject.SetActive(true);
                                fbObject.GetChild(9).gameObject.SetActive(false);
                                fbObject.GetChild(7).gameObject.SetActive(false);
                                fbObject.GetChild(12).gameObject.SetActive(false);
                                fbObject.GetChild(11).gameObject.SetActive(false);

                                WebManager.Instance.FBGetStandbyPlayer(gridAsk, () =>
                                {
                                    OnCloseLoadingImage();
                                });

                                WebManager.Instance.FBGetGameFriend("not_installed", (fbData) =>
                                {
                                    for (int i = 0; i < fbData["data"].Count; i++)
                                    {
                                        var friend = Instantiate(MapUIObjects.Instance._heartFBAskFriend, new Vector3(.32f * i, 0f), Quaternion.identity);
                                        friend.transform.SetParent(gridSend);
                                        friend.transform.localScale = new Vector3(1f, 1f, 1f);
                                        var path = "http://graph.facebook.com/" + fbData["data"][i]["id"].str + "/picture?width=256&height=256";
                                        ImageUIManager.GetInstance.FBLoadImage(path, friend.transform.GetChild(0).GetComponent<Image>(), true);
                                        friend.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = fbData["data"][i]["name"].str;
                                    }
                                    OnCloseLoadingImage();
                                }, OnCloseLoadingImage);
                            });
                        });
                }
                else
                    OnCloseLoadingImage();
            });
            // Accepts the selected incoming requests; the whole panel closes only when the request
            // completes.
            fbObject.GetChild(6).GetComponent<Button>().onClick.AddListener(() =>
            {
                int friendCount = 0;
                List<string> fbIdArray = new List<string>();
                // Request toggle i is child i of gridSend, by the same rule.
                MapUIObjects.Instance._heartFBRequests = gridSend.GetComponentsInChildren<Toggle>();
                for (int i = 0; i < MapUIObjects.Instance._heartFBRequests.Length; i++)
                {
                    if (MapUIObjects.Instance._heartFBRequests[i].isOn)
                    {
                        friendCount++;
                        fbIdArray.Add(gridSend.GetChild(i).GetComponent<HeartFBAskFriend>()._fbId);
                    }
                }
                if (friendCount > 0)
                    WebManager.Instance.FBAcceptHeartRequest(fbIdArray, () =>
                    {
                        OnCloseLoadingImage();
                        DestroyImmediate(panel);
                    });
                else
                    OnCloseLoadingImage();
            });

            // The grids are cleared before the first tab is selected, so nothing is left in them
            // from the prefab.
            for (int i = gridAsk.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(gridAsk.GetChild(i).gameObject);
            }
            for (int i = gridSend.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(gridSend.GetChild(i).gameObject);
            }
            // Setting isOn to true raises onValueChanged when the toggle was off, which runs the
            // matching tab handler and its first fetch.
            fbToggles.GetChild(type).GetComponent<Toggle>().isOn = true;
        }
        else
        {
            // Without a Facebook login or a connection, only the alternate view with a single
            // close button is shown.
            fbObject.gameObject.SetActive(false);
            nonFBObject.gameObject.SetActive(true);
            nonFBObject.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnButtonClick();
                DestroyImmediate(panel);
            });
        }
    }

    /// <summary>
    /// Shows the localized not-enough-hearts message through the shared message panel.
    /// </summary>
    public void OnNotEnoughtHeart()
    {
        OnShowPanelMessage(LocalizationManager.GetTermTranslation("UI_Message_NotEnoughHeart"));
    }

    /// <summary>
    /// Tells the player the hearts went out, then goes on.
    /// </summary>
    public void OpenStickerPopup(int sticker, GameObject panel, System.Action callback)
    {
        // The callback is invoked as soon as OnShowPanelMessage returns, so the caller's grid
        // refresh runs while the message is still on screen.
        OnShowPanelMessage(LocalizationManager.GetTermTranslation("UI_Message_HeartSent"));
        callback();
    }
}
