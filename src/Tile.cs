/*
 * Runs one cell of the puzzle board. It keeps the cell's special type, its shield and web layers,
 * its overlay sprites and its outline, and it plays break effects and score popups as children of
 * the cell. The cell's world x and y are used directly as column and row into
 * StaticValues._tiles[y][x]. Neighbours are found by adding the offsets in _checkPos and
 * _checkAround, bounded by StaticValues._tileChildCount (columns) and _blockLineCount (rows). Init
 * caches the SpriteRenderer, so it must run before the other methods, and it ends by calling
 * OnMakeTile, which builds the overlay from the current fields. In map editor mode, touch-up
 * events edit the tile and refresh nearby outlines. During play, OnBreakShield, OnBreakWeb and
 * OnAddTile change the board and the shared StaticValues._tileCount.
 */
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

/// <summary>
/// Expects these child transforms to be assigned in the inspector: _tileImage, _tileSubImage,
/// _addTile, _tileWing and _border. _obstacleImage, _empty and the two web layers are created in
/// code the first time they are needed, if left unset.
/// </summary>
public class Tile : MonoBehaviour {

    /// <summary>
    /// Read only by ShowScore, which takes the colour of _bubbles[blockNum] for block numbers 1 to
    /// 6, so the array needs at least seven entries.
    /// </summary>
    public Material[] _bubbles;
    /// <summary>
    /// Prefab instantiated at most once by OnMakeTile for the GoalDown type. The copy is renamed
    /// "GoalDown" so that FindChild can locate it later.
    /// </summary>
    public GameObject _goalDownObject;
    public SpriteRenderer _frameParticle;
    public SpriteRenderer _blockParticle;

    //타일종류
    public TileType _tileType;
    /// <summary>
    /// Its parity picks the base sprite in Init and Reset: even numbers get _tile1 and odd numbers
    /// get _tile2.
    /// </summary>
    public int _tileNumber; //타일번호
    /// <summary>
    /// Copy of the world position taken in Init and Reset. OnAddTile and editor block placement
    /// read it as grid coordinates. Remove moves the transform to (10000, 10000) without updating
    /// this value.
    /// </summary>
    public Vector3 _pos; //고유번호 포지션

    [Header("Tile Bubble")]
    public Transform _tileImage; //타일들 위에다 올리기 위한 타일 오브젝트
    /// <summary>
    /// Second overlay, used for the arrows and the white-hole ring. It carries looping tweens, so
    /// every reset path calls DOKill on it before changing its pose.
    /// </summary>
    public Transform _tileSubImage; //타일 서브이미지
    /// <summary>
    /// Grow animation for OnAddTile. It copies a tile's base sprite and stretches it to full
    /// height.
    /// </summary>
    public Transform _addTile; //추가되는 타일
    /// <summary>
    /// Shown and faded by SetLightWingTile. Hidden again by Reset and OnRemoveTileObs.
    /// </summary>
    public SpriteRenderer _tileWing;
    /// <summary>
    /// Shield sprite. Created by OnMakeTile when a shield is present, and swapped to fewer layers
    /// by OnBreakShield.
    /// </summary>
    public Transform _obstacleImage; //고체장애물
    /// <summary>
    /// Code indexes [0] and [1] directly, so the serialized list must hold two entries; either may
    /// be null, and OnMakeWeb fills it. The constructor argument only sets capacity, not Count.
    /// Entry 0 is the lower layer and entry 1 the upper layer.
    /// </summary>
    public List<Transform> _webImages = new List<Transform>(2); //거미줄
    /// <summary>
    /// Toggled by the editor's None brush. OnAddTile reads it to decide whether a hidden neighbour
    /// should be grown into the board.
    /// </summary>
    public bool _isVisible = true; //타일 보이는지 안보이는지 구별
    /// <summary>
    /// 1-based position of this tile in StaticValues._warpTile1 or _warpTile2. OnRemoveTileObs
    /// keeps these numbers contiguous.
    /// </summary>
    public int _warpNum; //웜타일 번호

    [Header("Tile Props")]
    public Transform _empty; //비어있는 타일 오브젝트
    /// <summary>
    /// Drives whether OnMakeTile shows the _empty marker. OnAddTile also sets it on cells it grows
    /// or clears.
    /// </summary>
    public bool _isEmpty; //비어있는 타일인지
    /// <summary>
    /// Base tile sprite. Its enabled flag is what CheckBorder treats as "this cell exists". Set
    /// only in Init, so it is null until Init has run.
    /// </summary>
    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Block cover sitting on this tile. Remove and Reset clear it, and editor placement sets it.
    /// </summary>
    public BlockCover _block; //블록

    [Header("Tile Border")]
    public Transform _border;

    /// <summary>
    /// Zeroed by Remove.
    /// </summary>
    public int _addCount;
    /// <summary>
    /// Copied into tempblockNumber on a block placed here by the editor.
    /// </summary>
    public int _blockNumber;

    /// <summary>
    /// Number of shield layers, 0 to 3. While the shield image is showing, each layer is counted
    /// once in StaticValues._tileCount.
    /// </summary>
    public int _shieldCount; //방어막
    /// <summary>
    /// Number of web layers, 0 to 2. OnMakeWeb raises it and caps it at 2; OnBreakWeb lowers it
    /// with a floor of 0.
    /// </summary>
    public int _webCount; //거미줄 장애물 횟수
    /// <summary>
    /// Set by every OnBreakWeb call. Cleared only when the count falls to 0, or by OnRemoveTileObs.
    /// </summary>
    public bool _isBrokenWeb; //웹이 부서졌는지 한번이라도

    /// <summary>
    /// Set by the first Init call. Start then skips a second Init, and later Init calls keep the
    /// cached renderer.
    /// </summary>
    private bool _isStart = false;

