using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Facebook;
using Facebook.MiniJSON;
using Facebook.Unity;
using Facebook.Unity.Canvas;
using Facebook.Unity.Mobile;
using Facebook.Unity.Mobile.Android;
using Facebook.Unity.Mobile.IOS;

/// <summary>
/// Web Manager
/// </summary>

public class WebManager
{
    /// <summary>
    /// Backing field for Instance; it is public, so other code can also replace or clear the shared
    /// object directly.
    /// </summary>
    public static WebManager _instance;
    public static WebManager Instance {
        get {
            // The instance is created on the first read of Instance, and every later read returns
            // that same object until _instance is set back to null.
            if (_instance == null) _instance = new WebManager();
            return _instance;
        }
    }

    #region Server Post

    /// <summary>
    /// 페이스북 유저의 최대 맵레벨 저장하기 (post)
    /// </summary>
    public void SaveUserMapLevel() {
        // The Facebook branch has no else or return, so a logged-in Facebook user sends two
        // requests: one keyed by facebook_id here and one keyed by user_id in the guest block
        // below. Both requests use empty reply handlers, so their results are never read.
        if (FB.IsLoggedIn) {
            if (StaticValues.InternetStatus() == true) {
                WWWForm form = new WWWForm();
                JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
                tfJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                tfJson.AddField("map_level", StaticValues._user.stageNum);
                // The printed JSON is Base64-encoded and sent as the single user_info field, the
                // same wrapping most requests in this class use.
                string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
                form.AddField("user_info", tfInfo);

                // Send
                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserMapLevel, form, 
                (WWW response) => {

                }, 10.0f);
            }
        }

