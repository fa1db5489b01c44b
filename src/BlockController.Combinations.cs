/*
 * Turns a swap of two special helper pieces into one combined effect on the board grid. Each
 * combine method reads the origin cell (o_w, o_h) and its partner, either from the grid at (w, h)
 * or from a passed HelperType. It then picks one of four outcomes: a color-wide removal through
 * RemoveSameColors, a single cross through the origin, a cross three cells wide, or a large blast
 * over the _bigCheckPos offsets. Cells are not removed here; they are flagged (_isCheckHMatched,
 * _isCheckWMatched, _isBomb, _isRemoveObstacle, _delayTime), and the sweeps go to CheckItemWLine,
 * CheckItemHLine and CheckItemBomb, while visuals play on the matching StaticValues._tiles
 * entries. CameraEffect zooms the orthographic camera out and back.
 */
using DG.Tweening;
using UnityEngine;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// Handles a swap where the origin holds a width-line helper and the partner at (w, h) is read
    /// from the grid. The checks run in order (color bomb, either line, bomb), and each match
    /// returns. Any other partner type does nothing.
    /// </summary>
    private void WidthItemCombine(int o_w, int o_h, int w, int h)
    {
        if (_arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
        {
            // The color comes from the origin's _blockNumber, not from the partner. The partner
            // position and Width1Line are passed on to RemoveSameColors.
            int blockNumber = _arrayBlocks[o_h][o_w]._blockNumber;
            RemoveSameColors(new Vector2(w, h), 0f, 0f, blockNumber, HelperType.Width1Line);
            return;
        }
        // Line with line, in either direction, gives one cross centred on the origin: a horizontal
        // sweep along row o_h and a vertical sweep down column o_w, both with zero delay.
        if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line || _arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
        {
            StaticValues._tiles[o_h][o_w].OnLineHEffect();
            StaticValues._tiles[o_h][o_w].OnLineVEffect();
            // A zero-duration DOMoveZ puts the origin block at z = -1 straight away, ahead of the
            // others at its depth.
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            CheckItemWLine(0f, o_w, o_h);
            CheckItemHLine(0f, o_w, o_h);
            return;
        }
        // Line with bomb gives a cross three cells wide: three horizontal sweeps on rows
        // o_h-1..o_h+1 and three vertical sweeps on columns o_w-1..o_w+1.
        if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            for (int i = -1; i < 2; i++)
            {
                // Rows are clipped to column o_w's playable range. For example, with o_h = 0 and
                // _bottomIndex[o_w] = 0, the row at i = -1 is skipped, so only two horizontal
                // sweeps fire.
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    // Each pass moves the origin block forward, not the neighbouring row's block.
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                // Columns are clipped to row o_h's playable range from _leftIndex and _rightIndex,
                // so a helper on the board's edge fires two vertical sweeps instead of three.
                if (o_w + j >= _leftIndex[o_h] && o_w + j <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + j].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + j, o_h);
                }
            }
        }
    }

    /// <summary>
    /// Takes the partner's type directly instead of reading it from the grid. Line and bomb
    /// partners give the same cross and three-wide cross as the grid-based overload. This overload
    /// has no color-bomb branch, so a ColorBomb or any other type does nothing.
    /// </summary>
    private void HeightItemCombine(int o_w, int o_h, HelperType type)
    {
        if (type == HelperType.Width1Line || type == HelperType.Height1Line)
        {
            StaticValues._tiles[o_h][o_w].OnLineHEffect();
            StaticValues._tiles[o_h][o_w].OnLineVEffect();
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            // The vertical sweep runs before the horizontal one here, the reverse of
            // WidthItemCombine; both start with zero delay.
            CheckItemHLine(0f, o_w, o_h);
            CheckItemWLine(0f, o_w, o_h);
        }
        else if (type == HelperType.Bomb)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            // Same three-wide cross as the bomb case in WidthItemCombine, with rows clipped per
            // column and columns clipped per row.
            for (int i = -1; i < 2; i++)
            {
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                if (o_w + j >= _leftIndex[o_h] && o_w + j <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + j].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + j, o_h);
                }
            }
        }
    }

    /// <summary>
    /// Grid-based counterpart for a height-line origin. It follows WidthItemCombine step by step,
    /// except that it passes Height1Line to RemoveSameColors and runs the vertical sweep first.
    /// </summary>
    private void HeightItemCombine(int o_w, int o_h, int w, int h)
    {
        if (_arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
        {
            // As in the width version, the origin's _blockNumber chooses the color to clear.
            int blockNumber = _arrayBlocks[o_h][o_w]._blockNumber;
            RemoveSameColors(new Vector2(w, h), 0f, 0f, blockNumber, HelperType.Height1Line);
            return;
        }
        if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line || _arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
        {
            StaticValues._tiles[o_h][o_w].OnLineHEffect();
            StaticValues._tiles[o_h][o_w].OnLineVEffect();
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            CheckItemHLine(0f, o_w, o_h);
            CheckItemWLine(0f, o_w, o_h);
            return;
        }
        // Bomb partner: three rows and three columns through the origin, clipped to the playable
        // ranges as before.
        if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            for (int i = -1; i < 2; i++)
            {
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                if (o_w + j >= _leftIndex[o_h] && o_w + j <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + j].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + j, o_h);
                }
            }
        }
    }

    /// <summary>
    /// Bomb-origin combine driven by a passed partner type. Either line type gives the same
    /// three-wide cross. A second bomb triggers the large blast; other types do nothing.
    /// </summary>
    private void BombItemCombine(int o_w, int o_h, HelperType type)
    {
        if (type == HelperType.Width1Line)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            for (int i = -1; i < 2; i++)
            {
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                if (o_w + j >= _leftIndex[o_h] && o_w + j <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + j].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + j, o_h);
                }
            }
            return;
        }
        // The Height1Line branch is identical to the Width1Line branch above, so the line's
        // direction makes no difference to the result.
        if (type == HelperType.Height1Line)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            for (int k = -1; k < 2; k++)
            {
                if (o_h + k >= _bottomIndex[o_w] && o_h + k <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + k][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + k);
                }
            }
            for (int l = -1; l < 2; l++)
            {
                if (o_w + l >= _leftIndex[o_h] && o_w + l <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + l].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + l, o_h);
                }
            }
            return;
        }
        // Bomb with bomb blasts every cell at the _bigCheckPos offsets around the origin. The
        // origin itself plays the double-bomb visual, using its block number.
        if (type == HelperType.Bomb)
        {
            // delay is never changed below, so every blasted cell gets delay 0, and helpers it
            // reaches start their sweeps at once.
            float delay = 0f;
            StaticValues._tiles[o_h][o_w].OnDoubleBombEffect(_arrayBlocks[o_h][o_w]._blockNumber);
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            // OnBlockScale runs on the origin block only; cells in the blast get their visuals
            // through their own helper branches below.
            _arrayBlocks[o_h][o_w].OnBlockScale();
            for (int m = 0; m < _bigCheckPos.Length; m++)
            {
                // These bounds use 0 and the array lengths rather than the per-row and per-column
                // playable indices. The column limit is the length of the origin's row; an offset
                // that lands outside the arrays is skipped.
                if (o_w + _bigCheckPos[m].x >= 0f && o_w + _bigCheckPos[m].x < _arrayBlocks[o_h].Length && o_h + _bigCheckPos[m].y >= 0f && o_h + _bigCheckPos[m].y < _arrayBlocks.Length)
                {
                    // The cast drops any fractional part of the Vector2 offset.
                    int row = o_h + (int)_bigCheckPos[m].y;
                    int col = o_w + (int)_bigCheckPos[m].x;
                    // Cells are skipped if they are null, either MBox obstacle, hurricane or
                    // transparent. A non-block tile is only included when IsTileWeb says it holds
                    // a web.
                    if (_arrayBlocks[row][col] != null && !StaticValues.IsMBoxObstacle1(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[row][col]._block._blockType) && (!StaticValues.IsNotBlock(_arrayBlocks[row][col]._block._blockType) || (StaticValues.IsNotBlock(_arrayBlocks[row][col]._block._blockType) && IsTileWeb(row, col))))
                    {
                        // Only cells that no sweep has claimed yet get the full treatment. Cells
                        // already flagged by a line sweep just take the delay and the bomb flag
                        // (see the else branch).
                        if (!_arrayBlocks[row][col]._isCheckHMatched && !_arrayBlocks[row][col]._isCheckWMatched)
                        {
                            // Raises the controller-wide _delayTime to cover the 0.3 s wait. For
                            // example, with _delayTime at 0.1 it becomes 0.3; at 0.5 it stays 0.5.
                            if (delay + 0.3f > _delayTime)
                            {
                                _delayTime = delay + 0.3f;
                            }
                            _arrayBlocks[row][col]._delayTime = delay;
                            // A cell where CheckRemoveObstacle is true is marked to have its
                            // obstacle removed instead of being matched, and its helper is not
                            // triggered.
                            if (CheckRemoveObstacle(col, row))
                            {
                                _arrayBlocks[row][col]._isRemoveObstacle = true;
                            }
                            else
                            {
                                // Both match flags and _isBomb are set before the helper checks.
                                // This keeps later sweeps from treating the cell as unclaimed and
                                // processing it again.
                                _arrayBlocks[row][col]._isCheckHMatched = true;
                                _arrayBlocks[row][col]._isCheckWMatched = true;
                                _arrayBlocks[row][col]._isBomb = true;
                                // Helpers are only chained while _delayCount is below 1. A
                                // vertical-line helper caught in the blast fires its own column
                                // sweep.
                                if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Height1Line)
                                {
                                    // row and col are declared inside the loop body, so each
                                    // callback captures this cell's values, not the last cell's.
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnLineVEffect();
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                    }).OnComplete(delegate
                                    {
                                        // The sequence stays in _seqList from creation until it
                                        // completes, then removes itself.
                                        _seqList.Remove(seq);
                                    });
                                    // The sweep is set up now with zero delay, while the tile's
                                    // line visual only plays after the 0.3 s interval.
                                    CheckItemHLine(delay, col, row);
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.ColorBomb)
                                {
                                    // A color bomb is not set off by the blast. Its match flags
                                    // are cleared again unless it is under a first-level bubble or
                                    // chain obstacle, in which case the flags stay set. Its own
                                    // delay is reset to 0.
                                    if (!StaticValues.IsBubbleObstacle1(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsChainObstacle1(_arrayBlocks[row][col]._block._blockType))
                                    {
                                        _arrayBlocks[row][col]._isCheckHMatched = false;
                                        _arrayBlocks[row][col]._isCheckWMatched = false;
                                    }
                                    _arrayBlocks[row][col]._delayTime = 0f;
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Width1Line)
                                {
                                    // Width-line helper in the blast: the horizontal visual plays
                                    // after 0.3 s, and the row sweep is set up now.
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnLineHEffect();
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                    }).OnComplete(delegate
                                    {
                                        _seqList.Remove(seq);
                                    });
                                    CheckItemWLine(delay, col, row);
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Bomb)
                                {
                                    // A plain bomb in the blast chains: its bomb visual and scale
                                    // play after 0.3 s, and CheckItemBomb handles its area now.
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnBombEffect(_arrayBlocks[row][col]._blockNumber);
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                        _arrayBlocks[row][col].OnBlockScale();
                                    }).OnComplete(delegate
                                    {
                                        _seqList.Remove(seq);
                                    });
                                    CheckItemBomb(delay, col, row);
                                }
                            }
                        }
                        else
                        {
                            // A cell already claimed by a sweep still records the blast's delay
                            // and is flagged as hit by a bomb, but no helper is chained from it.
                            _arrayBlocks[row][col]._delayTime = delay;
                            _arrayBlocks[row][col]._isBomb = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grid-based bomb-origin combine. A color-bomb partner clears the origin's color, passing Bomb
    /// as the helper type. Line partners give the three-wide cross, and a bomb partner gives the
    /// large blast. Any other partner type returns without effect.
    /// </summary>
    private void BombItemCombine(int o_w, int o_h, int w, int h)
    {
        if (_arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
        {
            int blockNumber = _arrayBlocks[o_h][o_w]._blockNumber;
            // No return is needed here, because the remaining branches form a single else-if
            // chain.
            RemoveSameColors(new Vector2(w, h), 0f, 0f, blockNumber, HelperType.Bomb);
        }
        else if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line)
        {
            // Both line directions produce the same three-wide cross, identical to the passed-type
            // overload.
            SoundResource.Instance.PlayLineCrossBomb();
            for (int i = -1; i < 2; i++)
            {
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int j = -1; j < 2; j++)
            {
                if (o_w + j >= _leftIndex[o_h] && o_w + j <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + j].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + j, o_h);
                }
            }
        }
        else if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
        {
            SoundResource.Instance.PlayLineCrossBomb();
            for (int k = -1; k < 2; k++)
            {
                if (o_h + k >= _bottomIndex[o_w] && o_h + k <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + k][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + k);
                }
            }
            for (int l = -1; l < 2; l++)
            {
                if (o_w + l >= _leftIndex[o_h] && o_w + l <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + l].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + l, o_h);
                }
            }
        }
        else
        {
            // Only a second bomb reaches the blast below; any other helper type ends the call
            // here.
            if (_arrayBlocks[h][w]._block._helperType != HelperType.Bomb)
            {
                return;
            }
            float delay = 0f;
            // The partner bomb is flagged at zero delay before the loop and skipped inside it.
            // This way it never goes through CheckRemoveObstacle or the helper chaining that the
            // other cells get.
            _arrayBlocks[h][w]._delayTime = 0f;
            _arrayBlocks[h][w]._isBomb = true;
            StaticValues._tiles[o_h][o_w].OnDoubleBombEffect(_arrayBlocks[o_h][o_w]._blockNumber);
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            _arrayBlocks[o_h][o_w].OnBlockScale();
            for (int m = 0; m < _bigCheckPos.Length; m++)
            {
                // The column limit here is the length of the partner's row h, whereas the
                // passed-type overload uses the origin's row.
                if (o_w + _bigCheckPos[m].x >= 0f && o_w + _bigCheckPos[m].x < _arrayBlocks[h].Length && o_h + _bigCheckPos[m].y >= 0f && o_h + _bigCheckPos[m].y < _arrayBlocks.Length)
                {
                    int row = o_h + (int)_bigCheckPos[m].y;
                    int col = o_w + (int)_bigCheckPos[m].x;
                    // Skipping the partner's own cell keeps it from being processed twice or
                    // chained as a second bomb.
                    if (row == h && col == w)
                    {
                        continue;
                    }
                    if (_arrayBlocks[row][col] != null && !StaticValues.IsMBoxObstacle1(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[row][col]._block._blockType) && (!StaticValues.IsNotBlock(_arrayBlocks[row][col]._block._blockType) || (StaticValues.IsNotBlock(_arrayBlocks[row][col]._block._blockType) && IsTileWeb(row, col))))
                    {
                        if (!_arrayBlocks[row][col]._isCheckHMatched && !_arrayBlocks[row][col]._isCheckWMatched)
                        {
                            // delay is 0 here too, so _delayTime ends up at least 0.3.
                            if (delay + 0.3f > _delayTime)
                            {
                                _delayTime = delay + 0.3f;
                            }
                            _arrayBlocks[row][col]._delayTime = delay;
                            if (CheckRemoveObstacle(col, row))
                            {
                                _arrayBlocks[row][col]._isRemoveObstacle = true;
                            }
                            else
                            {
                                _arrayBlocks[row][col]._isCheckHMatched = true;
                                _arrayBlocks[row][col]._isCheckWMatched = true;
                                _arrayBlocks[row][col]._isBomb = true;
                                if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Height1Line)
                                {
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnLineVEffect();
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                    }).OnComplete(delegate
                                    {
                                        _seqList.Remove(seq);
                                    });
                                    CheckItemHLine(delay, col, row);
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.ColorBomb)
                                {
                                    // As in the other blast, a caught color bomb has its flags
                                    // cleared unless it sits under a first-level bubble or chain
                                    // obstacle.
                                    if (!StaticValues.IsBubbleObstacle1(_arrayBlocks[row][col]._block._blockType) && !StaticValues.IsChainObstacle1(_arrayBlocks[row][col]._block._blockType))
                                    {
                                        _arrayBlocks[row][col]._isCheckHMatched = false;
                                        _arrayBlocks[row][col]._isCheckWMatched = false;
                                    }
                                    _arrayBlocks[row][col]._delayTime = 0f;
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Width1Line)
                                {
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnLineHEffect();
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                    }).OnComplete(delegate
                                    {
                                        _seqList.Remove(seq);
                                    });
                                    CheckItemWLine(delay, col, row);
                                }
                                else if (_arrayBlocks[row][col]._delayCount < 1 && _arrayBlocks[row][col]._block._helperType == HelperType.Bomb)
                                {
                                    // A chained bomb defers its visual by 0.3 s, tracked in
                                    // _seqList, while CheckItemBomb runs immediately.
                                    Sequence seq = DOTween.Sequence();
                                    _seqList.Add(seq);
                                    seq.AppendInterval(0.3f).AppendCallback(delegate
                                    {
                                        StaticValues._tiles[row][col].OnBombEffect(_arrayBlocks[row][col]._blockNumber);
                                        _arrayBlocks[row][col]._transform.DOMoveZ(-1f, 0f);
                                        _arrayBlocks[row][col].OnBlockScale();
                                    }).OnComplete(delegate
                                    {
                                        _seqList.Remove(seq);
                                    });
                                    CheckItemBomb(delay, col, row);
                                }
                            }
                        }
                        else
                        {
                            // A cell already claimed only records the delay and the bomb flag.
                            _arrayBlocks[row][col]._delayTime = delay;
                            _arrayBlocks[row][col]._isBomb = true;
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Zooms out by dist and back. Both tweens are created now, and the second is delayed to start
	/// when the first ends. For example, size 5, dist 0.5, duration 0.1 and delayTime 0.2 give 5 →
	/// 5.5 over 0.2–0.3 s, then back to 5 over 0.3–0.4 s.
	/// </summary>
	public void CameraEffect(float delayTime, float duration, float dist)
    {
        // The return target is the size the camera had when this call was made, so a call during
        // another zoom returns to that in-between size.
        float orthographicSize = _mainCamera.orthographicSize;
        _mainCamera.DOOrthoSize(orthographicSize + dist, duration).SetEase(Ease.Linear).SetDelay(delayTime);
        _mainCamera.DOOrthoSize(orthographicSize, duration).SetEase(Ease.Linear).SetDelay(delayTime + duration);
    }
}
