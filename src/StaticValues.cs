using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's shared state between scenes, and the saved user data.
/// </summary>
public static class StaticValues
{
	public static bool _isIpadMini = false;

	public static GravityType _gravityType = GravityType.Top;

	#region User
	public static UserData _user;
	public static LoginUserData _loginUser;
	public static List<FriendData> _friends = new List<FriendData>();
	public static List<StageClearData> _stages = new List<StageClearData>();
	public static List<int> _stageFailedCount = new List<int>();
	public static List<MailClass> _mailInGame = new List<MailClass>();
	public static List<bool> _achieveReceivedRewards = new List<bool>();

	/// <summary>
	/// "Guest", or the Facebook id whose record the data is saved under.
	/// </summary>
	public static string _facebookId = "Guest";

	public static bool _isFromIntro = true;
	public static bool _isLoggingInFB = false;
	public static int _isCanceledGameCenter = 0;

	/// <summary>
	/// Seconds for one heart to refill.
	/// </summary>
	public static int _refillTime = 1800;
	public static int _maxMapIndex = MapData._mapData.Count;
	/// <summary>
	/// Seconds of unlimited hearts a rewarded ad gives.
	/// </summary>
	public static int _freeHeartTime = 1800;
	#endregion

	#region Map
	public static int _selectedStageNum = 1;
	public static string _selectedStageData = string.Empty;
	public static MapButton _selectedMapButton;
	public static FriendData _selectedFriend;
	public static string _selectedGiftId = string.Empty;
	public static GameObject _guideFaceM;
	public static bool[] _startItems = new bool[3];
	public static int _gameItemCount = 5;
	public static EndGameType _endGameType = EndGameType.None;
	public static bool _isOpenEvent = false;
	public static bool _isOnStartPanel = false;
	public static bool _isOnPromotionPanel = false;
	public static int _mailCount = 0;
	public static int _achieveCount = 0;
	public static int _playCount = 0;
	public static int _beforeScore = 0;
	public static bool _isRunning = false;
	/// <summary>
	/// Unix time at which the next area opens by itself.
	/// </summary>
	public static int _openMapTime = 0;
	/// <summary>
	/// The Graph paging cursor for the next page of friends.
	/// </summary>
	public static string _afterUrl = string.Empty;

