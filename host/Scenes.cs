// The host's scene table: each scene's root objects with the scripts that the game's code finds there, and the
// objects it looks up that a placeholder can't stand for (here: which start hidden). Everything else is a blank
// placeholder made by the engine stand-in (README.md, "Scenes").
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    static class Scenes
    {
        static readonly Dictionary<string, Action> _table = new Dictionary<string, Action>
        {
            ["Intro"] = Intro,
            ["LoadScene"] = LoadScene,
            ["MapScene"] = () => { },
        };

        static Scenes()
        {
            Placeholders.IsPrefabField = f => f.DeclaringType == typeof(MainScript);
        }

        internal static bool Build(string name)
        {
            if (!_table.TryGetValue(name, out Action build)) return false;
            build();
            return true;
        }

        /// <summary>A scene root object; it and its children are placeholders.</summary>
        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            Engine.MakePlaceholder(go);
            return go;
        }

        static T Add<T>(string root) where T : Component => Root(root).AddComponent<T>();

        static void Hide(params Component[] objects) { foreach (Component c in objects) c.gameObject.SetActive(false); }
        static void Hide(params GameObject[] objects) { foreach (GameObject go in objects) go.SetActive(false); }

        /// <summary>A button's onClick wired to a handler, as the scene does in the inspector.</summary>
        static void Wire(GameObject button, UnityAction handler) => button.GetComponent<Button>().onClick.AddListener(handler);

        static void Intro()
        {
            Add<MainScript>("PreLoadPrefab");
            Hide(Add<IntroUIObjects>("UILayer")._logoImage2);
            Add<Intro>("Intro");
        }

        static void LoadScene()
        {
            LoadScene load = Add<LoadScene>("LoadScene");
            Hide(load._titleBase, load._titleJapan, load._titleChina);
            GameObject ui = Root("UILayer");
            LoadUIObject objects = ui.AddComponent<LoadUIObject>();
            Hide(objects._btnGuest, objects._btnFacebook, objects._btnPlay, objects._btnGameService, objects._panelExit);
            Hide(objects._loadingBar);
            LoadUIEvent events = ui.AddComponent<LoadUIEvent>();
            Wire(objects._btnGuest, events.OnLoginGuest);
            Wire(objects._btnFacebook, events.OnLoginFacebook);
            Wire(objects._btnPlay, events.OnPlay);
            Wire(objects._btnGameService, events.OnAchievements);
            var loading = new GameObject("Loading");
            Engine.MakePlaceholder(loading);
            loading.transform.SetParent(ui.transform, false);
            loading.AddComponent<LoadingScript>();
        }
    }
}
