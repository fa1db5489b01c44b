/*
 * Builds a stage when the game scene starts: Start wires input, audio and the item counters, then
 * runs initBlocks, which fills a 100-block pool, calls OpenFile to parse the selected stage's JSON
 * into StaticValues and lay tiles and blocks on the grid, and then places star markers and fades
 * in. OpenFile also centers the camera and fills the mission panel and goal popup for the first
 * mission kind found. State is shared through StaticValues and singleton UI objects. The order
 * matters: the pool is filled before OpenFile takes blocks from the block controller's list, and
 * the turn limit and score targets are shown only after OpenFile has read them.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;



public class GameController : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled lazily by Instance.
    /// </summary>
    private static GameController _instance;

    /// <summary>
    /// Positions in the stage's breakObsCount array whose flag is true, appended in ascending order
    /// by OpenFile; the mission display uses the first four to pick obstacle sprites and counts.
    /// </summary>
    public List<int> breakObsIndex = new List<int>();
    /// <summary>
    /// Positions in the stage's ingredientCount array with a count above zero, appended in
    /// ascending order by OpenFile for the delivery mission display.
    /// </summary>
    public List<int> deliveryIndex = new List<int>();
    /// <summary>
    /// Positions in the stage's fillBlockCount array with a count above zero; each position also
    /// selects one of the six block sprites in the fill-block mission display.
    /// </summary>
    public List<int> fillBlockIndex = new List<int>();
    public static GameController Instance
    {
        // Returns the cached component if there is one, otherwise searches for an existing
        // GameController, and as a last resort creates a GameObject named GameLayer carrying a new
        // one, so callers always get a non-null instance.
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(GameController)) as GameController;
                if (!_instance)
                {
                    _instance = new GameObject("GameLayer").AddComponent(typeof(GameController)) as GameController;
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        // Objects instantiated from here on, including the block pool, are created in the active
        // scene, so GameScene is made active first.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("GameScene"));
        // Touch input is attached to the game camera, and the map UI parent is hidden while
        // playing.
        MapUIEvent.Instance.AddEasyTouch(GameUIObjects.Instance._mainCamera);
        MapUIEvent.Instance.SetActiveParent(false);
        GameUIObjects.Instance._mainCamera.GetComponent<AudioListener>().enabled = true;

        // The item counters are filled after a 0.2 second delay; the callback runs when the
        // DOTween sequence reaches it.
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(0.2f);

        sequence.AppendCallback(() =>
        {
            for (int i = 0; i < StaticValues._gameItemCount; i++)
            {
                GameUIObjects.Instance._gameItemCount[i].text = StaticValues._user.gameItemCount[i].ToString();
                // An item the user has none of (count zero or below) shows a "+" in font size 45
                // instead of the number, e.g. count 0 shows "+", count 3 shows "3".
                if (StaticValues._user.gameItemCount[i] <= 0)
                {
                    GameUIObjects.Instance._gameItemCount[i].text = "+";
                    GameUIObjects.Instance._gameItemCount[i].fontSize = 45;
                }
            }
        });

        MainScript.Instance.SetMainResource();
     
        // initBlocks does all its work before its single yield, so the whole stage is built
        // synchronously inside this call.
        StartCoroutine(initBlocks());
    }

    /// <summary>
    /// Fills the block pool, loads the stage and prepares the HUD; everything runs before the one
    /// yield at the end.
    /// </summary>
    IEnumerator initBlocks()
    {
        StaticValues._isRunning = false;
        //여기서 100 개의 블록 풀 형성
        for (int i = 0; i < 100; i++)
        {
            // Each pooled block starts far off-screen at (10000, 10000) and is initialized before
            // joining the list; OpenFile later moves the blocks it uses onto grid cells.
            GameObject cloned = Instantiate(BlockController.Instance._blockImage, new Vector3(10000, 10000, 1), Quaternion.identity);
            cloned.gameObject.SetActive(true);
            cloned.GetComponent<BlockCover>().Init();
            cloned.GetComponent<BlockCover>()._block.Init();
            BlockController.Instance._blocks.Add(cloned.GetComponent<BlockCover>());
            cloned.transform.parent = BlockController.Instance.gameObject.transform;
        }
        if (!StaticValues._isRunning)
        {
            StaticValues._selectedItemNum = BlockType.None;

            GameUIObjects.Instance._stageText.text = StaticValues._selectedStageNum.ToString();
            // Thirty stages share one background: stages 1 to 30 give (0..29) / 30 = 0 and stage
            // 31 gives 30 / 30 = 1, so _gameBgs needs an entry for every world reached.
            int worldNum = (StaticValues._selectedStageNum - 1) / 30;
            GameUIObjects.Instance._gameBg.sprite = GameUIObjects.Instance._gameBgs[worldNum];
            // Zero-based map index, capped at the last map: with _maxMapIndex 150, stage 200 gives
            // 199, which is clamped to 149.
            int index = StaticValues._selectedStageNum - 1;
            if (index > StaticValues._maxMapIndex - 1)
            {
                index = StaticValues._maxMapIndex - 1;
            }
            // Parses the stage and places tiles and blocks; it comes after the pool loop because
            // each placed block is taken from the front of the block controller's list.
            OpenFile(string.Empty);

            // Resets the blocks left in the list after OpenFile removed the placed ones, then
            // starts play.
            for (int i = 0; i < GameUIObjects.Instance._blockController._blocks.Count; i++)
            {
                GameUIObjects.Instance._blockController._blocks[i].Reset();
            }
            GameUIObjects.Instance._blockController.StartGame();
            // Shows the turn limit that OpenFile has just read from limitTurn.
            GameUIEvent.Instance.OnSetMoveText(StaticValues._turnCountLimit);

            Vector2 parentSize = GameUIObjects.Instance._scoreBar.rectTransform().sizeDelta;
            // Star markers are placed along the score bar relative to 120% of the third target:
            // with targets 1000, 2000 and 3000 the scale is 3600, and on a 600-wide bar the stars
            // land at about 167, 333 and 500.
            float maxScore = StaticValues._makeScore3 + StaticValues._makeScore3 * 0.2f;
            int[] scores = new int[3] { StaticValues._makeScore, StaticValues._makeScore2, StaticValues._makeScore3 };
            for (int i = 0; i < 3; i++)
            {
                float score = scores[i] / maxScore;
                Vector2 pos = GameUIObjects.Instance._stars.GetChild(i).rectTransform().anchoredPosition;
                float posX = parentSize.x * score;
                // Keeps a marker at least 15 units from the bar's left edge when a target is tiny
                // or zero.
                if (posX < 15)
                {
                    posX = 15;
                }
                GameUIObjects.Instance._stars.GetChild(i).rectTransform().anchoredPosition = new Vector2(posX, pos.y);
            }

            // The intro popup depends on whether any start item flag is set; one true entry is
            // enough, so the loop stops there.
            bool isUsedStartItem = false;
            for (int i = 0; i < StaticValues._startItems.Length; i++)
            {
                //시작 아이템 사용
                if (StaticValues._startItems[i])
                {
                    isUsedStartItem = true;
                    break;
                }
            }
            // The fade panel covers the screen while the animation plays; its completion callback
            // hides the panel and only then opens either the start-item popup or the goal popup,
            // so neither appears before the fade ends.
            GameUIObjects.Instance._panelSceneFade.SetActive(true);
            GameUIObjects.Instance._panelSceneFade.GetComponent<AnimatorCallback>().Play("FadeInOunt2", () =>
            {
                GameUIObjects.Instance._panelSceneFade.SetActive(false);

                if (isUsedStartItem)
                {
                    //시작 아이템 사용
                    GameUIEvent.Instance.OnShowUseStartItem();
                }
                else
                {
                    GameUIEvent.Instance.OnShowGameGoal();
                }
            });
        }

        yield return null;
    }

    /// <summary>
    /// Loads the stage held in StaticValues._selectedStageData: copies settings and mission targets
    /// into StaticValues, lays every map's tiles and blocks onto the grid, centers the camera, and
    /// fills the mission UI for the first mission kind that applies.
    /// </summary>
    private void OpenFile(string data)
    {
        GameUIEvent.Instance.OnReset();

        // 아이템 슬롯 초기화
        StaticValues._selectedItemNum = BlockType.None;


        // The keys read here set the grid size (lineCount rows by childCount columns), the turn
        // limit and the three score targets.
        JSONNode mapNode = JSON.Parse(StaticValues._selectedStageData);
        StaticValues._mapCount = mapNode["mapCount"].AsInt;
        StaticValues._gameType = (GameType)mapNode["gameType"].AsInt; // 게임 종류
        StaticValues._turnCountLimit = mapNode["limitTurn"].AsInt; //사용제한 턴수
        StaticValues._makeScore = mapNode["needScore"].AsInt; //목표 점수
        StaticValues._makeScore2 = mapNode["needScore2"].AsInt; //목표 점수
        StaticValues._makeScore3 = mapNode["needScore3"].AsInt; //목표 점수
        StaticValues._blockCount = mapNode["blockCount"].AsInt;  //블록 갯수 7x7
        StaticValues._blockLineCount = mapNode["lineCount"].AsInt;
        StaticValues._tileChildCount = mapNode["childCount"].AsInt;
        if (StaticValues._makeScore > 0)
        {
            StaticValues._isScore = true; //점수 있음
        }
        //미션 읽기
        for (int i = 0; i < mapNode["breakObsCount"].AsArray.Count; i++)
        {
            StaticValues._saveBreakObsCount[i] = mapNode["breakObsCount"][i].AsBool; //장애물 갯수
            if (StaticValues._saveBreakObsCount[i])
            {
                StaticValues._isBreakObs = true; // 장애물 있음
                breakObsIndex.Add(i);
            }
        }

        for (int i = 0; i < mapNode["ingredientCount"].AsArray.Count; i++)
        {
            StaticValues._ingredientCount[i] = mapNode["ingredientCount"][i].AsInt; //딜리버리 갯수
            // Both the target and the progress counter start at the stage's count for each
            // ingredient.
            StaticValues._madeIngredientCount[i] = mapNode["ingredientCount"][i].AsInt; //딜리버리 갯수
            if (StaticValues._ingredientCount[i] > 0)
            {
                StaticValues._isDelivery = true; //딜리버리 미션 있음
                deliveryIndex.Add(i);
            }
        }

        for (int i = 0; i < mapNode["fillBlockCount"].AsArray.Count; i++)
        {
            StaticValues._fillBlockCount[i] = mapNode["fillBlockCount"][i].AsInt; //fillblock 갯수
            if (StaticValues._fillBlockCount[i] > 0)
            {
                StaticValues._isFillBlock = true; //fillblock 미션 있음
                fillBlockIndex.Add(i);
            }
        }

        // 기존 티일 제거
        for (int i = 0; i < GameUIObjects.Instance._blockController._blockTiles._tiles.Count; i++)
        {
            GameUIObjects.Instance._blockController._blockTiles._tiles[i].GetComponent<Tile>().Remove();

        }
        // _blockCount serves as both the running index into the tile pool and the cell number; it
        // restarts at 0 and grows by one per cell across all maps, so the pool needs mapCount ×
        // lineCount × childCount tiles.
        GameUIObjects.Instance._blockController._blockCount = 0;
        int snowCount = 0;
        for (int i = 0; i < StaticValues._mapCount; i++)
        {
            StaticValues._tiles = new Tile[StaticValues._blockLineCount][]; //맵 배치
            for (int y = 0; y < StaticValues._blockLineCount; y++)
            {
                StaticValues._tiles[y] = new Tile[StaticValues._tileChildCount];
                for (int x = 0; x < StaticValues._tileChildCount; x++)
                {
                    int tileNumber = 0;
                    // tileNumber alternates by row and column: row 0 gives 1 + x % 2 (1, 2, 1,
                    // ...) and row 1 gives 0 + x % 2 (0, 1, 0, ...), so horizontally and
                    // vertically adjacent cells never share a value.
                    if (y % 2 == 0)
                    {
                        tileNumber = 1;
                    }

                    // Cells sit one unit apart, with x as the column and y as the row; tiles are
                    // placed at z 0.5 and blocks at z 0.
                    GameUIObjects.Instance._blockController._blockTiles._tiles[GameUIObjects.Instance._blockController._blockCount].position = new Vector3(x, y, 0.5f);
                    Tile tile = GameUIObjects.Instance._blockController._blockTiles._tiles[GameUIObjects.Instance._blockController._blockCount].GetComponent<Tile>();
                    tile._tileNumber = x % 2 + tileNumber;
                    tile._blockNumber = GameUIObjects.Instance._blockController._blockCount;

                    // Each cell is a JSON array: index 1 is the visibility flag, 2 the tile type,
                    // 3 the warp number, 4 the shield count, 5 the empty flag, and 6 the block
                    // type or "n".
                    if (mapNode["m" + i]["m"][y][x][1].AsInt == 1)
                    {
                        tile._isVisible = true; //타일 보이기
                    }
                    else
                    {
                        tile._isVisible = false; //타일 보이지 않기
                    }
                    tile.GetComponent<SpriteRenderer>().enabled = tile._isVisible; //실제 타일 보이기
                    tile._shieldCount = mapNode["m" + i]["m"][y][x][4].AsInt; //타일 쉴드있는지 유무
                    // Shield counts of every cell across all maps are summed into snowCount, which
                    // drives the snow mission when no earlier mission kind applies.
                    if (tile._shieldCount > 0)
                    {
                        snowCount += tile._shieldCount;
                    }

                    tile._tileType = (TileType)mapNode["m" + i]["m"][y][x][2].AsInt; //타일 장애물 종류
                    tile._warpNum = mapNode["m" + i]["m"][y][x][3].AsInt; //타일 워프버튼 번호
                    // Warp tiles are appended to the shared entrance and exit lists in row-major
                    // scan order.
                    if (tile._tileType == TileType.Warp1)
                    {
                        StaticValues._warpTile1.Add(tile); //워프 입구 넣기
                    }
                    if (tile._tileType == TileType.Warp2)
                    {
                        StaticValues._warpTile2.Add(tile); //워프 출구 넣기
                    }
                    if (mapNode["m" + i]["m"][y][x][5].AsInt == 1)
                    {
                        tile._isEmpty = true; //타일 비우기
                    }
                    else
                    {
                        tile._isEmpty = false;
                    }
                    // Reset runs only after every field of the tile has been set from the cell.
                    tile.Reset();

                    GameUIObjects.Instance._blockController._blockCount++;
                    StaticValues._tiles[y][x] = tile;


                    // The string "n" means the cell has no block; any other value is read as a
                    // BlockType number.
                    if (mapNode["m" + i]["m"][y][x][6].Value.CompareTo("n") != 0) //블록이 있으면?
                    {
                        BlockType blockType = (BlockType)mapNode["m" + i]["m"][y][x][6].AsInt;
                        // Whatever the type, the front block of the list is bound to the tile,
                        // typed, numbered, shown on the cell and initialized, then moved from the
                        // list to _tempBlocks; a stage must have no more block cells than there
                        // are blocks in the list, since indexing an empty list throws
                        // ArgumentOutOfRangeException.
                        switch (blockType)
                        {
                            case BlockType.None:
                            case BlockType.ItemWLine:
                            case BlockType.ItemHLine:
                            case BlockType.ItemHammer:
                                tile._block = GameUIObjects.Instance._blockController._blocks[0]; //블록 참조넘기기
                                tile._block._block._blockType = (BlockType)mapNode["m" + i]["m"][y][x][6].AsInt; //블록 타입
                                tile._block.tempblockNumber = tile._blockNumber;
                                tile._block._gameObject.SetActive(true);
                                tile._block._transform.position = new Vector3(x, y, 0);
                                tile._block.Init();
                                tile._block._block.Init();
                                GameUIObjects.Instance._blockController._blocks.RemoveAt(0);
                                StaticValues._tempBlocks.Add(tile._block);
                                break;
                            default:
                                tile._block = GameUIObjects.Instance._blockController._blocks[0]; //블록 참조넘기기
                                tile._block._block._blockType = (BlockType)mapNode["m" + i]["m"][y][x][6].AsInt; //블록 타입
                                tile._block.tempblockNumber = tile._blockNumber;
                                tile._block._gameObject.SetActive(true);
                                tile._block._transform.position = new Vector3(x, y, 0);
                                tile._block.Init();
                                tile._block._block.Init();
                                GameUIObjects.Instance._blockController._blocks.RemoveAt(0);
                                StaticValues._tempBlocks.Add(tile._block);
                                break;
                        }

                    }
                    else
                    {
                        StaticValues._selectedItemNum = BlockType.None;
                    }
                }
            }

            //구출 미션 체크
            if (StaticValues._rescueCount[0] > 0)
            {
                StaticValues._isRescue = true;
            }
            // CheckBorder runs in a separate pass after every cell of this map has been filled in.
            for (int y = 0; y < StaticValues._blockLineCount; y++)
            {

                for (int x = 0; x < StaticValues._tileChildCount; x++)
                {
                    StaticValues._tiles[y][x].CheckBorder();
                }
            }

            // The size shrinks by 0.9 per column below nine and stops at 7.1: 9 columns give 8.1,
            // 8 give 7.2, and 7 give 6.3, which is clamped to 7.1.
            float size = 8.1f - (9 - StaticValues._tileChildCount - 0.1f * (9 - StaticValues._tileChildCount));
            if(size < 7.1f)
            {
                size = 7.1f;
            }
            // Centers the camera on the grid: 9 columns give x = 9 − 5 = 4, the middle of 0..8,
            // and 7 give 7 − 4 = 3; rows use 4.4 instead, so 9 rows give y = 4.6 and 7 give 3.6,
            // 0.6 above the middle row.
            float temp = StaticValues._tileChildCount - (5 - (9 - StaticValues._tileChildCount) / 2f);
            float temp2 = StaticValues._blockLineCount - (4.4f - (9 - StaticValues._blockLineCount) / 2f);
            // A zero-duration DOTween move places the camera there without a visible pan.
            GameUIObjects.Instance._blockController._mainCamera.transform.DOMove(new Vector3(temp, temp2, GameUIObjects.Instance._blockController._mainCamera.transform.position.z), 0f, false);
      
            // The goal popup's second child holds layouts 0 to 4 (0 for a score goal, 1 to 4 for
            // that many icons) plus the description text at child 5; all layouts are hidden first
            // so only the chosen one shows.
            Transform goalParent = GameUIObjects.Instance._popupGoal.GetChild(1);
            for (int k = 0; k < 5; k++)
            {
                goalParent.GetChild(k).gameObject.SetActive(false);
            }

            // Only one mission kind is shown, in this priority: obstacles, fill blocks, delivery,
            // rescue, snow, and finally score; mission panel child N holds the layout for N icons.
            Transform missionParent = GameUIObjects.Instance._missionBg;
            if (StaticValues._isBreakObs == true)
            {
                // The mission background child is chosen by the full count, but at most 4 icons
                // are filled, on the goal layout for that many.
                missionParent.GetChild(breakObsIndex.Count).gameObject.SetActive(true);
                Transform tempMissionParent = missionParent.GetChild(breakObsIndex.Count);
                // The sprite order follows positions in breakObsCount, so breakObsIndex values up
                // to 7 pick from these eight sprites.
                Sprite[] sprs = new Sprite[] { MainResources._boxs[0], MainResources._chain, MainResources._cloud, MainResources._lavas[0], MainResources._ices[2], MainResources._poisons[2], MainResources._mboxs[4], MainResources._bubbles[0] };
                int loopmax = breakObsIndex.Count;
                if (breakObsIndex.Count > 4)
                {
                    loopmax = 4;
                }
                goalParent.GetChild(loopmax).gameObject.SetActive(true);

                for (int k = 0; k < loopmax; k++)
                {
                    tempMissionParent.GetChild(k).GetComponent<Image>().sprite = sprs[breakObsIndex[k]];
                    tempMissionParent.GetChild(k).GetChild(0).GetComponent<Text>().text = StaticValues._breakObsCount[breakObsIndex[k]].ToString();

                    goalParent.GetChild(loopmax).GetChild(k).GetComponent<Image>().sprite = sprs[breakObsIndex[k]];
                }
                // Both the description and its font come from the current I2 localization
                // language.
                goalParent.GetChild(5).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mission_Descript1");
                goalParent.GetChild(5).GetComponent<Text>().font = I2.Loc.LocalizationManager.FindAsset(I2.Loc.LocalizationManager.GetTermTranslation("FONT")) as Font;

            }
            else if (StaticValues._isFillBlock == true)
            {
                // Uses the same scheme as the obstacle branch: the panel layout is chosen by the
                // full count, at most four icons are filled, and each sprite is picked by
                // fill-block position from the six block sprites.
                missionParent.GetChild(fillBlockIndex.Count).gameObject.SetActive(true);
                Transform tempMissionParent = missionParent.GetChild(fillBlockIndex.Count);
                Sprite[] sprs = new Sprite[] { MainResources._block1, MainResources._block2, MainResources._block3, MainResources._block4, MainResources._block5, MainResources._block6 };
                int loopmax = fillBlockIndex.Count;
                if (fillBlockIndex.Count > 4)
                {
                    loopmax = 4;
                }
                goalParent.GetChild(loopmax).gameObject.SetActive(true);

                for (int k = 0; k < loopmax; k++)
                {
                    tempMissionParent.GetChild(k).GetComponent<Image>().sprite = sprs[fillBlockIndex[k]];
                    tempMissionParent.GetChild(k).GetChild(0).GetComponent<Text>().text = StaticValues._fillBlockCount[fillBlockIndex[k]].ToString();

                    goalParent.GetChild(loopmax).GetChild(k).GetComponent<Image>().sprite = sprs[fillBlockIndex[k]];
                }
                goalParent.GetChild(5).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mission_Descript2");
                goalParent.GetChild(5).GetComponent<Text>().font = I2.Loc.LocalizationManager.FindAsset(I2.Loc.LocalizationManager.GetTermTranslation("FONT")) as Font;
            }
            else if (StaticValues._isDelivery == true)
            {
                // Delivery icons come straight from MainResources._ingredient by ingredient
                // position, with the stage's count shown for each ingredient.
                missionParent.GetChild(deliveryIndex.Count).gameObject.SetActive(true);
                Transform tempMissionParent = missionParent.GetChild(deliveryIndex.Count);
                int loopmax = deliveryIndex.Count;
                if (deliveryIndex.Count > 4)
                {
                    loopmax = 4;
                }
                goalParent.GetChild(loopmax).gameObject.SetActive(true);

                for (int k = 0; k < loopmax; k++)
                {
                    tempMissionParent.GetChild(k).GetComponent<Image>().sprite = MainResources._ingredient[deliveryIndex[k]];
                    tempMissionParent.GetChild(k).GetChild(0).GetComponent<Text>().text = StaticValues._ingredientCount[deliveryIndex[k]].ToString();

                    goalParent.GetChild(loopmax).GetChild(k).GetComponent<Image>().sprite = MainResources._ingredient[deliveryIndex[k]];
                }
                goalParent.GetChild(5).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mission_Descript3");
                goalParent.GetChild(5).GetComponent<Text>().font = I2.Loc.LocalizationManager.FindAsset(I2.Loc.LocalizationManager.GetTermTranslation("FONT")) as Font;

            }
            else if (StaticValues._isRescue == true)
            {
                // Rescue and snow missions each use the one-icon layout, with the count shown
                // under that single icon.
                goalParent.GetChild(1).gameObject.SetActive(true);
                goalParent.GetChild(1).GetChild(0).GetComponent<Image>().sprite = MainResources._alienMission;
                goalParent.GetChild(5).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mission_Descript4");
                goalParent.GetChild(5).GetComponent<Text>().font = I2.Loc.LocalizationManager.FindAsset(I2.Loc.LocalizationManager.GetTermTranslation("FONT")) as Font;

                missionParent.GetChild(1).gameObject.SetActive(true);
                missionParent.GetChild(1).GetChild(0).GetComponent<Image>().sprite = MainResources._alienMission;
                missionParent.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = StaticValues._rescueCount[0].ToString();
            }
            else if(snowCount > 0)
            {
                goalParent.GetChild(1).gameObject.SetActive(true);
                goalParent.GetChild(1).GetChild(0).GetComponent<Image>().sprite = MainResources._tileSnow1;
                goalParent.GetChild(5).GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("UI_Mission_Descript5");
                goalParent.GetChild(5).GetComponent<Text>().font = I2.Loc.LocalizationManager.FindAsset(I2.Loc.LocalizationManager.GetTermTranslation("FONT")) as Font;
                missionParent.GetChild(1).gameObject.SetActive(true);
                missionParent.GetChild(1).GetChild(0).GetComponent<Image>().sprite = MainResources._tileSnow1;
                missionParent.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = snowCount.ToString();
            }
            else
            {
                // The score fallback uses layout 0 and English text that is not localized; the
                // panel shows the target with group separators through the N0 format, e.g. 12000
                // as 12,000 in an English culture.
                goalParent.GetChild(0).gameObject.SetActive(true);
                goalParent.GetChild(5).GetComponent<Text>().text = "Make " + StaticValues._makeScore.ToString() + " Scores!";
                missionParent.GetChild(0).gameObject.SetActive(true);
                missionParent.GetChild(0).GetChild(0).GetComponent<Text>().text = StaticValues._makeScore.ToString("N0");
            }
        }

    }
}
