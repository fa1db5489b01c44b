// The host's scene table: each scene's root objects with the scripts that the game's code finds there, and the
// objects it looks up that a placeholder can't stand for (here: which start hidden). Everything else is a blank
// placeholder made by the engine stand-in (README.md, "Scenes").
using System;
using System.Collections.Generic;
using System.Linq;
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
            ["MapScene"] = MapScene,
        };

        /// <summary>Fields whose objects are prefabs (assets instantiated by the code), not scene objects.</summary>
        static readonly HashSet<string> _prefabs = new HashSet<string>
        {
            "MapUIObjects._panelStartObject", "MapUIObjects._panelMailObject", "MapUIObjects._panelFriendsObject",
            "MapUIObjects._panelAchieveObject", "MapUIObjects._panelHeartObject", "MapUIObjects._panelSettingObject",
            "MapUIObjects._panelSendOrAskObject", "MapUIObjects._panelEventObject", "MapUIObjects._panelShopObject",
            "MapUIObjects._panelSelectFriendObject", "MapUIObjects._panelDailyBonusObject", "MapUIObjects._panelSupport",
            "MapUIObjects._panelUnlockMapMini", "MapUIObjects._panelMessage", "MapUIObjects._panelRateUs",
            "MapUIObjects._panelCredit", "MapUIObjects._panelEventCoupon", "MapUIObjects._guideFaceF",
            "MapUIObjects._guideFaceM", "MapUIObjects._friendFace", "MapUIObjects._noteAchieveList",
            "MapUIObjects._fbRankList", "MapUIObjects._noteList", "MapUIObjects._noteListChecker", "MapUIObjects._noteListAsk",
            "MapUIObjects._noteListSend", "MapUIObjects._noteListMail", "MapUIObjects._noteListGMMail",
            "MapUIObjects._selectFriendList", "MapUIObjects._moreButton", "MapUIObjects._heartFBAskFriend",
            "MapUIObjects._inviteTabButton", "MapButton._currentLevel", "MapButton._currentParticle",
        };

        static Scenes()
        {
            Placeholders.IsPrefabField = f => f.DeclaringType == typeof(MainScript) || _prefabs.Contains(f.DeclaringType.Name + "." + f.Name);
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

        /// <summary>A blank child (a placeholder) under the parent.</summary>
        static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            Engine.MakePlaceholder(go);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The first n children of a placeholder, made when missing.</summary>
        static Transform[] Rows(Transform parent, int n) => Enumerable.Range(0, n).Select(parent.GetChild).ToArray();

        static void Intro()
        {
            Add<MainScript>("PreLoadPrefab");
            IntroUIObjects intro = Add<IntroUIObjects>("UILayer");
            Placeholders.Fill(intro);
            Hide(intro._logoImage2);
            Add<Intro>("Intro");
        }

        static void LoadScene()
        {
            LoadScene load = Add<LoadScene>("LoadScene");
            Placeholders.Fill(load);
            Hide(load._titleBase, load._titleJapan, load._titleChina);
            GameObject ui = Root("UILayer");
            LoadUIObject objects = ui.AddComponent<LoadUIObject>();
            Placeholders.Fill(objects);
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
    
        /// <summary>The stage road: an area a cell of its grid, each holding its 30 stage buttons named by stage number
        /// and, last, the area's lock overlay.</summary>
        const int Areas = 2, AreaHeight = 3000;

        static void MapScene()
        {
            var camera = Root("MainCamera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.orthographicSize = 682.6f;
            camera.transform.position = new Vector3(0, 0, -10);
            var touch = Root("EasyTouch").AddComponent<HedgehogTeam.EasyTouch.EasyTouch>();

            GameObject canvas = Root("MapCanvas");
            GameObject road = Child(canvas.transform, "MapRoad");
            var grid = road.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(768, AreaHeight);
            for (int area = 0; area < Areas; area++)
            {
                GameObject cell = Child(road.transform, "Area" + area);
                cell.transform.localPosition = new Vector3(0, area * AreaHeight, 0);
                GameObject stages = Child(cell.transform, "Stages");
                stages.AddComponent<MapImage>();
                for (int i = 0; i < 30; i++)
                {
                    GameObject button = Child(stages.transform, (area * 30 + i + 1).ToString());
                    button.transform.rectTransform().anchoredPosition = new Vector2(i % 2 == 0 ? -150 : 150, 150 + i * 90);
                    MapButton stage = button.AddComponent<MapButton>();
                    stage._stars = Enumerable.Range(0, 3).Select(n => Child(button.transform, "Star" + n)).ToArray();
                    Hide(stage._stars);
                }
                Child(Child(stages.transform, "Locks").transform, "Lock").AddComponent<Locker>();
            }

            GameObject ui = Child(canvas.transform, "UILayer");
            MapUIObjects objects = ui.AddComponent<MapUIObjects>();
            objects._mainCamera = camera;
            objects._easyTouch = touch;
            objects._gridMaps = grid;
            Placeholders.Fill(objects);
            objects._textHeartCount.text = "5";
            objects._textCoinCount.text = "0";
            for (int area = 0; area < Areas; area++)
            {
                Transform guide = Child(objects._gridGuideMap.transform, "Guide" + area).transform;
                for (int i = 0; i < 3; i++) Child(guide, "Section" + i);
            }
            Hide(objects._loadingImage, objects._panelGuideMap, objects._panelGuideBg, objects._promotionBtn, objects._mailDot,
                objects._inviteDot, objects._achiveDot, objects._panelLoading);
            // The start panel: popup (child 0) with the start items under its child 5, each with a hidden "equipped" mark.
            Transform popup = objects._panelStartObject.transform.GetChild(0);
            for (int i = 0; i < 3; i++) Child(Child(popup.GetChild(5), "Item" + i).transform, "Equipped").SetActive(false);
            // The settings panel: music, effects and Facebook switches at children 2 to 4 of its popup.
            Transform settings = objects._panelSettingObject.transform.GetChild(0);
            for (int type = 0; type < 3; type++)
            {
                var toggle = settings.GetChild(2 + type).gameObject.AddComponent<SettingButton>();
                toggle._type = type;
                toggle.GetComponent<Button>().onClick.AddPersistentListener(toggle, "OnSetSwitch");
            }
            // The shop panel's rows: hearts, coin packs, items (and their counts), gifts.
            Transform shop = objects._panelShopObject.transform.GetChild(0);
            Rows(shop.GetChild(6).GetChild(1), Define.SHOP_HEART_IDS.Count);
            Rows(shop.GetChild(7).GetChild(0).GetChild(0), Define.SHOP_COIN_IDS.Count);
            Rows(shop.GetChild(8).GetChild(0).GetChild(0), Define.SHOP_GAME_ITEM_IDS.Count);
            Rows(shop.GetChild(8).GetChild(1), Define.SHOP_GAME_ITEM_IDS.Count);
            Transform gifts = shop.GetChild(9).GetChild(2).GetChild(1);
            foreach (Transform row in Rows(gifts, Define.SHOP_GIFT_IDS.Count))
            {
                var gift = row.gameObject.AddComponent<GiftSelected>();
                row.GetComponent<Toggle>().group = gifts.GetComponent<ToggleGroup>();
                row.GetComponent<Toggle>().onValueChanged.AddPersistentListener(gift, "OnValueChange");
            }
            // A friend row of the gift panel and a row of the invite panel: a toggle that selects the friend.
            var friendRow = objects._selectFriendList.AddComponent<InviteData>();
            friendRow.GetComponent<Toggle>().onValueChanged.AddPersistentListener(friendRow, "OnValueChange");
            objects._inviteTabButton.AddComponent<InviteData>();
            objects._heartFBAskFriend.AddComponent<HeartFBAskFriend>();
            ui.AddComponent<MapUIEvent>();

            var scroll = Child(canvas.transform, "ScrollView").AddComponent<ScrollPanel>();
            scroll._scrollContent = road.transform.rectTransform();
            scroll._scrollOriginHeight = Areas * AreaHeight;
            Child(canvas.transform, "Car").AddComponent<CarObject>()._mapRoad = road.transform;
            Root("AdMob").AddComponent<AdMobScript>();
        }
    }
}
