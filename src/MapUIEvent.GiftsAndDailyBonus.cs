/*
 * Builds and drives the map screen's gift-sending and daily-bonus popups. For gifts,
 * OnShowPanelSelectFriend fills a toggle list from the Facebook friend request, and its confirm
 * button copies StaticValues._selectedFriend into the caller's header. OnSendGiftToFriend then
 * buys the product in StaticValues._selectedGiftId, logs the receipt to the server and sends the
 * gift, clearing both static selection fields after it succeeds. OnShowPanelDailyBonus spins a
 * weighted eight-slot wheel once per calendar day. It then grants the reward, stores today's date
 * stamp and saves the user data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG;

using Facebook.Unity;
using UnityEngine.Experimental.Director;


public partial class MapUIEvent : MonoBehaviour
{
    public void OnShowPanelSelectFriend(Transform imageTop)
    {
        PlayBook();
        
        // A new panel is instantiated on every call, and each button handler destroys its own
        // instance, so repeated calls do not reuse a popup.
        GameObject panel = Instantiate(MapUIObjects.Instance._panelSelectFriendObject) as GameObject;
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        panel.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, 0.0f);
        panel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // The popup is reached by child index: child 1 is close, child 2 holds the scroll grid and
        // child 3 is confirm. Reordering the prefab's children breaks these lookups.
        Transform popup = panel.transform.GetChild(0);
        Transform grid = popup.GetChild(2).GetChild(0);

        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Closing discards the selection and any chosen gift id and restores the header's
            // default picture and prompt, so a later send sees nothing selected.
            StaticValues._selectedFriend = null;
            StaticValues._selectedGiftId = string.Empty;

            imageTop.GetChild(0).GetChild(0).GetComponent<Image>().sprite = _originGiftPic;
            imageTop.GetChild(1).GetComponent<Text>().text = "Select a friend you'd like\nto send the gift to.";

            OnButtonClick();

            OnCloseLoadingImage();

            DestroyImmediate(panel);
        });

        // A placeholder FriendData makes _selectedFriend non-null while the list is open. The
        // confirm handler therefore effectively depends on AnyTogglesOn alone.
        StaticValues._selectedFriend = new FriendData();

        // Children are removed from the last index down because DestroyImmediate detaches them at
        // once, so counting upward would skip every other entry.
        for (int i = grid.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(grid.GetChild(i).gameObject);
        }

        if (FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            OnStartLoadingImage();
            WebManager.Instance.FBGetGameFriend(delegate (JSONObject fResult)
            {
                OnCloseLoadingImage();
                if (fResult != null)
                {
                    // With no game friends the confirm button is hidden, leaving only close. If
                    // the result is null, nothing is built and confirm stays visible over an empty
                    // grid.
                    if (fResult["data"].Count == 0)
                    {
                        popup.GetChild(3).gameObject.SetActive(false);
                        return;
                    }

                    for (int i = 0; i < fResult["data"].Count; i++)
                    {
                        JSONObject data = fResult["data"][i];

                        string facebookId = data["id"].str;
                        string name = data["name"].str;
                        JSONObject tempPicture = data["picture"];
                        JSONObject picture = tempPicture["data"];
                        string picUrl = picture["url"].str;

                        GameObject friendList = Instantiate(MapUIObjects.Instance._selectFriendList) as GameObject;
                        friendList.GetComponent<InviteData>()._facebookId = facebookId;
                        friendList.GetComponent<InviteData>()._picUrl = picUrl;
                        friendList.GetComponent<InviteData>()._name = name;
                        friendList.transform.SetParent(grid);
                        // Putting every row in the grid's ToggleGroup means at most one friend is
                        // on at a time, which the confirm check relies on.
                        friendList.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
                        friendList.transform.localPosition = new Vector3(0.0f, 0.0f);
                        friendList.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        friendList.transform.GetChild(2).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(name);
                        friendList.transform.GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, picUrl);
                    }
                }
            }, delegate ()
            {
                OnCloseLoadingImage();
            });
        }
        else
        {
            popup.GetChild(3).gameObject.SetActive(false);
        }
        // This listener is added even when confirm was hidden. It only closes the panel once a
        // toggle is on; otherwise the click only plays the button feedback.
        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate ()
        {
            OnButtonClick();

            ToggleGroup toggle = grid.GetComponent<ToggleGroup>();
            if (toggle.AnyTogglesOn() && StaticValues._selectedFriend != null)
            {
                imageTop.GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._selectedFriend.picUrl);
                imageTop.GetChild(1).GetComponent<Text>().text = string.Format("You have selected \n{0}", DGMisc.DecodeEncodedNonAsciiCharacters(StaticValues._selectedFriend.friendName));

                DestroyImmediate(panel);
            }
        });
    }
    
    /// <summary>
    /// Expects the gift popup layout, with child 1 as the header and child 2 as the bottom row
    /// holding the friend ToggleGroup at index 1. Without a selected toggle and friend, or without
    /// internet, it does nothing and shows no loading image.
    /// </summary>
    public void OnSendGiftToFriend(Transform popup)
    {
        Transform bottom = popup.GetChild(2);
        ToggleGroup toggle = bottom.GetChild(1).GetComponent<ToggleGroup>();
        if (toggle.AnyTogglesOn() && StaticValues._selectedFriend != null)
        {
            if (StaticValues.InternetStatus())
            {
                OnStartLoadingImage();

                Debug.Log("send gift to friend");

                // The chain runs purchase, then pay log, then gift send. Every failure branch
                // closes the loading image, so the spinner never stays open after any callback.
                UnityIap.Instance.BuyProductID(StaticValues._selectedGiftId, delegate (JSONObject receipt)
                {
                    if (receipt != null)
                    {
                        JSONObject productInfo = new JSONObject(JSONObject.Type.OBJECT);
                        productInfo.AddField("receipt", receipt);
                        productInfo.AddField("user_id", StaticValues._user.userId);
                        if (StaticValues._loginUser != null)
                        {
                            productInfo.AddField("facebook_id", StaticValues._loginUser.facebookId);
                        }
                        else
                        {
                            productInfo.AddField("facebook_id", string.Empty);
                        }
                        productInfo.AddField("bundle_id", Application.bundleIdentifier);
                        productInfo.AddField("app_version", Application.version);
                        productInfo.AddField("platform", "Google");

                        WebManager.Instance.SetPayLog(productInfo, delegate (JSONObject result)
                        {
                            // A server status of exactly 0 counts as success. Any other status, or
                            // a missing packet, only closes the loading image, and the selection
                            // is left set.
                            if (result != null && result["result_packet"] != null && result["result_packet"]["status"].n == 0.0f)
                            {
                                int index = -1;
                                // Looks up the catalogue entry whose productID matches the
                                // purchased id, because SendGiftToFriend takes the gift definition
                                // rather than the id string.
                                for (int i = 0; i < Define.SHOP_GIFT_IDS.Count; i++)
                                {
                                    if (Define.SHOP_GIFT_IDS[i].productID.CompareTo(StaticValues._selectedGiftId) == 0)
                                    {
                                        index = i;
                                        break;
                                    }
                                }

                                WebManager.Instance.SendGiftToFriend(StaticValues._selectedFriend.facebookId, StaticValues._loginUser.facebookName, Define.SHOP_GIFT_IDS[index], delegate ()
                                {
                                    OnCloseLoadingImage();
                                }, delegate ()
                                {
                                    OnCloseLoadingImage();
                                });

                                // The selection is cleared right after the send is started,
                                // without waiting for its callbacks.
                                StaticValues._selectedFriend = null;
                                StaticValues._selectedGiftId = string.Empty;
                            }
                            else
                            {
                                OnCloseLoadingImage();
                            }

                        }, delegate ()
                        {
                            OnCloseLoadingImage();
                        });
                    }
                    else
                    {
                        OnCloseLoadingImage();
                    }
                }, delegate ()
                {
                    OnCloseLoadingImage();
                });

                // This header and toggle reset runs as soon as BuyProductID returns and does not
                // depend on whether the purchase later succeeds.
                Transform imageTop = popup.GetChild(1);
                imageTop.GetChild(0).GetChild(0).GetComponent<Image>().sprite = _originGiftPic;
                imageTop.GetChild(1).GetComponent<Text>().text = "Select a friend you'd like\nto send the gift to.";

                bottom.GetChild(1).GetComponent<ToggleGroup>().SetAllTogglesOff();
            }
        }
    }

	public void OnShowPanelDailyBonus ()
	{
        System.DateTime nowDate = StaticValues.nowDate();
        // The date becomes a yyyymmdd integer. Month 3 and day 7 give the digits 0307 after the
        // year, so later days always compare as larger numbers.
        int curDate = int.Parse(string.Format("{0}{1:00}{2:00}", nowDate.Year, nowDate.Month, nowDate.Day));
        // When already claimed today and no event is open, the popup is skipped and the map
        // button's attention animation is stopped. With _isOpenEvent set, the panel opens in its
        // already-claimed layout instead.
        if(StaticValues._isOpenEvent == false && StaticValues._user.dailyBonusTime >= curDate)
        {
			if(MapUIObjects.Instance._dailyBonusBtnAnim != null)
			{
				MapUIObjects.Instance._dailyBonusBtnAnim.Stop();
				MapUIObjects.Instance._dailyBonusBtnBlend.SetActive(false);
                MapUIObjects.Instance._dailyBonusBtnImage.localScale = Vector3.one;
			}

            return;
        }

        PlayBook();

        GameObject panel = Instantiate(MapUIObjects.Instance._panelDailyBonusObject) as GameObject;
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        panel.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, 0.0f);
        panel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        Transform popup = panel.transform.GetChild(0);
        // spinBg child 0 is the wheel group and child 1 is the already-claimed overlay. In
        // spinGroup, child 0 is the rotating wheel, whose eight children are the slot icons, and
        // child 2 is the spin button.
        Transform spinBg = popup.GetChild(3);
        Transform spinGroup = spinBg.GetChild(0);
        Transform bonus = popup.GetChild(4);
        Transform fireworks = popup.GetChild(5);
        Transform buttonOk = popup.GetChild(7);

        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate()
        {
            OnButtonClick();

            DestroyImmediate(panel);
        });

        // The start angle is an integer from 0 to 360. The spin tween targets an absolute angle,
        // so this only changes how far the wheel travels, not where it lands.
        int rand = Random.Range(0, 360 + 1);
        spinGroup.GetChild(0).rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rand));

        if (StaticValues._user.dailyBonusTime < curDate)
        {
            spinBg.GetChild(1).gameObject.SetActive(false);
            spinGroup.GetComponent<CanvasGroup>().alpha = 1.0f;
            bonus.GetComponent<CanvasGroup>().alpha = 1.0f;
            bonus.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else
        {
            // Hiding the wheel group also hides its spin button, so an event-opened panel cannot
            // be spun twice in one day.
            spinBg.GetChild(0).gameObject.SetActive(false);
            spinBg.GetChild(1).gameObject.SetActive(true);

        }

        spinGroup.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate()
        {
            // Disabling the spin button and hiding close prevents a second spin or closing
            // mid-spin before the reward is granted.
            spinGroup.GetChild(2).GetComponent<Button>().enabled = false;
            popup.GetChild(1).gameObject.SetActive(false);

            int[] itemIndex = new int[8] { 5, 0, 2, 7, 6, 3, 1, 4 };
            // These are cumulative thresholds: slot 1 has a 31% chance, slot 5 has 27% and the
            // others have 5–8% each. Because the last entry is 100 and randp is at most 99,
            // randNum always ends between 1 and 8. For example, randp 45 fails 31 and 39 and
            // passes 46, giving randNum 3.
            int[] percents = new int[8] { 31, 39, 46, 51, 78, 85, 92, 100 };
            int[] quantitys = new int[8] { 1, 1, 1, 1800, 1000, 1, 1, 1 };
            int randNum = 0;
            int randp = Random.Range(0, 100);
            for (int i = 0; i < percents.Length; i++)
            {
                if (randp < percents[i])
                {
                    randNum = i + 1;
                    break;
                }
            }

            // This targets the centre of a 45° slot: randNum 3 gives 135 − 45 + 22.5 = 112.5°, and
            // 3600 + 112.5 = 3712.5° is the final rotation.
            float endValue = ((randNum * 45.0f) - 45.0f + 22.5f);
            // Ten full turns are added so the wheel visibly spins before it stops; FastBeyond360
            // keeps them instead of taking the shortest way. The rotation is negated, so the
            // target is measured clockwise.
            float val = 360.0f * 10f;
            float lastVal = val + endValue;
            spinGroup.GetChild(0).DORotate(new Vector3(0.0f, 0.0f, -lastVal), 10.0f, RotateMode.FastBeyond360).SetEase(Ease.OutCubic).OnComplete(delegate ()
            {
                spinBg.GetChild(1).gameObject.SetActive(false);
                spinGroup.GetComponent<CanvasGroup>().alpha = 1.0f;

                bonus.gameObject.SetActive(true);
                bonus.GetComponent<CanvasGroup>().alpha = 0;
                bonus.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(0.3f);
                bonus.localScale = new Vector3(0.0f, 0.0f, 0.0f);
                spinGroup.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
                Vector2 size1 = bonus.GetChild(1).GetComponent<RectTransform>().sizeDelta;
                Vector2 size2 = spinGroup.GetChild(0).GetChild(randNum - 1).GetComponent<RectTransform>().sizeDelta;
                // The reward image keeps its own width and takes the slot icon's aspect ratio. For
                // example, a 200-wide reward frame and a 100×50 icon give a rate of 2 and a size
                // of 200×100.
                float rateRect = size1.x / size2.x;
                bonus.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(size2.x * rateRect, size2.y * rateRect);
                bonus.GetChild(1).GetComponent<Image>().sprite = spinGroup.GetChild(0).GetChild(randNum - 1).GetComponent<Image>().sprite;
                // Slot index 3 holds unlimited time, so its quantity is shown in minutes: 1800 /
                // 60 gives "30 min". All other slots show "x N".
                if ((randNum - 1) != 3)
                {
                    bonus.GetChild(1).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = string.Format("x {0}", quantitys[randNum - 1]);
                }
                else if ((randNum - 1) == 3)
                {
                    bonus.GetChild(1).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = string.Format("{0}{1} min", string.Empty, quantitys[randNum - 1] / 60);
                }
                bonus.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                bonus.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f).SetDelay(0.3f).SetEase(Ease.OutBack);
                // A zero-length tween with a delay serves as a 0.3 s timer (it also sets the
                // anchored X to 0). After it, each firework child is switched on 0.3 s apart.
                bonus.GetComponent<RectTransform>().DOAnchorPosX(0, 0).SetDelay(0.3f).OnComplete(delegate ()
                {
                    fireworks.gameObject.SetActive(true);
                    for (int i = 0; i < fireworks.childCount; i++)
                    {
                        // The copy is needed because a C# for-loop variable is shared across
                        // iterations. Without it, every delayed callback would read the final i
                        // and go out of range.
                        int temp = i;
                        fireworks.GetComponent<RectTransform>().DOAnchorPosX(0, 0).SetDelay(temp * 0.3f).OnComplete(delegate ()
                        {
                            fireworks.GetChild(temp).gameObject.SetActive(true);
                        });
                    }
                });

                buttonOk.gameObject.SetActive(true);
                buttonOk.GetComponent<CanvasGroup>().alpha = 0;
                buttonOk.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(0.6f);
                buttonOk.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                buttonOk.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f).SetDelay(0.6f).SetEase(Ease.OutBack);

                buttonOk.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    bonus.gameObject.SetActive(false);
                    buttonOk.gameObject.SetActive(false);

                    // itemIndex maps the wheel slot to a reward kind. Values 0–4 index
                    // gameItemCount; 5 is a heart, 6 is coins and 7 is unlimited time. For
                    // example, slot 5 maps to 6 and adds 1000 coins.
                    if (itemIndex[randNum - 1] < 5)
                    {
                        StaticValues._user.gameItemCount[itemIndex[randNum - 1]] += quantitys[randNum - 1];
                    }
                    else if (itemIndex[randNum - 1] == 5)
                    {
                        // At five or more hearts the heart is not added directly but queued as an
                        // unclaimed mail item, which is saved at once.
                        if (StaticValues._user.heartCount >= 5)
                        {
                            MailClass mail = new MailClass();
                            mail.descript = "Daily Bonus";
                            mail.item_type = "HEART";
                            mail.quantity = 1;
                            mail.isGetReward = false;
                            StaticValues._mailInGame.Add(mail);
                            StaticValues.SaveUserMailData();
                        }
                        else
                        {
                            // Otherwise heartTime is moved earlier by one _refillTime per heart
                            // before RefillHeart runs.
                            StaticValues._user.heartTime -= (StaticValues._refillTime * quantitys[randNum - 1]);
                            RefillHeart();
                        }
                    }
                    else if (itemIndex[randNum - 1] == 6)
                    {
                        StaticValues._user.coinCount += quantitys[randNum - 1];
                        // Passes the old and new totals; for example, 500 coins becomes 1500 and
                        // the label is given both values.
                        OnSetCoinText(StaticValues._user.coinCount - quantitys[randNum - 1], StaticValues._user.coinCount);
                    }
                    else if (itemIndex[randNum - 1] == 7)
                    {
                        long curTime = StaticValues.nowTime();
                        // Time that is still running is extended, and expired time restarts from
                        // now, so a second win adds to the remaining time rather than resetting
                        // it.
                        if (StaticValues._user.unlimitedTime > curTime)
                        {
                            StaticValues._user.unlimitedTime += quantitys[randNum - 1];
                        }
                        else
                        {
                            StaticValues._user.unlimitedTime = (int)curTime + quantitys[randNum - 1];
                        }
                        RefillHeart();
                    }

                    System.DateTime nowTime = StaticValues.nowDate();
                    // Storing today's stamp is what makes the early-return check close the popup
                    // path until the date changes. SaveUserData then persists it with the reward.
                    StaticValues._user.dailyBonusTime = int.Parse(string.Format("{0}{1:00}{2:00}", nowTime.Year, nowTime.Month, nowTime.Day));
                    popup.GetChild(1).gameObject.SetActive(true);
                    StaticValues.SaveUserData();

                    spinBg.GetChild(1).gameObject.SetActive(true);

					MapUIObjects.Instance._dailyBonusBtnAnim.Stop ();
					MapUIObjects.Instance._dailyBonusBtnBlend.SetActive (false);
                    MapUIObjects.Instance._dailyBonusBtnImage.localScale = Vector3.one;
                });
            });
        });
	}
    
}