        // Guest
        if (StaticValues.InternetStatus() == true) {
            // The guest request runs whenever the device is online, whatever the Facebook login
            // state, and it reports the same _user.stageNum as the Facebook request.
            WWWForm form = new WWWForm();
            JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
            tfJson.AddField("user_id", StaticValues._user.userId);
            tfJson.AddField("map_level", StaticValues._user.stageNum);
            string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
            form.AddField("user_info", tfInfo);

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserGuestMapLevel, form, 
            (WWW response) => {

            }, 10.0f);
        }
    }

    /// <summary>
    /// 유저 각 레벨 데이터 저장 (post)
    /// </summary>
    public void SaveUserMapLevelData(int map_level, int score, bool isSuccess) {
        // Records one level attempt (level number, score and success flag) against the guest
        // user_id. Only connectivity is checked, and the reply is ignored.
        if (StaticValues.InternetStatus() == true) {
            WWWForm form = new WWWForm();
            JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
            tfJson.AddField("user_id", StaticValues._user.userId);
            tfJson.AddField("map_level", map_level);
            tfJson.AddField("score", score);
            tfJson.AddField("is_success", isSuccess);
            string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
            form.AddField("user_info", tfInfo);

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserMapLevelData, form, 
            (WWW response) => {

            }, 10.0f);
        }
    }

    /// <summary>
    /// 서버에 해당 페이스북 유저의 (레벨 별 베스트 스코어 별)데이타를 저장한다. (post)
    /// </summary>
    public void SaveStageData(int theme_id, JSONObject map_data, Action result) {
        // The result delegate runs only when the player is logged into Facebook and online.
        // Otherwise the method returns without calling it, so a caller waiting on result gets no
        // callback in those cases.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {

                WWWForm form = new WWWForm();
                JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
                tfJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                tfJson.AddField("theme_id", theme_id);
                // map_data is added as its printed text, so the server receives that theme's data
                // as a JSON string value inside user_info, not as a nested object.
                tfJson.AddField("map_data", map_data.Print());
                string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
                form.AddField("user_info", tfInfo);

                // result is invoked for any reply, including transport errors, because the handler
                // never inspects response.
                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveStageData, form,
                (WWW response) => {
                    result();
                }, 10.0f);

            }

        }

    }

    /// <summary>
    /// Sends every theme's stage data in one request to the SyncStageData endpoint. FacebookLogin
    /// uses it to push the array of {theme_id, map_data} objects it builds after merging. The
    /// request is fire-and-forget.
    /// </summary>
    public void SaveStageData(JSONObject themeData) {
        if (FB.IsLoggedIn) {
            if (StaticValues.InternetStatus() == true) {
                WWWForm form = new WWWForm();
                JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
                tfJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                // The theme data is re-parsed from its printed text, so a new JSONObject instance
                // is nested as an object here, unlike the string form used by the other overload.
                tfJson.AddField("theme_data", new JSONObject(themeData.Print()));
                string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
                form.AddField("user_info", tfInfo);

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SyncStageData, form,
                (WWW response) => {

                }, 10.0f);
            }
        }
    }

    /// <summary>
    /// 서버에 해당 스테이지번호의 페이스북 친구들 데이타를 요청한다. (post)
    /// </summary>
    public void GetStageData(int stage_num, Action<JSONObject> OK, Action Fail) {
        // Asks for friends' data for one stage. When the player is not logged in or is offline,
        // Fail runs synchronously before any request is made.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {

                WWWForm form = new WWWForm();
                JSONObject tfJson = new JSONObject(JSONObject.Type.OBJECT);
                tfJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

                // The id list starts with the player's own facebook id, followed by each entry of
                // StaticValues._friends in list order. With three friends, four ids are sent.
                JSONObject idsToPost = new JSONObject(JSONObject.Type.OBJECT);
                idsToPost.Add(StaticValues._loginUser.facebookId);
                for(int i = 0; i < StaticValues._friends.Count; i++) {
                    idsToPost.Add(StaticValues._friends[i].facebookId);
                }
                tfJson.AddField("friend_ids", idsToPost);

                tfJson.AddField("stage_num", stage_num);
                string tfInfo = DGMisc.EncodeBase64(tfJson.Print());
                form.AddField("user_info", tfInfo);

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetStageData, form,
                (WWW response) => {

                    // A null response or a transport error string goes straight to Fail without
                    // reading the body.
                    if (response != null && response.error == null) {

                        JSONObject jsonObj = new JSONObject(response.text);
                        // A body that does not parse to a non-null JSON value counts as failure.
                        if(jsonObj == null || jsonObj.IsNull == true) {
                            Fail();
                            return;
                        }

                        // A result_packet.status of 0 marks success. Only then is friends_data
                        // handed to OK, and any other status calls Fail.
                        JSONObject retVal = jsonObj["result_packet"];
                        if (retVal["status"].n == 0) {
                            // 받은 친구들 데이타 저장
                            JSONObject friendData = jsonObj["friends_data"];

                            OK(friendData);
                        } else {
                            Fail();
                        }
                    }
                    else {
                        Fail();
                    }

                }, 10.0f);

            } else {
                Fail();
            }
        } else {
            Fail();
        }
    }

    #endregion

    #region Login

    /// <summary>
    /// 페이스북 연동된 로긴 (post)
    /// </summary>
    public void FacebookLogin(Action Ok, Action Fail) {
        // Logs in the Facebook account: sends device information, the Facebook profile's wallet
        // and progress, and its profile fields under login_info. On success it merges the server's
        // state into local state before calling Ok.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);

            // Hyphens are removed and the identifier is lower-cased, so a device id of "AB-12-CD"
            // is sent as "ab1cd" with the digits kept, that is "ab12cd".
            fJson.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
            fJson.AddField("device_model", SystemInfo.deviceModel);
            fJson.AddField("device_os", SystemInfo.operatingSystem);
            fJson.AddField("language", Application.systemLanguage.ToString());
            fJson.AddField("bid", Application.bundleIdentifier);
            fJson.AddField("bvrs", Application.version);

            // Gems, coins and map level here come from _loginUser, the Facebook-side profile, not
            // from the guest _user that GuestLogin sends.
            fJson.AddField("gems", StaticValues._loginUser.gemCount);
            fJson.AddField("coins", StaticValues._loginUser.coinCount);
            fJson.AddField("map_level", StaticValues._loginUser.stageNum);

            fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
            fJson.AddField("facebook_name", StaticValues._loginUser.facebookName);
            fJson.AddField("facebook_pic", StaticValues._loginUser.facebookPicUrl);
            fJson.AddField("facebook_email", StaticValues._loginUser.facebookEmail);
            fJson.AddField("facebook_locale", StaticValues._loginUser.facebookLocale);
            fJson.AddField("facebook_gender", StaticValues._loginUser.facebookGender);
            fJson.AddField("facebook_token", StaticValues._loginUser.facebookToken);

            WWWForm form = new WWWForm();
            // Uses the field name login_info rather than user_info, with the same Base64 wrapping.
            form.AddField("login_info", DGMisc.EncodeBase64(fJson.Print()));

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.FacebookLogin, form, (WWW response) => {
                // Any transport failure goes to Fail, and none of the local state below is
                // touched.
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if(jsonObj == null || jsonObj.IsNull == true) {
                        Fail(); return;
                    }
                    JSONObject retVal = jsonObj["result_packet"];
                    // A non-zero status calls Fail and returns before any StaticValues field is
                    // overwritten.
                    if (retVal["status"].n != 0) {
                        Fail(); return;
                    }

                    // 로긴 성공

                    JSONObject userInfo = jsonObj["user_packet"];

                    // map_level arrives as a string and goes through int.Parse. A missing or
                    // non-numeric value throws inside this handler, which ends it before either Ok
                    // or Fail runs.
                    StaticValues._loginUser.userId        = userInfo["user_id"].str;
                    StaticValues._loginUser.supportId     = userInfo["support_id"].str;
                    StaticValues._loginUser.stageNum      = int.Parse(userInfo["map_level"].str);

                    // The same server ids and level are copied into _user, so the guest-side
                    // record and the Facebook record hold identical values after login.
                    StaticValues._user.userId = userInfo["user_id"].str;
                    StaticValues._user.supportId = userInfo["support_id"].str;
                    StaticValues._user.stageNum = int.Parse(userInfo["map_level"].str);

                    // The server level is capped at _maxMapIndex. For example, a stored level of
                    // 250 with a maximum of 200 becomes 200. The cap applies only to _user, not to
                    // _loginUser.
                    if(StaticValues._user.stageNum > StaticValues._maxMapIndex) {
                        StaticValues._user.stageNum = StaticValues._maxMapIndex;
                    }

                    // preStageNum is set equal to stageNum so both start from the same value after
                    // login. The map merge below recomputes stageNum and sets preStageNum again.
                    StaticValues._user.preStageNum = StaticValues._user.stageNum;

                    #region Load User Items

                    // When the server holds no guest items, the local list is pushed with
                    // SaveUserItems and _isLoggingInFB is cleared. Clearing the flag here stops
                    // the Facebook item load further down, even when Facebook items exist.
                    if(userInfo["user_items"].IsNull == true) {
                        SaveUserItems();
                        StaticValues._isLoggingInFB = false;
                    }

                    // With no Facebook items on the server, the local items are pushed under the
                    // Facebook id. With Facebook items present, they are pulled only while
                    // _isLoggingInFB is still true, and the pulled list replaces the local one.
                    if(userInfo["items"].IsNull == true) {
                        SaveUserFacebookItems();
                        StaticValues._isLoggingInFB = false;
                    } else {
                        // FB exist

                        if(StaticValues._isLoggingInFB == true) {
                            // LoadUserItems answers asynchronously, so its success handler can run
                            // after Ok below. That handler clears the flag and saves user data
                            // locally. The error handler does nothing, which leaves _isLoggingInFB
                            // set.
                            LoadUserItems(
                            () => {
                                StaticValues._isLoggingInFB = false;
                                StaticValues.SaveUserData();

                            }, () => {
                                
                            });
                        }
                    }

                    #endregion

                    #region Load User Achievements

                    // Same rule as for items. A missing guest achievement list is pushed and the
                    // flag is cleared, which also blocks the Facebook achievement load below.
                    if(userInfo["user_achievements"].IsNull == true) {
                        SaveUserAchievements();
                        StaticValues._isLoggingInFB = false;
                    }

                    // Achievements are pulled only when the server has a Facebook list and no
                    // earlier branch has cleared _isLoggingInFB. Any of the three earlier clears
                    // (guest items, Facebook items, guest achievements) is enough to skip the
                    // load.
                    if(userInfo["achievements"].IsNull == true) {
                        SaveUserFacebookAchievements();
                        StaticValues._isLoggingInFB = false;
                    } else {
                        // FB exist

                        if(StaticValues._isLoggingInFB == true) {
                            // On success the server list replaces the local achievement list (see
                            // LoadUserAchievements), the flag is cleared, and achievement data is
                            // saved locally. Failure leaves the flag unchanged.
                            LoadUserAchievements(
                            () => {
                                StaticValues._isLoggingInFB = false;
                                StaticValues.SaveUserAchieveData();

                            }, () => {

                            });
                        }
                    }

                    #endregion

                    #region Map Data

                    // maxCnt starts at the local stage count and grows to the server count if that
                    // is larger, so no stage known to either side is dropped.
                    int maxCnt = StaticValues._stages.Count;

                    List<StageClearData> jsonStageData = new List<StageClearData>();
                    JSONObject mapData = userInfo["map_data"];
                    // map_data is an array of themes, and each theme is an array of [stars,
                    // bestScore] pairs. The pairs are flattened into one list so index i lines up
                    // with local _stages[i].
                    for(int i = 0; i < mapData.Count; i++) {
                        for(int j = 0; j < mapData[i].Count; j++) {
                            StageClearData newData = new StageClearData();
                            newData.getStars = (int)mapData[i][j][0].n;
                            newData.bestScore = (int)mapData[i][j][1].n;
                            jsonStageData.Add(newData);
                        }
                        // Every theme except the last is padded with zero entries up to 30, which
                        // keeps stage i at theme i / 30. For example, themes holding 30, 12 and 5
                        // entries flatten to 30 + 12 + 18 + 5 = 65 entries.
                        if((mapData.Count - 1 != i) && (mapData[i].Count < 30)) {
                            for(int j = 0; j < 30 - mapData[i].Count; j++) {
                                StageClearData newData = new StageClearData();
                                newData.getStars = 0;
                                newData.bestScore = 0;
                                jsonStageData.Add(newData);
                            }
                        }
                    }
                    // After this line, maxCnt is the larger of the local and server stage counts.
                    if(jsonStageData.Count > maxCnt) maxCnt = jsonStageData.Count;

                    List<StageClearData> retData = new List<StageClearData>();
                    // For each stage index, the side with the higher best score wins, and its
                    // stars and score are kept together as a pair. Local 1200 against server 900
                    // keeps the local pair, while a tie such as 900 against 900 keeps the
                    // server's.
                    for(int i = 0; i < maxCnt; i++) {
                        int preBestScore = 0;
                        int serverBestScore = 0;

                        if(StaticValues._stages.Count > i) {
                            preBestScore = StaticValues._stages[i].bestScore;
                        }
                        if(jsonStageData.Count > i) {
                            serverBestScore = jsonStageData[i].bestScore;
                        }

                        // Local data wins only when its best score is strictly higher. A stage
                        // missing on the server counts as score 0 there.
                        if(preBestScore > serverBestScore) {
                            StageClearData newData = new StageClearData();
                            if(StaticValues._stages.Count > i) {
                                newData.getStars = StaticValues._stages[i].getStars;
                                newData.bestScore = StaticValues._stages[i].bestScore;
                            } else {
                                newData.getStars = 0;
                                newData.bestScore = 0;
                            }
                            retData.Add(newData);
                        }
                        else {
                            // Server data wins on ties and whenever local is lower. An index
                            // beyond the server list yields a zero entry.
                            StageClearData newData = new StageClearData();
                            if(jsonStageData.Count > i) {
                                newData.getStars = jsonStageData[i].getStars;
                                newData.bestScore = jsonStageData[i].bestScore;
                            } else {
                                newData.getStars = 0;
                                newData.bestScore = 0;
                            }
                            retData.Add(newData);
                        }
                    }

                    // saveSaveData collects one {theme_id, map_data} object per theme, and
                    // mapJsonData accumulates the current theme's pairs.
                    JSONObject saveSaveData = new JSONObject();
                    JSONObject mapJsonData = new JSONObject();
                    // Local stage data is discarded here and rebuilt from the merged list in the
                    // loop, so after login _stages equals retData in length and order.
                    StaticValues._stages.Clear();
                    int theme_id = 0;
                    for(int i = 0; i < retData.Count; i++) {
                        JSONObject tfArray = new JSONObject();
                        tfArray.Add(retData[i].getStars);
                        tfArray.Add(retData[i].bestScore);
                        mapJsonData.Add(tfArray);

                        StaticValues._stages.Add(retData[i]);

                        // Every 30th entry closes a theme: index 29 closes theme 0 and index 59
                        // closes theme 1. map_data is re-parsed from printed text into a new
                        // object, so clearing mapJsonData for the next theme leaves the stored
                        // copy intact.
                        if((i+1) % 30 == 0) {
                            JSONObject saveData = new JSONObject();
                            saveData.AddField("theme_id", theme_id);
                            saveData.AddField("map_data", new JSONObject(mapJsonData.Print()));
                            saveSaveData.Add(saveData);
                            theme_id++;
                            mapJsonData.Clear();
                        }
                    }

                    // When the count is a non-zero multiple of 30, every theme is full, so
                    // stageNum is the count itself. For example, 60 stages give stageNum 60 and
                    // themeId 60 / 30 = 2.
                    if(StaticValues._stages.Count > 0 && (StaticValues._stages.Count - 1) % 30 == 29) {
                        StaticValues._user.stageNum = StaticValues._stages.Count;
                        StaticValues._user.themeId = StaticValues._user.stageNum / 30;
                    } else {

                        // When the last entry starts a new theme and has 0 stars, that stage is
                        // treated as the current one. For example, 61 stages with no stars on
                        // stage 61 give stageNum 61 and themeId 61 / 30 = 2.
                        if(StaticValues._stages.Count > 0 && (StaticValues._stages.Count - 1) % 30 == 0 && StaticValues._stages[StaticValues._stages.Count - 1].getStars == 0) {
                            StaticValues._user.stageNum = StaticValues._stages.Count;
                            StaticValues._user.themeId = StaticValues._user.stageNum / 30;
                        } else {
                            // Otherwise the player is placed one past the last recorded stage. For
                            // example, 45 stages give stageNum 46 and themeId 45 / 30 = 1, and 0
                            // stages give stageNum 1 and themeId 0.
                            StaticValues._user.stageNum = StaticValues._stages.Count + 1;
                            StaticValues._user.themeId = (StaticValues._user.stageNum - 1) / 30;
                        }

                    }

                    // Caps the level computed from the merged data at _maxMapIndex again, as was
                    // done for the server's map_level above.
                    if (StaticValues._user.stageNum > StaticValues._maxMapIndex) {
                        StaticValues._user.stageNum = StaticValues._maxMapIndex;
                    }

                    // preStageNum is aligned with the final stageNum, so both hold the same value
                    // when login finishes.
                    StaticValues._user.preStageNum = StaticValues._user.stageNum;

                    // A partially filled last theme is flushed here. With 65 stages the loop
                    // closed themes 0 and 1, so theme_id is 2 and the remaining 5 pairs form the
                    // third object. A count that is a multiple of 30 adds nothing because the loop
                    // already flushed every theme.
                    if (StaticValues._stages.Count % 30 > 0) {
                        JSONObject saveData = new JSONObject();
                        saveData.AddField("theme_id", theme_id);
                        saveData.AddField("map_data", new JSONObject(mapJsonData.Print()));
                        saveSaveData.Add(saveData);
                    }

                    // The merged themes are sent through the SyncStageData overload. That call
                    // sends nothing unless the player is logged into Facebook and online.
                    SaveStageData(saveSaveData);

                    #endregion

                    // Persists the merged stages and the recomputed stage number locally before
                    // reporting success.
                    StaticValues.SaveUserMapData();

                    // Ok runs once the stage merge is done, while the item and achievement loads
                    // started above may still be waiting for their replies.
                    Ok();

                }
                else {
                    // Transport failure: Fail is called and local state stays as it was before the
                    // request.
                    Fail();
                }
            }, 10.0f);
        }
        else {
            // Offline: Fail is called synchronously and no request is made.
            Fail();
        }
    }

    /// <summary>
    /// 게스트 (post)
    /// </summary>
    public void GuestLogin(Action Ok, Action Fail) {
        // Logs in as a guest: sends the same device information with the guest _user's wallet and
        // level (as user_map_level), and on success stores only the ids the server returns.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);

            fJson.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
            fJson.AddField("device_model", SystemInfo.deviceModel);
            fJson.AddField("device_os", SystemInfo.operatingSystem);
            fJson.AddField("language", Application.systemLanguage.ToString());
            fJson.AddField("bid", Application.bundleIdentifier);
            fJson.AddField("bvrs", Application.version);

            // Values come from _user here, while FacebookLogin reads the same kinds of values from
            // _loginUser.
            fJson.AddField("gems", StaticValues._user.gemCount);
            fJson.AddField("coins", StaticValues._user.coinCount);
            fJson.AddField("user_map_level", StaticValues._user.stageNum);

            WWWForm form = new WWWForm();
            form.AddField("login_info", DGMisc.EncodeBase64(fJson.Print()));

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GuestLogin, form, (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if(jsonObj == null || jsonObj.IsNull == true) {
                        Fail(); return;
                    }
                    JSONObject retVal = jsonObj["result_packet"];
                    if (retVal["status"].n != 0) {
                        Fail(); return;
                    }

                    // 로긴 성공

                    JSONObject userInfo = jsonObj["user_packet"];

                    // Only user_id and support_id are copied, and stage progress is left
                    // untouched, unlike FacebookLogin.
                    StaticValues._user.userId        = userInfo["user_id"].str;
                    StaticValues._user.supportId     = userInfo["support_id"].str;

                    #region Load User Items

                    // A missing server item list is filled from the local one. There is no pull
                    // branch, so a guest's server-side items are never loaded by this method.
                    if(userInfo["user_items"].IsNull == true) {
                        SaveUserItems();
                    }

                    #endregion

                    #region Load User Achievements

                    if(userInfo["user_achievements"].IsNull == true) {
                        SaveUserAchievements();
                    }

                    #endregion

                    // Ok runs after the optional pushes are issued, without waiting for their
                    // replies.
                    Ok();
                }
                else {
                    Fail();
                }
            }, 10.0f);

        }
        else {
            Fail();
        }

        // This runs on every path right after the request is issued or Fail is called, not inside
        // the reply handler, so _isLoggingInFB is already false when the reply arrives.
        StaticValues._isLoggingInFB = false;
    }

    /// <summary>
    /// 유저 아이템 불러오기 (post)
    /// </summary>
    public void LoadUserItems(Action success, Action error) {
        // No login or connectivity check is made here. The request goes out with whatever facebook
        // id _loginUser holds, and failures come back through error.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.LoadUserItems, form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    error(); return;
                }
                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    error(); return;
                }

                // Coins arrive as a string and are parsed with int.Parse, which throws on a
                // non-numeric value before success or error runs.
                JSONObject json_coin = jsonObj["coins"];
                if (json_coin != null) {
                    StaticValues._user.coinCount = int.Parse(json_coin.str);
                }

                // The items array is re-parsed from its printed text. The local count list is
                // cleared and refilled with each value cast to int, so a reply of [3,0,5] leaves
                // three entries: 3, 0 and 5.
                JSONObject json_items = new JSONObject(jsonObj["items"].Print());
                if(json_items != null) {
                    StaticValues._user.gameItemCount.Clear();
                    for (int i = 0; i < json_items.Count; i++) {
                        StaticValues._user.gameItemCount.Add((int)json_items[i].n);
                    }

                    // success is called only after the item list has been replaced.
                    success();
                }
                else {
                    error();
                }

            }
            else {
                error();
            }

        }, 10.0f);
    }

    /// <summary>
    /// 유저 아이템 저장하기 (post)
    /// </summary>
    public void SaveUserItems() {
        // Pushes the guest coin count and item counts keyed by user_id. The reply is ignored.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("user_id", StaticValues._user.userId);
            fJson.AddField("user_coins", StaticValues._user.coinCount);

            JSONObject tfItems = new JSONObject(JSONObject.Type.OBJECT);
            // Item counts are added in list order, so position i on the server matches
            // gameItemCount[i].
            for(var i = 0; i < StaticValues._user.gameItemCount.Count; i++) {
                tfItems.Add(StaticValues._user.gameItemCount[i]);
            }

            // The item array is sent as its printed text, a string value inside user_info, under
            // the name user_items.
            fJson.AddField("user_items", tfItems.Print());

            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserItems, form, (WWW response) => {

            }, 10.0f);

        }
    }

    /// <summary>
    /// 유저 아이템 저장하기 (post)
    /// </summary>
    public void SaveUserFacebookItems() {
        // Same data as SaveUserItems, but keyed by facebook id and sent under the field names
        // coins and items. The values still come from the guest _user.
        if(FB.IsLoggedIn) {
            if(StaticValues.InternetStatus() == true) {

                JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                fJson.AddField("coins", StaticValues._user.coinCount);

                JSONObject tfItems = new JSONObject(JSONObject.Type.OBJECT);
                for(var i = 0; i < StaticValues._user.gameItemCount.Count; i++) {
                    tfItems.Add(StaticValues._user.gameItemCount[i]);
                }

                fJson.AddField("items", tfItems.Print());

                WWWForm form = new WWWForm();
                form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                // Send
                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserFacebookItems, form, (WWW response) => {

                }, 10.0f);

            }
        }
    }

    /// <summary>
    /// 유저 업적 저장하기 (post)
    /// </summary>
    public void SaveUserAchievements() {
        // Pushes the received-reward flags in list order, keyed by user_id, with the coin count
        // alongside. The reply is ignored.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("user_id", StaticValues._user.userId);
            fJson.AddField("user_coins", StaticValues._user.coinCount);

            JSONObject tfAchievements = new JSONObject(JSONObject.Type.OBJECT);
            for(int i = 0; i < StaticValues._achieveReceivedRewards.Count; i++) {
                tfAchievements.Add(StaticValues._achieveReceivedRewards[i]);
            }

            fJson.AddField("user_achievements", tfAchievements.Print());

            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

            // Send
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserAchievements, form, (WWW response) => {

            }, 10.0f);

        }
    }

    /// <summary>
    /// 유저 업적 저장하기 (post)
    /// </summary>
    public void SaveUserFacebookAchievements() {
        // Facebook-keyed counterpart of SaveUserAchievements. It requires Facebook login and sends
        // the list under the field name achievements.
        if(FB.IsLoggedIn) {
            if(StaticValues.InternetStatus() == true) {

                JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                fJson.AddField("coins", StaticValues._user.coinCount);
            
                JSONObject tfAchievements = new JSONObject(JSONObject.Type.OBJECT);
                for(int i = 0; i < StaticValues._achieveReceivedRewards.Count; i++) {
                    tfAchievements.Add(StaticValues._achieveReceivedRewards[i]);
                }
                
                fJson.AddField("achievements", tfAchievements.Print());
                
                WWWForm form = new WWWForm();
                form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));
                
                // Send
                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SaveUserFacebookAchiements, form, (WWW response) => {
                    
                }, 10.0f);
                
            }
        }
    }

    /// <summary>
    /// 유저 업적 불러오기 (post)
    /// </summary>
    public void LoadUserAchievements(Action success, Action error) {
        // Like LoadUserItems, this skips login and connectivity checks and reports every failure
        // through error.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.LoadUserAchievements, form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    error(); return;
                }
                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    error(); return;
                }

                // The achievements array is re-parsed, then the local flag list is cleared and
                // rebuilt from it.
                JSONObject json_items = new JSONObject(jsonObj["achievements"].Print());
                if(json_items != null) {
                    StaticValues._achieveReceivedRewards.Clear();

                    // 틀린 데이타가 날라오는 경우가 존재할수 있어서 리스트 수정
                    for (int i = 0; i < Define.ACHIEVE_ITEMS.Count; i++) {
                        // The rebuilt list always has exactly Define.ACHIEVE_ITEMS.Count entries.
                        // Extra server entries are dropped, and missing ones become false. For
                        // example, 10 defined achievements with 7 server values yield those 7
                        // values plus 3 false entries.
                        if(json_items.Count > i) {
                            StaticValues._achieveReceivedRewards.Add(json_items[i].b);
                        } else {
                            StaticValues._achieveReceivedRewards.Add(false);
                        }

                    }

                    success();
                }
                else {
                    error();
                }

            }
            else {
                error();
            }

        }, 10.0f);
    }

    /// <summary>
    /// 이벤트 코드 (post)
    /// </summary>
    public void GetEventCouponFacebookReward(string code, Action Ok, Action<string> Fail) {
        // Redeems a coupon code for the Facebook account. Fail receives the server's message on a
        // non-zero status, the text "Network Error" when the body is not JSON, and the text
        // "error" on a transport failure.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
        fJson.AddField("code", code);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetEventCouponFacebook, form,
        (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj != null && jsonObj.IsNull == false) {
                    JSONObject retVal = jsonObj["result_packet"];
                    // A status of 0 means the code was accepted. Nothing else in the reply is
                    // read.
                    if (retVal["status"].n == 0) {
                        Ok();
                    }
                    else {
                        Fail(retVal["message"].str);
                    }
                }
                else {
                    Fail("Network Error");
                }
            }
            else {
                Fail("error");
            }

        }, 10.0f);
    }

    /// <summary>
    /// Guest counterpart of the coupon call, keyed by user_id, with the same three failure strings.
    /// </summary>
    public void GetEventCouponGuestReward(string code, Action Ok, Action<string> Fail) {
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("user_id", StaticValues._user.userId);
        fJson.AddField("code", code);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetEventCouponGuest, form,
        (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj != null && jsonObj.IsNull == false) {
                    JSONObject retVal = jsonObj["result_packet"];
                    if (retVal["status"].n == 0) {
                        Ok();
                    }
                    else {
                        Fail(retVal["message"].str);
                    }
                }
                else {
                    Fail("Network Error");
                }
            }
            else {
                Fail("error");
            }

        }, 10.0f);
    }

    /// <summary>
    /// 우편 개수 (post)
    /// </summary>
    public void GetMailCountFacebook(Action Ok, Action Fail) {
        // Ok takes no arguments, so only the success status reaches the caller, and no count from
        // the reply is passed on. The endpoint path is written inline here instead of coming from
        // Define.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + "/social/getMailCountFacebook", form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    Fail();
                    return;
                }

                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    Fail();
                    return;
                }

                // Any body with status 0 counts as success.
                Ok();
            }
            else {
                Fail();
            }

        }, 10.0f);
    }

    /// <summary>
    /// Guest counterpart of the mail-count call, with the same status-only result.
    /// </summary>
    public void GetMailCountGuest(Action Ok, Action Fail) {
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        // When StaticValues._user is null, the id "0" is sent instead, which keeps this call from
        // throwing on a missing user object.
        string user_id = "0";
        if (StaticValues._user != null) {
            user_id = StaticValues._user.userId;
        }
        fJson.AddField("user_id", user_id);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + "/social/getMailCountGuest", form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    Fail();
                    return;
                }

                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    Fail();
                    return;
                }

                Ok();
            }
            else {
                Fail();
            }
        }, 10.0f);
    }

    /// <summary>
    /// guest 메일 리스트 (post)
    /// </summary>
    public void GetMailGuestListData(Action<JSONObject> Ok, Action Fail) {
        // Returns the guest mailbox. Ok receives the mail_packet value from the reply, and the
        // caller reads its entries.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("user_id", StaticValues._user.userId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetMailGuestListData, form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    Fail();
                    return;
                }

                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    Fail();
                    return;
                }

                // mail_packet is passed through without any check for presence or shape.
                JSONObject mailPacket = jsonObj["mail_packet"];
                Ok(mailPacket);
            }
            else {
                Fail();
            }

        }, 10.0f);
    }

    /// <summary>
    /// 페이스북 우편물뿐만 아니라 친구 선물 리스트를 모두 가져옴 (post)(setting 에서 사용함)
    /// </summary>
    public void GetMailFacebookListData(Action<JSONObject> Ok, Action Fail) {
        // Returns the Facebook-side mail_packet. This method has no login or connectivity checks,
        // unlike GetMailListData.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetMailFacebookListData, form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    Fail();
                    return;
                }

                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    Fail();
                    return;
                }

                JSONObject mailPacket = jsonObj["mail_packet"];
                Ok(mailPacket);
            }
            else {
                Fail();
            }

        }, 10.0f);
    }

    /// <summary>
    /// 친구 선물 리스트 (post)
    /// </summary>
    public void GetFriendGiftListData(Action<JSONObject> Ok, Action Fail) {
        // Same request shape as GetMailFacebookListData, sent to the friend-gift list endpoint,
        // and Ok again receives mail_packet.
        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

        WWWForm form = new WWWForm();
        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetFriendGiftListData, form, (WWW response) => {
            if (response != null && response.error == null) {
                JSONObject jsonObj = new JSONObject(response.text);
                if (jsonObj == null || jsonObj.IsNull == true) {
                    Fail();
                    return;
                }

                JSONObject retVal = jsonObj["result_packet"];
                if (retVal["status"].n != 0) {
                    Fail();
                    return;
                }

                JSONObject mailPacket = jsonObj["mail_packet"];
                Ok(mailPacket);
            }
            else {
                Fail();
            }

        }, 10.0f);
    }

    /// <summary>
    /// 메일함 리스트 (post)
    /// </summary>
    public void GetMailListData(Action<JSONObject> Ok, Action Fail) {
        // Mailbox request guarded by Facebook login and connectivity. Either check failing calls
        // Fail synchronously.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

                WWWForm form = new WWWForm();
                form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetMailListData, form,
                (WWW response) => {
                    if (response != null && response.error == null) {
                        JSONObject jsonObj = new JSONObject(response.text);
                        if (jsonObj == null || jsonObj.IsNull == true) {
                            Fail();
                            return;
                        }

                        JSONObject retVal = jsonObj["result_packet"];
                        if (retVal["status"].n != 0) {
                            Fail();
                            return;
                        }

                        JSONObject mailPacket = jsonObj["mail_packet"];
                        Ok(mailPacket);
                    }
                    else {
                        Fail();
                    }

                }, 10.0f);
            } else {
                Fail();
            }

        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// 우편 리스트 (post)
    /// </summary>
    public void GetGiftListData(Action<JSONObject> Ok, Action Fail) {
        // Same guards and reply handling as GetMailListData, sent to the gift list endpoint.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {

                JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);

                WWWForm form = new WWWForm();
                form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetGiftListData, form,
                (WWW response) => {
                    if (response != null && response.error == null) {
                        JSONObject jsonObj = new JSONObject(response.text);
                        if (jsonObj == null || jsonObj.IsNull == true) {
                            Fail();
                            return;
                        }
                        JSONObject retVal = jsonObj["result_packet"];
                        if (retVal["status"].n != 0) {
                            Fail();
                            return;
                        }

                        JSONObject mailPacket = jsonObj["mail_packet"];
                        Ok(mailPacket);
                    }
                    else {
                        Fail();
                    }

                }, 10.0f);
            } else {
                Fail();
            }
        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// 받습니다 게스트 (post)
    /// </summary>
    public void AcceptGuestMail(string id, string senderId, Action Ok, Action Fail) {

            // Claims one guest mail by id. It checks connectivity only and sends the sender id
            // with the guest user_id.
            if(StaticValues.InternetStatus() == true) {
                JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                fJson.AddField("id", id);
                fJson.AddField("user_id", StaticValues._user.userId);
                fJson.AddField("sender_id", senderId);                

                WWWForm form = new WWWForm();
                form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AcceptGuestMail, form,
                (WWW response) => {
                    if (response != null && response.error == null) {
                        JSONObject jsonObj = new JSONObject(response.text);
                        // The || chain short-circuits, so the result_packet indexers are read only
                        // when the body parsed into a non-null object.
                        if (jsonObj == null || jsonObj.IsNull == true || jsonObj["result_packet"]["status"].n != 0) {
                            Fail();
                            return;
                        }
                        Ok();
                    }
                    else {
                        Fail();
                    }

                }, 10.0f);
            } else {
                Fail();
            }
    }

    /// <summary>
    /// 받습니다 (post)
    /// </summary>
    public void AcceptFacebookMail(string id, string senderId, Action Ok, Action Fail) {

        // Facebook-keyed counterpart of AcceptGuestMail. It has no login check of its own, so the
        // facebook id from _loginUser is sent as it stands.
        if(StaticValues.InternetStatus() == true) {
            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("id", id);
            fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
            fJson.AddField("sender_id", senderId);

            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AcceptFacebookMail, form,
            (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if (jsonObj == null || jsonObj.IsNull == true || jsonObj["result_packet"]["status"].n != 0) {
                        Fail();
                        return;
                    }
                    Ok();
                }
                else {
                    Fail();
                }

            }, 10.0f);
        } else {
            Fail();
        }
    }

    /// <summary>
    /// 친구 선물 받기(post)
    /// </summary>
    public void AcceptFriendGiftMail(string id, string senderId, Action Ok, Action Fail) {

        // Claims a friend's gift mail with the same request and reply handling as
        // AcceptFacebookMail, sent to a different endpoint.
        if(StaticValues.InternetStatus() == true) {
            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("id", id);
            fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
            fJson.AddField("sender_id", senderId);
            
            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));
            
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AcceptFriendGiftMail, form,
            (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if (jsonObj == null || jsonObj.IsNull == true || jsonObj["result_packet"]["status"].n != 0) {
                        Fail();
                        return;
                    }
                    Ok();
                }
                else {
                    Fail();
                }
                
            }, 10.0f);
        } else {
            Fail();
        }
    }

    /// <summary>
    /// 요청을 받습니다 (post)
    /// </summary>
    public void AcceptMailAsk(JSONObject friendIds, Action Ok, Action Fail) {
        // Accepts heart requests from the given friends. friendIds is forwarded unchanged as the
        // friend_ids value.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
            fJson.AddField("friend_ids", friendIds);

            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AcceptMailAsk, form,
            (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if (jsonObj == null || jsonObj.IsNull == true || jsonObj["result_packet"]["status"].n != 0) {
                        Fail();
                        return;
                    }
                    Ok();
                }
                else {
                    Fail();
                }

            }, 10.0f);
        } else {
            Fail();
        }
    }

    /// <summary>
    /// 선물을 받습니다. (post)
    /// </summary>
    public void AcceptMailSend(JSONObject friendIds, Action Ok, Action Fail) {
        // Same shape as AcceptMailAsk, sent to the AcceptMailSend endpoint.
        if(StaticValues.InternetStatus() == true) {

            JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
            fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
            fJson.AddField("friend_ids", friendIds);

            WWWForm form = new WWWForm();
            form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AcceptMailSend, form,
            (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if (jsonObj == null || jsonObj.IsNull == true || jsonObj["result_packet"]["status"].n != 0) {
                        Fail();
                        return;
                    }
                    Ok();
                }
                else {
                    Fail();
                }

            }, 10.0f);
        } else {
            Fail();
        }
    }

    /// <summary>
    /// 요청 (post)
    /// </summary>
    public void AskHeartToFriends(JSONObject friendIds, Action<JSONObject> Ok, Action Fail) {
        // Two stages: a Facebook app request dialog to the chosen friends first, then a server
        // record of the request. The server is contacted only if the dialog succeeds.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                List<string> friendsList = new List<string>();
                // Each element of friendIds is read through .str, so the array is expected to hold
                // string ids.
                for (int i = 0; i < friendIds.Count; i++) {
                    friendsList.Add(friendIds[i].str);
                }
                var selectedFriends = Utilities.ToCommaSeparateList(friendsList);

                // FBAppRequest repeats the login and connectivity checks and skips the dialog if
                // either fails. In that case this callback never runs, and neither Ok nor Fail is
                // called.
                FBAppRequest(
                    message: "I want you to give me a heart.",
                    toIds: friendsList,
                    title: "Ask Heart",
                    callback: delegate (IAppRequestResult aResult) {
                        // A dialog error or cancellation calls Fail, and no server request is
                        // sent.
                        if (aResult.Error == null && aResult.Cancelled == false) {

                        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                        // The original friendIds JSON is sent to the server, not the string list
                        // built for the dialog.
                        fJson.AddField("friend_ids", friendIds);

                        WWWForm form = new WWWForm();
                        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.AskHeartToFriends, form,
                            (WWW response) => {
                                if (response != null && response.error == null) {
                                    JSONObject jsonObj = new JSONObject(response.text);
                                    if (jsonObj == null || jsonObj.IsNull == true) {
                                        Fail();
                                        return;
                                    }

                                    JSONObject retVal = jsonObj["result_packet"];
                                    if (retVal["status"].n != 0) {
                                        Fail();
                                        return;
                                    }

                                    // On status 0, Ok receives the friend_packet value from the
                                    // reply.
                                    JSONObject friendPacket = jsonObj["friend_packet"];
                                    Ok(friendPacket);
                                }
                                else {
                                    Fail();
                                }

                            }, 10.0f);
                        } else {
                            Fail();
                        }
                    }
                );
            } else {
                Fail();
            }

        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// 하트 보내기 (post)
    /// </summary>
    public void SendHeartToFriends(JSONObject friendIds, Action<JSONObject> Ok, Action Fail) {
        // Same two-stage flow as AskHeartToFriends, with a different dialog text and the
        // SendHeartToFriends endpoint.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                List<string> friendsList = new List<string>();
                for (int i = 0; i < friendIds.Count; i++) {
                    friendsList.Add(friendIds[i].str);
                }
                var selectedFriends = Utilities.ToCommaSeparateList(friendsList);

                // As with asking, the dialog must complete without error or cancellation before
                // the server request is made.
                FBAppRequest(
                    message: "I have sent you a heart.",
                    toIds: friendsList,
                    title: "Send Heart",
                    callback: delegate (IAppRequestResult aResult) {
                        if (aResult.Error == null && aResult.Cancelled == false) {

                        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                        fJson.AddField("friend_ids", friendIds);

                        WWWForm form = new WWWForm();
                        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SendHeartToFriends, form,
                            (WWW response) => {
                                if (response != null && response.error == null) {
                                    JSONObject jsonObj = new JSONObject(response.text);
                                    if (jsonObj == null || jsonObj.IsNull == true) {
                                        Fail();
                                        return;
                                    }

                                    JSONObject retVal = jsonObj["result_packet"];
                                    if (retVal["status"].n != 0) {
                                        Fail();
                                        return;
                                    }

                                    JSONObject friendPacket = jsonObj["friend_packet"];
                                    Ok(friendPacket);
                                }
                                else {
                                    Fail();
                                }

                            }, 10.0f);
                        } else {
                            Fail();
                        }
                    }
                );
            } else {
                Fail();
            }

        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// 선물 보내기 (post)
    /// </summary>
    public void SendGiftToFriend(string friendId, string friendName, ShopItem sendItem, Action Ok, Action Fail) {
        // Gift to a single friend: a one-recipient Facebook dialog, then a server record with the
        // item type and quantity.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                List<string> tosList = new List<string>();
                tosList.Add(friendId);

                // The dialog title says "Coins" only for ItemType.Coin and "Heart" for every other
                // item type.
                string message = string.Format("I have sent you a '{0}'", sendItem.productName);
                string title = string.Format("Send {0}", sendItem.itemType == ItemType.Coin ? "Coins" : "Heart");

                FBAppRequest(
                    message: message,
                    toIds: tosList,
                    title: title,
                    callback: delegate (IAppRequestResult aResult) {
                        // Error or cancellation calls Fail and returns before any server data is
                        // built.
                        if (aResult.Error != null || aResult.Cancelled) {
                            Fail();
                            return;
                        }
                        JSONObject fJson = new JSONObject(JSONObject.Type.OBJECT);
                        fJson.AddField("facebook_id", StaticValues._loginUser.facebookId);
                        fJson.AddField("descript", friendName + " sent you a gift");
                        fJson.AddField("friend_id", friendId);
                        // Every non-coin item is recorded with the item type HEARTTIME, matching
                        // the title choice above.
                        fJson.AddField("item_type", sendItem.itemType == ItemType.Coin ? "COIN" : "HEARTTIME");

                    // 2016.9.8 하트무제한의 경우 자체적으로 config를 통해서 세팅을 하고 있기 때문에
                    // 실제 quantity의 -1을 시간으로 변경해서 하트시간으로 넘기자 
                    int saveQuantity = sendItem.quantity;
                    // For hearts, the quantities -1, -3 and -7 are converted to seconds: 86400,
                    // 259200 and 604800. Any other quantity, and any non-heart item, is sent
                    // unchanged.
                    if(sendItem.itemType == ItemType.Heart) {
                        if(sendItem.quantity == -1) {
                            saveQuantity = 1 * 24 * 60 * 60;
                        } else if(sendItem.quantity == -3) {
                            saveQuantity = 3 * 24 * 60 * 60;
                        } else if(sendItem.quantity == -7) {
                            saveQuantity = 7 * 24 * 60 * 60;
                        }
                    }

                    // quantity holds either the converted number of seconds or the item's own
                    // quantity.
                    fJson.AddField("quantity", saveQuantity);

                        WWWForm form = new WWWForm();
                        form.AddField("user_info", DGMisc.EncodeBase64(fJson.Print()));

                        DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SendGiftToFriends, form,
                        (WWW response) => {
                            // Any reply without a transport error counts as success here, because
                            // the body and its status are not read.
                            if (response != null && response.error == null) {
                                Ok();
                            }
                            else {
                                Fail();
                            }

                        }, 10.0f);
                    }
                );
            } else {
                Fail();
            }

        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// 페이 로그 기록 (post)
    /// </summary>
    public void SetPayLog(JSONObject param, Action<JSONObject> Ok, Action Fail) {

        // Records a purchase. This is the one request here whose payload goes through
        // DGCipher.EncryptParam instead of Base64, sent in the purchase_packet field.
        if(StaticValues.InternetStatus() == true) {
            
            WWWForm form = new WWWForm();
            // The caller builds param, and it is printed and encrypted as it is.
            form.AddField("purchase_packet", DGCipher.EncryptParam(param.Print()));
            
            DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.SetPayLog, form, (WWW response) => {
                if (response != null && response.error == null) {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if(jsonObj == null || jsonObj.IsNull == true) {
                        Fail(); return;
                    }
                    JSONObject retVal = jsonObj["result_packet"];
                    if (retVal["status"].n != 0) {
                        Fail(); return;
                    }
                    
                    // On status 0, Ok receives the whole reply object, not just one packet from
                    // it.
                    Ok(jsonObj);
                    
                }
                else {
                    Fail();
                }
            }, 10.0f);
        } else {
            Fail();
        }
    }
    #endregion

    #region Get Friend

    /// <summary>
    /// 친구 정보 (post)
    /// </summary>
    public void GetFriendData(JSONObject param, Action<JSONObject> Ok, Action Fail) {
        // Sends the caller's param under friend_info, Base64-wrapped. Login and connectivity are
        // checked first.
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                WWWForm form = new WWWForm();
                form.AddField("friend_info", DGMisc.EncodeBase64(param.Print()));

                DGSingleton<DGWWW>.Instance.POST(Define.SERVER + Define.GetFriendData, form,
                (WWW response) => {
                    if (response != null && response.error == null) {
                        JSONObject jsonObj = new JSONObject(response.text);
                        // Ok receives the parsed body without a status or null check, so an error
                        // status still goes to Ok.
                        Ok(jsonObj);
                    }
                    else {
                        Fail();
                    }

                }, 10.0f);
            } else {
                Fail();
            }
        }
        else {
            Fail();
        }
    }

    /// <summary>
    /// Reads the player's Facebook friends through the Graph API with id, name and a square
    /// picture, requesting up to 5000 in one page. OK receives the whole parsed result, including
    /// its data array.
    /// </summary>
    public void FBGetGameFriend(Action<JSONObject> OK, Action Failed){
        #region Simple Version

        if(FB.IsLoggedIn) {
            if(StaticValues.InternetStatus() == true) {
                // Any Graph error calls Failed. A result without an error is parsed from RawResult
                // as it stands.
                FB.API("me/friends?fields=id,name,picture.type(square)&limit=5000", HttpMethod.GET, gResult => {
                    if(gResult.Error == null) {
                        JSONObject friendsData = new JSONObject(gResult.RawResult);
                        OK(friendsData);
                    }
                    else {
                        Failed();
                    }
                });
            } else {
                Failed();
            }
        }
        else {
            Failed();
        }

        #endregion
    }

    /// <summary>
    /// 친구 불러오기
    /// </summary>
    public void FBGetGameFriend(string more, Action<JSONObject> OK, Action Failed) {
        #region Simple Version

        if(FB.IsLoggedIn) {
            if(StaticValues.InternetStatus() == true) {
                // The query string already holds the fields part, so more must begin with & to add
                // parameters; "&limit=100" is one example. An empty string requests the default
                // page size.
                FB.API("me/friends?fields=id,name,picture.type(square)" + more, HttpMethod.GET, gResult => {
                    if(gResult.Error == null) {
                        JSONObject friendsData = new JSONObject(gResult.RawResult);
                        OK(friendsData);
                    }
                    else {
                        Failed();
                    }
                });
            } else {
                Failed();
            }
        }
        else {
            Failed();
        }

        #endregion
    }

    /// <summary>
    /// 초대 가능한 친구 불러오기
    /// </summary>
    public void FBGetInvitableFriend(string more, Action<JSONObject> Ok, Action Fail) {
        // Lists friends who can be invited. Unlike FBGetGameFriend, Ok receives only the data
        // array of the reply.
        if (FB.IsLoggedIn) {

            // 예) 가져올 방법 ::: "me/invitable_friends?fields=picture.width(128).height(128),name&limit=500";
            if(StaticValues.InternetStatus() == true) {
                // No query is added to the path here, so more must begin with ? when it carries
                // parameters.
                FB.API("me/invitable_friends" + more, HttpMethod.GET, gResult => {
                    if (gResult != null && gResult.Error == null) {
                        JSONObject friendsData = new JSONObject(gResult.RawResult);
                        if (friendsData != null && friendsData.IsNull == false) {
                            // A reply that parses to a null JSON value goes to Fail. Otherwise
                            // only its data member is handed over.
                            Ok(friendsData["data"]);
                        } else {
                            Fail();
                        }
                    }
                    else {
                        Fail();
                    }
                });
            } else {
                Fail();
            }

        }
        else {
            Fail();
        }
    }

    #endregion

    #region FB Share - App Invite

    /// <summary>
    /// Opens the mobile app invite dialog when logged in and online. The result handler is empty,
    /// so the outcome is never reported.
    /// </summary>
    public void FBAppInvite() {
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                // iOS App Link 를 설정할 수 있다.

                FB.Mobile.AppInvite(new System.Uri("https://www.facebook.com"), null,
                                        (IAppInviteResult iResult) => {
                });
            }

        }
    }

    /// <summary>
    /// Thin guarded wrapper for FB.ShareLink. When the player is not logged in or is offline,
    /// nothing is shown and callback is never invoked.
    /// </summary>
    public void FBShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) {
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                FB.ShareLink(contentURL, contentTitle, contentDescription, photoURL, callback);
            }

        }
    }

    /// <summary>
    /// Thin guarded wrapper for FB.FeedShare, with the same silent skip and no callback when a
    /// check fails.
    /// </summary>
    public void FBFeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) {
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                FB.FeedShare(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, callback);
            }

        }
    }

    /// <summary>
    /// Shared entry point for every app request dialog in this class. It repeats the login and
    /// connectivity checks, and when either fails it returns without invoking callback.
    /// </summary>
    public void FBAppRequest(string message, List<string> toIds, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
        if (FB.IsLoggedIn) {

            if(StaticValues.InternetStatus() == true) {
                FB.AppRequest(message, toIds, filters, excludeIds, maxRecipients, data, title, callback);
            }

        }
    }

    #endregion

    #region FB Heart
    /// <summary>
    /// Builds a JSON array of the ids in list order. An empty list yields an empty array.
    /// </summary>
    static JSONObject IdList(List<string> ids) {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < ids.Count; i++) {
            json.Add(ids[i]);
        }
        return json;
    }

    /// <summary>
    /// 게임 초대 요청 (Facebook app request to the chosen friends)
    /// </summary>
    public void SendGameRequest(JSONObject friendIds, Action Ok, Action Fail) {
        // Sends only a Facebook game invite dialog. There is no server call, and Ok or Fail
        // reflects the dialog result alone.
        List<string> friendsList = new List<string>();
        for (int i = 0; i < friendIds.Count; i++) {
            friendsList.Add(friendIds[i].str);
        }
        FBAppRequest(
            message: "Come on! Play this game with me!",
            toIds: friendsList,
            title: "Invite",
            callback: delegate (IAppRequestResult aResult) {
                // Ok requires both no error and no cancellation. If FBAppRequest skips the dialog,
                // neither delegate runs.
                if (aResult.Error == null && aResult.Cancelled == false) {
                    Ok();
                } else {
                    Fail();
                }
            }
        );
    }

    /// <summary>
    /// Fills the grid with a row for each friend who plays, to ask or send hearts.
    /// </summary>
    public void FBGetStandbyPlayer(Transform grid, Action done) {
        // Adds one row per entry of StaticValues._friends to grid, in list order, and then calls
        // done synchronously. An empty friend list calls done immediately.
        for (int i = 0; i < StaticValues._friends.Count; i++) {
            FriendData friend = StaticValues._friends[i];
            // Each row is a new instance of the _heartFBAskFriend prefab held by MapUIObjects.
            GameObject row = UnityEngine.Object.Instantiate(MapUIObjects.Instance._heartFBAskFriend);
            // SetParent keeps the row's world transform by default, so its local scale is reset to
            // one afterwards to match the grid.
            row.transform.SetParent(grid);
            row.transform.localScale = Vector3.one;
            row.GetComponent<HeartFBAskFriend>()._fbId = friend.facebookId;
            // The row layout is read by position: child 0 holds the picture Image, and child 1's
            // first child holds the name Text. Reordering the prefab's children breaks these
            // lookups.
            ImageUIManager.GetInstance.FBLoadImage(friend.picUrl, row.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(), true);
            row.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = friend.friendName;
        }
        // done does not wait for the friend pictures requested through FBLoadImage.
        done();
    }

    /// <summary>
    /// Sends a heart to each of these friends.
    /// </summary>
    public void FBAcceptHeart(List<string> ids, Action done) {
        // done is passed as both the success and failure handler, so the caller learns only that
        // the send finished, not whether it succeeded. The friend_packet result is dropped.
        SendHeartToFriends(IdList(ids), result => done(), done);
    }

    /// <summary>
    /// Asks each of these friends for a heart.
    /// </summary>
    public void FBSendPalyer(List<string> ids, Action done) {
        // Asks each listed friend for a heart through AskHeartToFriends. done runs on success or
        // failure, and the result is discarded.
        AskHeartToFriends(IdList(ids), result => done(), done);
    }

    /// <summary>
    /// Answers these friends' heart requests with a heart each.
    /// </summary>
    public void FBAcceptHeartRequest(List<string> ids, Action done) {
        // Accepts the listed friends' heart requests through AcceptMailAsk, with done used for
        // both outcomes.
        AcceptMailAsk(IdList(ids), done, done);
    }
    #endregion
}
