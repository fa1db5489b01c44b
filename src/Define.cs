using System;
using System.Collections.Generic;

/// <summary>
/// Fixed ids, addresses and texts of the game.
/// </summary>
public static class Define
{
	/// <summary>
	/// The game server's address comes from the GAME_SERVER setting (environment variable).
	/// </summary>
	public static string SERVER
	{
		get { return Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://localhost:8080"; }
	}

	public const string APPNAME = "Puzzle";
	public const string BundleId = "com.standin.puzzle";
	public const string MoreGameUrl = "https://play.google.com/store/apps/developer?id=StandIn";
	public const string ReviewUrl = "market://details?id=" + BundleId;

	public const string OneSignalId = "00000000-0000-0000-0000-000000000000";
	public const string GoogleProjId = "000000000000";

	public const string EmailTitle = "[Puzzle] Contact us";
	public const string EmailText = "Please write your question here.\n\nSupport ID : ";
	public const string EmailUrl = "support@standin.example";

	// user
	public const string GuestLogin = "/user/guestLogin";
	public const string FacebookLogin = "/user/facebookLogin";
	public const string SaveUserMapLevel = "/user/saveUserMapLevel";
	public const string SaveUserGuestMapLevel = "/user/saveUserGuestMapLevel";
	public const string SaveUserMapLevelData = "/user/saveUserMapLevelData";
	public const string SaveUserItems = "/user/saveUserItems";
	public const string SaveUserFacebookItems = "/user/saveUserFacebookItems";
	public const string LoadUserItems = "/user/loadUserItems";
	public const string SaveUserAchievements = "/user/saveUserAchievements";
	public const string SaveUserFacebookAchiements = "/user/saveUserFacebookAchievements";
	public const string LoadUserAchievements = "/user/loadUserAchievements";

	// stage
	public const string SaveStageData = "/stage/saveStageData";
	public const string SyncStageData = "/stage/syncStageData";
	public const string GetStageData = "/stage/getStageData";

	// social
	public const string GetFriendData = "/social/getFriendData";
	public const string GetEventCouponFacebook = "/social/getEventCouponFacebook";
	public const string GetEventCouponGuest = "/social/getEventCouponGuest";
	public const string GetMailGuestListData = "/social/getMailGuestListData";
	public const string GetMailFacebookListData = "/social/getMailFacebookListData";
	public const string GetFriendGiftListData = "/social/getFriendGiftListData";
	public const string GetMailListData = "/social/getMailListData";
	public const string GetGiftListData = "/social/getGiftListData";
	public const string AcceptGuestMail = "/social/acceptGuestMail";
	public const string AcceptFacebookMail = "/social/acceptFacebookMail";
	public const string AcceptFriendGiftMail = "/social/acceptFriendGiftMail";
	public const string AcceptMailAsk = "/social/acceptMailAsk";
	public const string AcceptMailSend = "/social/acceptMailSend";
	public const string AskHeartToFriends = "/social/askHeartToFriends";
	public const string SendHeartToFriends = "/social/sendHeartToFriends";
	public const string SendGiftToFriends = "/social/sendGiftToFriends";

	// purchase
	public const string SetPayLog = "/purchase/setPayLog";

	/// <summary>
	/// Level achievements count opened stages in steps of 30; complete achievements count the stars of ten stages.
	/// </summary>
	public static readonly List<AchieveItem> ACHIEVE_ITEMS = new List<AchieveItem>
	{
		new AchieveItem("Stage 1 - 30", "Open stage 30", 1, 30, 0, 300, 30, AchieveType.StageClear, GPGS.achievement_level_1_to_30),
		new AchieveItem("Stage 31 - 60", "Open stage 60", 31, 60, 0, 300, 30, AchieveType.StageClear, GPGS.achievement_level_31_to_60),
		new AchieveItem("Stars 1 - 10", "Three stars on stages 1 to 10", 1, 10, 0, 200, 30, AchieveType.All3Star, GPGS.achievement_complete_1_to_10),
		new AchieveItem("Stars 11 - 20", "Three stars on stages 11 to 20", 11, 20, 0, 200, 30, AchieveType.All3Star, GPGS.achievement_complete_11_to_20),
	};
}
