/*
 * Holds one friend's profile, heart flags and per-stage scores; the constructor leaves no field
 * null and starts the friend at stage 1.
 */
using System.Collections.Generic;

public class FriendData
{
    public string facebookId;
    public int stageNum;
    public string picUrl;
    public string friendName;
    public bool isSendHeart;
    public bool isAskHeart;
    public Dictionary<int, int> stageScores;

    public FriendData()
    {
        facebookId = string.Empty;
        stageNum = 1;
        picUrl = string.Empty;
        friendName = string.Empty;
        isSendHeart = false;
        isAskHeart = false;

        stageScores = new Dictionary<int, int>();
    }
}
