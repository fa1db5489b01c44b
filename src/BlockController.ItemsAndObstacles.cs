/*
 * Applies the board effects of the single-use items and resolves matched cells and obstacles on
 * the grid. The hammer, line and cross-bomb handlers each add a flat 100 points, call
 * Remove_N_move, and reset the selected item. UseSwitch animates two pieces trading places with
 * DOTween and then calls MoveBlocks. CheckLastMatch first fires matched zero-delay helpers, then
 * counts matched cells, then schedules timed per-cell sequences that remove, damage or convert
 * pieces and call RemoveObstacle on the cell or its four neighbours. All of them share
 * _arrayBlocks and StaticValues._tiles, both indexed [row][column], and removed pieces go back
 * into the _blocks pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// Finishes a hammer use. It marks that a last board check is due, leaves item mode, adds a
    /// flat 100 points and calls Remove_N_move. Only after that call is the selected item reset to
    /// None.
    /// </summary>
    public void UseHammer()
    {
        _isLastCheckBlocks = true;

        StaticValues._isUsingItem = false;
        StaticValues._currentScore += 100;

        // In the map editor the score still grows, but no UI event is raised, because
        // GameUIEvent.Instance is only touched outside the editor.
        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
        }

        Remove_N_move();
        StaticValues._selectedItemNum = BlockType.None;
        if (!_isMapEditor)
        {
            // The hammer passes slot 0 to OnCancelItem. UseHLine and UseWLine pass 1, UseCrossBomb
            // passes 2 and UseSwitch passes 3.
            GameUIEvent.Instance.OnCancelItem(0);
        }
    }

    /// <summary>
    /// Does the same steps as UseHammer for a height line item. The only difference is slot 1 in
    /// OnCancelItem.
    /// </summary>
    public void UseHLine()
    {
        _isLastCheckBlocks = true;

        StaticValues._isUsingItem = false;
        StaticValues._currentScore += 100;

        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
        }
        Remove_N_move();
        StaticValues._selectedItemNum = BlockType.None;
        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnCancelItem(1);
        }
    }

    /// <summary>
    /// Does the same steps as UseHLine for a width line item and passes the same slot 1 to
    /// OnCancelItem.
    /// </summary>
    public void UseWLine()
    {
        _isLastCheckBlocks = true;

        StaticValues._isUsingItem = false;
        StaticValues._currentScore += 100;

        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
        }
        Remove_N_move();
        StaticValues._selectedItemNum = BlockType.None;
        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnCancelItem(1);
        }
    }

    /// <summary>
    /// Does the same steps as the other item handlers, with slot 2 in OnCancelItem.
    /// </summary>
    public void UseCrossBomb()
    {
        _isLastCheckBlocks = true;

        StaticValues._isUsingItem = false;
        StaticValues._currentScore += 100;

        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
        }
        Remove_N_move();
        StaticValues._selectedItemNum = BlockType.None;
        if (!_isMapEditor)
        {
            GameUIEvent.Instance.OnCancelItem(2);
        }
    }

    /// <summary>
    /// Swaps two board pieces as a power-up. It does nothing unless _isAvailableSwap is set, and it
    /// clears that flag until the final callback, so a second call while the swap is running is
    /// ignored. Only destPos is bounds-checked; originPos is used as an index without a check, so it
    /// must already be a valid cell holding a piece.
    /// </summary>
    public void UseSwitch(Vector2 originPos, Vector2 destPos)
    {
        if (_isAvailableSwap)
        {
            // Any pending match preview is stopped first. DOKill(true) completes each running
            // tween on the pre-matched pieces so they land in their end state, and their highlight
            // material is removed.
            for (int i = 0; i < _preMatchBlock.Count; i++)
            {
                if (_preMatchBlock[i] != null)
                {
                    _preMatchBlock[i].DOKill(true);
                    _preMatchBlock[i].GetComponent<BlockCover>()._block.RemoveMaterial();
                }
            }
            _isAvailableSwap = false;

            // _isMovingBlocks is raised before the destination is checked. It is lowered again
            // both in the rejection branch and in the final callback.
            StaticValues._isMovingBlocks = true;

            // The destination must be inside the grid, on a visible tile, hold a piece, and that
            // piece must not be fixed. If any test fails, nothing is swapped, and _isAvailableSwap
            // and _isMovingBlocks are given back so that another cell can be picked.
            if ((int)destPos.y >= 0 && (int)destPos.y < StaticValues._blockLineCount && (int)destPos.x >= 0 &&
                (int)destPos.x < StaticValues._tileChildCount && StaticValues._tiles[(int)destPos.y][(int)destPos.x]._isVisible &&
                _arrayBlocks[(int)destPos.y][(int)destPos.x] && !_arrayBlocks[(int)destPos.y][(int)destPos.x]._isFixed)
            {
                BlockCover destBlock = _arrayBlocks[(int)destPos.y][(int)destPos.x];
                // Both pieces are captured now because the callbacks run later, and _arrayBlocks
                // is rewritten when the jump completes.
                BlockCover block = _arrayBlocks[(int)originPos.y][(int)originPos.x];

                // The base sorting orders are saved before the lift so they can be restored
                // exactly. For example, an order of 5 becomes 8 during the jump and 5 again
                // afterwards.
                var originOrder1 = _arrayBlocks[(int)originPos.y][(int)originPos.x].transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder;
                var originOrder2 = _arrayBlocks[(int)destPos.y][(int)destPos.x].transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder;

                Sequence seq = DOTween.Sequence();
                // A 0.3 s pause comes before the jump starts.
                seq.AppendInterval(0.3f);
                seq.AppendCallback ( delegate
                    {
                        // Running tweens on both over images are completed and the images are
                        // hidden, so they do not stay behind at the old cells during the jump.
                        block._overImage.transform.DOKill(true);
                        destBlock._overImage.transform.DOKill(true);

                        block._overImage.gameObject.SetActive(false);
                        destBlock._overImage.gameObject.SetActive(false);

                        // Each piece's first child, and each SpriteRenderer under it, is raised by
                        // 3 sorting orders so the flying pieces draw above their neighbours.
                        // Children without a renderer are skipped.
                        block.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = originOrder1 + 3;
                        for (int i = 0; i < block.transform.GetChild(0).childCount; i++)
                        {
                            var render = block.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>();
                            if (render)
                            {
                                render.sortingOrder += 3;
                            }
                        }

                        destBlock.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = originOrder2 + 3;
                        for (int i = 0; i < destBlock.transform.GetChild(0).childCount; i++)
                        {
                            var render = destBlock.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>();
                            if (render)
                            {
                                render.sortingOrder += 3;
                            }
                        }

                        // The same Vector2 serves as the grid index and as the world target of the
                        // jump. Each piece jumps once, with power 1, over 0.6 s, with linear
                        // easing.
                        block.transform.DOJump(new Vector3(destPos.x, destPos.y), 1, 1, 0.6f, false)
                            .SetEase(Ease.Linear);
                        // Only this tween gets OnComplete. Both jumps last 0.6 s, so both pieces
                        // have landed when it fires.
                        destBlock.transform.DOJump(new Vector3(originPos.x, originPos.y), 1, 1, 0.6f, false)
                            .SetEase(Ease.Linear).OnComplete(() =>
                            {
                                // The swap goes through _arrayBlocks rather than the captured
                                // block and destBlock references, so the grid ends up with
                                // originPos and destPos exchanged.
                                BlockCover blk = _arrayBlocks[(int)originPos.y][(int)originPos.x];
                                _arrayBlocks[(int)originPos.y][(int)originPos.x] =_arrayBlocks[(int)destPos.y][(int)destPos.x];
                                _arrayBlocks[(int)destPos.y][(int)destPos.x] = blk;

                                // The root orders are set back to the saved values, and the
                                // children are lowered by 3, which undoes the lift.
                                block.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = originOrder1;
                                destBlock.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = originOrder2;

                                for (int i = 0; i < block.transform.GetChild(0).childCount; i++)
                                {
                                    var render = block.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>();
                                    if (render)
                                    {
                                        render.sortingOrder -= 3;
                                    }
                                }
                                for (int i = 0; i < destBlock.transform.GetChild(0).childCount; i++)
                                {
                                    var render = destBlock.transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>();
                                    if (render)
                                    {
                                        render.sortingOrder -= 3;
                                    }
                                }
                            });
                    });
                // Board resolution waits until the jump and the re-layering are surely done;
                // MoveBlocks then runs on the new layout.
                seq.AppendInterval(0.8f);
                seq.AppendCallback(() =>
                    {
                        // Like the other items, a swap adds a flat 100 points before MoveBlocks
                        // resolves the new layout.
                        _isLastCheckBlocks = true;

                        StaticValues._currentScore += 100;
                        if (!_isMapEditor)
                        {
                            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                        }
                        MoveBlocks();
                        // _isAvailableSwap is given back only after MoveBlocks has been called.
                        // The movement and switch flags are then cleared, and the item slot is
                        // cancelled.
                        _isAvailableSwap = true;

                        StaticValues._isMovingBlocks = false;
                        StaticValues._isSetFirstSwitchPos = false;

                        StaticValues._selectedItemNum = BlockType.None;
                        if (!_isMapEditor)
                        {
                            GameUIEvent.Instance.OnCancelItem(3);
                        }
                    });
            }
            else
            {
                _isAvailableSwap = true;
                StaticValues._isMovingBlocks = false;
            }
        }
    }

    /// <summary>
    /// Resolves matches in phases and returns how many visible cells carry a match flag. It fires
    /// matched helpers whose delay is zero and counts matches at once. After a wait, it schedules
    /// one sequence per cell that hits an obstacle, removes a matched piece or converts an item.
    /// The count is taken before any removal, because removals happen later inside tweens.
    /// </summary>
    private int CheckLastMatch()
    {
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                if (_arrayBlocks[h][w])
                {
                    if (_arrayBlocks[h][w]._isCheckHMatched || _arrayBlocks[h][w]._isCheckWMatched)
                    {
                        // Only helpers with a _delayTime of exactly 0 fire in this pass.
                        if (_arrayBlocks[h][w]._delayTime == 0f)
                        {
                            // DOMoveZ(-1f, 0f) puts the piece at z = -1 at once. A Height1Line
                            // plays the vertical effect and calls CheckItemHLine at (w, h). A
                            // Width1Line below pairs the horizontal effect with CheckItemWLine.
                            if (_arrayBlocks[h][w]._block._helperType == HelperType.Height1Line)
                            {
                                StaticValues._tiles[h][w].OnLineVEffect();
                                _isHelperDelete = true;

                                _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                                CheckItemHLine(0f, w, h);
                            }

                            if (_arrayBlocks[h][w]._block._helperType == HelperType.Width1Line)
                            {
                                StaticValues._tiles[h][w].OnLineHEffect();
                                _isHelperDelete = true;
                                
                                _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                                CheckItemWLine(0f, w, h);
                            }

                            if (_arrayBlocks[h][w]._block._helperType == HelperType.Bomb)
                            {
                                // A bomb also passes its block number to the effect, scales the
                                // piece and calls CheckItemBomb at (w, h).
                                StaticValues._tiles[h][w].OnBombEffect(_arrayBlocks[h][w]._blockNumber);
                                _arrayBlocks[h][w]._transform.DOMoveZ(-1f, 0f);
                                _arrayBlocks[h][w].OnBlockScale();
                                _isHelperDelete = true;
                                
                                CheckItemBomb(0f, w, h);
                            }
                        }
                    }
                }
            }
        }

        // Removal waits _helperBreakTime when a helper has fired, so its effect plays first, and
        // waits 0 when _isHelperColorDelete is also set. For example, with _helperBreakTime at
        // 0.5, every removal below starts at least 0.5 s later.
        float delayTime = 0f;
        if (_isHelperDelete)
        {
            delayTime = _helperBreakTime;
            if (_isHelperColorDelete)
            {
                delayTime = 0f;
            }
        }

        var matchCount = 0;

        // Only visible tiles that hold a piece are counted. For example, three pieces in a row
        // with _isCheckWMatched set give 3.
        for (int h = 0; h < StaticValues._blockLineCount; h++)
        {
            for (int w = 0; w < StaticValues._tileChildCount; w++)
            {
                if (StaticValues._tiles[h][w]._isVisible && _arrayBlocks[h][w])
                {
                    if (_arrayBlocks[h][w]._isCheckWMatched || _arrayBlocks[h][w]._isCheckHMatched)
                    {
                        matchCount++;
                    }
                }
            }
        }

        Sequence seq = DOTween.Sequence();
        // Every sequence is added to _seqList and removes itself on completion, so _seqList holds
        // the removals still pending.
        _seqList.Add(seq);
        seq.AppendInterval(delayTime);
        seq.AppendCallback(() =>
            {
                for (int h = 0; h < StaticValues._blockLineCount; h++)
                {
                    for (int w = 0; w < StaticValues._tileChildCount; w++)
                    {
                        if (StaticValues._tiles[h][w]._isVisible && _arrayBlocks[h][w])
                        {
                            // Swap and click marks are cleared on every occupied visible cell,
                            // matched or not.
                            if (_arrayBlocks[h][w]._isSwapBlock)
                            {
                                _arrayBlocks[h][w]._isSwapBlock = false;
                                _arrayBlocks[h][w]._isClickedBlock = false;
                            }

                            // Each cell takes at most one path, tested in this order: pending
                            // obstacle hit, match, item conversion. Copies of h and w are captured
                            // because a for-loop variable is a single variable shared by every
                            // closure that captures it.
                            if (_arrayBlocks[h][w]._isRemoveObstacle)
                            {
                                int index_h = h;
                                int index_w = w;
                                Sequence blockSeq = DOTween.Sequence();
                                _seqList.Add(blockSeq);
                                // Each cell waits its own _delayTime on top of the outer delay,
                                // which staggers the removals by that value.
                                blockSeq.AppendInterval(_arrayBlocks[h][w]._delayTime);
                                blockSeq.AppendCallback(() =>
                                    {
                                        // The cell may have been emptied by another sequence
                                        // during the wait, so a null cell is skipped.
                                        if (_arrayBlocks[index_h][index_w] == null)
                                        {
                                            return;
                                        }

                                        RemoveObstacle(index_w, index_h);
                                    })
                                    .OnComplete(() =>
                                    {
                                        _seqList.Remove(blockSeq);
                                    });
                            }
                            else if (_arrayBlocks[h][w]._isCheckWMatched || _arrayBlocks[h][w]._isCheckHMatched)
                            {
                                int index_h = h;
                                int index_w = w;
                                Sequence blockSeq = DOTween.Sequence();
                                _seqList.Add(blockSeq);
                                blockSeq.AppendInterval(_arrayBlocks[h][w]._delayTime);
                                blockSeq.AppendCallback(() =>
                                    {
                                        bool isHelperRemove = false;
                                        bool isHelperColorRemove = false;

                                        if (_arrayBlocks[index_h][index_w] == null)
                                        {
                                            return;
                                        }

                                        // Chain and bubble pieces lose their match flags and take
                                        // one break, then fall through to the shield, add-tile and
                                        // neighbour steps below. Ice and poison pieces return at
                                        // once and skip those steps.
                                        if (StaticValues.IsChainObstacle1(_arrayBlocks[index_h][index_w]._block._blockType))
                                        {
                                            _arrayBlocks[index_h][index_w]._isCheckHMatched = false;
                                            _arrayBlocks[index_h][index_w]._isCheckWMatched = false;

                                            _arrayBlocks[index_h][index_w].OnBreakChainBlock();
                                            StaticValues._tiles[index_h][index_w].ParticleChain();
                                        }
                                        else if (StaticValues.IsBubbleObstacle1(_arrayBlocks[index_h][index_w]._block._blockType))
                                        {
                                            _arrayBlocks[index_h][index_w]._isCheckHMatched = false;
                                            _arrayBlocks[index_h][index_w]._isCheckWMatched = false;

                                            _arrayBlocks[index_h][index_w].OnBreakBubbleBlock();
                                            StaticValues._tiles[index_h][index_w].ParticleBubble();
                                        }
                                        else if (StaticValues.IsBoxObstacle2(_arrayBlocks[index_h][index_w]._block._blockType))
                                        {
                                            _arrayBlocks[index_h][index_w]._isCheckHMatched = false;
                                            _arrayBlocks[index_h][index_w]._isCheckWMatched = false;

                                            int num = _arrayBlocks[index_h][index_w].OnBreakBoxBlock2();
                                            StaticValues._tiles[index_h][index_w].ParticleIce(num);

                                            return;
                                        }
                                        else if (StaticValues.IsCloudObstacle2(_arrayBlocks[index_h][index_w]._block._blockType))
                                        {
                                            _arrayBlocks[index_h][index_w]._isCheckHMatched = false;
                                            _arrayBlocks[index_h][index_w]._isCheckWMatched = false;

                                            _arrayBlocks[index_h][index_w].OnBreakPoisonBlock();
                                            StaticValues._tiles[index_h][index_w].ParticlePoison();
                                            _isBrokenPoison = true;

                                            return;
                                        }
                                        else
                                        {
                                            // For a plain piece, any web on the tile is broken
                                            // first.
                                            StaticValues._tiles[index_h][index_w].OnBreakWeb();
                                            // A knotted piece only loses its knot this time. It
                                            // stays on the board with its match and item flags
                                            // cleared. If the tile reports a movable web, it
                                            // becomes unfixed and gets the standard broken score.
                                            // It returns before the shield and neighbour steps.
                                            if (_arrayBlocks[index_h][index_w]._isKnotWeb)
                                            {
                                                _arrayBlocks[index_h][index_w]._isCheckHMatched = false;
                                                _arrayBlocks[index_h][index_w]._isCheckWMatched = false;

                                                _arrayBlocks[index_h][index_w]._isCheckWItem = false;
                                                _arrayBlocks[index_h][index_w]._isCheckHItem = false;

                                                if (StaticValues._tiles[index_h][index_w].IsMovableWeb() && _arrayBlocks[index_h][index_w] != null)
                                                {
                                                    _arrayBlocks[index_h][index_w]._isFixed = false;
                                                    _arrayBlocks[index_h][index_w]._isKnotWeb = false;
                                                    _arrayBlocks[index_h][index_w]._brokenScore =
                                                        StaticValues._brokenScore;
                                                }
                                                return;
                                            }

                                            // The helper flags are read now because the piece is
                                            // pooled and its cell is cleared below.
                                            isHelperRemove = _arrayBlocks[index_h][index_w]._isHelperRemove;
                                            isHelperColorRemove = _arrayBlocks[index_h][index_w]._isHelperColorRemove;

                                            // A piece marked _isBomb is removed 0.3 s later on its
                                            // own sequence. The cell is read again when that
                                            // callback runs, while the shield and neighbour steps
                                            // below run right away.
                                            if (_arrayBlocks[index_h][index_w]._isBomb)
                                            {
                                                Sequence bombseq = DOTween.Sequence();
                                                _seqList.Add(bombseq);
                                                bombseq.AppendInterval(0.3f);
                                                bombseq.AppendCallback(() =>
                                                    {
                                                        StaticValues._tiles[index_h][index_w].ParticleNormal(_arrayBlocks[index_h][index_w]._blockNumber, _arrayBlocks[index_h][index_w]._brokenScore);
                                                        BlockCover blk = _arrayBlocks[index_h][index_w];
                                                        // A mission is counted only for a real, non-obstacle
                                                        // block with number 1 or more whose count is still
                                                        // above 0, and number n maps to _fillBlockCount[n -
                                                        // 1]. For example, breaking block 2 while
                                                        // _fillBlockCount[1] is 5 leaves 4, and the
                                                        // animation is given 4.
                                                        if (!blk._block._isObstacle && !StaticValues.IsNotBlock(blk._block._blockType) && blk._blockNumber - 1 >= 0 && StaticValues._fillBlockCount[blk._blockNumber - 1] > 0)
                                                        {
                                                            StaticValues._fillBlockCount[blk._blockNumber - 1]--;
                                                            if (!_isMapEditor)
                                                            {
                                                                if (StaticValues._isFillBlock)
                                                                {
                                                                    GameUIEvent.Instance.OnMissionAnimation(_blockImages[blk._blockNumber - 1],
                                                                        blk.transform.position,
                                                                        blk._block.transform.localScale,
                                                                        StaticValues._fillBlockCount[blk._blockNumber - 1]);
                                                                }
                                                            }
                                                        }
                                                        StaticValues._currentScore += blk._brokenScore;
                                                        if (!_isMapEditor)
                                                        {
                                                            GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                                        }
                                                        // To pool the piece, it is reset and added back to
                                                        // _blocks. Both the grid entry and the tile's _block
                                                        // reference are cleared, and the tile is marked
                                                        // empty.
                                                        blk.Reset();
                                                        _blocks.Add(blk);
                                                        _arrayBlocks[index_h][index_w] = null;
                                                        StaticValues._tiles[index_h][index_w]._block = null;
                                                        StaticValues._tiles[index_h][index_w]._isEmpty = true;
                                                    })
                                                    .OnComplete(() =>
                                                    {
                                                        _seqList.Remove(bombseq);
                                                    });
                                            }
                                            else
                                            {
                                                StaticValues._tiles[index_h][index_w].ParticleNormal(_arrayBlocks[index_h][index_w]._blockNumber, _arrayBlocks[index_h][index_w]._brokenScore);
                                                BlockCover blk = _arrayBlocks[index_h][index_w];
                                                // This does the same bookkeeping as the bomb path
                                                // above, but at once.
                                                if (!blk._block._isObstacle && !StaticValues.IsNotBlock(blk._block._blockType) && blk._blockNumber - 1 >= 0 && StaticValues._fillBlockCount[blk._blockNumber - 1] > 0)
                                                {
                                                    StaticValues._fillBlockCount[blk._blockNumber - 1]--;
                                                    if (!_isMapEditor)
                                                    {
                                                        if (StaticValues._isFillBlock)
                                                        {
                                                            GameUIEvent.Instance.OnMissionAnimation(_blockImages[blk._blockNumber - 1],
                                                                blk.transform.position,
                                                                blk._block.transform.localScale,
                                                                StaticValues._fillBlockCount[blk._blockNumber - 1]);
                                                        }
                                                    }
                                                }
                                                StaticValues._currentScore += blk._brokenScore;
                                                if (!_isMapEditor)
                                                {
                                                    GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                                }
                                                blk.Reset();
                                                _blocks.Add(blk);
                                                _arrayBlocks[index_h][index_w] = null;
                                                StaticValues._tiles[index_h][index_w]._block = null;
                                                StaticValues._tiles[index_h][index_w]._isEmpty = true;
                                            }
                                        }

                                        // This is reached by plain pieces without a knot,
                                        // including a bomb whose removal is still pending, and by
                                        // chain and bubble pieces.
                                        StaticValues._tiles[index_h][index_w].OnBreakShield();
                                        // On an AddUp or AddDown tile, OnAddTile runs and then
                                        // CheckTopBottom. Both come before the neighbour loop,
                                        // which reads _topIndex.
                                        if (StaticValues._tiles[index_h][index_w]._tileType == TileType.AddUp ||
                                            StaticValues._tiles[index_h][index_w]._tileType == TileType.AddDown)
                                        {
                                            StaticValues._tiles[index_h][index_w].OnAddTile();
                                            CheckTopBottom();
                                        }

                                        // Neighbours are skipped only when _isHelperRemove is set
                                        // and _isHelperColorRemove is not. In the other three
                                        // combinations they are hit.
                                        if (!(isHelperRemove && !isHelperColorRemove))
                                        {
                                            for (int i = 0; i < 4; i++)
                                            {
                                                // Each of the four _checkPos offsets is added to the
                                                // cell. A neighbour qualifies only if its row lies
                                                // between 0 and _topIndex of this cell's column, its
                                                // column is inside the grid, and it holds a piece.
                                                // RemoveObstacle does nothing to a piece that is not
                                                // one of its obstacle kinds.
                                                if (index_h + _checkPos[i].y >= 0 && index_h + _checkPos[i].y <= _topIndex[index_w] &&
                                                    index_w + _checkPos[i].x >= 0 && index_w + _checkPos[i].x < StaticValues._tileChildCount
                                                    && _arrayBlocks[index_h + (int)_checkPos[i].y][index_w + (int)_checkPos[i].x])
                                                {
                                                    RemoveObstacle(index_w + (int)_checkPos[i].x, index_h + (int)_checkPos[i].y);
                                                }
                                            }
                                        }
                                    })
                                    .OnComplete(() =>
                                    {
                                        _seqList.Remove(blockSeq);
                                    });
                            }
                            else if (_arrayBlocks[h][w]._isChangeItems)
                            {
                                // On the conversion path the piece stays on the board. Its web,
                                // shield and add tile are handled and its neighbours are hit as
                                // above, all at once inside the outer callback with no per-cell
                                // delay.
                                int index_h = h;
                                int index_w = w;

                                StaticValues._tiles[index_h][index_w].OnBreakWeb();
                                if (_arrayBlocks[index_h][index_w]._isKnotWeb && StaticValues._tiles[index_h][index_w].IsMovableWeb() && _arrayBlocks[index_h][index_w] != null)
                                {
                                    _arrayBlocks[index_h][index_w]._isFixed = false;
                                    _arrayBlocks[index_h][index_w]._isKnotWeb = false;
                                    _arrayBlocks[index_h][index_w]._brokenScore = StaticValues._brokenScore;
                                }
                                StaticValues._tiles[index_h][index_w].OnBreakShield();

                                if (StaticValues._tiles[index_h][index_w]._tileType == TileType.AddUp ||
                                    StaticValues._tiles[index_h][index_w]._tileType == TileType.AddDown)
                                {
                                    StaticValues._tiles[index_h][index_w].OnAddTile();
                                    CheckTopBottom();
                                }

                                for (int i = 0; i < 4; i++)
                                {
                                    if (index_h + _checkPos[i].y >= 0 && index_h + _checkPos[i].y <= _topIndex[index_w] &&
                                        index_w + _checkPos[i].x >= 0 && index_w + _checkPos[i].x < StaticValues._tileChildCount
                                         && _arrayBlocks[index_h + (int)_checkPos[i].y][index_w + (int)_checkPos[i].x])
                                    {
                                        RemoveObstacle(index_w + (int)_checkPos[i].x, index_h + (int)_checkPos[i].y);
                                    }
                                }

                                // The current _brokenScore is added and then reset to
                                // StaticValues._brokenScore, so a raised value counts only once.
                                StaticValues._currentScore += _arrayBlocks[h][w]._brokenScore;
                                if (!_isMapEditor)
                                {
                                    GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                }
                                _arrayBlocks[h][w]._brokenScore = StaticValues._brokenScore;
                                _arrayBlocks[h][w]._isChangeItems = false;
                            }
                        }
                    }
                }
            });
        seq.OnComplete(() =>
            {
                _seqList.Remove(seq);
            });

        // The count is returned immediately while the removal sequences are still queued.
        return matchCount;
    }

    /// <summary>
    /// Removes and pools the piece at (w, h) with the normal particle, without any score or mission
    /// update. Note that the arguments are column then row, while the arrays are indexed row first.
    /// </summary>
    private void CallBackTest(int w, int h)
    {
        StaticValues._tiles[h][w].ParticleNormal(_arrayBlocks[h][w]._blockNumber, _arrayBlocks[h][w]._brokenScore);
        BlockCover blk = _arrayBlocks[h][w];
        blk.Reset();
        _blocks.Add(blk);
        _arrayBlocks[h][w] = null;
        StaticValues._tiles[h][w]._block = null;
        StaticValues._tiles[h][w]._isEmpty = true;
    }

    /// <summary>
    /// Reports whether the piece at (w, h) is one of the six obstacle kinds that RemoveObstacle
    /// handles, and changes nothing. The cell must hold a piece because _block is read directly.
    /// </summary>
    public bool CheckRemoveObstacle(int w, int h)
    {
        bool isObstacle = false;
        if (StaticValues.IsBoxObstacle(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }
        else if (StaticValues.IsBoxObstacle2(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }
        else if (StaticValues.IsMBoxObstacle3(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }
        else if (StaticValues.IsCloudObstacle1(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }
        else if (StaticValues.IsCloudObstacle2(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }
        else if (StaticValues.IsLavaObstacle1(_arrayBlocks[h][w]._block._blockType))
        {
            isObstacle = true;
        }

        return isObstacle;
    }

    /// <summary>
    /// Applies one hit to the obstacle at (w, h) and returns whether it was an obstacle. Every
    /// branch clears _isRemoveObstacle and _delayTime, so CheckLastMatch does not schedule the same
    /// hit again. Non-obstacle pieces fall through every branch untouched and return false.
    /// </summary>
    private bool RemoveObstacle(int w, int h)
    {
        bool isObstacle = false;

        if (StaticValues.IsBoxObstacle(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._delayTime = 0f;
            var remainHP = 0;
            // Both branches call OnBreakBoxBlock in the same way. A hammer hit only has its
            // _isHammerRemove mark cleared first.
            if (_arrayBlocks[h][w]._isHammerRemove)
            {
                _arrayBlocks[h][w]._isHammerRemove = false;
                remainHP = _arrayBlocks[h][w].OnBreakBoxBlock();
            }
            else
            {
                remainHP = _arrayBlocks[h][w].OnBreakBoxBlock();
            }

            // A remaining HP of 1 or more keeps the box. At 0 or below, the box is hidden and
            // pooled, and its tile is marked empty.
            if (remainHP <= 0)
            {
                _arrayBlocks[h][w]._gameObject.SetActive(false);
                //pooling box type

                var block = _arrayBlocks[h][w];
                block.Reset();
                _blocks.Add(block);
                _arrayBlocks[h][w] = null;
                StaticValues._tiles[h][w]._isEmpty = true;
            }

            // The particle plays on every hit and is given the remaining HP.
            StaticValues._tiles[h][w].ParticleBox(remainHP);
            isObstacle = true;
        }
        else if (StaticValues.IsBoxObstacle2(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._delayTime = 0f;

            int num = 0;
            if (_arrayBlocks[h][w]._isHammerRemove)
            {
                _arrayBlocks[h][w]._isHammerRemove = false;
                num = _arrayBlocks[h][w].OnBreakBoxBlock2();
            }
            else
            {
                num = _arrayBlocks[h][w].OnBreakBoxBlock2();
            }

            // Ice pieces are never pooled here. The result of OnBreakBoxBlock2 goes only to the
            // particle.
            StaticValues._tiles[h][w].ParticleIce(num);

            isObstacle = true;
        }
        else if (StaticValues.IsMBoxObstacle3(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._isHammerRemove = false;
            _arrayBlocks[h][w]._delayTime = 0f;

            // MBox and lava clear _isHammerRemove on every hit, and their particles play only when
            // the piece reaches 0 HP and is pooled.
            var remainHP = _arrayBlocks[h][w].OnBreakMBox();
            if (remainHP <= 0)
            {
                _arrayBlocks[h][w]._gameObject.SetActive(false);
                //pooling box type

                var block = _arrayBlocks[h][w];
                block.Reset();
                _blocks.Add(block);
                _arrayBlocks[h][w] = null;
                StaticValues._tiles[h][w]._isEmpty = true;
                StaticValues._tiles[h][w].ParticleMBox();
            }
            isObstacle = true;
        }

        else if (StaticValues.IsCloudObstacle1(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._isHammerRemove = false;
            _arrayBlocks[h][w]._delayTime = 0f;

            // Cloud and poison pieces are never pooled here. The hit sets _isBrokenCloud or
            // _isBrokenPoison.
            _arrayBlocks[h][w].OnBreakCloudBlock();
            StaticValues._tiles[h][w].ParticleCloud();
            _isBrokenCloud = true;
            isObstacle = true;
        }
        else if (StaticValues.IsCloudObstacle2(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._delayTime = 0f;

            if (_arrayBlocks[h][w]._isHammerRemove)
            {
                _arrayBlocks[h][w]._isHammerRemove = false;
                _arrayBlocks[h][w].OnBreakPoisonBlock();
            }
            else
            {
                _arrayBlocks[h][w].OnBreakPoisonBlock();
            }
            StaticValues._tiles[h][w].ParticlePoison();
            _isBrokenPoison = true;
            isObstacle = true;
        }
        else if (StaticValues.IsLavaObstacle1(_arrayBlocks[h][w]._block._blockType))
        {
            _arrayBlocks[h][w]._isRemoveObstacle = false;
            _arrayBlocks[h][w]._isHammerRemove = false;
            _arrayBlocks[h][w]._delayTime = 0f;

            var remainHP = _arrayBlocks[h][w].OnBreakLava();
            if (remainHP <= 0)
            {
                _arrayBlocks[h][w]._gameObject.SetActive(false);
                //pooling lava type
                BlockCover blk = _arrayBlocks[h][w];
                blk.Reset();
                _blocks.Add(blk);
                _arrayBlocks[h][w] = null;
                StaticValues._tiles[h][w]._isEmpty = true;

                StaticValues._tiles[h][w].ParticleLava();
                _isBrokenLava = true;
            }

            isObstacle = true;
        }

        // One hit a pass: the mark keeps matched neighbours off it until the end check clears it.
        if (isObstacle && _arrayBlocks[h][w])
            _arrayBlocks[h][w]._isMatchObstacle = true;
        return isObstacle;
    }

    /// <summary>
    /// Combines a colour bomb at (o_w, o_h) with the piece at (w, h). RemoveSameColors gets the
    /// bomb's position, and the partner supplies both the block number and the helper type.
    /// </summary>
    private void ColorBombItemCombine(int o_w, int o_h, int w, int h)
    {
        int candyNumber = _arrayBlocks[h][w]._blockNumber;
        RemoveSameColors(new Vector2(o_w, o_h), 0, 0, candyNumber, _arrayBlocks[h][w]._block._helperType);
    }

    /// <summary>
    /// Combines a line helper at (o_w, o_h) with a partner of the given type. Two lines make a
    /// cross: both effects and both line checks run on the same cell. A bomb partner gives three
    /// rows and three columns. Any other type does nothing.
    /// </summary>
    private void WidthItemCombine(int o_w, int o_h, HelperType type)
    {
        if (type == HelperType.Width1Line || type == HelperType.Height1Line)
        {
            StaticValues._tiles[o_h][o_w].OnLineHEffect();
            StaticValues._tiles[o_h][o_w].OnLineVEffect();
            _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
            CheckItemWLine(0f, o_w, o_h);
            CheckItemHLine(0f, o_w, o_h);
        }

        else if (type == HelperType.Bomb)
        {
            // The sound plays once, before up to six lines fire.
            SoundResource.Instance.PlayLineCrossBomb();
            for (int i = -1; i < 2; i++)
            {
                // Rows are clipped by the limits of column o_w. For example, with o_h = 0 and
                // _bottomIndex[o_w] = 0, only rows 0 and 1 fire.
                if (o_h + i >= _bottomIndex[o_w] && o_h + i <= _topIndex[o_w])
                {
                    StaticValues._tiles[o_h + i][o_w].OnLineHEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemWLine(0f, o_w, o_h + i);
                }
            }
            for (int i = -1; i < 2; i++)
            {
                // Columns are clipped by _leftIndex and _rightIndex of row o_h. For example, with
                // o_w at the right edge, only two columns fire.
                if (o_w + i >= _leftIndex[o_h] && o_w + i <= _rightIndex[o_h])
                {
                    StaticValues._tiles[o_h][o_w + i].OnLineVEffect();
                    _arrayBlocks[o_h][o_w]._transform.DOMoveZ(-1f, 0f);
                    CheckItemHLine(0f, o_w + i, o_h);
                }
            }
        }
    }
}
