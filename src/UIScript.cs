/*
 * Drives the editor and test UI of a tile-matching board. UI events write settings into the shared
 * static StaticValues, and BlockController rebuilds or runs the board from them. Update copies
 * live counters from StaticValues back into the goal panels each frame, while the Selected methods
 * choose which BlockType the next board click places. OnSaveMap turns the grid in
 * StaticValues._tiles and the goal settings into JSON for Static.Instance; OpenFile fetches a map
 * list, and the chosen entry flows through OpenFileFromServer, which first calls OnReset and then
 * refills settings, panels, tiles and pooled blocks. Blocks taken from _blockController._blocks
 * during a load are parked in StaticValues._tempBlocks until OnReset returns them, so those two
 * calls work as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour whose public methods are bound to UI events; apart from a few references and the
/// fade value it keeps no state of its own and reads and writes StaticValues instead.
/// </summary>
public class UIScript : MonoBehaviour
{
    /// <summary>
    /// Panels addressed by index. From the code: 0 holds score fields at children 3 to 5, 1 holds
    /// sixteen ingredient fields, 2 holds eight obstacle toggles, 3 holds six fill-block fields, 4
    /// holds a rescue label, 6 holds the line, child and block count fields, and 7 holds the
    /// game-type ToggleGroup. Indexes 0 to 5 are the panels OnChangeGameType shows or hides by
    /// name, so the inspector order must match these uses.
    /// </summary>
    public List<Image> _panels = new List<Image>();
    /// <summary>
    /// List filled when maps are loaded; its grandparent object is the popup that OpenFile shows
    /// and CloseMapList hides.
    /// </summary>
    public ScrollViewScript _scrollView;
    public MainScript _mainScript;
    /// <summary>
    /// Owns the tiles and the pool of blocks, and starts, shuffles and clears the board for this
    /// script.
    /// </summary>
    public BlockController _blockController;
    /// <summary>
    /// Block palette buttons; only the first StaticValues._blockCount of them stay active, so the
    /// list must hold at least that many entries.
    /// </summary>
    public List<Button> _buttonList = new List<Button>();
    /// <summary>
    /// Label for the current placement choice; only the editor-side Selected methods update it, not
    /// the item buttons or the helper buttons that take a number.
    /// </summary>
    public Text _selectedText;
    public Text _moveCountText;
    public Text _loadMapNameText;
    /// <summary>
    /// Filled with the map's name when an entry is picked from the loaded list.
    /// </summary>
    public InputField _mapName;
    public GameObject _savePopup;
    /// <summary>
    /// Overlay shown while a save or a list fetch is pending.
    /// </summary>
    public GameObject _loadingPanel;
    /// <summary>
    /// Turn limit field, refilled from StaticValues._turnCountLimit on reset and on load.
    /// </summary>
    public InputField _limitTurnCountField;
    /// <summary>
    /// Shows the active game mode chosen in OnChangeGameType.
    /// </summary>
    public Text _logText;
    public Text _currentScore;
    /// <summary>
    /// Set to 1 and then lowered toward 0 by FadeAlpha after each map load.
    /// </summary>
    private float alpha = 1.0f;
    public float _originScale;
    /// <summary>
    /// Side panels slid in and out by MoveLeftBtn and MoveRightBtn.
    /// </summary>
    public RectTransform _leftPanel, _rightPanel;
    /// <summary>
    /// Arrow buttons; the text of each arrow's first child holds the open or closed state of its
    /// panel.
    /// </summary>
    public RectTransform _leftArrow, _rightArrow;


    /// <summary>
    /// Prepares the main resources and starts a fresh UserData in StaticValues during Awake, so
    /// objects whose Start runs afterwards already find a user object.
    /// </summary>
    void Awake()
    {
        MainScript.Instance.SetMainResource();
        StaticValues._user = new UserData();
    }

    /// <summary>
    /// Refreshes the HUD every frame. Each goal panel is written only while it is active. The
    /// fill-block and ingredient fields are overwritten only while the game runs, so during editing
    /// their text stays what the designer typed.
    /// </summary>
    void Update()
    {
        _moveCountText.text = "Turn Count : " + StaticValues._moveTurn;
        _currentScore.text = "Score : " + StaticValues._currentScore;

        if(_panels[3].gameObject.activeSelf)
        {
            if(StaticValues._isRunning)
            {
                // Six fill-block counters. A negative count is clamped to 0 in StaticValues
                // itself, not just in the text, so later reads also see 0.
                for (int i = 0; i < 6; i++)
                {                    
                    if(StaticValues._fillBlockCount[i] < 0)
                    {
                        StaticValues._fillBlockCount[i] = 0;
                    }
                    _panels[3].transform.GetChild(i).GetComponent<InputField>().text = StaticValues._fillBlockCount[i].ToString();
                }                
            }
        }

        if(_panels[4].gameObject.activeSelf)
        {
            // Only the first rescue counter is shown.
            _panels[4].transform.GetChild(0).GetComponent<Text>().text = "rescue1 Count : " + StaticValues._rescueCount[0].ToString();            
        }

        if(_panels[2].gameObject.activeSelf)
        {
            // The second child of each toggle is its label; toggle order 0 to 7 must match the
            // index order of _breakObsCount.
            _panels[2].transform.GetChild(0).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Box : " + StaticValues._breakObsCount[0];
            _panels[2].transform.GetChild(1).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Chain : " + StaticValues._breakObsCount[1];
            _panels[2].transform.GetChild(2).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Cloud : " + StaticValues._breakObsCount[2];
            _panels[2].transform.GetChild(3).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Lava : " + StaticValues._breakObsCount[3];
            _panels[2].transform.GetChild(4).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Ice : " + StaticValues._breakObsCount[4];
            _panels[2].transform.GetChild(5).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Poison : " + StaticValues._breakObsCount[5];
            _panels[2].transform.GetChild(6).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Crystal : " + StaticValues._breakObsCount[6];
            _panels[2].transform.GetChild(7).GetComponent<Toggle>().transform.GetChild(1).GetComponent<Text>().text = "Bubble : " + StaticValues._breakObsCount[7];
        }

        if(_panels[1].gameObject.activeSelf)
        {
            if(StaticValues._isRunning)
            {
                // Sixteen ingredient counters, clamped to zero like the fill counts above.
                for (int i = 0; i < 16; i++)
                {
                    if(StaticValues._ingredientCount[i] < 0)
                    {
                        StaticValues._ingredientCount[i] = 0;
                    }
                    _panels[1].transform.GetChild(i).GetComponent<InputField>().text = StaticValues._ingredientCount[i].ToString();
                }
            }
        }

        // Escape clears the placement choice through the same method as the unselect button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnUnSelectedItem();
        }
    }

    public void OnClick()
    {
    }

    /// <summary>
    /// Play-time item buttons share one guard. Nothing happens unless the game is running, no
    /// tutorial is active and no match check is in progress. Passing the guard only stores the item
    /// as the pending selection; the label is left unchanged.
    /// </summary>
    public void OnItemHammer()
    {
        if (!StaticValues._isRunning)
            return;

        if(StaticValues._isTutorial)
        {
            return;
        }

        if(StaticValues._isCheckingMatch)
        {
            return;
        }

        StaticValues._selectedItemNum = BlockType.ItemHammer;
    }

    /// <summary>
    /// Same guard as OnItemHammer; picks the ItemHLine item.
    /// </summary>
    public void OnItemHLineBomb()
    {
        if (!StaticValues._isRunning)
            return;

        if (StaticValues._isTutorial)
        {
            return;
        }

        if (StaticValues._isCheckingMatch)
        {
            return;
        }

        StaticValues._selectedItemNum = BlockType.ItemHLine;
    }

    /// <summary>
    /// Same guard as OnItemHammer; picks the ItemWLine item.
    /// </summary>
    public void OnItemWLineBomb()
    {
        if (!StaticValues._isRunning)
            return;

        if (StaticValues._isTutorial)
        {
            return;
        }

        if (StaticValues._isCheckingMatch)
        {
            return;
        }

        StaticValues._selectedItemNum = BlockType.ItemWLine;
    }

    /// <summary>
    /// Same guard as OnItemHammer; picks the cross bomb item.
    /// </summary>
    public void OnItemCrossBomb()
    {
        if (!StaticValues._isRunning)
            return;

        if (StaticValues._isTutorial)
        {
            return;
        }

        if (StaticValues._isCheckingMatch)
        {
            return;
        }

        StaticValues._selectedItemNum = BlockType.ItemCrossBomb;
    }

    /// <summary>
    /// Same guard as OnItemHammer; picks the switch item.
    /// </summary>
    public void OnItemSwitch()
    {
        if (!StaticValues._isRunning)
            return;

        if (StaticValues._isTutorial)
        {
            return;
        }

        if (StaticValues._isCheckingMatch)
        {
            return;
        }

        StaticValues._selectedItemNum = BlockType.ItemSwitch;
    }

    /// <summary>
    /// Unlike the other item buttons this one acts at once. It also refuses while a shuffle is
    /// still in progress, so two shuffles cannot overlap.
    /// </summary>
    public void OnItemShuffle()
    {
        if (!StaticValues._isRunning)
            return;

        if (StaticValues._isTutorial)
        {
            return;
        }

        if (StaticValues._isCheckingMatch)
        {
            return;
        }

        if (StaticValues._isShuffling)
        {
            return;
        }

        _blockController.OnShuffleBlocks();
    }

    /// <summary>
    /// Stops the run and clears the end result before changing scenes, because StaticValues keeps
    /// its values across the scene change.
    /// </summary>
    public void OnGoMap()
    {
        StaticValues._isRunning = false;
        StaticValues._endGameType = EndGameType.None;
        SceneManager.LoadScene("LoadScene");
    }


    /// <summary>
    /// Maps the button index to a gravity direction: 1 gives Bottom, 2 gives Left and 3 gives
    /// Right. 0 or any other value keeps the Top set on the first line.
    /// </summary>
    public void OnChangeGravity(int type)
    {
        _mainScript._gravityType = GravityType.Top;
        if(type == 1)
            _mainScript._gravityType = GravityType.Bottom;
        else if(type == 2)
            _mainScript._gravityType = GravityType.Left;
        else if(type == 3)
            _mainScript._gravityType = GravityType.Right;
    }

    /// <summary>
    /// A second start while running is ignored. The selection is cleared first so a tool picked in
    /// the editor is not treated as an item once play begins.
    /// </summary>
    public void OnStartGame()
    {
        if (!StaticValues._isRunning)
        {
            StaticValues._isRunning = true;            
            StaticValues._selectedItemNum = BlockType.None;
            _blockController.StartGame();
        }
    }

    /// <summary>
    /// Shuffles without any of the state checks that OnItemShuffle makes.
    /// </summary>
    public void OnSuffle()
    {
        _blockController.OnShuffleBlocks();
    }

    /// <summary>
    /// Returns the board to a blank editor state, and the order matters. Block sequences are killed
    /// before DOTween is set up again. Blocks parked in _tempBlocks by OpenFileFromServer go back
    /// into the _blocks pool before RemoveAllBlocks and the per-block Reset, so every pooled block
    /// gets reset. InitMapInfo restores the default sizes before OnCreateTiles builds tiles from
    /// them.
    /// </summary>
    public void OnReset()
    {
        StaticValues._isStart = false;
        StaticValues._isRunning = false;
        StaticValues._isSwapping = false;
        StaticValues._isShuffle = false;
        StaticValues._isShuffling = false;
        StaticValues._isRemoving = false;
        StaticValues._isCheckingMatch = false;
        StaticValues._isBreakTime = false;
        StaticValues._isAllStop = false;
        StaticValues._moveTurn = 0;
        StaticValues._isSpreadTime = false;

        _blockController.KillAllSequence();
        DOTween.Init();

        // Without this hand-back, blocks placed by a load would stay out of the pool, and each
        // further load would take more blocks from it.
        if(StaticValues._tempBlocks.Count > 0)
        {
            for(int i = 0; i < StaticValues._tempBlocks.Count; i++)
            {
                _blockController._blocks.Add(StaticValues._tempBlocks[i]);
            }
        }
        // Cleared after the copy so a second reset cannot add the same blocks to the pool twice.
        StaticValues._tempBlocks.Clear();

        _blockController.RemoveAllBlocks();

        for(int i = 0; i < _blockController._blocks.Count; i++)
        {
            _blockController._blocks[i].Reset();
        }

        // The tile counter starts again at 0; OpenFileFromServer raises it once for each tile it
        // places.
        _blockController._blockCount = 0;

        _blockController._moveSpeed = _blockController._originMoveSpeed;

        InitMapInfo();

        // Builds tiles from the defaults InitMapInfo has just set, a 9 by 9 grid.
        _blockController.OnCreateTiles();

        // Warp lists are cleared last. OpenFileFromServer refills them while it rebuilds the tiles
        // after this reset.
        StaticValues._warpTile1.Clear();
        StaticValues._warpTile2.Clear();
    }

    /// <summary>
    /// Zeroes every goal counter and restores the default board: 30 turns, 6 block colours, 9 by 9
    /// tiles and one map. It then brings the UI in line: all game-type toggles go off and the first
    /// goes on, OnChangeGameType shows the matching panel, every goal field is blanked and the
    /// palette shows six buttons.
    /// </summary>
    public void InitMapInfo()
    {
        for (int j = 0; j < StaticValues._rescueCount.Length; j++)
        {
            StaticValues._rescueCount[j] = 0;
        }

        for (int j = 0; j < StaticValues._fillBlockCount.Length; j++)
        {
            StaticValues._fillBlockCount[j] = 0;
        }

        for (int j = 0; j < StaticValues._breakObsCount.Length; j++)
        {
            StaticValues._breakObsCount[j] = 0;
        }

        // _madeIngredientCount is cleared over the index range of _ingredientCount, so it must be
        // at least as long.
        for (int j = 0; j < StaticValues._ingredientCount.Length; j++)
        {
            StaticValues._ingredientCount[j] = 0;
            StaticValues._madeIngredientCount[j] = 0;
        }

        for (int j = 0; j < StaticValues._saveBreakObsCount.Length; j++)
        {
            StaticValues._saveBreakObsCount[j] = false;
        }

        StaticValues._turnCountLimit = 30;
        StaticValues._makeScore = 0;
        StaticValues._currentScore = 0;
        StaticValues._tileCount = 0;
        StaticValues._blockCount = 6;
        StaticValues._blockLineCount = 9;
        StaticValues._tileChildCount = 9;
        StaticValues._mapCount = 1;

        // The first six toggles of panel 7 go off here; turning child 0 on afterwards makes the
        // first game type the default.
        for (int i = 0; i < 6; i++)
        {
            _panels[i].gameObject.SetActive(false);
            _panels[7].transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        _panels[7].transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        // Called directly so that _gameType, the log text and the visible panel follow the toggle
        // just set.
        OnChangeGameType(_panels[7].GetComponent<ToggleGroup>());

        for (int i = 0; i < StaticValues._saveBreakObsCount.Length; i++)
        {
            _panels[2].transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }

        for (int i = 0; i < StaticValues._fillBlockCount.Length; i++)
        {
            _panels[3].transform.GetChild(i).GetComponent<InputField>().text = string.Empty;
        }

        for (int i = 0; i < StaticValues._ingredientCount.Length; i++)
        {
            _panels[1].transform.GetChild(i).GetComponent<InputField>().text = string.Empty;
        }

        _limitTurnCountField.text = StaticValues._turnCountLimit.ToString();
        _panels[0].transform.GetChild(3).GetComponent<InputField>().text = string.Empty;
        _panels[0].transform.GetChild(4).GetComponent<InputField>().text = string.Empty;
        _panels[0].transform.GetChild(5).GetComponent<InputField>().text = string.Empty;
        _panels[6].transform.GetChild(0).GetComponent<InputField>().text = string.Empty;
        _panels[6].transform.GetChild(1).GetComponent<InputField>().text = string.Empty;
        _panels[6].transform.GetChild(2).GetComponent<InputField>().text = string.Empty;
        _panels[6].transform.GetChild(3).GetComponent<InputField>().text = string.Empty;

        // Hide every palette button, then show the first _blockCount of them; with the default of
        // 6, buttons 0 to 5 stay visible.
        for(int i = 0; i < _buttonList.Count; i++)
        {
            _buttonList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < StaticValues._blockCount; i++)
        {
            _buttonList[i].gameObject.SetActive(true);
        }

        // Goal flags are cleared last; the OnChange handlers set them again when fields are
        // edited.
        StaticValues._isScore = false;
        StaticValues._isDelivery = false;
        StaticValues._isBreakObs = false;
        StaticValues._isFillBlock = false;
        StaticValues._isRescue = false;
        StaticValues._isMoveRoom = false;
    }


    /// <summary>
    /// While a game runs, the edit is undone by writing the current value back into the field. An
    /// empty field means 9. A new count rebuilds the tiles at once. Text that is not an integer
    /// makes int.Parse throw before the count changes.
    /// </summary>
    public void OnChangeBlockVCount(InputField lineCount) // 타일 열 개수
    {
        if (StaticValues._isRunning)
        {
            lineCount.text = StaticValues._blockLineCount.ToString();
            return;
        }

        string count = lineCount.text;
        if(count.CompareTo(string.Empty) == 0)
        {
            count = "9";
        }

        StaticValues._blockLineCount = int.Parse(count);
        _blockController.OnCreateTiles();
    }

    /// <summary>
    /// Same rules as OnChangeBlockVCount, applied to StaticValues._tileChildCount.
    /// </summary>
    public void OnChangeBlockHCount(InputField lineCount) // 타일 행 개수
    {
        if (StaticValues._isRunning)
        {
            lineCount.text = StaticValues._tileChildCount.ToString();
            return;
        }

        string count = lineCount.text;
        if (count.CompareTo(string.Empty) == 0)
        {
            count = "9";
        }

        StaticValues._tileChildCount = int.Parse(count);

        _blockController.OnCreateTiles();
    }

    /// <summary>
    /// An empty field means 6. Shows exactly the first N palette buttons; for example, 4 leaves
    /// buttons 0 to 3 active. An N larger than _buttonList.Count throws in the second loop after
    /// all buttons have been hidden.
    /// </summary>
    public void OnChangeBlockCountField(InputField blockCount)
    {
        if (StaticValues._isRunning)
        {
            blockCount.text = StaticValues._blockCount.ToString();
            return;
        }

        string count = blockCount.text;
        if (count.CompareTo(string.Empty) == 0)
        {
            count = "6";
        }

        StaticValues._blockCount = int.Parse(count);
        for (int i = 0; i < _buttonList.Count; i++)
        {
            _buttonList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < StaticValues._blockCount; i++)
        {
            _buttonList[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// An empty field means 1. The count only controls how many map sections OnSaveMap writes and
    /// OpenFileFromServer reads.
    /// </summary>
    public void OnChangeMapCountField(InputField mapCount)
    {
        if (StaticValues._isRunning)
        {
            mapCount.text = StaticValues._mapCount.ToString();
            return;
        }

        string count = mapCount.text;
        if (count.CompareTo(string.Empty) == 0)
        {
            count = "1";
        }

        StaticValues._mapCount = int.Parse(count);
    }

    /// <summary>
    /// Clears the placement choice; Update also calls this when Escape is released.
    /// </summary>
    public void OnUnSelectedItem()
    {
        StaticValues._selectedItemNum = BlockType.None;
        _selectedText.text = "Selected Btn : None";
    }

    /// <summary>
    /// Editor selections set the choice directly, with no running or tutorial check, and update the
    /// label.
    /// </summary>
    public void OnSelectedHammer()
    {
        StaticValues._selectedItemNum = BlockType.ItemHammer;
        _selectedText.text = "Selected Btn : Item Hammer";
    }

    public void OnSelectedWLine()
    {
        StaticValues._selectedItemNum = BlockType.ItemWLine;
        _selectedText.text = "Selected Btn : Item WLine";
    }

    public void OnSelectedHLine()
    {
        StaticValues._selectedItemNum = BlockType.ItemHLine;
        _selectedText.text = "Selected Btn : Item HLine";
    }

    /// <summary>
    /// Colour button 1. If an obstacle family base is selected, or a value the matching
    /// StaticValues predicate accepts, the family variant for this colour is chosen; otherwise the
    /// plain block is chosen. For example, picking Chain Obs 1 and then this button gives
    /// ChainObstacle1_1. The branches are tested in order, so the first family that matches wins.
    /// </summary>
    public void OnSelectedBlock1()
    {
        if(StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_1;
            _selectedText.text = "Selected : Chain Obs 1-1";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_1;
            _selectedText.text = "Selected : Bubble Obs 1-1";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_1;
            _selectedText.text = "Selected : Cloud Obs 1-1";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_1;
            _selectedText.text = "Selected : Cloud Obs 2-1";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_1;
            _selectedText.text = "Selected : Box Obs 2-1";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block1;
            _selectedText.text = "Selected : Block1";
        }
    }

    /// <summary>
    /// Colour button 2, with the same family order and fallback as OnSelectedBlock1. If
    /// IsChainObstacle1 accepts ChainObstacle1_1, pressing this after colour 1 switches to
    /// ChainObstacle1_2.
    /// </summary>
    public void OnSelectedBlock2()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_2;
            _selectedText.text = "Selected : Chain Obs 1-2";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_2;
            _selectedText.text = "Selected : Bubble Obs 1-2";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_2;
            _selectedText.text = "Selected : Cloud Obs 1-2";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_2;
            _selectedText.text = "Selected : Cloud Obs 2-2";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_2;
            _selectedText.text = "Selected : Box Obs 2-2";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block2;
            _selectedText.text = "Selected : Block2";
        }
    }

    /// <summary>
    /// Colour button 3, with the same rules as OnSelectedBlock1.
    /// </summary>
    public void OnSelectedBlock3()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_3;
            _selectedText.text = "Selected : Chain Obs 1-3";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_3;
            _selectedText.text = "Selected : Bubble Obs 1-3";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_3;
            _selectedText.text = "Selected : Cloud Obs 1-3";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_3;
            _selectedText.text = "Selected : Cloud Obs 2-3";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_3;
            _selectedText.text = "Selected : Box Obs 2-3";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block3;
            _selectedText.text = "Selected : Block3";
        }
    }

    /// <summary>
    /// Colour button 4, with the same rules as OnSelectedBlock1.
    /// </summary>
    public void OnSelectedBlock4()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_4;
            _selectedText.text = "Selected : Chain Obs 1-4";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_4;
            _selectedText.text = "Selected : Bubble Obs 1-4";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_4;
            _selectedText.text = "Selected : Cloud Obs 1-4";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_4;
            _selectedText.text = "Selected : Cloud Obs 2-4";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_4;
            _selectedText.text = "Selected : Box Obs 2-4";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block4;
            _selectedText.text = "Selected : Block4";
        }
    }

    /// <summary>
    /// Colour button 5, with the same rules as OnSelectedBlock1.
    /// </summary>
    public void OnSelectedBlock5()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_5;
            _selectedText.text = "Selected : Chain Obs 1-5";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_5;
            _selectedText.text = "Selected : Bubble Obs 1-5";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_5;
            _selectedText.text = "Selected : Cloud Obs 1-5";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_5;
            _selectedText.text = "Selected : Cloud Obs 2-5";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_5;
            _selectedText.text = "Selected : Box Obs 2-5";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block5;
            _selectedText.text = "Selected : Block5";
        }
    }

    /// <summary>
    /// Colour button 6, with the same rules as OnSelectedBlock1.
    /// </summary>
    public void OnSelectedBlock6()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_6;
            _selectedText.text = "Selected : Chain Obs 1-6";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_6;
            _selectedText.text = "Selected : Bubble Obs 1-6";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle1_6;
            _selectedText.text = "Selected : Cloud Obs 1-6";
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloudObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.CloudObstacle2_6;
            _selectedText.text = "Selected : Cloud Obs 2-6";
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_6;
            _selectedText.text = "Selected : Box Obs 2-6";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Block6;
            _selectedText.text = "Selected : Block6";
        }
    }

    /// <summary>
    /// Line-W helper of colour blocknum 1 to 6, combined with the selected obstacle family in the
    /// same order as the colour buttons. A blocknum outside 1 to 6 leaves the selection unchanged.
    /// The label is not updated.
    /// </summary>
    public void OnSelectedBlockHelperW(int blocknum)
    {
        if(blocknum == 1)
        {
            // The second test uses the LineW-helper predicate, not IsChainObstacle1. The chain
            // family is therefore kept only when the current choice is the bare ChainObstacle1 or
            // a value IsChainLineWHelper accepts.
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineWHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineWHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineWHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper1;
            }
            else if(StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineWHelper1;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineWHelper1;
            }
        }
        else if (blocknum == 2)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineWHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineWHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineWHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineWHelper2;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineWHelper2;
            }
        }
        else if (blocknum == 3)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineWHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineWHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineWHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineWHelper3;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineWHelper3;
            }
        }
		else if (blocknum == 4)
		{
			if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.ChainLineWHelper4;
			}
			else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.BubbleLineWHelper4;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.CloudLineWHelper4;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper4;
			}
			else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Box2LineWHelper4;
			}
			else
			{
				StaticValues._selectedItemNum = BlockType.LineWHelper4;
			}
		}
		else if (blocknum == 5)
		{
			if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.ChainLineWHelper5;
			}
			else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.BubbleLineWHelper5;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.CloudLineWHelper5;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper5;
			}
			else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Box2LineWHelper5;
			}
			else
			{
				StaticValues._selectedItemNum = BlockType.LineWHelper5;
			}
		}
		else if (blocknum == 6)
		{
			if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.ChainLineWHelper6;
			}
			else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.BubbleLineWHelper6;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.CloudLineWHelper6;
			}
			else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper6;
			}
			else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineWHelper(StaticValues._selectedItemNum))
			{
				StaticValues._selectedItemNum = BlockType.Box2LineWHelper6;
			}
			else
			{
				StaticValues._selectedItemNum = BlockType.LineWHelper6;
			}
		}
	}

    /// <summary>
    /// Line-H helper of colour blocknum 1 to 6. It follows the family order and fallback of
    /// OnSelectedBlockHelperW, tests with the LineH-helper predicates, and leaves other numbers
    /// unchanged.
    /// </summary>
    public void OnSelectedBlockHelperH(int blocknum)
    {
        if (blocknum == 1)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper1;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper1;
            }
        }
        else if (blocknum == 2)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper2;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper2;
            }
        }
        else if (blocknum == 3)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper3;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper3;
            }
        }
        else if (blocknum == 4)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper4;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper4;
            }
        }
        else if (blocknum == 5)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper5;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper5;
            }
        }
        else if (blocknum == 6)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainLineHHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleLineHHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudLineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudLineHHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2LineHHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2LineHHelper6;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.LineHHelper6;
            }
        }
    }

    /// <summary>
    /// Bomb helper of colour blocknum 1 to 6. It follows the same family order and fallback, tests
    /// with the bomb-helper predicates, and does not update the label.
    /// </summary>
    public void OnSelectedBlockHelperB(int blocknum)
    {
        if (blocknum == 1)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper1;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper1;
            }
        }
        else if (blocknum == 2)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper2;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper2;
            }
        }
        else if (blocknum == 3)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper3;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper3;
            }
        }
        else if (blocknum == 4)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper4;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper4;
            }
        }
        else if (blocknum == 5)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper5;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper5;
            }
        }
        else if (blocknum == 6)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainBombHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleBombHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudBombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudBombHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2BombHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2BombHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2BombHelper6;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.BombHelper6;
            }
        }
    }

    /// <summary>
    /// Colour-bomb helper of colour blocknum 1 to 6. It follows the same family order and fallback,
    /// tests with the ColorB-helper predicates, and does not update the label.
    /// </summary>
    public void OnSelectedBlockHelperColor(int blocknum)
    {
        if (blocknum == 1)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper1;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper1;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper1;
            }
        }
        else if (blocknum == 2)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper2;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper2;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper2;
            }
        }
        else if (blocknum == 3)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper3;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper3;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper3;
            }
        }
        else if (blocknum == 4)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper4;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper4;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper4;
            }
        }
        else if (blocknum == 5)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper5;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper5;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper5;
            }
        }
        else if (blocknum == 6)
        {
            if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.ChainColorBHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.BubbleColorBHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1 || StaticValues.IsCloudColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.CloudColorBHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2 || StaticValues.IsCloud2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper6;
            }
            else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBox2ColorBHelper(StaticValues._selectedItemNum))
            {
                StaticValues._selectedItemNum = BlockType.Box2ColorBHelper6;
            }
            else
            {
                StaticValues._selectedItemNum = BlockType.ColorBHelper6;
            }
        }
    }

    /// <summary>
    /// Only the box 2, chain and bubble families have a seventh variant, so a selected cloud family
    /// falls through to the plain Alien1. Box 2 is tested first here, unlike in the colour buttons.
    /// </summary>
    public void OnSelectedAlien1()
    {
        if(StaticValues._selectedItemNum == BlockType.BoxObstacle2 || StaticValues.IsBoxObstacle2(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BoxObstacle2_7;
            _selectedText.text = "Selected : Box Obs 2-7";
        }
        else if (StaticValues._selectedItemNum == BlockType.ChainObstacle1 || StaticValues.IsChainObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.ChainObstacle1_7;
            _selectedText.text = "Selected : Chain Obs 1-7";
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1 || StaticValues.IsBubbleObstacle1(StaticValues._selectedItemNum))
        {
            StaticValues._selectedItemNum = BlockType.BubbleObstacle1_7;
            _selectedText.text = "Selected : Bubble Obs 1-7";
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.Alien1;
            _selectedText.text = "Selected : Alien1";
        }
    }

    /// <summary>
    /// Family bases. The colour, alien and helper buttons test for these and replace them with a
    /// concrete variant.
    /// </summary>
    public void OnSelectedChainObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.ChainObstacle1;
        _selectedText.text = "Selected : Chain Obs 1";
    }

    public void OnSelectedBubbleObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.BubbleObstacle1;
        _selectedText.text = "Selected : Bubble Obs 1";
    }

    public void OnSelectedCloudObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.CloudObstacle1;
        _selectedText.text = "Selected : Cloud Obs 1";
    }

    public void OnSelectedCloudObstacle2()
    {
        StaticValues._selectedItemNum = BlockType.CloudObstacle2;
        _selectedText.text = "Selected : Cloud Obs 2";
    }

    /// <summary>
    /// Unlike the family bases, these buttons pick a concrete first variant directly.
    /// </summary>
    public void OnSelectedLavaObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.LavaObstacle1_1;
        _selectedText.text = "Selected : Lava Obs 1";
    }

    public void OnSelectedBoxObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.BoxObstacle1_1;
        _selectedText.text = "Selected : Box Obs 1";
    }

    public void OnSelectedBoxObstacle2()
    {
        StaticValues._selectedItemNum = BlockType.BoxObstacle2;
        _selectedText.text = "Selected : Box Obs 2";
    }

    public void OnSelectedBoxObstacle3()
    {
        StaticValues._selectedItemNum = BlockType.BoxObstacle3_1;
        _selectedText.text = "Selected : Box Obs 3";
    }

    public void OnSelectedBoxObstacle4()
    {
        StaticValues._selectedItemNum = BlockType.BoxObstacle4_1;
        _selectedText.text = "Selected : Box Obs 4";
    }

    public void OnSelectedBoxObstacle5()
    {
        StaticValues._selectedItemNum = BlockType.BoxObstacle5_1;
        _selectedText.text = "Selected : Box Obs 5";
    }

    /// <summary>
    /// The five MBox buttons pick variants 1 to 5 of the one MBoxObstacle1 type.
    /// </summary>
    public void OnSelectedMBoxObstacle1()
    {
        StaticValues._selectedItemNum = BlockType.MBoxObstacle1_1;
        _selectedText.text = "Selected : MBox Obs 1";
    }
    public void OnSelectedMBoxObstacle2()
    {
        StaticValues._selectedItemNum = BlockType.MBoxObstacle1_2;
        _selectedText.text = "Selected : MBox Obs 2";
    }
    public void OnSelectedMBoxObstacle3()
    {
        StaticValues._selectedItemNum = BlockType.MBoxObstacle1_3;
        _selectedText.text = "Selected : MBox Obs 3";
    }
    public void OnSelectedMBoxObstacle4()
    {
        StaticValues._selectedItemNum = BlockType.MBoxObstacle1_4;
        _selectedText.text = "Selected : MBox Obs 4";
    }
    public void OnSelectedMBoxObstacle5()
    {
        StaticValues._selectedItemNum = BlockType.MBoxObstacle1_5;
        _selectedText.text = "Selected : MBox Obs 5";
    }

    public void OnSelectedHurricane1()
    {
        StaticValues._selectedItemNum = BlockType.Hurricane1_1;
        _selectedText.text = "Selected : Hurricane 1";
    }

    public void OnSelectedTransparent1()
    {
        StaticValues._selectedItemNum = BlockType.Transparent1_1;
        _selectedText.text = "Selected : Transparent 1";
    }

    /// <summary>
    /// Adds 100 to the button's integer to form the BlockType; value 3 selects (BlockType)103.
    /// </summary>
    public void OnSelectedTileObstacle(int value)
    {
        StaticValues._selectedItemNum = (BlockType)(100 + value);
        _selectedText.text = "Selected Btn : Tile Obs " + value;
    }

    /// <summary>
    /// Sets the shared helper flag that OnUnSelectedHelper clears.
    /// </summary>
    public void OnSelectedHelper()
    {
        StaticValues._isSelectedHelper = true;
    }

    public void OnUnSelectedHelper()
    {
        StaticValues._isSelectedHelper = false;
    }

    /// <summary>
    /// Helper buttons that take no colour. Only an exact family base matches here, so a variant
    /// such as ChainObstacle1_2 falls through to the plain LineWHelper.
    /// </summary>
    public void OnSelectedHelper1()
    {
        if(StaticValues._selectedItemNum == BlockType.ChainObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.ChainLineWHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.BubbleLineWHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.CloudLineWHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Cloud2LineWHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Box2LineWHelper;
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.LineWHelper;
        }
        // The label is the same whichever family branch ran.
        _selectedText.text = "Selected : Line w Helper";
    }

    /// <summary>
    /// Line-H counterpart of OnSelectedHelper1, with the same exact-match rule.
    /// </summary>
    public void OnSelectedHelper2()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.ChainLineHHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.BubbleLineHHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.CloudLineHHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Cloud2LineHHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Box2LineHHelper;
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.LineHHelper;
        }
        _selectedText.text = "Selected : Line h Helper";
    }

    /// <summary>
    /// Bomb counterpart of OnSelectedHelper1, with the same exact-match rule.
    /// </summary>
    public void OnSelectedHelper3()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.ChainBombHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.BubbleBombHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.CloudBombHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Cloud2BombHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Box2BombHelper;
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.BombHelper;
        }
        _selectedText.text = "Selected : Bomb Helper";
    }

    /// <summary>
    /// Colour-bomb counterpart of OnSelectedHelper1, with the same exact-match rule.
    /// </summary>
    public void OnSelectedHelper4()
    {
        if (StaticValues._selectedItemNum == BlockType.ChainObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.ChainColorBHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BubbleObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.BubbleColorBHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle1)
        {
            StaticValues._selectedItemNum = BlockType.CloudColorBHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.CloudObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Cloud2ColorBHelper;
        }
        else if (StaticValues._selectedItemNum == BlockType.BoxObstacle2)
        {
            StaticValues._selectedItemNum = BlockType.Box2ColorBHelper;
        }
        else
        {
            StaticValues._selectedItemNum = BlockType.ColorBHelper;
        }
        _selectedText.text = "Selected : Color Helper";
    }

    /// <summary>
    /// An empty field clears both the target and the score goal flag. Any number, including 0,
    /// turns the flag on. Text that is not an integer throws in int.Parse after _makeScore has
    /// already been zeroed.
    /// </summary>
    public void OnChangeScore(InputField input)
    {
        StaticValues._makeScore = 0;
        if (input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._makeScore = int.Parse(input.text);
            StaticValues._isScore = true;
        }
        else
        {
            StaticValues._isScore = false;
        }
    }
    /// <summary>
    /// Second and third score thresholds. They never touch _isScore, so only the first field turns
    /// the score goal on.
    /// </summary>
    public void OnChangeScore2(InputField input)
    {
        StaticValues._makeScore2 = 0;
        if (input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._makeScore2 = int.Parse(input.text);
        }
    }
    public void OnChangeScore3(InputField input)
    {
        StaticValues._makeScore3 = 0;
        if (input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._makeScore3 = int.Parse(input.text);
        }
    }
    /// <summary>
    /// An empty field falls back to 30 turns, the same default InitMapInfo uses.
    /// </summary>
    public void OnChangeLimitTurn(InputField input)
    {
        StaticValues._turnCountLimit = 30;
        if(input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._turnCountLimit = int.Parse(input.text);
        }
    }

    /// <summary>
    /// The edited field is found by its position among panel 1's children, and that position
    /// becomes the ingredient index; a field not found there falls back to index 0. _isDelivery is
    /// then worked out again from all counts, so it is true while any ingredient count is above
    /// zero.
    /// </summary>
    public void OnChangeIngredientField(InputField input)
    {
        int blockNumber = 0;
        for (int i = 0; i < _panels[1].transform.childCount; i++)
        {
            if (input == _panels[1].transform.GetChild(i).GetComponent<InputField>())
            {
                blockNumber = i;
                break;
            }
        }

        StaticValues._ingredientCount[blockNumber] = 0;

        // With text present, the target and the made counter start equal; an empty field zeroes
        // only the target.
        if (input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._ingredientCount[blockNumber] = int.Parse(input.text);
            StaticValues._madeIngredientCount[blockNumber] = int.Parse(input.text);
        }

        StaticValues._isDelivery = false;
        for (int i = 0; i < StaticValues._ingredientCount.Length; i++)
        {
            if(StaticValues._ingredientCount[i] > 0)
            {
                StaticValues._isDelivery = true;
                break;
            }
        }
    }

    /// <summary>
    /// Same position lookup as OnChangeIngredientField, on panel 3. _isFillBlock is true while any
    /// fill count is positive.
    /// </summary>
    public void OnChangeFillBlockField(InputField input)
    {
        int index = 0;
        for (int i = 0; i < _panels[3].transform.childCount; i++)
        {
            if (input == _panels[3].transform.GetChild(i).GetComponent<InputField>())
            {
                index = i;
                break;
            }
        }

        StaticValues._fillBlockCount[index] = 0;

        if (input.text.CompareTo(string.Empty) != 0)
        {
            StaticValues._fillBlockCount[index] = int.Parse(input.text);
        }

        StaticValues._isFillBlock = false;
        for (int i = 0; i < StaticValues._fillBlockCount.Length; i++)
        {
            if (StaticValues._fillBlockCount[i] > 0)
            {
                StaticValues._isFillBlock = true;
                break;
            }
        }
    }

    /// <summary>
    /// The index is the toggle's position in panel 2, and _isBreakObs is true while any toggle is
    /// on. Only the on or off state is stored; the counts on the labels come from _breakObsCount.
    /// </summary>
    public void OnToggleBreakCondition(Toggle toggle)
    {
        int index = 0;
        for (int i = 0; i < _panels[2].transform.childCount; i++)
        {
            if (toggle == _panels[2].transform.GetChild(i).GetComponent<Toggle>())
            {
                index = i;
                break;
            }
        }

        StaticValues._saveBreakObsCount[index] = toggle.isOn;

        StaticValues._isBreakObs = false;
        for(int i = 0; i < StaticValues._saveBreakObsCount.Length; i++)
        {
            if (StaticValues._saveBreakObsCount[i])
            {
                StaticValues._isBreakObs = true;
                break;
            }
        }
    }

    /// <summary>
    /// Finds the toggle that is on, sets StaticValues._gameType from its object name, and shows the
    /// panel among indexes 0 to 5 whose name equals the toggle's name. Children without a Toggle
    /// are skipped. If no toggle is on, the type and panels stay as they were. An on toggle with an
    /// unrecognised name still hides all six panels.
    /// </summary>
    public void OnChangeGameType(ToggleGroup group)
    {
        for(int i = 0; i < group.transform.childCount; i++)
        {
            if(group.transform.GetChild(i).GetComponent<Toggle>() == null)
            {
                continue;
            }

            Toggle toggle = group.transform.GetChild(i).GetComponent<Toggle>();
            if(toggle.isOn)
            {
                if(toggle.name == "Score")
                {
                    StaticValues._gameType = GameType.Score;
                    _logText.text = "Game Mode : Score";
                }
                else if(toggle.name == "Delivery")
                {
                    StaticValues._gameType = GameType.Delivery;
                    _logText.text = "Game Mode : Delivery";
                }
                else if(toggle.name == "BreakObs")
                {
                    StaticValues._gameType = GameType.BreakObs;
                    _logText.text = "Game Mode : BreakObs";
                }
                else if(toggle.name == "FillBlock")
                {
                    StaticValues._gameType = GameType.FillBlock;
                    _logText.text = "Game Mode : FillBlock";
                }
                else if(toggle.name == "Rescue")
                {
                    StaticValues._gameType = GameType.Rescue;
                    _logText.text = "Game Mode : Rescue";
                }
                else if (toggle.name == "MoveRoom")
                {
                    StaticValues._gameType = GameType.MoveRoom;
                    _logText.text = "Game Mode : MoveRoom";
                }


                // Every panel is hidden before the match is shown, which leaves at most the one
                // named panel visible for this toggle.
                for (int j = 0; j < 6; j++)
                {
                    _panels[j].gameObject.SetActive(false);
                    if(toggle.name == _panels[j].name)
                    {
                        _panels[j].gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    public void OnSavePopup()
    {
        _savePopup.SetActive(true);
    }

    public void OnCloseSavePopup()
    {
        _savePopup.SetActive(false);
    }

    /// <summary>
    /// Builds the map JSON from the current StaticValues and uploads it under fileName.text. For
    /// map i the grid sits at "m{i}", then "m", then row j, then column k, as a seven-entry array:
    /// column index, visible flag, tile type, warp number, shield count, empty flag, and the block
    /// code, or "n" for no block. OpenFileFromServer reads entries 1 to 6 back in the same order.
    /// </summary>
    public void OnSaveMap(Text fileName)
    {
        _loadMapNameText.text = fileName.text;
        JSONNode packNode = JSONNode.Parse("{}");
        packNode["mapCount"].AsInt = StaticValues._mapCount;
        // The game type is stored as its enum integer; the loader casts it back and also uses it
        // as a toggle index.
        packNode["gameType"].AsInt = (int)StaticValues._gameType;

        // save mapdata
        packNode["limitTurn"].AsInt = StaticValues._turnCountLimit;
        packNode["needScore"].AsInt = StaticValues._makeScore;
        packNode["needScore2"].AsInt = StaticValues._makeScore2;
        packNode["needScore3"].AsInt = StaticValues._makeScore3;
        for (int i = 0; i < StaticValues._saveBreakObsCount.Length; i++)
        {
            packNode["breakObsCount"][i].AsBool = StaticValues._saveBreakObsCount[i];
        }
        for (int i = 0; i < StaticValues._ingredientCount.Length; i++)
        {
            packNode["ingredientCount"][i].AsInt = StaticValues._ingredientCount[i];
        }
        for (int i = 0; i < StaticValues._fillBlockCount.Length; i++)
        {
            packNode["fillBlockCount"][i].AsInt = StaticValues._fillBlockCount[i];
        }
        // The board size sits beside the grid so the loader knows how many rows and columns to
        // read.
        packNode["blockCount"].AsInt = StaticValues._blockCount;
        packNode["lineCount"].AsInt = StaticValues._blockLineCount;
        packNode["childCount"].AsInt = StaticValues._tileChildCount;

        // Each map index is filled from the one grid in StaticValues._tiles, so with _mapCount 2
        // the "m0" and "m1" sections hold the same cells.
        for (int i = 0; i < StaticValues._mapCount; i++)
        {
            for (int j = 0; j < StaticValues._blockLineCount; j++)
            {
                for (int k = 0; k < StaticValues._tileChildCount; k++)
                {
                    // Entry 0 stores the column index; the loader uses its own k instead of
                    // reading it.
                    packNode[string.Format("m{0}", i)]["m"][j][k][0].AsInt = k;

                    int isVisible = 0;
                    if (StaticValues._tiles[j][k]._isVisible)
                    {
                        isVisible = 1;
                    }
                    packNode[string.Format("m{0}", i)]["m"][j][k][1].AsInt = isVisible;

                    packNode[string.Format("m{0}", i)]["m"][j][k][2].AsInt = (int)StaticValues._tiles[j][k]._tileType;

                    packNode[string.Format("m{0}", i)]["m"][j][k][3].AsInt = StaticValues._tiles[j][k]._warpNum;

                    packNode[string.Format("m{0}", i)]["m"][j][k][4].AsInt = StaticValues._tiles[j][k]._shieldCount;

                    int isEmpty = 0;
                    if (StaticValues._tiles[j][k]._isEmpty)
                    {
                        isEmpty = 1;
                    }
                    packNode[string.Format("m{0}", i)]["m"][j][k][5].AsInt = isEmpty;

                    if (StaticValues._tiles[j][k]._block)
                    {
                        BlockCover blockCover = StaticValues._tiles[j][k]._block;
                        int blockType = (int)blockCover._block._blockType;
                        int helperType = (int)blockCover._block._helperType;
                        // A helper block stores block type plus helper type as one integer, so a
                        // single entry carries both. Block types above 600 are written unchanged,
                        // without the helper type added. A block that is not a helper stores only
                        // its block type.
                        if (blockCover._block._isHelper)
                        {
                            if(blockType > 600)
                            {
                                packNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt = blockType;
                            }
                            else
                            {
                                packNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt = blockType + helperType;
                            }
                        }
                        else
                        {
                            packNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt = blockType;
                        }
                    }
                    else
                    {
                        // A tile without a block writes the string "n" rather than a number; the
                        // loader checks for it before reading an integer.
                        packNode[string.Format("m{0}", i)]["m"][j][k][6] = "n";
                    }
                }
            }
        }

        // The loading overlay stays up until Static.Instance calls back. The success and failure
        // callbacks both close the save popup and the overlay, so this method shows no separate
        // failure message.
        _loadingPanel.SetActive(true);
        Static.Instance.SaveMapData(fileName.text, packNode, () => {
            _savePopup.SetActive(false);
            _loadingPanel.SetActive(false);
        }, () => {
            _savePopup.SetActive(false);
            _loadingPanel.SetActive(false);
        });

    }

    /// <summary>
    /// Fetches the list of stored maps, fills the scroll view and shows it. Choosing an entry
    /// copies its name into both name fields, asks Static.Instance for that map's data by number,
    /// hides the list, and rebuilds the board through OpenFileFromServer.
    /// </summary>
    void OpenFile(string pathToFile)
    {
        _loadingPanel.SetActive(true);
        Static.Instance.LoadMapData (
            (JSONObject mapData) => {
                _scrollView.SetList(mapData, (int number,string mapName) => {
                    _mapName.text = mapName;
                    _loadMapNameText.text = mapName;
                    Static.Instance.SelectMapData(number, (string selectedMapData) => {

                        _scrollView.transform.parent.parent.gameObject.SetActive(false);
                        OpenFileFromServer(selectedMapData);                        

                    }, () => {
                        // fail
                    });
                });

                // The list is shown only after SetList has filled it; a failed list fetch just
                // removes the overlay.
                _scrollView.transform.parent.parent.gameObject.SetActive(true);
                _loadingPanel.SetActive(false);              
            }, () => {
                _loadingPanel.SetActive(false);
             });
    }

    public void CloseMapList()
    {
    _scrollView.transform.parent.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies a saved map. OnReset runs first so the block pool, flags and warp lists start clean.
    /// Then header values, UI fields, goal flags, the game-type toggle and panel, tiles and blocks
    /// are restored, in that order.
    /// </summary>
    void OpenFileFromServer(string data)
    {
        OnReset();
        // OnReset does not touch the selection, so it is cleared here before any tiles are built.
        StaticValues._selectedItemNum = BlockType.None;
        JSONNode mapNode = JSONNode.Parse(data);

        StaticValues._mapCount = mapNode["mapCount"].AsInt;
        StaticValues._gameType = (GameType)mapNode["gameType"].AsInt;
        StaticValues._turnCountLimit = mapNode["limitTurn"].AsInt;
        StaticValues._makeScore = mapNode["needScore"].AsInt;
        StaticValues._makeScore2 = mapNode["needScore2"].AsInt;
        StaticValues._makeScore3 = mapNode["needScore3"].AsInt;
        StaticValues._blockCount = mapNode["blockCount"].AsInt;
        StaticValues._blockLineCount = mapNode["lineCount"].AsInt;
        StaticValues._tileChildCount = mapNode["childCount"].AsInt;

        // Panel 6 shows the loaded line, child and block counts; its fourth field stays blank as
        // InitMapInfo left it.
        _panels[6].transform.GetChild(0).GetComponent<InputField>().text = StaticValues._blockLineCount.ToString();
        _panels[6].transform.GetChild(1).GetComponent<InputField>().text = StaticValues._tileChildCount.ToString();
        _panels[6].transform.GetChild(2).GetComponent<InputField>().text = StaticValues._blockCount.ToString();

        // Same palette refresh as OnChangeBlockCountField, for the loaded colour count.
        for (int i = 0; i < _buttonList.Count; i++)
        {
            _buttonList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < StaticValues._blockCount; i++)
        {
            _buttonList[i].gameObject.SetActive(true);
        }
        // _isScore is set only when the target is positive; a loaded 0 leaves it false, as
        // InitMapInfo set it.
        if(StaticValues._makeScore > 0)
        {
            StaticValues._isScore = true;
        }
        // These loops run over the saved array lengths and write into the static arrays. A saved
        // array longer than its static counterpart throws; a shorter one leaves the remaining
        // slots at the zero that OnReset set.
        for (int i = 0; i < mapNode["breakObsCount"].AsArray.Count; i++)
        {
            StaticValues._saveBreakObsCount[i] = mapNode["breakObsCount"][i].AsBool;
            if(StaticValues._saveBreakObsCount[i])
            {
                StaticValues._isBreakObs = true;
            }
        }
        for (int i = 0; i < mapNode["ingredientCount"].AsArray.Count; i++)
        {
            StaticValues._ingredientCount[i] = mapNode["ingredientCount"][i].AsInt;
            StaticValues._madeIngredientCount[i] = mapNode["ingredientCount"][i].AsInt;
            if(StaticValues._ingredientCount[i] > 0)
            {
                StaticValues._isDelivery = true;
            }
        }
        for (int i = 0; i < mapNode["fillBlockCount"].AsArray.Count; i++)
        {
            StaticValues._fillBlockCount[i] = mapNode["fillBlockCount"][i].AsInt;
            if (StaticValues._fillBlockCount[i] > 0)
            {
                StaticValues._isFillBlock = true;
            }
        }

        // Same toggle reset as InitMapInfo, but the toggle at the saved game type's index is
        // turned on. Panel 7's toggle order must therefore match the GameType values.
        for (int i = 0; i < 6; i++)
        {
            _panels[i].gameObject.SetActive(false);
            _panels[7].transform.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        _panels[7].transform.GetChild((int)StaticValues._gameType).GetComponent<Toggle>().isOn = true;
        OnChangeGameType(_panels[7].GetComponent<ToggleGroup>());

        for (int i = 0; i < StaticValues._saveBreakObsCount.Length; i++)
        {
            _panels[2].transform.GetChild(i).GetComponent<Toggle>().isOn = StaticValues._saveBreakObsCount[i];
        }

        // Zero counts leave their field blank, matching the blank fields InitMapInfo set.
        for (int i = 0; i < StaticValues._fillBlockCount.Length; i++)
        {
            if(StaticValues._fillBlockCount[i] > 0)
            {
                _panels[3].transform.GetChild(i).GetComponent<InputField>().text = StaticValues._fillBlockCount[i].ToString();
            }
        }

        for (int i = 0; i < StaticValues._ingredientCount.Length; i++)
        {
            if(StaticValues._ingredientCount[i] > 0)
            {
                _panels[1].transform.GetChild(i).GetComponent<InputField>().text = StaticValues._ingredientCount[i].ToString();
            }
        }

        _limitTurnCountField.text = StaticValues._turnCountLimit.ToString();
        _panels[0].transform.GetChild(3).GetComponent<InputField>().text = StaticValues._makeScore.ToString();
        _panels[0].transform.GetChild(4).GetComponent<InputField>().text = StaticValues._makeScore2.ToString();
        _panels[0].transform.GetChild(5).GetComponent<InputField>().text = StaticValues._makeScore3.ToString();

        // Every existing tile is removed before the grid is rebuilt from the same tile transforms.
        for(int i = 0; i < _blockController._blockTiles._tiles.Count; i++)
        {
            _blockController._blockTiles._tiles[i].GetComponent<Tile>().Remove();
        }
        _blockController._blockCount = 0;

        // _isMapEditor stays false while tiles and blocks are placed, and is set back to true once
        // borders have been checked.
        _blockController._isMapEditor = false;
        for (int i = 0; i < StaticValues._mapCount; i++)
        {
            // The grid is allocated again for each map index while _blockCount keeps counting, so
            // tile transforms are used in one running sequence across maps. After the loop
            // StaticValues._tiles holds the last map's grid.
            StaticValues._tiles = new Tile[StaticValues._blockLineCount][];
            for (int j = 0; j < StaticValues._blockLineCount; j++)
            {
                StaticValues._tiles[j] = new Tile[StaticValues._tileChildCount];
                for (int k = 0; k < StaticValues._tileChildCount; k++)
                {
                    // Checkerboard numbering: even rows start at 1 and odd rows at 0, then the
                    // column's parity is added. Row 0 gives 1, 2, 1, 2 and row 1 gives 0, 1, 0, 1.
                    int tileNumber = 0;
                    if (j % 2 == 0)
                        tileNumber = 1;

                    // Tiles sit at x equal to the column and y equal to the row, at z 0.5, behind
                    // blocks placed at z 0.
                    _blockController._blockTiles._tiles[_blockController._blockCount].position = new Vector3(k, j, 0.5f);
                    Tile tile = _blockController._blockTiles._tiles[_blockController._blockCount].GetComponent<Tile>();
                    tile._tileNumber = k % 2 + tileNumber;
                    tile._blockNumber = _blockController._blockCount;

                    if(mapNode[string.Format("m{0}", i)]["m"][j][k][1].AsInt == 1)
                    {
                        tile._isVisible = true;
                    }
                    else
                    {
                        tile._isVisible = false;
                    }
                    // The renderer follows the visible flag, so hidden tiles are not drawn.
                    tile.GetComponent<SpriteRenderer>().enabled = tile._isVisible;

                    tile._shieldCount = mapNode[string.Format("m{0}", i)]["m"][j][k][4].AsInt;

                    tile._tileType = (TileType)mapNode[string.Format("m{0}", i)]["m"][j][k][2].AsInt;
                    tile._warpNum = mapNode[string.Format("m{0}", i)]["m"][j][k][3].AsInt;
                    // Warp tiles are collected into the lists OnReset cleared.
                    if(tile._tileType == TileType.Warp1)
                    {
                        StaticValues._warpTile1.Add(tile);
                    }
                    if(tile._tileType == TileType.Warp2)
                    {
                        StaticValues._warpTile2.Add(tile);
                    }
                    if(mapNode[string.Format("m{0}", i)]["m"][j][k][5].AsInt == 1)
                    {
                        tile._isEmpty = true;
                    }
                    else
                    {
                        tile._isEmpty = false;
                    }
                    // Reset runs after all saved tile fields have been applied.
                    tile.Reset();
                    _blockController._blockCount++;
					StaticValues._tiles[j][k] = tile;

                    // "n" marks a cell with no block. Any other value is read as a BlockType
                    // integer, including the combined block-plus-helper codes OnSaveMap writes.
                    if(mapNode[string.Format("m{0}", i)]["m"][j][k][6].Value.CompareTo("n") != 0)
                    {
                        BlockType blockType = (BlockType)mapNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt;
                        // Both branches do the same work. They take the first pooled block, set
                        // its type, place it on the tile at z 0, initialise the cover and the
                        // block, remove it from _blocks and park it in _tempBlocks so OnReset can
                        // return it. The pool must hold at least as many blocks as filled cells,
                        // or _blocks[0] throws.
                        switch (blockType)
                        {
                            case BlockType.None:
                            case BlockType.ItemHammer:
                            case BlockType.ItemHLine:
                            case BlockType.ItemWLine:
                                tile._block = _blockController._blocks[0];
                                tile._block._block._blockType = (BlockType)mapNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt;
                                tile._block.tempblockNumber = tile._blockNumber;
                                tile._block._gameObject.SetActive(true);
                                tile._block._transform.position = new Vector3(k, j, 0.0f);
                                tile._block.Init();
                                tile._block._block.Init();
                                _blockController._blocks.RemoveAt(0);
                                StaticValues._tempBlocks.Add(tile._block);
                                break;

                            default:
                                tile._block = _blockController._blocks[0];
                                tile._block._block._blockType = (BlockType)mapNode[string.Format("m{0}", i)]["m"][j][k][6].AsInt;
                                tile._block.tempblockNumber = tile._blockNumber;
                                tile._block._gameObject.SetActive(true);
                                tile._block._transform.position = new Vector3(k, j, 0.0f);
                                tile._block.Init();
                                tile._block._block.Init();
                                _blockController._blocks.RemoveAt(0);
                                StaticValues._tempBlocks.Add(tile._block);
                                break;
                        }                        
                    }
                    else
                    {
                        // A cell without a block only clears the selection.
                        StaticValues._selectedItemNum = BlockType.None;
                    }
                }
            }
            // Borders are checked in a second pass, after every tile of the grid has been placed.
            for (int j = 0; j < StaticValues._blockLineCount; j++)
            {
                for (int k = 0; k < StaticValues._tileChildCount; k++)
                {
                    StaticValues._tiles[j][k].CheckBorder();
                }
            }
            _blockController._isMapEditor = true;
            
            // Places the camera from the grid size. With 9 columns x is 9 - (5 - 0) = 4, and with
            // 7 columns x is 7 - (5 - 1) = 3. With 9 rows y is 9 - 4.4 = 4.6, and with 7 rows y is
            // 7 - 3.4 = 3.6.
            float cameraXPosition = StaticValues._tileChildCount - (5.0f - (9 - StaticValues._tileChildCount) / 2.0f);
            float cameraYPosition = StaticValues._blockLineCount - (4.4f - (9 - StaticValues._blockLineCount) / 2.0f);

            // A DOMove with zero duration moves the camera there at once.
            _blockController._mainCamera.transform.DOMove(new Vector3(cameraXPosition, cameraYPosition, _blockController._mainCamera.transform.position.z), 0);            
        }
        // Restarts the fade so alpha goes back to 1 after each load.
        Fade();
    }

    /// <summary>
    /// Sets the three circle click flags to true when the scene starts.
    /// </summary>
    void Start()
    {
        StaticValues._isClickedCircle1 = true;
        StaticValues._isClickedCircle2 = true;
        StaticValues._isClickedCircle3 = true;
    }

    /// <summary>
    /// Stopping by name before starting again keeps only one FadeAlpha running when loads come
    /// close together.
    /// </summary>
    void Fade()
    {
        StopCoroutine("FadeAlpha");
        StartCoroutine("FadeAlpha");
    }

    /// <summary>
    /// Holds alpha at 1 for 5 seconds, then lowers it by deltaTime / 4 each frame, so it reaches 0
    /// about 4 seconds later. The last step can leave it slightly below zero.
    /// </summary>
    IEnumerator FadeAlpha()
    {
        alpha = 1;
        yield return new WaitForSeconds(5);

        alpha = 1;
        while (alpha > 0)
        {
            yield return null;
            alpha -= Time.deltaTime / 4;
        }
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// Button entry point for loading; it opens the map list.
    /// </summary>
    public void OnLoadMap()
    {
        OpenFile(string.Empty);
    }

    /// <summary>
    /// The arrow's label holds the state: "&gt;" means closed, so pressing opens the panel. In
    /// portrait, when width is below height, the other arrow is hidden while this panel is open, so
    /// both panels cannot be opened at once. Opening slides the panel to x 114 and the arrow to 244
    /// over 0.3 seconds. Closing slides them back to -115 and 16, and deactivates the panel only
    /// when the tween completes, so it stays visible while it moves out.
    /// </summary>
    public void MoveLeftBtn()
    {
        if(_leftArrow.GetChild(0).GetComponent<Text>().text.CompareTo(">") == 0) // 열림
        {
            if(Screen.width < Screen.height)
            {
                _rightArrow.gameObject.SetActive(false);
            }
            _leftArrow.GetChild(0).GetComponent<Text>().text = "<";
            _leftPanel.gameObject.SetActive(true);
            _leftArrow.DOAnchorPos(new Vector2(244, -60), .3f);
            _leftPanel.DOAnchorPos(new Vector2(114, 0), .3f);
        }
        else // 닫혀
        {
            if (Screen.width < Screen.height)
            {
                _rightArrow.gameObject.SetActive(true);
            }
            _leftArrow.GetChild(0).GetComponent<Text>().text = ">";
            _leftArrow.DOAnchorPos(new Vector2(16, -60), .3f);
            _leftPanel.DOAnchorPos(new Vector2(-115, 0), .3f).OnComplete(() => 
            {
                _leftPanel.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Mirror of MoveLeftBtn for the right side: "&lt;" means closed. Opening slides the panel to x
    /// -60 and the arrow to -242. Closing slides them to 170 and -16, and deactivates the panel
    /// when the tween ends.
    /// </summary>
    public void MoveRightBtn()
    {
        if(_rightArrow.GetChild(0).GetComponent<Text>().text.CompareTo("<") == 0) // 열림
        {
            if (Screen.width < Screen.height)
            {
                _leftArrow.gameObject.SetActive(false);
            }
            _rightPanel.gameObject.SetActive(true);
            _rightArrow.GetChild(0).GetComponent<Text>().text = ">";
            _rightArrow.DOAnchorPos(new Vector2(-242, -60), .3f);
            _rightPanel.DOAnchorPos(new Vector2(-60, 0), .3f);
        }
        else // 닫혀있다
        {
            if (Screen.width < Screen.height)
            {
                _leftArrow.gameObject.SetActive(true);
            }
            _rightArrow.GetChild(0).GetComponent<Text>().text = "<";
            _rightArrow.DOAnchorPos(new Vector2(-16, -60), .3f);
            _rightPanel.DOAnchorPos(new Vector2(170, 0), .3f).OnComplete(() => 
            {
                _rightPanel.gameObject.SetActive(false);
            });
        }
    }
}
