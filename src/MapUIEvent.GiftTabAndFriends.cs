/*
 * Builds and runs the map screen's mail popup and friend-invite panel. OnLoadMailTab2 fills the
 * friend-gift tab from the server, grouping up to five senders per row, and OnLoadGuestMailTab
 * fills the game-mail tab from the locally saved StaticValues._mailInGame first and then appends
 * server mail. Claim buttons credit coins, hearts, unlimited-heart time or items into
 * StaticValues._user, decrement the shared StaticValues._mailCount and hide
 * MapUIObjects.Instance._mailDot when it reaches zero. OnMailTab1 and OnMailTab2 only switch tabs,
 * and OnShowPanelFriend builds an invite list in the shared _inviteList or offers a Facebook login
 * through OnLoadFacebook.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using I2.Loc;

public partial class MapUIEvent : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the friend-gift list under popup child 2/2/0. It does nothing unless Facebook is
    /// logged in and StaticValues.InternetStatus() is true. Both WebManager callbacks close the
    /// loading image, so the caller is expected to have opened it.
    /// </summary>
    public void OnLoadMailTab2(Transform popup)
    {
        if (FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            // Existing rows are destroyed immediately rather than with Destroy so that childCount
            // is already zero when the new rows are added and when the empty check runs later.
            Transform grid = popup.GetChild(2).GetChild(2).GetChild(0);

            for (int j = grid.childCount-1; j >=0; j--)
            {
                DestroyImmediate(grid.GetChild(j).gameObject);
            }

            // Each entry of mResult is one gift, read from sender_id, facebook_pic, facebook_name
            // and item_type. A null result builds nothing and leaves the grid empty.
            WebManager.Instance.GetGiftListData((JSONObject mResult) =>
            {
                OnCloseLoadingImage();
          
                if(mResult!=null)
                {
                    // index is the slot (0 to 4) inside the current row, and friendList is the row
                    // being filled. Both persist across loop iterations.
                    int index = 0;
                    GameObject friendList = null;
                    for (int i = 0; i < mResult.Count; i++)
                    {
                        string facebook_id = mResult[i]["sender_id"].str;
                        string facebook_pic = mResult[i]["facebook_pic"].str;
                        string facebook_name = mResult[i]["facebook_name"].str;
                        string item_type = mResult[i]["item_type"].str;

                        // Every fifth gift starts a new row. For example, 7 gifts give two rows:
                        // gifts 0–4 fill the first row and gifts 5–6 fill slots 0–1 of the second.
                        if (i % 5 ==0)
                        {
                            // The unread-mail counter counts rows, not gifts, so one claim later
                            // removes one unit for a whole row.
                            StaticValues._mailCount += 1;
                            friendList = null;

                            friendList = Instantiate(MapUIObjects.Instance._noteListMail, new Vector3(0, 0, 0), Quaternion.identity);
                            friendList.transform.SetParent(grid);
                            friendList.transform.localScale = new Vector3(1, 1, 1);
                            friendList.transform.localPosition = new Vector3(0, 0, 0);

                            // friendList is reassigned when the next row starts, so the click
                            // handler captures this copy to keep pointing at its own row.
                            GameObject tempFriendList = friendList;

                            friendList.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() => 
                            {
                                // The ids are gathered when the button is clicked, not when it is
                                // built, so they include every sender added to this row after its
                                // creation.
                                JSONObject ids = new JSONObject(JSONObject.Type.OBJECT);
                                // count, the number of senders in the row, also scales the heart
                                // refill below.
                                int count = tempFriendList.GetComponent<InviteData>()._facebookIds.Count;
                                for (int h = 0; h < count; h++)
                                {
                                    ids.Add(tempFriendList.GetComponent<InviteData>()._facebookIds[h]);
                                }

                                bool isProecced = true;
                          
                                // item_type is the one captured when the row was created, i.e. the
                                // first gift of the row, and it decides the kind for the whole
                                // row. Heart rows are refused while heartCount is 5 or more.
                                if(item_type.CompareTo("HEART")==0)
                                {
                                    if (StaticValues._user.heartCount < 5)
                                    {
                                        isProecced = true;
                                    }
                                    else
                                    {
                                        isProecced = false;
                                        string msg = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                        OnShowPanelMessage(msg);
                                    }
                                }

                                if(isProecced)
                                {
                                    // The hearts, the counter and the red dot wait for the server,
                                    // and so does the button: if the request fails, the row stays
                                    // and can be claimed again.
                                    Button claim = tempFriendList.transform.GetChild(6).GetComponent<Button>();
                                    claim.interactable = false;
                                    WebManager.Instance.AcceptMailSend(ids, () =>
                                    {
                                        if (item_type.CompareTo("HEART") == 0)
                                        {
                                            // Moves heartTime back by one refill interval per
                                            // sender in the row before RefillHeart runs. For
                                            // example, 3 senders move it back by 3 × _refillTime.
                                            StaticValues._user.heartTime -= StaticValues._refillTime * count;
                                            RefillHeart();
                                        }
                                        // Runs only after the server accepted the claim, so a
                                        // failed request keeps the counter and the red dot
                                        // unchanged.
                                        StaticValues._mailCount -= 1;

                                        if (StaticValues._mailCount <= 0)
                                        {
                                            StaticValues._mailCount = 0;
                                            MapUIObjects.Instance._mailDot.SetActive(false);
                                        }

                                        // The row is destroyed immediately so that the childCount
                                        // test on the next line already sees it gone.
                                        DestroyImmediate(tempFriendList.gameObject);
                                        if (grid.childCount == 0)
                                        {
                                            // Popup child 2/4 is the empty-list note, shown once
                                            // the last row has been claimed.
                                            popup.GetChild(2).GetChild(4).gameObject.SetActive(true);
                                        }

                                        // After a successful claim, a heart is sent back to the
                                        // same senders. Both of its callbacks are empty, so its
                                        // outcome changes nothing here.
                                        WebManager.Instance.SendHeartToFriends(ids, (JSONObject result) => 
                                        {

                                        }, () => 
                                        {

                                        });
                                    }, () => 
                                    {
                                        claim.interactable = true;
                                    });
                                }
                            });
                        }

                        if (friendList != null)
                        {
                            // Slots 0–4 of the row prefab are the sender pictures, activated one
                            // by one as senders are added.
                            friendList.transform.GetChild(index).gameObject.SetActive(true);
                            friendList.transform.GetChild(index).GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, facebook_pic, null);
                            // The label (child 5) is rewritten for every sender, so it ends up
                            // naming the latest sender plus the count of earlier ones. For
                            // example, three senders give "C & 2 friends" followed by the
                            // translated suffix.
                            if (index == 0)
                            {
                                friendList.transform.GetChild(5).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(facebook_name) + LocalizationManager.GetTermTranslation("UI_Gift_List_Descript");
                            }
                            else
                            {
                                friendList.transform.GetChild(5).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(facebook_name) 
                                    + " & " + index + " friends" + LocalizationManager.GetTermTranslation("UI_Gift_List_Descript");
                            }
                            // InviteData._facebookIds collects the senders of this row in order.
                            // The claim handler reads this list.
                            friendList.GetComponent<InviteData>()._facebookIds.Add(facebook_id);
                        }

                        index++;

                        // The slot index wraps to 0 together with the i % 5 test above, so each
                        // new row starts at slot 0.
                        if(index==5)
                        {
                            index = 0;
                        }
                    }
                }
            }, () =>
            {
                // On a failed request only the loading image is closed, and the grid stays empty.
                OnCloseLoadingImage();
            });
        }
    }

    /// <summary>
    /// Rebuilds the game-mail list under popup child 3/0/0 when online. Locally stored mail is
    /// listed and claimable at once, and server mail is appended when GetMailGuestListData answers.
    /// </summary>
    private void OnLoadGuestMailTab(Transform popup)
    {
        if (StaticValues.InternetStatus())
        {
            // The old rows are destroyed immediately so the grid is empty before both the local
            // and the server rows are added.
            Transform grid = popup.GetChild(3).GetChild(0).GetChild(0);

            for (int j = grid.childCount - 1; j >= 0; j--)
            {
                DestroyImmediate(grid.GetChild(j).gameObject);
            }

            // The counter is reset to the number of local mails here. The server count is added in
            // the callback below, so the two sources sum into _mailCount.
            if (StaticValues._mailInGame != null)
                StaticValues._mailCount = StaticValues._mailInGame.Count;

            if(StaticValues._mailInGame != null && StaticValues._mailInGame.Count >0)
            {
                GameObject friendList = null;
                for (int i = 0; i < StaticValues._mailInGame.Count; i++)
                {
                    string description = StaticValues._mailInGame[i].descript;
                    string item_type = StaticValues._mailInGame[i].item_type;
                    int quantity = StaticValues._mailInGame[i].quantity;

                    // Here each mail gets its own row. Unlike the gift tab there is no grouping.
                    friendList = null;

                    friendList = Instantiate(MapUIObjects.Instance._noteListGMMail, new Vector3(0, 0, 0), Quaternion.identity);
                    friendList.transform.SetParent(grid);
                    friendList.transform.localScale = new Vector3(1, 1, 1);
                    friendList.transform.localPosition = new Vector3(0, 0, 0);

                    friendList.transform.GetChild(1).GetComponent<Text>().text = description;
                    // Coin and item icons are sized 55×54 and heart icons 55×44. Any other type
                    // keeps the prefab's icon and amount text.
                    if (item_type.CompareTo("COIN") == 0)
                    {
                        friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._coin;
                        friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 54f);
                        friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }
                    else if (item_type.CompareTo("HEART") == 0)
                    {
                        friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._heart;
                        friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 44f);
                        friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }
                    else if (item_type.CompareTo("HEARTTIME") == 0)
                    {
                        friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._heartTime;
                        friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 44f);
                        // For HEARTTIME, quantity is formatted as a span of seconds. Examples:
                        // 172800 gives "2 days", 90000 gives "1 day", 7200 gives "02 hours", 3600
                        // gives "01 hour", 150 gives "2 min" and 45 gives "45 sec".
                        if((quantity/3600) >=24)
                        {
                            int day = quantity / 86400;
                            string time = day + " day";
                            if (day > 1) { time = day + " days"; }
                            friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = time;
                        }
                        else if((quantity / 3600) >= 1)
                        {
                            int hour = quantity / 3600;
                            string time = string.Format("{0:00} hours", hour);
                            // The singular form is used for exactly one hour. The {0:00} format
                            // keeps two digits, so the output is "01 hour".
                            if (hour < 2) { time = string.Format("{0:00} hour", hour); }
                            friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = time;
                        }
                        else if( (quantity/60 ) > 0)
                        {                
                            friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = (quantity / 60) + " min";
                        }
                        else
                        {
                            friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = quantity + " sec";
                        }
                    }
                    else if (item_type.Contains("ITEM"))
                    {
                        // ITEM1 to ITEM5 map to sprite and count slots 0–4. Any other type
                        // containing "ITEM" keeps num at 0.
                        int num = 0;
                        if (item_type.CompareTo("ITEM1") == 0) { num = 0; }
                        if (item_type.CompareTo("ITEM2") == 0) { num = 1; }
                        if (item_type.CompareTo("ITEM3") == 0) { num = 2; }
                        if (item_type.CompareTo("ITEM4") == 0) { num = 3; }
                        if (item_type.CompareTo("ITEM5") == 0) { num = 4; }
                        friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._items[num];
                        friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 54f);
                        friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }

                    // A for loop has one i shared by all iterations, so the handler must not read
                    // i later. The row and the MailClass entry are copied into per-iteration
                    // locals instead.
                    GameObject tempMailList = friendList;
                    MailClass removeMail = StaticValues._mailInGame[i];
                    friendList.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // This flag is cleared on every click, including a heart claim that is
                        // refused for full hearts.
                        removeMail.isGetReward = false;
                        bool isProecced = true;

                        if (item_type.CompareTo("COIN") == 0)
                        {
                            // Local mail is credited right away, with no server call. The coin
                            // text animates from the old total to the new one.
                            StaticValues._user.coinCount += quantity;
                            this.OnSetCoinText(StaticValues._user.coinCount - quantity, StaticValues._user.coinCount);
                            StaticValues.SaveUserData();
                        }
                        else if (item_type.CompareTo("HEART") == 0)
                        {
                            // A heart mail is credited only below 5 hearts. Each unit moves
                            // heartTime back by one _refillTime before RefillHeart runs.
                            if (StaticValues._user.heartCount < 5)
                            {
                                isProecced = true;
                                StaticValues._user.heartTime -= StaticValues._refillTime * quantity;
                                RefillHeart();
                            }
                            else
                            {
                                isProecced = false;
                                string msg = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                OnShowPanelMessage(msg);
                            }
                        }
                        else if (item_type.CompareTo("HEARTTIME") == 0)
                        {
                            // If unlimited time is still running, the new time is added to its
                            // end. Otherwise it starts from now. Example: now 1000, unlimitedTime
                            // 1500 and quantity 3600 give 5100. If unlimitedTime had been 900, the
                            // result would be 4600.
                            long nowTimeStamp = StaticValues.nowTime();
                            if (StaticValues._user.unlimitedTime > nowTimeStamp)
                            {
                                StaticValues._user.unlimitedTime += quantity;
                            }
                            else
                            {
                                // unlimitedTime is assigned through an int cast of the long
                                // timestamp.
                                StaticValues._user.unlimitedTime = (int)nowTimeStamp + quantity;
                            }

                            StaticValues.SaveUserData();
                        }
                        else if (item_type.Contains("ITEM"))
                        {
                            int num = 0;
                            if (item_type.CompareTo("ITEM1") == 0) { num = 0; }
                            if (item_type.CompareTo("ITEM2") == 0) { num = 1; }
                            if (item_type.CompareTo("ITEM3") == 0) { num = 2; }
                            if (item_type.CompareTo("ITEM4") == 0) { num = 3; }
                            if (item_type.CompareTo("ITEM5") == 0) { num = 4; }
                            StaticValues._user.gameItemCount[num] += quantity;

                            StaticValues.SaveUserData();
                        }

                        // A refused heart claim keeps the row, the stored mail and the counter, so
                        // it can be claimed again later.
                        if (isProecced)
                        {
                            StaticValues._mailCount -= 1;

                            if (StaticValues._mailCount <= 0)
                            {
                                StaticValues._mailCount = 0;
                                MapUIObjects.Instance._mailDot.SetActive(false);
                            }

                            DestroyImmediate(tempMailList.gameObject);
                            // The mail is removed from the stored list and the list is saved, so a
                            // claimed local mail does not return on the next load.
                            StaticValues._mailInGame.Remove(removeMail);
                            StaticValues.SaveUserMailData();
                        }
                    });
                }
            }

            // Server mail is fetched after the local rows are built, so server rows always appear
            // below the local ones.
            WebManager.Instance.GetMailGuestListData((JSONObject mResult) =>
            {
                OnCloseLoadingImage();

                if (mResult!=null)
                {
                    // The empty-state children (3/1 and 3/2) replace the list when the local list
                    // is null, or when both sources are empty. In the null case the method returns
                    // before any server rows are built.
                    if((StaticValues._mailInGame == null) ||
                        (StaticValues._mailInGame != null && StaticValues._mailInGame.Count < 1 && mResult.Count <1))
                    {
                        popup.GetChild(3).GetChild(0).gameObject.SetActive(false);
                        popup.GetChild(3).GetChild(1).gameObject.SetActive(true);
                        popup.GetChild(3).GetChild(2).gameObject.SetActive(true);
                        return;
                    }

                    // Otherwise at least one source has mail, so the list is shown and the
                    // empty-state children are hidden.
                    if(mResult.Count >0 || StaticValues._mailInGame.Count > 0)
                    {
                        popup.GetChild(3).GetChild(0).gameObject.SetActive(true);
                        popup.GetChild(3).GetChild(1).gameObject.SetActive(false);
                        popup.GetChild(3).GetChild(2).gameObject.SetActive(false);
                    }

                    // Every server mail adds one to the counter set from the local count above.
                    // Example: 2 local and 3 server mails give 5.
                    StaticValues._mailCount += mResult.Count;

                    if (mResult.Count > 0)
                    {
                        GameObject friendList = null;
                        for (int i = 0; i < mResult.Count; i++)
                        {
                            string mailID = mResult[i]["id"].str;
                            string receiver_id = mResult[i]["sender_id"].str;
                            // Only the description is decoded with
                            // DecodeEncodedNonAsciiCharacters; the other fields are used as
                            // received.
                            string description = DGMisc.DecodeEncodedNonAsciiCharacters(mResult[i]["description"].str);
                            string item_type = mResult[i]["item_type"].str;
                            // quantity arrives as a string and goes through int.Parse, which
                            // throws on text that is not an integer.
                            int quantity = int.Parse(mResult[i]["quantity"].str);

                            friendList = null;

                            friendList = Instantiate(MapUIObjects.Instance._noteListGMMail, new Vector3(0, 0, 0), Quaternion.identity);
                            friendList.transform.SetParent(grid);
                            friendList.transform.localScale = new Vector3(1, 1, 1);
                            friendList.transform.localPosition = new Vector3(0, 0, 0);

                            friendList.transform.GetChild(1).GetComponent<Text>().text = description;
                            if (item_type.CompareTo("COIN") == 0)
                            {
                                friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._coin;
                                friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 54f);

                                friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                            }
                            else if (item_type.CompareTo("HEART") == 0)
                            {
                                friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._heart;
                                friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 44f);
                                friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                            }
                            else if (item_type.CompareTo("HEARTTIME") == 0)
                            {
                                friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._heartTime;
                                friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 44f);
                                if ((quantity / 3600) >= 24)
                                {
                                    int day = quantity / 86400;
                                    string time = day + " day";
                                    if (day > 1) { time = day + " days"; }
                                    friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = time;
                                }
                                else if ((quantity / 3600) >= 1)
                                {
                                    int hour = quantity / 3600;
                                    string time = string.Format("{0:00} hours", hour);
                                    if(hour < 2) { time = string.Format("{0:00} hour", hour); }
                                    friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = time;
                                }
                                else if ((quantity / 60) > 0)
                                {
                                    friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = (quantity / 60) + " min";
                                }
                                else
                                {
                                    friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = quantity + " sec";
                                }
                            }
                            else if(item_type.Contains("ITEM"))
                            {
                                int num = 0;
                                if (item_type.CompareTo("ITEM1") == 0) { num = 0; }
                                if (item_type.CompareTo("ITEM2") == 0) { num = 1; }
                                if (item_type.CompareTo("ITEM3") == 0) { num = 2; }
                                if (item_type.CompareTo("ITEM4") == 0) { num = 3; }
                                if (item_type.CompareTo("ITEM5") == 0) { num = 4; }
                                friendList.transform.GetChild(0).GetComponent<Image>().sprite = friendList.GetComponent<InviteData>()._items[num];
                                friendList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55f, 54f);
                                friendList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                            }

                            // The row and the mail id are kept in per-iteration locals, so each
                            // handler acts on its own mail.
                            GameObject tempMailList = friendList;
                            // For server mail, the reward is applied and saved only once the server
                            // has accepted it; the button waits for the reply, and a failure leaves
                            // the row to be claimed again. With full hearts a heart mail waits.
                            friendList.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                            {
                                // A heart mail with full hearts is refused before any request is
                                // sent, so the button stays enabled.
                                if (item_type.CompareTo("HEART") == 0 && StaticValues._user.heartCount >= 5)
                                {
                                    OnShowPanelMessage(LocalizationManager.GetTermTranslation("UI_Message_FullHeart"));
                                    return;
                                }
                                Button claim = tempMailList.transform.GetChild(2).GetComponent<Button>();
                                claim.interactable = false;
                                // The mail's id and the value read from its sender_id field
                                // identify the mail to the server.
                                WebManager.Instance.AcceptGuestMail(mailID, receiver_id, () =>
                                {
                                    bool isProecced = true;
                                    if (item_type.CompareTo("COIN") == 0)
                                    {
                                        StaticValues._user.coinCount += quantity;
                                        this.OnSetCoinText(StaticValues._user.coinCount - quantity, StaticValues._user.coinCount);
                                        StaticValues.SaveUserData();
                                    }
                                    else if (item_type.CompareTo("HEART") == 0)
                                    {
                                        // The heart count is checked again because it can change
                                        // while the request is pending. If hearts filled up
                                        // meanwhile, the server has accepted but nothing is
                                        // credited and the row stays.
                                        if (StaticValues._user.heartCount < 5)
                                        {
                                            isProecced = true;
                                            StaticValues._user.heartTime -= StaticValues._refillTime * quantity;
                                            RefillHeart();
                                        }
                                        else
                                        {
                                            isProecced = false;
                                            string msg = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                            OnShowPanelMessage(msg);
                                        }
                                    }
                                    else if (item_type.CompareTo("HEARTTIME") == 0)
                                    {
                                        long nowTimeStamp = StaticValues.nowTime();
                                        if (StaticValues._user.unlimitedTime > nowTimeStamp)
                                        {
                                            StaticValues._user.unlimitedTime += quantity;
                                        }
                                        else
                                        {
                                            StaticValues._user.unlimitedTime = (int)nowTimeStamp + quantity;
                                        }

                                        StaticValues.SaveUserData();
                                    }
                                    else if(item_type.Contains("ITEM"))
                                    {
                                        int num = 0;
                                        if (item_type.CompareTo("ITEM1") == 0) { num = 0; }
                                        if (item_type.CompareTo("ITEM2") == 0) { num = 1; }
                                        if (item_type.CompareTo("ITEM3") == 0) { num = 2; }
                                        if (item_type.CompareTo("ITEM4") == 0) { num = 3; }
                                        if (item_type.CompareTo("ITEM5") == 0) { num = 4; }
                                        StaticValues._user.gameItemCount[num] += quantity;

                                        StaticValues.SaveUserData();
                                    }

                                    // Unlike local mail, nothing is removed from _mailInGame or
                                    // saved here. The row is simply destroyed after the server
                                    // accepted.
                                    if (isProecced)
                                    {
                                        StaticValues._mailCount -= 1;

                                        if (StaticValues._mailCount <= 0)
                                        {
                                            StaticValues._mailCount = 0;
                                            MapUIObjects.Instance._mailDot.SetActive(false);
                                        }

                                        DestroyImmediate(tempMailList.gameObject);
                                        // When the last row of either source is gone, the same
                                        // empty-state swap as the initial check is applied.
                                        if (grid.childCount == 0)
                                        {
                                            popup.GetChild(3).GetChild(0).gameObject.SetActive(false);
                                            popup.GetChild(3).GetChild(1).gameObject.SetActive(true);
                                            popup.GetChild(3).GetChild(2).gameObject.SetActive(true);
                                        }
                                    }
                                }, () =>
                                {
                                    // On failure only the button is re-enabled. No reward was
                                    // applied, so the row can be tried again.
                                    claim.interactable = true;
                                });
                            });
                        }
                    }
                }
            }, () =>
            {
                // If the fetch fails, only the loading image is closed. The local rows built above
                // stay.
                OnCloseLoadingImage();
            });
        }
    }

    /// <summary>
    /// Shows the first tab of the mail section (child 2/1) and hides child 2/2 and the game-mail
    /// section (child 3).
    /// </summary>
    public void OnMailTab1(Transform popup)
    {
        popup.GetChild(2).gameObject.SetActive(true);
        popup.GetChild(3).gameObject.SetActive(false);

        Transform grid = popup.GetChild(2).GetChild(1).GetChild(0);
        popup.GetChild(2).GetChild(1).gameObject.SetActive(true);
        popup.GetChild(2).GetChild(2).gameObject.SetActive(false);

        // While the loading image is visible, the empty note is left as it is, so it does not
        // flash before data arrives. Otherwise it is shown exactly when the grid has no rows.
        if(!MapUIObjects.Instance._loadingImage.activeSelf)
        {
            popup.GetChild(2).GetChild(4).gameObject.SetActive(false);
            if (grid.childCount == 0) { popup.GetChild(2).GetChild(4).gameObject.SetActive(true); }
        }
    }

    /// <summary>
    /// Mirror of OnMailTab1 for the friend-gift tab. Its grid (2/2/0) is the one OnLoadMailTab2
    /// fills, and the same child 2/4 empty note is used.
    /// </summary>
    public void OnMailTab2(Transform popup)
    {
        popup.GetChild(2).gameObject.SetActive(true);
        popup.GetChild(3).gameObject.SetActive(false);

        Transform grid = popup.GetChild(2).GetChild(2).GetChild(0);

        popup.GetChild(2).GetChild(1).gameObject.SetActive(false);
        popup.GetChild(2).GetChild(2).gameObject.SetActive(true);

        if (!MapUIObjects.Instance._loadingImage.activeSelf)
        {
            popup.GetChild(2).GetChild(4).gameObject.SetActive(false);
            if (grid.childCount == 0) { popup.GetChild(2).GetChild(4).gameObject.SetActive(true); }
        }
    }

    /// <summary>
    /// Opens the friend panel with a close callback that does nothing.
    /// </summary>
    public void OnShowPanelFriend()
    {
        OnShowPanelFriend(() => { });
    }

    /// <summary>
    /// Creates a new friend panel under _panelsParent on every call. close runs when the panel's
    /// close button is pressed and after an invite request finishes, whether it succeeds or fails.
    /// </summary>
    public void OnShowPanelFriend(Action close)
    {
        PlayBook();
        GameObject panel = Instantiate(MapUIObjects.Instance._panelFriendsObject);
        panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
        panel.transform.localPosition = new Vector3(0, 0, 0);
        // The panel's size delta is set to zero, and its position and scale are reset after
        // parenting.
        panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
        panel.transform.localScale = new Vector3(1, 1, 1);

        // The panel's background child 2 holds the Facebook view (list, select-all toggle, send
        // button) and child 3 holds the login prompt. Only one of the two is made active.
        Transform bg = panel.transform.GetChild(0);
        Transform fbObject = bg.GetChild(2);
        Transform nonFBObject = bg.GetChild(3);
        Transform grid = fbObject.GetChild(0).GetChild(0);

        fbObject.GetChild(3).gameObject.SetActive(false);

        // The close button destroys the panel and then calls close.
        bg.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(panel.gameObject);
            close();
        });

        if (FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            OnStartLoadingImage();
            // _inviteList is a field shared by every panel opened through this method, so it is
            // cleared before being filled with this panel's toggles.
            _inviteList.Clear();

            for (int j = grid.childCount - 1; j >= 0; j--)
            {
                DestroyImmediate(grid.GetChild(j).gameObject);
            }

            // The select-all toggle sets every row toggle in _inviteList to its value. The inner
            // loop assigns the same row again with the same value.
            fbObject.GetChild(1).GetComponent<Toggle>().onValueChanged.AddListener((bool isTrue) =>
            {
                for (int i = 0; i < _inviteList.Count; i++)
                {
                    _inviteList[i].isOn = isTrue;
                    for (int j = 0; j < _inviteList.Count; j++)
                    {
                        _inviteList[i].isOn = isTrue;
                    }
                }
            });

            // Sends one game request for all checked rows. With no row checked, the click does
            // nothing and the panel stays open.
            fbObject.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
            {
                JSONObject ids = new JSONObject(JSONObject.Type.OBJECT);

                bool isTrue = false;
                for (int i = 0; i < _inviteList.Count; i++)
                {
                    if (_inviteList[i].isOn)
                    {
                        ids.Add(_inviteList[i].GetComponent<InviteData>()._facebookId);
                        isTrue = true;
                    }
                }

                if (isTrue)
                {
                    OnStartLoadingImage();
                    // Both outcomes close the loading image and call close. The order of close and
                    // the message differs between success and failure, but the panel itself is not
                    // destroyed here.
                    WebManager.Instance.SendGameRequest(ids, () =>
                    {
                        OnCloseLoadingImage();
                        OnShowPanelMessage("Successful");
                        close();
                    }, () =>
                    {
                        OnCloseLoadingImage();
                        close();
                        OnShowPanelMessage("Failed");
                    });
                }
            });

            // Each friend in the result becomes a row toggle, with its id kept in
            // InviteData._facebookId for the send button. A null result adds no rows.
            WebManager.Instance.FBGetInvitableFriend(string.Empty,
                (JSONObject mResult) =>
                {
                    OnStartLoadingImage();
                    if (mResult != null)
                    {
                        for (int i = 0; i < mResult.Count; i++)
                        {
                            string _id = mResult[i]["id"].str;
                            string _name = mResult[i]["name"].str;

                            GameObject friendList = Instantiate(MapUIObjects.Instance._inviteTabButton, new Vector3(0, 0, 0), Quaternion.identity);
                            friendList.transform.SetParent(grid);
                            friendList.transform.localScale = new Vector3(1, 1, 1);
                            friendList.transform.localPosition = new Vector3(0, 0, 0);

                            friendList.GetComponent<InviteData>()._facebookId = _id;
                            friendList.GetComponent<Toggle>().isOn = false;
                            // Clicking a row flips its toggle, so a checked row is unchecked by a
                            // second click.
                            friendList.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                friendList.GetComponent<Toggle>().isOn = !friendList.GetComponent<Toggle>().isOn;
                            });
                            friendList.transform.GetChild(2).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(_name);
                            // The row is registered in _inviteList so the select-all toggle and
                            // the send button can reach it.
                            _inviteList.Add(friendList.GetComponent<Toggle>());
                        }
                    }
                    OnCloseLoadingImage();
                },
                () =>
                {
                    OnCloseLoadingImage();
                });

            // These run right after the request is started, so the Facebook view is shown while
            // the friends are still loading.
            fbObject.gameObject.SetActive(true);
            nonFBObject.gameObject.SetActive(false);
            // Setting a Unity Toggle to a new value raises onValueChanged. If the select-all
            // toggle was on, this runs the listener above over the current _inviteList; if it was
            // already off, nothing fires.
            fbObject.GetChild(1).GetComponent<Toggle>().isOn = false;
        }
        else
        {
            // Without a Facebook login or an internet connection, only the login prompt is shown,
            // and its button starts the Facebook login.
            fbObject.gameObject.SetActive(false);
            nonFBObject.gameObject.SetActive(true);
            nonFBObject.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                OnLoadFacebook();
            });
        }
    }

    /// <summary>
    /// Logs in to Facebook from a panel's login button; the load screen then runs the Facebook log-in.
    /// </summary>
    public void OnLoadFacebook()
    {
        OnButtonClick();
        // The login asks for the public profile, email and friend-list read permissions.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
        {
            // The callback reloads LoadScene without reading the login result, so the scene is
            // reloaded whether the login succeeded, failed or was cancelled.
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadScene");
        });
    }
}
