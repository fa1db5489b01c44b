/*
 * Finds runs of three or more same-coloured pieces, resolves swaps that involve special pieces or
 * a selected board item, fires the special pieces caught in runs, turns long runs into new special
 * pieces and then breaks the matched cells. CheckMatch drives it all. Its first scan calls
 * CheckWMatch and CheckHMatch, which use IsMatchable and leave match and run flags on each
 * BlockCover in _arrayBlocks. Its later passes, and ChangeItems through RunThrough, read those
 * flags. Timed work goes into DOTween sequences kept in _seqList while they run. The last of these
 * breaks cells, updates score and fill counts and returns broken covers to the _blocks pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// Runs one match check and returns how many visible cells are flagged as matched when the
    /// tally is taken. The order is: scan for runs, resolve swapped special pieces, fire matched
    /// special pieces unless a combination or board item took over, queue ChangeItems when no board
    /// item is selected, fire pieces waiting on _delayCount, count, and queue the break sequence
    /// after checkGoTime.
    /// </summary>
    private int CheckMatch()
    {
        // First pass: each cell is tried as a run start along both axes.
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                // Empty cells, cells whose type IsNotBlock reports, colour bombs and obstacles do
                // not start runs. IsMatchable still lets a run begun on a plain cell reach over
                // chain, bubble, box and cloud cells.
                if (!_arrayBlocks[h][w] ||
                    StaticValues.IsNotBlock(_arrayBlocks[h][w]._block._blockType) ||
                    _arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb ||
                    _arrayBlocks[h][w]._block._isObstacle) continue;

                // A flagged cell belongs to a run an earlier call marked, so each run of three or
                // more is scanned once. E.g. with four reds at columns 2 to 5, the call at column
                // 2 flags all four, and columns 3 to 5 skip CheckWMatch. A run shorter than three
                // flags nothing, so its cells are retried one by one.
                if (!_arrayBlocks[h][w]._isCheckWMatched)
                    CheckWMatch(_arrayBlocks[h][w]._block._blockNumber, w, h);
                if (!_arrayBlocks[h][w]._isCheckHMatched)
                    CheckHMatch(_arrayBlocks[h][w]._block._blockNumber, w, h);
            }
        }

        // Set only by the swap pass below. The delay pass and the break sequence further down run
        // whatever its value.
        bool isNormalChanged = false;
        // Second pass: only cells marked _isSwapBlock can set off a combination or take the effect
        // of a selected board item.
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                if (_arrayBlocks[h][w] == null || !_arrayBlocks[h][w]._isSwapBlock)
                    continue;


                // Both indices start at -1 and keep that value when no orthogonal neighbour is
                // also marked as swapped (the switch item swaps cells that are apart). The
                // partner branches further down then do not apply.
                int tempHIndex = -1;
                int tempWIndex = -1;
                // The first of the four _checkPos offsets that leads to an in-range cell also
                // marked as swapped gives the partner. The range test here uses the array lengths
                // rather than the static board counts.
                for (int i = 0; i < 4; i++)
                {
                    if (w + _checkPos[i].x >= 0 && w + _checkPos[i].x < _arrayBlocks[h].Length &&
                        h + _checkPos[i].y >= 0 && h + _checkPos[i].y < _arrayBlocks.Length &&
                        _arrayBlocks[h + (int)_checkPos[i].y][w + (int)_checkPos[i].x] &&
                        _arrayBlocks[h + (int)_checkPos[i].y][w + (int)_checkPos[i].x]._isSwapBlock)
                    {
                        tempHIndex = (int)(h + _checkPos[i].y);
                        tempWIndex = (int)(w + _checkPos[i].x);
                        break;
                    }
                }

                // A colour bomb needs no _swapNum test and combines with any partner that is a
                // block and not an obstacle. The line and bomb branches below act only when
                // _swapNum is 1 and need a special piece as partner.
                if (_arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
                {
                    // With one of the four board items selected, the bomb clears a colour picked
                    // at random, and the item decides the HelperType passed to RemoveSameColors:
                    // None for the hammer, a line or Bomb for the others.
                    if (StaticValues._selectedItemNum == BlockType.ItemHammer ||
                        StaticValues._selectedItemNum == BlockType.ItemHLine ||
                        StaticValues._selectedItemNum == BlockType.ItemWLine ||
                        StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                    {
                        // Random.Range with int arguments excludes the upper bound, so with
                        // _blockCount at 5 the colour is one of 1 to 5.
                        int targetNumber = Random.Range(1, StaticValues._blockCount + 1);
                        if (StaticValues._selectedItemNum == BlockType.ItemHammer)
                            RemoveSameColors(new Vector2(w, h), 0f, 0f, targetNumber, HelperType.None);
                        else if (StaticValues._selectedItemNum == BlockType.ItemHLine)
                            RemoveSameColors(new Vector2(w, h), 0f, 0f, targetNumber, HelperType.Height1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemWLine)
                            RemoveSameColors(new Vector2(w, h), 0f, 0f, targetNumber, HelperType.Width1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                            RemoveSameColors(new Vector2(w, h), 0f, 0f, targetNumber, HelperType.Bomb);
                        // Setting both flags makes removeCheckTime and checkGoTime zero, so
                        // nothing waits _helperBreakTime.
                        _isHelperDelete = true;
                        _isHelperColorDelete = true;
                        // isNormalChanged skips the per-block helper firing and the ChangeItems
                        // pass. A combination already decided what breaks.
                        isNormalChanged = true;
                    }
                    else if(tempHIndex >= 0 && !_arrayBlocks[tempHIndex][tempWIndex]._block._isObstacle &&
                            !StaticValues.IsNotBlock(_arrayBlocks[tempHIndex][tempWIndex]._block._blockType))
                    {
                        // Only the colour bomb's own flags are set here, while the line and bomb
                        // branches below also flag the partner.
                        _arrayBlocks[h][w]._isCheckHMatched = true;
                        _arrayBlocks[h][w]._isCheckWMatched = true;
                        ColorBombItemCombine(w, h, tempWIndex, tempHIndex);
                        _isHelperDelete = true;
                        _isHelperColorDelete = true;
                        isNormalChanged = true;
                    }
                }
                else if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line && _arrayBlocks[h][w]._swapNum == 1)
                {
                    // A horizontal line piece hit by a board item. The two line items and the
                    // cross bomb combine with it through WidthItemCombine.
                    if (StaticValues._selectedItemNum == BlockType.ItemHammer ||
                        StaticValues._selectedItemNum == BlockType.ItemHLine ||
                        StaticValues._selectedItemNum == BlockType.ItemWLine ||
                        StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                    {
                        _isHelperDelete = true;
                        // An instant, zero-duration move to z -1. The firing branches below repeat
                        // it for line and bomb pieces.
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        isNormalChanged = true;
                        if (StaticValues._selectedItemNum == BlockType.ItemHammer)
                        {
                            // The hammer undoes both flags, so no combination runs and the normal
                            // passes below handle the piece. The z move above is not undone.
                            _isHelperDelete = false;
                            isNormalChanged = false;
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemHLine)
                            WidthItemCombine(w, h, HelperType.Height1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemWLine)
                            WidthItemCombine(w, h, HelperType.Width1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                            WidthItemCombine(w, h, HelperType.Bomb);
                    }
                    else if (tempHIndex >= 0 && _arrayBlocks[tempHIndex][tempWIndex]._block._helperType != HelperType.None
                             && !_arrayBlocks[tempHIndex][tempWIndex]._block._isObstacle
                             && !StaticValues.IsNotBlock(_arrayBlocks[tempHIndex][tempWIndex]._block._blockType))
                    {
                        // The partner must itself be a special piece. Both cells are flagged, so
                        // the break sequence removes both.
                        _arrayBlocks[h][w]._isCheckHMatched = true;
                        _arrayBlocks[h][w]._isCheckWMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckHMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckWMatched = true;
                        _isHelperDelete = true;
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        // This overload takes the partner's coordinates for piece-with-piece. The
                        // one with a HelperType handles piece-with-item.
                        WidthItemCombine(w, h, tempWIndex, tempHIndex);
                        isNormalChanged = true;
                    }
                }
                else if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line && _arrayBlocks[h][w]._swapNum == 1)
                {
                    // Same as the Width1Line branch for a vertical line piece, through
                    // HeightItemCombine.
                    if (StaticValues._selectedItemNum == BlockType.ItemHammer ||
                        StaticValues._selectedItemNum == BlockType.ItemHLine ||
                        StaticValues._selectedItemNum == BlockType.ItemWLine ||
                        StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                    {
                        _isHelperDelete = true;
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        isNormalChanged = true;
                        if (StaticValues._selectedItemNum == BlockType.ItemHammer)
                        {
                            _isHelperDelete = false;
                            isNormalChanged = false;
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemHLine) 
                            HeightItemCombine(w, h, HelperType.Height1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemWLine) 
                            HeightItemCombine(w, h, HelperType.Width1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemCrossBomb) 
                            HeightItemCombine(w, h, HelperType.Bomb);
                    }
                    else if (tempHIndex >= 0 && _arrayBlocks[tempHIndex][tempWIndex]._block._helperType != HelperType.None
                             && !_arrayBlocks[tempHIndex][tempWIndex]._block._isObstacle
                             && !StaticValues.IsNotBlock(_arrayBlocks[tempHIndex][tempWIndex]._block._blockType))
                    {
                        _arrayBlocks[h][w]._isCheckHMatched = true;
                        _arrayBlocks[h][w]._isCheckWMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckHMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckWMatched = true;
                        _isHelperDelete = true;
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        HeightItemCombine(w, h, tempWIndex, tempHIndex);
                        isNormalChanged = true;
                    }
                }
                else if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb && _arrayBlocks[h][w]._swapNum == 1)
                {
                    // Same again for a bomb, through BombItemCombine.
                    if (StaticValues._selectedItemNum == BlockType.ItemHammer ||
                        StaticValues._selectedItemNum == BlockType.ItemHLine ||
                        StaticValues._selectedItemNum == BlockType.ItemWLine ||
                        StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
                    {
                        _isHelperDelete = true;
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        isNormalChanged = true;
                        if (StaticValues._selectedItemNum == BlockType.ItemHammer)
                        {
                            _isHelperDelete = false;
                            isNormalChanged = false;
                        }
                        else if (StaticValues._selectedItemNum == BlockType.ItemHLine)
                            BombItemCombine(w, h, HelperType.Height1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemWLine)
                            BombItemCombine(w, h, HelperType.Width1Line);
                        else if (StaticValues._selectedItemNum == BlockType.ItemCrossBomb) 
                            BombItemCombine(w, h, HelperType.Bomb);
                    }
                    else if (tempHIndex >= 0 && _arrayBlocks[tempHIndex][tempWIndex]._block._helperType != HelperType.None
                             && !_arrayBlocks[tempHIndex][tempWIndex]._block._isObstacle
                             && !StaticValues.IsNotBlock(_arrayBlocks[tempHIndex][tempWIndex]._block._blockType))
                    {
                        _arrayBlocks[h][w]._isCheckHMatched = true;
                        _arrayBlocks[h][w]._isCheckWMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckHMatched = true;
                        _arrayBlocks[tempHIndex][tempWIndex]._isCheckWMatched = true;
                        _isHelperDelete = true;
                        _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                        BombItemCombine(w, h, tempWIndex, tempHIndex);
                        isNormalChanged = true;
                    }
                }
            }
        }

        // Normal pass: each matched special piece fires now, or after its own _delayTime when that
        // is set.
        if (!isNormalChanged)
        {
            for (int h = 0; h < StaticValues._blockLineCount; h++)
            {
                for (int w = 0; w < StaticValues._tileChildCount; w++)
                {
                    // Only cells flagged by a run, or by an earlier branch, go further.
                    if (_arrayBlocks[h][w] == null ||
                        (!_arrayBlocks[h][w]._isCheckHMatched && !_arrayBlocks[h][w]._isCheckWMatched))
                        continue;

                    // A non-zero _delayTime defers the tile effect by that much. The same value
                    // goes to CheckItemHLine, CheckItemWLine or CheckItemBomb.
                    if (_arrayBlocks[h][w]._delayTime != 0)
                    {
                        // Copies of the loop indices. A C# for variable is one variable for the
                        // whole loop, so a lambda capturing h or w would read its value when the
                        // callback runs, not this iteration's.
                        int hIndex = h;
                        int wIndex = w;
                        // These tests are separate ifs, but a cover has one helper type, so at
                        // most one of them runs for a cell.
                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
                        {
                            Sequence helperSeq = DOTween.Sequence();
                            _seqList.Add(helperSeq);
                            helperSeq
                                .AppendInterval(_arrayBlocks[h][w]._delayTime)
                                .AppendCallback(() => { StaticValues._tiles[hIndex][wIndex].OnLineVEffect(); })
                                .OnComplete(() => { _seqList.Remove(helperSeq); });
                            _isHelperDelete = true;
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            CheckItemHLine(_arrayBlocks[h][w]._delayTime, w, h);
                        }

                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line)
                        {
                            Sequence helperSeq = DOTween.Sequence();
                            _seqList.Add(helperSeq);
                            helperSeq
                                .AppendInterval(_arrayBlocks[h][w]._delayTime)
                                .AppendCallback(() => { StaticValues._tiles[hIndex][wIndex].OnLineHEffect(); })
                                .OnComplete(() => { _seqList.Remove(helperSeq); });
                            _isHelperDelete = true;
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            CheckItemWLine(_arrayBlocks[h][w]._delayTime, w, h);
                        }

                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
                        {
                            Sequence helperSeq = DOTween.Sequence();
                            _seqList.Add(helperSeq);
                            helperSeq
                                .AppendInterval(_arrayBlocks[h][w]._delayTime)
                                .AppendCallback(() =>
                                {
                                    // The cell may have been emptied before the delay ends, and
                                    // then the effect is skipped.
                                    if(_arrayBlocks[hIndex][wIndex])
                                        StaticValues._tiles[hIndex][wIndex].OnBombEffect(_arrayBlocks[hIndex][wIndex]._blockNumber);
                                })
                                .OnComplete(() => { _seqList.Remove(helperSeq); });
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            _arrayBlocks[h][w].OnBlockScale();
                            _isHelperDelete = true;
                            CheckItemBomb(_arrayBlocks[h][w]._delayTime, w, h);
                        }
                    }
                    else
                    {
                        // With no delay, the tile effect and the piece's own check run at once.
                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
                        {
                            StaticValues._tiles[h][w].OnLineVEffect();
                            _isHelperDelete = true;
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            CheckItemHLine(0, w, h);
                        }

                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line)
                        {
                            StaticValues._tiles[h][w].OnLineHEffect();
                            _isHelperDelete = true;
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            CheckItemWLine(0, w, h);
                        }

                        if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
                        {
                            StaticValues._tiles[h][w].OnBombEffect(_arrayBlocks[h][w]._blockNumber);
                            _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                            _arrayBlocks[h][w].OnBlockScale();
                            _isHelperDelete = true;
                            CheckItemBomb(0, w, h);
                        }

                        // A colour bomb marked _isLastPang and caught here clears a random colour
                        // with HelperType.None.
                        if (_arrayBlocks[h][w]._isLastPang && _arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
                        {
                            int targetNumber = Random.Range(1, StaticValues._blockCount + 1);
                            _isHelperDelete = true;
                            _isHelperColorDelete = true;
                            RemoveSameColors(new Vector2(w, h), 0f, 0f, targetNumber, HelperType.None);
                        }
                    }
                }
            }

            // Wait before ChangeItems: _helperBreakTime if a special piece fired, zero if a colour
            // clear ran. E.g. with _helperBreakTime at 0.3, a line piece alone gives 0.3, and a
            // line plus a colour bomb gives 0.
            float removeCheckTime = 0f;
            if (_isHelperDelete)
            {
                removeCheckTime = _helperBreakTime;
                if (_isHelperColorDelete)
                    removeCheckTime = 0f;
            }

            // Items are converted only on a normal move. A selected board item ends the pass
            // without running ChangeItems.
            if (StaticValues._selectedItemNum != BlockType.ItemHammer &&
                StaticValues._selectedItemNum != BlockType.ItemHLine &&
                StaticValues._selectedItemNum != BlockType.ItemWLine &&
                StaticValues._selectedItemNum != BlockType.ItemCrossBomb)
            {
                // Queued for removeCheckTime. The break sequence tells converted cells apart by
                // the _isChangeItems flag that ChangeItems sets and by the matched flags it
                // clears.
                Sequence itemSeq = DOTween.Sequence();
                _seqList.Add(itemSeq);
                itemSeq
                    .AppendInterval(removeCheckTime)
                    .AppendCallback(() =>
                    {
                        // Rows from 0, columns from 0. ChangeItems converts only a run's chosen
                        // cell, so each run's piece appears when this scan reaches that cell.
                        for (int h = 0; h < StaticValues._blockLineCount; h++)
                        {
                            for (int w = 0; w < StaticValues._tileChildCount; w++)
                                ChangeItems(w, h);
                        }
                    })
                    .OnComplete(() => { _seqList.Remove(itemSeq); });
            }
        }

        // Delay pass: fires each special piece whose _delayCount is above zero, such as one
        // CheckWMatch or CheckHMatch found in a run, whatever isNormalChanged is. Pieces without
        // their own delay go off in turn, increaseItemTime apart.
        int increaseItemCount = 0;
        float increaseItemTime = 0.1f;
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                if (!_arrayBlocks[h][w] || _arrayBlocks[h][w]._delayCount <= 0) continue;

                int hIndex = h;
                int wIndex = w;
                if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line)
                {
                    float helperTime = 0f;
                    float helperCheckTime = 0f;
                    // A piece with its own _delayTime keeps it for its check. Its tile effect
                    // fires one _helperBreakTime earlier, pushed back one _helperBreakTime per
                    // counted colour bomb. E.g. delay 1.0, break time 0.3 and _colorBombCount 2
                    // put the effect at 1.0 - 0.3 + 0.6 = 1.3.
                    if (_arrayBlocks[h][w]._delayTime > 0f)
                    {
                        helperTime = _arrayBlocks[h][w]._delayTime;
                        helperCheckTime = _arrayBlocks[h][w]._delayTime - _helperBreakTime + _colorBombCount * _helperBreakTime;
                    }
                    else
                    {
                        // Otherwise the n-th such piece, counting from 0, shows its effect at n ×
                        // 0.1 and checks _helperBreakTime later. The stored _delayTime also delays
                        // its own break in the break sequence. E.g. the third piece, with break
                        // time 0.3, has its effect at 0.2 and its check at 0.5.
                        helperTime = increaseItemCount * increaseItemTime + _helperBreakTime;
                        _arrayBlocks[h][w]._delayTime = helperTime;
                        helperCheckTime = increaseItemCount * increaseItemTime;
                    }

                    // Flagging it matched puts it in breakBlockCount and in the break sequence.
                    _arrayBlocks[h][w]._isCheckHMatched = true;
                    _arrayBlocks[h][w]._isCheckWMatched = true;
                    Sequence helperSeq = DOTween.Sequence();
                    _seqList.Add(helperSeq);
                    helperSeq
                        .AppendInterval(helperCheckTime)
                        .AppendCallback(() => { StaticValues._tiles[hIndex][wIndex].OnLineHEffect(); })
                        .OnComplete(() => { _seqList.Remove(helperSeq); });
                    _isHelperDelete = true;
                    _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(helperTime, w, h);
                    // Only pieces handled in this pass advance the stagger.
                    increaseItemCount++;
                }
                else if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
                {
                    // As the Width1Line case, with the vertical effect and CheckItemHLine.
                    float helperTime = 0f;
                    float helperCheckTime = 0f;
                    if (_arrayBlocks[h][w]._delayTime > 0f)
                    {
                        helperTime = _arrayBlocks[h][w]._delayTime;
                        helperCheckTime = _arrayBlocks[h][w]._delayTime - _helperBreakTime + _colorBombCount * _helperBreakTime;
                    }
                    else
                    {
                        helperTime = increaseItemCount * increaseItemTime + _helperBreakTime;
                        _arrayBlocks[h][w]._delayTime = helperTime;
                        helperCheckTime = increaseItemCount * increaseItemTime;
                    }

                    _arrayBlocks[h][w]._isCheckHMatched = true;
                    _arrayBlocks[h][w]._isCheckWMatched = true;
                    Sequence helperSeq = DOTween.Sequence();
                    _seqList.Add(helperSeq);
                    helperSeq
                        .AppendInterval(helperCheckTime)
                        .AppendCallback(() => { StaticValues._tiles[hIndex][wIndex].OnLineVEffect(); })
                        .OnComplete(() => { _seqList.Remove(helperSeq); });
                    _isHelperDelete = true;
                    _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(helperTime, w, h);
                    increaseItemCount++;
                }
                else if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
                {
                    // As the line cases, except that the z move and OnBlockScale happen in the
                    // callback with the effect rather than at once.
                    float helperTime = 0f;
                    float helperCheckTime = 0f;
                    if (_arrayBlocks[h][w]._delayTime > 0f)
                    {
                        helperTime = _arrayBlocks[h][w]._delayTime;
                        helperCheckTime = _arrayBlocks[h][w]._delayTime - _helperBreakTime + _colorBombCount * _helperBreakTime;
                    }
                    else
                    {
                        helperTime = increaseItemCount * increaseItemTime + _helperBreakTime;
                        _arrayBlocks[h][w]._delayTime = helperTime;
                        helperCheckTime = increaseItemCount * increaseItemTime;
                    }

                    _arrayBlocks[h][w]._isCheckHMatched = true;
                    _arrayBlocks[h][w]._isCheckWMatched = true;
                    Sequence helperSeq = DOTween.Sequence();
                    _seqList.Add(helperSeq);
                    helperSeq
                        .AppendInterval(helperCheckTime)
                        .AppendCallback(() =>
                        {
                            // The cell may be empty by the time the effect is due.
                            if(_arrayBlocks[hIndex][wIndex])
                            {
                                _arrayBlocks[hIndex][wIndex]._transform.DOMoveZ(-1f, 0f);
                                StaticValues._tiles[hIndex][wIndex].OnBombEffect(_arrayBlocks[hIndex][wIndex]._blockNumber);
                                _arrayBlocks[hIndex][wIndex].OnBlockScale();
                            }
                        })
                        .OnComplete(() => { _seqList.Remove(helperSeq); });
                    _isHelperDelete = true;
                    CheckItemBomb(helperTime, w, h);
                    increaseItemCount++;
                }
            }
        }

        // Worked out again after the delay pass, which can set _isHelperDelete, by the same rule
        // as removeCheckTime.
        float checkGoTime = 0f;
        if (_isHelperDelete)
        {
            checkGoTime = _helperBreakTime;
            if (_isHelperColorDelete)
                checkGoTime = 0f;
        }

        // Counted now. It includes cells that ChangeItems will convert and obstacle cells whose
        // layer will take the hit and keep the piece. Cells on invisible tiles are left out.
        int breakBlockCount = 0;
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                if (!StaticValues._tiles[h][w]._isVisible || !_arrayBlocks[h][w]) continue;

                if (_arrayBlocks[h][w]._isCheckWMatched || _arrayBlocks[h][w]._isCheckHMatched)
                    breakBlockCount++;
            }
        }

        // Break sequence: after checkGoTime, each flagged cell gets its own sequence delayed by
        // its _delayTime, and on completion the end-of-check state may be reset.
        Sequence seq = DOTween.Sequence();
        _seqList.Add(seq);
        seq.AppendInterval(checkGoTime)
            .AppendCallback(() =>
            {
                // Reset when the break sequence starts. The delay pass above adds _colorBombCount
                // × _helperBreakTime to effect times.
                _colorBombCount = 0;
                for (int h = 0; h < StaticValues._blockLineCount; h++)
                {
                    for (int w = 0; w < StaticValues._tileChildCount; w++)
                    {
                        if (!StaticValues._tiles[h][w]._isVisible || !_arrayBlocks[h][w]) continue;

                        // The move is over, so the swap and click marks go, and the swap pass of a
                        // later check skips these cells.
                        if (_arrayBlocks[h][w]._isSwapBlock)
                        {
                            _arrayBlocks[h][w]._isSwapBlock = false;
                            _arrayBlocks[h][w]._isClickedBlock = false;
                        }

                        // _isRemoveObstacle wins over the matched flags: such a cell only gets
                        // RemoveObstacle, after its delay.
                        if (_arrayBlocks[h][w]._isRemoveObstacle)
                        {
                            int hindex = h;
                            int windex = w;
                            Sequence blockSeq = DOTween.Sequence();
                            _seqList.Add(blockSeq);
                            blockSeq.AppendInterval(_arrayBlocks[h][w]._delayTime)
                                .AppendCallback(() =>
                                {
                                    if (!_arrayBlocks[hindex][windex]) return;
                                    RemoveObstacle(windex, hindex);
                                })
                                .OnComplete(() => { _seqList.Remove(blockSeq); });
                        }
                        else if (_arrayBlocks[h][w]._isCheckWMatched || _arrayBlocks[h][w]._isCheckHMatched)
                        {
                            int hindex = h;
                            int windex = w;
                            // A matched obstacle takes its hit from its own match, not again from
                            // its matched neighbours.
                            if (_arrayBlocks[h][w]._block._isObstacle)
                                _arrayBlocks[h][w]._isMatchObstacle = true;
                            // Each matched cell breaks after its own _delayTime, so cells timed by
                            // a staggered special piece go in turn.
                            Sequence blockSeq = DOTween.Sequence();
                            _seqList.Add(blockSeq);
                            blockSeq.AppendInterval(_arrayBlocks[h][w]._delayTime)
                                .AppendCallback(() =>
                                {
                                    // The cover may already have been removed by another callback.
                                    if (!_arrayBlocks[hindex][windex]) return;
                                    bool isHelperRemove = false;
                                    bool isHelperColorRemove = false;
                                    // A chain or bubble loses its layer and the piece stays,
                                    // unflagged. Unlike box and cloud below, the shield, add-tile
                                    // and neighbour steps still run, with isHelperRemove false so
                                    // the neighbours are hit.
                                    if (StaticValues.IsChainObstacle1(_arrayBlocks[hindex][windex]._block._blockType))
                                    {
                                        _arrayBlocks[hindex][windex]._isCheckHMatched = false;
                                        _arrayBlocks[hindex][windex]._isCheckWMatched = false;
                                        _arrayBlocks[hindex][windex].OnBreakChainBlock();
                                        StaticValues._tiles[hindex][windex].ParticleChain();
                                    }
                                    else if (StaticValues.IsBubbleObstacle1(_arrayBlocks[hindex][windex]._block._blockType))
                                    {
                                        _arrayBlocks[hindex][windex]._isCheckHMatched = false;
                                        _arrayBlocks[hindex][windex]._isCheckWMatched = false;
                                        _arrayBlocks[hindex][windex].OnBreakBubbleBlock();
                                        StaticValues._tiles[hindex][windex].ParticleBubble();
                                    }
                                    else
                                    {
                                        // Box and cloud layers take the hit and return early,
                                        // skipping the shield, add-tile and neighbour steps. The
                                        // cloud also sets _isBrokenPoison.
                                        if (StaticValues.IsBoxObstacle2(_arrayBlocks[hindex][windex]._block._blockType))
                                        {
                                            _arrayBlocks[hindex][windex]._isCheckHMatched = false;
                                            _arrayBlocks[hindex][windex]._isCheckWMatched = false;
                                            int sprIndex = _arrayBlocks[hindex][windex].OnBreakBoxBlock2();
                                            StaticValues._tiles[hindex][windex].ParticleIce(sprIndex);
                                            return;
                                        }

                                        if (StaticValues.IsCloudObstacle2(_arrayBlocks[hindex][windex]._block._blockType))
                                        {
                                            _arrayBlocks[hindex][windex]._isCheckHMatched = false;
                                            _arrayBlocks[hindex][windex]._isCheckWMatched = false;
                                            _arrayBlocks[hindex][windex].OnBreakPoisonBlock();
                                            StaticValues._tiles[hindex][windex].ParticlePoison();
                                            _isBrokenPoison = true;
                                            return;
                                        }

                                        // Every other matched cell breaks its tile's web before
                                        // its knot state is checked.
                                        StaticValues._tiles[hindex][windex].OnBreakWeb();
                                        // A knotted cover takes the hit on its web: its match,
                                        // item and delay flags are cleared and the piece stays. It
                                        // is unfixed, with its score reset to
                                        // StaticValues._brokenScore, only when the tile's web can
                                        // move.
                                        if (_arrayBlocks[hindex][windex]._isKnotWeb)
                                        {
                                            _arrayBlocks[hindex][windex]._isCheckHMatched = false;
                                            _arrayBlocks[hindex][windex]._isCheckWMatched = false;
                                            _arrayBlocks[hindex][windex]._isCheckWItem = false;
                                            _arrayBlocks[hindex][windex]._isCheckHItem = false;
                                            _arrayBlocks[hindex][windex]._isHelperRemove = false;
                                            _arrayBlocks[hindex][windex]._isHelperColorRemove = false;
                                            _arrayBlocks[hindex][windex]._isBomb = false;
                                            _arrayBlocks[hindex][windex]._delayTime = 0f;
                                            _arrayBlocks[hindex][windex]._delayCount = -1;
                                            if (StaticValues._tiles[hindex][windex].IsMovableWeb() && _arrayBlocks[hindex][windex])
                                            {
                                                _arrayBlocks[hindex][windex]._isFixed = false;
                                                _arrayBlocks[hindex][windex]._isKnotWeb = false;
                                                _arrayBlocks[hindex][windex]._brokenScore = StaticValues._brokenScore;
                                            }
                                            return;
                                        }

                                        // Read before the cover is reset below, because the
                                        // neighbour step after this branch needs them.
                                        isHelperRemove = _arrayBlocks[hindex][windex]._isHelperRemove;
                                        isHelperColorRemove = _arrayBlocks[hindex][windex]._isHelperColorRemove;
                                        // A plain piece marked _isBomb breaks 0.1 seconds after
                                        // this callback. Line, bomb and colour bomb types, and
                                        // pieces not marked, break at once. Both branches then do
                                        // the same removal.
                                        if (_arrayBlocks[hindex][windex]._isBomb &&
                                            !StaticValues.IsLineHHelper(_arrayBlocks[hindex][windex]._block._blockType) &&
                                            !StaticValues.IsBombHelper(_arrayBlocks[hindex][windex]._block._blockType) &&
                                            !StaticValues.IsColorBHelper(_arrayBlocks[hindex][windex]._block._blockType) &&
                                            !StaticValues.IsLineWHelper(_arrayBlocks[hindex][windex]._block._blockType))
                                        {
                                            Sequence bombseq = DOTween.Sequence();
                                            _seqList.Add(bombseq);
                                            bombseq.AppendInterval(0.1f)
                                                .AppendCallback(() =>
                                                {
                                                    if (!_arrayBlocks[hindex][windex]) return;
                                                    StaticValues._tiles[hindex][windex].ParticleNormal(_arrayBlocks[hindex][windex]._blockNumber, _arrayBlocks[hindex][windex]._brokenScore);
                                                    BlockCover cover = _arrayBlocks[hindex][windex];
                                                    // The fill-mission count for colour n sits at index
                                                    // n - 1 and drops only while above zero. E.g. a
                                                    // colour 3 piece with _fillBlockCount[2] at 4 leaves
                                                    // 3. Outside the map editor with _isFillBlock set,
                                                    // it plays the mission animation with 3.
                                                    if (!cover._block._isObstacle && !StaticValues.IsNotBlock(cover._block._blockType) &&
                                                        (cover._blockNumber - 1) >= 0 && StaticValues._fillBlockCount[cover._blockNumber - 1] > 0)
                                                    {
                                                        StaticValues._fillBlockCount[cover._blockNumber - 1]--;
                                                        if (!_isMapEditor && StaticValues._isFillBlock)
                                                            GameUIEvent.Instance.OnMissionAnimation(_blockImages[cover._blockNumber - 1],
                                                                cover.transform.position,
                                                                cover._block.transform.localScale,
                                                                StaticValues._fillBlockCount[cover._blockNumber - 1]);
                                                    }

                                                    // Score rises by the cover's _brokenScore. The UI
                                                    // text is updated except in the map editor.
                                                    StaticValues._currentScore += cover._brokenScore;
                                                    if (!_isMapEditor)
                                                        GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                                    // The cover is reset and returned to the _blocks
                                                    // pool, and both the block array and the tile drop
                                                    // it, so the tile reads as empty.
                                                    cover.Reset();
                                                    _blocks.Add(cover);
                                                    _arrayBlocks[hindex][windex] = null;
                                                    StaticValues._tiles[hindex][windex]._block = null;
                                                    StaticValues._tiles[hindex][windex]._isEmpty = true;
                                                })
                                                .OnComplete(() => { _seqList.Remove(bombseq); });
                                        }
                                        else
                                        {
                                            // The immediate removal: the same steps as the delayed
                                            // one.
                                            StaticValues._tiles[hindex][windex].ParticleNormal(_arrayBlocks[hindex][windex]._blockNumber, _arrayBlocks[hindex][windex]._brokenScore);
                                            BlockCover cover = _arrayBlocks[hindex][windex];
                                            if (!cover._block._isObstacle && !StaticValues.IsNotBlock(cover._block._blockType) &&
                                                (cover._blockNumber - 1) >= 0 && StaticValues._fillBlockCount[cover._blockNumber - 1] > 0)
                                            {
                                                StaticValues._fillBlockCount[cover._blockNumber - 1]--;
                                                if (!_isMapEditor && StaticValues._isFillBlock)
                                                    GameUIEvent.Instance.OnMissionAnimation(_blockImages[cover._blockNumber - 1],
                                                        cover.transform.position,
                                                        cover._block.transform.localScale,
                                                        StaticValues._fillBlockCount[cover._blockNumber - 1]);
                                            }

                                            StaticValues._currentScore += cover._brokenScore;
                                            if (!_isMapEditor)
                                                GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                            cover.Reset();
                                            _blocks.Add(cover);
                                            _arrayBlocks[hindex][windex] = null;
                                            StaticValues._tiles[hindex][windex]._block = null;
                                            StaticValues._tiles[hindex][windex]._isEmpty = true;
                                        }
                                    }

                                    // Reached by removed cells and by chain and bubble breaks. The
                                    // shield breaks, and an AddUp or AddDown tile calls OnAddTile
                                    // and CheckTopBottom.
                                    StaticValues._tiles[hindex][windex].OnBreakShield();
                                    if (StaticValues._tiles[hindex][windex]._tileType == TileType.AddUp ||
                                        StaticValues._tiles[hindex][windex]._tileType == TileType.AddDown)
                                    {
                                        StaticValues._tiles[hindex][windex].OnAddTile();
                                        CheckTopBottom();
                                    }

                                    // Neighbours take an obstacle hit unless the cover was flagged
                                    // _isHelperRemove without _isHelperColorRemove.
                                    if (!isHelperRemove || isHelperColorRemove)
                                    {
                                        for (int i = 0; i < 4; i++)
                                        {
                                            // Rows run from 0 up to _topIndex of this cell's
                                            // column, columns across the board. A neighbour
                                            // already hit by its own match (_isMatchObstacle) is
                                            // skipped.
                                            if (hindex + _checkPos[i].y >= 0 &&
                                                hindex + _checkPos[i].y <= _topIndex[windex] &&
                                                windex + _checkPos[i].x >= 0 &&
                                                windex + _checkPos[i].x < StaticValues._tileChildCount &&
                                                _arrayBlocks[hindex + (int)_checkPos[i].y][windex + (int)_checkPos[i].x] &&
                                                !_arrayBlocks[hindex + (int)_checkPos[i].y][windex + (int)_checkPos[i].x]._isMatchObstacle)
                                            {
                                                RemoveObstacle(windex + (int)_checkPos[i].x, hindex + (int)_checkPos[i].y);
                                            }
                                        }
                                    }
                                })
                                .OnComplete(() => { _seqList.Remove(blockSeq); });
                        }
                        else if (_arrayBlocks[h][w]._isChangeItems)
                        {
                            // A cell ChangeItems turned into a special piece stays on the board.
                            // It loses its web and shield, hits its neighbours and scores once.
                            int hindex = h;
                            int windex = w;
                            StaticValues._tiles[hindex][windex].OnBreakWeb();
                            // Unlocks the knot only when the tile's web can move.
                            if (_arrayBlocks[hindex][windex]._isKnotWeb && StaticValues._tiles[hindex][windex].IsMovableWeb() && _arrayBlocks[hindex][windex])
                            {
                                _arrayBlocks[hindex][windex]._isFixed = false;
                                _arrayBlocks[hindex][windex]._isKnotWeb = false;
                                _arrayBlocks[hindex][windex]._brokenScore = StaticValues._brokenScore;
                            }

                            StaticValues._tiles[hindex][windex].OnBreakShield();
                            if (StaticValues._tiles[hindex][windex]._tileType == TileType.AddUp ||
                                StaticValues._tiles[hindex][windex]._tileType == TileType.AddDown)
                            {
                                StaticValues._tiles[hindex][windex].OnAddTile();
                                CheckTopBottom();
                            }

                            // Unlike a breaking cell, the converted cell hits its neighbours with
                            // no helper-removal test.
                            for (int i = 0; i < 4; i++)
                            {
                                if (hindex + _checkPos[i].y >= 0 && hindex + _checkPos[i].y <= _topIndex[windex] &&
                                    windex + _checkPos[i].x >= 0 && windex + _checkPos[i].x < StaticValues._tileChildCount &&
                                    _arrayBlocks[hindex + (int)_checkPos[i].y][windex + (int)_checkPos[i].x] &&
                                    !_arrayBlocks[hindex + (int)_checkPos[i].y][windex + (int)_checkPos[i].x]._isMatchObstacle)
                                {
                                    RemoveObstacle(windex + (int)_checkPos[i].x, hindex + (int)_checkPos[i].y);
                                }
                            }
                            // h and w can be used directly here because this runs in the same
                            // iteration, not in a later callback.
                            StaticValues._tiles[h][w].ShowScore(_arrayBlocks[h][w]._blockNumber,
                                    _arrayBlocks[h][w]._brokenScore);

                            StaticValues._currentScore += _arrayBlocks[h][w]._brokenScore;
                            if (!_isMapEditor)
                                GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);

                            // Resetting _brokenScore and clearing _isChangeItems keep a later
                            // break sequence from scoring this piece again through this branch.
                            _arrayBlocks[h][w]._brokenScore = StaticValues._brokenScore;
                            _arrayBlocks[h][w]._isChangeItems = false;
                        }
                    }
                }
            }).OnComplete(() =>
            {
                // Only when _isReadyCheckEnd is set does this end the checking state.
                // _isCheckingMatch goes false, and every _isMatchObstacle mark is cleared so later
                // checks can hit those obstacles again.
                if (StaticValues._isReadyCheckEnd)
                {
                    StaticValues._isCheckingMatch = false;
                    for (int h = 0; h < StaticValues._blockLineCount; h++)
                    {
                        for (int w = 0; w < StaticValues._tileChildCount; w++)
                        {
                            if (_arrayBlocks[h][w] && _arrayBlocks[h][w]._isMatchObstacle)
                                _arrayBlocks[h][w]._isMatchObstacle = false;
                        }
                    }

                    StaticValues._isReadyCheckEnd = false;
                }
                _seqList.Remove(seq);
            });
        // The tally taken above.
        return breakBlockCount;
    }

    /// <summary>
    /// A cell that can be part of a run of this colour: a coloured piece, or one held by a chain, a bubble, ice or poison
    /// under three shields (as CheckShuffle counts them). Colour bombs, ingredients, aliens and other covered pieces are left out.
    /// </summary>
    private bool IsMatchable(int h, int w, int blockNum)
    {
        // Out-of-range coordinates give false, which stops the CheckWMatch and CheckHMatch walks
        // at the board edge.
        if (h < 0 || h >= StaticValues._blockLineCount || w < 0 || w >= StaticValues._tileChildCount) return false;
        BlockCover cell = _arrayBlocks[h][w];
        // A blockNum of zero or less never matches, and neither does a colour bomb, whatever its
        // number.
        if (!cell || blockNum <= 0 || cell._block._blockNumber != blockNum || cell._block._helperType == HelperType.ColorBomb) return false;
        if (StaticValues.IsIngredient(cell._block._blockType)) return false;
        BlockType type = cell._block._blockType;
        // Because && binds tighter than ||, the shield count is tested only in the cloud case.
        // Plain pieces and chain, bubble and box cells pass whatever their shields.
        return !cell._block._isObstacle || StaticValues.IsChainObstacle1(type) || StaticValues.IsBubbleObstacle1(type) || StaticValues.IsBoxObstacle2(type) || StaticValues.IsCloudObstacle2(type) && cell._shieldCount < 3;
    }

    /// <summary>
    /// Marks the run of three or more of this colour through (w, h) along its row, whichever of its cells is chained:
    /// each cell is matched and counts toward a special piece (_isCheckWItem); a special piece in the run is set to fire.
    /// </summary>
    private void CheckWMatch(int blockNum, int w, int h)
    {
        // The start cell must qualify itself. The run then grows right into end and left by moving
        // w. E.g. reds at columns 1 to 4 with a call at column 2 give end 4, w 1, length 4.
        if (!IsMatchable(h, w, blockNum)) return;
        int end = w;
        while (IsMatchable(h, end + 1, blockNum)) end++;
        while (IsMatchable(h, w - 1, blockNum)) w--;
        // Fewer than three leaves the row untouched.
        if (end - w + 1 < 3) return;
        for (int i = w; i <= end; i++)
        {
            _arrayBlocks[h][i]._isCheckWMatched = true;
            _arrayBlocks[h][i]._isCheckWItem = true;
            // A special piece in the run gets _delayCount 1 unless it already has more, which puts
            // it in CheckMatch's delay pass.
            if (_arrayBlocks[h][i]._block._isHelper && _arrayBlocks[h][i]._delayCount < 1)
                _arrayBlocks[h][i]._delayCount = 1;
        }
    }

    /// <summary>
    /// The same as CheckWMatch, along the column (_isCheckHItem).
    /// </summary>
    private void CheckHMatch(int blockNum, int w, int h)
    {
        // The same walk along the column, with end growing upward in index and h moving to the low
        // end.
        if (!IsMatchable(h, w, blockNum)) return;
        int end = h;
        while (IsMatchable(end + 1, w, blockNum)) end++;
        while (IsMatchable(h - 1, w, blockNum)) h--;
        if (end - h + 1 < 3) return;
        for (int i = h; i <= end; i++)
        {
            _arrayBlocks[i][w]._isCheckHMatched = true;
            _arrayBlocks[i][w]._isCheckHItem = true;
            if (_arrayBlocks[i][w]._block._isHelper && _arrayBlocks[i][w]._delayCount < 1)
                _arrayBlocks[i][w]._delayCount = 1;
        }
    }

    /// <summary>
    /// The cells of the run through (w, h) along one axis (dx, dy) that CheckWMatch or CheckHMatch marked.
    /// </summary>
    private List<BlockCover> RunThrough(int w, int h, int dx, int dy)
    {
        // A cell belongs if it is on the board, has the axis flag (_isCheckWItem when dx is 1,
        // _isCheckHItem otherwise) and has the same colour number as (w, h).
        var run = new List<BlockCover>();
        Func<int, int, bool> inRun = (x, y) => y >= 0 && y < StaticValues._blockLineCount && x >= 0 && x < StaticValues._tileChildCount &&
            _arrayBlocks[y][x] && (dx == 1 ? _arrayBlocks[y][x]._isCheckWItem : _arrayBlocks[y][x]._isCheckHItem) &&
            _arrayBlocks[y][x]._block._blockNumber == _arrayBlocks[h][w]._block._blockNumber;
        int sx = w, sy = h;
        // Steps back to the run's first cell, then collects forward, so run[0] is the cell with
        // the lowest column or row index.
        while (inRun(sx - dx, sy - dy)) { sx -= dx; sy -= dy; }
        for (int x = sx, y = sy; inRun(x, y); x += dx, y += dy) run.Add(_arrayBlocks[y][x]);
        return run;
    }

    /// <summary>
    /// Turns one cell of each long run into its special piece: five in a line a colour bomb, the corner of an L or
    /// T a bomb, four in a row a line piece along the run. The piece goes where the player swapped, else on the
    /// run's first plain cell; it stays on the board (_isChangeItems) while the rest of the run breaks.
    /// </summary>
    private void ChangeItems(int w, int h)
    {
        // Skips empty cells, cells already converted, special pieces and cells in no run.
        BlockCover cell = _arrayBlocks[h][w];
        if (!cell || cell._isChangeItems || cell._block._isHelper || (!cell._isCheckWItem && !cell._isCheckHItem)) return;

        List<BlockCover> across = cell._isCheckWItem ? RunThrough(w, h, 1, 0) : new List<BlockCover>();
        List<BlockCover> up = cell._isCheckHItem ? RunThrough(w, h, 0, 1) : new List<BlockCover>();
        HelperType type = HelperType.None;
        // Checked in order, so length five wins over a crossing. 5 across and 3 up give a colour
        // bomb, 3 and 3 a bomb, and 4 across with no column run a width line. A run of three alone
        // gives nothing.
        if (across.Count >= 5 || up.Count >= 5)
            type = HelperType.ColorBomb;
        else if (across.Count >= 3 && up.Count >= 3)
            type = HelperType.Bomb;
        else if (across.Count == 4)
            type = HelperType.Width1Line;
        else if (up.Count == 4)
            type = HelperType.Height1Line;
        if (type == HelperType.None) return;

        // One piece a run: none if a cell of it already became one; the swapped cell, else the first plain one.
        List<BlockCover> runs = across.Concat(up).ToList();
        // If a cell of either run has already turned, this run has had its piece. The crossing
        // cell sits in both lists, which does not change these tests.
        if (runs.Any(c => c._isChangeItems)) return;
        // A crossing cell converts itself without the target test below.
        bool crossing = across.Count >= 3 && up.Count >= 3;
        // The crossing test below takes each cell's column and row from its transform position.
        if (!crossing)
        {
            // A run that crosses another run makes its bomb at the crossing instead.
            if (runs.Any(c => c._isCheckWItem && c._isCheckHItem && RunThrough((int)c._transform.position.x, (int)c._transform.position.y, 1, 0).Count >= 3 &&
                                  RunThrough((int)c._transform.position.x, (int)c._transform.position.y, 0, 1).Count >= 3))
                return;
            // The swapped plain cell is chosen first, else the first plain cell in list order,
            // across before up. E.g. in a row of four with no swap, the leftmost gets the width
            // line when the scan reaches it, and the other three return here.
            BlockCover target = runs.FirstOrDefault(c => c._isSwapBlock && !c._block._isHelper) ?? runs.FirstOrDefault(c => !c._block._isHelper);
            if (target != cell) return;
        }

        // The piece becomes the new type in place. Clearing its matched flags keeps the break
        // sequence from removing it, and _delayCount -1 keeps it out of the delay pass, which
        // takes only counts above zero.
        cell._block.OnChangeBlock(type, true);
        cell._isChangeItems = true;
        cell._isCheckWMatched = false;
        cell._isCheckHMatched = false;
        cell._delayCount = -1;
        // A separate sound for making a colour bomb and for making any other special piece.
        if (type == HelperType.ColorBomb)
            SoundResource.Instance.PlayMakeColorBomb();
        else
            SoundResource.Instance.PlayMakeItem();
    }
}
