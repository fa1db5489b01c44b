// Stand-in for the game service sign-in (Unity's Social API): a stand-in local user signs in at once; the
// achievements view is printed, not shown.
using System;
using StandIn;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName => "Stand-in Player";
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Engine.Output("[GameService] signed in as " + userName);
                callback?.Invoke(true);
            }
        }

        static readonly LocalUser _user = new LocalUser();
        static Social() => Engine.Resetting += () => _user.authenticated = false;

        public static ILocalUser localUser => _user;
        public static void ShowAchievementsUI() => Engine.Output("[GameService] achievements view shown");
    }
}
