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
            ["GameScene"] = GameScene,
            ["PuzzleScene"] = PuzzleScene,
            ["CouponTool"] = CouponTool,
            ["Prototype"] = Prototype,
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
            "GameUIObjects._panelSuccessObject", "GameUIObjects._panelGameOverObject", "GameUIObjects._panelExtraMoveObject",
            "GameUIObjects._panelTryAgainObject", "GameUIObjects._panelEmptyHeartObject", "GameUIObjects._panelPauseObject",
            "GameUIObjects._panelRankChangeObject", "GameUIObjects._panelSelectItemObject", "GameUIObjects._panelBuyItemsObject",
            "GameUIObjects._panelBuyCoinsObject", "GameUIObjects._panelX2BonusObject", "GameUIObjects._startItemImage",
            "GameUIObjects._lastStarImage", "GameUIObjects._fbRankList", "BlockController._bigStar", "BlockController._bigTwoStar",
            "BlockController._lastStarImage", "BlockController._starLight", "Tile._goalDownObject",
        };

        /// <summary>Fields the scene leaves empty: the code fills them itself when it needs them.</summary>
        static readonly HashSet<string> _unset = new HashSet<string>
        {
            "BlockCover._transform", "BlockCover._gameObject", "BlockController._popupController",
            "MapUIObjects._heartFBPlayers", "MapUIObjects._heartFBRequests",
        };

        static Scenes()
        {
            Placeholders.IsPrefabField = f => f.DeclaringType == typeof(MainScript) || _prefabs.Contains(f.DeclaringType.Name + "." + f.Name);
            Placeholders.IsUnsetField = f => _unset.Contains(f.DeclaringType.Name + "." + f.Name);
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

        /// <summary>These children's toggles, as one toggle group on their parent.</summary>
        static void Tabs(Transform parent, params int[] children)
        {
            var group = parent.gameObject.AddComponent<ToggleGroup>();
            foreach (int i in children) parent.GetChild(i).GetComponent<Toggle>().group = group;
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
            Add<MainScript>("PreLoadPrefab");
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
            // A friend row of the heart panel: its toggle picks the friend.
            objects._heartFBAskFriend.AddComponent<HeartFBAskFriend>();
            objects._heartFBAskFriend.AddComponent<Toggle>();
            // Tabs are toggle groups: the heart panel's tabs (send, ask) and sub-tabs, the mailbox's tabs.
            Transform heartFB = objects._panelHeartObject.transform.GetChild(0).GetChild(2);
            Tabs(heartFB.GetChild(0), 0, 1);
            Tabs(heartFB, 2, 3, 4);
            Tabs(objects._panelMailObject.transform.GetChild(0).GetChild(2).GetChild(0), 0, 1);
            // The coupon panel's code field (child 3 of its popup).
            objects._panelEventCoupon.transform.GetChild(0).GetChild(3).gameObject.AddComponent<InputField>();
            MapUIEvent events = ui.AddComponent<MapUIEvent>();
            // The promotion list: the promotion button opens its panel, the panel's close button shuts it.
            PromotionList promotions = ui.AddComponent<PromotionList>();
            promotions.m_panel = objects._panelPromotion.transform;
            Placeholders.Fill(promotions);
            Hide(objects._panelPromotion);
            Wire(objects._promotionBtn, () => events.OnShowPanelPromotionList(objects._panelPromotion));
            Wire(Child(promotions.m_panel, "Close"), () => events.OnClosePanelPromotionList(objects._panelPromotion));

            var scroll = Child(canvas.transform, "ScrollView").AddComponent<ScrollPanel>();
            scroll._scrollContent = road.transform.rectTransform();
            scroll._scrollOriginHeight = Areas * AreaHeight;
            Child(canvas.transform, "Car").AddComponent<CarObject>()._mapRoad = road.transform;
            Root("AdMob").AddComponent<AdMobScript>();
        }

        /// <summary>The board: the largest stage has this many cells, times its maps.</summary>
        const int TilePool = 100;
        /// <summary>The editor's board: its maps, rows and columns fields take one digit each.</summary>
        const int EditorTilePool = 9 * 9 * 9;

        /// <summary>The block prefab: a cover (BlockCover, a collider, tag Block) holding the piece (Block) with its face.</summary>
        static GameObject BlockPrefab()
        {
            GameObject cover = Engine.Asset("Block");
            cover.tag = "Block";
            cover.AddComponent<BoxCollider>();
            GameObject piece = Child(cover.transform, "Piece");
            Block block = piece.AddComponent<Block>();
            block._spriteRenderer = piece.AddComponent<SpriteRenderer>();
            block._face = Child(piece.transform, "Face").AddComponent<SpriteRenderer>();
            GameObject animator = Child(piece.transform, "FaceAnimation");
            animator.AddComponent<SpriteRenderer>();
            block._animator = animator.AddComponent<Animator>();
            cover.AddComponent<BlockCover>()._block = block;
            return cover;
        }

        static Camera BoardCamera()
        {
            var camera = Root("GameCamera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.orthographicSize = 6f;
            camera.transform.position = new Vector3(3, 3, -10);
            camera.gameObject.AddComponent<AudioListener>();
            return camera;
        }

        /// <summary>The board: the block controller (in the game or the editor) with its pool of tiles.</summary>
        static BlockController Board(Camera camera, bool editor, int tilePool = TilePool)
        {
            GameObject blocks = Root("Blocks");
            // The tiles list themselves (BlockTiles.Start) before the editor's controller builds its board from them.
            GameObject tiles = Child(blocks.transform, "Tiles");
            BlockTiles blockTiles = tiles.AddComponent<BlockTiles>();
            GameObject goal = Engine.Asset("GoalDown");
            for (int i = 0; i < tilePool; i++)
            {
                // A tile is not a placeholder: the code looks for its children by name to know what it holds.
                var tile = new GameObject("Tile" + i);
                tile.transform.SetParent(tiles.transform, false);
                tile.transform.position = new Vector3(1000, 1000, 0.5f);
                tile.AddComponent<SpriteRenderer>();
                tile.AddComponent<BoxCollider>();
                Tile t = tile.AddComponent<Tile>();
                t._tileImage = Child(tile.transform, "TileImage").transform;
                t._tileImage.gameObject.AddComponent<Animator>();
                t._tileSubImage = Child(tile.transform, "TileSubImage").transform;
                t._addTile = Child(tile.transform, "AddTile").transform;
                t._tileWing = Child(tile.transform, "Wing").AddComponent<SpriteRenderer>();
                t._frameParticle = Child(tile.transform, "FrameParticle").AddComponent<SpriteRenderer>();
                t._blockParticle = Child(tile.transform, "BlockParticle").AddComponent<SpriteRenderer>();
                t._goalDownObject = goal;
                var border = new GameObject("Border");
                border.transform.SetParent(tile.transform, false);
                t._border = border.transform;
                t._bubbles = Enumerable.Range(1, 7).Select(n => new Material { name = "Bubble" + n }).ToArray();
                // Two web slots, left empty: the tile makes its web images when it needs them.
                t._webImages = new List<Transform> { null, null };
            }

            BlockController controller = blocks.AddComponent<BlockController>();
            controller._isMapEditor = editor;
            controller._mainCamera = camera;
            controller._blockImage = BlockPrefab();
            controller._blockTiles = blockTiles;
            return controller;
        }

        static void GameScene()
        {
            Add<MainScript>("PreLoadPrefab");
            Camera camera = BoardCamera();
            BlockController controller = Board(camera, false);

            GameObject ui = Root("UILayer");
            GameUIObjects objects = ui.AddComponent<GameUIObjects>();
            objects._mainCamera = camera;
            objects._gameMainCamera = camera;
            objects._blockController = controller;
            Placeholders.Fill(objects);
            objects._scoreText.text = "0";
            Rows(objects._stars, 3);
            Hide(objects._loadingImage, objects._panelGoal, objects._panelShuffling, objects._itemDescriptBg, objects._panelSceneFade,
                objects._more5Move.gameObject, objects._panelBonusTime);
            // The in-game coin shop's rows, one a coin pack.
            Rows(objects._panelBuyCoinsObject.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0), Define.SHOP_COIN_IDS.Count);
            // The goal layouts (0 to 4 icons) start hidden; the stage shows its own.
            for (int i = 0; i < 5; i++)
            {
                Rows(objects._missionBg.GetChild(i), 4);
                objects._missionBg.GetChild(i).gameObject.SetActive(false);
            }
            ui.AddComponent<GameUIEvent>();
            ui.AddComponent<InGameItemShop>();
            Root("Sounds").AddComponent<SoundResource>();
            Root("GameLayer").AddComponent<GameController>();
        }

        /// <summary>An input field under the parent whose edits reach the editor's handler, as the scene wires them.</summary>
        static InputField Field(Transform parent, string name, Action<InputField> handler)
        {
            var field = Child(parent, name).AddComponent<InputField>();
            field.textComponent = Child(field.transform, "Text").AddComponent<Text>();
            if (handler != null) field.onValueChanged.AddListener(_ => handler(field));
            return field;
        }

        /// <summary>The level editor: the board in editor mode and UIScript's panels, found by child position.</summary>
        static void PuzzleScene()
        {
            MainScript main = Add<MainScript>("PreLoadPrefab");
            Camera camera = BoardCamera();
            BlockController controller = Board(camera, true, EditorTilePool);
            var popup = Root("Popup").AddComponent<PopupController>();
            popup._text = Child(popup.transform, "Text").AddComponent<Text>();
            Wire(Child(popup.transform, "Close"), popup.CloseEvent);
            popup.gameObject.SetActive(false);
            controller._popupController = popup;
            Root("Sounds").AddComponent<SoundResource>();

            GameObject ui = Root("UILayer");
            UIScript editor = ui.AddComponent<UIScript>();
            editor._mainScript = main;
            editor._blockController = controller;
            // Panels 0 to 5: the goal panels, named as the game-type toggles that show them; 6: the board's fields; 7: the game types.
            string[] types = { "Score", "Delivery", "BreakObs", "FillBlock", "Rescue", "MoveRoom" };
            editor._panels = types.Concat(new[] { "Board", "GameType" }).Select(n => Child(ui.transform, n).AddComponent<Image>()).ToList();
            Transform score = editor._panels[0].transform;
            Rows(score, 3);
            Field(score, "Score1", editor.OnChangeScore);
            Field(score, "Score2", editor.OnChangeScore2);
            Field(score, "Score3", editor.OnChangeScore3);
            for (int i = 0; i < StaticValues._ingredientCount.Length; i++) Field(editor._panels[1].transform, "Ingredient" + i, editor.OnChangeIngredientField);
            string[] obstacles = { "Box", "Chain", "Cloud", "Lava", "Ice", "Poison", "Crystal", "Bubble" };
            foreach (string name in obstacles)
            {
                var toggle = Child(editor._panels[2].transform, name).AddComponent<Toggle>();
                Rows(toggle.transform, 2)[1].gameObject.AddComponent<Text>();
                toggle.onValueChanged.AddListener(_ => editor.OnToggleBreakCondition(toggle));
            }
            for (int i = 0; i < StaticValues._fillBlockCount.Length; i++) Field(editor._panels[3].transform, "Fill" + i, editor.OnChangeFillBlockField);
            Rows(editor._panels[4].transform, 1)[0].gameObject.AddComponent<Text>();
            Transform board = editor._panels[6].transform;
            Field(board, "Rows", editor.OnChangeBlockVCount).characterLimit = 1;
            Field(board, "Columns", editor.OnChangeBlockHCount).characterLimit = 1;
            Field(board, "Colours", editor.OnChangeBlockCountField).characterLimit = 1;
            Field(board, "Maps", editor.OnChangeMapCountField).characterLimit = 1;
            var group = editor._panels[7].gameObject.AddComponent<ToggleGroup>();
            foreach (string name in types)
            {
                var toggle = Child(group.transform, name).AddComponent<Toggle>();
                toggle.group = group;
                toggle.onValueChanged.AddListener(_ => editor.OnChangeGameType(group));
            }
            editor._limitTurnCountField = Field(ui.transform, "LimitTurn", editor.OnChangeLimitTurn);
            UnityAction[] blockBrushes = { editor.OnSelectedBlock1, editor.OnSelectedBlock2, editor.OnSelectedBlock3, editor.OnSelectedBlock4, editor.OnSelectedBlock5, editor.OnSelectedBlock6 };
            editor._buttonList = blockBrushes.Select((brush, i) => { GameObject b = Child(ui.transform, "Block" + (i + 1)); Wire(b, brush); return b.GetComponent<Button>(); }).ToList();

            // Save: the name field's text is the name saved under. Load: the list window (the scroll view's grandparent).
            editor._savePopup = Child(ui.transform, "SavePopup");
            editor._mapName = Field(editor._savePopup.transform, "MapName", null);
            editor._mapName.textComponent.name = "MapNameText";
            editor._savePopup.SetActive(false);
            GameObject list = Child(ui.transform, "MapList");
            editor._scrollView = Child(Child(list.transform, "Viewport").transform, "ScrollView").AddComponent<ScrollViewScript>();
            editor._scrollView._contentPanel = Child(editor._scrollView.transform, "Content").transform.rectTransform();
            GameObject row = Engine.Asset("MapRow");
            var rowScript = row.AddComponent<ScrollListScript>();
            rowScript._button = Child(row.transform, "Button").AddComponent<Button>();
            rowScript._mapId = Child(row.transform, "Id").AddComponent<Text>();
            rowScript._mapName = Child(row.transform, "Name").AddComponent<Text>();
            editor._scrollView._scrollList = row;
            list.SetActive(false);

            // The side panels start closed, their arrows saying which way they open.
            Placeholders.Fill(editor);
            Rows(editor._leftArrow, 1)[0].gameObject.AddComponent<Text>().text = ">";
            Rows(editor._rightArrow, 1)[0].gameObject.AddComponent<Text>().text = "<";
            Hide(editor._leftPanel, editor._rightPanel, editor._loadingPanel.transform);
        }

        /// <summary>The coupon tool (no scene name in the code holds it): its fields, typed into, and its three requests.</summary>
        static void CouponTool()
        {
            GameObject tool = Root("Tool");
            ToolObject fields = tool.AddComponent<ToolObject>();
            Placeholders.Fill(fields);
            foreach (InputField field in tool.GetComponentsInChildren<InputField>())
                field.textComponent = Child(field.transform, "Text").AddComponent<Text>();
            Hide(fields.m_indicator);
            tool.AddComponent<ToolEvent>().m_objects = fields;
        }

        /// <summary>The prototype board (no scene name in the code holds it): an editor-style board that makes its own tiles
        /// and block pool, without the game screen's UI, and its mission and fail panels.</summary>
        static void Prototype()
        {
            MainScript main = Add<MainScript>("PreLoadPrefab");
            BlockController controller = Board(BoardCamera(), true);
            Root("Sounds").AddComponent<SoundResource>();
            GameObject ui = Root("UILayer");
            Game game = ui.AddComponent<Game>();
            game.mainScript = main;
            game._blockController = controller;
            Placeholders.Fill(game);
            foreach (GameObject panel in new[] { game.missionInfoPanel, game.missionFailPanel })
            {
                Child(panel.transform, "Image - Background");
                panel.SetActive(false);
            }
        }
    }
}