	/// <summary>
	/// The stage records of one area (30 stages) as [stars, best score] pairs, as the server stores them.
	/// </summary>
	public static JSONObject makeMapData(int theme)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = theme * 30; i < _stages.Count && i < (theme + 1) * 30; i++)
		{
			JSONObject stage = new JSONObject(JSONObject.Type.ARRAY);
			stage.Add(_stages[i].getStars);
			stage.Add(_stages[i].bestScore);
			json.Add(stage);
		}
		return json;
	}

	// Once-only panels: the event panel's "don't show again" flag, the rate-us panel (marked shown) and the invite panel.
	public static int LoadOpenEvent()
	{
		return PlayerPrefs.GetInt("OpenEvent", 0);
	}

	public static void SaveOpenEvent(int value)
	{
		PlayerPrefs.SetInt("OpenEvent", value);
		PlayerPrefs.Save();
	}

	public static bool IsOpenEvent()
	{
		return LoadOpenEvent() == 0;
	}

	public static bool IsOpenInvite()
	{
		return PlayerPrefs.GetInt("OpenInvite", 0) == 0;
	}

	public static bool IsOpenRateUse()
	{
		return PlayerPrefs.GetInt("OpenRateUs", 0) == 0;
	}

	public static void SaveOpenRateUs()
	{
		PlayerPrefs.SetInt("OpenRateUs", 1);
		PlayerPrefs.Save();
	}

	public static bool IsOpenRateUse1()
	{
		return PlayerPrefs.GetInt("OpenRateUs1", 0) == 0;
	}

	public static void SaveOpenRateUs1()
	{
		PlayerPrefs.SetInt("OpenRateUs1", 1);
		PlayerPrefs.Save();
	}

	public static bool IsOpenRateUse2()
	{
		return PlayerPrefs.GetInt("OpenRateUs2", 0) == 0;
	}

	public static void SaveOpenRateUs2()
	{
		PlayerPrefs.SetInt("OpenRateUs2", 1);
		PlayerPrefs.Save();
	}
	#endregion

	#region Board
	// The stage being played: its size and colours, goals and their counters, and the play state. The editor
	// starts from the defaults its fields fall back to (UIScript.InitMapInfo).
	public static Tile[][] _tiles;
	public static int _blockCount = 6;
	public static int _blockLineCount = 9;
	public static int _tileChildCount = 9;
	public static int _mapCount = 1;
	public static GameType _gameType = GameType.Score;
	public static int _turnCountLimit = 30;
	public static int _moveTurn = 0;
	public static int _makeScore = 0;
	public static int _makeScore2 = 0;
	public static int _makeScore3 = 0;
	public static int _currentScore = 0;
	public static int _currentStar = 0;
	public static int _beforeStar = 0;
	public static int _lastChangeScore = 500;
	public static int _comboCount = 0;
	public static int _missionAniCount = 0;
	/// <summary>
	/// Score of one broken block.
	/// </summary>
	public static int _brokenScore = 20;
	public static float _blockMoveSpeed = 0.08f;

	// goals: obstacles by kind (box, chain, cloud, lava, ice, poison, metal box, bubble), blocks by colour,
	// ingredients by kind, aliens, and snow layers on tiles
	public static bool[] _saveBreakObsCount = new bool[8];
	public static int[] _breakObsCount = new int[8];
	public static int[] _fillBlockCount = new int[6];
	public static int[] _ingredientCount = new int[16];
	public static int[] _madeIngredientCount = new int[16];
	public static int[] _rescueCount = new int[1];
	public static int _tileCount = 0;
	public static bool _isScore = false;
	public static bool _isBreakObs = false;
	public static bool _isFillBlock = false;
	public static bool _isDelivery = false;
	public static bool _isRescue = false;
	public static bool _isOnTile = false;
	public static bool _isMadeIngredient = false;

	public static List<BlockCover> _tempBlocks = new List<BlockCover>();
	public static List<Tile> _warpTile1 = new List<Tile>();
	public static List<Tile> _warpTile2 = new List<Tile>();

	public static BlockType _selectedItemNum = BlockType.None;
	public static Vector3 _firstSwitchPos;
	public static bool _isSetFirstSwitchPos = false;
	public static bool _isUsingItem = false;
	public static bool _isSwapping = false;
	public static bool _isCheckingMatch = false;
	public static bool _isMovingBlocks = false;
	public static bool _isReadyCheckEnd = false;
	public static bool _isShuffling = false;
	public static bool _isPause = false;
	public static bool _isStart = false;
	public static bool _isShuffle = false;
	public static bool _isRemoving = false;
	public static bool _isBreakTime = false;
	public static bool _isAllStop = false;
	public static bool _isSpreadTime = false;
	public static bool _isMoveRoom = false;
	// the level editor: a special-piece brush is chosen
	public static bool _isSelectedHelper = false;

	// tutorials: none is running, so the items work (a tutorial clears these until its circles are tapped)
	public static bool _isTutorial = false;
	public static bool[] _isTutorials = new bool[10];
	public static bool[] _isItemTutorials = { true, true, true, true, true };
	public static bool _isClickedCircle1 = true;
	public static bool _isClickedCircle2 = true;
	public static bool _isClickedCircle3 = true;

	/// <summary>
	/// Every goal of the stage is met: the score, the obstacles, the blocks to fill, the ingredients, the aliens and the snow.
	/// A stage with no goal is never met, so it ends when its moves run out (the prototype board).
	/// </summary>
	public static bool CheckConditionSuccess()
	{
		if (!(_isScore || _isBreakObs || _isFillBlock || _isDelivery || _isRescue || _isOnTile))
			return false;
		if (_isScore && _currentScore < _makeScore)
			return false;
		for (int i = 0; i < _breakObsCount.Length; i++)
			if (_isBreakObs && _saveBreakObsCount[i] && _breakObsCount[i] > 0)
				return false;
		for (int i = 0; i < _fillBlockCount.Length; i++)
			if (_isFillBlock && _fillBlockCount[i] > 0)
				return false;
		for (int i = 0; i < _ingredientCount.Length; i++)
			if (_isDelivery && _ingredientCount[i] > 0)
				return false;
		if (_isRescue && _rescueCount[0] > 0)
			return false;
		if (_isOnTile && _tileCount > 0)
			return false;
		return true;
	}

	public static List<T> ShuffleList<T>(List<T> list)
	{
		List<T> shuffled = new List<T>(list);
		for (int i = shuffled.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = shuffled[i];
			shuffled[i] = shuffled[j];
			shuffled[j] = temp;
		}
		return shuffled;
	}
	#endregion

	#region BlockType
	// The families follow STYPE.cs's numbering: each kind is a base value and its numbered variants.
	static bool In(BlockType type, BlockType first, BlockType last)
	{
		return type >= first && type <= last;
	}

	/// <summary>
	/// A plain coloured block.
	/// </summary>
	public static bool IsBlock(BlockType type) { return In(type, BlockType.Block1, BlockType.Block6); }

	/// <summary>
	/// Neither a plain coloured block nor a plain special piece (ingredients, aliens, obstacles, covered pieces, items).
	/// </summary>
	public static bool IsNotBlock(BlockType type)
	{
		return !IsBlock(type) && !IsLineWHelper(type) && !IsLineHHelper(type) && !IsBombHelper(type) && !IsColorBHelper(type);
	}

	public static bool IsIngredient(BlockType type) { return In(type, BlockType.Ingredient, BlockType.Ingredient12); }
	public static bool IsTileObs(BlockType type) { return In(type, BlockType.TileObstacle, BlockType.TileObstacle20); }
	/// <summary>
	/// A chain, also over a special piece (ChainLineWHelper to ChainColorBHelper6); the bubble, cloud, poison and ice families
	/// likewise take in their covered special pieces.
	/// </summary>
	public static bool IsChainObstacle1(BlockType type) { return In(type, BlockType.ChainObstacle1, BlockType.ChainObstacle1_7) || In(type, BlockType.ChainLineWHelper, BlockType.ChainColorBHelper6); }
	public static bool IsBubbleObstacle1(BlockType type) { return In(type, BlockType.BubbleObstacle1, BlockType.BubbleObstacle1_7) || In(type, BlockType.BubbleLineWHelper, BlockType.BubbleColorBHelper6); }
	public static bool IsCloudObstacle1(BlockType type) { return In(type, BlockType.CloudObstacle1, BlockType.CloudObstacle1_6) || In(type, BlockType.CloudLineWHelper, BlockType.CloudColorBHelper6); }
	public static bool IsCloudObstacle2(BlockType type) { return In(type, BlockType.CloudObstacle2, BlockType.CloudObstacle2_6) || In(type, BlockType.Cloud2LineWHelper, BlockType.Cloud2ColorBHelper6); }
	public static bool IsLavaObstacle1(BlockType type) { return In(type, BlockType.LavaObstacle1, BlockType.LavaObstacle1_1); }
	/// <summary>
	/// A box of one to four shields (BoxObstacle1_1, 3_1, 4_1, 5_1); the ice band BoxObstacle2 is apart.
	/// </summary>
	public static bool IsBoxObstacle(BlockType type) { return In(type, BlockType.BoxObstacle1, BlockType.BoxObstacle6) && !In(type, BlockType.BoxObstacle2, BlockType.BoxObstacle2_7); }
	public static bool IsBoxObstacle2(BlockType type) { return In(type, BlockType.BoxObstacle2, BlockType.BoxObstacle2_7) || In(type, BlockType.Box2LineWHelper, BlockType.Box2ColorBHelper6); }
	public static bool IsMBoxObstacle(BlockType type) { return In(type, BlockType.MBoxObstacle1, BlockType.MBoxObstacle1_5); }
	/// <summary>
	/// The metal boxes that slide (across, down, or both: MBoxObstacle1_1 to 1_3).
	/// </summary>
	public static bool IsMBoxObstacle1(BlockType type) { return In(type, BlockType.MBoxObstacle1_1, BlockType.MBoxObstacle1_3); }
	/// <summary>
	/// The metal box that stays: fixed, unbreakable and not moved by a swap (MBoxObstacle1_4).
	/// </summary>
	public static bool IsMBoxObstacle2(BlockType type) { return type == BlockType.MBoxObstacle1_4; }
	/// <summary>
	/// The metal box that breaks and counts toward its goal (MBoxObstacle1_5, made with a shield).
	/// </summary>
	public static bool IsMBoxObstacle3(BlockType type) { return type == BlockType.MBoxObstacle1_5; }
	public static bool IsHurricane(BlockType type) { return In(type, BlockType.Hurricane1, BlockType.Hurricane1_1); }
	public static bool IsTransparent(BlockType type) { return In(type, BlockType.Transparent1, BlockType.Transparent1_1); }

	public static bool IsLineWHelper(BlockType type) { return In(type, BlockType.LineWHelper, BlockType.LineWHelper6); }
	public static bool IsLineHHelper(BlockType type) { return In(type, BlockType.LineHHelper, BlockType.LineHHelper6); }
	public static bool IsBombHelper(BlockType type) { return In(type, BlockType.BombHelper, BlockType.BombHelper6); }
	public static bool IsColorBHelper(BlockType type) { return In(type, BlockType.ColorBHelper, BlockType.ColorBHelper6); }
	public static bool IsChainLineWHelper(BlockType type) { return In(type, BlockType.ChainLineWHelper, BlockType.ChainLineWHelper6); }
	public static bool IsChainLineHHelper(BlockType type) { return In(type, BlockType.ChainLineHHelper, BlockType.ChainLineHHelper6); }
	public static bool IsChainBombHelper(BlockType type) { return In(type, BlockType.ChainBombHelper, BlockType.ChainBombHelper6); }
	public static bool IsChainColorBHelper(BlockType type) { return In(type, BlockType.ChainColorBHelper, BlockType.ChainColorBHelper6); }
	public static bool IsBox2LineWHelper(BlockType type) { return In(type, BlockType.Box2LineWHelper, BlockType.Box2LineWHelper6); }
	public static bool IsBox2LineHHelper(BlockType type) { return In(type, BlockType.Box2LineHHelper, BlockType.Box2LineHHelper6); }
	public static bool IsBox2BombHelper(BlockType type) { return In(type, BlockType.Box2BombHelper, BlockType.Box2BombHelper6); }
	public static bool IsBox2ColorBHelper(BlockType type) { return In(type, BlockType.Box2ColorBHelper, BlockType.Box2ColorBHelper6); }
	public static bool IsCloudLineWHelper(BlockType type) { return In(type, BlockType.CloudLineWHelper, BlockType.CloudLineWHelper6); }
	public static bool IsCloudLineHHelper(BlockType type) { return In(type, BlockType.CloudLineHHelper, BlockType.CloudLineHHelper6); }
	public static bool IsCloudBombHelper(BlockType type) { return In(type, BlockType.CloudBombHelper, BlockType.CloudBombHelper6); }
	public static bool IsCloudColorBHelper(BlockType type) { return In(type, BlockType.CloudColorBHelper, BlockType.CloudColorBHelper6); }
	public static bool IsCloud2LineWHelper(BlockType type) { return In(type, BlockType.Cloud2LineWHelper, BlockType.Cloud2LineWHelper6); }
	public static bool IsCloud2LineHHelper(BlockType type) { return In(type, BlockType.Cloud2LineHHelper, BlockType.Cloud2LineHHelper6); }
	public static bool IsCloud2BombHelper(BlockType type) { return In(type, BlockType.Cloud2BombHelper, BlockType.Cloud2BombHelper6); }
	public static bool IsCloud2ColorBHelper(BlockType type) { return In(type, BlockType.Cloud2ColorBHelper, BlockType.Cloud2ColorBHelper6); }
	public static bool IsBubbleLineWHelper(BlockType type) { return In(type, BlockType.BubbleLineWHelper, BlockType.BubbleLineWHelper6); }
	public static bool IsBubbleLineHHelper(BlockType type) { return In(type, BlockType.BubbleLineHHelper, BlockType.BubbleLineHHelper6); }
	public static bool IsBubbleBombHelper(BlockType type) { return In(type, BlockType.BubbleBombHelper, BlockType.BubbleBombHelper6); }
	public static bool IsBubbleColorBHelper(BlockType type) { return In(type, BlockType.BubbleColorBHelper, BlockType.BubbleColorBHelper6); }

	// Belt tiles: MoveUp to MoveRightDownCross in TileType; the last twelve are the crossings.
	public static bool IsTileAllBelt(TileType type) { return type >= TileType.MoveUp && type <= TileType.MoveRightDownCross; }
	public static bool IsTileCrossBelt(TileType type) { return type >= TileType.MoveUpCross && type <= TileType.MoveRightDownCross; }

	/// <summary>
	/// Both belts move the same way (the first direction in the name: up, down, left or right).
	/// </summary>
	public static bool CompareTileBelt(TileType a, TileType b)
	{
		return IsTileAllBelt(a) && IsTileAllBelt(b) && BeltDirection(a) == BeltDirection(b);
	}

	static string BeltDirection(TileType type)
	{
		string name = type.ToString();
		foreach (string direction in new[] { "Up", "Down", "Left", "Right" })
			if (name.StartsWith("Move" + direction))
				return direction;
		return string.Empty;
	}
	#endregion

	#region Time
	static long _bootTime;

	/// <summary>
	/// Unix seconds of the device clock: the clock at start-up plus the time the game has run.
	/// </summary>
	public static long nowTime()
	{
		if (_bootTime == 0)
			_bootTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Time.realtimeSinceStartup;
		return _bootTime + (long)Time.realtimeSinceStartup;
	}

	public static DateTime nowDate()
	{
		return DateTimeOffset.FromUnixTimeSeconds(nowTime()).LocalDateTime;
	}

	/// <summary>
	/// Seconds from now until the given time of day, the given number of days from today.
	/// </summary>
	public static long GetDelayTimeByTime(int hour, int minute, int second, int days)
	{
		DateTime now = nowDate();
		DateTime target = now.Date.AddDays(days).AddHours(hour).AddMinutes(minute).AddSeconds(second);
		return (long)(target - now).TotalSeconds;
	}

	public static bool InternetStatus()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	#endregion

	#region Save
	// The top record "UserData" holds the guest's data, or only the id of the Facebook user whose records are
	// saved under keys named by the id. Every record is Base64 of JSON.
	const string UserKey = "UserData";

	static string RecordKey(string name)
	{
		return _facebookId == "Guest" ? name : _facebookId + "_" + name;
	}

	static JSONObject ReadRecord(string key)
	{
		string text = PlayerPrefs.GetString(key, string.Empty);
		if (text == string.Empty)
			return null;
		JSONObject json = new JSONObject(DGMisc.DecodeBase64(text));
		return json ? json : null;
	}

	static void WriteRecord(string key, JSONObject json)
	{
		PlayerPrefs.SetString(key, DGMisc.EncodeBase64(json.Print()));
		PlayerPrefs.Save();
	}

	static JSONObject IntList(List<int> list)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		if (list != null)
			for (int i = 0; i < list.Count; i++)
				json.Add(list[i]);
		return json;
	}

	static List<int> ReadIntList(JSONObject json, int minCount)
	{
		List<int> list = new List<int>();
		if (json != null)
			for (int i = 0; i < json.Count; i++)
				list.Add((int)json[i].i);
		while (list.Count < minCount)
			list.Add(0);
		return list;
	}

	static int ReadInt(JSONObject json, string name, int defaultValue)
	{
		return json.HasField(name) && json[name].IsNumber ? (int)json[name].i : defaultValue;
	}

	static string ReadString(JSONObject json, string name)
	{
		return json.HasField(name) && json[name].IsString ? json[name].str : string.Empty;
	}

	public static void SaveUserData()
	{
		if (_user == null)
			_user = new UserData();
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("FacebookId", _facebookId);
		json.AddField("IsSound", _user.isSound);
		json.AddField("IsEffect", _user.isEffect);
		json.AddField("IsNotification", _user.isNotification);
		json.AddField("UserId", _user.userId);
		json.AddField("SupportId", _user.supportId);
		json.AddField("ThemeId", _user.themeId);
		json.AddField("StageNum", _user.stageNum);
		json.AddField("PreStageNum", _user.preStageNum);
		json.AddField("CoinCount", _user.coinCount);
		json.AddField("GemCount", _user.gemCount);
		json.AddField("UsedCoinCount", _user.usedCoinCount);
		json.AddField("UsedGemCount", _user.usedGemCount);
		json.AddField("ServerCoinCount", _user.serverCoinCount);
		json.AddField("ServerGemCount", _user.serverGemCount);
		json.AddField("StartItemCount", IntList(_user.startItemCount));
		json.AddField("GameItemCount", IntList(_user.gameItemCount));
		json.AddField("HeartCount", _user.heartCount);
		json.AddField("HeartTime", _user.heartTime);
		json.AddField("UnlimitedTime", _user.unlimitedTime);
		json.AddField("DailyBonusTime", _user.dailyBonusTime);

		if (_facebookId == "Guest")
		{
			WriteRecord(UserKey, json);
		}
		else
		{
			JSONObject top = new JSONObject(JSONObject.Type.OBJECT);
			top.AddField("FacebookId", _facebookId);
			WriteRecord(UserKey, top);
			WriteRecord(_facebookId, json);
		}
	}

	public static void SaveUserMapData()
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < _stages.Count; i++)
		{
			JSONObject stage = new JSONObject(JSONObject.Type.ARRAY);
			stage.Add(_stages[i].getStars);
			stage.Add(_stages[i].bestScore);
			json.Add(stage);
		}
		WriteRecord(RecordKey("MapData"), json);
	}

	public static void SaveUserAchieveData()
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < _achieveReceivedRewards.Count; i++)
			json.Add(_achieveReceivedRewards[i]);
		WriteRecord(RecordKey("AchieveData"), json);
	}

	public static void SaveUserMailData()
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < _mailInGame.Count; i++)
		{
			JSONObject mail = new JSONObject(JSONObject.Type.OBJECT);
			mail.AddField("descript", _mailInGame[i].descript);
			mail.AddField("item_type", _mailInGame[i].item_type);
			mail.AddField("quantity", _mailInGame[i].quantity);
			mail.AddField("isGetReward", _mailInGame[i].isGetReward);
			json.Add(mail);
		}
		WriteRecord(RecordKey("MailData"), json);
	}

	/// <summary>
	/// Reads the saved user: the guest's, or the Facebook user's the top record names. A new player starts fresh.
	/// </summary>
	public static void LoadUserData()
	{
		JSONObject json = ReadRecord(UserKey);
		if (json != null && json.HasField("FacebookId") && json["FacebookId"].str != "Guest")
		{
			_facebookId = json["FacebookId"].str;
			json = ReadRecord(_facebookId);
		}

		_user = new UserData();
		if (json != null)
		{
			_user.isSound = !json.HasField("IsSound") || json["IsSound"].b;
			_user.isEffect = !json.HasField("IsEffect") || json["IsEffect"].b;
			_user.isNotification = !json.HasField("IsNotification") || json["IsNotification"].b;
			_user.userId = ReadString(json, "UserId");
			_user.supportId = ReadString(json, "SupportId");
			_user.themeId = ReadInt(json, "ThemeId", 0);
			_user.stageNum = ReadInt(json, "StageNum", 1);
			_user.preStageNum = ReadInt(json, "PreStageNum", _user.stageNum);
			_user.coinCount = ReadInt(json, "CoinCount", 0);
			_user.gemCount = ReadInt(json, "GemCount", 0);
			_user.usedCoinCount = ReadInt(json, "UsedCoinCount", 0);
			_user.usedGemCount = ReadInt(json, "UsedGemCount", 0);
			_user.serverCoinCount = ReadInt(json, "ServerCoinCount", 0);
			_user.serverGemCount = ReadInt(json, "ServerGemCount", 0);
			_user.startItemCount = ReadIntList(json["StartItemCount"], 20);
			_user.gameItemCount = ReadIntList(json["GameItemCount"], 20);
			_user.heartCount = ReadInt(json, "HeartCount", 5);
			_user.heartTime = ReadInt(json, "HeartTime", 0);
			_user.unlimitedTime = ReadInt(json, "UnlimitedTime", 0);
			_user.dailyBonusTime = ReadInt(json, "DailyBonusTime", 0);
		}
		else
		{
			_user.heartCount = 5;
		}

		_stages = new List<StageClearData>();
		JSONObject map = ReadRecord(RecordKey("MapData"));
		if (map != null)
		{
			for (int i = 0; i < map.Count; i++)
			{
				StageClearData stage = new StageClearData();
				stage.getStars = (int)map[i][0].i;
				stage.bestScore = (int)map[i][1].i;
				_stages.Add(stage);
			}
		}

		JSONObject achieve = ReadRecord(RecordKey("AchieveData"));
		_achieveReceivedRewards = new List<bool>();
		for (int i = 0; i < Define.ACHIEVE_ITEMS.Count; i++)
			_achieveReceivedRewards.Add(achieve != null && achieve.Count > i && achieve[i].b);

		_mailInGame = new List<MailClass>();
		JSONObject mails = ReadRecord(RecordKey("MailData"));
		if (mails != null)
		{
			for (int i = 0; i < mails.Count; i++)
			{
				MailClass mail = new MailClass();
				mail.descript = ReadString(mails[i], "descript");
				mail.item_type = ReadString(mails[i], "item_type");
				mail.quantity = ReadInt(mails[i], "quantity", 0);
				mail.isGetReward = mails[i].HasField("isGetReward") && mails[i]["isGetReward"].b;
				_mailInGame.Add(mail);
			}
		}
	}

	/// <summary>
	/// Loads the saved user and then calls back with whether a saved user was found.
	/// </summary>
	public static void LoadUserData(Action<bool> result)
	{
		bool found = PlayerPrefs.HasKey(UserKey);
		LoadUserData();
		result(found);
	}
	#endregion
}
