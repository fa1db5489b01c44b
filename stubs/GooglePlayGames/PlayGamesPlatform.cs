// Stand-in for the game service's platform: the stand-in local user's achievements (none completed yet).
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(Array.Empty<IAchievement>());
    }
}
