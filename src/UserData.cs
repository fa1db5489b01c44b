/*
 * Holds the local player's ids, stage progress, currencies, item counts, hearts, timers and
 * settings, with defaults set by the constructor.
 */
using System.Collections.Generic;

public class UserData
{
    public string userId;
    public string supportId;
    public int themeId;

    public int stageNum;
    public int preStageNum;
    public int coinCount;
    public int gemCount;
    /// <summary>
    /// Not assigned in the constructor, so these start at the int default of zero.
    /// </summary>
    public int usedCoinCount;
    public int usedGemCount;
    public int serverCoinCount;
    public int serverGemCount;

    public List<int> startItemCount;
    public List<int> gameItemCount;

    /// <summary>
    /// These four lists and the two server lists below are not created by the constructor and stay
    /// null until assigned.
    /// </summary>
    public List<int> boughtStartItemCount;
    public List<int> boughtGameItemCount;
    public List<int> usedStartItemCount;
    public List<int> usedGameItemCount;

    public List<int> serverStartItemCount;
    public List<int> serverGameItemCount;

    public int heartCount;
    public int heartTime;
    public int unlimitedTime;
    public int dailyBonusTime;

    public bool isSound;
    public bool isEffect;
    public bool isNotification;

    public UserData()
    {
        userId = string.Empty;
        supportId = string.Empty;
        themeId = 0;
        stageNum = 1;
        preStageNum = 1;
        coinCount = 0;
        gemCount = 0;

        heartCount = 0;
        heartTime = 0;

        startItemCount = new List<int>(20);
        gameItemCount = new List<int>(20);

        // Pads both lists to 20 zero entries so indexes 0 to 19 exist from the start.
        for (int i = 0; i < 20; ++i)
        {
            startItemCount.Add(0);
            gameItemCount.Add(0);
        }

        unlimitedTime = 0;
        dailyBonusTime = 0;

        // Sound, effects and notifications all start switched on.
        isSound = true;
        isEffect = true;
        isNotification = true;
    }
}
