/*
 * Holds the game's fixed settings: the server address read from the environment, store and service
 * identifiers, request paths, heart rules, shop offers and achievement rows. Constants are inlined
 * into each caller at compile time, while the readonly lists and the price array are built in
 * Define's static initialization, in the order they are written. Statics.Restore leaves the
 * constants alone and refills the readonly lists and array in place, entry by entry, so the same
 * list and array objects serve every run.
 */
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
		// Read on every access, so a change to GAME_SERVER within the process shows up on the next
		// read; when the variable is unset the call returns null and the fixed default after ?? is
		// used.
		get { return Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://localhost:8080"; }
	}

	public const string APPNAME = "Puzzle";
	public const string BundleId = "com.standin.puzzle";
	public const string MoreGameUrl = "https://play.google.com/store/apps/developer?id=StandIn";
	/// <summary>
	/// Joined at compile time from BundleId, so changing BundleId changes this link and every
	/// product id built from it below.
	/// </summary>
	public const string ReviewUrl = "market://details?id=" + BundleId;

	public const string AdMobVideoKey = "ca-app-pub-0000000000000000/0000000000";
	public const string OneSignalId = "00000000-0000-0000-0000-000000000000";
	public const string GoogleProjId = "000000000000";

	/// <summary>
	/// EmailText ends with a label and a space, so a support id appended to it reads on the same
	/// line.
	/// </summary>
	public const string EmailTitle = "[Puzzle] Contact us";
	public const string EmailText = "Please write your question here.\n\nSupport ID : ";
	public const string EmailUrl = "support@standin.example";

	// user
	public const string GuestLogin = "/user/guestLogin";
	/// <summary>
	/// Every request path starts with a slash while SERVER's default has none at its end, so
	/// joining the two by plain concatenation gives a single separator.
	/// </summary>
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

	// hearts
	public const int RECOVER_HEART_TIME = 1800;
	public const int HEART_SEND_PLAYET_COUNT = 1;

	// shop: row 0 of the hearts is the ad refill; a negative heart quantity is days of unlimited hearts
	public static readonly List<ShopItem> SHOP_HEART_IDS = new List<ShopItem>
	{
		new ShopItem(string.Empty, "Free Hearts", ItemType.Heart, string.Empty, 0, 0, 5),
		new ShopItem(BundleId + ".heart5", "Full Hearts", ItemType.Heart, "$0.99", 4000, 1, 5),
		new ShopItem(BundleId + ".heart1day", "Unlimited Hearts 1 Day", ItemType.Heart, "$1.99", 0, 2, -1),
		new ShopItem(BundleId + ".heart3day", "Unlimited Hearts 3 Days", ItemType.Heart, "$3.99", 0, 4, -3),
		new ShopItem(BundleId + ".heart7day", "Unlimited Hearts 7 Days", ItemType.Heart, "$5.99", 0, 6, -7),
	};

	/// <summary>
	/// The last value of each coin row is the same count written in its title, and the fifth value
	/// is zero on every row.
	/// </summary>
	public static readonly List<ShopItem> SHOP_COIN_IDS = new List<ShopItem>
	{
		new ShopItem(BundleId + ".coin1000", "1,000 Coins", ItemType.Coin, "$0.99", 0, 1, 1000),
		new ShopItem(BundleId + ".coin5500", "5,500 Coins", ItemType.Coin, "$4.99", 0, 5, 5500),
		new ShopItem(BundleId + ".coin12000", "12,000 Coins", ItemType.Coin, "$9.99", 0, 10, 12000),
		new ShopItem(BundleId + ".coin25000", "25,000 Coins", ItemType.Coin, "$19.99", 0, 20, 25000),
		new ShopItem(BundleId + ".coin65000", "65,000 Coins", ItemType.Coin, "$49.99", 0, 50, 65000),
	};

	/// <summary>
	/// The gift rows repeat two coin packs and two unlimited-heart offers with the same titles,
	/// prices and values as those lists, but under product ids with gift_ after the bundle id, so
	/// no id is shared with them.
	/// </summary>
	public static readonly List<ShopItem> SHOP_GIFT_IDS = new List<ShopItem>
	{
		new ShopItem(BundleId + ".gift_coin1000", "1,000 Coins", ItemType.Coin, "$0.99", 0, 1, 1000),
		new ShopItem(BundleId + ".gift_coin5500", "5,500 Coins", ItemType.Coin, "$4.99", 0, 5, 5500),
		new ShopItem(BundleId + ".gift_heart1day", "Unlimited Hearts 1 Day", ItemType.Heart, "$1.99", 0, 2, -1),
		new ShopItem(BundleId + ".gift_heart3day", "Unlimited Hearts 3 Days", ItemType.Heart, "$3.99", 0, 4, -3),
	};

	/// <summary>
	/// The in-game items by coins, in the order of _user.gameItemCount: hammer, line across, line down, switch, cross bomb.
	/// </summary>
	public static readonly List<ShopItem> SHOP_GAME_ITEM_IDS = new List<ShopItem>
	{
		new ShopItem(string.Empty, "Hammer x3", ItemType.GItem1, string.Empty, 1500, 0, 3),
		new ShopItem(string.Empty, "Line Across x3", ItemType.GItem2, string.Empty, 2000, 0, 3),
		new ShopItem(string.Empty, "Line Down x3", ItemType.GItem3, string.Empty, 2000, 0, 3),
		new ShopItem(string.Empty, "Switch x3", ItemType.GItem4, string.Empty, 2500, 0, 3),
		new ShopItem(string.Empty, "Cross Bomb x3", ItemType.GItem5, string.Empty, 3000, 0, 3),
	};

	// The in-game shop's offers for each item: packs of 3, 10 and 30 by coins; 10 and 30 also for money.
	public static readonly List<ShopItem> SHOP_GAME_ITEM1_IDS = GameItemOffers(1, ItemType.GItem1, 1500);
	/// <summary>
	/// These initializers call GameItemOffers, which reads only the constant BundleId, so their
	/// place among the other static fields does not change their result.
	/// </summary>
	public static readonly List<ShopItem> SHOP_GAME_ITEM2_IDS = GameItemOffers(2, ItemType.GItem2, 2000);
	public static readonly List<ShopItem> SHOP_GAME_ITEM3_IDS = GameItemOffers(3, ItemType.GItem3, 2000);
	public static readonly List<ShopItem> SHOP_GAME_ITEM4_IDS = GameItemOffers(4, ItemType.GItem4, 2500);
	public static readonly List<ShopItem> SHOP_GAME_ITEM5_IDS = GameItemOffers(5, ItemType.GItem5, 3000);

	/// <summary>
	/// Builds three rows for one item from its x3 coin value: the x10 and x30 rows take product ids
	/// from the item number and multiply that value by three and nine. Item 1 at 1500 gives ids
	/// ending .item1_10 and .item1_30, with 4500 and 13500.
	/// </summary>
	static List<ShopItem> GameItemOffers(int item, ItemType type, int coins)
	{
		// A new list is made on every call, so the five offer lists share no list object and each
		// is refilled on its own by Statics.Restore.
		return new List<ShopItem>
		{
			new ShopItem(string.Empty, "x3", type, string.Empty, coins, 0, 3),
			new ShopItem(BundleId + ".item" + item + "_10", "x10", type, "$1.99", coins * 3, 2, 10),
			new ShopItem(BundleId + ".item" + item + "_30", "x30", type, "$4.99", coins * 9, 5, 30),
		};
	}

	/// <summary>
	/// Coins for each start item, in the order of StaticValues._startItems.
	/// </summary>
	public static readonly int[] START_ITEM_PRICE = { 500, 800, 1200 };

	/// <summary>
	/// A single product id rather than a list of rows, formed from BundleId at compile time like
	/// ReviewUrl.
	/// </summary>
	public const string EVENT_ITEM_IDS = BundleId + ".event_package";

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
