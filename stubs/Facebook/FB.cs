// Stand-in for the Facebook SDK (a sign-in service). Init succeeds at once; log-in gives the stand-in account, its
// session kept in PlayerPrefs like the SDK's own token store so that a restart finds it; Graph calls (me,
// me/friends, me/invitable_friends) and app requests answer from the stand-in's own few accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; } = "{}";
        public bool Cancelled { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; } = Array.Empty<string>();
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string[] session = PlayerPrefs.GetString(FB.SessionKey).Split('|');
                if (!FB.IsLoggedIn) return null;
                return new AccessToken { UserId = session[0], TokenString = "standin-token-" + session[0], Permissions = session.Skip(1) };
            }
        }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(this IEnumerable<string> list) => list == null ? "" : string.Join(",", list);
    }

    /// <summary>The stand-in's accounts: the player, friends who play the game, and friends who could be invited.</summary>
    public static class StandInAccounts
    {
        public sealed class Account
        {
            public string Id, Name, Gender, Email;
            public bool PlaysGame;
        }

        public static readonly Account Me = new Account { Id = "100000000000001", Name = "Stand-in Player", Gender = "female", Email = "player@standin.example", PlaysGame = true };
        public static readonly List<Account> Friends = new List<Account>
        {
            new Account { Id = "100000000000002", Name = "Alice Kim", PlaysGame = true },
            new Account { Id = "100000000000003", Name = "Ben Park", PlaysGame = true },
            new Account { Id = "100000000000004", Name = "Chris Lee", PlaysGame = true },
            new Account { Id = "100000000000005", Name = "Dana Cho" },
            new Account { Id = "100000000000006", Name = "Eli Song" },
            new Account { Id = "100000000000007", Name = "Fay Han" },
        };
        /// <summary>App requests sent so far (title, message, to).</summary>
        public static readonly List<(string title, string message, string[] to)> Requests = new List<(string, string, string[])>();

        /// <summary>Where the stand-in's pictures are served (the host points it at the stand-in game server).</summary>
        public static string PictureBase = "http://localhost/picture/";
        internal static object Picture(string id) => new { data = new { url = PictureBase + id } };
        internal static object Player(Account a) => new { id = a.Id, name = a.Name, picture = Picture(a.Id) };
    }

    public static class FB
    {
        internal const string SessionKey = "standin.facebook.session";
        static bool _initialized;
        static int _requests;

        static FB() => StandIn.Engine.Resetting += () => _initialized = false;

        public static bool IsInitialized => _initialized;
        public static bool IsLoggedIn => _initialized && PlayerPrefs.GetString(SessionKey) != "";

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            _initialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => StandIn.Engine.Output("[Facebook] app activated");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var granted = new List<string>(PlayerPrefs.GetString(SessionKey).Split('|').Skip(1).Where(p => p != ""));
            granted.AddRange((permissions ?? Enumerable.Empty<string>()).Except(granted));
            PlayerPrefs.SetString(SessionKey, StandInAccounts.Me.Id + "|" + string.Join("|", granted));
            StandIn.Engine.Output("[Facebook] logged in as " + StandInAccounts.Me.Name + " (" + string.Join(", ", granted) + ")");
            callback?.Invoke(new Result { RawResult = JsonSerializer.Serialize(new { user_id = StandInAccounts.Me.Id, access_token = AccessToken.CurrentAccessToken.TokenString }) });
        }

        public static void LogOut()
        {
            PlayerPrefs.DeleteKey(SessionKey);
            StandIn.Engine.Output("[Facebook] logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string path = query.TrimStart('/').Split('?')[0];
            object answer;
            if (!IsLoggedIn) answer = null;
            else if (path == "me")
            {
                var me = StandInAccounts.Me;
                answer = new { id = me.Id, name = me.Name, picture = StandInAccounts.Picture(me.Id), gender = me.Gender, locale = "en_US", email = me.Email };
            }
            else if (path == "me/friends")
                answer = new
                {
                    data = StandInAccounts.Friends.Where(f => f.PlaysGame).Select(StandInAccounts.Player).ToArray(),
                    summary = new { total_count = StandInAccounts.Friends.Count },
                };
            else if (path == "me/invitable_friends")
                answer = new { data = StandInAccounts.Friends.Where(f => !f.PlaysGame).Select(StandInAccounts.Player).ToArray() };
            else answer = new { data = Array.Empty<object>() };
            callback?.Invoke(answer == null
                ? new Result { Error = "not logged in", RawResult = "" }
                : new Result { RawResult = JsonSerializer.Serialize(answer) });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            string[] ids = (to ?? Enumerable.Empty<string>()).ToArray();
            StandInAccounts.Requests.Add((title, message, ids));
            string id = "standin-request-" + ++_requests;
            StandIn.Engine.Output($"[Facebook] request '{title}' to {string.Join(",", ids)}: {message}");
            callback?.Invoke(new Result { RequestID = id, To = ids, RawResult = JsonSerializer.Serialize(new { request = id, to = ids }) });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            StandIn.Engine.Output($"[Facebook] shared link {contentURL} '{contentTitle}'");
            callback?.Invoke(new Result { PostId = "standin-post" });
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            StandIn.Engine.Output($"[Facebook] feed share {link} '{linkName}'");
            callback?.Invoke(new Result { PostId = "standin-post" });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                StandIn.Engine.Output("[Facebook] app invite " + appLinkUrl);
                callback?.Invoke(new Result());
            }
        }
    }
}

namespace Facebook.Unity.Mobile { internal static class Namespace { } }
namespace Facebook { internal static class Namespace { } }
