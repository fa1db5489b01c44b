/*
 * Builds the map's shop popup and a few small panels that sit beside it. OnShowPanelShop
 * instantiates the shop prefab and calls SetShopButtons to wire the purchase buttons. It then
 * opens one of four tabs by toggling the popup's children: children 2–5 hold the tab highlights
 * and children 6–9 hold the content grids. Real-money buys go through UnityIap.BuyProductID, and
 * the receipt is posted with WebManager.SetPayLog; StaticValues._user is credited and saved only
 * when result_packet.status is 0. Coin-priced buys debit coins locally, or switch to the coin tab
 * when funds are short. Every reply path closes the loading overlay that OnStartLoadingImage
 * opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Facebook.Unity;
using TMPro;
using I2.Loc;

public partial class MapUIEvent : MonoBehaviour
{
    #region Panel

    /// <summary>
    /// Wires every purchase button in a freshly instantiated shop popup. Every child index below is
    /// a fixed path into the prefab, so the prefab's hierarchy must match these indices exactly.
    /// Grid slot i maps to entry i of the matching Define table, so each table needs at least as
    /// many entries as its grid has children.
    /// </summary>
    void SetShopButtons(Transform popup)
    {
        // Heart grid is child 1 of content panel 6; the coin, item and gift grids sit deeper
        // inside panels 7, 8 and 9.
        Transform gridHeart = popup.GetChild(6).GetChild(1);
        Transform gridCoin = popup.GetChild(7).GetChild(0).GetChild(0);
        Transform gridItem = popup.GetChild(8).GetChild(0).GetChild(0);
        Transform gridGift = popup.GetChild(9).GetChild(2).GetChild(1);

        for (int i = 0; i < gridCoin.childCount; i++)
        {
            // A C# for loop shares one variable across iterations, so each listener needs its own
            // copy of the index. Without the copy, every delegate would read i after the loop
            // ends, which equals childCount and is out of range.
            int id_index = i;
            // An empty or null store price leaves the prefab's placeholder label unchanged.
            string price = UnityIap.Instance.GetProductPrice(Define.SHOP_COIN_IDS[id_index].productID);
            if (!string.IsNullOrEmpty(price))
            {
                gridCoin.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = price;

            }
            gridCoin.GetChild(i).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // When there is no connection the click does nothing at all, not even the click
                // sound.
                if (StaticValues.InternetStatus())
                {
                    OnButtonClick();
                    OnStartLoadingImage();
                    // BuyProductID takes a success callback that receives a receipt and an error
                    // callback; the null receipt and the error callback both just close the
                    // overlay.
                    UnityIap.Instance.BuyProductID(Define.SHOP_COIN_IDS[id_index].productID, delegate (JSONObject receipt)
                    {
                        if (receipt != null)
                        {
                            JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);
                            jsonData.AddField("receipt", receipt);
                            jsonData.AddField("user_id", StaticValues._user.userId);
                            // Guests with no login record send an empty facebook_id instead of
                            // omitting the field.
                            if (StaticValues._loginUser != null)
                                jsonData.AddField("facebook_id", StaticValues._loginUser.facebookId);
                            else
                                jsonData.AddField("facebook_id", string.Empty);
                            jsonData.AddField("bundle_id", Application.bundleIdentifier);
                            jsonData.AddField("app_version", Application.version);
                            jsonData.AddField("platform", "Google");
                            Debug.Log("receipt : " + receipt);
                            WebManager.Instance.SetPayLog(jsonData, delegate (JSONObject result)
                            {
                                // Coins are credited only after the server accepts the receipt
                                // with status 0. A null result, any other status or a request
                                // failure closes the overlay without changing the user.
                                if (result != null && result["result_packet"]["status"].n == 0)
                                {
                                    OnCloseLoadingImage();
                                    // For example, with 100 coins and a pack quantity of 500,
                                    // coinCount becomes 600 and is saved. OnSetCoinText(100, 600)
                                    // then receives the old and new totals.
                                    StaticValues._user.coinCount = StaticValues._user.coinCount + Define.SHOP_COIN_IDS[id_index].quantity;

                                    StaticValues.SaveUserData();
                                    OnSetCoinText(StaticValues._user.coinCount - Define.SHOP_COIN_IDS[id_index].quantity, StaticValues._user.coinCount);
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
                    }, () =>
                    {
                        OnCloseLoadingImage();
                        Debug.Log("error");
                    });
                }
            });
        }

        // Heart slot 0 is the free refill. When the ad completes, the button on slot 0 and the
        // coin button on slot 1 are disabled and given the grey sprite. The ad's failure callback
        // is empty, so both buttons stay usable.
        gridHeart.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
        {
            OnButtonClick();
            //shop heart free
            OnShowAdsForHeart(delegate ()
            {
                gridHeart.GetChild(0).GetChild(0).GetComponent<Button>().enabled = false;
                gridHeart.GetChild(0).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
                gridHeart.GetChild(1).GetChild(1).GetComponent<Button>().enabled = false;
                gridHeart.GetChild(1).GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            }, delegate
            {
            });

        });

        // Slot 1's second button buys a full refill with coins at the price in
        // SHOP_HEART_IDS[1].needCoin. If coins are short, it jumps to the coin tab with no delay.
        gridHeart.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            //shop coin

            //진짜 코인으로 구매
            if (StaticValues._user.coinCount >= Define.SHOP_HEART_IDS[1].needCoin)
            {
                // For example, with 300 coins and needCoin 100, the user is left with 200 and
                // OnSetCoinText(300, 200) is called. The clamp keeps the total at zero or above.
                StaticValues._user.coinCount -= Define.SHOP_HEART_IDS[1].needCoin;
                if (StaticValues._user.coinCount < 0)
                    StaticValues._user.coinCount = 0;

                OnSetCoinText(StaticValues._user.coinCount + Define.SHOP_HEART_IDS[1].needCoin, StaticValues._user.coinCount);
                // A refill sets hearts to 5 and resets heartTime to the current time, narrowed to
                // int.
                long time = StaticValues.nowTime();
                StaticValues._user.heartCount = 5;
                StaticValues._user.heartTime = (int)time;
                MapUIObjects.Instance._textHeartTime.text = "FULL";
                MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();

                StaticValues.SaveUserData();

                // After a refill, both the free and the coin buttons are greyed and disabled,
                // matching the state OnShowPanelHeartShop shows when hearts are full.
                gridHeart.GetChild(0).GetChild(0).GetComponent<Button>().enabled = false;
                gridHeart.GetChild(0).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
                gridHeart.GetChild(1).GetChild(1).GetComponent<Button>().enabled = false;
                gridHeart.GetChild(1).GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            }
            else
                OnShowPanelCoinShop(popup, 0);
        });
        // Starts at 1 because slot 0 holds the ad refill and has no store product. From slot 1 on,
        // child 0 of each slot is the real-money button for SHOP_HEART_IDS[i]; slot 1 also carries
        // the coin button wired above.
        for (int i = 1; i < gridHeart.childCount; i++)
        {
            int id_index = i;
            string price = UnityIap.Instance.GetProductPrice(Define.SHOP_HEART_IDS[id_index].productID);
            if (!string.IsNullOrEmpty(price))
            {
                gridHeart.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = price;

            }
            gridHeart.GetChild(i).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
            {
                OnButtonClick();
                //진짜 돈으로 구매
                if (StaticValues.InternetStatus())
                {
                    OnStartLoadingImage();
                    UnityIap.Instance.BuyProductID(Define.SHOP_HEART_IDS[id_index].productID, delegate (JSONObject receipt)
                    {
                        if (receipt != null)
                        {
                            JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);
                            jsonData.AddField("receipt", receipt);
                            jsonData.AddField("user_id", StaticValues._user.userId);
                            if (StaticValues._loginUser != null)
                                jsonData.AddField("facebook_id", StaticValues._loginUser.facebookId);
                            else
                                jsonData.AddField("facebook_id", string.Empty);
                            jsonData.AddField("bundle_id", Application.bundleIdentifier);
                            jsonData.AddField("app_version", Application.version);
                            jsonData.AddField("platform", "Google");
                            WebManager.Instance.SetPayLog(jsonData, delegate (JSONObject result)
                            {
                                if (result != null && result["result_packet"]["status"].n == 0)
                                {
                                    //set heart data
                                    OnCloseLoadingImage();
                                    long time = StaticValues.nowTime();
                                    // Negative quantities mean unlimited play for that many days:
                                    // -1, -3 or -7. If unlimited time is still running, the days
                                    // are added to its end, otherwise they count from now. For
                                    // example, with 3600 seconds left, buying -3 gives now + 3600
                                    // + 259200; if it had expired, the result is now + 259200.
                                    if (Define.SHOP_HEART_IDS[id_index].quantity == -1)
                                    {
                                        //unlimited
                                        if (StaticValues._user.unlimitedTime > time)
                                        {
                                            StaticValues._user.unlimitedTime += 86400;
                                        }
                                        else
                                        {
                                            StaticValues._user.unlimitedTime = (int)time + 86400;
                                        }
                                    }
                                    else if (Define.SHOP_HEART_IDS[id_index].quantity == -3)
                                    {
                                        //unlimited
                                        if (StaticValues._user.unlimitedTime > time)
                                        {
                                            StaticValues._user.unlimitedTime += 86400 * 3;
                                        }
                                        else
                                        {
                                            StaticValues._user.unlimitedTime = (int)time + (86400 * 3);
                                        }
                                    }
                                    else if (Define.SHOP_HEART_IDS[id_index].quantity == -7)
                                    {
                                        //unlimited
                                        if (StaticValues._user.unlimitedTime > time)
                                        {
                                            StaticValues._user.unlimitedTime += 86400 * 7;
                                        }
                                        else
                                        {
                                            StaticValues._user.unlimitedTime = (int)time + (86400 * 7);
                                        }
                                    }
                                    // A quantity of 5 refills hearts to full. Every other
                                    // quantity, including the unlimited packages, only saves the
                                    // data, shows "00:00" and activates the first child under the
                                    // heart count label.
                                    if (Define.SHOP_HEART_IDS[id_index].quantity == 5)
                                    {
                                        StaticValues._user.heartCount = 5;
                                        StaticValues._user.heartTime = (int)time;
                                        MapUIObjects.Instance._textHeartTime.text = "FULL";
                                        MapUIObjects.Instance._textHeartCount.text = StaticValues._user.heartCount.ToString();
                                        StaticValues.SaveUserData();
                                    }
                                    else
                                    {
                                        StaticValues.SaveUserData();
                                        MapUIObjects.Instance._textHeartTime.text = "00:00";
                                        MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.SetActive(true);
                                    }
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
                    }, () =>
                    {
                        OnCloseLoadingImage();
                    });
                }
            });
        }
        // Item slot i sells SHOP_GAME_ITEM_IDS[i] for coins. If the user cannot afford it, the
        // coin tab opens instead.
        for (int i = 0; i < gridItem.childCount; i++)
        {
            int id_index = i;
            gridItem.GetChild(i).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnButtonClick();
                //item shop
                if (StaticValues._user.coinCount >= Define.SHOP_GAME_ITEM_IDS[id_index].needCoin)
                {
                    // The item count is added and the coins debited before saving. The label then
                    // updated under popup child 8/1 is the same one OnShowPanelShop fills when it
                    // opens.
                    StaticValues._user.gameItemCount[id_index] += Define.SHOP_GAME_ITEM_IDS[id_index].quantity;
                    StaticValues._user.coinCount -= Define.SHOP_GAME_ITEM_IDS[id_index].needCoin;
                    if (StaticValues._user.coinCount < 0)
                        StaticValues._user.coinCount = 0;
                    StaticValues.SaveUserData();
                    popup.GetChild(8).GetChild(1).GetChild(id_index).GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = StaticValues._user.gameItemCount[id_index].ToString();
                    // Passes the total before the debit as the first argument, rebuilt by adding
                    // needCoin back.
                    OnSetCoinText(StaticValues._user.coinCount + Define.SHOP_GAME_ITEM_IDS[id_index].needCoin, StaticValues._user.coinCount);
                }
                else
                    OnShowPanelCoinShop(popup, 0);

            });
        }
        // Gift slots get no listeners here, only a price label and the productId stored on their
        // GiftSelected component. No closure captures i, so no index copy is needed.
        for (int i = 0; i < gridGift.childCount; i++)
        {
            string price = UnityIap.Instance.GetProductPrice(Define.SHOP_GIFT_IDS[i].productID);
            if (!string.IsNullOrEmpty(price))
            {
                gridGift.GetChild(i).GetChild(3).GetChild(0).GetComponent<Text>().text = price;
            }
            gridGift.GetChild(i).GetComponent<GiftSelected>().productId = Define.SHOP_GIFT_IDS[i].productID;
        }
    }

    /// <summary>
    /// SetParent keeps the world transform by default, so local position and scale are reset
    /// afterwards to place the panel at the parent's origin at unit scale. The same pattern opens
    /// the coupon, message and shop panels.
    /// </summary>
    public void OnShowPanelSupporters()
    {
        GameObject panel = Instantiate(MapUIObjects.Instance._panelSupport);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0, 0, 0);
        panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
        panel.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Opens the coupon panel. Children 3, 4 and 5 of its popup are the code input, the apply
    /// button and the close button.
    /// </summary>
    public void OnShowPanelEventCoupon()
    {
        GameObject panel = Instantiate(MapUIObjects.Instance._panelEventCoupon);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0, 0, 0);
        panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
        panel.transform.localScale = new Vector3(1, 1, 1);

        Transform popup = panel.transform.GetChild(0);
        popup.GetChild(4).GetComponent<Button>().onClick.AddListener(delegate ()
        {
            string couponName = popup.GetChild(3).GetComponent<InputField>().text;
            Debug.Log(couponName);
            // Empty or whitespace-only input is ignored with no sound and no request. The
            // untrimmed text is what gets sent.
            if (couponName.Trim().CompareTo(string.Empty) != 0)
            {
                OnButtonClick();
                // A logged-in Facebook user who is online redeems against the Facebook account.
                // Any other case, including being offline, takes the guest request.
                if (FB.IsLoggedIn && StaticValues.InternetStatus())
                {
                    OnStartLoadingImage();
                    WebManager.Instance.GetEventCouponFacebookReward(couponName, () =>
                    {
                        OnCloseLoadingImage();
                        // On success the coupon panel is destroyed, a reward message is shown and
                        // the map's mail dot is switched on.
                        DestroyImmediate(panel);
                        string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_Event_Reward");
                        OnShowPanelMessage(mesageStr);
                        //mail dot true
                        MapUIObjects.Instance._mailDot.SetActive(true);
                    }, (string message) =>
                    {
                        OnCloseLoadingImage();
                        //result가 성공이 아닐 시
                        Debug.Log(message);
                        // Only "no_exist_code" and "exist_code" produce a message. Any other
                        // failure text is only logged, and the coupon panel stays open for another
                        // try.
                        if (message.CompareTo("no_exist_code") == 0)
                        {
                            string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_NotExistCode");
                            OnShowPanelMessage(mesageStr);

                        }
                        else if (message.CompareTo("exist_code") == 0)
                        {
                            string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_UsedCode");
                            OnShowPanelMessage(mesageStr);
                        }
                    });
                }
                else
                {
                    OnStartLoadingImage();
                    //event coupon stage play id is guest
                    WebManager.Instance.GetEventCouponGuestReward(couponName, () =>
                    {
                        OnCloseLoadingImage();
                        DestroyImmediate(panel);
                        string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_Event_Reward");
                        OnShowPanelMessage(mesageStr);
                        //mail dot true
                        MapUIObjects.Instance._mailDot.SetActive(true);
                    }, (string message) =>
                    {
                        OnCloseLoadingImage();
                        //result가 성공이 아닐 시
                        Debug.Log(message);
                        if (message.CompareTo("no_exist_code") == 0)
                        {
                            string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_NotExistCode");
                            OnShowPanelMessage(mesageStr);

                        }
                        else if (message.CompareTo("exist_code") == 0)
                        {
                            string mesageStr = LocalizationManager.GetTermTranslation("UI_Message_UsedCode");
                            OnShowPanelMessage(mesageStr);
                        }
                    });
                }
            }
        });
        // Close also hides the loading overlay, in case it is still open while a redeem request is
        // pending.
        popup.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnCloseLoadingImage();
            DestroyImmediate(panel);
        });
    }

    /// <summary>
    /// Shows a one-button message panel. The text font comes from the asset named by the localized
    /// "FONT" term; if that asset is not a Font, the cast yields null.
    /// </summary>
    public void OnShowPanelMessage(string message)
    {
        GameObject panel = Instantiate(MapUIObjects.Instance._panelMessage);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0, 0, 0);
        panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
        panel.transform.localScale = new Vector3(1, 1, 1);

        Transform popup = panel.transform.GetChild(0);
        popup.GetChild(2).GetComponent<Text>().text = message;
        popup.GetChild(2).GetComponent<Text>().font = LocalizationManager.FindAsset(LocalizationManager.GetTermTranslation("FONT")) as Font;
        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            DestroyImmediate(panel);
        });
    }

    /// <summary>
    /// The type argument picks the starting tab: 0 hearts, 1 coins (opened after a 0.07 second
    /// delay), 2 items, 3 gifts. Any other value leaves the tabs as the prefab has them.
    /// </summary>
    public void OnShowPanelShop(int type)
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelShopObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0, 0, 0);
        panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
        panel.transform.localScale = new Vector3(1, 1, 1);
        Transform popup = panel.transform.GetChild(0);
        // Each call instantiates a new panel, so SetShopButtons adds listeners to fresh buttons
        // only once.
        SetShopButtons(popup);

        popup.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnCloseLoadingImage();
            DestroyImmediate(panel);
        });

        // The gift tab button is shown only to Facebook-logged-in users.
        if (FB.IsLoggedIn)
            popup.GetChild(5).gameObject.SetActive(true);
        else
            popup.GetChild(5).gameObject.SetActive(false);

        // When the gift tab is hidden, the other three tab buttons and their highlights are
        // resized and moved to fixed positions so the row has no gap.
        if (!popup.GetChild(5).gameObject.activeSelf)
        {
            popup.GetChild(2).rectTransform().sizeDelta = new Vector2(130f, 52f);
            popup.GetChild(2).GetChild(0).rectTransform().sizeDelta = new Vector2(130, 75f);
            popup.GetChild(2).rectTransform().anchoredPosition = new Vector2(-152f, 310.5f);
            popup.GetChild(3).rectTransform().sizeDelta = new Vector2(130f, 52f);
            popup.GetChild(3).GetChild(0).rectTransform().sizeDelta = new Vector2(130f, 75f);
            popup.GetChild(3).rectTransform().anchoredPosition = new Vector2(-15f, 310.5f);
            popup.GetChild(4).rectTransform().sizeDelta = new Vector2(130f, 52f);
            popup.GetChild(4).GetChild(0).rectTransform().sizeDelta = new Vector2(130, 75f);
            popup.GetChild(4).rectTransform().anchoredPosition = new Vector2(122f, 310.5f);
        }
        popup.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelHeartShop(popup);
        });

        popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelCoinShop(popup, 0.0f);
        });

        popup.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelItemShop(popup);
        });

        popup.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelGiftShop(popup);
        });

        // Fills the item tab's count labels for the first StaticValues._gameItemCount items. The
        // item tab must have at least that many slots.
        for (int i = 0; i < StaticValues._gameItemCount; i++)
        {
            popup.GetChild(8).GetChild(1).GetChild(i).GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = StaticValues._user.gameItemCount[i].ToString();
        }
        //gift push

        Transform imageTop = popup.GetChild(9).GetChild(1);
        // The gift preview's starting sprite is kept in _originGiftPic before any friend is
        // picked.
        _originGiftPic = imageTop.GetChild(0).GetChild(0).GetComponent<Image>().sprite;
        imageTop.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();
            OnShowPanelSelectFriend(imageTop);
        });
        // The send button passes the whole gift panel, child 9, to OnSendGiftToFriend.
        popup.GetChild(9).GetChild(2).GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnButtonClick();

            OnSendGiftToFriend(popup.GetChild(9));
        });


        if (type == 0)
        {
            OnShowPanelHeartShop(popup);
        }
        else if (type == 1)
        {
            OnShowPanelCoinShop(popup, 0.07f);
        }
        else if (type == 2)
        {
            OnShowPanelItemShop(popup);
        }
        else if (type == 3)
        {
            OnShowPanelGiftShop(popup);
        }
    }

    /// <summary>
    /// Shows the heart tab and sets the state of the refill buttons. Active unlimited time greys
    /// out the ad button and both of slot 1's buttons. Otherwise the ad button is enabled, and slot
    /// 1's buttons are greyed only when hearts are already at 5 or more. Slots from 2 up are never
    /// touched here.
    /// </summary>
    public void OnShowPanelHeartShop(Transform popup)
    {
        popup.GetChild(2).GetChild(0).gameObject.SetActive(true);
        popup.GetChild(3).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(4).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(5).GetChild(0).gameObject.SetActive(false);

        popup.GetChild(6).gameObject.SetActive(true);
        popup.GetChild(7).gameObject.SetActive(false);
        popup.GetChild(8).gameObject.SetActive(false);
        popup.GetChild(9).gameObject.SetActive(false);

        if (StaticValues._user.unlimitedTime > StaticValues.nowTime())
        {
            // Setting Button.enabled to false turns off the component so clicks stop. The sprite
            // swap to _shopBuyBtnG is what shows the change.
            popup.GetChild(6).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().enabled = false;
            popup.GetChild(6).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().enabled = false;
            popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().enabled = false;
            popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
        }
        else
        {
            popup.GetChild(6).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().enabled = true;
            popup.GetChild(6).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn2;
            if (StaticValues._user.heartCount >= 5)
            {
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().enabled = false;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().enabled = false;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtnG;
            }
            else
            {
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().enabled = true;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().enabled = true;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn2;
                popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1).GetComponent<Button>().image.sprite = MapUIObjects.Instance._shopBuyBtn2;
            }
        }
    }
    /// <summary>
    /// Hides the coin grid, then shows it again after delayTime using DOTween with ignoreTimeScale
    /// true, so the delay runs in real time even when the game is paused. Hiding it first means
    /// that picking the tab again repeats the delayed reveal.
    /// </summary>
    public void OnShowPanelCoinShop(Transform popup, float delayTime)
    {
        popup.GetChild(2).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(3).GetChild(0).gameObject.SetActive(true);
        popup.GetChild(4).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(5).GetChild(0).gameObject.SetActive(false);

        popup.GetChild(6).gameObject.SetActive(false);
        popup.GetChild(7).gameObject.SetActive(false);
        DG.Tweening.DOVirtual.DelayedCall(delayTime, delegate ()
        {
            popup.GetChild(7).gameObject.SetActive(true);
        }, true);
        popup.GetChild(8).gameObject.SetActive(false);
        popup.GetChild(9).gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the item tab: highlight 4 and content panel 8.
    /// </summary>
    public void OnShowPanelItemShop(Transform popup)
    {
        popup.GetChild(2).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(3).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(4).GetChild(0).gameObject.SetActive(true);
        popup.GetChild(5).GetChild(0).gameObject.SetActive(false);

        popup.GetChild(6).gameObject.SetActive(false);
        popup.GetChild(7).gameObject.SetActive(false);
        popup.GetChild(8).gameObject.SetActive(true);
        popup.GetChild(9).gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the gift tab: highlight 5 and content panel 9.
    /// </summary>
    public void OnShowPanelGiftShop(Transform popup)
    {
        popup.GetChild(2).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(3).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(4).GetChild(0).gameObject.SetActive(false);
        popup.GetChild(5).GetChild(0).gameObject.SetActive(true);

        popup.GetChild(6).gameObject.SetActive(false);
        popup.GetChild(7).gameObject.SetActive(false);
        popup.GetChild(8).gameObject.SetActive(false);
        popup.GetChild(9).gameObject.SetActive(true);
    }
    #endregion

}
