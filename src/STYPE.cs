/*
 * Declares the game's shared vocabulary: callback delegate shapes, enums for game modes,
 * end-of-game choices, achievements, board pieces, helpers, items and gravity direction, a static
 * class of leaderboard and achievement id strings, and a callback interface for match and sign-in
 * events. Nothing here holds state or runs logic. Most enums give every member an explicit
 * integer, and BlockType groups its members into numeric bands, one per family of pieces.
 * HelperType reuses the BlockType helper numbers, so an integer cast between the two pairs
 * matching members.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// With no access modifier at namespace level these delegates are internal, so a public member
/// elsewhere cannot use one of them in its signature without a compile error.
/// </summary>
delegate void DelegateI ( int i );
delegate void DelegateB ( bool b );
delegate void DelegateV ();
delegate void DelegateS (string s);
delegate void DelegateIS(int i, string s);
delegate void DelegateSS(string s1, string s2);
delegate void DelegateSB(string s, bool b);

/// <summary>
/// Same parameter list as DelegateIS but a distinct type: C# will not convert an instance of one
/// delegate type to the other, so a method or lambda must be assigned to each separately or
/// wrapped.
/// </summary>
delegate void IntStringCallback(int i, string str);

/// <summary>
/// Explicit numbers keep each mode's integer fixed even if members are reordered; Score, at 0, is
/// also the default value of an unset GameType field.
/// </summary>
public enum GameType {
    Score = 0,
    Delivery = 1,
    BreakObs = 2,
    FillBlock = 3,
    Rescue = 4,
    MoveRoom = 5,
}

/// <summary>
/// None is 0 and so is the value an unassigned EndGameType field holds.
/// </summary>
public enum EndGameType {
    None = 0,
    Continue = 1,
    GoToMap = 2,
    Retry = 3,
    Replay = 4,
    EmptyHeart = 5,
}

/// <summary>
/// Level and Complete share value 0 with StageClear, so a switch cannot list them as separate
/// cases, and ToString on 0 may return any of the three names; compare values, not names.
/// </summary>
public enum AchieveType {
    StageClear = 0,
    All3Star = 1,
    // Other names the map code uses for StageClear (opened stages reaching endId).
    Level = StageClear,
    Complete = StageClear,
}

public enum BlockType {
    None = 0,
    // The play selection: no item chosen (same value as None), so tapping a block in play erases nothing.
    NormalBlock = None,
    /// <summary>
    /// Block1 to Block6 are 1 to 6, and each Alien number is its Block number plus 6, e.g. Alien3 =
    /// 9 = Block3 + 6.
    /// </summary>
    Block1 = 1,
    Block2 = 2,
    Block3 = 3,
    Block4 = 4,
    Block5 = 5,
    Block6 = 6,
    Alien1 = 7,
    Alien2 = 8,
    Alien3 = 9,
    Alien4 = 10,
    Alien5 = 11,
    Alien6 = 12,

    /// <summary>
    /// Ingredient is the base at 20 and IngredientN is 20 + N, so the band runs to Ingredient12 =
    /// 32.
    /// </summary>
    Ingredient   = 20,
    Ingredient1  = 21,
    Ingredient2  = 22,
    Ingredient3  = 23,
    Ingredient4  = 24,
    Ingredient5  = 25,
    Ingredient6  = 26,
    Ingredient7  = 27,
    Ingredient8  = 28,
    Ingredient9  = 29,
    Ingredient10 = 30,
    Ingredient11 = 31,
    Ingredient12 = 32,

    /// <summary>
    /// TileObstacle is the base at 100 with twenty numbered variants, ending at TileObstacle20 =
    /// 120.
    /// </summary>
    TileObstacle   = 100,
    TileObstacle1  = 101,
    TileObstacle2  = 102,
    TileObstacle3  = 103,
    TileObstacle4  = 104,
    TileObstacle5  = 105,
    TileObstacle6  = 106,
    TileObstacle7  = 107,
    TileObstacle8  = 108,
    TileObstacle9  = 109,
    TileObstacle10 = 110,
    TileObstacle11 = 111,
    TileObstacle12 = 112,
    TileObstacle13 = 113,
    TileObstacle14 = 114,
    TileObstacle15 = 115,
    TileObstacle16 = 116,
    TileObstacle17 = 117,
    TileObstacle18 = 118,
    TileObstacle19 = 119,
    TileObstacle20 = 120,

    /// <summary>
    /// Chain and bubble obstacles each take a ten-wide band, 200 and 210, with a base and seven
    /// variants, so the last of each (207, 217) stays inside its band.
    /// </summary>
    ChainObstacle1   = 200,
    ChainObstacle1_1 = 201,
    ChainObstacle1_2 = 202,
    ChainObstacle1_3 = 203,
    ChainObstacle1_4 = 204,
    ChainObstacle1_5 = 205,
    ChainObstacle1_6 = 206,
    ChainObstacle1_7 = 207,

    BubbleObstacle1   = 210,
    BubbleObstacle1_1 = 211,
    BubbleObstacle1_2 = 212,
    BubbleObstacle1_3 = 213,
    BubbleObstacle1_4 = 214,
    BubbleObstacle1_5 = 215,
    BubbleObstacle1_6 = 216,
    BubbleObstacle1_7 = 217,

    /// <summary>
    /// Cloud bands start at 300 and 310 with six variants each; lava follows at 320.
    /// </summary>
    CloudObstacle1   = 300,
    CloudObstacle1_1 = 301,
    CloudObstacle1_2 = 302,
    CloudObstacle1_3 = 303,
    CloudObstacle1_4 = 304,
    CloudObstacle1_5 = 305,
    CloudObstacle1_6 = 306,

    CloudObstacle2   = 310,
    CloudObstacle2_1 = 311,
    CloudObstacle2_2 = 312,
    CloudObstacle2_3 = 313,
    CloudObstacle2_4 = 314,
    CloudObstacle2_5 = 315,
    CloudObstacle2_6 = 316,

    LavaObstacle1   = 320,
    LavaObstacle1_1 = 321,

    /// <summary>
    /// Box families start every 20 from 400 to 500; BoxObstacle2 has seven variants (421 to 427),
    /// the others one or none.
    /// </summary>
    BoxObstacle1   = 400,
    BoxObstacle1_1 = 401,

    BoxObstacle2   = 420,
    BoxObstacle2_1 = 421,
    BoxObstacle2_2 = 422,
    BoxObstacle2_3 = 423,
    BoxObstacle2_4 = 424,
    BoxObstacle2_5 = 425,
    BoxObstacle2_6 = 426,
    BoxObstacle2_7 = 427,

    BoxObstacle3   = 440,
    BoxObstacle3_1 = 441,

    BoxObstacle4   = 460,
    BoxObstacle4_1 = 461,

    BoxObstacle5   = 480,
    BoxObstacle5_1 = 481,

    BoxObstacle6   = 500,

    /// <summary>
    /// The four single helper families sit 20 apart at 600, 620, 640 and 660, each with six
    /// variants; their base and first variants equal HelperType values.
    /// </summary>
    LineWHelper  = 600,
    LineWHelper1 = 601,
    LineWHelper2 = 602,
    LineWHelper3 = 603,
    LineWHelper4 = 604,
    LineWHelper5 = 605,
    LineWHelper6 = 606,

    LineHHelper  = 620,
    LineHHelper1 = 621,
    LineHHelper2 = 622,
    LineHHelper3 = 623,
    LineHHelper4 = 624,
    LineHHelper5 = 625,
    LineHHelper6 = 626,

    BombHelper  = 640,
    BombHelper1 = 641,
    BombHelper2 = 642,
    BombHelper3 = 643,
    BombHelper4 = 644,
    BombHelper5 = 645,
    BombHelper6 = 646,

    ColorBHelper  = 660,
    ColorBHelper1 = 661,
    ColorBHelper2 = 662,
    ColorBHelper3 = 663,
    ColorBHelper4 = 664,
    ColorBHelper5 = 665,
    ColorBHelper6 = 666,

    /// <summary>
    /// MBox, Hurricane and Transparent start ten apart at 700, 710 and 720.
    /// </summary>
    MBoxObstacle1   = 700,
    MBoxObstacle1_1 = 701,
    MBoxObstacle1_2 = 702,
    MBoxObstacle1_3 = 703,
    MBoxObstacle1_4 = 704,
    MBoxObstacle1_5 = 705,

    Hurricane1   = 710,
    Hurricane1_1 = 711,


    Transparent1   = 720,
    Transparent1_1 = 721,

    /// <summary>
    /// Combined helpers come in groups of four, each group starting 40 after the last (800, 840,
    /// 880, 920, 960), with W line, H line, bomb and color-bomb kinds at offsets 0, 10, 20 and 30;
    /// e.g. Cloud2BombHelper = 920 + 20 = 940.
    /// </summary>
    ChainLineWHelper  = 800,
    ChainLineWHelper1 = 801,
    ChainLineWHelper2 = 802,
    ChainLineWHelper3 = 803,
    ChainLineWHelper4 = 804,
    ChainLineWHelper5 = 805,
    ChainLineWHelper6 = 806,

    ChainLineHHelper  = 810,
    ChainLineHHelper1 = 811,
    ChainLineHHelper2 = 812,
    ChainLineHHelper3 = 813,
    ChainLineHHelper4 = 814,
    ChainLineHHelper5 = 815,
    ChainLineHHelper6 = 816,

    ChainBombHelper  = 820,
    ChainBombHelper1 = 821,
    ChainBombHelper2 = 822,
    ChainBombHelper3 = 823,
    ChainBombHelper4 = 824,
    ChainBombHelper5 = 825,
    ChainBombHelper6 = 826,

    ChainColorBHelper  = 830,
    ChainColorBHelper1 = 831,
    ChainColorBHelper2 = 832,
    ChainColorBHelper3 = 833,
    ChainColorBHelper4 = 834,
    ChainColorBHelper5 = 835,
    ChainColorBHelper6 = 836,

    Box2LineWHelper  = 840,
    Box2LineWHelper1 = 841,
    Box2LineWHelper2 = 842,
    Box2LineWHelper3 = 843,
    Box2LineWHelper4 = 844,
    Box2LineWHelper5 = 845,
    Box2LineWHelper6 = 846,

    Box2LineHHelper  = 850,
    Box2LineHHelper1 = 851,
    Box2LineHHelper2 = 852,
    Box2LineHHelper3 = 853,
    Box2LineHHelper4 = 854,
    Box2LineHHelper5 = 855,
    Box2LineHHelper6 = 856,

    Box2BombHelper  = 860,
    Box2BombHelper1 = 861,
    Box2BombHelper2 = 862,
    Box2BombHelper3 = 863,
    Box2BombHelper4 = 864,
    Box2BombHelper5 = 865,
    Box2BombHelper6 = 866,

    Box2ColorBHelper  = 870,
    Box2ColorBHelper1 = 871,
    Box2ColorBHelper2 = 872,
    Box2ColorBHelper3 = 873,
    Box2ColorBHelper4 = 874,
    Box2ColorBHelper5 = 875,
    Box2ColorBHelper6 = 876,

    CloudLineWHelper  = 880,
    CloudLineWHelper1 = 881,
    CloudLineWHelper2 = 882,
    CloudLineWHelper3 = 883,
    CloudLineWHelper4 = 884,
    CloudLineWHelper5 = 885,
    CloudLineWHelper6 = 886,

    CloudLineHHelper  = 890,
    CloudLineHHelper1 = 891,
    CloudLineHHelper2 = 892,
    CloudLineHHelper3 = 893,
    CloudLineHHelper4 = 894,
    CloudLineHHelper5 = 895,
    CloudLineHHelper6 = 896,

    CloudBombHelper  = 900,
    CloudBombHelper1 = 901,
    CloudBombHelper2 = 902,
    CloudBombHelper3 = 903,
    CloudBombHelper4 = 904,
    CloudBombHelper5 = 905,
    CloudBombHelper6 = 906,

    CloudColorBHelper  = 910,
    CloudColorBHelper1 = 911,
    CloudColorBHelper2 = 912,
    CloudColorBHelper3 = 913,
    CloudColorBHelper4 = 914,
    CloudColorBHelper5 = 915,
    CloudColorBHelper6 = 916,

    Cloud2LineWHelper  = 920,
    Cloud2LineWHelper1 = 921,
    Cloud2LineWHelper2 = 922,
    Cloud2LineWHelper3 = 923,
    Cloud2LineWHelper4 = 924,
    Cloud2LineWHelper5 = 925,
    Cloud2LineWHelper6 = 926,

    Cloud2LineHHelper  = 930,
    Cloud2LineHHelper1 = 931,
    Cloud2LineHHelper2 = 932,
    Cloud2LineHHelper3 = 933,
    Cloud2LineHHelper4 = 934,
    Cloud2LineHHelper5 = 935,
    Cloud2LineHHelper6 = 936,

    Cloud2BombHelper  = 940,
    Cloud2BombHelper1 = 941,
    Cloud2BombHelper2 = 942,
    Cloud2BombHelper3 = 943,
    Cloud2BombHelper4 = 944,
    Cloud2BombHelper5 = 945,
    Cloud2BombHelper6 = 946,

    Cloud2ColorBHelper  = 950,
    Cloud2ColorBHelper1 = 951,
    Cloud2ColorBHelper2 = 952,
    Cloud2ColorBHelper3 = 953,
    Cloud2ColorBHelper4 = 954,
    Cloud2ColorBHelper5 = 955,
    Cloud2ColorBHelper6 = 956,

    /// <summary>
    /// The bubble group is the fifth at 960, and its last member, 996, stays well below the item
    /// range.
    /// </summary>
    BubbleLineWHelper  = 960,
    BubbleLineWHelper1 = 961,
    BubbleLineWHelper2 = 962,
    BubbleLineWHelper3 = 963,
    BubbleLineWHelper4 = 964,
    BubbleLineWHelper5 = 965,
    BubbleLineWHelper6 = 966,

    BubbleLineHHelper  = 970,
    BubbleLineHHelper1 = 971,
    BubbleLineHHelper2 = 972,
    BubbleLineHHelper3 = 973,
    BubbleLineHHelper4 = 974,
    BubbleLineHHelper5 = 975,
    BubbleLineHHelper6 = 976,

    BubbleBombHelper  = 980,
    BubbleBombHelper1 = 981,
    BubbleBombHelper2 = 982,
    BubbleBombHelper3 = 983,
    BubbleBombHelper4 = 984,
    BubbleBombHelper5 = 985,
    BubbleBombHelper6 = 986,

    BubbleColorBHelper  = 990,
    BubbleColorBHelper1 = 991,
    BubbleColorBHelper2 = 992,
    BubbleColorBHelper3 = 993,
    BubbleColorBHelper4 = 994,
    BubbleColorBHelper5 = 995,
    BubbleColorBHelper6 = 996,

    /// <summary>
    /// Items are spaced 1000 apart from 2000, above every board piece number, so an item never
    /// shares a value with a piece.
    /// </summary>
    ItemHammer = 2000, //망치
    ItemWLine  = 3000, //가로줄
    ItemHLine  = 4000, //세로줄
    ItemSwitch = 5000, //위치교환
    ItemCrossBomb = 6000,  //십자폭탄
}

/// <summary>
/// Values mirror BlockType helpers: Width1Line and Width3Line are LineWHelper and LineWHelper1
/// (600, 601), heights 620 and 621, bombs 640 to 642 and color bombs 660 to 662. Casting
/// BlockType.BombHelper2 (642) gives BigBomb, while variants such as 603 have no named member here.
/// </summary>
public enum HelperType {
    None = 0,

    Width1Line = 600,
    Width3Line = 601,

    Height1Line = 620,
    Height3Line = 621,

    Bomb = 640,
    DoubleBomb = 641,
    BigBomb = 642,

    ColorBomb =  660,
    ColorBomb_Bomb =  661,
    ColorBombEnd  =  662
}

/// <summary>
/// Values run without gaps from 0 to 23, and each GItem number is its SItem number plus 10, e.g.
/// GItem4 = 17 = SItem4 (7) + 10.
/// </summary>
public enum ItemType {
    None = 0,

    //Purchase
    Cash = 1,
    Coin = 2,
    Heart = 3,

    SItem1 = 4,
    SItem2 = 5,
    SItem3 = 6,
    SItem4 = 7,
    SItem5 = 8,
    SItem6 = 9,
    SItem7 = 10,
    SItem8 = 11,
    SItem9 = 12,
    SItem10 = 13,

    GItem1 = 14,
    GItem2 = 15,
    GItem3 = 16,
    GItem4 = 17,
    GItem5 = 18,
    GItem6 = 19,
    GItem7 = 20,
    GItem8 = 21,
    GItem9 = 22,
    GItem10 = 23,
}

/// <summary>
/// Four directions numbered 0 to 3, Top being the default.
/// </summary>
public enum GravityType {
    Top = 0,
    Bottom = 1,
    Left = 2,
    Right = 3,
}

#region GPGS
/// <summary>
/// Const strings are copied into each caller at compile time, so code in another assembly keeps the
/// old value until it is rebuilt.
/// </summary>
public static class GPGS {
    public const string leaderboard_success_level = "LEADERBOARD_SUCCESS_LEVEL_ID";
    /// <summary>
    /// Ten level achievements split stages 1 to 300 into 30-stage spans.
    /// </summary>
    public const string achievement_level_1_to_30 = "ACHIEVEMENT_LEVEL_1_TO_30_ID";
    public const string achievement_level_31_to_60 = "ACHIEVEMENT_LEVEL_31_TO_60_ID";
    public const string achievement_level_61_to_90 = "ACHIEVEMENT_LEVEL_61_TO_90_ID";
    public const string achievement_level_91_to_120 = "ACHIEVEMENT_LEVEL_91_TO_120_ID";
    public const string achievement_level_121_to_150 = "ACHIEVEMENT_LEVEL_121_TO_150_ID";
    public const string achievement_level_151_to_180 = "ACHIEVEMENT_LEVEL_151_TO_180_ID";
    public const string achievement_level_181_to_210 = "ACHIEVEMENT_LEVEL_181_TO_210_ID";
    public const string achievement_level_211_to_240 = "ACHIEVEMENT_LEVEL_211_TO_240_ID";
    public const string achievement_level_241_to_270 = "ACHIEVEMENT_LEVEL_241_TO_270_ID";
    public const string achievement_level_271_to_300 = "ACHIEVEMENT_LEVEL_271_TO_300_ID";
    /// <summary>
    /// Thirty completion achievements split the same 1 to 300 range into 10-stage spans.
    /// </summary>
    public const string achievement_complete_1_to_10 = "ACHIEVEMENT_COMPLETE_1_TO_10_ID";
    public const string achievement_complete_11_to_20 = "ACHIEVEMENT_COMPLETE_11_TO_20_ID";
    public const string achievement_complete_21_to_30 = "ACHIEVEMENT_COMPLETE_21_TO_30_ID";
    public const string achievement_complete_31_to_40 = "ACHIEVEMENT_COMPLETE_31_TO_40_ID";
    public const string achievement_complete_41_to_50 = "ACHIEVEMENT_COMPLETE_41_TO_50_ID";
    public const string achievement_complete_51_to_60 = "ACHIEVEMENT_COMPLETE_51_TO_60_ID";
    public const string achievement_complete_61_to_70 = "ACHIEVEMENT_COMPLETE_61_TO_70_ID";
    public const string achievement_complete_71_to_80 = "ACHIEVEMENT_COMPLETE_71_TO_80_ID";
    public const string achievement_complete_81_to_90 = "ACHIEVEMENT_COMPLETE_81_TO_90_ID";
    public const string achievement_complete_91_to_100 = "ACHIEVEMENT_COMPLETE_91_TO_100_ID";
    public const string achievement_complete_101_to_110 = "ACHIEVEMENT_COMPLETE_101_TO_110_ID";
    public const string achievement_complete_111_to_120 = "ACHIEVEMENT_COMPLETE_111_TO_120_ID";
    public const string achievement_complete_121_to_130 = "ACHIEVEMENT_COMPLETE_121_TO_130_ID";
    public const string achievement_complete_131_to_140 = "ACHIEVEMENT_COMPLETE_131_TO_140_ID";
    public const string achievement_complete_141_to_150 = "ACHIEVEMENT_COMPLETE_141_TO_150_ID";
    public const string achievement_complete_151_to_160 = "ACHIEVEMENT_COMPLETE_151_TO_160_ID";
    public const string achievement_complete_161_to_170 = "ACHIEVEMENT_COMPLETE_161_TO_170_ID";
    public const string achievement_complete_171_to_180 = "ACHIEVEMENT_COMPLETE_171_TO_180_ID";
    public const string achievement_complete_181_to_190 = "ACHIEVEMENT_COMPLETE_181_TO_190_ID";
    public const string achievement_complete_191_to_200 = "ACHIEVEMENT_COMPLETE_191_TO_200_ID";
    public const string achievement_complete_201_to_210 = "ACHIEVEMENT_COMPLETE_201_TO_210_ID";
    public const string achievement_complete_211_to_220 = "ACHIEVEMENT_COMPLETE_211_TO_220_ID";
    public const string achievement_complete_221_to_230 = "ACHIEVEMENT_COMPLETE_221_TO_230_ID";
    public const string achievement_complete_231_to_240 = "ACHIEVEMENT_COMPLETE_231_TO_240_ID";
    public const string achievement_complete_241_to_250 = "ACHIEVEMENT_COMPLETE_241_TO_250_ID";
    public const string achievement_complete_251_to_260 = "ACHIEVEMENT_COMPLETE_251_TO_260_ID";
    public const string achievement_complete_261_to_270 = "ACHIEVEMENT_COMPLETE_261_TO_270_ID";
    public const string achievement_complete_271_to_280 = "ACHIEVEMENT_COMPLETE_271_TO_280_ID";
    public const string achievement_complete_281_to_290 = "ACHIEVEMENT_COMPLETE_281_TO_290_ID";
    public const string achievement_complete_291_to_300 = "ACHIEVEMENT_COMPLETE_291_TO_300_ID";
}
#endregion

/// <summary>
/// Three picture sizes numbered 0 to 2, Normal being the default.
/// </summary>
public enum FBPictureType {
    Normal = 0,
    Large = 1,
    Square = 2
}

/// <summary>
/// Two image kinds; UIImage, at 0, is the default.
/// </summary>
public enum ImageType {
    UIImage   =  0,
    Sprite2D  =  1,
}

/// <summary>
/// An implementer must supply all six callbacks; the interface sets no order between them.
/// </summary>
public interface IDGGameCenter {
    void MatchWasCancelled ();
    void MatchDidFailed ();
    void MatchReady ();
    /// <summary>
    /// The payload arrives as a string together with the sending player's id.
    /// </summary>
    void ReceiveData ( string data, string playerID );
    /// <summary>
    /// Gives the player's id and whether that player is now connected.
    /// </summary>
    void PlayerStateChanged ( string playerID, bool isConnected );
    void AuthenticationChanged ( bool authenticated );
}
