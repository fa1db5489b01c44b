/*
 * Wraps one board cell's block with an overlay sprite and a set of per-cell flags that other game
 * code reads and writes while matching, moving and removing blocks. EasyTouch touch-up events
 * arrive at OnBlockTouchUp. Depending on the selected item, it either removes the block from the
 * board outright or starts a hammer, line, cross-bomb or switch item. The item effects run through
 * a tile effect whose callback sets flags and then hands control to BlockController. OnInitBlock
 * turns a freshly placed block into an obstacle through the Make* methods, which set _isFixed,
 * _shieldCount and the overlay and add to the shared StaticValues._breakObsCount tallies. The
 * OnBreak* methods count shields down and subtract from the same tally slot once a shield reaches
 * zero, while Reset parks the cover off the board and DataReset clears only movement and match
 * state.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockCover : MonoBehaviour
{
    /// <summary>
    /// Overlay drawn over the block: obstacle art, the spinning switch-selection rings and the
    /// animator-driven bubble and hurricane art are all shown through this one renderer.
    /// </summary>
    public SpriteRenderer _overImage;

    /// <summary>
    /// Swapped into the overlay's Animator by MakeBubbleBlock once the bubble has finished growing.
    /// </summary>
    public RuntimeAnimatorController _bubbleAni;

    /// <summary>
    /// Swapped into the overlay's Animator by MakeHurricaneBlock.
    /// </summary>
    public RuntimeAnimatorController _hurricaneAni;

    public Transform _transform;

    public GameObject _gameObject;

    /// <summary>
    /// Inner block whose _blockType and _isObstacle decide which branch OnBlockTouchUp and
    /// OnInitBlock take.
    /// </summary>
    public Block _block;

    /// <summary>
    /// Only SetBlockNumber writes this inside the class; OnInitBlock and the break methods use
    /// _blockNumber instead.
    /// </summary>
    public int tempblockNumber;

    /// <summary>
    /// Plain block number of the cell: obstacle types are encoded as a family base plus this value,
    /// and breaking a cover writes (BlockType)_blockNumber back as the type.
    /// </summary>
    public int _blockNumber;

    public bool _isNull;

    public bool _isSwapBlock;

    public bool _isClickedBlock;

    /// <summary>
    /// Set to 1 together with _isSwapBlock when an item hits a block; Reset and DataReset put it
    /// back to 0.
    /// </summary>
    public int _swapNum;

    /// <summary>
    /// Set by the Make* methods (MakeMBoxBlock clears it again for index 5 and above) and cleared
    /// when a chain, bubble, ice, cloud or poison cover breaks.
    /// </summary>
    public bool _isFixed;

    public bool _isMoved;

    public bool _isMoving;

    /// <summary>
    /// Item callbacks set this and _isCheckHMatched together, marking the cell in both directions
    /// at once.
    /// </summary>
    public bool _isCheckWMatched;

    public bool _isCheckHMatched;

    public bool _isCheckWItem;

    public bool _isCheckHItem;

    public bool _isHelperRemove;

    public bool _isHelperColorRemove;

    public bool _isRemoveObstacle;

    public bool _isHammerRemove;

    public bool _isMatchObstacle;

    public bool _isKnotWeb;

    /// <summary>
    /// -1 is the value Reset restores; DataReset leaves it untouched.
    /// </summary>
    public int _delayCount = -1;

    public float _delayTime;

    /// <summary>
    /// Reset restores this from StaticValues, while DataReset writes the literal 0.23 instead.
    /// </summary>
    public float _moveSpeed = StaticValues._blockMoveSpeed;

    /// <summary>
    /// Hits the cover has left; the Make* methods set the starting value, and the OnBreak* methods
    /// decrement it and use it minus one as the sprite array index.
    /// </summary>
    public int _shieldCount;

    public int _brokenScore = StaticValues._brokenScore;

    /// <summary>
    /// Guards the transform and gameObject caching in Init so that Start does not repeat it after
    /// an explicit Init call.
    /// </summary>
    private bool _isStart;

    public bool _isBomb;

    public bool _isChangeItems;

    public bool _isLastPang;

    /// <summary>
    /// These three flags are set by MakeMBoxBlock only, for MBoxObstacle1_2, 1_1 and 1_3
    /// respectively, and are cleared by Reset, DataReset and copied by CloneData.
    /// </summary>
    public bool _isFixedVMovable;

    public bool _isFixedHMovable;

    public bool _isFixedAMovable;

    /// <summary>
    /// Resting scale of the inner block; every scale tween below ends by snapping back to it, and
    /// Init, Reset and DataReset restore it.
    /// </summary>
    private float _blockScale = 1.5f;

    /// <summary>
    /// The handler is subscribed for as long as the object is enabled, so it fires for every
    /// touch-up in the scene and filters by picked object itself.
    /// </summary>
    private void OnEnable()
    {
        EasyTouch.On_TouchUp += OnBlockTouchUp;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchUp -= OnBlockTouchUp;
    }

    /// <summary>
    /// Removing a handler that is no longer attached is a no-op for C# events, so unsubscribing
    /// here after OnDisable does no harm.
    /// </summary>
    private void OnDestroy()
    {
        EasyTouch.On_TouchUp -= OnBlockTouchUp;
    }

    /// <summary>
    /// Skips Init when something already called it before the first frame.
    /// </summary>
    private void Start()
    {
        if (!_isStart)
        {
            Init();
        }
    }

    /// <summary>
    /// Can be called more than once: only the first call caches transform and gameObject, but every
    /// call resets the cover scale to 0.95, the block scale to _blockScale and the block colour to
    /// opaque white.
    /// </summary>
    public void Init()
    {
        if (!_isStart)
        {
            _transform = base.transform;
            _gameObject = base.gameObject;
        }
        _isStart = true;
        _transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        _block.transform.localScale = new Vector3(_blockScale, _blockScale, 1f);
        _block._spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Timeline from the call: at 0.3 s the block grows to 1.8 over 0.3 s, at 0.4 s it fades to
    /// alpha 0 over 0.3 s, and when the growth ends at 0.6 s the completion schedules an instant
    /// snap back to _blockScale and alpha 1 after another 0.4 s. The block is therefore invisible
    /// from about 0.7 s to 1.0 s.
    /// </summary>
    public void OnBlockScale()
    {
        _block.transform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), 0.3f).SetDelay(0.3f).SetEase(Ease.OutBack)
            .OnComplete((TweenCallback)delegate
            {
                _block.transform.DOScale(new Vector3(_blockScale, _blockScale, 1f), 0f).SetDelay(0.4f);
                _block.GetComponent<SpriteRenderer>().DOFade(1f, 0f).SetDelay(0.4f);
            });
        _block.GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).SetDelay(0.4f);
    }

    /// <summary>
    /// Grows the block to 1.6 over 0.6 s with an OutExpo ease, then snaps it back to _blockScale
    /// the moment the tween completes.
    /// </summary>
    public void OnBlockScale2()
    {
        _block.transform.DOScale(new Vector3(1.6f, 1.6f, 1.6f), 0.6f).SetEase(Ease.OutExpo).OnComplete((TweenCallback)delegate
        {
            _block.transform.DOScale(new Vector3(_blockScale, _blockScale, 1f), 0f);
        });
    }

    public void OnBlockTouchUp(Gesture gesture)
    {
        // Every subscribed cover receives every touch-up, so touches whose picked object is not
        // this cover's GameObject are ignored here.
        if (!(gesture.pickedObject != base.gameObject))
        {
            // When the selected item is none of NormalBlock, the hammer, the two lines, the switch
            // or the cross bomb, the tap deletes this block from the board. This path does not
            // check _isRunning.
            if (StaticValues._selectedItemNum != BlockType.NormalBlock && StaticValues._selectedItemNum != BlockType.ItemHammer && StaticValues._selectedItemNum != BlockType.ItemHLine && StaticValues._selectedItemNum != BlockType.ItemWLine && StaticValues._selectedItemNum != BlockType.ItemSwitch && StaticValues._selectedItemNum != BlockType.ItemCrossBomb)
            {
                // These four block types each take one from the first rescue counter when deleted
                // this way.
                if (_block._blockType == BlockType.Alien1 || _block._blockType == BlockType.BoxObstacle2_7 || _block._blockType == BlockType.ChainObstacle1_7 || _block._blockType == BlockType.BubbleObstacle1_7)
                {
                    StaticValues._rescueCount[0]--;
                }
                // Each obstacle family owns a fixed _breakObsCount slot: box 0, chain 1, cloud 2,
                // lava 3, box2 4, cloud2 5, mbox3 6, bubble 7. These are the same slots the Make*
                // methods add to, so deleting an obstacle here takes its count back.
                if (StaticValues.IsBoxObstacle(_block._blockType))
                {
                    StaticValues._breakObsCount[0]--;
                }
                if (StaticValues.IsChainObstacle1(_block._blockType))
                {
                    StaticValues._breakObsCount[1]--;
                }
                if (StaticValues.IsCloudObstacle1(_block._blockType))
                {
                    StaticValues._breakObsCount[2]--;
                }
                if (StaticValues.IsLavaObstacle1(_block._blockType))
                {
                    StaticValues._breakObsCount[3]--;
                }
                if (StaticValues.IsBoxObstacle2(_block._blockType))
                {
                    StaticValues._breakObsCount[4]--;
                }
                if (StaticValues.IsCloudObstacle2(_block._blockType))
                {
                    StaticValues._breakObsCount[5]--;
                }
                if (StaticValues.IsMBoxObstacle3(_block._blockType))
                {
                    StaticValues._breakObsCount[6]--;
                }
                if (StaticValues.IsBubbleObstacle1(_block._blockType))
                {
                    StaticValues._breakObsCount[7]--;
                }
                // The tile index must be taken from the current position before Reset moves the
                // cover to 10000, 10000; in the opposite order the index would fall far outside
                // _tiles.
                BlockController.Instance._blocks.Add(this);
                StaticValues._tempBlocks.Remove(this);
                StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x]._block = null;
                // Re-shows the tile view that MakeTransparentBlock may have hidden for this cell.
                StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].SetView(isActive: true);
                Reset();
            }
            else
            {
                // All item taps below are ignored unless the game is running.
                if (!StaticValues._isRunning)
                {
                    return;
                }
                // Plain coloured blocks that are not covered by an obstacle accept every item.
                if (!_block._isObstacle && StaticValues.IsBlock(_block._blockType))
                {
                    // A tap during a match check, or while another item is in use, does nothing.
                    if (!StaticValues._isCheckingMatch && !StaticValues._isUsingItem)
                    {
                        if (StaticValues._selectedItemNum == BlockType.ItemHammer)
                        {
                            // Each item needs its tutorial flag plus the clicked-circle flags; the
                            // hammer uses tutorial slot 0, both lines slot 1, the cross bomb slot
                            // 2 and the switch slot 3.
                            if (!StaticValues._isItemTutorials[0] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2)
                            {
                                return;
                            }
                            // Set before the effect starts so that further taps fail the check
                            // above while the hammer animation plays.
                            StaticValues._isUsingItem = true;
                            // Runs as the tile's hammer effect callback: marks the cell matched in
                            // both directions, resets its score to the default, and flags it as
                            // swapped only if it carries a helper, then calls UseHammer.
                            HammerAnimator(delegate
                            {
                                _isCheckHMatched = true;
                                _isCheckWMatched = true;
                                _brokenScore = StaticValues._brokenScore;
                                if (_block._helperType != HelperType.None)
                                {
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                BlockController.Instance.UseHammer();
                            });
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemHLine)
                        {
                            if (!StaticValues._isItemTutorials[1] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2)
                            {
                                return;
                            }
                            StaticValues._isUsingItem = true;
                            // A block without a helper is given the Height1Line helper first, so
                            // the line fires from this cell. Both branches end with _swapNum 1 and
                            // _isSwapBlock set, so the flags are set either way.
                            LineHAnimator(delegate
                            {
                                if (_block._helperType != HelperType.None)
                                {
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                if (_block._helperType == HelperType.None)
                                {
                                    _block._helperType = HelperType.Height1Line;
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                _isCheckHMatched = true;
                                _isCheckWMatched = true;
                                _brokenScore = StaticValues._brokenScore;
                                BlockController.Instance.UseHLine();
                            });
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemWLine)
                        {
                            if (!StaticValues._isItemTutorials[1] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2)
                            {
                                return;
                            }
                            StaticValues._isUsingItem = true;
                            // Mirrors the HLine path with the Width1Line helper and UseWLine.
                            LineWAnimator(delegate
                            {
                                if (_block._helperType != HelperType.None)
                                {
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                if (_block._helperType == HelperType.None)
                                {
                                    _block._helperType = HelperType.Width1Line;
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                _isCheckHMatched = true;
                                _isCheckWMatched = true;
                                _brokenScore = StaticValues._brokenScore;
                                BlockController.Instance.UseWLine();
                            });
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemSwitch)
                        {
                            // The switch is a two-tap item: the first tap records a position, and
                            // the second tap passes both positions to UseSwitch. No taps are
                            // accepted while blocks are moving.
                            if (StaticValues._isMovingBlocks)
                            {
                                return;
                            }
                            if (StaticValues._isSetFirstSwitchPos)
                            {
                                // The second tap additionally needs the third clicked-circle flag.
                                if (!StaticValues._isItemTutorials[3] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2 || !StaticValues._isClickedCircle3)
                                {
                                    return;
                                }
                                // Tapping the same cell again is ignored, so a cell cannot be
                                // switched with itself.
                                if (StaticValues._firstSwitchPos.x == _transform.position.x && StaticValues._firstSwitchPos.y == _transform.position.y)
                                {
                                    return;
                                }
                                _overImage.gameObject.SetActive(true);
                                _overImage.sprite = MainResources._selectedBlock2;
                                _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                                // Spins the ring by -360 degrees every 3 s, relative to its
                                // current rotation, with SetLoops(-1) repeating it without end.
                                _overImage.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 3f, RotateMode.Fast).SetRelative().SetLoops(-1)
                                    .SetEase(Ease.Linear);
                                // Unlike the other items, the switch does not set _isUsingItem
                                // here.
                                BlockController.Instance.UseSwitch(StaticValues._firstSwitchPos, _transform.position);
                            }
                            else
                            {
                                if (!StaticValues._isItemTutorials[3] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2)
                                {
                                    return;
                                }
                                _overImage.gameObject.SetActive(true);
                                _overImage.sprite = MainResources._selectedBlock1;
                                _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                                _overImage.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 3f, RotateMode.Fast).SetRelative().SetLoops(-1)
                                    .SetEase(Ease.Linear);
                                // First tap: the position is stored in shared state, so the second
                                // tap can land on any other cover.
                                StaticValues._firstSwitchPos = _transform.position;
                                StaticValues._isSetFirstSwitchPos = true;
                            }
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                        {
                            if (!StaticValues._isItemTutorials[2] || !StaticValues._isClickedCircle1 || !StaticValues._isClickedCircle2)
                            {
                                return;
                            }
                            StaticValues._isUsingItem = true;
                            // Cross bomb: a plain block receives the Bomb helper. Unlike the line
                            // items, _swapNum and _isSwapBlock are set only when the block already
                            // had a helper.
                            BombAnimator(delegate
                            {
                                if (_block._helperType != HelperType.None)
                                {
                                    _swapNum = 1;
                                    _isSwapBlock = true;
                                }
                                if (_block._helperType == HelperType.None)
                                {
                                    _block._helperType = HelperType.Bomb;
                                }
                                _isCheckHMatched = true;
                                _isCheckWMatched = true;
                                _brokenScore = StaticValues._brokenScore;
                                BlockController.Instance.UseCrossBomb();
                            });
                        }
                    }
                }
                else if (StaticValues.IsNotBlock(_block._blockType))
                {
                    // The negated condition lets the tap through only when no match check or item
                    // is running, the switch is selected and blocks are not moving.
                    if (!(StaticValues._isCheckingMatch || StaticValues._isUsingItem || StaticValues._selectedItemNum != BlockType.ItemSwitch || StaticValues._isMovingBlocks))
                    {
                        if (StaticValues._isSetFirstSwitchPos)
                        {
                            _overImage.gameObject.SetActive(true);
                            _overImage.sprite = MainResources._selectedBlock2;
                            _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                            _overImage.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 3f, RotateMode.Fast).SetRelative().SetLoops(-1)
                                .SetEase(Ease.Linear);
                            BlockController.Instance.UseSwitch(StaticValues._firstSwitchPos, _transform.position);
                        }
                        else
                        {
                            _overImage.gameObject.SetActive(true);
                            _overImage.sprite = MainResources._selectedBlock1;
                            _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                            _overImage.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 3f, RotateMode.Fast).SetRelative().SetLoops(-1)
                                .SetEase(Ease.Linear);
                            StaticValues._firstSwitchPos = _transform.position;
                            StaticValues._isSetFirstSwitchPos = true;
                        }
                    }
                }
                else if (!StaticValues._isCheckingMatch && !StaticValues._isUsingItem && StaticValues._selectedItemNum == BlockType.ItemHammer)
                {
                    // Box, box2, mbox3, cloud, cloud2 and lava count as obstacles here, and their
                    // callback marks the cell for obstacle removal by hammer.
                    bool isObstacle = false;
                    if (StaticValues.IsBoxObstacle(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    else if (StaticValues.IsBoxObstacle2(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    else if (StaticValues.IsMBoxObstacle3(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    else if (StaticValues.IsCloudObstacle1(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    else if (StaticValues.IsCloudObstacle2(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    else if (StaticValues.IsLavaObstacle1(_block._blockType))
                    {
                        isObstacle = true;
                    }
                    if (isObstacle)
                    {
                        StaticValues._isUsingItem = true;
                        HammerAnimator(delegate
                        {
                            _isRemoveObstacle = true;
                            _isHammerRemove = true;
                            BlockController.Instance.UseHammer();
                        });
                    }
                    else if (StaticValues.IsBubbleObstacle1(_block._blockType) || StaticValues.IsChainObstacle1(_block._blockType))
                    {
                        StaticValues._isUsingItem = true;
                        HammerAnimator(delegate
                        {
                            _isCheckHMatched = true;
                            _isCheckWMatched = true;
                            BlockController.Instance.UseHammer();
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// The four *Animator methods only locate this cell's tile and hand the callback to its effect.
    /// The position is cast to int and indexed [y][x], so position (3, 5) picks _tiles[5][3].
    /// </summary>
    public void HammerAnimator(Action callback)
    {
        StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].HammerEffect(callback);
    }

    public void LineHAnimator(Action callback)
    {
        StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].LineHEffect(callback);
    }

    public void LineWAnimator(Action callback)
    {
        StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].LineWEffect(callback);
    }

    public void BombAnimator(Action callback)
    {
        StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].BombEffect(callback);
    }

    /// <summary>
    /// Copies every flag and counter plus the overlay's local position, visibility, Animator
    /// enabled state and sprite, then lets the block copy itself. It does not copy _blockNumber,
    /// tempblockNumber, the overlay's scale or its animator controller.
    /// </summary>
    public void CloneData(BlockCover origin)
    {
        _swapNum = origin._swapNum;
        _isFixed = origin._isFixed;
        _isKnotWeb = origin._isKnotWeb;
        _isMoved = origin._isMoved;
        _isMoving = origin._isMoving;
        _moveSpeed = origin._moveSpeed;
        _isSwapBlock = origin._isSwapBlock;
        _isClickedBlock = origin._isClickedBlock;
        _isCheckWItem = origin._isCheckWItem;
        _isCheckHItem = origin._isCheckHItem;
        _isCheckWMatched = origin._isCheckWMatched;
        _isCheckHMatched = origin._isCheckHMatched;
        _isHelperRemove = origin._isHelperRemove;
        _isHelperColorRemove = origin._isHelperColorRemove;
        _isRemoveObstacle = origin._isRemoveObstacle;
        _isMatchObstacle = origin._isMatchObstacle;
        _isHammerRemove = origin._isHammerRemove;
        _isChangeItems = origin._isChangeItems;
        _isLastPang = origin._isLastPang;
        _isNull = origin._isNull;
        _isBomb = origin._isBomb;
        _delayCount = origin._delayCount;
        _delayTime = origin._delayTime;
        _brokenScore = origin._brokenScore;
        _shieldCount = origin._shieldCount;
        _isFixedAMovable = origin._isFixedAMovable;
        _isFixedHMovable = origin._isFixedHMovable;
        _isFixedVMovable = origin._isFixedVMovable;
        _overImage.transform.localPosition = origin._overImage.transform.localPosition;
        _overImage.gameObject.SetActive(origin._overImage.gameObject.activeSelf);
        _overImage.GetComponent<Animator>().enabled = origin._overImage.GetComponent<Animator>().enabled;
        _overImage.sprite = origin._overImage.sprite;
        _block.CloneBlock(origin._block);
    }

    /// <summary>
    /// Returns the cover to its spawn defaults: parks it off the board at 10000, 10000, resets
    /// scales and colours, and restores every flag and counter to its field initialiser value. It
    /// does not change _breakObsCount, so counting has to be settled before calling it, as
    /// OnBlockTouchUp does.
    /// </summary>
    public void Reset()
    {
        base.transform.position = new Vector3(10000f, 10000f, 0f);
        base.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        _block.transform.localScale = new Vector3(_blockScale, _blockScale, 1f);
        _block._spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        _block._face.color = new Color(1f, 1f, 1f, 1f);
        _block._animator.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        _overImage.color = new Color(1f, 1f, 1f, 1f);
        _swapNum = 0;
        _isFixed = false;
        _isKnotWeb = false;
        _isMoved = false;
        _isMoving = false;
        _moveSpeed = StaticValues._blockMoveSpeed;
        _isSwapBlock = false;
        _isClickedBlock = false;
        _isCheckWItem = false;
        _isCheckHItem = false;
        _isCheckWMatched = false;
        _isCheckHMatched = false;
        _isHelperRemove = false;
        _isHelperColorRemove = false;
        _isRemoveObstacle = false;
        _isMatchObstacle = false;
        _isHammerRemove = false;
        _isChangeItems = false;
        _isLastPang = false;
        _isNull = false;
        _isBomb = false;
        _delayCount = -1;
        _delayTime = 0f;
        _brokenScore = StaticValues._brokenScore;
        _shieldCount = 0;
        _isFixedAMovable = false;
        _isFixedHMovable = false;
        _isFixedVMovable = false;
        _overImage.transform.localPosition = new Vector3(0f, 0f, 0f);
        _overImage.gameObject.SetActive(false);
        _overImage.GetComponent<Animator>().enabled = false;
        // The block's own Reset runs before OnResetBlock.
        _block.Reset();
        _block.OnResetBlock();
    }

    /// <summary>
    /// Clears movement and match state but keeps the position, _shieldCount, _delayCount,
    /// _brokenScore and the overlay's visibility. It also keeps _isRemoveObstacle,
    /// _isMatchObstacle, _isHammerRemove, _isChangeItems and _isLastPang. It also strips the
    /// block's material and particle, which Reset does not do here.
    /// </summary>
    public void DataReset()
    {
        base.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        _block.transform.localScale = new Vector3(_blockScale, _blockScale, 1f);
        _block._spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        _block._face.color = new Color(1f, 1f, 1f, 1f);
        _block._animator.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        _block.RemoveMaterial();
        _block.RemoveParticle();
        _overImage.color = new Color(1f, 1f, 1f, 1f);
        _overImage.transform.localPosition = new Vector3(0f, 0f, 0f);
        _swapNum = 0;
        _isFixed = false;
        _isKnotWeb = false;
        _isMoved = false;
        _isMoving = false;
        _moveSpeed = 0.23f;
        _isBomb = false;
        _isSwapBlock = false;
        _isClickedBlock = false;
        _isCheckWItem = false;
        _isCheckHItem = false;
        _isCheckWMatched = false;
        _isCheckHMatched = false;
        _isHelperRemove = false;
        _isHelperColorRemove = false;
        _isNull = false;
        _isFixedAMovable = false;
        _isFixedHMovable = false;
        _isFixedVMovable = false;
        _delayTime = 0f;
    }

    /// <summary>
    /// The parameter shadows the field, so this. is needed to write the field.
    /// </summary>
    public void SetBlockNumber(int tempblockNumber)
    {
        this.tempblockNumber = tempblockNumber;
    }

    /// <summary>
    /// Expects _block._blockType and _isObstacle to be set already. The chain, bubble, cloud,
    /// cloud2 and box2 families call their Make* method, then re-encode the type as a family base
    /// plus _blockNumber. For example, a chain with _blockNumber 3 becomes type 203, or 803 if it
    /// carries a width-line helper.
    /// </summary>
    public void OnInitBlock()
    {
        if (_block._isObstacle && StaticValues.IsChainObstacle1(_block._blockType))
        {
            MakeChainBlock();
            // The helper variants are tested first because the outer check already holds for them;
            // the final else-if always matches and would otherwise turn every helper variant into
            // the plain 200 form.
            if (StaticValues.IsChainLineWHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(800 + _blockNumber);
            }
            else if (StaticValues.IsChainLineHHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(810 + _blockNumber);
            }
            else if (StaticValues.IsChainBombHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(820 + _blockNumber);
            }
            else if (StaticValues.IsChainColorBHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(830 + _blockNumber);
            }
            else if (StaticValues.IsChainObstacle1(_block._blockType))
            {
                _block._blockType = (BlockType)(200 + _blockNumber);
            }
        }
        if (_block._isObstacle && StaticValues.IsBubbleObstacle1(_block._blockType))
        {
            MakeBubbleBlock();
            if (StaticValues.IsBubbleLineWHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(960 + _blockNumber);
            }
            else if (StaticValues.IsBubbleLineHHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(970 + _blockNumber);
            }
            else if (StaticValues.IsBubbleBombHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(980 + _blockNumber);
            }
            else if (StaticValues.IsBubbleColorBHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(990 + _blockNumber);
            }
            else if (StaticValues.IsBubbleObstacle1(_block._blockType))
            {
                _block._blockType = (BlockType)(210 + _blockNumber);
            }
        }
        if (_block._isObstacle && StaticValues.IsCloudObstacle1(_block._blockType))
        {
            MakeCloudBlock(0f);
            if (StaticValues.IsCloudLineWHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(880 + _blockNumber);
            }
            else if (StaticValues.IsCloudLineHHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(890 + _blockNumber);
            }
            else if (StaticValues.IsCloudBombHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(900 + _blockNumber);
            }
            else if (StaticValues.IsCloudColorBHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(910 + _blockNumber);
            }
            else if (StaticValues.IsCloudObstacle1(_block._blockType))
            {
                _block._blockType = (BlockType)(300 + _blockNumber);
            }
        }
        if (_block._isObstacle && StaticValues.IsCloudObstacle2(_block._blockType))
        {
            MakePoisonBlock(3, 0f);
            if (StaticValues.IsCloud2LineWHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(920 + _blockNumber);
            }
            else if (StaticValues.IsCloud2LineHHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(930 + _blockNumber);
            }
            else if (StaticValues.IsCloud2BombHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(940 + _blockNumber);
            }
            else if (StaticValues.IsCloud2ColorBHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(950 + _blockNumber);
            }
            else if (StaticValues.IsCloudObstacle2(_block._blockType))
            {
                _block._blockType = (BlockType)(310 + _blockNumber);
            }
        }
        if (_block._isObstacle && StaticValues.IsLavaObstacle1(_block._blockType))
        {
            // MakeLavaBlock sets LavaObstacle1_1 itself, so no re-encoding follows.
            MakeLavaBlock(0f);
        }
        if (_block._isObstacle && StaticValues.IsMBoxObstacle(_block._blockType))
        {
            // The MBox index is the type minus 700, and MakeMBoxBlock writes 700 plus the index
            // back; type 705 gives index 5, one shield and a count in slot 6.
            MakeMBoxBlock((int)(_block._blockType - 700));
        }
        if (_block._isObstacle && StaticValues.IsHurricane(_block._blockType))
        {
            MakeHurricaneBlock();
        }
        if (_block._isObstacle && StaticValues.IsTransparent(_block._blockType))
        {
            MakeTransparentBlock();
        }
        // The four box types map to 1, 2, 3 and 4 shields respectively.
        if (_block._isObstacle && _block._blockType == BlockType.BoxObstacle1_1)
        {
            MakeBoxBlock(1);
        }
        else if (_block._isObstacle && _block._blockType == BlockType.BoxObstacle3_1)
        {
            MakeBoxBlock(2);
        }
        else if (_block._isObstacle && _block._blockType == BlockType.BoxObstacle4_1)
        {
            MakeBoxBlock(3);
        }
        else if (_block._isObstacle && _block._blockType == BlockType.BoxObstacle5_1)
        {
            MakeBoxBlock(4);
        }
        else if (_block._isObstacle && StaticValues.IsBoxObstacle2(_block._blockType))
        {
            MakeIceBlock();
            if (StaticValues.IsBox2LineWHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(840 + _blockNumber);
            }
            else if (StaticValues.IsBox2LineHHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(850 + _blockNumber);
            }
            else if (StaticValues.IsBox2BombHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(860 + _blockNumber);
            }
            else if (StaticValues.IsBox2ColorBHelper(_block._blockType))
            {
                _block._blockType = (BlockType)(870 + _blockNumber);
            }
            else if (StaticValues.IsBoxObstacle2(_block._blockType))
            {
                _block._blockType = (BlockType)(420 + _blockNumber);
            }
        }
    }

    /// <summary>
    /// One shield, so a single OnBreakChainBlock call frees the block; the overlay sits 0.2 units
    /// below centre.
    /// </summary>
    public void MakeChainBlock()
    {
        _isFixed = true;
        _shieldCount = 1;
        _block._isObstacle = true;
        StaticValues._breakObsCount[1]++;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        _overImage.transform.localPosition = new Vector3(0f, -0.2f, 0f);
        _overImage.sprite = MainResources._chain;
    }

    /// <summary>
    /// The overlay grows from 0 to 1.65 over 0.3 s, and only then is the bubble animator attached
    /// and enabled; _bubbles[0] matches the single shield.
    /// </summary>
    public void MakeBubbleBlock()
    {
        _isFixed = true;
        _shieldCount = 1;
        _block._isObstacle = true;
        StaticValues._breakObsCount[7]++;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(0f, 0f, 0f);
        _overImage.transform.DOScale(new Vector3(1.65f, 1.65f, 1f), 0.3f).OnComplete((TweenCallback)delegate
        {
            _overImage.GetComponent<Animator>().runtimeAnimatorController = _bubbleAni;
            _overImage.GetComponent<Animator>().enabled = true;
        });
        _overImage.sprite = MainResources._bubbles[0];
    }

    /// <summary>
    /// delayTime postpones only the growth tween; OnInitBlock passes 0.
    /// </summary>
    public void MakeCloudBlock(float delayTime)
    {
        _isFixed = true;
        _shieldCount = 1;
        _block._isObstacle = true;
        StaticValues._breakObsCount[2]++;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(0f, 0f, 0f);
        _overImage.transform.DOScale(new Vector3(1.65f, 1.65f, 1f), 0.3f).SetDelay(delayTime);
        _overImage.sprite = MainResources._cloud;
    }

    /// <summary>
    /// The sprite index is count minus one, so count must be at least 1 and within _poisons;
    /// OnInitBlock uses 3, which shows _poisons[2].
    /// </summary>
    public void MakePoisonBlock(int count, float delayTime)
    {
        _isFixed = true;
        _shieldCount = count;
        _block._isObstacle = true;
        StaticValues._breakObsCount[5]++;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(0f, 0f, 0f);
        _overImage.transform.DOScale(new Vector3(1.6f, 1.6f, 1f), 0.3f).SetDelay(delayTime);
        _overImage.sprite = MainResources._poisons[_shieldCount - 1];
    }

    /// <summary>
    /// The box counts toward _breakObsCount[0], which OnBreakBoxBlock takes back when it breaks.
    /// </summary>
    public void MakeBoxBlock(int shieldCount)
    {
        _isFixed = true;
        _shieldCount = shieldCount;
        StaticValues._breakObsCount[0]++;
        _block._isObstacle = true;
        // Writes the plain block number back as the type right away, unlike the families that
        // OnInitBlock re-encodes.
        _block._blockType = (BlockType)_blockNumber;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // Shield counts 1 to 4 pick _boxs[0] to _boxs[3].
        _overImage.sprite = MainResources._boxs[_shieldCount - 1];
    }

    /// <summary>
    /// Ice always starts at 3 shields and shows _ices[2].
    /// </summary>
    public void MakeIceBlock()
    {
        _isFixed = true;
        _shieldCount = 3;
        StaticValues._breakObsCount[4]++;
        _block._isObstacle = true;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        _overImage.sprite = MainResources._ices[_shieldCount - 1];
    }

    public void MakeLavaBlock(float delayTime)
    {
        _isFixed = true;
        _shieldCount = 1;
        _block._isObstacle = true;
        _block._blockType = BlockType.LavaObstacle1_1;
        StaticValues._breakObsCount[3]++;
        _block.RemoveMaterial();
        _block.RemoveParticle();
        _block.RemoveStarEffect();
        // The zero-length scale tween with a delay acts as a timer: after delayTime it hides the
        // block's renderer and face and shows the overlay with _lavas[0]. The second tween grows
        // the overlay to 1.5 over 0.3 s from the same delay. The material, particle and star
        // effect are removed at once.
        _overImage.transform.DOScale(new Vector3(0f, 0f, 0f), 0f).SetDelay(delayTime)
            .OnComplete((TweenCallback)delegate
            {
                _block._spriteRenderer.enabled = false;
                _overImage.gameObject.SetActive(true);
                _overImage.sprite = MainResources._lavas[_shieldCount - 1];
                _block._face.gameObject.SetActive(false);
            });
        _overImage.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.3f).SetDelay(delayTime);
    }

    public void MakeMBoxBlock(int index)
    {
        _isFixed = true;
        // Indexes below 5 are unbreakable and stay fixed, with no mission count. Index 5 and above
        // get one shield, may move, and are counted in slot 6.
        if (index < 5)
        {
            _shieldCount = 0;
        }
        else
        {
            _shieldCount = 1;
            _isFixed = false;
            StaticValues._breakObsCount[6]++;
        }
        _block._isObstacle = true;
        _block._blockType = (BlockType)(700 + index);
        _block._face.gameObject.SetActive(false);
        if (_block._blockType == BlockType.MBoxObstacle1_1)
        {
            _isFixedHMovable = true;
        }
        else if (_block._blockType == BlockType.MBoxObstacle1_2)
        {
            _isFixedVMovable = true;
        }
        else if (_block._blockType == BlockType.MBoxObstacle1_3)
        {
            _isFixedAMovable = true;
        }
        _block._spriteRenderer.enabled = false;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        // The sprite index is index minus one, so index starts at 1.
        _overImage.sprite = MainResources._mboxs[index - 1];
    }

    /// <summary>
    /// Sets no shield and adds no mission count.
    /// </summary>
    public void MakeHurricaneBlock()
    {
        _isFixed = true;
        _block._isObstacle = true;
        _block._blockType = BlockType.Hurricane1_1;
        _block._spriteRenderer.enabled = false;
        _overImage.gameObject.SetActive(true);
        _overImage.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        _overImage.GetComponent<Animator>().runtimeAnimatorController = _hurricaneAni;
        _overImage.GetComponent<Animator>().enabled = true;
    }

    public void MakeTransparentBlock()
    {
        _isFixed = true;
        _block._isObstacle = true;
        _block._blockType = BlockType.Transparent1_1;
        _block._face.gameObject.SetActive(false);
        _block._spriteRenderer.enabled = false;
        // Hides the tile view under this cell; the touch-removal path in OnBlockTouchUp shows it
        // again.
        StaticValues._tiles[(int)_transform.position.y][(int)_transform.position.x].SetView(isActive: false);
    }

    /// <summary>
    /// Each call removes one shield, and a call with no shields left does nothing. At zero it hides
    /// the overlay, takes one from slot 1, and plays the mission animation only outside the map
    /// editor when both mission flags are set. Then it unfixes the cell, runs DataReset and
    /// restores the plain type.
    /// </summary>
    public void OnBreakChainBlock()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsChainObstacle1(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._chains[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                if (StaticValues.IsChainObstacle1(_block._blockType))
                {
                    _overImage.gameObject.SetActive(false);
                }
                StaticValues._breakObsCount[1]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[1])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[1]);
                }
                _isFixed = false;
                _block._isObstacle = false;
                DataReset();
                _block._blockType = (BlockType)_blockNumber;
            }
        }
    }

    public void OnBreakBubbleBlock()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsBubbleObstacle1(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._bubbles[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                if (StaticValues.IsBubbleObstacle1(_block._blockType))
                {
                    // The bubble animator is disabled before the overlay is hidden, so it no
                    // longer drives the sprite.
                    _overImage.gameObject.GetComponent<Animator>().enabled = false;
                    _overImage.gameObject.SetActive(false);
                }
                StaticValues._breakObsCount[7]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[7])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[7]);
                }
                _isFixed = false;
                _block._isObstacle = false;
                DataReset();
                _block._blockType = (BlockType)_blockNumber;
            }
        }
    }

    /// <summary>
    /// Returns the shields left so the caller can tell when the box broke. Unlike the chain break,
    /// it leaves _isFixed, _isObstacle, the type and the overlay as they are. A box from
    /// BoxObstacle4_1 has 3 shields and shows _boxs[1], then _boxs[0], then returns 0.
    /// </summary>
    public int OnBreakBoxBlock()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsBoxObstacle(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._boxs[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                StaticValues._breakObsCount[0]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[0])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[0]);
                }
            }
        }
        return _shieldCount;
    }

    /// <summary>
    /// Zeroes the shield in one step, then takes back slot 0 and may play the mission animation,
    /// whatever count the box had; it always returns 0.
    /// </summary>
    public int OnBreakImmediateBoxBlock()
    {
        _shieldCount = 0;
        if (StaticValues.IsBoxObstacle(_block._blockType) && _shieldCount > 0)
        {
            _overImage.sprite = MainResources._boxs[_shieldCount - 1];
        }
        if (_shieldCount <= 0)
        {
            StaticValues._breakObsCount[0]--;
            if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[0])
            {
                GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[0]);
            }
        }
        return _shieldCount;
    }

    /// <summary>
    /// Ice has 3 shields, showing _ices[1] and then _ices[0] before breaking. At zero it hides the
    /// overlay, unfixes the cell and restores the plain type, without DataReset. The mission
    /// animation always uses the full-shield sprite _ices[2].
    /// </summary>
    public int OnBreakBoxBlock2()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsBoxObstacle2(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._ices[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                if (StaticValues.IsBoxObstacle2(_block._blockType))
                {
                    _overImage.gameObject.SetActive(false);
                }
                StaticValues._breakObsCount[4]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[4])
                {
                    GameUIEvent.Instance.OnMissionAnimation(MainResources._ices[2], base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[4]);
                }
                _isFixed = false;
                _block._isObstacle = false;
                _block._blockType = (BlockType)_blockNumber;
            }
        }
        return _shieldCount;
    }

    /// <summary>
    /// Same end state as OnBreakBoxBlock2 reaching zero, reached in one call.
    /// </summary>
    public int OnBreakImmediateBoxBlock2()
    {
        _shieldCount = 0;
        if (StaticValues.IsBoxObstacle2(_block._blockType) && _shieldCount > 0)
        {
            _overImage.sprite = MainResources._ices[_shieldCount - 1];
        }
        if (_shieldCount <= 0)
        {
            if (StaticValues.IsBoxObstacle2(_block._blockType))
            {
                _overImage.gameObject.SetActive(false);
            }
            StaticValues._breakObsCount[4]--;
            if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[4])
            {
                GameUIEvent.Instance.OnMissionAnimation(MainResources._ices[2], base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[4]);
            }
            _isFixed = false;
            _block._isObstacle = false;
            _block._blockType = (BlockType)_blockNumber;
        }
        return _shieldCount;
    }

    /// <summary>
    /// Only MBoxes of index 5 and above have a shield to lose; it returns the count and leaves the
    /// overlay, flags and type untouched.
    /// </summary>
    public int OnBreakMBox()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (_shieldCount <= 0)
            {
                StaticValues._breakObsCount[6]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[6])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[6]);
                }
            }
        }
        return _shieldCount;
    }

    /// <summary>
    /// At zero the overlay is snapped to scale 0 and hidden, and slot 3 is taken back. The block
    /// renderer and face that MakeLavaBlock hid are not re-enabled here.
    /// </summary>
    public int OnBreakLava()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsLavaObstacle1(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._lavas[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                _overImage.transform.DOScale(new Vector3(0f, 0f, 0f), 0f);
                _overImage.gameObject.SetActive(false);
                StaticValues._breakObsCount[3]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[3])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[3]);
                }
            }
        }
        return _shieldCount;
    }

    /// <summary>
    /// Cloud covers start with one shield, so the first call breaks them: the overlay is hidden and
    /// scaled to 0, slot 2 is taken back, and the cell is unfixed with its plain type restored.
    /// </summary>
    public void OnBreakCloudBlock()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsCloudObstacle1(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._chains[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                if (StaticValues.IsCloudObstacle1(_block._blockType))
                {
                    _overImage.gameObject.SetActive(false);
                }
                _overImage.transform.DOScale(new Vector3(0f, 0f, 0f), 0f);
                StaticValues._breakObsCount[2]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[2])
                {
                    GameUIEvent.Instance.OnMissionAnimation(_overImage.sprite, base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[2]);
                }
                _isFixed = false;
                _block._isObstacle = false;
                _block._blockType = (BlockType)_blockNumber;
            }
        }
    }

    /// <summary>
    /// Poison starts at 3 shields, showing _poisons[1] and then _poisons[0]. At zero it clears the
    /// cover like a cloud and takes back slot 5, and its mission animation uses _poisons[2].
    /// </summary>
    public void OnBreakPoisonBlock()
    {
        if (_shieldCount > 0)
        {
            _shieldCount--;
            if (StaticValues.IsCloudObstacle2(_block._blockType) && _shieldCount > 0)
            {
                _overImage.sprite = MainResources._poisons[_shieldCount - 1];
            }
            if (_shieldCount <= 0)
            {
                if (StaticValues.IsCloudObstacle2(_block._blockType))
                {
                    _overImage.gameObject.SetActive(false);
                }
                _overImage.transform.DOScale(new Vector3(0f, 0f, 0f), 0f);
                StaticValues._breakObsCount[5]--;
                if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[5])
                {
                    GameUIEvent.Instance.OnMissionAnimation(MainResources._poisons[2], base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[5]);
                }
                _isFixed = false;
                _block._isObstacle = false;
                _block._blockType = (BlockType)_blockNumber;
            }
        }
    }

    /// <summary>
    /// Same end state as OnBreakPoisonBlock reaching zero, reached in one call.
    /// </summary>
    public void OnBreakImmediatePoisonBlock()
    {
        _shieldCount = 0;
        if (StaticValues.IsCloudObstacle2(_block._blockType) && _shieldCount > 0)
        {
            _overImage.sprite = MainResources._poisons[_shieldCount - 1];
        }
        if (_shieldCount <= 0)
        {
            if (StaticValues.IsCloudObstacle2(_block._blockType))
            {
                _overImage.gameObject.SetActive(false);
            }
            _overImage.transform.DOScale(new Vector3(0f, 0f, 0f), 0f);
            StaticValues._breakObsCount[5]--;
            if (!BlockController.Instance._isMapEditor && StaticValues._isBreakObs && StaticValues._saveBreakObsCount[5])
            {
                GameUIEvent.Instance.OnMissionAnimation(MainResources._poisons[2], base.transform.position, _overImage.transform.localScale, StaticValues._breakObsCount[5]);
            }
            _isFixed = false;
            _block._isObstacle = false;
            _block._blockType = (BlockType)_blockNumber;
        }
    }
}
