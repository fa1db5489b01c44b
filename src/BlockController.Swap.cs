/*
 * Handles one swipe-driven swap of two adjacent board blocks. It checks the neighbour in the swipe
 * direction and tweens both blocks into each other's place. After the tween it swaps their entries
 * in _arrayBlocks and asks Remove_N_move whether the move counts. A rejected swap is tweened and
 * swapped back with an error sound, while an accepted one spends a turn and may fire a
 * five-moves-left warning. StaticValues._isSwapping stays true from the swipe until the outcome is
 * known, and each DOTween sequence is kept in _seqList until it completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// pos holds the selected block's column in x and row in y, and the same values serve as world
    /// coordinates for the tweens, so a block at column c sits at world x = c. Example: pos (2,3)
    /// with a Right swipe gives move_x 1 and target cell [3][3]; the selected block tweens to x 3
    /// and the target to x 2.
    /// </summary>
    void SwapAnimation(Vector3 pos, EasyTouch.SwipeDirection direction)
    {
        StaticValues._isSwapping = true;//상테변수=스와핑  스와핑에서는 큐빅이동이 true 일때는큐빅을 움직이지 못함(점프방지)

        float swapSpeed = 0.15f; // 좌우 상하 교체 포지션 스피드
        int move_y = 0; //세로로 움직이는 변수
        int move_x = 0; //가로럴 움직이는 변수

        // At most one of move_x and move_y is set, so a swap always runs along a single axis; any
        // other direction leaves both at zero.
        if (direction == EasyTouch.SwipeDirection.Right)
        {
            move_x = 1;
        }

        if (direction == EasyTouch.SwipeDirection.Left)
        {
            move_x = -1;
        }

        if (direction == EasyTouch.SwipeDirection.Up)
        {
            move_y = 1;
        }

        if (direction == EasyTouch.SwipeDirection.Down)
        {
            move_y = -1;
        }

        // Rows are checked against _blockLineCount and columns against _tileChildCount; a swipe
        // off the board edge just clears the flag and returns.
        if (pos.y + move_y < 0
            || pos.y + move_y >= StaticValues._blockLineCount
            || pos.x + move_x < 0
            || pos.x + move_x >= StaticValues._tileChildCount)
        {
            StaticValues._isSwapping = false;
            return;
        }

        BlockCover blockTarget = _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x]; //움직이는 방향의 큐빅셋을인덱스함
        BlockCover blockSelect = _arrayBlocks[(int) pos.y][(int) pos.x]; //지금 선택한  큐빅셋을인덱스함

        // An empty target cell cancels the swipe before any block flag is set.
        if (!blockTarget)
        {
            StaticValues._isSwapping = false;
            return;
        }

        // _swapNum 1 marks the dragged block and 2 the block it trades places with; the flags are
        // set before the fixed-block checks, and the tail of the method clears them when those
        // checks fail.
        blockTarget._isSwapBlock = true;
        blockSelect._isSwapBlock = true;

        blockSelect._isClickedBlock = true;
        blockSelect._swapNum = 1;
        blockTarget._swapNum = 2;

        if (blockTarget)
        {
            // A fixed block can take part only if its type is an MBoxObstacle1 type; otherwise
            // control falls through to the reset at the end of the method.
            if (!blockTarget._isFixed || (blockTarget._isFixed && StaticValues.IsMBoxObstacle1(blockTarget._block._blockType)))
            {
                if (blockSelect)
                {
                    if (!blockSelect._isFixed ||
                        (blockSelect._isFixed && StaticValues.IsMBoxObstacle1(blockSelect._block._blockType)))
                    {

                        #region [가로세로 장애물 방향 확인]

                        // MBoxObstacle1_1 on either block allows only horizontal swaps and
                        // MBoxObstacle1_2 only vertical ones; MBoxObstacle1_1 is tested first, so
                        // if one block has each type only the horizontal rule applies.
                        if (blockSelect._block._blockType == BlockType.MBoxObstacle1_1
                            || blockTarget._block._blockType == BlockType.MBoxObstacle1_1)
                        {
                            if (move_x == 0)
                            {
                                StaticValues._isSwapping = false;
                                return;
                            }
                        }
                        else if (blockSelect._block._blockType == BlockType.MBoxObstacle1_2
                                 || blockTarget._block._blockType == BlockType.MBoxObstacle1_2)
                        {
                            if (move_y == 0)
                            {
                                StaticValues._isSwapping = false;
                                return;
                            }
                        }

                        #endregion

                        // Both blocks start moving toward each other's cell at once; the array
                        // entries are not swapped until the tween time has passed.
                        if (move_x != 0)
                        {
                            blockSelect._transform.DOMoveX(pos.x + move_x, swapSpeed); // DOTween Animtion
                            blockTarget._transform.DOMoveX(pos.x, swapSpeed); // DOTween Animtion
                        }

                        if (move_y != 0)
                        {
                            blockSelect._transform.DOMoveY(pos.y + move_y, swapSpeed); // DOTween Animtion
                            blockTarget._transform.DOMoveY(pos.y, swapSpeed); // DOTween Animtion
                        }

                        // The sequence waits the same swapSpeed as the move tweens, so its
                        // callback runs when both blocks have arrived.
                        Sequence seq = DOTween.Sequence();
                        _seqList.Add(seq);

                        seq.AppendInterval(swapSpeed);

                        seq.AppendCallback(() =>
                        {
                            // The cells are swapped first so that Remove_N_move is called with the
                            // board already in its swapped state.
                            BlockCover swapTemp = _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x];
                            _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x] =
                                _arrayBlocks[(int) pos.y][(int) pos.x];
                            _arrayBlocks[(int) pos.y][(int) pos.x] = swapTemp;

                            // A false result rejects the swap: the blocks tween back, the array
                            // entries are swapped back, and both blocks lose their swap flags.
                            if (Remove_N_move() == false)
                            {
                                // At this point the origin cell holds the former target, so each
                                // block tweens back to the cell it came from.
                                BlockCover blockAtOrigin = _arrayBlocks[(int) pos.y][(int) pos.x];
                                BlockCover blockAtTarget = _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x];

                                if (move_x != 0)
                                {
                                    blockAtTarget._transform.DOMoveX(pos.x, swapSpeed);
                                    blockAtOrigin._transform.DOMoveX(pos.x + move_x, swapSpeed);
                                }

                                if (move_y != 0)
                                {
                                    blockAtTarget._transform.DOMoveY(pos.y, swapSpeed);
                                    blockAtOrigin._transform.DOMoveY(pos.y + move_y, swapSpeed);
                                }

                                BlockCover restoreTemp = _arrayBlocks[(int) pos.y][(int) pos.x];
                                _arrayBlocks[(int) pos.y][(int) pos.x] =
                                    _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x];
                                _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x] = restoreTemp;

                                // The flags are cleared only after the restore, so each line
                                // addresses the block back in its own cell.
                                _arrayBlocks[(int) pos.y][(int) pos.x]._isSwapBlock = false;
                                _arrayBlocks[(int) pos.y][(int) pos.x]._isClickedBlock = false;
                                _arrayBlocks[(int) pos.y][(int) pos.x]._swapNum = 0;

                                _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x]._isSwapBlock = false;
                                _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x]._isClickedBlock = false;
                                _arrayBlocks[(int) pos.y + move_y][(int) pos.x + move_x]._swapNum = 0;

                                SoundResource.Instance.PlaySwapError();

                                // _isSwapping is held for one more swapSpeed so the return tween
                                // finishes before input resumes, about 0.3 seconds after the swap
                                // began; the else branch runs only when both offsets are zero.
                                if (move_x != 0 || move_y != 0)
                                {
                                    Sequence seqSwap = DOTween.Sequence();
                                    _seqList.Add(seqSwap);

                                    seqSwap.AppendInterval(swapSpeed);

                                    seqSwap.AppendCallback(() =>
                                    {
                                        StaticValues._isSwapping = false;
                                    });

                                    seqSwap.OnComplete(() => { _seqList.Remove(seqSwap); });
                                }
                                else
                                {
                                    StaticValues._isSwapping = false;
                                }
                            }
                            else
                            {
                                // An accepted swap frees input at once, adds one to _moveTurn and
                                // takes one move from _turnCountLimit.
                                StaticValues._isSwapping = false;
                                StaticValues._moveTurn += 1;
                                StaticValues._turnCountLimit -= 1;

                                StaticValues._isMadeIngredient = false;

                                if (!_isMapEditor)
                                {
                                    // The warning fires only when the remaining count lands
                                    // exactly on 5 and the red background is not already showing,
                                    // so it cannot replay while that image stays active.
                                    if (StaticValues._turnCountLimit == 5
                                        && !GameUIObjects.Instance._imageMoveBgRed.gameObject.activeSelf)
                                    {
                                        SoundResource.Instance.PlayAlarm();

                                        GameUIObjects.Instance._imageMoveBgRed.gameObject.SetActive(true);

                                        // These four fades blink the red image: clear over 0 to
                                        // 0.25 s, opaque over 0.25 to 0.5 s, clear over 1.0 to
                                        // 1.25 s and opaque again over 1.25 to 1.5 s.
                                        GameUIObjects.Instance._imageMoveBgRed.GetComponent<UnityEngine.UI.Image>()
                                            .DOFade(0f, 0.25f)
                                            .SetEase(Ease.Linear);

                                        GameUIObjects.Instance._imageMoveBgRed.GetComponent<UnityEngine.UI.Image>()
                                            .DOFade(1f, 0.25f)
                                            .SetEase(Ease.Linear)
                                            .SetDelay(0.25f);

                                        GameUIObjects.Instance._imageMoveBgRed.GetComponent<UnityEngine.UI.Image>()
                                            .DOFade(0f, 0.25f)
                                            .SetEase(Ease.Linear)
                                            .SetDelay(1.0f);

                                        GameUIObjects.Instance._imageMoveBgRed.GetComponent<UnityEngine.UI.Image>()
                                            .DOFade(1f, 0.25f)
                                            .SetEase(Ease.Linear)
                                            .SetDelay(1.25f);

                                        // Both images slide in to anchored x 0, the second 0.2 s
                                        // later, and slide back out to x 700 starting at 1.3 s and
                                        // 1.5 s.
                                        GameUIObjects.Instance._imageMoves.gameObject
                                            .SetActive(true);
                                        GameUIObjects.Instance._imageMove05.gameObject.SetActive(true);

                                        GameUIObjects.Instance._imageMoves.rectTransform()
                                            .DOAnchorPosX(0f, 0.5f)
                                            .SetEase(Ease.OutBack);

                                        GameUIObjects.Instance._imageMove05.rectTransform()
                                            .DOAnchorPosX(0f, 0.5f)
                                            .SetEase(Ease.OutBack)
                                            .SetDelay(0.2f);

                                        GameUIObjects.Instance._imageMoves.rectTransform()
                                            .DOAnchorPosX(700f, 0.5f)
                                            .SetEase(Ease.OutBack)
                                            .SetDelay(1.3f);

                                        GameUIObjects.Instance._imageMove05.rectTransform()
                                            .DOAnchorPosX(700f, 0.5f)
                                            .SetEase(Ease.OutBack)
                                            .SetDelay(1.5f);
                                    }

                                    // The move counter text is refreshed on every accepted turn
                                    // outside the map editor, whether or not the warning played.
                                    GameUIEvent.Instance.OnSetMoveText(StaticValues._turnCountLimit);
                                }
                            }

                        });
                        // Removing the finished sequence keeps _seqList limited to sequences still
                        // running.
                        seq.OnComplete(() => { _seqList.Remove(seq); });
                        return;
                    }
                }
            }
        }

        // Reached when either block is fixed without an MBoxObstacle1 type: input is freed and all
        // swap flags on both blocks are cleared.
        StaticValues._isSwapping = false;
        blockTarget._isSwapBlock = false;
        blockTarget._isClickedBlock = false;
        blockSelect._isSwapBlock = false;
        blockSelect._isClickedBlock = false;
        blockSelect._swapNum = 0;
        blockTarget._swapNum = 0;
    }

    /// <summary>
    /// Returns true when blockType passes any of the six chain, bubble, box, box 2, cloud or cloud
    /// 2 obstacle tests in StaticValues, and false otherwise.
    /// </summary>
    private bool CheckObstacle(BlockType blockType)
    {
        if (StaticValues.IsChainObstacle1(blockType))
            return true;
        if (StaticValues.IsBubbleObstacle1(blockType))
            return true;
        if (StaticValues.IsBoxObstacle(blockType))
            return true;
        if (StaticValues.IsBoxObstacle2(blockType))
            return true;
        if (StaticValues.IsCloudObstacle1(blockType))
            return true;
        if (StaticValues.IsCloudObstacle2(blockType))
            return true;
        return false;
    }
}
