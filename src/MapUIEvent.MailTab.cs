/*
 * Fills the mail popup's scroll grid with claimable reward rows and wires each row's button to
 * grant its reward. When the player is signed in to Facebook and online, it clears the grid and
 * first lists the locally stored mail from StaticValues._mailInGame. It then makes three chained
 * web requests, and only inside the innermost success callback does it append rows for friend
 * gifts, then Facebook mail, then friend-request groups of up to five senders.
 * StaticValues._mailCount is shared state: it is reset to the local mail count, raised by each
 * server list and lowered on each granted claim, and the map's mail dot is hidden once it reaches
 * zero. Server rows grant their rewards only after the matching accept call succeeds, and the
 * popup's empty-list object is shown once no rows remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Facebook.Unity;
using System.Linq;
using System;
using DG.Tweening;
using TMPro;

public partial class MapUIEvent : MonoBehaviour {
    /// <summary>
    /// Builds the mail tab of the given popup, whose layout is reached by child index: popup child
    /// 2, then child 1, then child 0 holds the row grid, and popup child 2, child 4 is the
    /// empty-list object. Each call made while signed in and online rebuilds the grid from scratch.
    /// </summary>
    public void OnLoadMailTab1(Transform popup)
    {
        // When either check fails the method does nothing, so the grid keeps whatever rows it
        // already had and no request is sent.
        if (FB.IsLoggedIn && StaticValues.InternetStatus())
        {
            Transform grid = popup.GetChild(2).GetChild(1).GetChild(0);
            // Children are destroyed from the last index down because DestroyImmediate removes
            // each one at once and shrinks childCount; walking upward would skip every second
            // child.
            for (int i = (grid.childCount - 1); i >= 0; i--)
            {
                DestroyImmediate(grid.GetChild(i).gameObject);
            }
            // The badge count restarts from the local mail count here, and the server callbacks
            // add their own counts later. If _mailInGame is null, the previous _mailCount is kept.
            if (StaticValues._mailInGame != null)
            {
                StaticValues._mailCount = StaticValues._mailInGame.Count;
            }

            if (StaticValues._mailInGame != null && StaticValues._mailInGame.Count > 0)
            {
                GameObject mailList = null;
                // Local rows are built synchronously, so they appear before any web response and
                // sit above the server rows, which SetParent later appends after them.
                for (int i = 0; i < StaticValues._mailInGame.Count; i++)
                {
                    string descript = StaticValues._mailInGame[i].descript;
                    string item_type = StaticValues._mailInGame[i].item_type;
                    int quantity = StaticValues._mailInGame[i].quantity;

                    // mailList is reassigned on every pass; the click handler below uses its own
                    // per-iteration copy instead.
                    mailList = null;
                    // Each row is a copy of the _noteListGMMail prefab. Child 0 is the reward
                    // icon, with its quantity label as child 0; child 1 is the description text;
                    // child 2 is the claim button.
                    mailList = Instantiate(MapUIObjects.Instance._noteListGMMail, new Vector3(0, 0, 0), Quaternion.identity);
                    mailList.transform.SetParent(grid);
                    // SetParent keeps the world transform by default, so scale and local position
                    // are reset afterward to seat the row at unit scale inside the grid.
                    mailList.transform.localScale = new Vector3(1, 1, 1);
                    mailList.transform.localPosition = new Vector3(0, 0, 0);
                    mailList.transform.GetChild(1).GetComponent<Text>().text = descript;
                    // item_type picks the icon, its size and the label, and CompareTo returning 0
                    // means the strings are equal. A type that matches no branch keeps the
                    // prefab's own icon and label text.
                    if (item_type.CompareTo("COIN") == 0)
                    {
                        mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._coin;
                        // Coin and item icons are sized 55 by 54, and heart icons 55 by 44.
                        mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                        mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }
                    else if (item_type.CompareTo("HEART") == 0)
                    {
                        mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heart;
                        mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                        mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }
                    else if (item_type.CompareTo("HEARTTIME") == 0)
                    {
                        mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heartTime;
                        mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                        // For HEARTTIME, quantity is a duration in seconds, and the label shows it
                        // in its largest whole unit using integer division throughout.
                        String display = "";
                        // Worked cases: 90000 is 25 hours, so it shows 1 day; 180000 shows 2 days;
                        // 7200 shows 02 hours and 3600 shows 01 hour, because {0:00} pads to two
                        // digits; 150 shows 2 min; 45 shows 45 sec.
                        if ((quantity / 3600) >= 24)
                        {
                            int dd = (quantity / (3600 * 24));
                            display = dd + " day";
                            if (dd > 1)
                            {
                                display = dd + " days";
                            }
                        }
                        else if ((quantity / 3600) >= 1)
                        {
                            int dh = (quantity / 3600);
                            display = String.Format("{0:00} hours", dh);
                            if (dh < 2)
                            {
                                display = String.Format("{0:00} hour", dh);
                            }
                        }
                        else if ((quantity / 60) > 0)
                        {
                            display = (quantity / 60) + " min";
                        }
                        else
                        {
                            display = quantity + " sec";
                        }
                        mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = display;
                    }
                    else if (item_type.Contains("ITEM"))
                    {
                        int theItem = 0;
                        if (item_type.CompareTo("ITEM1") == 0)
                        {
                            theItem = 0;
                        }
                        if (item_type.CompareTo("ITEM2") == 0)
                        {
                            theItem = 1;
                        }
                        if (item_type.CompareTo("ITEM3") == 0)
                        {
                            theItem = 2;
                        }
                        if (item_type.CompareTo("ITEM4") == 0)
                        {
                            theItem = 3;
                        }
                        if (item_type.CompareTo("ITEM5") == 0)
                        {
                            theItem = 4;
                        }
                        // The same index picks the icon here and the counter in gameItemCount when
                        // the reward is claimed.
                        mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._items[theItem];
                        mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                        mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                    }

                    // The row and the mail entry are copied into locals declared inside the loop
                    // body, so each click handler captures its own row and entry. The for-loop
                    // variable i is shared by all closures and would hold Count by the time a
                    // handler runs.
                    GameObject tempMailList = mailList;
                    MailClass removeMail = StaticValues._mailInGame[i];
                    mailList.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // This flag is cleared as soon as the button is pressed, before the reward
                        // branch runs and even when the heart branch later declines the claim.
                        removeMail.isGetReward = false;
                        bool isCountDown = true;
                        if (item_type.CompareTo("COIN") == 0)
                        {
                            // Coins are added first, and then OnSetCoinText receives the old and
                            // new totals. With 100 coins and a gift of 50, it is called with 100
                            // and 150.
                            StaticValues._user.coinCount += quantity;
                            OnSetCoinText(StaticValues._user.coinCount - quantity, StaticValues._user.coinCount);
                            StaticValues.SaveUserData();
                        }
                        else if (item_type.CompareTo("HEART") == 0)
                        {
                            // Five hearts counts as full. Below that, heartTime is moved back by
                            // quantity refill intervals before RefillHeart runs. At full hearts
                            // the claim is declined, isCountDown is false and the mail is kept.
                            if (StaticValues._user.heartCount < 5)
                            {
                                StaticValues._user.heartTime -= StaticValues._refillTime * quantity;
                                RefillHeart();

                            }
                            else
                            {
                                isCountDown = false;
                                string waitTimeEnough = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                OnShowPanelMessage(waitTimeEnough);
                            }
                        }
                        else if (item_type.CompareTo("HEARTTIME") == 0)
                        {
                            // Unlimited time is extended from its current end while it is still
                            // running, and otherwise started from now. With now at 1000 and
                            // quantity 3600, an end of 1500 becomes 5100 and an end of 500 becomes
                            // 4600.
                            long currenttime = StaticValues.nowTime();
                            if (StaticValues._user.unlimitedTime > currenttime)
                            {
                                StaticValues._user.unlimitedTime += quantity;
                            }
                            else
                            {
                                // currenttime is cast to int before quantity is added.
                                StaticValues._user.unlimitedTime = (int)currenttime + quantity;
                            }
                            StaticValues.SaveUserData();
                        }
                        else if (item_type.Contains("ITEM"))
                        {
                            int theItem = 0;
                            if (item_type.CompareTo("ITEM1") == 0)
                            {
                                theItem = 0;
                            }
                            if (item_type.CompareTo("ITEM2") == 0)
                            {
                                theItem = 1;
                            }
                            if (item_type.CompareTo("ITEM3") == 0)
                            {
                                theItem = 2;
                            }
                            if (item_type.CompareTo("ITEM4") == 0)
                            {
                                theItem = 3;
                            }
                            if (item_type.CompareTo("ITEM5") == 0)
                            {
                                theItem = 4;
                            }
                            // ITEM types add quantity to gameItemCount at the index chosen by the
                            // same mapping as the icon, and the user data is saved at once.
                            StaticValues._user.gameItemCount[theItem] += quantity;
                            StaticValues.SaveUserData();
                        }

                        // Only a granted reward lowers the badge, clamps it at zero and hides the
                        // mail dot, removes the row, and drops the entry from _mailInGame before
                        // the mail list is saved. Removing by reference finds the right entry even
                        // after earlier claims have shifted the list.
                        if (isCountDown)
                        {
                            StaticValues._mailCount -= 1;
                            if (StaticValues._mailCount <= 0)
                            {
                                StaticValues._mailCount = 0;
                                MapUIObjects.Instance._mailDot.SetActive(false);
                            }
                            // The row is destroyed immediately, so the grid's child count drops
                            // before the next frame.
                            DestroyImmediate(tempMailList.gameObject);
                            StaticValues._mailInGame.Remove(removeMail);
                            StaticValues.SaveUserMailData();
                        }
                    });
                }
            }

            // The three requests run one after another, each started from the previous success
            // callback, so all three results are in scope together. Rendering of every server list
            // waits for the last response. A failure at any step only closes the loading image and
            // leaves the local rows in place.
            WebManager.Instance.GetMailListData((JSONObject mResult) =>
            {
                WebManager.Instance.GetMailFacebookListData((JSONObject mResult2) =>
                {
                    WebManager.Instance.GetFriendGiftListData((JSONObject mResult3) =>
                    {
                        // The loading image is closed before any rendering here, and also on each
                        // failure path below.
                        OnCloseLoadingImage();

                        if (mResult3 != null)
                        {
                            // Each gift adds one to the badge count before its row is built.
                            StaticValues._mailCount += mResult3.Count;
                            GameObject mailList = null;
                            for (int i = 0; i < mResult3.Count; i++)
                            {
                                string id = mResult3[i]["id"].str;
                                string sender_id = mResult3[i]["sender_id"].str;
                                // Descriptions arrive encoded and are decoded with
                                // DGMisc.DecodeEncodedNonAsciiCharacters before display.
                                string descript = DGMisc.DecodeEncodedNonAsciiCharacters(mResult3[i]["description"].str);
                                string item_type = mResult3[i]["item_type"].str;
                                // int.Parse throws if quantity is not an integer string, which
                                // would end this callback and skip any rows not yet built.
                                int quantity = int.Parse(mResult3[i]["quantity"].str);

                                mailList = null;
                                // Gift rows use the same prefab, child layout and icon rules as
                                // the local mail rows above.
                                mailList = Instantiate(MapUIObjects.Instance._noteListGMMail, new Vector3(0, 0, 0), Quaternion.identity);
                                mailList.transform.SetParent(grid);
                                mailList.transform.localScale = new Vector3(1, 1, 1);
                                mailList.transform.localPosition = new Vector3(0, 0, 0);
                                mailList.transform.GetChild(1).GetComponent<Text>().text = descript;
                                if (item_type.CompareTo("COIN") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._coin;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                else if (item_type.CompareTo("HEART") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heart;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                else if (item_type.CompareTo("HEARTTIME") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heartTime;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                                    String display = "";
                                    // HEARTTIME durations are formatted exactly as for local mail:
                                    // for example, 5400 seconds shows 01 hour and 86400 shows 1
                                    // day.
                                    if ((quantity / 3600) >= 24)
                                    {
                                        int dd = (quantity / (3600 * 24));
                                        display = dd + " day";
                                        if (dd > 1)
                                        {
                                            display = dd + " days";
                                        }
                                    }
                                    else if ((quantity / 3600) >= 1)
                                    {
                                        int dh = (quantity / 3600);
                                        display = String.Format("{0:00} hours", dh);
                                        if (dh < 2)
                                        {
                                            display = String.Format("{0:00} hour", dh);
                                        }
                                    }
                                    else if ((quantity / 60) > 0)
                                    {
                                        display = (quantity / 60) + " min";
                                    }
                                    else
                                    {
                                        display = quantity + " sec";
                                    }
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = display;
                                }
                                else if (item_type.Contains("ITEM"))
                                {
                                    int theItem = 0;
                                    if (item_type.CompareTo("ITEM1") == 0)
                                    {
                                        theItem = 0;
                                    }
                                    if (item_type.CompareTo("ITEM2") == 0)
                                    {
                                        theItem = 1;
                                    }
                                    if (item_type.CompareTo("ITEM3") == 0)
                                    {
                                        theItem = 2;
                                    }
                                    if (item_type.CompareTo("ITEM4") == 0)
                                    {
                                        theItem = 3;
                                    }
                                    if (item_type.CompareTo("ITEM5") == 0)
                                    {
                                        theItem = 4;
                                    }
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._items[theItem];
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                GameObject tempMailList = mailList;
                                // id and sender_id are per-iteration locals as well, and they
                                // identify the gift in the accept request.
                                mailList.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    // With full hearts a heart gift waits. Otherwise the button waits for the server,
                                    // and the reward is granted and saved only once the server has accepted the gift;
                                    // a failure leaves the row to be claimed again.
                                    if (item_type.CompareTo("HEART") == 0 && StaticValues._user.heartCount >= 5)
                                    {
                                        OnShowPanelMessage(LocalizationManager.GetTermTranslation("UI_Message_FullHeart"));
                                        return;
                                    }
                                    // The button is taken from the captured row and disabled, so a
                                    // second press cannot send another accept while the first one
                                    // is pending.
                                    Button claim = tempMailList.transform.GetChild(2).GetComponent<Button>();
                                    claim.interactable = false;
                                    // AcceptFriendGiftMail takes a success callback, which grants
                                    // the reward, and a failure callback, which only makes the
                                    // button clickable again.
                                    WebManager.Instance.AcceptFriendGiftMail(id, sender_id, () =>
                                    {
                                        bool isCountDown = true;
                                        if (item_type.CompareTo("COIN") == 0)
                                        {
                                            StaticValues._user.coinCount += quantity;
                                            OnSetCoinText(StaticValues._user.coinCount - quantity, StaticValues._user.coinCount);
                                            StaticValues.SaveUserData();
                                        }
                                        else if (item_type.CompareTo("HEART") == 0)
                                        {
                                            // The heart count is tested again because it may have
                                            // changed while the request was pending. If hearts are
                                            // full by then, the row stays and the badge is not
                                            // lowered.
                                            if (StaticValues._user.heartCount < 5)
                                            {
                                                StaticValues._user.heartTime -= StaticValues._refillTime * quantity;
                                                RefillHeart();
                                            }
                                            else
                                            {
                                                isCountDown = false;
                                                string waitTimeEnough = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                                OnShowPanelMessage(waitTimeEnough);
                                            }
                                        }
                                        else if (item_type.CompareTo("HEARTTIME") == 0)
                                        {
                                            long currenttime = StaticValues.nowTime();
                                            if (StaticValues._user.unlimitedTime > currenttime)
                                            {
                                                // Same extension rule as for local mail: a running
                                                // timer is pushed later by quantity seconds.
                                                StaticValues._user.unlimitedTime += quantity;
                                            }
                                            else
                                            {
                                                StaticValues._user.unlimitedTime = (int)currenttime + quantity;
                                            }
                                            StaticValues.SaveUserData();
                                        }
                                        else if (item_type.Contains("ITEM"))
                                        {
                                            int theItem = 0;
                                            if (item_type.CompareTo("ITEM1") == 0)
                                            {
                                                theItem = 0;
                                            }
                                            if (item_type.CompareTo("ITEM2") == 0)
                                            {
                                                theItem = 1;
                                            }
                                            if (item_type.CompareTo("ITEM3") == 0)
                                            {
                                                theItem = 2;
                                            }
                                            if (item_type.CompareTo("ITEM4") == 0)
                                            {
                                                theItem = 3;
                                            }
                                            if (item_type.CompareTo("ITEM5") == 0)
                                            {
                                                theItem = 4;
                                            }
                                            // Index 0 to 4 follows ITEM1 to ITEM5, and any other
                                            // ITEM type goes to index 0.
                                            StaticValues._user.gameItemCount[theItem] += quantity;
                                            StaticValues.SaveUserData();
                                        }
                                        // Unlike local mail, server rows are not held in any list,
                                        // so removing one means only destroying its row.
                                        if (isCountDown)
                                        {
                                            StaticValues._mailCount -= 1;
                                            if (StaticValues._mailCount <= 0)
                                            {
                                                StaticValues._mailCount = 0;
                                                MapUIObjects.Instance._mailDot.SetActive(false);
                                            }
                                            DestroyImmediate(tempMailList.gameObject);
                                            // DestroyImmediate has already removed the row, so
                                            // childCount is current, and a count of zero shows the
                                            // empty-list object.
                                            if (grid.childCount == 0) {
                                                popup.GetChild(2).GetChild(4).gameObject.SetActive(true);
                                            }
                                        }
                                    }, () =>
                                    {
                                        // After a failure, the row and the badge are unchanged,
                                        // and the player can press the button again to retry.
                                        claim.interactable = true;
                                    });
                                });
                            }
                        }

                        // Facebook mail rows follow the gift rows and repeat their layout and
                        // claim rules; only the accept call differs.
                        if (mResult2 != null)
                        {
                            // Each Facebook mail adds one to the badge count.
                            StaticValues._mailCount += mResult2.Count;
                            GameObject mailList = null;
                            for (int i = 0; i < mResult2.Count; i++)
                            {
                                string id = mResult2[i]["id"].str;
                                string sender_id = mResult2[i]["sender_id"].str;
                                string descript = DGMisc.DecodeEncodedNonAsciiCharacters(mResult2[i]["description"].str);
                                string item_type = mResult2[i]["item_type"].str;
                                // As with gifts, a quantity that is not an integer string makes
                                // int.Parse throw.
                                int quantity = int.Parse(mResult2[i]["quantity"].str);

                                mailList = null;
                                mailList = Instantiate(MapUIObjects.Instance._noteListGMMail, new Vector3(0, 0, 0), Quaternion.identity);
                                mailList.transform.SetParent(grid);
                                mailList.transform.localScale = new Vector3(1, 1, 1);
                                mailList.transform.localPosition = new Vector3(0, 0, 0);
                                mailList.transform.GetChild(1).GetComponent<Text>().text = descript;
                                if (item_type.CompareTo("COIN") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._coin;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                else if (item_type.CompareTo("HEART") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heart;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                else if (item_type.CompareTo("HEARTTIME") == 0)
                                {
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._heartTime;
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 44);
                                    String display = "";
                                    if ((quantity / 3600) >= 24)
                                    {
                                        int dd = (quantity / (3600 * 24));
                                        display = dd + " day";
                                        if (dd > 1)
                                        {
                                            display = dd + " days";
                                        }
                                    }
                                    else if ((quantity / 3600) >= 1)
                                    {
                                        int dh = (quantity / 3600);
                                        display = String.Format("{0:00} hours", dh);
                                        if (dh < 2)
                                        {
                                            display = String.Format("{0:00} hour", dh);
                                        }
                                    }
                                    else if ((quantity / 60) > 0)
                                    {
                                        display = (quantity / 60) + " min";
                                    }
                                    else
                                    {
                                        display = quantity + " sec";
                                    }
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = display;
                                }
                                else if (item_type.Contains("ITEM"))
                                {
                                    int theItem = 0;
                                    if (item_type.CompareTo("ITEM1") == 0)
                                    {
                                        theItem = 0;
                                    }
                                    if (item_type.CompareTo("ITEM2") == 0)
                                    {
                                        theItem = 1;
                                    }
                                    if (item_type.CompareTo("ITEM3") == 0)
                                    {
                                        theItem = 2;
                                    }
                                    if (item_type.CompareTo("ITEM4") == 0)
                                    {
                                        theItem = 3;
                                    }
                                    if (item_type.CompareTo("ITEM5") == 0)
                                    {
                                        theItem = 4;
                                    }
                                    mailList.transform.GetChild(0).GetComponent<Image>().sprite = mailList.GetComponent<InviteData>()._items[theItem];
                                    mailList.transform.GetChild(0).GetComponent<Image>().rectTransform().sizeDelta = new Vector2(55, 54);
                                    mailList.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "x" + quantity;
                                }
                                GameObject tempMailList = mailList;

                                mailList.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    // As with gifts, the reward is granted only once the server has accepted the
                                    // mail.
                                    if (item_type.CompareTo("HEART") == 0 && StaticValues._user.heartCount >= 5)
                                    {
                                        OnShowPanelMessage(LocalizationManager.GetTermTranslation("UI_Message_FullHeart"));
                                        return;
                                    }
                                    // The button is disabled while the accept request is pending,
                                    // as with gifts.
                                    Button claim = tempMailList.transform.GetChild(2).GetComponent<Button>();
                                    claim.interactable = false;
                                    // AcceptFacebookMail receives the same id and sender_id pair
                                    // and uses its success and failure callbacks in the same way
                                    // as the gift accept call.
                                    WebManager.Instance.AcceptFacebookMail(id, sender_id, () =>
                                    {
                                        bool isCountDown = true;
                                        if (item_type.CompareTo("COIN") == 0)
                                        {
                                            StaticValues._user.coinCount += quantity;
                                            OnSetCoinText(StaticValues._user.coinCount - quantity, StaticValues._user.coinCount);
                                            StaticValues.SaveUserData();
                                        }
                                        else if (item_type.CompareTo("HEART") == 0)
                                        {
                                            // Hearts are checked again after the server reply, so
                                            // a full heart count keeps the row.
                                            if (StaticValues._user.heartCount < 5)
                                            {
                                                StaticValues._user.heartTime -= StaticValues._refillTime * quantity;
                                                RefillHeart();
                                            }
                                            else
                                            {
                                                isCountDown = false;
                                                string waitTimeEnough = LocalizationManager.GetTermTranslation("UI_Message_FullHeart");
                                                OnShowPanelMessage(waitTimeEnough);
                                            }
                                        }
                                        else if (item_type.CompareTo("HEARTTIME") == 0)
                                        {
                                            long currenttime = StaticValues.nowTime();
                                            if (StaticValues._user.unlimitedTime > currenttime)
                                            {
                                                StaticValues._user.unlimitedTime += quantity;
                                            }
                                            else
                                            {
                                                StaticValues._user.unlimitedTime = (int)currenttime + quantity;
                                            }
                                            StaticValues.SaveUserData();
                                        }
                                        else if (item_type.Contains("ITEM"))
                                        {
                                            int theItem = 0;
                                            if (item_type.CompareTo("ITEM1") == 0)
                                            {
                                                theItem = 0;
                                            }
                                            if (item_type.CompareTo("ITEM2") == 0)
                                            {
                                                theItem = 1;
                                            }
                                            if (item_type.CompareTo("ITEM3") == 0)
                                            {
                                                theItem = 2;
                                            }
                                            if (item_type.CompareTo("ITEM4") == 0)
                                            {
                                                theItem = 3;
                                            }
                                            if (item_type.CompareTo("ITEM5") == 0)
                                            {
                                                theItem = 4;
                                            }
                                            StaticValues._user.gameItemCount[theItem] += quantity;
                                            StaticValues.SaveUserData();
                                        }
                                        if (isCountDown)
                                        {
                                            StaticValues._mailCount -= 1;
                                            if (StaticValues._mailCount <= 0)
                                            {
                                                StaticValues._mailCount = 0;
                                                MapUIObjects.Instance._mailDot.SetActive(false);
                                            }
                                            // The row is removed at once, and the empty-list
                                            // object appears when it was the last row in the grid.
                                            DestroyImmediate(tempMailList.gameObject);
                                            if (grid.childCount == 0)
                                            {
                                                popup.GetChild(2).GetChild(4).gameObject.SetActive(true);
                                            }
                                        }
                                    }, () =>
                                    {
                                        // A failed accept only re-enables the button, so nothing
                                        // is granted or counted.
                                        claim.interactable = true;
                                    });
                                });
                            }
                        }

                        // mResult holds friend requests, which are shown last and grouped into
                        // rows of up to five senders.
                        if (mResult != null)
                        {
                            // At load, the empty-list object is shown when all three server lists
                            // and the local mail list are empty.
                            if (mResult.Count == 0 && mResult2.Count == 0 && mResult3.Count == 0)
                            {
                                if (StaticValues._mailInGame == null || ( StaticValues._mailInGame != null && StaticValues._mailInGame.Count == 0 ))
                                {
                                    popup.GetChild(2).GetChild(4).gameObject.SetActive(true);
                                }
                            }
                            // ml is the slot of the current sender inside its group row, and it
                            // cycles from 0 to 4 in step with i.
                            int ml = 0;
                            GameObject friendList = null;
                            for (int i = 0; i < mResult.Count; i++)
                            {
                                // Each entry supplies the sender's id, picture string and encoded
                                // name.
                                string fid = mResult[i]["sender_id"].str;
                                string pic = mResult[i]["facebook_pic"].str;
                                string fname = mResult[i]["facebook_name"].str;
                                // A new _noteListMail row starts at every fifth sender (i equal to
                                // 0, 5, 10 and so on), and each group row, not each sender, adds
                                // one to the badge. Seven senders give two rows, holding five and
                                // two senders, and raise the count by two.
                                if (i % 5 == 0)
                                {
                                    StaticValues._mailCount += 1;
                                    friendList = null;
                                    friendList = Instantiate(MapUIObjects.Instance._noteListMail, new Vector3(0, 0, 0), Quaternion.identity);
                                    friendList.transform.SetParent(grid);
                                    friendList.transform.localScale = new Vector3(1, 1, 1);
                                    friendList.transform.localPosition = new Vector3(0, 0, 0);
                                    // groupList is a per-iteration copy of the row, so its click
                                    // handler keeps this row after friendList moves on to the next
                                    // group.
                                    GameObject groupList = friendList;
                                    // Child 6 of the group row is its accept button, children 0 to
                                    // 4 are the sender picture slots, and child 5 is the
                                    // description text.
                                    friendList.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        JSONObject ids = new JSONObject(JSONObject.Type.OBJECT);
                                        // Sender ids are read from the row's InviteData when the
                                        // button is pressed, so the request carries every sender
                                        // added to the group.
                                        for (int j = 0; j < groupList.GetComponent<InviteData>()._facebookIds.Count; j++)
                                        {
                                            ids.Add(groupList.GetComponent<InviteData>()._facebookIds[j]);
                                        }

                                        // The success callback uses this alias to destroy the
                                        // group row once the server has accepted.
                                        GameObject tempFriendList = groupList;
                                        // The badge count is lowered once the server has accepted,
                                        // so a failed accept leaves both it and the row.
                                        WebManager.Instance.AcceptMailAsk(ids, ()=>
                                        {
                                            // Accepting one group lowers the badge by one, which
                                            // matches the single increment made when the row was
                                            // created.
                                            StaticValues._mailCount -= 1;

                                            if (StaticValues._mailCount <= 0)
                                            {
                                                StaticValues._mailCount = 0;
                                                MapUIObjects.Instance._mailDot.SetActive(false);
                                            }

                                            DestroyImmediate(tempFriendList.gameObject);
                                            // As with mail rows, an emptied grid shows the
                                            // empty-list object.
                                            if (grid.childCount == 0)
                                            {
                                                popup.GetChild(2).GetChild(4).gameObject.SetActive(true);
                                            }

                                            // Once the requests are accepted, a heart is sent back
                                            // to the same ids, and both of its callbacks do
                                            // nothing.
                                            WebManager.Instance.SendHeartToFriends(ids, (JSONObject result)=>
                                            {
                                                
                                            }, ()=>
                                            {
                                                
                                            });
                                        }, ()=>
                                        {
                                            
                                        });

                                        
                                    });
                                }
                                // Each sender switches on the slot child at index ml and loads its
                                // picture from the facebook_pic string.
                                if (friendList != null)
                                {
                                    friendList.transform.GetChild(ml).gameObject.SetActive(true);
                                    friendList.transform.GetChild(ml).GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, pic, null);
                                    // The description is rewritten for every sender, so it ends up
                                    // naming the group's latest sender plus the count of earlier
                                    // ones. With three senders, it reads the third name, then " &
                                    // 2 friends", then the localized text.
                                    if (ml == 0)
                                    {
                                        friendList.transform.GetChild(5).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(fname) + LocalizationManager.GetTermTranslation("UI_Mail_List_Descript");
                                    }
                                    else
                                    {
                                        friendList.transform.GetChild(5).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(fname) + " & " + ml + " friends" + LocalizationManager.GetTermTranslation("UI_Mail_List_Descript");
                                    }
                                    // The sender id is stored on the row so the accept button can
                                    // collect it later.
                                    friendList.GetComponent<InviteData>()._facebookIds.Add(fid);
                                }
                                // ml wraps to 0 after 5, in step with the i % 5 test that starts
                                // the next row.
                                ml += 1;
                                if (ml == 5)
                                {
                                    ml = 0;
                                }
                            }
                        }

                    }, () => {
                        // If the gift request fails, the loading image is closed and none of the
                        // three server lists is rendered.
                        OnCloseLoadingImage();
                    });
                }, () =>
                {
                    // If the Facebook mail request fails, the chain ends before the gift request
                    // is made.
                    OnCloseLoadingImage();
                });
            }, () =>
            {
                // If the first request fails, the chain ends before any other request is sent, and
                // only the local rows remain.
                OnCloseLoadingImage();
            });
        }
    }
}
