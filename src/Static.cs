/*
 * Keeps per-device player data in encrypted PlayerPrefs and exchanges it, along with level map
 * data, with a game server through form POSTs. SyncUserData reads the stored UserId, Cube and
 * Stage properties to build its packets, then writes the server's user id and stage back into
 * those same properties. SaveMapData zips and Base64-encodes a map before sending it, and
 * SelectMapData reverses those steps on the map it receives. LoginGameCenter wraps platform
 * sign-in.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Static {
	/// <summary>
	/// Created on first read of Instance; the public constructor and field also allow other
	/// instances to exist or the field to be replaced.
	/// </summary>
	public static Static _instance;
    /// <summary>
    /// Kept static so that every LoginGameCenter call hands the same delegate to
    /// CGoogleplayGameServiceManager.Init.
    /// </summary>
    static Action<bool> aso;

    public Static(){}

	public static Static Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new Static();
			}
			
			return _instance;			
		}
	}

	public void SyncUserData(Action syncOk, Action syncFail)
	{
		// userPacket is filled but not sent; only the user object is encoded into the form.
		JSONObject userPacket = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject user = new JSONObject(JSONObject.Type.OBJECT);

        user.AddField("user_id", UserId);
		// Dashes are stripped and the id is lowercased, so an id such as "AB-CD" is sent as
		// "abcd". SaveMapData sends the id in the same form.
		user.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-",string.Empty).ToLower());
		user.AddField("device_model", SystemInfo.deviceModel);
		user.AddField("device_os", SystemInfo.operatingSystem);
		user.AddField("os_version", DGSingleton<DGNative>.Instance.OSVersion);
		user.AddField("language", Application.systemLanguage.ToString ());
		user.AddField("bundle_id", Application.bundleIdentifier);
		user.AddField("app_version", Application.version);
        user.AddField("cube", Cube);
        userPacket.AddField("user_packet", user);        

		WWWForm form = new WWWForm ();
		form.AddField("user_packet", DGMisc.EncodeBase64(user.Print(false)));

        // Stage holds a JSON string saved by an earlier sync; the bool conversion guards the key
        // loop when that string gives no usable object.
        JSONObject stageData = new JSONObject(Stage, -2, false, false);
        if ((bool)stageData)
        {
            JSONObject stagePacket = new JSONObject(JSONObject.Type.OBJECT);
            for (int i = 0; i < stageData.keys.Count; i++)
            {
                string key = stageData.keys[i];
                // Only keys whose value is boolean true are sent, so a stored
                // {"1":true,"2":false,"3":5} becomes {"1":true}.
                if (!stageData[key].IsNull && stageData[key].IsBool && stageData[key].b)
                {
                    stagePacket.AddField(key, stageData[key]);
                }
            }            
            // The stage field is omitted from the form whenever the stored Stage string gives no
            // usable object.
            form.AddField("stage_packet", DGMisc.EncodeBase64(stagePacket.Print(false)));
        }

        DGWWW.Instance.POST (Define.SERVER + "/Match/user/sync_user_data", form, response => {
            if(response != null && response.error == null) {
                JSONObject json = new JSONObject(response.text, -2, false, false);
                // Every layer is type-checked before it is read, so a malformed reply leaves the
                // stored UserId and Stage unchanged.
                if((bool)json && json.HasField("result_packet") && json["result_packet"].IsObject &&
                    json["result_packet"]["status"].IsNumber && json["result_packet"]["status"].n == 0 &&
                    json.HasField("user_packet") && json["user_packet"].IsObject)
                {
                    if(json["user_packet"].HasField("user_id") && json["user_packet"]["user_id"].IsString)
                    {
                        // The server sends the id as a string; int.Parse throws if that string
                        // isn't an integer.
                        UserId = int.Parse(json["user_packet"]["user_id"].str);
                    }
                    // An empty stage object is ignored, so the stored progress is never replaced
                    // with nothing.
                    if(json["user_packet"].HasField("stage") && json["user_packet"]["stage"].IsObject && json["user_packet"]["stage"].Count > 0)
                    {
                        Stage = json["user_packet"]["stage"].Print(false);
                    }
                }

                // syncOk runs for every response without a transport error, whether or not the
                // packet checks above passed; syncFail is reserved for transport failure or a null
                // response.
                syncOk();
            } else {
                syncFail();
            }
        }, 10.0f);
	}

    public void SaveMapData(string fileName, SimpleJSON.JSONNode json, Action Ok, Action Fail)
    {
        WWWForm _form = new WWWForm();

        JSONObject _json = new JSONObject(JSONObject.Type.OBJECT);
        _json.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
        // An empty name is replaced by a timestamp in which each part after the year is padded to
        // two digits, so 9:05:07 adds "090507" to the end.
        if (fileName.Equals(string.Empty))
        {
            fileName = System.DateTime.Now.Year + string.Format("{0:00}", System.DateTime.Now.Month)
                + string.Format("{0:00}", System.DateTime.Now.Day) + string.Format("{0:00}", System.DateTime.Now.Hour)
                + string.Format("{0:00}", System.DateTime.Now.Minute) + string.Format("{0:00}", System.DateTime.Now.Second);
        }
        _json.AddField("map_name", fileName);

        // The map is zipped and then Base64-encoded, and that string is placed inside a JSON
        // object that is itself Base64-encoded again as map_info.
        string zipped = Zipper.ZipString(json.ToString());
        string encoded = DGMisc.EncodeBase64(zipped);
        _json.AddField("json_data", encoded);

        string jsonBody = DGMisc.EncodeBase64(_json.Print(false));

        _form.AddField("map_info", jsonBody);
        DGWWW.Instance.POST(Define.SERVER + "/map/save_map_data", _form, response =>
        {
            if (response != null && response.error == null)
            {
                JSONObject responseJson = new JSONObject(response.text, -2, false, false);
                if (responseJson.HasField("result_packet"))
                {
                    JSONObject result_packet = responseJson["result_packet"];
                    // Ok runs only when status is 0; Fail is called only on the transport-error
                    // branch.
                    if (result_packet["status"].n == 0)
                    {
                        Ok();
                    }
                }
            }
            else
            {
                Fail();
            }
        }, 10.0f);
    }

    public void LoadMapData(System.Action<JSONObject> Ok, System.Action Fail)
    {
        WWWForm _form = new WWWForm();
        _form.AddField(string.Empty, string.Empty);
        DGWWW.Instance.POST(Define.SERVER + "/map/load_map_data", _form, response =>
        {
            if (response != null && response.error == null)
            {
                JSONObject json = new JSONObject(response.text, -2, false, false);
                if (json.HasField("result_packet"))
                {
                    JSONObject result_packet = json["result_packet"];
                    if (result_packet["status"].n == 0)
                    {
                        // The map_datas node is passed to Ok as it was received, without decoding.
                        JSONObject mapData = json["map_datas"];
                        Ok(mapData);
                    }
                }
            }
            else
            {
                Fail();
            }
        }, 10.0f);
    }

    public void SelectMapData(int map_id, System.Action<string> Ok, System.Action Fail)
    {
        WWWForm _form = new WWWForm();

        JSONObject _json = new JSONObject(JSONObject.Type.OBJECT);
        _json.AddField("map_id", map_id);
        // The form sends the raw map_id under map_info; the _json object built just above is not
        // used.
        _form.AddField("map_info", map_id);

        DGWWW.Instance.POST(Define.SERVER + "/map/select_map_data", _form, response =>
        {
            if (response != null && response.error == null)
            {
                JSONObject json = new JSONObject(response.text, -2, false, false);
                if (json.HasField("result_packet"))
                {
                    JSONObject result_packet = json["result_packet"];
                    if (result_packet["status"].n == 0)
                    {
                        JSONObject mapData = json["map_data"];
                        string encoded = mapData["json_data"].str;
                        // Undoes SaveMapData's encoding in reverse order, Base64 first and then
                        // unzip, so Ok receives the original map JSON text.
                        string decoded = DGMisc.DecodeBase64(encoded);
                        string unzipped = Zipper.UnzipString(decoded);

                        Ok(unzipped);
                    }
                }
            }
            else
            {
                Fail();
            }
        }, 10.0f);
    }

    #region PlayerPrefs

    /// <summary>
    /// Each property below reads or writes one EncryptedPlayerPrefs key on every access, so values
    /// persist across sessions and nothing is cached in this object.
    /// </summary>
    public int UserInit
    {
        get { return EncryptedPlayerPrefs.GetInt("userInit"); }
        set { EncryptedPlayerPrefs.SetInt("userInit", value); }
    }
    
    public int UserId
    {
        get {
            return EncryptedPlayerPrefs.GetInt("userId");
        }
        set { EncryptedPlayerPrefs.SetInt("userId", value); }
    }

    public string SupportId
    {
        get { return EncryptedPlayerPrefs.GetString("supportId"); }
        set { EncryptedPlayerPrefs.SetString("supportId", value); }
    }

    public string FacebookId
    {
        get { return EncryptedPlayerPrefs.GetString("facebookId"); }
        set { EncryptedPlayerPrefs.SetString("facebookId", value); }
    }

    public string FacebookName
    {
        get { return EncryptedPlayerPrefs.GetString("facebookName"); }
        set { EncryptedPlayerPrefs.SetString("facebookName", value); }
    }

    public string FacebookPicture
    {
        get { return EncryptedPlayerPrefs.GetString("facebookPicture"); }
        set { EncryptedPlayerPrefs.SetString("facebookPicture", value); }
    }

    public int Cube
    {
        get { return EncryptedPlayerPrefs.GetInt("cube"); }
        set { EncryptedPlayerPrefs.SetInt("cube", value); }
    }
    
    public int Energy
    {
        get { return EncryptedPlayerPrefs.GetInt("energy"); }
        set { EncryptedPlayerPrefs.SetInt("energy", value); }
    }

    public string Stage
    {
        get { return EncryptedPlayerPrefs.GetString("stage"); }
        set { EncryptedPlayerPrefs.SetString("stage", value); }
    }

    /// <summary>
    /// Material counts share one JSON object stored under the "material" key, one number per type;
    /// a missing key, unparsable data or a non-number value gives 0.
    /// </summary>
    public int GetMaterialCount(string type)
    {
        string str = EncryptedPlayerPrefs.GetString("material");
        JSONObject data = new JSONObject(str, -2, false, false);
        if ((bool)data && data.IsObject && data.HasField(type) && data[type].IsNumber)
        {
            // The number is cast to int, so a stored 3.7 is returned as 3.
            return (int)data[type].n;
        }
        return 0;
    }

    public void SetMaterialCount(string type, int i)
    {
        string str = EncryptedPlayerPrefs.GetString("material");
        JSONObject data = new JSONObject(str, -2, false, false);
        // Existing counts are kept and only this type is updated or added; if the stored text
        // isn't an object, it is replaced by a new object holding only this type.
        if ((bool)data && data.IsObject)
        {
            if (data.HasField(type) && data[type].IsNumber)
            {
                data[type].n = i;
            }
            else
            {
                data.AddField(type, i);
            }
        }
        else
        {
            data = new JSONObject(JSONObject.Type.OBJECT);
            data.AddField(type, i);
        }
        EncryptedPlayerPrefs.SetString("material", data.Print(false));
    }
    #endregion

    public void LoginGameCenter(Action<bool> result, Action authenticated)
    {
        // When the local user is already signed in, only authenticated runs and result is not
        // called.
        if (Social.localUser.authenticated == false)
        {
            if (aso == null)
            {
                aso = delegate(bool success)
                {
                };
            }

            // The Google Play service manager is initialised before Authenticate is called, and
            // the authentication outcome is forwarded to result unchanged.
            CGoogleplayGameServiceManager.Init(aso);

            Social.localUser.Authenticate(success =>
            {
                result(success);
            });
        }
        else
        {
            authenticated();
        }
    }
}
