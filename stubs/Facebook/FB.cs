// Stand-in for the Facebook SDK (a sign-in service): Init succeeds at once; the log-in session is kept in
// PlayerPrefs like the SDK's own token store, so a restart finds it.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        internal const string SessionKey = "standin.facebook.session";
        static bool _initialized;

        static FB() => StandIn.Engine.Resetting += () => _initialized = false;

        public static bool IsInitialized => _initialized;
        public static bool IsLoggedIn => _initialized && PlayerPrefs.GetString(SessionKey) != "";

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            _initialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => StandIn.Engine.Output("[Facebook] app activated");
    }
}
