/*
 * Drives the event panel on the map screen. Opening it shows either the logged-in or the
 * logged-out set of the panel's numbered children. When logged in, two friend-list requests fill
 * an ask grid and a send grid. When logged out, a button starts a Facebook login and then reloads
 * LoadScene. Each friend row is matched by Facebook id against StaticValues._friends, and friends
 * already handled get a disabled toggle, which the select-all handlers skip. Both grids page
 * through a more button that reads and advances the single cursor stored in
 * StaticValues._afterUrl.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using UnityEngine.SceneManagement;

public partial class MapUIEvent : MonoBehaviour
{
    /// <summary>
    /// 이벤트 배너 클릭
    /// </summary>
    public void OnEventDetailClick()
    {
        // Which children to show is decided by login state, using children 0 to 11 by fixed
        // position. Reordering the panel's children in the scene therefore changes what each line
        // below shows or hides.
        OnButtonClick();
        Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
        bool isLogined = MainDataController.Instance.IsLogin();

        MapUIObjects.Instance._panelEventObject.SetActive(true);
        // SetAsLastSibling moves the fade panel to the end of its siblings, and Unity UI draws
        // later siblings over earlier ones, so it renders above them.
        MapUIObjects.Instance._panelSceneFade.transform.SetAsLastSibling();

        if (isLogined)
        {
            // Logged in, only child 0 shows at first. Children 1 to 6 are the ask and send groups
            // that the toggles below open, and child 7 is shown later only if a first page comes
            // back empty.
            fbObject.GetChild(0).gameObject.SetActive(true);
            fbObject.GetChild(1).gameObject.SetActive(false);
            fbObject.GetChild(2).gameObject.SetActive(false);
            fbObject.GetChild(3).gameObject.SetActive(false);
            fbObject.GetChild(4).gameObject.SetActive(false);
            fbObject.GetChild(5).gameObject.SetActive(false);
            fbObject.GetChild(6).gameObject.SetActive(false);
            fbObject.GetChild(7).gameObject.SetActive(false);

            // Children 8 to 11 make up the logged-out view, so they are hidden here.
            fbObject.GetChild(8).gameObject.SetActive(false);
            fbObject.GetChild(9).gameObject.SetActive(false);
            fbObject.GetChild(10).gameObject.SetActive(false);
            fbObject.GetChild(11).gameObject.SetActive(false);

            // The first page of the ask and send grids; their more buttons load the next ones.
            OnStartLoadingImage();
            // Both requests use the same empty cursor, but they go to different callbacks, one per
            // grid. Each result callback also closes the loading image itself, so the image closes
            // whether a request succeeds or fails.
            WebManager.Instance.FBGetGameFriend(string.Empty, OnGetEventGameFriend, OnCloseLoadingImage);
            WebManager.Instance.FBGetGameFriend(string.Empty, OnGetEventGameFriendSend, OnCloseLoadingImage);
        }
        else
        {
            fbObject.GetChild(0).gameObject.SetActive(false);
            fbObject.GetChild(1).gameObject.SetActive(false);
            fbObject.GetChild(2).gameObject.SetActive(false);
            fbObject.GetChild(3).gameObject.SetActive(false);
            fbObject.GetChild(4).gameObject.SetActive(false);
            fbObject.GetChild(5).gameObject.SetActive(false);
            fbObject.GetChild(6).gameObject.SetActive(false);
            fbObject.GetChild(7).gameObject.SetActive(false);

            // Logged out, only children 8 to 11 show, and child 10 carries the login button wired
            // below.
            fbObject.GetChild(8).gameObject.SetActive(true);
            fbObject.GetChild(9).gameObject.SetActive(true);
            fbObject.GetChild(10).gameObject.SetActive(true);
            fbObject.GetChild(11).gameObject.SetActive(true);

            GameObject _btnOk = MapUIObjects.Instance._panelEventObject.transform.GetChild(10).gameObject;
            // The listener asks for profile, email and friend-list read permissions. Its callback
            // ignores the login result: it always clears StaticValues._isOpenEvent and reloads
            // LoadScene, so the flow restarts from that scene whether or not login succeeded.
            _btnOk.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                OnButtonClick();

                List<string> permissions = new List<string>();
                permissions.Add("public_profile");
                permissions.Add("email");
                permissions.Add("user_friends");

                FB.LogInWithReadPermissions(permissions, delegate (ILoginResult result)
                {
                    StaticValues._isOpenEvent = false;
                    SceneManager.LoadScene("LoadScene");
                });
            });
        }
    }

    /// <summary>
    /// 이벤트 친구 요청 토글 활성화
    /// </summary>
    public void OnEventAskToggle(bool isOn)
    {
        // Children 1, 3 and 5 are shown or hidden together. Child 3 holds the ask grid that
        // OnEventAskSel and OnGetEventGameFriend work on.
        OnButtonClick();
        Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
        fbObject.GetChild(1).gameObject.SetActive(isOn);
        fbObject.GetChild(3).gameObject.SetActive(isOn);
        fbObject.GetChild(5).gameObject.SetActive(isOn);
    }

    /// <summary>
    /// 이벤트 하트 보내기 토글 활성화
    /// </summary>
    public void OnEventSendToggle(bool isOn)
    {
        // This is the send-side counterpart: children 2, 4 and 6, where child 4 holds the send
        // grid.
        OnButtonClick();
        Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
        fbObject.GetChild(2).gameObject.SetActive(isOn);
        fbObject.GetChild(4).gameObject.SetActive(isOn);
        fbObject.GetChild(6).gameObject.SetActive(isOn);
    }

    /// <summary>
    /// 이벤트 친구 요청 선택
    /// </summary>
    public void OnEventAskSel(bool isOn)
    {
        // The previous selection is undone first. Every toggle held in _askList is switched off
        // and the list is emptied, and only then are the grid's own toggles set.
        OnButtonClick();

        for (int i = 0; i < _askList.Count; i++)
        {
            _askList[i].isOn = false;
        }
        _askList.Clear();

        Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
        // The ask grid is child 2 of child 3. Child 0 of child 3 is shown only while select-all is
        // on.
        Transform gridAsk = fbObject.GetChild(3).GetChild(2);

        if (isOn)
        {
            fbObject.GetChild(3).GetChild(0).gameObject.SetActive(true);
            // Selecting all stops at the first 50 grid children; with 70 rows, rows 50 to 69 stay
            // unselected. The more button is also a child of this grid, so it counts toward the 50
            // even though it has no Toggle and is skipped by the check below.
            int count = gridAsk.childCount;
            if (count > 50)
                count = 50;

            for (int i = 0; i < count; i++)
            {
                // Only rows whose Toggle component is enabled are changed. Rows for friends
                // already asked had their toggle disabled when built, so select-all never turns
                // them on.
                if (gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>() &&
                    gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>().enabled == true)
                    gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>().isOn = true;
            }
        }
        else
        {
            fbObject.GetChild(3).GetChild(0).gameObject.SetActive(false);

            // Deselecting walks every child of the grid, with no 50-row cap.
            for (int i = 0; i < gridAsk.childCount; i++)
            {
                if (gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>() &&
                    gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>().enabled == true)
                    gridAsk.GetChild(i).GetChild(0).GetComponent<Toggle>().isOn = false;
            }
        }
    }

    /// <summary>
    /// 이벤트 하트 보내기 선택
    /// </summary>
    public void OnEventSendSel(bool isOn)
    {
        // Follows the same steps as OnEventAskSel, but for _sendList and the send grid (child 2 of
        // child 4), with the same 50-row cap when selecting.
        OnButtonClick();

        for (int i = 0; i < _sendList.Count; i++)
        {
            _sendList[i].isOn = false;
        }
        _sendList.Clear();

        Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
        Transform gridSend = MapUIObjects.Instance._panelEventObject.transform.GetChild(4).GetChild(2);

        if (isOn)
        {
            fbObject.GetChild(4).GetChild(0).gameObject.SetActive(true);
            int count = gridSend.transform.childCount;
            if (count > 50)
                count = 50;

            for (int i = 0; i < count; i++)
            {
                if (gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>() &&
                    gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>().enabled == true)
                    gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>().isOn = true;
            }
        }
        else
        {
            fbObject.GetChild(4).GetChild(0).gameObject.SetActive(false);

            for (int i = 0; i < gridSend.childCount; i++)
            {
                if (gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>() &&
                    gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>().enabled == true)
                    gridSend.GetChild(i).GetChild(0).GetComponent<Toggle>().isOn = false;
            }
        }
    }

    /// <summary>
    /// 이벤트 친구 요청
    /// </summary>
    public void OnAskEventToFriends()
    {
        // The event ask uses exactly the heart ask flow, so any change there changes this button
        // too.
        OnAskHeartToFriends();
    }

    /// <summary>
    /// 이벤트 하트 보내기
    /// </summary>
    public void OnSendEventToFriends()
    {
        // The event send likewise uses exactly the heart send flow.
        OnSendHeartToFriends();
    }

    /// <summary>
    /// This is the result callback for the ask grid's first page. A null result only closes the
    /// loading image; otherwise each entry under data becomes one row in the ask grid.
    /// </summary>
    public void OnGetEventGameFriend(JSONObject fResult)
    {
        OnCloseLoadingImage();

        if (fResult != null)
        {
            Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
            Transform gridAsk = fbObject.GetChild(3).GetChild(2);
            Transform gridSend = fbObject.GetChild(4).GetChild(2);

            // An empty page shows child 7 of the panel. It stays shown until OnEventDetailClick
            // hides it again.
            if (fResult["data"].Count == 0)
            {
                fbObject.GetChild(7).gameObject.SetActive(true);
            }


            // Each entry supplies id, name and the nested picture.data.url. The name is passed
            // through DGMisc.DecodeEncodedNonAsciiCharacters before display.
            for (int i = 0; i < fResult["data"].Count; i++)
            {
                JSONObject aData = fResult["data"][i];
                string facebookId = aData["id"].str;
                string friendName = aData["name"].str;
                JSONObject picData = aData["picture"];
                JSONObject sizeData = picData["data"];
                string pictureUrl = sizeData["url"].str;

                // The row comes from the ask template. Scale and local position are reset after
                // SetParent because parenting keeps world values, which would otherwise leave the
                // row scaled or offset by the parent.
                GameObject friendList = Instantiate(MapUIObjects.Instance._noteListAsk, new Vector3(0, 0, 0), Quaternion.identity);
                friendList.transform.SetParent(gridAsk);
                friendList.transform.localScale = new Vector3(1f, 1f, 1f);
                friendList.transform.localPosition = new Vector3(0f, 0f, 0f);

                // Row layout: child 4 is the name text, child 1's child 0 is the picture, child 0
                // holds the Toggle and InviteData, and child 5 marks a friend already handled.
                friendList.transform.GetChild(4).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(friendName);
                friendList.transform.GetChild(1).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, pictureUrl);
                friendList.transform.GetChild(0).GetComponent<InviteData>()._facebookId = facebookId;

                bool isReqEvent = false;

                int findIdx = -1;
                // This is a linear search of StaticValues._friends by Facebook id, and only the
                // first match is used. An unmatched friend keeps isReqEvent false, so the row
                // stays selectable and InviteData._friend stays unset.
                for (int k = 0; k < StaticValues._friends.Count; k++)
                {
                    if (StaticValues._friends[k].facebookId.CompareTo(facebookId) == 0)
                    {
                        findIdx = k;
                        break;
                    }
                }
                if (findIdx >= 0)
                {
                    isReqEvent = StaticValues._friends[findIdx].isAskHeart;
                    friendList.transform.GetChild(0).GetComponent<InviteData>()._friend = StaticValues._friends[findIdx];
                }

                // For an already-asked friend, the toggle is disabled and hidden and child 5 is
                // shown instead. That disabled state is what the select-all loops test.
                if (isReqEvent == true)
                {
                    friendList.transform.GetChild(0).GetComponent<Toggle>().enabled = false;
                    friendList.transform.GetChild(0).gameObject.SetActive(false);
                    friendList.transform.GetChild(5).gameObject.SetActive(true);
                }
                else
                {
                    // The listener fetches the toggle again when it fires and hands it to
                    // OnAddAskList on every change, whether the new value is on or off.
                    friendList.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                    {
                        OnAddAskList(friendList.transform.GetChild(0).GetComponent<Toggle>());
                    });
                }
            }

            // The cursor is stored as a query string; for example, cursor abc gives ?after=abc.
            // OnGetEventGameFriendSend writes the same field, so whichever first-page response
            // arrives last sets the next page for both more buttons.
            JSONObject pagingData = fResult["paging"];
            if (null != pagingData)
            {
                JSONObject cursorsData = pagingData["cursors"];
                if (null != cursorsData)
                {
                    StaticValues._afterUrl = "?after=" + cursorsData["after"].str;
                }
            }

            // A more button is added only when the page has 25 or more entries. With fewer, this
            // grid gets no button and no later page is loaded into it.
            if (fResult["data"].Count >= 25)
            {
                GameObject moreButton = Instantiate(MapUIObjects.Instance._moreButton, new Vector3(0, 0, 0), Quaternion.identity);
                moreButton.transform.SetParent(gridAsk);
                moreButton.transform.localScale = new Vector3(1f, 1f, 1f);
                moreButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                // Each click fetches the page at the current _afterUrl and appends its rows to the
                // ask grid, set up the same way as the first page's rows. This one button serves
                // every later page. No loading image is shown, and the failure callback does
                // nothing.
                moreButton.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    WebManager.Instance.FBGetGameFriend(StaticValues._afterUrl, delegate (JSONObject fResult1)
                    {
                        if (fResult1 != null)
                        {
                            for (int i = 0; i < fResult1["data"].Count; i++)
                            {
                                JSONObject aData = fResult1["data"][i];
                                string facebookId = aData["id"].str;
                                string friendName = aData["name"].str;
                                JSONObject picData = aData["picture"];
                                JSONObject sizeData = picData["data"];
                                string pictureUrl = sizeData["url"].str;

                                GameObject friendList = Instantiate(MapUIObjects.Instance._noteListAsk, new Vector3(0, 0, 0), Quaternion.identity);
                                friendList.transform.SetParent(gridAsk);
                                friendList.transform.localScale = new Vector3(1f, 1f, 1f);
                                friendList.transform.localPosition = new Vector3(0f, 0f, 0f);

                                friendList.transform.GetChild(4).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(friendName);
                                friendList.transform.GetChild(1).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, pictureUrl);
                                friendList.transform.GetChild(0).GetComponent<InviteData>()._facebookId = facebookId;

                                bool isReqEvent = false;

                                int findIdx = -1;
                                for (int k = 0; k < StaticValues._friends.Count; k++)
                                {
                                    if (StaticValues._friends[k].facebookId.CompareTo(facebookId) == 0)
                                    {
                                        findIdx = k;
                                        break;
                                    }
                                }
                                if (findIdx >= 0)
                                {
                                    isReqEvent = StaticValues._friends[findIdx].isAskHeart;
                                    friendList.transform.GetChild(0).GetComponent<InviteData>()._friend = StaticValues._friends[findIdx];
                                }

                                if (isReqEvent == true)
                                {
                                    friendList.transform.GetChild(0).GetComponent<Toggle>().enabled = false;
                                    friendList.transform.GetChild(0).gameObject.SetActive(false);
                                    friendList.transform.GetChild(5).gameObject.SetActive(true);
                                }
                                else
                                {
                                    friendList.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                                    {
                                        OnAddAskList(friendList.transform.GetChild(0).GetComponent<Toggle>());
                                    });
                                }
                            }


                            // When a page arrives, the button is moved after the new rows so it
                            // stays last. If the page has no cursor, the stored cursor is not
                            // advanced.
                            moreButton.GetComponent<RectTransform>().SetAsLastSibling();
                            JSONObject pagingData12 = fResult1["paging"];
                            if (null != pagingData12)
                            {
                                JSONObject cursorsData = pagingData12["cursors"];
                                if (null != cursorsData)
                                {
                                    StaticValues._afterUrl = "?after=" + cursorsData["after"].str;
                                }
                            }
                        }
                    },
                    delegate ()
                    {

                    });
                });
            }
        }
    }

    /// <summary>
    /// This is the send-grid version of OnGetEventGameFriend. Rows come from the send template and
    /// go into the send grid, the friend's isSendHeart flag decides whether a row is disabled, and
    /// toggles report to OnAddSendList.
    /// </summary>
    public void OnGetEventGameFriendSend(JSONObject fResult)
    {
        OnCloseLoadingImage();

        if (fResult != null)
        {
            Transform fbObject = MapUIObjects.Instance._panelEventObject.transform;
            Transform gridAsk = fbObject.GetChild(3).GetChild(2);
            Transform gridSend = fbObject.GetChild(4).GetChild(2);

            // As on the ask side, an empty page shows child 7, the same child both callbacks use.
            if (fResult["data"].Count == 0)
            {
                fbObject.GetChild(7).gameObject.SetActive(true);
            }


            for (int i = 0; i < fResult["data"].Count; i++)
            {
                JSONObject aData = fResult["data"][i];
                string facebookId = aData["id"].str;
                string friendName = aData["name"].str;
                JSONObject picData = aData["picture"];
                JSONObject sizeData = picData["data"];
                string pictureUrl = sizeData["url"].str;

                GameObject friendList = Instantiate(MapUIObjects.Instance._noteListSend, new Vector3(0, 0, 0), Quaternion.identity);
                friendList.transform.SetParent(gridSend);
                friendList.transform.localScale = new Vector3(1f, 1f, 1f);
                friendList.transform.localPosition = new Vector3(0f, 0f, 0f);

                friendList.transform.GetChild(4).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(friendName);
                friendList.transform.GetChild(1).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, pictureUrl);
                friendList.transform.GetChild(0).GetComponent<InviteData>()._facebookId = facebookId;

                bool isHeart = false;

                int findIdx = -1;
                for (int k = 0; k < StaticValues._friends.Count; k++)
                {
                    if (StaticValues._friends[k].facebookId.CompareTo(facebookId) == 0)
                    {
                        findIdx = k;
                        break;
                    }
                }
                if (findIdx >= 0)
                {
                    // Here the send flag decides. A friend missing from StaticValues._friends
                    // keeps a selectable row.
                    isHeart = StaticValues._friends[findIdx].isSendHeart;
                    friendList.transform.GetChild(0).GetComponent<InviteData>()._friend = StaticValues._friends[findIdx];
                }

                if (isHeart == true)
                {
                    friendList.transform.GetChild(0).GetComponent<Toggle>().enabled = false;
                    friendList.transform.GetChild(0).gameObject.SetActive(false);
                    friendList.transform.GetChild(5).gameObject.SetActive(true);
                }
                else
                {
                    friendList.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                    {
                        OnAddSendList(friendList.transform.GetChild(0).GetComponent<Toggle>());
                    });
                }
            }


            // This writes the same StaticValues._afterUrl field as the ask callback, so the two
            // grids share one cursor.
            JSONObject pagingData = fResult["paging"];
            if (null != pagingData)
            {
                JSONObject cursorsData = pagingData["cursors"];
                if (null != cursorsData)
                {
                    StaticValues._afterUrl = "?after=" + cursorsData["after"].str;
                }
            }

            // The same 25-entry threshold as the ask grid decides whether the send grid gets a
            // more button.
            if (fResult["data"].Count >= 25)
            {
                GameObject moreButton = Instantiate(MapUIObjects.Instance._moreButton, new Vector3(0, 0, 0), Quaternion.identity);
                moreButton.transform.SetParent(gridSend);
                moreButton.transform.localScale = new Vector3(1f, 1f, 1f);
                moreButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                // Later send pages are loaded with the shared cursor. Their rows repeat the
                // first-page setup, with isSendHeart deciding which ones are disabled.
                moreButton.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    WebManager.Instance.FBGetGameFriend(StaticValues._afterUrl, delegate (JSONObject fResult1)
                    {
                        if (fResult1 != null)
                        {
                            for (int i = 0; i < fResult1["data"].Count; i++)
                            {
                                JSONObject aData = fResult1["data"][i];
                                string facebookId = aData["id"].str;
                                string friendName = aData["name"].str;
                                JSONObject picData = aData["picture"];
                                JSONObject sizeData = picData["data"];
                                string pictureUrl = sizeData["url"].str;

                                GameObject friendList = Instantiate(MapUIObjects.Instance._noteListSend, new Vector3(0, 0, 0), Quaternion.identity);
                                friendList.transform.SetParent(gridSend);
                                friendList.transform.localScale = new Vector3(1f, 1f, 1f);
                                friendList.transform.localPosition = new Vector3(0f, 0f, 0f);

                                friendList.transform.GetChild(4).GetComponent<Text>().text = DGMisc.DecodeEncodedNonAsciiCharacters(friendName);
                                friendList.transform.GetChild(1).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, pictureUrl);
                                friendList.transform.GetChild(0).GetComponent<InviteData>()._facebookId = facebookId;

                                bool isReqEvent = false;

                                int findIdx = -1;
                                for (int k = 0; k < StaticValues._friends.Count; k++)
                                {
                                    if (StaticValues._friends[k].facebookId.CompareTo(facebookId) == 0)
                                    {
                                        findIdx = k;
                                        break;
                                    }
                                }
                                if (findIdx >= 0)
                                {
                                    isReqEvent = StaticValues._friends[findIdx].isSendHeart;
                                    friendList.transform.GetChild(0).GetComponent<InviteData>()._friend = StaticValues._friends[findIdx];
                                }

                                if (isReqEvent == true)
                                {
                                    friendList.transform.GetChild(0).GetComponent<Toggle>().enabled = false;
                                    friendList.transform.GetChild(0).gameObject.SetActive(false);
                                    friendList.transform.GetChild(5).gameObject.SetActive(true);
                                }
                                else
                                {
                                    friendList.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
                                    {
                                        OnAddSendList(friendList.transform.GetChild(0).GetComponent<Toggle>());
                                    });
                                }
                            }

                            // The button is moved after the appended rows so it stays last; then
                            // the cursor advances only if the page carries one.
                            moreButton.GetComponent<RectTransform>().SetAsLastSibling();
                            JSONObject pagingData12 = fResult1["paging"];
                            if (null != pagingData12)
                            {
                                JSONObject cursorsData = pagingData12["cursors"];
                                if (null != cursorsData)
                                {
                                    StaticValues._afterUrl = "?after=" + cursorsData["after"].str;
                                }
                            }
                        }
                    },
                    delegate ()
                    {

                    });
                });
            }
        }
    }
}
