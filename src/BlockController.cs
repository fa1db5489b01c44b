/*
 * Builds and prepares the board of a tile-matching game. OnCreateTiles lays the tile grid into
 * StaticValues._tiles and points the camera at its centre. SetBlocks then fills each visible,
 * non-empty tile that has no block with a cover from the _blocks pool, so it must run after the
 * grid exists. SetBlocks rerolls ready-made matches and shuffles until some swap can make a match,
 * then records the visible extent of each row and column. StartGame runs SetBlocks and, 0.1
 * seconds later, Remove_N_move, and tracks its DOTween sequences in _seqList so KillAllSequence
 * can finish them.
 */
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using ArabicSupport;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// OnCreateTiles moves this camera over the centre of the grid and keeps its z.
    /// </summary>
    public Camera _mainCamera;
    public PopupController _popupController;
    /// <summary>
    /// Template that Start clones into the _blocks pool in map-editor mode; it must carry a
    /// BlockCover whose _block can be initialised.
    /// </summary>
    public GameObject _blockImage;
    public GameObject _bigStar;
    public GameObject _bigTwoStar;
    public GameObject _lastStarImage;
    public GameObject _starLight;
    public float _bigStarTime = 1f;
    public float _bigStarDestroyTime = 2f;
    /// <summary>
    /// Pool of unplaced covers. SetBlocks takes from index 0 and RemoveAllBlocks appends, so it
    /// must hold at least one cover for each visible, non-empty tile without a block, or SetBlocks
    /// fails on _blocks[0].
    /// </summary>
    public List<BlockCover> _blocks = new List<BlockCover>();
    /// <summary>
    /// Its _tiles list supplies the grid's tiles in order, so it needs at least rows times columns
    /// entries.
    /// </summary>
    public BlockTiles _blockTiles;

    /// <summary>
    /// During OnCreateTiles this is the running index into _blockTiles._tiles; afterwards it equals
    /// rows times columns.
    /// </summary>
    public int _blockCount;
    /// <summary>
    /// Board of covers indexed [row][column], the same layout as StaticValues._tiles. Cells of
    /// invisible or empty tiles stay null.
    /// </summary>
    public BlockCover[][] _arrayBlocks;

    bool _isBrokenLava;
    bool _isBrokenCloud;
    bool _isBrokenPoison;
    bool _isLastCheckBlocks;
    bool _isLastMoved;
    bool _isHelperDelete;
    bool _isHelperColorDelete;
    public bool _isFirstStage;

    int _moveCount;

    public bool _isLastPang;
    float _dtFaceSum;

    /// <summary>
    /// Holds the sequences StartGame starts; each one removes itself in its OnComplete handler.
    /// </summary>
    private List<Sequence> _seqList = new List<Sequence>();

    /// <summary>
    /// Kill(true) completes each sequence before killing it, so their OnComplete callbacks run. They
    /// remove their sequence from the list, so a copy of it is walked. The list is then emptied.
    /// </summary>
    public void KillAllSequence()
    {
        Sequence[] seqs = _seqList.ToArray();
        for (int i = 0; i < seqs.Length; i++)
        {
            if (seqs[i] != null)
                seqs[i].Kill(true);
        }
        _seqList.Clear();
    }

    void OnEnable()
    {
        // These are static events, so handlers are added here and removed in OnDisable and
        // OnDestroy; otherwise a disabled or destroyed controller would still receive drags.
        EasyTouch.On_Drag += SwapBlocks;
        EasyTouch.On_DragEnd += SwapDragEnd;
    }

    void OnDisable()
    {
        EasyTouch.On_Drag -= SwapBlocks;
        EasyTouch.On_DragEnd -= SwapDragEnd;
    }

    /// <summary>
    /// Calls the Unity callbacks directly, adding or removing the drag handlers without changing
    /// the component's enabled state. A C# event keeps one entry per addition, so each Enable(true)
    /// needs its own Enable(false).
    /// </summary>
    public void Enable(bool isOn)
    {
        if (isOn)
        {
            OnEnable();
        }
        else
        {
            OnDisable();
        }
    }

    void OnDestroy()
    {
        // Removing a handler that is not attached has no effect, so this also works after
        // OnDisable has already removed them.
        EasyTouch.On_Drag -= SwapBlocks;
        EasyTouch.On_DragEnd -= SwapDragEnd;
    }

    float _dtSum;
    float _delayTime;

    void Start()
    {
        // Turns on tween recycling and safe mode with verbose logging, and reserves room for 2000
        // tweens and 500 sequences.
        DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(2000, 500);

        if (_isMapEditor)
        {
            // Pre-builds 100 covers far off screen at (10000, 10000) and parents them here;
            // SetBlocks later moves each cover it uses onto its cell.
            for (int i = 0; i < 100; i++)
            {
                GameObject block = Instantiate(_blockImage, new Vector3(10000f, 10000f, 1f), Quaternion.identity);
                block.SetActive(true);
                block.GetComponent<BlockCover>().Init();
                block.GetComponent<BlockCover>()._block.Init();
                _blocks.Add(block.GetComponent<BlockCover>());
                block.transform.parent = gameObject.transform;
            }
        }

        if (_isMapEditor)
        {
            // Tiles are built here only in map-editor mode; otherwise SetBlocks needs
            // StaticValues._tiles to be filled already.
            OnCreateTiles();
        }
    }

    /// <summary>
    /// Lazy lookup: the first BlockController found in the scene is cached, and if there is none, a
    /// new GameObject named Blocks gets one. A destroyed cached controller tests as false, so it is
    /// looked up again.
    /// </summary>
    public static BlockController Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(BlockController)) as BlockController;
                if (!_instance)
                {
                    _instance = (new GameObject("Blocks")).AddComponent(typeof(BlockController)) as BlockController;
                }
            }

            return _instance;
        }
    }

    int _colorBombCount;
    int _shufflingCount;
    int _preShuffleCount;

    static BlockController _instance;

    /// <summary>
    /// Fills the board at once, then waits 0.1 seconds and calls Remove_N_move. When that returns
    /// false, a zero-length sequence is started and tracked. Like the outer sequence, it removes
    /// itself from _seqList on completion.
    /// </summary>
    public void StartGame()
    {
        SetBlocks();

        Sequence seq = DOTween.Sequence();
        _seqList.Add(seq);
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            if (!Remove_N_move())
            {
                Sequence checkSeq = DOTween.Sequence();
                _seqList.Add(checkSeq);
                checkSeq.AppendInterval(0f);
                checkSeq.AppendCallback(() =>
                {
                });
                checkSeq.OnComplete(() =>
                {
                    _seqList.Remove(checkSeq);
                });
            }
        });
        seq.OnComplete(() =>
        {
            _seqList.Remove(seq);
        });
    }

    /// <summary>
    /// Appends every placed cover to the _blocks pool and nulls its cell; null cells are skipped.
    /// Only _arrayBlocks and the pool change: the covers stay active where they are.
    /// </summary>
    public void RemoveAllBlocks()
    {
        if (_arrayBlocks != null)
        {
            for (int i = 0; i < _arrayBlocks.Length; i++)
            {
                for (int j = 0; j < _arrayBlocks[i].Length; j++)
                {
                    if (_arrayBlocks[i][j])
                    {
                        _blocks.Add(_arrayBlocks[i][j]);
                        _arrayBlocks[i][j] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the BoxCollider on each tile, and on the block linked to it, on or off. It walks the
    /// full StaticValues grid, so OnCreateTiles must have run and every tile needs a BoxCollider.
    /// </summary>
    public void OnEnableCollider(bool isEnable)
    {
        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            for (int j = 0; j < StaticValues._tileChildCount; j++)
            {
                StaticValues._tiles[i][j].GetComponent<BoxCollider>().enabled = isEnable;
                if (StaticValues._tiles[i][j]._block)
                {
                    StaticValues._tiles[i][j]._block.GetComponent<BoxCollider>().enabled = isEnable;
                }
            }
        }
    }

    int _guideBlockIndex = -1;

    /// <summary>
    /// Six block sprites, read from MainResources when the controller is constructed.
    /// </summary>
    private Sprite[] _blockImages = { MainResources._block1, MainResources._block2, MainResources._block3, MainResources._block4, MainResources._block5, MainResources._block6 };
    private List<Transform> _preMatchBlock = new List<Transform>();
    private List<Vector2> _useItemPos = new List<Vector2>();
    private HelperType[] _useItemTypes = { HelperType.None, HelperType.Height1Line, HelperType.Width1Line, HelperType.Bomb, HelperType.ColorBomb };
    private Vector2[] _tutorialPos = { new Vector2(6f, 5f), new Vector2(3f, 6f), new Vector2(1f, 6f), new Vector2(4f, 5f), new Vector2(2f, 5f) };

    /// <summary>
    /// Lays the grid out row by row from _blockTiles._tiles and rebuilds StaticValues._tiles as
    /// [row][column]. Then it checks the borders and moves the camera to the grid's centre.
    /// </summary>
    public void OnCreateTiles()
    {
        int i = 0;
        // Every tile in the list is reset first. Tiles past rows times columns are not
        // reactivated, so they stay as Remove left them.
        for (i = 0; i < _blockTiles._tiles.Count; i++)
        {
            _blockTiles._tiles[i].GetComponent<Tile>().Remove();
        }
        StaticValues._tiles = new Tile[StaticValues._blockLineCount][];
        _blockCount = 0;

        int j = 0, k = 0, l = 0;
        for (j = 0; j < StaticValues._blockLineCount; j++)
        {
            StaticValues._tiles[j] = new Tile[StaticValues._tileChildCount];
            for (k = 0; k < StaticValues._tileChildCount; k++)
            {
                // The tile number forms a pattern: even rows give 1,2,1,2… and odd rows give
                // 0,1,0,1…; for example, row 0 column 1 gives 1 + 1 = 2.
                l = (j % 2 == 0) ? 1 : 0;

                _blockTiles._tiles[_blockCount].gameObject.SetActive(true);
                // World x is the column and world y is the row, so a position can be turned back
                // into a cell by casting.
                _blockTiles._tiles[_blockCount].transform.position = new Vector3(k, j, 0.5f);
                _blockTiles._tiles[_blockCount].GetComponent<Tile>()._tileNumber = k % 2 + l;
                // Row-major index: on a 9-column grid, row 2, column 3 gets 2 × 9 + 3 = 21.
                _blockTiles._tiles[_blockCount].GetComponent<Tile>()._blockNumber = _blockCount;
                _blockTiles._tiles[_blockCount].GetComponent<Tile>().Init();
                StaticValues._tiles[j][k] = _blockTiles._tiles[_blockCount].GetComponent<Tile>();

                _blockCount++;
            }
        }
        // Borders are checked in a second pass, which runs only once every cell of
        // StaticValues._tiles is assigned.
        for (i = 0; i < StaticValues._blockLineCount; i++)
        {
            for (j = 0; j < StaticValues._tileChildCount; j++)
            {
                StaticValues._tiles[i][j].CheckBorder();
            }
        }

        float stageDegree = (8.1f - (9 - StaticValues._tileChildCount - ((9 - StaticValues._tileChildCount) * 0.1f)));
        if (stageDegree < 7.1f)
        {
            stageDegree = 7.1f;
        }

        // Both terms reduce to (n − 1) / 2, the centre between the first and last index, and y
        // adds 0.6. For 9 columns and 9 rows: x = 9 − 5 = 4 and y = 9 − 4.4 = 4.6.
        float xPos = StaticValues._tileChildCount - (5f - (9 - StaticValues._tileChildCount) / 2f);
        float yPos = StaticValues._blockLineCount - (4.4f - (9 - StaticValues._blockLineCount) / 2f);

        // A zero-length tween moves the camera and keeps its z.
        _mainCamera.transform.DOMove(new Vector3(xPos, yPos, _mainCamera.transform.position.z), 0f);
    }

    /// <summary>
    /// One slot per column (top, bottom) or per row (left, right), filled by CheckTopBottom. The
    /// grid must therefore be at most 20 wide and 20 high.
    /// </summary>
    int[] _bottomIndex = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    int[] _topIndex = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    int[] _leftIndex = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    int[] _rightIndex = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

    public float _shuffleSpeed = 3f;
    public float _shuffleChangeTime = 1f;
    public float _moveSpeed = StaticValues._blockMoveSpeed;
    public float _originMoveSpeed = StaticValues._blockMoveSpeed;
    float _breakDelayTime = 0.3f;
    float _endDelay = 0.3f;
    float _beltSpeed = 0.9f;
    bool _isAvailableSwap = true;
    private List<List<Vector2>> _matchBlocks = new List<List<Vector2>>();
    private List<Vector2> _blockFaceAniPos = new List<Vector2>();

    /// <summary>
    /// Fills _arrayBlocks from the tiles, rerolls and shuffles the start position, sets the rescue
    /// and tile flags, then records the visible extents. _preShuffleCount is reset here, so each
    /// new board gets its own five shuffles.
    /// </summary>
    public void SetBlocks()
    {
        StaticValues._tempBlocks.Clear();
        _preShuffleCount = 0;

        _arrayBlocks = new BlockCover[StaticValues._blockLineCount][];
        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            _arrayBlocks[i] = new BlockCover[StaticValues._tileChildCount];
            for (int j = 0; j < StaticValues._tileChildCount; j++)
            {
                if (StaticValues._tiles[i][j]._isVisible)
                {
                    // ReferenceEquals skips Unity's overloaded null test, so a destroyed block
                    // that a tile still references counts as present and goes into the board
                    // unchanged.
                    if (ReferenceEquals(StaticValues._tiles[i][j]._block, null))
                    {
                        if (StaticValues._tiles[i][j]._isEmpty)
                        {
                            if (StaticValues._tiles[i][j]._empty)
                            {
                                StaticValues._tiles[i][j]._empty.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // Takes the front cover of the pool, resets it and its block, puts it
                            // on the cell, and links it back to the tile so later runs reuse it.
                            _arrayBlocks[i][j] = _blocks[0];
                            _arrayBlocks[i][j].gameObject.SetActive(true);
                            _arrayBlocks[i][j].Init();
                            _arrayBlocks[i][j]._block.Init();
                            _arrayBlocks[i][j].transform.position = new Vector3(j, i, 0f);
                            _blocks.RemoveAt(0);
                            StaticValues._tiles[i][j]._block = _arrayBlocks[i][j];
                        }
                    }
                    else
                    {
                        _arrayBlocks[i][j] = StaticValues._tiles[i][j]._block;
                    }
                }
                // Hides the _empty object of every tile, visible or not, including tiles marked
                // empty.
                if (StaticValues._tiles[i][j]._empty)
                {
                    StaticValues._tiles[i][j]._empty.gameObject.SetActive(false);
                }
            }
        }

        // Rerolling and shuffling run before the flags below, on the just-filled board.
        PreCheckMatch();

        StaticValues._isRescue = false;

        // Rescue mode is on when any entry of _rescueCount is positive.
        for (int i = 0; i < StaticValues._rescueCount.Length; i++)
        {
            if (StaticValues._rescueCount[i] > 0)
            {
                StaticValues._isRescue = true;
                break;
            }
        }

        StaticValues._isOnTile = false;
        if (StaticValues._tileCount > 0)
        {
            StaticValues._isOnTile = true;
        }

        CheckTopBottom();
    }

    /// <summary>
    /// Repeats until the board has no ready-made match, then repeats again if no move exists. Each
    /// pass re-inits the matched plain pieces, and a shuffle is followed by a fresh match check,
    /// because shuffling can create new lines. A board that five shuffles give no move is left as
    /// it is, as play gives up after five shuffles.
    /// </summary>
    void PreCheckMatch()
    {
        // A positive count means some cells carry match flags from CheckWMatch or CheckHMatch.
        if (PreCheckMatchCount() > 0)
        {
            for (int i = 0; i < StaticValues._blockLineCount; i++)
            {
                for (int j = 0; j < StaticValues._tileChildCount; j++)
                {
                    if (_arrayBlocks[i][j])
                    {
                        // Only plain pieces are rerolled; obstacles, helpers and non-block types
                        // keep their type even when matched.
                        if (!_arrayBlocks[i][j]._block._isObstacle && !_arrayBlocks[i][j]._block._isHelper && !StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType))
                        {
                            if (_arrayBlocks[i][j]._isCheckHMatched || _arrayBlocks[i][j]._isCheckWMatched)
                            {
                                _arrayBlocks[i][j].Init();
                                _arrayBlocks[i][j]._block._blockType = BlockType.None;
                                _arrayBlocks[i][j]._block.Init();
                            }
                        }

                        // Flags are cleared on every matched cell so the next count starts fresh;
                        // otherwise PreCheckMatchCount would skip those cells and count them
                        // again.
                        if (_arrayBlocks[i][j]._isCheckHMatched || _arrayBlocks[i][j]._isCheckWMatched)
                        {
                            _arrayBlocks[i][j]._isCheckHMatched = false;
                            _arrayBlocks[i][j]._isCheckWMatched = false;
                        }
                    }
                }
            }
            PreCheckMatch();
        }
        else
        {
            // Because && short-circuits, _preShuffleCount only grows when PreCheckShuffle reports
            // no move. Counts 0 to 4 each allow one shuffle; at 5 the board is kept.
            if (PreCheckShuffle() && _preShuffleCount++ < 5)
            {
                PreShuffleBlocks();
                PreCheckMatch();
            }
        }
    }

    /// <summary>
    /// Offsets as (column, row). Only the first four, the orthogonal neighbours, are used by
    /// PreCheckShuffle; the rest add the diagonals and the cells two steps away.
    /// </summary>
    Vector2[] _checkPos = {   new Vector2(-1f,0f),
                                     new Vector2(1f,0f),
                                     new Vector2(0f,-1f),
                                     new Vector2(0f,1f),
                                     new Vector2(-1f,-1f),
                                     new Vector2(1f,1f),
                                     new Vector2(-1f,1f),
                                     new Vector2(1f,-1f),

                                     new Vector2(0f,2f),
                                     new Vector2(0f,-2f),
                                     new Vector2(2f,0f),
                                     new Vector2(-2f,0f) };

    /// <summary>
    /// All 24 offsets of the 5×5 square around a cell, excluding the cell itself.
    /// </summary>
    Vector2[] _bigCheckPos = { 
                              new Vector2 (-1f, 0f), new Vector2 (1f, 0f), new Vector2 (0f, -1f), new Vector2 (0f, 1f), new Vector2 (-1f, -1f), new Vector2 (1f, 1f), new Vector2 (-1f, 1f), new Vector2 (1f, -1f),
                              new Vector2 (-2f, 0f), new Vector2 (2f, 0f), new Vector2 (0f, -2f), new Vector2 (0f, 2f), new Vector2 (-1f, -2f), new Vector2 (-2f, -2f), new Vector2 (-2f, -1f),
                              new Vector2 (1f, 2f), new Vector2 (2f, 2f), new Vector2 (2f, 1f), new Vector2 (-1f, 2f), new Vector2 (-2f, 2f), new Vector2 (-2f, 1f), new Vector2 (1f, -2f), new Vector2 (2f, -2f), new Vector2 (2f, -1f)
    };

    /// <summary>
    /// Marks lines through each eligible cell (a block type, not a color bomb, not an obstacle),
    /// then counts the marked cells, not the lines. A single three-in-a-row gives 3. A cell already
    /// flagged by an earlier cell's scan is not scanned again in that direction.
    /// </summary>
    int PreCheckMatchCount()
    {
        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            for (int j = 0; j < StaticValues._tileChildCount; j++)
            {
                if (_arrayBlocks[i][j])
                {
                    if (!StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType) && _arrayBlocks[i][j]._block._helperType != HelperType.ColorBomb && !_arrayBlocks[i][j]._block._isObstacle)
                    {
                        if (!_arrayBlocks[i][j]._isCheckWMatched)
                        {
                            CheckWMatch(_arrayBlocks[i][j]._block._blockNumber, j, i);
                        }

                        if (!_arrayBlocks[i][j]._isCheckHMatched)
                        {
                            CheckHMatch(_arrayBlocks[i][j]._block._blockNumber, j, i);
                        }
                    }
                }
            }
        }

        int matchCount = 0;
        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            for (int j = 0; j < StaticValues._tileChildCount; j++)
            {
                if (_arrayBlocks[i][j])
                {
                    if (_arrayBlocks[i][j]._isCheckHMatched || _arrayBlocks[i][j]._isCheckWMatched)
                    {
                        matchCount++;
                    }
                }
            }
        }
        return matchCount;
    }

    /// <summary>
    /// Moves every free piece to a random free piece's cell. Only plain pieces qualify: not fixed,
    /// not one of the listed obstacle kinds, and of a block type. Fixed pieces and excluded kinds
    /// stay in place.
    /// </summary>
    void PreShuffleBlocks()
    {
        List<Vector2> pos = new List<Vector2>();
        List<Vector2> origin = new List<Vector2>();

        for (int i = 0; i < _arrayBlocks.Length; i++)
        {
            for (int j = 0; j < _arrayBlocks[i].Length; j++)
            {
                if (_arrayBlocks[i][j])
                {
                    if (!_arrayBlocks[i][j]._isFixed)
                    {
                        // This filter and the one in the second loop must stay the same. A piece
                        // that passes only the second has no entry in origin and would be sent to
                        // (0, 0).
                        if (!StaticValues.IsMBoxObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle3(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsBubbleObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType))
                        {
                            pos.Add(_arrayBlocks[i][j]._transform.position);
                            origin.Add(_arrayBlocks[i][j]._transform.position);
                        }
                    }
                }
            }
        }
        // origin keeps the scan order, so origin[k] and pos[k] pair a piece's old cell with its
        // new one.
        pos = StaticValues.ShuffleList<Vector2>(pos);

        BlockCover[][] temp = new BlockCover[_arrayBlocks.Length][];
        for (int i = 0; i < _arrayBlocks.Length; i++)
        {
            temp[i] = new BlockCover[_arrayBlocks[i].Length];
        }

        for (int i = 0; i < _arrayBlocks.Length; i++)
        {
            for (int j = 0; j < _arrayBlocks[i].Length; j++)
            {
                if (_arrayBlocks[i][j])
                {
                    if (!_arrayBlocks[i][j]._isFixed)
                    {
                        if (!StaticValues.IsMBoxObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle3(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsBubbleObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType))
                        {
                            Vector2 changePos = Vector2.zero;
                            for (int k = 0; k < origin.Count; k++)
                            {
                                // The cast turns the world position back into row and column. This
                                // relies on covers sitting on whole-number coordinates, as
                                // SetBlocks places them.
                                if ((int)origin[k].y == i)
                                {
                                    if ((int)origin[k].x == j)
                                    {
                                        changePos = pos[k];
                                        break;
                                    }
                                }
                            }

                            _arrayBlocks[i][j]._transform.position = new Vector3(changePos.x, changePos.y, 0f);

                            temp[(int)changePos.y][(int)changePos.x] = _arrayBlocks[i][j];
                        }
                    }
                }
            }
        }

        // The new cells are the same set as the old ones, so every cell a piece left gets a piece
        // back. Cells with no moved piece keep their old content.
        for (int i = 0; i < _arrayBlocks.Length; i++)
        {
            for (int j = 0; j < _arrayBlocks[i].Length; j++)
            {
                if (temp[i][j])
                {
                    _arrayBlocks[i][j] = temp[i][j];
                }
            }
        }
    }

    /// <summary>
    /// Returns true when no single swap of neighbours would make a match, meaning the board needs a
    /// shuffle. Every possible move it finds is collected in _matchBlocks, and cells of block type
    /// go into _blockFaceAniPos.
    /// </summary>
    bool PreCheckShuffle()
    {
        bool isNonMatch = true;

        _blockFaceAniPos.Clear();

        int[][] numCheck = new int[_arrayBlocks.Length][]; //block check
        int[][] blockCheck = new int[_arrayBlocks.Length][];
        bool[][] helper = new bool[_arrayBlocks.Length][];
        bool[][] colorHelper = new bool[_arrayBlocks.Length][];

        for (int i = 0; i < _arrayBlocks.Length; i++)
        {
            blockCheck[i] = new int[_arrayBlocks[i].Length];
            numCheck[i] = new int[_arrayBlocks[i].Length];
            helper[i] = new bool[_arrayBlocks[i].Length];
            colorHelper[i] = new bool[_arrayBlocks[i].Length];
            for (int j = 0; j < _arrayBlocks[i].Length; j++)
            {
                // −1 marks a cell that takes no part: an empty cell, or a fixed piece that cannot
                // move and is not one of the listed obstacles.
                numCheck[i][j] = -1;
                if (_arrayBlocks[i][j])
                {
                    // A cell takes part if it is free, if it is fixed but movable in some
                    // direction, or if it is one of the listed obstacles (a cloud only when its
                    // shield count is below 3). Those obstacles keep their number so they can
                    // complete a line, but swaps into or out of them are skipped further down.
                    if (!_arrayBlocks[i][j]._isFixed || 
                        (_arrayBlocks[i][j]._isFixed && (_arrayBlocks[i][j]._isFixedAMovable || _arrayBlocks[i][j]._isFixedHMovable || _arrayBlocks[i][j]._isFixedVMovable)) ||
                        (_arrayBlocks[i][j]._isFixed && (StaticValues.IsBubbleObstacle1(_arrayBlocks[i][j]._block._blockType) ||
                                                          StaticValues.IsChainObstacle1(_arrayBlocks[i][j]._block._blockType) ||
                                                          ((StaticValues.IsCloudObstacle2(_arrayBlocks[i][j]._block._blockType) && _arrayBlocks[i][j]._shieldCount < 3) ||
                                                           StaticValues.IsBoxObstacle2(_arrayBlocks[i][j]._block._blockType)))))
                    {
                        blockCheck[i][j] = (int)_arrayBlocks[i][j]._block._blockType;
                        numCheck[i][j] = _arrayBlocks[i][j]._blockNumber;

                        if (_arrayBlocks[i][j]._block._helperType != HelperType.None)
                        {
                            helper[i][j] = true;
                            if (_arrayBlocks[i][j]._block._helperType == HelperType.ColorBomb)
                            {
                                colorHelper[i][j] = true;
                            }
                        }
                        if (StaticValues.IsBlock(_arrayBlocks[i][j]._block._blockType)) //animate array
                        {
                            _blockFaceAniPos.Add(new Vector2(j, i));
                        }
                    }
                }
            }
        }

        // Every cell is tried with its right, left, lower and upper neighbour, so each pair is
        // tested from both sides and may be listed in _matchBlocks twice.
        _matchBlocks.Clear();
        for (int i = 0; i < numCheck.Length; i++)
        {
            for (int j = 0; j < numCheck[i].Length; j++)
            {
                if (numCheck[i][j] < 0)
                {
                    continue;
                }
                for (int idx = 0; idx < 4; idx++)
                {
                    if (i + _checkPos[idx].y < 0 || i + _checkPos[idx].y >= numCheck.Length || j + _checkPos[idx].x < 0 || j + _checkPos[idx].x >= numCheck[i].Length)
                    {
                        continue;
                    }

                    if (numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)] < 0)
                    {
                        continue;
                    }

                    // A sideways swap is skipped when either cell holds 702, and an up-down swap
                    // when either holds 701.
                    if (_checkPos[idx].y == 0 && _checkPos[idx].x != 0 && (numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)] == 702 || numCheck[i][j] == 702))
                    {
                        continue;
                    }
                    else if (_checkPos[idx].y != 0 && _checkPos[idx].x == 0 && (numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)] == 701 || numCheck[i][j] == 701))
                    {
                        continue;
                    }

                    if (
                        StaticValues.IsChainObstacle1((BlockType)blockCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                        || StaticValues.IsBubbleObstacle1((BlockType)blockCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                        || StaticValues.IsBoxObstacle2((BlockType)blockCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                        || StaticValues.IsCloudObstacle2((BlockType)blockCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                        || StaticValues.IsChainObstacle1((BlockType)blockCheck[i][j])
                        || StaticValues.IsBubbleObstacle1((BlockType)blockCheck[i][j])
                        || StaticValues.IsBoxObstacle2((BlockType)blockCheck[i][j])
                        || StaticValues.IsCloudObstacle2((BlockType)blockCheck[i][j])
                        )
                    {
                        continue;
                    }

                    // Simulates the swap in numCheck. The lines are counted from the neighbour's
                    // cell, where the moved number now sits, with counts starting at 0.
                    int tempInt = numCheck[i][j];
                    numCheck[i][j] = numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)];
                    numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)] = tempInt;
                    List<Vector2> wList = new List<Vector2>();
                    wList.Add(new Vector2(j, i));
                    int count = CheckSameWLeftBlocks(numCheck, 0, (int)(j + _checkPos[idx].x), (int)(i + _checkPos[idx].y), wList);
                    count = count + CheckSameWRightBlocks(numCheck, 0, (int)(j + _checkPos[idx].x), (int)(i + _checkPos[idx].y), wList);
                    List<Vector2> hList = new List<Vector2>();
                    hList.Add(new Vector2(j, i));
                    int count2 = CheckSameHDownBlocks(numCheck, 0, (int)(j + _checkPos[idx].x), (int)(i + _checkPos[idx].y), hList);
                    count2 = count2 + CheckSameHUpBlocks(numCheck, 0, (int)(j + _checkPos[idx].x), (int)(i + _checkPos[idx].y), hList);

                    // A count − 1 of 3 or more in either direction is a match. The row list and
                    // the column list are kept separately, so one swap can add both.
                    if (count - 1 >= 3 || count2 - 1 >= 3)
                    {
                        if (count - 1 >= 3)
                        {
                            _matchBlocks.Add(wList);
                        }
                        if (count2 - 1 >= 3)
                        {
                            _matchBlocks.Add(hList);
                        }
                        isNonMatch = false;
                    }

                    // Two helpers swapped together make a move even when no line forms.
                    if (helper[i][j] && helper[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                    {
                        List<Vector2> lineHelper = new List<Vector2>();
                        lineHelper.Add(new Vector2(j, i));
                        lineHelper.Add(new Vector2(j + _checkPos[idx].x, i + _checkPos[idx].y));
                        _matchBlocks.Add(lineHelper);
                        isNonMatch = false;
                    }
                    // A plain number from 1 to 6 moved onto a color bomb also makes a move;
                    // tempInt still holds the moving cell's number from before the swap.
                    if (!helper[i][j])
                    {
                        if (tempInt > 0 && tempInt < 7)
                        {
                            if (colorHelper[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)])
                            {
                                List<Vector2> colorList = new List<Vector2>();
                                colorList.Add(new Vector2(j, i));
                                colorList.Add(new Vector2(j + _checkPos[idx].x, i + _checkPos[idx].y));
                                _matchBlocks.Add(colorList);
                                isNonMatch = false;
                            }
                        }
                    }

                    // Undoes the swap so the next neighbour test starts from the real board.
                    tempInt = numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)];
                    numCheck[(int)(i + _checkPos[idx].y)][(int)(j + _checkPos[idx].x)] = numCheck[i][j];
                    numCheck[i][j] = tempInt;
                }
            }
        }

        return isNonMatch;
    }

    float _helperBreakTime = 0.6f;
    float _helperColorBreakTime = 0.4f;

    public bool _isMapEditor = true;

    /// <summary>
    /// For each column, records the highest and lowest visible row. For each row, records the
    /// leftmost and rightmost visible column. A line with no visible tile keeps -1.
    /// </summary>
    void CheckTopBottom()
    {
        for (int i = 0; i < StaticValues._tileChildCount; i++)
        {
            _topIndex[i] = -1;
            // Rows grow upward with world y, so scanning down from the last row finds the highest
            // visible row. For a column visible from row 2 to row 6, top is 6 and bottom is 2.
            for (int j = StaticValues._blockLineCount - 1; j >= 0; j--)
            {
                if (StaticValues._tiles[j][i]._isVisible)
                {
                    _topIndex[i] = j;
                    break;
                }
            }
        }
        for (int i = 0; i < StaticValues._tileChildCount; i++)
        {
            _bottomIndex[i] = -1;
            for (int j = 0; j < StaticValues._blockLineCount; j++)
            {
                if (StaticValues._tiles[j][i]._isVisible)
                {
                    _bottomIndex[i] = j;
                    break;
                }
            }
        }

        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            _leftIndex[i] = -1;
            for (int j = 0; j < StaticValues._tileChildCount; j++)
            {
                if (StaticValues._tiles[i][j]._isVisible)
                {
                    _leftIndex[i] = j;
                    break;
                }
            }
        }
        for (int i = 0; i < StaticValues._blockLineCount; i++)
        {
            _rightIndex[i] = -1;
            for (int j = StaticValues._tileChildCount - 1; j >= 0; j--)
            {
                if (StaticValues._tiles[i][j]._isVisible)
                {
                    _rightIndex[i] = j;
                    break;
                }
            }
        }
    }
}
