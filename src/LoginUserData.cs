/*
 * Holds the signed-in user's ids, profile fields, stage, currencies and two item-count lists, with
 * defaults set by the constructor.
 */
using System.Collections.Generic;

public class LoginUserData
{
    public string userId;
    public string supportId;

    public string facebookId;
    public string facebookPicUrl;
    public string facebookName;
    public string facebookEmail;
    public string facebookGender;
    public string facebookLocale;
    public string facebookToken;

    public int stageNum;
    public int coinCount;
    public int gemCount;
    public List<int> startItemCount;
    public List<int> gameItemCount;

    /// <summary>
    /// The picture URL, email, gender, locale and token are not set here and stay null until
    /// assigned.
    /// </summary>
    public LoginUserData()
    {
        stageNum = 1;
        userId = string.Empty;
        facebookId = string.Empty;
        supportId = string.Empty;

        facebookName = string.Empty;

        coinCount = 0;
        gemCount = 0;
        startItemCount = new List<int>(20);
        gameItemCount = new List<int>(20);

        // Fills both lists with 20 zeros so indexes 0 to 19 can be read or set directly; index 20
        // throws.
        for (int i = 0; i < 20; ++i)
        {
            startItemCount.Add(0);
            gameItemCount.Add(0);
        }
    }
}