    //타일 보더 체크 방향
    private Vector2[] _checkPos = new Vector2[] {
        new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1),
        new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) };

    /// <summary>
    /// Nine offsets including (0,0). Loops over it refresh this tile and all eight neighbours.
    /// _checkPos above holds the same eight offsets without the centre, in a fixed order: 0 to 3
    /// are left, right, down, up, and 4 to 7 are left-up, right-up, left-down, right-down.
    /// CheckBorder and the belt-crossing code rely on that order.
    /// </summary>
    private Vector2[] _checkAround = new Vector2[] {
        new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1), new Vector2(0, 0),
        new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) };

    private void OnEnable()
    {
        // Subscribes only in map editor mode, so in play the touch handler is never attached.
        // BlockController.Instance must already exist when the tile is enabled.
        if(BlockController.Instance._isMapEditor)
        {
            EasyTouch.On_TouchUp += OnTileTouchUp;
        }
    }

    private void OnDisable()
    {
        // Removing a handler that was never added has no effect on a C# event, so the
        // disable-then-destroy sequence is harmless.
        if (BlockController.Instance._isMapEditor)
        {
            EasyTouch.On_TouchUp -= OnTileTouchUp;
        }
    }

    private void OnDestroy()
    {
        // Same guard as OnEnable, so a tile destroyed while still enabled also detaches.
        if(BlockController.Instance._isMapEditor)
        {
            EasyTouch.On_TouchUp -= OnTileTouchUp;
        }
    }

    //보더 설정
    public void CheckBorder()
    {
        // Rebuilds this tile's outline from scratch. The world position is truncated by the int
        // casts below to a column and row.
        Vector2 pos = transform.position; //현재 포지션
        // Walks backwards because DestroyImmediate removes the child at once, shifting the indices
        // of any later children.
        for (int i = _border.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(_border.GetChild(i).gameObject);
        }

        // A hidden tile keeps no outline. The visible neighbours around it draw the edges instead.
        if (_spriteRenderer.enabled)
        {

            // Straight edges. For each in-grid neighbour among left, right, down and up that is
            // hidden, the line piece with the same index is added (0 Line-Left to 3 Line-Top) at
            // sorting order -2.
            for (int l = 0; l < 4; l++)
            {
                if (pos.x + _checkPos[l].x >= 0 && pos.x + _checkPos[l].x < StaticValues._tileChildCount &&
                    pos.y + _checkPos[l].y >= 0 && pos.y + _checkPos[l].y < StaticValues._blockLineCount)
                {
                    float x = pos.x + _checkPos[l].x;
                    float y = pos.y + _checkPos[l].y;

                    if (!StaticValues._tiles[(int)y][(int)x]._spriteRenderer.enabled)
                    {
                        AddBorder(l, -2);
                    }
                }
            }

            //아웃코너 체크
            for (int l = 0; l < 4; l++)
            {
                // Only the left and right offsets are used, via l % 2: l = 0 and 2 test left, and
                // l = 1 and 3 test right. Each is paired with diagonal l + 4. For example, l = 0
                // with a hidden left cell and a visible left-up cell adds piece 8
                // (Corner-LeftTop(in)). l = 3 with a hidden right cell and a visible right-down
                // cell adds piece 11.
                if (pos.x + _checkPos[l % 2].x >= 0 && pos.x + _checkPos[l % 2].x < StaticValues._tileChildCount &&
                   pos.y + _checkPos[l % 2].y >= 0 && pos.y + _checkPos[l % 2].y < StaticValues._blockLineCount)
                {
                    float x = pos.x + _checkPos[l % 2].x;
                    float y = pos.y + _checkPos[l % 2].y;

                    if (!StaticValues._tiles[(int)y][(int)x]._spriteRenderer.enabled)
                    {
                        // The diagonal needs its own bounds check, because the orthogonal cell
                        // being inside the grid says nothing about the row above or below.
                        if (pos.x + _checkPos[l + 4].x >= 0 && pos.x + _checkPos[l + 4].x < StaticValues._tileChildCount &&
                            pos.y + _checkPos[l + 4].y >= 0 && pos.y + _checkPos[l + 4].y < StaticValues._blockLineCount &&
                            StaticValues._tiles[(int)pos.y + (int)_checkPos[l + 4].y][(int)pos.x + (int)_checkPos[l + 4].x]._spriteRenderer.enabled)
                        {
                            AddBorder(l + 8, -1);
                        }
                    }
                }
            }

            //기존 인코너 체크
            for (int l = 4; l < 8; l++)
            {
                // Diagonal corners. If the diagonal cell is in the grid and hidden, and both cells
                // sharing that corner (same column and same row) are also hidden, corner piece l
                // is added (4 to 7, the "(out)" sprites). For example, l = 4 checks (x-1, y+1),
                // then (x, y+1) and (x-1, y).
                float x = pos.x + _checkPos[l].x;
                float y = pos.y + _checkPos[l].y;

                if (x >= 0 && x < StaticValues._tileChildCount &&
                    y >= 0 && y < StaticValues._blockLineCount)
                {
                    if (!StaticValues._tiles[(int)y][(int)x]._spriteRenderer.enabled)
                    {
                        //비활성화 된 타일 있으면 인코너
                        if (!StaticValues._tiles[(int)y][(int)pos.x]._spriteRenderer.enabled &&
                            !StaticValues._tiles[(int)pos.y][(int)x]._spriteRenderer.enabled)
                        {
                            AddBorder(l, -1);
                        }
                    }
                }
                else
                {
                    // The diagonal is off the grid. When its row is valid, this tile must be in
                    // the first or last column. In that case the piece depends only on the
                    // vertical neighbour in the diagonal's row. For example, at x = 0, l = 4 looks
                    // at (0, y+1) and adds Corner-LeftTop(out) when that cell is hidden.
                    if (y >= 0 && y < StaticValues._blockLineCount)
                    {
                        if (pos.x == 0)
                        {
                            if (!StaticValues._tiles[(int)y][(int)pos.x]._spriteRenderer.enabled)
                            {
                                AddBorder(l, -1);
                            }
                        }
                        else if (pos.x == StaticValues._tileChildCount - 1)
                        {
                            if (!StaticValues._tiles[(int)y][(int)pos.x]._spriteRenderer.enabled)
                            {
                                AddBorder(l, -1);
                            }
                        }
                    }

                    // Same rule for the first and last rows: with a valid column, the horizontal
                    // neighbour in this row decides. For example, at y = 0, l = 6 looks at (x-1,
                    // 0).
                    if (x >= 0 && x < StaticValues._tileChildCount)
                    {
                        if (pos.y == 0)
                        {
                            if (!StaticValues._tiles[(int)pos.y][(int)x]._spriteRenderer.enabled)
                            {
                                AddBorder(l, -1);
                            }
                        }
                        else if (pos.y == StaticValues._blockLineCount - 1)
                        {
                            if (!StaticValues._tiles[(int)pos.y][(int)x]._spriteRenderer.enabled)
                            {
                                AddBorder(l, -1);
                            }
                        }
                    }
                }
            }

            //맨 끄트머리 라인 체크
            if (pos.x == 0)
            {
                // Grid edge. The outermost columns and rows always get a line on their outer side,
                // since no neighbour exists there to be tested.
                AddBorder(0, -2);
            }
            else if (pos.x == StaticValues._tileChildCount - 1)
            {
                AddBorder(1, -2);
            }

            // The y checks run independently of the x checks, so a corner cell gets both of its
            // outer lines.
            if (pos.y == 0)
            {
                AddBorder(2, -2);
            }
            else if (pos.y == StaticValues._blockLineCount - 1)
            {
                AddBorder(3, -2);
            }

            //코너 체크
            if (pos.x == 0 && pos.y == 0)
            {
                // Grid corners get the matching outer corner. Row 0 is the bottom, so (0,0) takes
                // LeftBottom (6) and (0, last row) takes LeftTop (4).
                AddBorder(6, -1);
            }
            else if (pos.x == 0 && pos.y == StaticValues._blockLineCount - 1)
            {
                AddBorder(4, -1);
            }
            else if (pos.x == StaticValues._tileChildCount - 1 && pos.y == 0)
            {
                AddBorder(7, -1);
            }
            else if (pos.x == StaticValues._tileChildCount - 1 && pos.y == StaticValues._blockLineCount - 1)
            {
                AddBorder(5, -1);
            }
        }
    }

    //Border 만들기
    private void AddBorder(int index, int order)
    {
        // Piece names double as identity: AddBorder skips an index whose name already exists under
        // _border. Indices 0 to 3 are lines, 4 to 7 outer corners and 8 to 11 inner corners. The
        // four tables below are parallel and indexed by the same value.
        string[] names = new string[] {"Line-Left", "Line-Right", "Line-Bottom",
                                       "Line-Top", "Corner-LeftTop(out)", "Corner-RightTop(out)",
                                       "Corner-LeftBottom(out)", "Corner-RightBottom(out)" ,
                                       "Corner-LeftTop(in)", "Corner-RightTop(in)", "Corner-LeftBottom(in)",
                                       "Corner-RightBottom(in)"  };

        // Local offsets that push each piece to the matching edge or corner of a one-unit tile.
        Vector3[] pos = new Vector3[] { new Vector3(-0.372f, 0f, 0f), new Vector3(0.372f, 0f, 0f), new Vector3(0f, -0.372f, 0f),
                                        new Vector3(0f, 0.372f, 0f), new Vector3(-0.367f, 0.367f, 0f), new Vector3(0.367f, 0.367f, 0f),
                                        new Vector3(-0.367f, -0.367f, 0f), new Vector3(0.367f, -0.367f, 0f),
                                        new Vector3(-0.39f, 0.287f, 0f), new Vector3(0.39f, 0.287f, 0f), new Vector3(-0.39f, -0.287f, 0f),
                                        new Vector3(0.39f, -0.287f, 0f)};

        // Left and right lines are rotated 90 degrees so the single horizontal line sprite stands
        // vertical.
        Vector3[] rot = new Vector3[] { new Vector3(0f, 0f, 90), new Vector3(0f, 0f, 90), new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                        new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                        new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0)};

        // Negative scales mirror one sprite into each orientation. For example, scale (-1,-1)
        // turns the corner sprite into its right-bottom form.
        Vector3[] scale = new Vector3[] { new Vector3(1, 1, 1), new Vector3(1, -1, 1), new Vector3(1, -1, 1), new Vector3(1, 1, 1),
                                          new Vector3(1, 1, 1), new Vector3(-1, 1, 1), new Vector3(1, -1, 1), new Vector3(-1, -1, 1),
                                          new Vector3(-1, 1, 1), new Vector3(1, 1, 1), new Vector3(-1, -1, 1), new Vector3(1, -1, 1)};

        bool isOverlap = false;

        // Several checks in CheckBorder can ask for the same piece, such as the row-edge and
        // diagonal branches both requesting a corner. This scan keeps just one copy.
        for (int i = 0; i < _border.childCount; i++)
        {
            if (_border.GetChild(i).gameObject.name.CompareTo(names[index]) == 0)
            {
                isOverlap = true;
                break;
            }
        }

        if (!isOverlap)
        {
            GameObject border = new GameObject(names[index]);
            // Callers pass -2 for lines and -1 for corners, so corners sort above lines where they
            // overlap.
            border.AddComponent<SpriteRenderer>().sortingOrder = order;
            border.transform.SetParent(_border);
            border.transform.localPosition = pos[index];
            border.transform.localScale = scale[index];
            // Sets world rotation, not local, so the result ignores any rotation on _border.
            border.transform.rotation = Quaternion.Euler(rot[index]);

            // Integer division picks the sprite family: 0 to 3 give 0 (line), 4 to 7 give 1 (outer
            // corner), and 8 to 11 give 2 (inner corner).
            if (index / 4 == 0)
            {
                border.GetComponent<SpriteRenderer>().sprite = MainResources._borderLine;
            }

            if (index / 4 == 1)
            {
                border.GetComponent<SpriteRenderer>().sprite = MainResources._borderOutCorner;
            }

            if (index / 4 == 2)
            {
                border.GetComponent<SpriteRenderer>().sprite = MainResources._borderInCorner;
            }
        }
    }

    
    private void Start()
    {
        // Skips Init if another script already called it before Unity's Start.
        if (!_isStart)
        {
            Init();
        }
    }

    public void Init()
    {
        // The renderer is looked up only on the first call. Later calls reuse the cached
        // reference.
        if (!_isStart)
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        _isStart = true;
        // Refreshed on every call, so calling Init again after the tile has been moved updates its
        // grid position.
        _pos = transform.position;

        if (_tileNumber % 2 == 0)
        {
            _spriteRenderer.sprite = MainResources._tile1;
        }
        else
        {
            _spriteRenderer.sprite = MainResources._tile2;
        }

        // Builds the overlay for whatever type and counters were set before Init.
        OnMakeTile();
    }

    //리셋
    public void Remove()
    {
        // OnRemoveTileObs runs only while an overlay or web layer is showing. It hides those
        // layers and unregisters a warp tile.
        if(IsActive()) 
        OnRemoveTileObs();

        // Turned back on so the tile starts visible, since OnAddTile and the editor can leave it
        // disabled.
        _spriteRenderer.enabled = true;
        _block = null;
        _addCount = 0;
        _shieldCount = 0;
        _webCount = 0;
        _isVisible = true;
        // Counters are zeroed directly here. StaticValues._tileCount is not adjusted for the
        // shield layers dropped this way.
        _isEmpty = false;

        if (_obstacleImage)
            _obstacleImage.gameObject.SetActive(false);

        if (_empty)
            _empty.gameObject.SetActive(false);

        // The GoalDown child exists only if OnMakeTile created it, so it is looked up by name.
        if (transform.FindChild("GoalDown"))
            transform.FindChild("GoalDown").gameObject.SetActive(false);

        _tileType = TileType.None;
        // Parks the tile far off the board. _pos keeps its old value until Init or Reset reads the
        // transform again.
        transform.position = new Vector3(10000f, 10000f, 0f);
    }

    //리셋
    public void Reset()
    {
        // Unlike Remove, Reset keeps _tileType and all counters. It restores the overlay objects,
        // and OnMakeTile at the end redraws them from that state.
        _pos = transform.position;

        if (_tileNumber % 2 == 0)
        {
            _spriteRenderer.sprite = MainResources._tile1;
        }
        else
        {
            _spriteRenderer.sprite = MainResources._tile2;
        }

        _block = null;

        // Deactivating _tileImage first is what lets OnMakeTile rebuild the overlay, since each
        // type branch acts only when the image is inactive.
        _tileImage.gameObject.SetActive(false);
        // Passing true completes the running tweens before killing them. Their end values are then
        // overwritten by the default pose set below, so this order must stay.
        _tileImage.DOKill(true);
        _tileImage.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _tileImage.GetComponent<Animator>().enabled = false;
        // Default overlay pose: pulled 0.3 toward the camera on z and scaled to 0.92.
        // OnRemoveTileObs uses the same values.
        _tileImage.localPosition = new Vector3(0, 0, -0.3f);
        _tileImage.localScale = new Vector3(0.92f, 0.92f, 1f);
        _tileImage.localRotation = Quaternion.Euler(Vector3.zero);

        _tileSubImage.DOKill(true);
        _tileSubImage.localPosition = Vector3.zero;
        _tileSubImage.localRotation = Quaternion.Euler(Vector3.zero);
        _tileSubImage.gameObject.SetActive(false);

        // GoalDown is hidden even though the type is kept, so a GoalDown tile gets it back through
        // OnMakeTile.
        if (transform.FindChild("GoalDown"))
            transform.FindChild("GoalDown").gameObject.SetActive(false);

        // Stops the grow tween of OnAddTile and the wing fade before hiding those objects.
        _addTile.DOKill(true);
        _addTile.gameObject.SetActive(false);
        _tileWing.DOKill(true);
        _tileWing.gameObject.SetActive(false);

        // Redraws the overlay, shield and empty marker from the preserved fields.
        OnMakeTile();
    }

    //망치 타일 파괴 효과
    public void HammerEffect(System.Action callback)
    {
        // Spawns the hammer animation as a child of this tile. callback is invoked without a null
        // check, so it must be supplied.
        GameObject hammer = Instantiate(MainResources._hammerAnimPrefab);
        hammer.transform.SetParent(transform);
        hammer.transform.localPosition = Vector3.zero;

        // Uses integer division for the half point. With 9 columns, 9 / 2 = 4, so columns 0 to 3
        // keep normal scale and columns 4 to 8 are mirrored.
        if(transform.position.x < StaticValues._tileChildCount / 2)
        {
            hammer.transform.localScale = Vector3.one;
        }
        else
        {
            hammer.transform.localScale = new Vector3(-1, 1, 1);
        }

        // The sequence is not stored, so nothing here can cancel it once started.
        Sequence sequence = DOTween.Sequence();
        // After 1.5 s the camera effect runs, and callback is invoked in the same step.
        sequence.AppendInterval(1.5f);
        sequence.AppendCallback(() => {
            BlockController.Instance.CameraEffect(0, 0.05f, 1f);
            callback.Invoke();
        });
    }

    //가로줄 폭탄 타일 파괴 효과
    public void LineHEffect(System.Action callback)
    {
        // Spawns the horizontal line animation and invokes callback after a fixed 1 s.
        GameObject lineH = Instantiate(MainResources._lineHAnimPrefab);
        lineH.transform.SetParent(transform);
        lineH.transform.localPosition = Vector3.zero;
        lineH.transform.localScale = Vector3.one;

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1f);
        sequence.AppendCallback(() => {
            callback.Invoke();
        });
    }

    //세로줄 폭탄 타일 파괴 효과
    public void LineWEffect(System.Action callback)
    {
        // Same as LineHEffect, but with the vertical line prefab.
        GameObject lineW = Instantiate(MainResources._lineWAnimPrefab);
        lineW.transform.SetParent(transform);
        lineW.transform.localPosition = Vector3.zero;
        lineW.transform.localScale = Vector3.one;

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1f);
        sequence.AppendCallback(() => {
            callback.Invoke();
        });
    }

    //폭탄 타일 파괴 효과
    public void BombEffect(System.Action callback)
    {
        // Spawns the bomb animation as a child of this tile.
        GameObject bomb = Instantiate(MainResources._bombAnimPrefab);
        bomb.transform.SetParent(transform);
        bomb.transform.localPosition = Vector3.zero;
        bomb.transform.localScale = Vector3.one;

        Sequence sequence = DOTween.Sequence();
        // Timeline: the camera effect runs at 0.5 s and callback at 1.0 s.
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(() =>
        {
            BlockController.Instance.CameraEffect(0, 0.05f, 0.5f);
        });
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(() => {
            callback.Invoke();
        });
    }

    //일반 블록 파괴 시 파티클
    public void ParticleNormal(int blockNum, int brokenScore)
    {
        // Only block numbers 1 to 6 produce anything. Other values skip the sound, the particle
        // and the score popup alike.
        if (blockNum > 0 && blockNum <= 6)
        {
            SoundResource.Instance.PlayBlockBreak();

            GameObject ef = Instantiate(MainResources._normalEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localScale = Vector3.one;
            // z of -1 places the particle in front of the tile and its overlays, which sit at -0.3
            // to -1.
            ef.transform.localPosition = new Vector3(0, 0, -1);

            ShowScore(blockNum, brokenScore);
        }
    }

    //점수
    public void ShowScore(int blockNum, int brokenScore)
    {
        // A score of zero or less shows no popup.
        if (brokenScore > 0)
        {
            GameObject scoreText = Instantiate(MainResources._scorePrefab);

            scoreText.transform.SetParent(transform);
            scoreText.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            scoreText.transform.localPosition = Vector3.zero;
            // Requires a ScoreCanvas component on the score prefab.
            scoreText.GetComponent<ScoreCanvas>().SetScore(brokenScore);

            // The popup rises to local y 0.3 over 0.65 s and is destroyed when the move completes.
            scoreText.transform.DOLocalMoveY(0.3f, 0.65f).OnComplete(() =>
            {
                DestroyImmediate(scoreText);
            });

            // Each digit child and its first grandchild fade out over 0.2 s after a 0.45 s delay.
            // The fade therefore ends at 0.65 s, the same moment the rise ends.
            for(int i=0; i<scoreText.transform.childCount; i++)
            {
                scoreText.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.45f);
                scoreText.transform.GetChild(i).GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetDelay(0.45f);

                // Only the digit sprite itself is tinted with the block's bubble colour. The
                // grandchild keeps its own colour.
                if (blockNum > 0 && blockNum <= 6)
                {
                    scoreText.transform.GetChild(i).GetComponent<SpriteRenderer>().color = _bubbles[blockNum].color;
                }
            }
        }
    }

    //구름 타일 파괴 시 파티클
    public void ParticleCloud()
    {
        // The sound plays even when no cloud prefab is assigned. Only the particle is optional.
        SoundResource.Instance.PlayCloudBreak();

        if (MainResources._cloudEffectPrefab != null)
        {
            GameObject ef = Instantiate(MainResources._cloudEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localPosition = Vector3.zero;
            ef.transform.localScale = Vector3.one;
        }
    }

    //물방울 타일 파괴 시 파티클
    public void ParticleBubble()
    {
        // The sound always plays. The particle appears only if the bubble prefab is set.
        SoundResource.Instance.PlayBubbleBreak();

        if (MainResources._bubbleEffectPrefab != null)
        {
            GameObject ef = Instantiate(MainResources._bubbleEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localPosition = Vector3.zero;
            ef.transform.localScale = Vector3.one;
        }
    }

    //독 타일 파괴 시 파티클
    public void ParticlePoison()
    {
        // The sound always plays. The particle appears only if the poison prefab is set.
        SoundResource.Instance.PlayPoisonBreak();

        if (MainResources._poisonEffectPrefab != null)
        {
            GameObject ef = Instantiate(MainResources._poisonEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localPosition = Vector3.zero;
            ef.transform.localScale = Vector3.one;
        }
    }

    //용암 타일 파괴 시 파티클
    public void ParticleLava()
    {
        // Plays no sound and always instantiates the lava prefab.
        GameObject ef = Instantiate(MainResources._lavaEffectPrefab);
        ef.transform.SetParent(transform);
        ef.transform.localPosition = Vector3.zero;
        ef.transform.localScale = Vector3.one;
    }

    //낙엽 타일 파괴 시 파티클
    public void ParticleWeb(int count)
    {
        // count selects the prefab by index, so the list needs more than count entries. With two
        // prefabs, count 1 uses index 1 and count 2 shows nothing. OnBreakWeb passes the layer
        // number minus one.
        if (MainResources._webEffectPrefab.Count >= count + 1)
        {
            // A negative count that passes the length check falls back to the first prefab.
            if(count <= 0)
            {
                count = 0;
            }

            if (MainResources._webEffectPrefab[count] != null)
            {
                GameObject ef = Instantiate(MainResources._webEffectPrefab[count]);
                ef.transform.SetParent(transform);
                ef.transform.localPosition = Vector3.zero;
                ef.transform.localScale = Vector3.one;
            }
        }
    }

    //상자 타일 파괴 시 파티클
    public void ParticleBox(int count)
    {
        // The sound plays before the index check, so it is heard even when no particle is spawned.
        SoundResource.Instance.PlayBoxBreak();

        // Same selection rule as ParticleWeb: index count, with negative values moved to 0.
        if (MainResources._boxEffectPrefab.Count >= count + 1)
        {
            if (count <= 0)
            {
                count = 0;
            }

            if (MainResources._boxEffectPrefab[count] != null)
            {
                GameObject ef = Instantiate(MainResources._boxEffectPrefab[count]);
                ef.transform.SetParent(transform);
                ef.transform.localPosition = Vector3.zero;
                ef.transform.localScale = Vector3.one;
            }
        }
    }

    //얼음 타일 파괴 시 파티클
    public void ParticleIce(int count)
    {
        // Always plays the ice sound and spawns one prefab, whatever count is.
        SoundResource.Instance.PlayIceBreak();

        if (MainResources._iceEffectPrefab != null)
        {
            GameObject ef = Instantiate(MainResources._iceEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localPosition = Vector3.zero;
            ef.transform.localScale = Vector3.one;
        }
    }

    //사슬 타일 파괴 시 파티클
    public void ParticleChain()
    {
        // The sound always plays. The particle appears only if the chain prefab is set.
        SoundResource.Instance.PlayChainBreak();

        if (MainResources._chainEffectPrefab != null)
        {
            GameObject ef = Instantiate(MainResources._chainEffectPrefab);
            ef.transform.SetParent(transform);
            ef.transform.localPosition = Vector3.zero;
            ef.transform.localScale = Vector3.one;
        }
    }

    //눈 덩이 파괴 시 파티클
    public void ParticleMBox()
    {
        // Plays the snow sound and always instantiates the snow prefab.
        SoundResource.Instance.PlaySnowBreak();

        GameObject ef = Instantiate(MainResources._snowEffectPrefab);
        ef.transform.SetParent(transform);
        ef.transform.localPosition = Vector3.zero;
        ef.transform.localScale = Vector3.one;
    }

    //고체 장애물 파괴 시 파티클
    public void ParticleTileObstacle()
    {
        // The sound plays even when no particle matches the current layer count.
        SoundResource.Instance.PlayBiscuitBreak();

        // The prefab index is the current layer count minus one. OnBreakShield therefore calls
        // this before decrementing: breaking from 3 layers uses index 2. Nothing spawns when
        // _shieldCount is 0 or larger than the list.
        if (MainResources._tileEffectPrefab.Count >= _shieldCount && _shieldCount > 0)
        {
            if (MainResources._tileEffectPrefab[_shieldCount - 1] != null)
            {
                GameObject ef = Instantiate(MainResources._tileEffectPrefab[_shieldCount - 1]);
                ef.transform.SetParent(transform);
                ef.transform.localPosition = Vector3.zero;
                ef.transform.localScale = Vector3.one;
            }
        }
    }

    //세로방향 폭탄 효과
    public void OnLineVEffect()
    {
        // Reuses the line bomb prefab and turns it 90 degrees for the vertical direction.
        // OnLineHEffect uses the same prefab unrotated.
        GameObject dir = Instantiate(MainResources._lineBombEffectPrefab);
        dir.transform.SetParent(transform);
        dir.transform.localScale = Vector3.one;
        dir.transform.localPosition = new Vector3(0, 0, -1);
        dir.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90));
        // Expects two children carrying TrailRenderers, which are raised to sorting order 4.
        dir.transform.GetChild(0).GetComponent<TrailRenderer>().sortingOrder = 4;
        dir.transform.GetChild(1).GetComponent<TrailRenderer>().sortingOrder = 4;

        // Requires an AutoDestroy component on the prefab. Its maxTime is used as the effect's
        // lifetime.
        float autoDestroyTime = dir.GetComponent<AutoDestroy>().maxTime;

        Sequence seq = DOTween.Sequence();
        // The sound is timed to the middle of the effect's lifetime. With maxTime 1.2 it plays at
        // 0.6 s.
        seq.AppendInterval(autoDestroyTime / 2f);
        seq.AppendCallback(() => {
            SoundResource.Instance.PlayLineBomb();
        });
    }

    //가로방향 폭탄 효과
    public void OnLineHEffect()
    {
        // Same as OnLineVEffect but without rotation, giving the horizontal direction.
        GameObject dir = Instantiate(MainResources._lineBombEffectPrefab);
        dir.transform.SetParent(transform);
        dir.transform.localScale = Vector3.one;
        dir.transform.localPosition = new Vector3(0, 0, -1);
        dir.transform.GetChild(0).GetComponent<TrailRenderer>().sortingOrder = 4;
        dir.transform.GetChild(1).GetComponent<TrailRenderer>().sortingOrder = 4;

        // The sound plays halfway through the prefab's AutoDestroy lifetime.
        float autoDestroyTime = dir.GetComponent<AutoDestroy>().maxTime;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(autoDestroyTime / 2f);
        seq.AppendCallback(() => {
            SoundResource.Instance.PlayLineBomb();
        });
    }

    //주변에 폭탄 효과
    public void OnBombEffect(int blockNum)
    {
        // Spawns the cross bomb prefab in front of the tile. Its sound plays at half its
        // AutoDestroy lifetime.
        GameObject bomb = Instantiate(MainResources._crossBombEffectPrefab);
        bomb.transform.SetParent(transform);
        bomb.transform.localScale = Vector3.one;
        bomb.transform.localPosition = new Vector3(0, 0, -1);

        float autoDestroyTime = bomb.GetComponent<AutoDestroy>().maxTime;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(autoDestroyTime / 2f);
        seq.AppendCallback(() => {
            SoundResource.Instance.PlayCrossBomb();
        });
    }

    //2배 큰 주변에 폭탄 효과
    public void OnDoubleBombEffect(int blockNum)
    {
        // Same timing as OnBombEffect, but with the larger cross bomb prefab.
        GameObject bomb = Instantiate(MainResources._doubleCrossBombEffectPrefab);
        bomb.transform.SetParent(transform);
        bomb.transform.localScale = Vector3.one;
        bomb.transform.localPosition = new Vector3(0, 0, -1);

        float autoDestroyTime = bomb.GetComponent<AutoDestroy>().maxTime;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(autoDestroyTime / 2f);
        seq.AppendCallback(() => {
            SoundResource.Instance.PlayCrossBomb();
        });
    }

    public void OnSmallBombEffect(float dt)
    {

    }

    //맵 에디터 타일 터치 이벤트
    public void OnTileTouchUp(Gesture gesture)
    {
        // EasyTouch raises the event on every subscribed tile, so each tile ignores touches that
        // did not pick its own GameObject.
        if (gesture.pickedObject != gameObject)
        {
            return;
        }

        // Repeats the editor check from OnEnable, in case the handler remains attached after the
        // mode changes.
        if (!BlockController.Instance._isMapEditor)
        {
            return;
        }

        if (StaticValues._isRunning)
        {
            return;
        }

        // Editing is blocked while any of these end-of-game choices is pending.
        if (StaticValues._endGameType == EndGameType.Continue ||
            StaticValues._endGameType == EndGameType.GoToMap ||
            StaticValues._endGameType == EndGameType.EmptyHeart)
        {
            return;
        }

        // Any non-tile-obstacle brush places a block. It takes the head of the
        // BlockController._blocks pool, so the pool must not be empty.
        if (StaticValues._selectedItemNum != BlockType.None && !StaticValues.IsTileObs(StaticValues._selectedItemNum))
        {
            BlockController.Instance._blocks[0].transform.parent = BlockController.Instance.transform;
            // Uses the cached _pos, so Init or Reset must have run after the tile was positioned.
            BlockController.Instance._blocks[0].transform.position = new Vector3(_pos.x, _pos.y);
            _block = BlockController.Instance._blocks[0];
            _block.gameObject.SetActive(true);
            // Both the cover and its inner block are initialised before the cover is removed from
            // the pool.
            BlockController.Instance._blocks[0].Init();
            BlockController.Instance._blocks[0]._block.Init();
            _block.tempblockNumber = _blockNumber;
            BlockController.Instance._blocks.RemoveAt(0);
            // The placed block is also recorded in StaticValues._tempBlocks.
            StaticValues._tempBlocks.Add(_block);
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle1)
        {
            // Tapping again with a shield already on removes it and takes its layers back off the
            // tile counter, whichever brush laid it. The counter is clamped at 0.
            if (_shieldCount > 0)
            {
                StaticValues._tileCount -= _shieldCount;
                _shieldCount = 0;

                if (StaticValues._tileCount < 0)
                {
                    StaticValues._tileCount = 0;
                }

                if (_obstacleImage)
                    _obstacleImage.gameObject.SetActive(false);

                return;
            }

            // Otherwise a one-layer shield is added. OnMakeTile shows the first shield sprite and
            // adds 1 to _tileCount.
            _shieldCount = 1;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle2)
        {
            if (_shieldCount > 0)
            {
                StaticValues._tileCount -= _shieldCount;
                _shieldCount = 0;

                if (StaticValues._tileCount < 0)
                {
                    StaticValues._tileCount = 0;
                }

                if (_obstacleImage)
                    _obstacleImage.gameObject.SetActive(false);

                return;
            }

            // A two-layer shield. OnMakeTile adds 2 to _tileCount when the shield image first
            // appears.
            _shieldCount = 2;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle3)
        {
            if (_shieldCount > 0)
            {
                StaticValues._tileCount -= _shieldCount;
                _shieldCount = 0;

                if (StaticValues._tileCount < 0)
                {
                    StaticValues._tileCount = 0;
                }

                if (_obstacleImage)
                    _obstacleImage.gameObject.SetActive(false);

                return;
            }

            // A three-layer shield, adding 3 to _tileCount.
            _shieldCount = 3;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle4)
        {
            // For overlay brushes, tapping a tile that already shows an overlay or web clears it,
            // whatever kind it is. A second tap is needed to apply the new brush.
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            _tileType = TileType.Warp1;
            StaticValues._warpTile1.Add(this);
            // The number is read after Add, so it is 1-based. The third warp of this kind gets 3.
            _warpNum = StaticValues._warpTile1.Count;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle5)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            _tileType = TileType.Warp2;
            StaticValues._warpTile2.Add(this);
            // Same numbering as Warp1, but in the second warp list.
            _warpNum = StaticValues._warpTile2.Count;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle6)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // OnMakeTile draws the grow-upward marker and its bouncing arrow.
            _tileType = TileType.AddUp;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle7)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // The grow-downward counterpart of the AddUp brush.
            _tileType = TileType.AddDown;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle8)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Shows the black hole sprite on the overlay.
            _tileType = TileType.BlackHole;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle9)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // OnMakeTile adds the rotating ring on the sub image.
            _tileType = TileType.WhiteHole;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle10)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Shows the goal-up sprite on the overlay.
            _tileType = TileType.GoalUp;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle11)
        {
            // GoalDown lives in its own child rather than _tileImage, so IsActive cannot see it
            // and this brush checks the child directly.
            if (transform.FindChild("GoalDown") && transform.FindChild("GoalDown").gameObject.activeSelf)
            {
                OnRemoveTileObs();
                return;
            }

            _tileType = TileType.GoalDown;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle13)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Belt brushes. In editor mode, OnMakeTile may turn this into a crossing type based on
            // the neighbours.
            _tileType = TileType.MoveUp;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle14)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Checks the left and right neighbours for horizontal belts to form a crossing.
            _tileType = TileType.MoveDown;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle15)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Checks the up and down neighbours for vertical belts to form a crossing.
            _tileType = TileType.MoveLeft;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle16)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            // Also checks the up and down neighbours, like MoveLeft.
            _tileType = TileType.MoveRight;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle12) //비어있는 타일
        {
            // Toggles the empty marker regardless of any overlay on the tile.
            _isEmpty = !_isEmpty;
            OnMakeTile();
        }
        else if (StaticValues._selectedItemNum == BlockType.TileObstacle17)
        {
            if (IsActive())
            {
                OnRemoveTileObs();
                return;
            }

            _tileType = TileType.Web;
            // Resetting the counter first makes OnMakeWeb show the lower layer, after which the
            // count becomes 1.
            _webCount = 0;
            OnMakeWeb(0f);
        }   
        else if (StaticValues._selectedItemNum == BlockType.None)
        {
            // The None brush toggles whether the cell exists at all. Hiding the base sprite is
            // what CheckBorder reads.
            _isVisible = !_isVisible;
            _spriteRenderer.enabled = _isVisible;

            // Every outline in the 3x3 block depends on this cell's visibility, so this tile and
            // its eight neighbours are rebuilt.
            for (int l = 0; l < _checkAround.Length; l++)
            {
                Vector2 pos = transform.position; //현재 포지션

                if (pos.x + _checkAround[l].x >= 0 && pos.x + _checkAround[l].x < StaticValues._tileChildCount &&
                    pos.y + _checkAround[l].y >= 0 && pos.y + _checkAround[l].y < StaticValues._blockLineCount)
                {
                    StaticValues._tiles[(int)pos.y + (int)_checkAround[l].y][(int)pos.x + (int)_checkAround[l].x].CheckBorder();
                }
            }
        }
    }

    //타일 뭔가 활성화 되어있는지
    private bool IsActive()
    {
        // Counts only the main overlay and the lower web layer. Shields, GoalDown and the empty
        // marker are ignored, so those never block an overlay brush.
        if ((_tileImage && _tileImage.gameObject.activeSelf) ||
           (_webImages[0] && _webImages[0].gameObject.activeSelf))
        {
            return true;
        }


        return false;
    }

    //현재 타일 무늬 설정
    public void OnMakeTile()
    {
        // Each type branch configures _tileImage only while it is inactive. Calling again for the
        // same type therefore neither restarts tweens nor resets the pose. Callers deactivate the
        // image first, as Reset and OnRemoveTileObs do, to force a rebuild.
        if (_tileType == TileType.Warp1)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                // Warp1 sits 0.37 below centre. Warp2 below is offset the same amount upward.
                _tileImage.localPosition = new Vector3(0, -0.37f, -0.3f);
                _tileImage.localScale = new Vector3(0.97f, 0.97f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileWarp1;
            }
        }
        else if (_tileType == TileType.Warp2)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.localPosition = new Vector3(0, 0.37f, -0.3f);
                _tileImage.localScale = new Vector3(0.97f, 0.97f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileWarp2;
            }
        }
        else if (_tileType == TileType.AddUp)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                // The AddUp marker is drawn near the top edge, 0.335 above centre, and 1 toward
                // the camera.
                _tileImage.localPosition = new Vector3(0, 0.335f, -1f);
                _tileImage.localScale = new Vector3(0.9f, 0.9f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileAddUp;

                _tileSubImage.gameObject.SetActive(true);
                _tileSubImage.localPosition = new Vector3(0, 0, 0);
                _tileSubImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileArrowUp;
                // A relative yoyo that loops forever: the arrow bobs 0.1 up and back, taking 0.5 s
                // each way.
                _tileSubImage.DOLocalMoveY(0.1f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else if (_tileType == TileType.AddDown)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.localPosition = new Vector3(0, -0.335f, -1f);
                _tileImage.localScale = new Vector3(0.9f, 0.9f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileAddDown;

                _tileSubImage.gameObject.SetActive(true);
                _tileSubImage.localPosition = new Vector3(0, 0, 0);
                _tileSubImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileArrowDown;
                // Same bounce as AddUp, but downward by 0.1.
                _tileSubImage.DOLocalMoveY(-0.1f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else if (_tileType == TileType.BlackHole)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                // Sets no position or scale, so the black hole keeps the default pose set by Reset
                // or OnRemoveTileObs.
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBlackHole;
            }
        }
        else if (_tileType == TileType.WhiteHole)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.localPosition = new Vector3(0, 0f, -1);
                _tileImage.localScale = new Vector3(0.9f, 0.9f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileWhiteHole;

                _tileSubImage.gameObject.SetActive(true);
                _tileSubImage.localPosition = new Vector3(0, 0, 0);
                _tileSubImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileWhiteHoleCircle;
                // The ring turns a relative -180 degrees every 3 s at linear speed, looping
                // without end.
                _tileSubImage.DOLocalRotate(new Vector3(0, 0, -180), 3f, RotateMode.Fast).SetEase(Ease.Linear).SetRelative(true).SetLoops(-1);
            }
        }
        else if (_tileType == TileType.GoalUp)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.localPosition = new Vector3(0, 0.32f, -1f);
                _tileImage.localScale = new Vector3(1f, 1f, 1f);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileGoalUp;
            }
        }
        else if (_tileType == TileType.GoalDown)
        {
            // The GoalDown child is created once from the prefab. Later calls only reactivate it.
            if (transform.FindChild("GoalDown") == null)
            {
                GameObject go = Instantiate(_goalDownObject);
                go.name = "GoalDown";
                go.transform.SetParent(transform);
                go.transform.localPosition = new Vector3(0, -0.65f, -1);
                go.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            }
            else
            {
                Transform goalDown = transform.FindChild("GoalDown");
                goalDown.gameObject.SetActive(true);
            }
        }
        else if (_tileType == TileType.MoveUp)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltUp;

                // Belt crossings are worked out only in the editor. In play, the stored crossing
                // type is drawn by the IsTileCrossBelt branch below.
                if (BlockController.Instance._isMapEditor)
                {
                    Vector2 pos = transform.position; //현재 포지션

                    // Looks at the left then the right neighbour. When both hold horizontal belts,
                    // the right neighbour is checked last and sets the final type.
                    for (int l = 0; l < 2; l++)
                    {
                        float y = pos.y + _checkPos[l].y;
                        float x = pos.x + _checkPos[l].x;

                        if (x >= 0 && x < StaticValues._tileChildCount &&
                            y >= 0 && y < StaticValues._blockLineCount)
                        {
                            if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRight ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRightUpCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRightDownCross)
                            {
                                // A rightward neighbour makes this an up-right crossing, with the
                                // cross sprite turned 180 degrees.
                                _tileType = TileType.MoveUpRightCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
                            }
                            else if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeft ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeftUpCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeftDownCross)
                            {
                                // A leftward neighbour makes this an up-left crossing, with the
                                // cross sprite turned 90 degrees.
                                _tileType = TileType.MoveUpLeftCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90));
                            }
                        }
                    }
                }
            }
        }
        else if (_tileType == TileType.MoveDown)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltDown;

                if (BlockController.Instance._isMapEditor)
                {
                    Vector2 pos = transform.position; //현재 포지션

                    // Same scan as MoveUp. Right gives 270 degrees and left gives 0 degrees.
                    for (int l = 0; l < 2; l++)
                    {
                        float y = pos.y + _checkPos[l].y;
                        float x = pos.x + _checkPos[l].x;

                        if (x >= 0 && x < StaticValues._tileChildCount &&
                            y >= 0 && y < StaticValues._blockLineCount)
                        {
                            if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRight ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRightUpCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveRightDownCross)
                            {
                                _tileType = TileType.MoveDownRightCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 270));
                            }
                            else if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeft ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeftUpCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveLeftDownCross)
                            {
                                _tileType = TileType.MoveDownLeftCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
                            }
                        }
                    }
                }
            }
        }
        else if (_tileType == TileType.MoveLeft)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltLeft;

                if (BlockController.Instance._isMapEditor)
                {
                    Vector2 pos = transform.position; //현재 포지션

                    // Offsets 2 and 3 are down and up, so vertical belts are checked. When both
                    // match, the upper neighbour wins.
                    for (int l = 2; l < 4; l++)
                    {
                        float y = pos.y + _checkPos[l].y;
                        float x = pos.x + _checkPos[l].x;

                        if (x >= 0 && x < StaticValues._tileChildCount &&
                            y >= 0 && y < StaticValues._blockLineCount)
                        {
                            if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUp ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUpLeftCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUpRightCross)
                            {
                                // An upward neighbour gives the left-up crossing at 270 degrees. A
                                // downward neighbour gives the left-down crossing at 180 degrees.
                                _tileType = TileType.MoveLeftUpCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 270));
                            }
                            else if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDown ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDownLeftCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDownRightCross)
                            {
                                _tileType = TileType.MoveLeftDownCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
                            }
                        }
                    }
                }
            }
        }
        else if (_tileType == TileType.MoveRight)
        {
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltRight;

                if (BlockController.Instance._isMapEditor)
                {
                    Vector2 pos = transform.position; //현재 포지션

                    // Scans down then up, like MoveLeft. Upward gives 0 degrees and downward gives
                    // 90 degrees.
                    for (int l = 2; l < 4; l++)
                    {
                        float y = pos.y + _checkPos[l].y;
                        float x = pos.x + _checkPos[l].x;

                        if (x >= 0 && x < StaticValues._tileChildCount &&
                            y >= 0 && y < StaticValues._blockLineCount)
                        {
                            if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUp ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUpLeftCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveUpRightCross)
                            {
                                _tileType = TileType.MoveRightUpCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0));
                            }
                            else if (StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDown ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDownLeftCross ||
                                StaticValues._tiles[(int)y][(int)x]._tileType == TileType.MoveDownRightCross)
                            {
                                _tileType = TileType.MoveRightDownCross;
                                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;
                                _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90));
                            }
                        }
                    }
                }
            }
        }
        else if(StaticValues.IsTileCrossBelt(_tileType))
        {
            // Redraws a stored crossing type. The rotations match those the editor branches set,
            // for example MoveUpRightCross at 180 degrees. Each of the four angles is shared by
            // two crossing types.
            if (!_tileImage.gameObject.activeSelf)
            {
                _tileImage.gameObject.SetActive(true);
                _tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileBeltCross;

                if (_tileType == TileType.MoveRightUpCross || _tileType == TileType.MoveDownLeftCross)
                {
                    _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0));
                }
                if (_tileType == TileType.MoveUpLeftCross || _tileType == TileType.MoveRightDownCross)
                {
                    _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90));
                }
                if (_tileType == TileType.MoveUpRightCross || _tileType == TileType.MoveLeftDownCross)
                {
                    _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
                }
                if (_tileType == TileType.MoveDownRightCross || _tileType == TileType.MoveLeftUpCross)
                {
                    _tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 270));
                }
            }
        }
        else if (_tileType == TileType.Web)
        {
            // Recreates the web only when its lower layer is missing or hidden. _webCount restarts
            // at 0 and OnMakeWeb brings it to 1.
            if (_webImages[0] && !_webImages[0].gameObject.activeSelf)
            {
                _tileType = TileType.Web;
                _webCount = 0;
                OnMakeWeb(0f);
            }
            else if (!_webImages[0])
            {
                _tileType = TileType.Web;
                _webCount = 0;
                OnMakeWeb(0f);
            }
        }

        if (_shieldCount > 0)
        {
            // The shield object is created hidden, so the branch below treats it as newly shown
            // and counts its layers.
            if (!_obstacleImage)
            {
                GameObject go = new GameObject("Obstable");
                go.AddComponent<SpriteRenderer>();
                _obstacleImage = go.transform;
                _obstacleImage.SetParent(transform);
                _obstacleImage.localPosition = new Vector3(0, 0, 0);
                _obstacleImage.localScale = new Vector3(0.95f, 0.95f, 1f);
                _obstacleImage.GetComponent<SpriteRenderer>().sortingOrder = 1;
                _obstacleImage.gameObject.SetActive(false);
            }
        }

        if (_shieldCount == 1)
        {
            // _tileCount is raised only when the image goes from hidden to shown, so repeat calls
            // do not count twice. If _shieldCount changes while the image is already showing,
            // neither the sprite nor the counter changes here.
            if (_obstacleImage && !_obstacleImage.gameObject.activeSelf)
            {
                _obstacleImage.gameObject.SetActive(true);
                _obstacleImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileSnow1;
                StaticValues._tileCount++;
            }
        }
        else if (_shieldCount == 2)
        {
            if (_obstacleImage && !_obstacleImage.gameObject.activeSelf)
            {
                _obstacleImage.gameObject.SetActive(true);
                _obstacleImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileSnow2;
                // Two layers add 2 at once. OnBreakShield later removes them one at a time.
                StaticValues._tileCount += 2;
            }
        }
        else if (_shieldCount == 3)
        {
            if (_obstacleImage && !_obstacleImage.gameObject.activeSelf)
            {
                _obstacleImage.gameObject.SetActive(true);
                _obstacleImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileSnow3;
                StaticValues._tileCount += 3;
            }
        }

        // Created lazily on first use. Sorting order 3 and threefold scale let the marker cover
        // the tile. SetView builds the same object.
        if(!_empty)
        {
            GameObject go = new GameObject("Empty");
            go.AddComponent<SpriteRenderer>().sortingOrder = 3;
            _empty = go.transform;
            _empty.SetParent(transform);
            _empty.localPosition = new Vector3(0, 0, 0);
            _empty.localScale = new Vector3(3f, 3f, 1f);
            _empty.GetComponent<SpriteRenderer>().sprite = MainResources._alien2;
        }

        // Applied on every call, so the marker always follows the current _isEmpty value.
        _empty.gameObject.SetActive(_isEmpty);
    }

    //방어막 깨짐
    public void OnBreakShield()
    {
        // Removes one layer per call. The sprite steps from 3 layers to 2, to 1, then hidden.
        // _tileCount falls by one with a floor of 0. The particle reads the layer count before the
        // decrement below.
        if (_shieldCount == 3)
        {
            if (_obstacleImage)
            {
                _obstacleImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileSnow2;
            }

            StaticValues._tileCount--;

            if (StaticValues._tileCount < 0)
            {
                StaticValues._tileCount = 0;
            }

            ParticleTileObstacle();
        }
        else if (_shieldCount == 2)
        {
            // Two layers remaining: show the one-layer sprite and remove one count.
            if (_obstacleImage)
            {
                _obstacleImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileSnow1;
            }

            StaticValues._tileCount--;

            if (StaticValues._tileCount < 0)
            {
                StaticValues._tileCount = 0;
            }

            ParticleTileObstacle();
        }
        else if (_shieldCount == 1)
        {
            // Last layer: the shield image is hidden instead of changing sprite.
            if (_obstacleImage)
            {
                _obstacleImage.gameObject.SetActive(false);
            }

            StaticValues._tileCount--;

            if (StaticValues._tileCount < 0)
            {
                StaticValues._tileCount = 0;
            }

            ParticleTileObstacle();
        }

        // Reads _obstacleImage without a check. A positive count means OnMakeTile has already
        // created the object.
        if(_shieldCount > 0)
        {
            Vector2 uiScale = _obstacleImage.transform.localScale;
            uiScale = new Vector2(uiScale.x * 1.5f, uiScale.y * 1.5f);

            if (!BlockController.Instance._isMapEditor)
            {
                // Outside the editor, a mission animation starts at this tile at 1.5 times the
                // shield scale, with the counter already lowered. It always uses the one-layer
                // shield sprite.
                GameUIEvent.Instance.OnMissionAnimation(MainResources._tileSnow1, transform.position, uiScale, StaticValues._tileCount);
            }
        }
        // With a floor at 0, a call with no shield leaves the count at zero and only counts,
        // animates or plays particles when a layer existed.
        _shieldCount--;

        if (_shieldCount <= 0)
        {
            _shieldCount = 0;
        }
    }

    /// <summary>
    /// Removes one web layer per call. At 2 layers the upper sprite is hidden immediately. At 1
    /// layer the lower sprite starts fading at 0.3 s for 0.5 s while growing to 1.5 scale over 0.8
    /// s, and is then hidden. Each step plays the particle for index _webCount - 1.
    /// </summary>
    public void OnBreakWeb()
    {
        if (_webCount == 2)
        {
            if (_webImages[1])
            {
                _webImages[1].gameObject.SetActive(false);
            }

            ParticleWeb(_webCount - 1);
        }
        else if (_webCount == 1)
        {
            if (_webImages[0])
            {
                _webImages[0].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.3f);
                _webImages[0].DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.8f).OnComplete(() =>
                {
                    // After the fade, colour and scale are restored so that OnMakeWeb can show
                    // this layer again from a clean state.
                    _webImages[0].gameObject.SetActive(false);
                    _webImages[0].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    _webImages[0].localScale = new Vector3(0.9f, 0.9f, 0.9f);
                });
            }

            ParticleWeb(_webCount - 1);
        }

        // Set even when no layer existed. It stays true after a break from 2 layers to 1 and is
        // cleared only when the last layer goes.
        _isBrokenWeb = true;

        if(_webCount > 0)
        {
            _webCount--;

            if (_webCount <= 0)
            {
                _webCount = 0;
                _isBrokenWeb = false;
                // The Web type is dropped once no layer is left. Any other type the tile carries
                // is kept.
                if (_tileType == TileType.Web)
                    _tileType = TileType.None;
            }
        }
    }

    //거미줄 타일 만들기
    public void OnMakeWeb(float delayTime)
    {
        // Both layers are created hidden on first use. The lower layer uses sorting order 1 and
        // the upper layer 7, so the second web draws above blocks and the first.
        if (!_webImages[0])
        {
            GameObject go = new GameObject("Web1");
            go.AddComponent<SpriteRenderer>();
            _webImages[0] = go.transform;
            _webImages[0].SetParent(transform);
            _webImages[0].localPosition = new Vector3(0, 0, 0);
            _webImages[0].GetComponent<SpriteRenderer>().sprite = MainResources._tileWeb1;
            _webImages[0].GetComponent<SpriteRenderer>().sortingOrder = 1;
            _webImages[0].gameObject.SetActive(false);
        }

        if (!_webImages[1])
        {
            GameObject go = new GameObject("Web2");
            go.AddComponent<SpriteRenderer>();
            _webImages[1] = go.transform;
            _webImages[1].SetParent(transform);
            _webImages[1].localPosition = new Vector3(0, 0, 0);
            _webImages[1].GetComponent<SpriteRenderer>().sprite = MainResources._tileWeb2;
            _webImages[1].GetComponent<SpriteRenderer>().sortingOrder = 7;
            _webImages[1].gameObject.SetActive(false);
        }

        // The current count picks which layer appears. At 0 the lower layer grows from 0.1 to 0.9
        // scale over 0.2 s after delayTime; its alpha is reset because OnBreakWeb fades it out.
        if (_webCount == 0)
        {
            _webImages[0].gameObject.SetActive(true);
            _webImages[0].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            _webImages[0].localScale = new Vector3(0.1f, 0.1f, 0.1f);
            _webImages[0].DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f).SetDelay(delayTime);
        }
        else if (_webCount == 1)
        {
            // At 1 the upper layer grows the same way. At 2 no new layer is shown.
            _webImages[1].gameObject.SetActive(true);
            _webImages[1].localScale = new Vector3(0.1f, 0.1f, 0.1f);
            _webImages[1].DOScale(new Vector3(0.9f, 0.9f, 1f), 0.2f).SetDelay(delayTime);
        }

        _webCount++;

        // The count rises by one per call but never goes above 2.
        if (_webCount >= 2)
        {
            _webCount = 2;
        }
    }

    /// <summary>
    /// Returns true while the web has no more than one layer, and false when both layers are
    /// present.
    /// </summary>
    public bool IsMovableWeb()
    {
        if (_webCount > 1)
        {
            return false;
        }

        return true;
    }

    //타일 추가
    public void OnAddTile()
    {
        // Grows the board by one cell upward. The cell above takes the AddUp type and the grow
        // animation, while this tile loses its marker. A later OnAddTile call on the cell above
        // can then extend one row further.
        if (_tileType == TileType.AddUp)
        {
            if (_pos.y + 1 < StaticValues._blockLineCount)
            {
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._spriteRenderer.enabled = true;
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileType = TileType.AddUp;
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileImage.gameObject.SetActive(true);
                // The base sprite ends up hidden. The _addTile copy configured below plays the
                // growth animation in its place.
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._spriteRenderer.enabled = false;
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileImage.localPosition = new Vector3(0, -0.335f, -1f);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileImage.localScale = new Vector3(0.9f, 0.9f, 1f);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileAddUp;

                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileSubImage.gameObject.SetActive(true);
                // A wobble of -6 degrees and back every 0.1 s, looping. AddingTile or
                // AddingEndTile stops it.
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileImage.DORotate(new Vector3(0, 0, -6f), 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileSubImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileArrowUp;
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._tileSubImage.DOLocalMoveY(0.1f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);

                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.gameObject.SetActive(true);
                // _addTile copies the new cell's sprite, starting 0.34 below centre with zero
                // height. It then moves to the centre and reaches full height over 0.5 s, so it
                // grows out from the edge shared with this tile.
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.GetComponent<SpriteRenderer>().sprite = StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._spriteRenderer.sprite;
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.localPosition = new Vector3(0, -0.34f, 0);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.localScale = new Vector3(1f, 0f, 1f);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.DOLocalMoveY(0f, 0.5f);
                StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._addTile.DOScaleY(1f, 0.5f);

                //다음 타일 체크, 비어있는 타일 파악
                if (StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._isVisible == false)
                {
                    // A hidden cell becomes part of the board but stays empty. The growth
                    // continues if the cell beyond it is also hidden. The y + 1 < rows - 1 test
                    // keeps y + 2 inside the grid: with 9 rows, _pos.y = 6 checks row 8, while
                    // _pos.y = 7 ends the growth.
                    StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._isVisible = true;
                    StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._isEmpty = true;

                    if (_pos.y + 1 < StaticValues._blockLineCount - 1)
                    {
                        if (StaticValues._tiles[(int)_pos.y + 2][(int)_pos.x]._isVisible == false)
                        {
                            AddingTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                        }
                        else
                        {
                            AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                        }
                    }
                    else
                    {
                        AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                    }
                }
                else
                {
                    // A visible cell continues the growth only if its block is transparent. That
                    // block is reset and returned to the pool, and the cell is left empty. The
                    // growth continues when the block beyond is transparent too; every other case
                    // ends it here.
                    if (BlockController.Instance._arrayBlocks[(int)_pos.y + 1][(int)_pos.x])
                    {
                        if (StaticValues.IsTransparent(BlockController.Instance._arrayBlocks[(int)_pos.y + 1][(int)_pos.x]._block._blockType))
                        {
                            BlockCover bc = BlockController.Instance._arrayBlocks[(int)_pos.y + 1][(int)_pos.x];
                            bc.Reset();
                            BlockController.Instance._blocks.Add(bc);
                            BlockController.Instance._arrayBlocks[(int)_pos.y + 1][(int)_pos.x] = null;
                            StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._block = null;
                            StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._isVisible = true;
                            StaticValues._tiles[(int)_pos.y + 1][(int)_pos.x]._isEmpty = true;

                            if (_pos.y + 1 < StaticValues._blockLineCount - 1)
                            {
                                if (BlockController.Instance._arrayBlocks[(int)_pos.y + 2][(int)_pos.x] &&
                                    StaticValues.IsTransparent(BlockController.Instance._arrayBlocks[(int)_pos.y + 2][(int)_pos.x]._block._blockType))
                                {
                                    AddingTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                                }
                                else
                                {
                                    AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                                }
                            }
                            else
                            {
                                AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                            }
                        }
                        else
                        {
                            AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                        }
                    }
                    else
                    {
                        AddingEndTile(new Vector3(_pos.x, _pos.y + 1), 0.335f);
                    }
                }

                // Clearing this tile's marker and type makes each AddUp tile grow only once.
                _tileImage.gameObject.SetActive(false);

                _tileSubImage.DOKill(true);
                _tileSubImage.gameObject.SetActive(false);
                _tileType = TileType.None;
            }
        }
        else if (_tileType == TileType.AddDown)
        {
            // Mirror of the AddUp case, one row down.
            if(_pos.y - 1 >= 0)
            {
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._spriteRenderer.enabled = true;
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileType = TileType.AddDown;
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileImage.gameObject.SetActive(true);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._spriteRenderer.enabled = false;
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileImage.localPosition = new Vector3(0, 0.335f, -1f);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileImage.localScale = new Vector3(0.9f, 0.9f, 1f);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileAddDown;

                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileImage.DORotate(new Vector3(0, 0, -6f), 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileSubImage.gameObject.SetActive(true);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileSubImage.GetComponent<SpriteRenderer>().sprite = MainResources._tileArrowDown;
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._tileSubImage.DOLocalMoveY(-0.1f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);

                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.gameObject.SetActive(true);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.GetComponent<SpriteRenderer>().sprite = StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._spriteRenderer.sprite;
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.localPosition = new Vector3(0, 0.34f, 0);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.localScale = new Vector3(1f, 0f, 1f);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.DOLocalMoveY(0f, 0.5f);
                StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._addTile.DOScaleY(1f, 0.5f);
                
                //다음 타일 체크, 비어있는 타일 파악
                if (StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._isVisible == false)
                {
                    StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._isVisible = true;
                    StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._isEmpty = true;

                    // _pos.y - 1 > 0 keeps y - 2 at or above row 0 before that row is read.
                    if (_pos.y - 1 > 0)
                    {
                        if (StaticValues._tiles[(int)_pos.y - 2][(int)_pos.x]._isVisible == false)
                        {
                            AddingTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                        }
                        else
                        {
                            AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                        }
                    }
                    else
                    {
                        AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                    }
                }
                else
                {
                    if (BlockController.Instance._arrayBlocks[(int)_pos.y - 1][(int)_pos.x])
                    {
                        if (StaticValues.IsTransparent(BlockController.Instance._arrayBlocks[(int)_pos.y - 1][(int)_pos.x]._block._blockType))
                        {
                            BlockCover bc = BlockController.Instance._arrayBlocks[(int)_pos.y - 1][(int)_pos.x];
                            bc.Reset();
                            BlockController.Instance._blocks.Add(bc);
                            BlockController.Instance._arrayBlocks[(int)_pos.y - 1][(int)_pos.x] = null;
                            StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._block = null;
                            StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._isVisible = true;
                            StaticValues._tiles[(int)_pos.y - 1][(int)_pos.x]._isEmpty = true;

                            if (_pos.y - 1 > 0)
                            {
                                if (BlockController.Instance._arrayBlocks[(int)_pos.y - 2][(int)_pos.x] &&
                                    StaticValues.IsTransparent(BlockController.Instance._arrayBlocks[(int)_pos.y - 2][(int)_pos.x]._block._blockType))
                                {
                                    AddingTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                                }
                                else
                                {
                                    AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                                }
                            }
                            else
                            {
                                AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                            }
                        }
                        else
                        {
                            AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                        }
                    }
                    else
                    {
                        AddingEndTile(new Vector3(_pos.x, _pos.y - 1), -0.335f);
                    }
                }

                // This tile's marker and type are cleared, as in the AddUp case.
                _tileImage.gameObject.SetActive(false);

                _tileSubImage.DOKill(true);
                _tileSubImage.gameObject.SetActive(false);
                _tileType = TileType.None;
            }
        }
    }

    //타일 추가
    private void AddingTile(Vector3 pos, float movePosY)
    {
        // Slides the new cell's marker across it over 0.5 s: from -0.335 to 0.335 growing upward,
        // or the reverse growing downward. It then hides the grow copy, shows the real sprite,
        // stops the wobble and straightens the marker. The AddUp or AddDown type and the marker
        // stay in place so the growth can continue.
        StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.DOLocalMoveY(movePosY, 0.5f).OnComplete(() =>
        {
            StaticValues._tiles[(int)pos.y][(int)pos.x]._addTile.gameObject.SetActive(false);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._spriteRenderer.enabled = true;

            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.DOKill(true);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

            // The cell has just become visible, so outlines in the surrounding 3x3 block are
            // rebuilt.
            for (int l = 0; l < _checkAround.Length; l++)
            {
                if (pos.x + _checkAround[l].x >= 0 && pos.x + _checkAround[l].x < StaticValues._tileChildCount &&
                    pos.y + _checkAround[l].y >= 0 && pos.y + _checkAround[l].y < StaticValues._blockLineCount)
                {
                    StaticValues._tiles[(int)pos.y + (int)_checkAround[l].y][(int)pos.x + (int)_checkAround[l].x].CheckBorder();
                }
            }
        });
    }

    //타일 추가
    private void AddingEndTile(Vector3 pos, float movePosY)
    {
        // Same slide as AddingTile, but this ends the chain: the marker, sub image and type are
        // cleared once the move finishes.
        StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.DOLocalMoveY(movePosY, 0.5f).OnComplete(() =>
        {
            StaticValues._tiles[(int)pos.y][(int)pos.x]._addTile.gameObject.SetActive(false);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileType = TileType.None;

            // OnAddTile replaced the type with AddUp or AddDown. An active GoalDown child
            // therefore restores the GoalDown type.
            Transform trans = StaticValues._tiles[(int)pos.y][(int)pos.x].transform.FindChild("GoalDown");
            if (trans && trans.gameObject.activeSelf)
                StaticValues._tiles[(int)pos.y][(int)pos.x]._tileType = TileType.GoalDown;

            StaticValues._tiles[(int)pos.y][(int)pos.x]._spriteRenderer.enabled = true;

            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.DOKill(true);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileImage.gameObject.SetActive(false);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileSubImage.DOKill(true);
            StaticValues._tiles[(int)pos.y][(int)pos.x]._tileSubImage.gameObject.SetActive(false);

            // Rebuilds outlines around the finished cell.
            for (int l = 0; l < _checkAround.Length; l++)
            {
                if (pos.x + _checkAround[l].x >= 0 && pos.x + _checkAround[l].x < StaticValues._tileChildCount &&
                    pos.y + _checkAround[l].y >= 0 && pos.y + _checkAround[l].y < StaticValues._blockLineCount)
                {
                    StaticValues._tiles[(int)pos.y + (int)_checkAround[l].y][(int)pos.x + (int)_checkAround[l].x].CheckBorder();
                }
            }
        });
    }

    //타일 무늬 삭제
    public void OnRemoveTileObs()
    {
        // Unregistering a warp renumbers the rest so that _warpNum stays 1-based with no gaps. For
        // example, removing the second of three makes the third number 2.
        if (_tileType == TileType.Warp1)
        {
            StaticValues._warpTile1.Remove(this);
            _warpNum = 0;

            for (int l = 0; l < StaticValues._warpTile1.Count; l++)
            {
                StaticValues._warpTile1[l]._warpNum = l + 1;
            }
        }

        if (_tileType == TileType.Warp2)
        {
            StaticValues._warpTile2.Remove(this);
            _warpNum = 0;

            for (int l = 0; l < StaticValues._warpTile2.Count; l++)
            {
                StaticValues._warpTile2[l]._warpNum = l + 1;
            }
        }

        // Re-enabled because the editor or OnAddTile may have hidden it.
        _spriteRenderer.enabled = true;

        _tileImage.gameObject.SetActive(false);

        // Running tweens are completed and killed before the default pose is written, so no tween
        // can move the overlay afterwards.
        _tileImage.DOKill(true);
        _tileImage.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        _tileImage.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _tileImage.GetComponent<Animator>().enabled = false;
        _tileImage.localPosition = new Vector3(0, 0, -0.3f);
        _tileImage.localScale = new Vector3(0.92f, 0.92f, 1f);
        _tileImage.localRotation = Quaternion.Euler(Vector3.zero);

        _tileSubImage.DOKill(true);
        _tileSubImage.localPosition = Vector3.zero;
        _tileSubImage.localRotation = Quaternion.Euler(Vector3.zero);
        _tileSubImage.gameObject.SetActive(false);

        _addTile.DOKill(true);
        _addTile.gameObject.SetActive(false);
        _tileWing.DOKill(true);
        _tileWing.gameObject.SetActive(false);

        if (transform.FindChild("GoalDown"))
            transform.FindChild("GoalDown").gameObject.SetActive(false);

        // Both web layers are hidden and the counters zeroed. The shield layers and the empty
        // marker are left as they are.
        if (_webImages[0])
        {
            _webImages[0].gameObject.SetActive(false);
        }

        if (_webImages[1])
        {
            _webImages[1].gameObject.SetActive(false);
        }

        _webCount = 0;
        _isBrokenWeb = false;
        _tileType = TileType.None;
    }

    //타일 뷰 설정
    public void SetView(bool isActive)
    {
        // Shows either the base sprite or the empty marker, never both. The marker is created here
        // if OnMakeTile has not built it yet.
        _spriteRenderer.enabled = isActive;

        if (!_empty)
        {
            GameObject go = new GameObject("Empty");
            go.AddComponent<SpriteRenderer>().sortingOrder = 3;
            _empty = go.transform;
            _empty.SetParent(transform);
            _empty.localPosition = new Vector3(0, 0, 0);
            _empty.localScale = new Vector3(3f, 3f, 1f);
            _empty.GetComponent<SpriteRenderer>().sprite = MainResources._alien2;
        }

        _empty.gameObject.SetActive(!isActive);

        // Outlines are rebuilt only in the editor. In play, changing the view leaves the existing
        // border pieces in place.
        if (BlockController.Instance._isMapEditor)
        {
            for (int l = 0; l < _checkAround.Length; l++)
            {
                Vector2 pos = transform.position; //현재 포지션

                if (pos.x + _checkAround[l].x >= 0 && pos.x + _checkAround[l].x < StaticValues._tileChildCount &&
                    pos.y + _checkAround[l].y >= 0 && pos.y + _checkAround[l].y < StaticValues._blockLineCount)
                {
                    StaticValues._tiles[(int)pos.y + (int)_checkAround[l].y][(int)pos.x + (int)_checkAround[l].x].CheckBorder();
                }
            }
        }
    }

    /// <summary>
    /// Fades in over the first tenth of duration, then fades out over the second half and is hidden
    /// at the end. For 2 s: in by 0.2 s, held until 1.0 s, gone at 2.0 s. The fade-in starts from
    /// whatever alpha the wing currently has.
    /// </summary>
    public void SetLightWingTile(float duration)
    {
        _tileWing.gameObject.SetActive(true);
        _tileWing.DOFade(1f, duration * 1f/10f).SetEase(Ease.Linear);
        _tileWing.DOFade(0f, duration * 5f / 10f).SetEase(Ease.Linear).SetDelay(duration * 5f / 10f).OnComplete(() => {
            _tileWing.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Reads only this object's own active flag, so it can return true while a parent is inactive.
    /// </summary>
    public bool IsActivity()
    {
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Returns the live world position, unlike _pos, which is only updated in Init and Reset.
    /// </summary>
    public Vector3 GetPosition()
    {
        return transform.position;
    }
}
