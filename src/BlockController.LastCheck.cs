/*
 * Runs the end-of-turn board pass: it shows a combo label for three or more chained matches, lets
 * each lava, cloud and poison group spread into one neighbouring block, and advances every
 * conveyor belt tile by one cell. It then swaps hurricane and bubble blocks with neighbours and
 * reshuffles blocks standing on white-hole tiles. Nearly every step is queued on one DOTween
 * Sequence kept in _seqList, so each grid rewrite runs only after the tweens it waits for. A
 * block's world position doubles as its grid cell, x as column and y as row, and _arrayBlocks is
 * the working grid that the judging step copies into StaticValues._tiles. The last queued callback
 * calls Remove_N_move and MoveBlocks, then judges the turn: a success turns leftover moves into
 * random line helpers and saves stars, running out of moves shows game over, and otherwise the
 * board may be shuffled before LastCheck runs again.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class BlockController : MonoBehaviour
{
    /// <summary>
    /// The speed argument is not read in this body except to be passed on unchanged when LastCheck
    /// is queued again after a shuffle. All work is either done at once while the sequence is being
    /// built or deferred into its callbacks, and the order of the two matters. Values read now,
    /// such as block positions for hurricane candidates, come from the board before the belt commit
    /// callback has run.
    /// </summary>
    private void LastCheck(float speed)
    {
        // moveBlockList and movePosList are parallel: entry i pairs a block, or null for an empty
        // belt cell, with the grid cell it will own once the belt step is committed. The commit
        // callback walks both lists by the same index, so they must always grow together.
        List<BlockCover> moveBlockList = new List<BlockCover>();
        List<Vector3> movePosList = new List<Vector3>();
        // Every belt tile cell is recorded here, whether it holds a block or not. The commit
        // callback clears all of them first and then writes back the moved blocks.
        List<Vector3> beltTilePos = new List<Vector3>();

        List<BlockCover> lavaBlockList = new List<BlockCover>();
        List<BlockCover> cloudBlockList = new List<BlockCover>();
        List<BlockCover> poisonBlockList = new List<BlockCover>();
        List<BlockCover> whiteHoleBlockList = new List<BlockCover>();
        // Holds the world positions of the blocks in whiteHoleBlockList, one for one. The
        // white-hole callback rebuilds both lists and then shuffles these positions to decide
        // where each block jumps.
        List<Vector3> whiteHoleBlockPos = new List<Vector3>();
        List<BlockCover> bubbleBlockList = new List<BlockCover>();
        List<BlockCover> hurricaneBlockList = new List<BlockCover>();
        List<Tile> webList = new List<Tile>();

        // _isLastCheckBlocks is false only on the first pass of a turn. The combo reset and all of
        // the hazard, belt, hurricane, bubble and white-hole steps are gated on it, so they run
        // once per turn.
        if (!_isLastCheckBlocks)
        {
            if (!_isMapEditor)
            {
                // A combo label appears only from three chained matches up. The count is reset to
                // zero further down, whether or not a label was shown.
                if (StaticValues._comboCount >= 3)
                {
                    // Earlier labels are removed before a new one is made, so at most one combo
                    // label sits under the parent. The loop counts down because DestroyImmediate
                    // removes each child at once, which would shift the indices of a loop counting
                    // up.
                    if (GameUIObjects.Instance._comboTextParent.childCount > 0)
                    {
                        for (int i = GameUIObjects.Instance._comboTextParent.childCount - 1; i >= 0; i--)
                        {
                            DestroyImmediate(GameUIObjects.Instance._comboTextParent.GetChild(i).gameObject);
                        }
                    }

                    // Maps the combo count to one of four label prefabs: 3 gives 0, 4 or 5 gives
                    // 1, 6 or 7 gives 2, and 8 or more gives 3. For example, a combo of 7 fails
                    // the < 4 and < 6 tests, passes < 8, and selects index 2. _comboTexts must
                    // therefore hold at least four entries.
                    int comboTextIndex = 0;
                    if (StaticValues._comboCount < 4)
                    {
                        comboTextIndex = 0;
                    }
                    else if (StaticValues._comboCount < 6)
                    {
                        comboTextIndex = 1;
                    }
                    else if (StaticValues._comboCount < 8)
                    {
                        comboTextIndex = 2;
                    }
                    else
                    {
                        comboTextIndex = 3;
                    }
                    var comboText = Instantiate(GameUIObjects.Instance._comboTexts[comboTextIndex]);
                    // SetParent keeps the world transform by default, so the local position and
                    // scale are set right after it. This places the label 55 units below the
                    // parent's origin at unit scale.
                    comboText.transform.SetParent(GameUIObjects.Instance._comboTextParent);
                    comboText.transform.localPosition = new Vector3(0, -55.0f);
                    comboText.transform.localScale = new Vector3(1.0f, 1.0f);
                }
            }

            // The combo count is reset even in the map editor, where no label is shown, so the
            // next turn always starts counting from zero.
            StaticValues._comboCount = 0;
        }

        // Becomes true only when at least one belt tile holds a block. Only then is the belt
        // commit callback, with its wait, added to the sequence.
        bool isCheckBelt = false;
        // A single scan over the board sorts the current blocks into the per-feature lists. The
        // dimensions of _tiles are used to index _arrayBlocks, so both grids must have the same
        // shape. One block can land in several lists if it matches more than one test.
        for (int h = 0; h < StaticValues._tiles.Length; h++)
        {
            for (int w = 0; w < StaticValues._tiles[h].Length; w++)
            {
                // UnityEngine.Object's bool conversion is false for a null reference and for a
                // destroyed object, so empty or destroyed cells are skipped.
                if (_arrayBlocks[h][w])
                {
                    if (StaticValues.IsLavaObstacle1(_arrayBlocks[h][w]._block._blockType))
                    {
                        lavaBlockList.Add(_arrayBlocks[h][w]);
                    }

                    if (StaticValues.IsCloudObstacle1(_arrayBlocks[h][w]._block._blockType))
                    {
                        cloudBlockList.Add(_arrayBlocks[h][w]);
                    }

                    if (StaticValues.IsCloudObstacle2(_arrayBlocks[h][w]._block._blockType))
                    {
                        poisonBlockList.Add(_arrayBlocks[h][w]);
                    }

                    if (StaticValues.IsBubbleObstacle1(_arrayBlocks[h][w]._block._blockType))
                    {
                        bubbleBlockList.Add(_arrayBlocks[h][w]);
                    }

                    if (StaticValues.IsHurricane(_arrayBlocks[h][w]._block._blockType))
                    {
                        hurricaneBlockList.Add(_arrayBlocks[h][w]);
                    }

                    // White-hole and web tiles are recorded only when a block sits on them, so an
                    // empty white-hole tile is never part of the shuffle.
                    if (StaticValues._tiles[h][w]._tileType == TileType.WhiteHole)
                    {
                        whiteHoleBlockList.Add(_arrayBlocks[h][w]);
                        whiteHoleBlockPos.Add(_arrayBlocks[h][w]._transform.position);
                    }

                    if (StaticValues._tiles[h][w]._tileType == TileType.Web)
                    {
                        webList.Add(StaticValues._tiles[h][w]);
                    }
                }
            }
        }

        // The delay the sequence waits before the belt step: it stays 0 when nothing spreads. Each
        // successful spread first passes 0.2 to the Make*Block call as its animation delay, then
        // leaves 0.4 here, so any spread adds a 0.4 s wait before the next steps.
        float scaleDelay = 0.0f;
        if (!_isLastCheckBlocks)
        {
            // At most one new lava block is made per turn, and none when _isBrokenLava is set. The
            // cloud and poison passes below follow the same pattern, each with its own flag and
            // type test.
            if (lavaBlockList.Count > 0 && !_isBrokenLava)
            {
                bool isLavaMake = true;
                // Marks which lava sources have been drawn, so the search can stop once every
                // source has been tried and none of them had a free neighbour.
                bool[] checkBoolList = new bool[lavaBlockList.Count];
                for (int i = 0; i < lavaBlockList.Count; i++)
                {
                    checkBoolList[i] = false;
                }

                // Sources are drawn at random with replacement until one spreads or every index
                // has been drawn at least once. For example, with three lava blocks the draws 1,
                // 1, 0, 2 end the loop after the fourth draw if none could spread. The number of
                // iterations has no fixed upper bound.
                while (isLavaMake)
                {
                    int randIndex = UnityEngine.Random.Range(0, lavaBlockList.Count);
                    checkBoolList[randIndex] = true;

                    // The offsets are up, down, right and left as (x, y). The first eligible
                    // neighbour in this fixed order is the one converted, so up wins whenever it
                    // qualifies.
                    Vector3[] checkPosInfo = new Vector3[]
                    {
                        new Vector3(0.0f,1.0f),
                        new Vector3(0.0f, -1.0f),
                        new Vector3(1.0f, 0.0f),
                        new Vector3(-1.0f, 0.0f)
                    };

                    Vector3 tempPos = lavaBlockList[randIndex]._transform.position;
                    for (int i = 0; i < 4; i++)
                    {
                        // A neighbour qualifies when it lies inside the board (rows limited by
                        // _blockLineCount, columns by _tileChildCount), holds a block, is not
                        // already lava, is not an obstacle, and is not of a type that IsNotBlock
                        // reports. The bounds tests come first, so the array is never indexed
                        // outside the board.
                        if ((tempPos.y + checkPosInfo[i].y >= 0 && tempPos.y + checkPosInfo[i].y < StaticValues._blockLineCount) && (tempPos.x + checkPosInfo[i].x >= 0 && tempPos.x + checkPosInfo[i].x < StaticValues._tileChildCount) && _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)] && !StaticValues.IsLavaObstacle1(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType) && !_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._isObstacle && !StaticValues.IsNotBlock(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType))
                        {
                            scaleDelay = 0.2f;
                            _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)].MakeLavaBlock(scaleDelay);
                            if (!_isMapEditor)
                            {
                                // In play mode the mission tracker is told about the new obstacle,
                                // using the same 0.2 s delay as its appearance.
                                GameUIEvent.Instance.OnCheckMission(scaleDelay);
                            }
                            // Clearing the flag ends the outer while loop, and break skips the
                            // remaining directions, so exactly one neighbour is converted.
                            isLavaMake = false;
                            scaleDelay = 0.4f;
                            break;
                        }
                    }

                    // Ends the search once every source index has been drawn at least once, even
                    // if no draw found a free neighbour.
                    bool isChecked = true;
                    for (int i = 0; i < checkBoolList.Length; i++)
                    {
                        if (!checkBoolList[i])
                        {
                            isChecked = false;
                            break;
                        }
                    }
                    if (isChecked)
                    {
                        isLavaMake = false;
                    }
                }
            }

            // Cloud spreading mirrors the lava pass: the neighbour must not already pass the
            // IsCloudObstacle1 test, and the pass is skipped when _isBrokenCloud is set.
            if (cloudBlockList.Count > 0 && !_isBrokenCloud)
            {
                bool isCloudMake = true;
                bool[] checkBoolList = new bool[cloudBlockList.Count];
                for (int i = 0; i < cloudBlockList.Count; i++)
                {
                    checkBoolList[i] = false;
                }

                while (isCloudMake)
                {
                    int randIndex = UnityEngine.Random.Range(0, cloudBlockList.Count);
                    checkBoolList[randIndex] = true;

                    Vector3[] checkPosInfo = new Vector3[]
                    {
                        new Vector3(0.0f,1.0f),
                        new Vector3(0.0f, -1.0f),
                        new Vector3(1.0f, 0.0f),
                        new Vector3(-1.0f, 0.0f)
                    };

                    Vector3 tempPos = cloudBlockList[randIndex]._transform.position;
                    for (int i = 0; i < 4; i++)
                    {
                        if ((tempPos.y + checkPosInfo[i].y >= 0 && tempPos.y + checkPosInfo[i].y < StaticValues._blockLineCount) && (tempPos.x + checkPosInfo[i].x >= 0 && tempPos.x + checkPosInfo[i].x < StaticValues._tileChildCount) && _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)] && !StaticValues.IsCloudObstacle1(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType) && !_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._isObstacle && !StaticValues.IsNotBlock(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType))
                        {

                            scaleDelay = 0.2f;
                            _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)].MakeCloudBlock(scaleDelay);
                            // The type is assigned after MakeCloudBlock returns, so whatever that
                            // call left in _blockType is replaced with CloudObstacle1_1.
                            _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType = BlockType.CloudObstacle1_1;

                            if (!_isMapEditor)
                            {
                                GameUIEvent.Instance.OnCheckMission(scaleDelay);
                            }
                            isCloudMake = false;
                            scaleDelay = 0.4f;
                            break;
                        }
                    }

                    bool isChecked = true;
                    for (int i = 0; i < checkBoolList.Length; i++)
                    {
                        if (!checkBoolList[i])
                        {
                            isChecked = false;
                            break;
                        }
                    }
                    if (isChecked)
                    {
                        isCloudMake = false;
                    }
                }
            }

            // This pass spreads the blocks matched by IsCloudObstacle2 and is skipped when
            // _isBrokenPoison is set.
            if (poisonBlockList.Count > 0 && !_isBrokenPoison)
            {
                bool isPoisonMake = true;
                bool[] checkBoolList = new bool[poisonBlockList.Count];
                for (int i = 0; i < poisonBlockList.Count; i++)
                {
                    checkBoolList[i] = false;
                }

                while (isPoisonMake)
                {
                    int randIndex = UnityEngine.Random.Range(0, poisonBlockList.Count);
                    checkBoolList[randIndex] = true;

                    Vector3[] checkPosInfo = new Vector3[]
                    {
                        new Vector3(0.0f,1.0f),
                        new Vector3(0.0f, -1.0f),
                        new Vector3(1.0f, 0.0f),
                        new Vector3(-1.0f, 0.0f)
                    };

                    Vector3 tempPos = poisonBlockList[randIndex]._transform.position;
                    // The shield count of the chosen source is handed to MakePoisonBlock, so the
                    // new block starts with the same count as the block it spread from.
                    int tempShieldCount = poisonBlockList[randIndex]._shieldCount;
                    for (int i = 0; i < 4; i++)
                    {
                        if ((tempPos.y + checkPosInfo[i].y >= 0 && tempPos.y + checkPosInfo[i].y < StaticValues._blockLineCount) && (tempPos.x + checkPosInfo[i].x >= 0 && tempPos.x + checkPosInfo[i].x < StaticValues._tileChildCount) && _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)] && !StaticValues.IsCloudObstacle2(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType) && !_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._isObstacle && !StaticValues.IsNotBlock(_arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType))
                        {
                            scaleDelay = 0.2f;
                            _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)].MakePoisonBlock(tempShieldCount, scaleDelay);
                            // As in the cloud pass, the type is set to CloudObstacle2_1 after the
                            // Make call returns.
                            _arrayBlocks[(int)(tempPos.y + checkPosInfo[i].y)][(int)(tempPos.x + checkPosInfo[i].x)]._block._blockType = BlockType.CloudObstacle2_1;

                            if (!_isMapEditor)
                            {
                                GameUIEvent.Instance.OnCheckMission(scaleDelay);
                            }
                            scaleDelay = 0.4f;
                            isPoisonMake = false;
                            break;
                        }
                    }

                    bool isChecked = true;
                    for (int i = 0; i < checkBoolList.Length; i++)
                    {
                        if (!checkBoolList[i])
                        {
                            isChecked = false;
                            break;
                        }
                    }
                    if (isChecked)
                    {
                        isPoisonMake = false;
                    }
                }
            }

            // Each belt tile pushes its content one cell in its direction. A block that would stay
            // on the same belt simply slides. A block that would leave the belt, or the board,
            // fades out as it slides off, and a pooled copy fades in at the start of the belt.
            // Only the tweens and the target lists are set up here; the grid itself changes in the
            // commit callback.
            for (int h = 0; h < StaticValues._tiles.Length; h++)
            {
                for (int w = 0; w < StaticValues._tiles[h].Length; w++)
                {
                    // (0, 0) means the tile is not a belt. Each family of belt types, cross
                    // variants included, sets one axis: MoveLeftUpCross, for example, counts as
                    // left, giving (-1, 0).
                    Vector2 beltInfo = new Vector2(0, 0);
                    if (StaticValues._tiles[h][w]._tileType == TileType.MoveDown || StaticValues._tiles[h][w]._tileType == TileType.MoveDownCross ||
                        StaticValues._tiles[h][w]._tileType == TileType.MoveDownLeftCross || StaticValues._tiles[h][w]._tileType == TileType.MoveDownRightCross)
                    {
                        beltInfo.y = -1.0f;
                    }
                    else if (StaticValues._tiles[h][w]._tileType == TileType.MoveUp || StaticValues._tiles[h][w]._tileType == TileType.MoveUpCross ||
                        StaticValues._tiles[h][w]._tileType == TileType.MoveUpLeftCross || StaticValues._tiles[h][w]._tileType == TileType.MoveUpRightCross)
                    {
                        beltInfo.y = 1.0f;
                    }
                    else if (StaticValues._tiles[h][w]._tileType == TileType.MoveLeft || StaticValues._tiles[h][w]._tileType == TileType.MoveLeftCross ||
                        StaticValues._tiles[h][w]._tileType == TileType.MoveLeftUpCross || StaticValues._tiles[h][w]._tileType == TileType.MoveLeftDownCross)
                    {
                        beltInfo.x = -1.0f;
                    }
                    else if (StaticValues._tiles[h][w]._tileType == TileType.MoveRight || StaticValues._tiles[h][w]._tileType == TileType.MoveRightCross ||
                        StaticValues._tiles[h][w]._tileType == TileType.MoveRightUpCross || StaticValues._tiles[h][w]._tileType == TileType.MoveRightDownCross)
                    {
                        beltInfo.x = 1.0f;
                    }

                    if (beltInfo.x != 0.0f || beltInfo.y != 0.0f)
                    {
                        // Stored as (column, row), matching the x and y order used everywhere else
                        // for grid cells.
                        beltTilePos.Add(new Vector3(w, h));

                        if (_arrayBlocks[h][w])
                        {
                            BlockCover tempBlock = _arrayBlocks[h][w];
                            // The block's world position is read as its grid cell, so it is
                            // expected to equal (w, h) here.
                            Vector3 originalBlockPos = tempBlock._transform.position;
                            // Tests whether the next cell is still inside the board. If it is not,
                            // the else branch below handles the block in the same way as one
                            // leaving the belt.
                            if ((originalBlockPos.x + beltInfo.x >= 0 && originalBlockPos.x + beltInfo.x < StaticValues._tileChildCount) && (originalBlockPos.y + beltInfo.y >= 0 && originalBlockPos.y + beltInfo.y < StaticValues._blockLineCount))
                            {
                                // The block leaves the belt when the next cell is not a belt, or
                                // is a belt that CompareTileBelt reports as not matching the
                                // current tile and is not a cross belt. Otherwise the block stays
                                // on the belt and only slides one cell.
                                if (!StaticValues.IsTileAllBelt(StaticValues._tiles[(int)(originalBlockPos.y + beltInfo.y)][(int)(originalBlockPos.x + beltInfo.x)]._tileType) || (StaticValues.IsTileAllBelt(StaticValues._tiles[(int)(originalBlockPos.y + beltInfo.y)][(int)(originalBlockPos.x + beltInfo.x)]._tileType) && (!StaticValues.CompareTileBelt(StaticValues._tiles[(int)originalBlockPos.y][(int)originalBlockPos.x]._tileType, StaticValues._tiles[(int)(originalBlockPos.y + beltInfo.y)][(int)(originalBlockPos.x + beltInfo.x)]._tileType) && !StaticValues.IsTileCrossBelt(StaticValues._tiles[(int)(originalBlockPos.y + beltInfo.y)][(int)(originalBlockPos.x + beltInfo.x)]._tileType))))
                                {
                                    // FindStartBelt is given the block's cell and returns the cell
                                    // where the pooled copy will enter.
                                    Vector2 destPos = FindStartBelt(originalBlockPos);
                                    // The leaving block fades to alpha 0 over the same _beltSpeed
                                    // and _endDelay timing as its slide, and its particles are
                                    // removed right away.
                                    tempBlock._block.FadeBlock(0.0f, _beltSpeed, _endDelay);
                                    tempBlock._block.RemoveParticle();

                                    // After the slide off the belt, the block is reset and
                                    // returned to the _blocks pool. Setting tempBlock to null
                                    // inside the callback only changes the captured variable.
                                    // Because the callback runs later, the CloneData call below
                                    // still receives the leaving block.
                                    tempBlock._transform.DOMove(new Vector3(originalBlockPos.x + beltInfo.x, originalBlockPos.y + beltInfo.y, originalBlockPos.z), _beltSpeed).SetEase(Ease.Linear).SetDelay(_endDelay).OnComplete(() =>
                                    {
                                        tempBlock.Reset();
                                        _blocks.Add(tempBlock);
                                        tempBlock = null;
                                    });

                                    // Takes the first pooled block, so _blocks must not be empty
                                    // at this point. The block is activated before Init and then
                                    // removed from the pool.
                                    BlockCover newBlock = _blocks[0];
                                    newBlock._gameObject.SetActive(true);
                                    newBlock.Init();
                                    _blocks.RemoveAt(0);
                                    // Direction of the belt tile at the entry cell, found with the
                                    // same four type families as above. The copy is placed one
                                    // step behind that tile so that it slides onto it.
                                    Vector2 startBeltInfo = new Vector2(0, 0);
                                    if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDown || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownCross ||
                                        StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownLeftCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownRightCross)
                                    {
                                        startBeltInfo.y = -1.0f;
                                    }
                                    else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUp || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpCross ||
                                        StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpLeftCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpRightCross)
                                    {
                                        startBeltInfo.y = 1.0f;
                                    }
                                    else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeft || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftCross ||
                                        StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftUpCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftDownCross)
                                    {
                                        startBeltInfo.x = -1.0f;
                                    }
                                    else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRight || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightCross ||
                                        StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightUpCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightDownCross)
                                    {
                                        startBeltInfo.x = 1.0f;
                                    }

                                    // Copies the leaving block's data into the pooled block before
                                    // tempBlock is cleared by the first tween's callback.
                                    newBlock.CloneData(tempBlock);
                                    // Spawns the copy one cell before the entry tile, against the
                                    // belt's direction. For example, an entry cell (0, 5) on a
                                    // right-moving belt gives startBeltInfo (1, 0), so the copy
                                    // starts at (-1, 5) and slides to (0, 5).
                                    newBlock._transform.position = new Vector3(destPos.x - startBeltInfo.x, destPos.y - startBeltInfo.y, 0.0f);
                                    // Every visible part is made fully transparent before
                                    // FadeBlock brings it back to alpha 1. Since this uses the
                                    // same duration and delay as the fade-out, the leaving block
                                    // and its copy cross-fade together.
                                    newBlock._overImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                    newBlock._block._spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                    newBlock._block._face.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                    newBlock._block._animator.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                    newBlock._block.FadeBlock(1.0f, _beltSpeed, _endDelay);

                                    newBlock._transform.DOMove(new Vector3(destPos.x, destPos.y, 0), _beltSpeed).SetEase(Ease.Linear).SetDelay(_endDelay).OnComplete(() =>
                                    {

                                    });
                                    // The copy, not the leaving block, is recorded as the new
                                    // owner of the entry cell.
                                    moveBlockList.Add(newBlock);
                                    movePosList.Add(new Vector3(destPos.x, destPos.y));
                                }
                                else
                                {
                                    // The block stays on the belt, so it is recorded at the next
                                    // cell and slides there with the same linear timing as every
                                    // other belt move.
                                    moveBlockList.Add(tempBlock);
                                    movePosList.Add(new Vector3(originalBlockPos.x + beltInfo.x, originalBlockPos.y + beltInfo.y, originalBlockPos.z));

                                    tempBlock._transform.DOMove(new Vector3(originalBlockPos.x + beltInfo.x, originalBlockPos.y + beltInfo.y, originalBlockPos.z), _beltSpeed).SetEase(Ease.Linear).SetDelay(_endDelay);
                                }
                            }
                            else
                            {
                                // The next cell is outside the board, so the block is treated like
                                // one leaving the belt: it fades out while sliding off, and a
                                // pooled copy enters at the belt start.
                                Vector2 destPos = FindStartBelt(originalBlockPos);
                                tempBlock._block.FadeBlock(0.0f, _beltSpeed, _endDelay);
                                tempBlock._block.RemoveParticle();

                                tempBlock._transform.DOMove(new Vector3(originalBlockPos.x + beltInfo.x, originalBlockPos.y + beltInfo.y, originalBlockPos.z), _beltSpeed).SetEase(Ease.Linear).SetDelay(_endDelay).OnComplete(() =>
                                {
                                    tempBlock.Reset();
                                    _blocks.Add(tempBlock);
                                    tempBlock = null;
                                });

                                BlockCover newBlock = _blocks[0];
                                newBlock._gameObject.SetActive(true);
                                newBlock.Init();
                                _blocks.RemoveAt(0);
                                Vector2 startBeltInfo = new Vector2(0, 0);
                                if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDown || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownCross ||
                                    StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownLeftCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveDownRightCross)
                                {
                                    startBeltInfo.y = -1.0f;
                                }
                                else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUp || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpCross ||
                                    StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpLeftCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveUpRightCross)
                                {
                                    startBeltInfo.y = 1.0f;
                                }
                                else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeft || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftCross ||
                                    StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftUpCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveLeftDownCross)
                                {
                                    startBeltInfo.x = -1.0f;
                                }
                                else if (StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRight || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightCross ||
                                    StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightUpCross || StaticValues._tiles[(int)destPos.y][(int)destPos.x]._tileType == TileType.MoveRightDownCross)
                                {
                                    startBeltInfo.x = 1.0f;
                                }

                                newBlock.CloneData(tempBlock);
                                newBlock._transform.position = new Vector3(destPos.x - startBeltInfo.x, destPos.y - startBeltInfo.y, 0.0f);
                                newBlock._overImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                newBlock._block._spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                newBlock._block._face.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                newBlock._block._animator.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                                newBlock._block.FadeBlock(1.0f, _beltSpeed, _endDelay);

                                newBlock._transform.DOMove(new Vector3(destPos.x, destPos.y, 0), _beltSpeed).SetEase(Ease.Linear).SetDelay(_endDelay).OnComplete(() =>
                                {

                                });
                                moveBlockList.Add(newBlock);
                                movePosList.Add(new Vector3(destPos.x, destPos.y));
                            }

                            isCheckBelt = true;
                        }
                        else
                        {
                            // An empty belt cell still moves: a null entry carries the emptiness
                            // to the next cell, or to the belt start if the gap would leave the
                            // belt or the board. The commit callback then clears that cell.
                            moveBlockList.Add(null);

                            float tempW = w + beltInfo.x;
                            float tempH = h + beltInfo.y;
                            if (tempW >= 0 && tempW < StaticValues._tileChildCount &&
                            tempH >= 0 && tempH < StaticValues._blockLineCount)
                            {
                                // The same leave-the-belt test as for blocks, applied to the empty
                                // cell, with (w, h) used in place of a block position.
                                if (!StaticValues.IsTileAllBelt(StaticValues._tiles[(int)tempH][(int)tempW]._tileType) || (StaticValues.IsTileAllBelt(StaticValues._tiles[(int)tempH][(int)tempW]._tileType) && (!StaticValues.CompareTileBelt(StaticValues._tiles[h][w]._tileType, StaticValues._tiles[(int)tempH][(int)tempW]._tileType) && !StaticValues.IsTileCrossBelt(StaticValues._tiles[(int)tempH][(int)tempW]._tileType))))
                                {
                                    Vector2 destPos = FindStartBelt(new Vector2(w, h));
                                    tempW = destPos.x;
                                    tempH = destPos.y;
                                }
                            }
                            else
                            {
                                Vector2 destPos = FindStartBelt(new Vector2(w, h));
                                tempW = destPos.x;
                                tempH = destPos.y;
                            }
                            movePosList.Add(new Vector3(tempW, tempH));
                        }
                    }
                }
            }
        }

        // Every timed step from here on is appended to this one sequence in order. The sequence is
        // kept in _seqList while it runs and is removed from it when it completes.
        Sequence seq = DOTween.Sequence();
        _seqList.Add(seq);
        // Waits 0 s, or 0.4 s when a lava, cloud or poison spread happened, so the new obstacle
        // can appear before anything moves.
        seq.AppendInterval(scaleDelay);

        if (isCheckBelt)
        {
            // Waits for the belt tweens, which run for _beltSpeed after _endDelay, before any cell
            // is rewritten. Writing earlier would put blocks into cells they have not yet reached.
            seq.AppendInterval(_beltSpeed + _endDelay);
            seq.AppendCallback(() =>
            {
                // All belt cells are emptied first and then filled from the recorded moves, so a
                // cell that nothing moved into stays empty.
                for (int i = 0; i < beltTilePos.Count; i++)
                {
                    StaticValues._tiles[(int)beltTilePos[i].y][(int)beltTilePos[i].x]._isEmpty = true;
                    StaticValues._tiles[(int)beltTilePos[i].y][(int)beltTilePos[i].x]._block = null;
                }

                // Writes each moved block, or its pooled copy, into _arrayBlocks and into the tile
                // at its recorded destination.
                for (int i = 0; i < moveBlockList.Count; i++)
                {
                    if (moveBlockList[i])
                    {
                        Vector3 tempPos = movePosList[i];
                        _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = null;
                        _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = moveBlockList[i];
                        StaticValues._tiles[(int)tempPos.y][(int)tempPos.x]._isEmpty = false;
                        StaticValues._tiles[(int)tempPos.y][(int)tempPos.x]._block = _arrayBlocks[(int)tempPos.y][(int)tempPos.x];
                    }
                }

                // Empty gaps are applied after the blocks and clear their destination cells. The
                // bounds test keeps a destination outside the board from being used as an index.
                for (int i = 0; i < moveBlockList.Count; i++)
                {
                    if (!moveBlockList[i])
                    {
                        Vector3 tempPos = movePosList[i];
                        if (tempPos.x >= 0 && tempPos.x < StaticValues._tileChildCount && tempPos.y >= 0 && tempPos.y < StaticValues._blockLineCount)
                        {
                            _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = null;
                            StaticValues._tiles[(int)tempPos.y][(int)tempPos.x]._isEmpty = true;
                            StaticValues._tiles[(int)tempPos.y][(int)tempPos.x]._block = null;
                        }
                    }
                }

                lavaBlockList.Clear();
                cloudBlockList.Clear();
                poisonBlockList.Clear();
                moveBlockList.Clear();
            });
            // A short pause after the belt commit before the next step.
            seq.AppendInterval(0.1f);
        }

        if (!_isLastCheckBlocks)
        {
            // The candidates for each hurricane are gathered now, while the sequence is being
            // built, but the swaps run later in a callback that re-checks the chosen cell.
            if (hurricaneBlockList.Count > 0)
            {
                seq.AppendCallback(() =>
                {
                });

                bool isHurricane = false;

                // Parallel to hurricaneBlockList: entry i lists the neighbour cells that hurricane
                // i may swap with, possibly none.
                List<List<Vector2>> movePos = new List<List<Vector2>>();
                for (int i = 0; i < hurricaneBlockList.Count; i++)
                {
                    Vector2 tempHurricanePos = hurricaneBlockList[i].transform.position;
                    List<Vector2> tempPoints = new List<Vector2>();
                    for (int j = 0; j < 4; j++)
                    {
                        // A neighbour qualifies when it lies inside the board, its tile is visible
                        // and is not Warp2, a web or any belt, and it holds a block that is not
                        // fixed. _checkPos supplies the four offsets.
                        if (((int)tempHurricanePos.y + (int)_checkPos[j].y >= 0 && (int)tempHurricanePos.y + (int)_checkPos[j].y < StaticValues._blockLineCount) && ((int)tempHurricanePos.x + (int)_checkPos[j].x >= 0 && (int)tempHurricanePos.x + (int)_checkPos[j].x < StaticValues._tileChildCount) && StaticValues._tiles[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x]._isVisible && StaticValues._tiles[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x]._tileType != TileType.Warp2 && StaticValues._tiles[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x]._tileType != TileType.Web && !StaticValues.IsTileAllBelt(StaticValues._tiles[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x]._tileType) && _arrayBlocks[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x] && !_arrayBlocks[(int)tempHurricanePos.y + (int)_checkPos[j].y][(int)tempHurricanePos.x + (int)_checkPos[j].x]._isFixed)
                        {
                            isHurricane = true;

                            // A cell already listed for an earlier hurricane is not offered again,
                            // so two hurricanes never share a candidate cell. Vector2.Equals
                            // compares exactly, which works here because every coordinate is a
                            // whole number.
                            bool isDuplicated = false;
                            for (int k = 0; k < movePos.Count; k++)
                            {
                                for (int k1 = 0; k1 < movePos[k].Count; k1++)
                                {
                                    if (movePos[k][k1].Equals(tempHurricanePos + _checkPos[j]))
                                    {
                                        isDuplicated = true;
                                        break;
                                    }
                                }

                                if (isDuplicated)
                                {
                                    break;
                                }
                            }

                            if (!isDuplicated)
                            {
                                tempPoints.Add(tempHurricanePos + _checkPos[j]);
                            }
                        }
                    }

                    // The list is added even when empty, so movePos stays index-aligned with
                    // hurricaneBlockList.
                    movePos.Add(tempPoints);
                }

                // isHurricane is set as soon as any neighbour qualifies, even if the duplicate
                // check then dropped it. The swap step is then queued, and hurricanes with empty
                // lists are skipped inside it.
                if (isHurricane)
                {
                    float checkingDuration = 0.1f;
                    seq.AppendInterval(checkingDuration);

                    float movingDuration = 0.4f;
                    seq.AppendCallback(() =>
                    {
                        for (int i = 0; i < hurricaneBlockList.Count; i++)
                        {
                            if (movePos[i].Count > 0)
                            {
                                // Picks one candidate at random. Range over ints excludes its
                                // upper bound, so every index in the list can be chosen.
                                int destIndex = UnityEngine.Random.Range(0, movePos[i].Count);
                                Vector2 tempPos = hurricaneBlockList[i].transform.position;
                                Vector2 destPos = movePos[i][destIndex];
                                // Checked again at swap time because the grid may have changed
                                // since the candidates were collected. The block at the
                                // destination must still exist and must not be fixed.
                                if (((int)destPos.y >= 0 && (int)destPos.y < StaticValues._blockLineCount) && ((int)destPos.x >= 0 && (int)destPos.x < StaticValues._tileChildCount) && StaticValues._tiles[(int)destPos.y][(int)destPos.x]._isVisible && _arrayBlocks[(int)destPos.y][(int)destPos.x] && !_arrayBlocks[(int)destPos.y][(int)destPos.x]._isFixed)
                                {
                                    BlockCover tempBlock = _arrayBlocks[(int)tempPos.y][(int)tempPos.x];

                                    BlockCover destBlock = _arrayBlocks[(int)destPos.y][(int)destPos.x];

                                    // Both blocks tween to each other's positions over 0.4 s. The
                                    // two _arrayBlocks entries are swapped only when the
                                    // destination block's tween completes, and StaticValues._tiles
                                    // is not touched here.
                                    tempBlock.transform.DOMove(destBlock.transform.position, movingDuration).SetEase(Ease.Linear);
                                    destBlock.transform.DOMove(tempBlock.transform.position, movingDuration).SetEase(Ease.Linear).OnComplete(() =>
                                    {
                                        BlockCover tmpBlock = _arrayBlocks[(int)tempPos.y][(int)tempPos.x];
                                        _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = _arrayBlocks[(int)destPos.y][(int)destPos.x];
                                        _arrayBlocks[(int)destPos.y][(int)destPos.x] = tmpBlock;
                                    });
                                }
                            }
                        }

                        hurricaneBlockList.Clear();
                    });
                    // Waits the 0.4 s move plus 0.1 s, so the swaps have finished before the
                    // bubble step starts.
                    seq.AppendInterval(movingDuration + 0.1f);
                }
            }
        }

        if (!_isLastCheckBlocks)
        {
            // Each bubble block rises one row by trading places with the block directly above it.
            // As with hurricanes, the test that decides whether to queue the step runs now, and
            // the swap re-checks the cell when it runs.
            if (bubbleBlockList.Count > 0)
            {
                seq.AppendCallback(() =>
                {
                });

                bool isBubble = false;

                for (int i = 0; i < bubbleBlockList.Count; i++)
                {
                    Vector3 tempBubblePos = bubbleBlockList[i].transform.position;
                    // The row above must exist, its tile must be visible and not a web, and it
                    // must hold a block that is not fixed. The bubble's own column is used
                    // unchanged.
                    if ((tempBubblePos.y + 1 < StaticValues._blockLineCount) && StaticValues._tiles[(int)tempBubblePos.y + 1][(int)tempBubblePos.x]._isVisible && StaticValues._tiles[(int)tempBubblePos.y + 1][(int)tempBubblePos.x]._tileType != TileType.Web && _arrayBlocks[(int)tempBubblePos.y + 1][(int)tempBubblePos.x] && !_arrayBlocks[(int)tempBubblePos.y + 1][(int)tempBubblePos.x]._isFixed)
                    {
                        isBubble = true;
                    }
                }

                if (isBubble)
                {
                    float checkingDuration = 0.1f;
                    seq.AppendInterval(checkingDuration);

                    float movingDuration = 0.4f;
                    seq.AppendCallback(() =>
                    {
                        for (int i = 0; i < bubbleBlockList.Count; i++)
                        {
                            Vector3 tempPos = bubbleBlockList[i].transform.position;
                            // At swap time the block above must also not be a bubble, so two
                            // stacked bubbles do not trade places.
                            if (tempPos.y + 1 < StaticValues._blockLineCount && StaticValues._tiles[(int)tempPos.y + 1][(int)tempPos.x]._isVisible && _arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x] && !_arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x]._isFixed && !StaticValues.IsBubbleObstacle1(_arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x]._block._blockType))
                            {
                                BlockCover tempBlock = _arrayBlocks[(int)tempPos.y][(int)tempPos.x];

                                BlockCover destBlock = _arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x];

                                // Only Y is tweened because the two blocks share a column. The
                                // grid entries are swapped when the upper block's tween completes.
                                tempBlock.transform.DOMoveY(destBlock.transform.position.y, movingDuration).SetEase(Ease.Linear);
                                destBlock.transform.DOMoveY(tempBlock.transform.position.y, movingDuration).SetEase(Ease.Linear).OnComplete(() =>
                                {
                                    BlockCover tmpBlock = _arrayBlocks[(int)tempPos.y][(int)tempPos.x];
                                    _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = _arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x];
                                    _arrayBlocks[(int)tempPos.y + 1][(int)tempPos.x] = tmpBlock;
                                });
                            }
                        }

                        bubbleBlockList.Clear();
                    });
                    seq.AppendInterval(movingDuration + 0.1f);
                }
            }
        }

        if (!_isLastCheckBlocks)
        {
            if (whiteHoleBlockList.Count > 0)
            {
                // Length in seconds of each white-hole jump. The wait after the jump callback, the
                // tile light timing and the scale tweens are all derived from it.
                float duration = 1.0f;
                seq.AppendInterval(0.2f);
                seq.AppendCallback(() =>
                {
                    // The lists are rebuilt inside the callback because the belt, hurricane and
                    // bubble steps may have changed which blocks stand on white-hole tiles since
                    // the first scan.
                    whiteHoleBlockList.Clear();
                    whiteHoleBlockPos.Clear();

                    for (int h = 0; h < StaticValues._tiles.Length; h++)
                    {
                        for (int w = 0; w < StaticValues._tiles[h].Length; w++)
                        {
                            if (_arrayBlocks[h][w] && StaticValues._tiles[h][w]._tileType == TileType.WhiteHole)
                            {
                                whiteHoleBlockList.Add(_arrayBlocks[h][w]);
                                whiteHoleBlockPos.Add(_arrayBlocks[h][w]._transform.position);
                            }
                        }
                    }

                    // Shuffling the positions sends each block to a random white-hole tile from
                    // the same set. A block may be sent back to its own tile.
                    whiteHoleBlockPos = StaticValues.ShuffleList(whiteHoleBlockPos);

                    for (int i = 0; i < whiteHoleBlockList.Count; i++)
                    {
                        // The destination tile's light lasts 1.5 s, half a second longer than the
                        // jump.
                        StaticValues._tiles[(int)whiteHoleBlockPos[i].y][(int)whiteHoleBlockPos[i].x].SetLightWingTile(duration + 0.5f);

                        BlockCover tempBlock = whiteHoleBlockList[i];
                        // Wings are shown for the flight. Scale rises to 1.2 over the first half
                        // of the jump and drops to 0.95 over the second half, while DOJump makes
                        // one arc of height 1 to the target cell.
                        whiteHoleBlockList[i]._block.SetWings(true);
                        whiteHoleBlockList[i]._transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), duration / 2.0f).SetEase(Ease.Linear);
                        whiteHoleBlockList[i]._transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), duration / 2.0f).SetEase(Ease.Linear).SetDelay(duration / 2.0f);
                        whiteHoleBlockList[i]._transform.DOJump(new Vector3(whiteHoleBlockPos[i].x, whiteHoleBlockPos[i].y), 1.0f, 1, duration).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            // The block is checked again before each follow-up tween because it
                            // may have been destroyed during the flight. After landing it settles
                            // at 0.95 scale over 0.2 s and its wings are hidden.
                            if (tempBlock && tempBlock._block)
                            {
                                tempBlock._transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.2f).OnComplete(() =>
                                {
                                    if (tempBlock && tempBlock._block)
                                    {
                                        tempBlock._block.SetWings(false);
                                    }
                                });
                            }
                        });
                    }
                });
                // Waits 1.1 s, just past the 1 s jump, so every block has landed before its new
                // position is written back as its grid cell.
                seq.AppendInterval(duration + 0.1f);
                seq.AppendCallback(() =>
                {
                    for (int i = 0; i < whiteHoleBlockList.Count; i++)
                    {
                        // Each block's landed world position is its new cell. StaticValues._tiles
                        // is not updated here; the judging step copies _arrayBlocks into it.
                        Vector3 tempPos = whiteHoleBlockList[i]._transform.position;
                        _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = null;
                        _arrayBlocks[(int)tempPos.y][(int)tempPos.x] = whiteHoleBlockList[i];
                    }
                    whiteHoleBlockList.Clear();
                });
                // A short pause after the white-hole commit before the final callback.
                seq.AppendInterval(0.2f);
            }
        }

        // Setting the flag first means any LastCheck re-entered through MoveBlocks or the shuffle
        // skips the hazard, belt and special-tile steps.
        seq.AppendCallback(() =>
        {
            _isLastCheckBlocks = true;

            // If Remove_N_move returns false, nothing more was removed. The board then gets one
            // MoveBlocks pass, guarded by _isLastMoved, before the turn is judged.
            if (!Remove_N_move())
            {
                if (!_isLastMoved)
                {
                    _isLastMoved = true;
                    MoveBlocks();
                }
                else
                {
                    // Judging starts by copying every _arrayBlocks cell into StaticValues._tiles.
                    // This is where belt, hurricane, bubble and white-hole moves become part of
                    // the tile data.
                    for (int i = 0; i < StaticValues._blockLineCount; i++)
                    {
                        for (int j = 0; j < StaticValues._tileChildCount; j++)
                        {
                            StaticValues._tiles[i][j]._block = _arrayBlocks[i][j];

                            // A web tile with a positive _webCount knots the block on it, unless
                            // the web was broken this turn. A broken web has its flag cleared here
                            // instead, so it knots again from the next turn.
                            if (StaticValues._tiles[i][j]._tileType == TileType.Web && StaticValues._tiles[i][j]._webCount > 0)
                            {
                                if (!StaticValues._tiles[i][j]._isBrokenWeb)
                                {
                                    if (StaticValues._tiles[i][j]._block && StaticValues._tiles[i][j]._block._block._helperType != HelperType.ColorBomb)
                                    {
                                        // scaleDelay is the local captured by this callback. The
                                        // sequence already took its value when the interval was
                                        // appended, so this only sets the delay given to
                                        // OnMakeWeb.
                                        scaleDelay = 0.0f;
                                        StaticValues._tiles[i][j].OnMakeWeb(scaleDelay);

                                        // Color bombs are never knotted. Other blocks become fixed
                                        // and knotted, unless the tile reports the web as movable,
                                        // in which case both flags are cleared again and the block
                                        // takes the current _brokenScore.
                                        StaticValues._tiles[i][j]._block._isFixed = true;
                                        StaticValues._tiles[i][j]._block._isKnotWeb = true;

                                        if (StaticValues._tiles[i][j].IsMovableWeb())
                                        {
                                            StaticValues._tiles[i][j]._block._isFixed = false;
                                            StaticValues._tiles[i][j]._block._isKnotWeb = false;

                                            StaticValues._tiles[i][j]._block._brokenScore = StaticValues._brokenScore;
                                        }
                                    }
                                }
                                else
                                {
                                    StaticValues._tiles[i][j]._isBrokenWeb = false;
                                }
                            }
                        }
                    }

                    if (StaticValues.CheckConditionSuccess())
                    {
                        // The gap in seconds between successive bonus conversions, so each one
                        // starts shortly after the previous one.
                        float fadingDuration = 0.2f;

                        // Holds the bonus phase. Unlike seq it is not added to _seqList.
                        Sequence lastSeq = DOTween.Sequence();

                        // Helpers already on the board (line, bomb and color bomb) are marked
                        // _isLastPang. This keeps them out of the random picks below and lets the
                        // final trigger set them off.
                        for (int i = 0; i < StaticValues._blockLineCount; i++)
                        {
                            for (int j = 0; j < StaticValues._tileChildCount; j++)
                            {
                                if (!StaticValues._tiles[i][j]._isVisible || !StaticValues._tiles[i][j]._block)
                                {
                                    continue;
                                }

                                if (StaticValues._tiles[i][j]._block._block._helperType == HelperType.Width1Line ||
                                StaticValues._tiles[i][j]._block._block._helperType == HelperType.Height1Line ||
                                StaticValues._tiles[i][j]._block._block._helperType == HelperType.Bomb ||
                                StaticValues._tiles[i][j]._block._block._helperType == HelperType.ColorBomb)
                                {
                                    StaticValues._tiles[i][j]._block._isLastPang = true;
                                }
                            }
                        }

                        // The bonus panel is shown once per clear and only in play mode. When a
                        // combo label is still present, a 1 s wait comes first, and the panel's 3
                        // s wait always follows before any conversion.
                        if (!_isMapEditor)
                        {
                            if (!GameUIObjects.Instance._panelBonusTime.activeSelf)
                            {
                                if (GameUIObjects.Instance._comboTextParent.childCount > 0)
                                {
                                    lastSeq.AppendInterval(1.0f);
                                }

                                lastSeq.AppendCallback(() =>
                                {
                                    GameUIObjects.Instance._panelBonusTime.SetActive(true);
                                    GameUIObjects.Instance._particleBonus.SetActive(true);
                                    GameUIObjects.Instance._characterGameSuccess.GetComponent<Animator>().Play("Mission_Success");
                                    SoundResource.Instance.PlayBonusTime(0.2f);
                                });
                                lastSeq.AppendInterval(3.0f);
                            }
                        }

                        // Counts the plain blocks that can still become helpers. blockCount caps
                        // the number of random picks below.
                        int blockCount = 0;
                        for (int i = 0; i < StaticValues._blockLineCount; i++)
                        {
                            for (int j = 0; j < StaticValues._tileChildCount; j++)
                            {
                                if (!StaticValues._tiles[i][j]._isVisible || !StaticValues._tiles[i][j]._block)
                                {
                                    continue;
                                }

                                if (StaticValues.IsBlock(StaticValues._tiles[i][j]._block._block._blockType) && !StaticValues._tiles[i][j]._block._isLastPang)
                                {
                                    blockCount++;
                                }

                                // While moves remain, every existing helper except a color bomb
                                // gets _delayCount 1.
                                if (StaticValues._turnCountLimit > 0 && StaticValues._tiles[i][j]._block._block._isHelper && StaticValues._tiles[i][j]._block._block._helperType != HelperType.ColorBomb)
                                {
                                    StaticValues._tiles[i][j]._block._delayCount = 1;
                                }
                            }
                        }

                        // Chooses up to the smaller of the moves left and blockCount distinct
                        // cells. For example, 5 moves with 3 eligible blocks gives 3 picks, and 2
                        // moves with 10 eligible blocks gives 2. Cells are drawn at random over
                        // the whole board and redrawn when already picked or not eligible. The
                        // loop always ends because it only draws while an eligible unpicked cell
                        // remains.
                        List<Vector2> randomBlockNumbers = new List<Vector2>();
                        for (int i = 0; i < StaticValues._turnCountLimit && randomBlockNumbers.Count < blockCount; i++)
                        {
                            bool isContinued = true;
                            while (isContinued)
                            {
                                int randW = UnityEngine.Random.Range(0, StaticValues._tileChildCount);
                                int randH = UnityEngine.Random.Range(0, StaticValues._blockLineCount);

                                // A cell counts as already picked only when both its column and
                                // its row match an earlier pick.
                                bool isAdded = false;
                                for (int j = 0; j < randomBlockNumbers.Count; j++)
                                {
                                    Vector2 posW = randomBlockNumbers[j];
                                    if (posW.x == randW)
                                    {
                                        Vector2 posH = randomBlockNumbers[j];
                                        if (posH.y == randH)
                                        {
                                            isAdded = true;
                                        }
                                    }
                                }

                                if (isAdded)
                                {
                                    continue;
                                }

                                if (!StaticValues._tiles[randH][randW]._isVisible || !StaticValues._tiles[randH][randW]._block)
                                {
                                    continue;
                                }

                                // The same eligibility test as the count above: a visible tile
                                // holding a plain block not yet marked _isLastPang.
                                if (StaticValues.IsBlock(StaticValues._tiles[randH][randW]._block._block._blockType) && !StaticValues._tiles[randH][randW]._block._isLastPang)
                                {
                                    isContinued = false;
                                    randomBlockNumbers.Add(new Vector2(randW, randH));
                                }
                            }

                            if (randomBlockNumbers.Count >= blockCount)
                            {
                                break;
                            }
                        }

                        // The nested loops act only as a counter here. Each pass uses
                        // randomBlockNumbers[lastCounter], not i and j, and both loops break once
                        // every picked cell has been handled.
                        int lastCounter = 0;

                        // Set before the bonus conversions are queued. It is cleared only in the
                        // result callbacks that follow Remove_N_move.
                        _isLastPang = true;
                        if (randomBlockNumbers.Count > 0)
                        {
                            for (int i = 0; i < StaticValues._blockLineCount; i++)
                            {
                                for (int j = 0; j < StaticValues._tileChildCount; j++)
                                {
                                    // randH and randW are declared inside the loop, so each queued
                                    // callback captures its own cell.
                                    int randH = (int)randomBlockNumbers[lastCounter].y;
                                    int randW = (int)randomBlockNumbers[lastCounter].x;

                                    if (StaticValues._tiles[randH][randW]._block)
                                    {
                                        StaticValues._tiles[randH][randW]._block._isLastPang = true;
                                    }

                                    // leftMove holds the move count before it is zeroed further
                                    // down, and tmp is this pick's 1-based number. The move text
                                    // therefore counts down: with 5 moves, the third star shows 5
                                    // - 3 = 2.
                                    int leftMove = StaticValues._turnCountLimit;
                                    if (!_isMapEditor)
                                    {
                                        int tmp = lastCounter + 1;
                                        lastSeq.AppendCallback(() =>
                                        {
                                            // A star is spawned under _lastParticles at three
                                            // times normal scale and flies for 0.5 s to the world
                                            // point (randW, randH), which is the chosen cell's
                                            // position.
                                            GameObject lastStar = Instantiate(GameUIObjects.Instance._lastStarImage, new Vector3(0, 0), Quaternion.identity);
                                            lastStar.transform.SetParent(GameUIObjects.Instance._lastParticles);
                                            lastStar.transform.localPosition = new Vector3(0, 0);
                                            lastStar.transform.localScale = new Vector3(3.0f, 3.0f);
                                            Vector3[] path = new Vector3[] { new Vector3(lastStar.transform.position.x, lastStar.transform.position.y), new Vector3(randW, randH) };
                                            lastStar.transform.DOPath(path, 0.5f, PathType.CatmullRom, PathMode.Ignore, 10).SetEase(Ease.Linear).OnComplete(() =>
                                            {
                                                // Range(0, 100) returns 0 to 99, so 51 to 99 (49 of
                                                // 100 values) make a horizontal line helper and 0 to
                                                // 50 (51 of 100) make a vertical one.
                                                if (UnityEngine.Random.Range(0, 100) > 50)
                                                {
                                                    // The cell is checked again on arrival because the
                                                    // block may be gone by then. The conversion adds
                                                    // _lastChangeScore to the score and refreshes the
                                                    // move and score texts.
                                                    if (StaticValues._tiles[randH][randW]._block)
                                                    {
                                                        StaticValues._tiles[randH][randW].ShowScore(StaticValues._tiles[randH][randW]._block._blockNumber, StaticValues._lastChangeScore);
                                                        StaticValues._tiles[randH][randW]._block._block.OnChangeBlock(HelperType.Width1Line, true);
                                                        StaticValues._tiles[randH][randW]._block._delayCount = 1;

                                                        StaticValues._currentScore += StaticValues._lastChangeScore;
                                                        GameUIEvent.Instance.OnSetMoveText(leftMove - tmp);
                                                        GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                                    }
                                                }
                                                else
                                                {
                                                    if (StaticValues._tiles[randH][randW]._block)
                                                    {
                                                        StaticValues._tiles[randH][randW].ShowScore(StaticValues._tiles[randH][randW]._block._blockNumber, StaticValues._lastChangeScore);
                                                        StaticValues._tiles[randH][randW]._block._block.OnChangeBlock(HelperType.Height1Line, true);
                                                        StaticValues._tiles[randH][randW]._block._delayCount = 1;

                                                        StaticValues._currentScore += StaticValues._lastChangeScore;
                                                        GameUIEvent.Instance.OnSetMoveText(leftMove - tmp);
                                                        GameUIEvent.Instance.OnSetScoreText(StaticValues._currentScore);
                                                    }
                                                }
                                            });

                                            // The star starts fading at 0.4 s, just before its 0.5
                                            // s path ends, and is destroyed once the fade finishes
                                            // at 0.9 s.
                                            lastStar.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.5f).SetDelay(0.4f).OnComplete(() =>
                                            {
                                                DestroyImmediate(lastStar);
                                            });
                                        });
                                        // The next star launches 0.2 s later, so several stars can
                                        // be in flight at once.
                                        lastSeq.AppendInterval(fadingDuration);
                                    }
                                    else
                                    {
                                        // In the map editor no star is shown and the direction is
                                        // chosen now rather than on arrival. The conversion and
                                        // score change are the same, but no UI text is updated.
                                        if (UnityEngine.Random.Range(0, 100) > 50)
                                        {
                                            lastSeq.AppendCallback(() =>
                                            {
                                                if (StaticValues._tiles[randH][randW]._block)
                                                {
                                                    StaticValues._tiles[randH][randW].ShowScore(StaticValues._tiles[randH][randW]._block._blockNumber, StaticValues._lastChangeScore);
                                                    StaticValues._tiles[randH][randW]._block._block.OnChangeBlock(HelperType.Width1Line, true);
                                                    StaticValues._tiles[randH][randW]._block._delayCount = 1;

                                                    StaticValues._currentScore += StaticValues._lastChangeScore;
                                                }
                                            });

                                            lastSeq.AppendInterval(fadingDuration);
                                        }
                                        else
                                        {
                                            lastSeq.AppendCallback(() =>
                                            {
                                                if (StaticValues._tiles[randH][randW]._block)
                                                {
                                                    StaticValues._tiles[randH][randW].ShowScore(StaticValues._tiles[randH][randW]._block._blockNumber, StaticValues._lastChangeScore);
                                                    StaticValues._tiles[randH][randW]._block._block.OnChangeBlock(HelperType.Height1Line, true);
                                                    StaticValues._tiles[randH][randW]._block._delayCount = 1;

                                                    StaticValues._currentScore += StaticValues._lastChangeScore;
                                                }
                                            });

                                            lastSeq.AppendInterval(fadingDuration);
                                        }
                                    }

                                    lastCounter++;

                                    if (lastCounter >= randomBlockNumbers.Count)
                                    {
                                        break;
                                    }
                                }

                                if (lastCounter >= randomBlockNumbers.Count)
                                {
                                    break;
                                }
                            }
                        }

                        // With moves left, time speeds up to 1.2 only after the 0.6 s wait that
                        // follows the last star. With no moves, it speeds up at once. The
                        // DelayedCall steps later use SetUpdate(true), so their 0.3 s waits ignore
                        // this scale.
                        if (StaticValues._turnCountLimit > 0)
                        {
                            lastSeq.AppendInterval(0.6f);
                            lastSeq.AppendCallback(() =>
                            {
                                Time.timeScale = 1.2f;
                            });
                        }
                        else
                        {
                            Time.timeScale = 1.2f;
                        }

                        // Zeroed after leftMove has captured the count. With no moves left, any
                        // later LastCheck on this board skips the shuffle.
                        StaticValues._turnCountLimit = 0;

                        // Only the first visible tile holding a block marked _isLastPang, in row
                        // order, is flagged as matched in both directions. The flags are set at
                        // the end of lastSeq, just before its completion callback calls
                        // Remove_N_move.
                        for (int i = 0; i < StaticValues._blockLineCount; i++)
                        {
                            bool isStop = false;
                            for (int j = 0; j < StaticValues._tileChildCount; j++)
                            {
                                if (!StaticValues._tiles[i][j]._isVisible)
                                {
                                    continue;
                                }

                                if (StaticValues._tiles[i][j]._block && StaticValues._tiles[i][j]._block._isLastPang)
                                {
                                    int tempH = i;
                                    int tempW = j;
                                    lastSeq.AppendCallback(() =>
                                    {
                                        StaticValues._tiles[tempH][tempW]._block._isCheckWMatched = true;
                                        StaticValues._tiles[tempH][tempW]._block._isCheckHMatched = true;

                                    });
                                    isStop = true;
                                    break;
                                }
                            }
                            if (isStop)
                            {
                                break;
                            }
                        }

                        // Runs when the bonus sequence ends. While Remove_N_move still reports
                        // removals, nothing more is done here; once it reports none, the result is
                        // shown.
                        lastSeq.OnComplete(() =>
                        {
                            if (!Remove_N_move())
                            {
                                // The map editor shows a completion popup and resets _playCount,
                                // with time restored to normal speed first.
                                if (_isMapEditor && _popupController)
                                {
                                    Time.timeScale = 1.0f;
                                    _isLastPang = false;
                                    StaticValues._playCount = 0;
                                    DOVirtual.DelayedCall(0.3f, () =>
                                    {
                                        _popupController._text.text = "Mission Completed!";
                                        _popupController.gameObject.SetActive(true);
                                    }).SetUpdate(true);
                                }
                                else if (!_isMapEditor)
                                {
                                    GameUIObjects.Instance._panelBonusTime.SetActive(false);
                                    // Star thresholds are checked from the highest down:
                                    // _makeScore3 gives 3, _makeScore2 gives 2, _makeScore gives
                                    // 1, and a lower score saves nothing. Stage records are
                                    // 1-based, so stage n lives at index n - 1.
                                    if (StaticValues._currentScore >= StaticValues._makeScore3)
                                    {
                                        if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                        {
                                            if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                            {
                                                StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                            }

                                            // _beforeStar keeps the stored count before it is
                                            // changed. A 3-star result always overwrites the
                                            // record.
                                            StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                            StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 3;
                                            StaticValues._currentStar = 3;
                                        }
                                        else
                                        {
                                            // No record exists yet, so one is appended. It lands
                                            // at index _stages.Count, which is n - 1 only when the
                                            // list is exactly one short of stage n.
                                            StageClearData newStageData = new StageClearData();
                                            newStageData.bestScore = StaticValues._currentScore;
                                            StaticValues._currentStar = 3;
                                            newStageData.getStars = 3;
                                            _isFirstStage = true;

                                            StaticValues._stages.Add(newStageData);
                                        }
                                    }
                                    else if (StaticValues._currentScore >= StaticValues._makeScore2)
                                    {
                                        if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                        {
                                            if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                            {
                                                StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                            }

                                            StaticValues._currentStar = 2;

                                            StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                            // A lower result never lowers the stored rating. If
                                            // the record holds 3 and this run earns 2,
                                            // _currentStar is 2 but the record keeps 3.
                                            if (StaticValues._stages[StaticValues._selectedStageNum - 1].getStars <= 2)
                                            {
                                                StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 2;
                                            }
                                        }
                                        else
                                        {
                                            StageClearData newStageData = new StageClearData();
                                            newStageData.bestScore = StaticValues._currentScore;
                                            StaticValues._currentStar = 2;
                                            newStageData.getStars = 2;
                                            _isFirstStage = true;

                                            StaticValues._stages.Add(newStageData);
                                        }
                                    }
                                    else if (StaticValues._currentScore >= StaticValues._makeScore)
                                    {
                                        if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                        {
                                            if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                            {
                                                StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                            }

                                            StaticValues._currentStar = 1;

                                            StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                            if (StaticValues._stages[StaticValues._selectedStageNum - 1].getStars <= 1)
                                            {
                                                StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 1;
                                            }
                                        }
                                        else
                                        {
                                            StageClearData newStageData = new StageClearData();
                                            newStageData.bestScore = StaticValues._currentScore;
                                            StaticValues._currentStar = 1;
                                            newStageData.getStars = 1;
                                            _isFirstStage = true;

                                            StaticValues._stages.Add(newStageData);
                                        }
                                    }

                                    // Time is restored before the result panel appears after an
                                    // unscaled 0.3 s delay, and _isLastPang is cleared at that
                                    // moment.
                                    Time.timeScale = 1.0f;
                                    DOVirtual.DelayedCall(0.3f, () =>
                                    {
                                        _isLastPang = false;
                                        GameUIEvent.Instance.OnShowPanelRankChange();
                                    }).SetUpdate(true);
                                }
                            }
                        });

                        // These run as soon as lastSeq has been built, not when it ends. The
                        // selected item is cleared and _isRunning is switched off while the bonus
                        // phase plays.
                        if (!_isMapEditor)
                        {
                            StaticValues._selectedItemNum = BlockType.None;
                        }
                        StaticValues._isRunning = false;
                    }
                    else
                    {
                        // The goal is not met and no moves remain, so the turn ends the game here.
                        if (StaticValues._turnCountLimit <= 0)
                        {
                            if (!_isMapEditor)
                            {
                                StaticValues._selectedItemNum = BlockType.None;
                            }
                            StaticValues._isRunning = false;

                            // When this check succeeds, existing helpers are set off and the
                            // result is saved as in the branch above, without the bonus panel or
                            // random conversions. LastCheck then returns.
                            if (StaticValues.CheckConditionSuccess())
                            {
                                Sequence lastSeq = DOTween.Sequence();

                                for (int i = 0; i < StaticValues._blockLineCount; i++)
                                {
                                    for (int j = 0; j < StaticValues._tileChildCount; j++)
                                    {
                                        if (!StaticValues._tiles[i][j]._isVisible)
                                        {
                                            continue;
                                        }

                                        // Existing helpers are marked _isLastPang so the final
                                        // trigger sets them off.
                                        if (StaticValues._tiles[i][j]._block._block._helperType == HelperType.Width1Line ||
                                        StaticValues._tiles[i][j]._block._block._helperType == HelperType.Height1Line||
                                        StaticValues._tiles[i][j]._block._block._helperType == HelperType.Bomb ||
                                        StaticValues._tiles[i][j]._block._block._helperType == HelperType.ColorBomb)
                                        {
                                            StaticValues._tiles[i][j]._block._isLastPang = true;
                                        }
                                    }
                                }

                                // As above, only the first marked block in row order is flagged as
                                // matched.
                                for (int i = 0; i < StaticValues._blockLineCount; i++)
                                {
                                    bool isStop = false;
                                    for (int j = 0; j < StaticValues._tileChildCount; j++)
                                    {
                                        if (!StaticValues._tiles[i][j]._isVisible)
                                        {
                                            continue;
                                        }

                                        if (StaticValues._tiles[i][j]._block._isLastPang)
                                        {
                                            int tempH = i;
                                            int tempW = j;
                                            lastSeq.AppendCallback(() =>
                                            {
                                                StaticValues._tiles[tempH][tempW]._block._isCheckWMatched = true;
                                                StaticValues._tiles[tempH][tempW]._block._isCheckHMatched = true;

                                            });
                                            isStop = true;
                                            break;
                                        }
                                    }
                                    if (isStop)
                                    {
                                        break;
                                    }
                                }

                                lastSeq.OnComplete(() =>
                                {
                                    if (!Remove_N_move())
                                    {
                                        if (_isMapEditor && _popupController)
                                        {
                                            Time.timeScale = 1.0f;
                                            _isLastPang = false;
                                            DOVirtual.DelayedCall(0.3f, () =>
                                            {
                                                StaticValues._playCount = 0;
                                                _popupController._text.text = "Mission Completed!";
                                                _popupController.gameObject.SetActive(true);
                                            }).SetUpdate(true);
                                        }
                                        else if (!_isMapEditor)
                                        {
                                            GameUIObjects.Instance._panelBonusTime.SetActive(false);
                                            if (StaticValues._currentScore >= StaticValues._makeScore3)
                                            {
                                                if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                                {
                                                    if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                                    {
                                                        StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                                    }

                                                    StaticValues._currentStar = 3;

                                                    StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                                    StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 3;
                                                }
                                                else
                                                {
                                                    StageClearData newStageData = new StageClearData();
                                                    newStageData.bestScore = StaticValues._currentScore;
                                                    StaticValues._currentStar = 3;
                                                    newStageData.getStars = 3;
                                                    _isFirstStage = true;

                                                    StaticValues._stages.Add(newStageData);
                                                }
                                            }
                                            else if (StaticValues._currentScore >= StaticValues._makeScore2)
                                            {
                                                if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                                {
                                                    if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                                    {
                                                        StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                                    }

                                                    StaticValues._currentStar = 2;

                                                    StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                                    if (StaticValues._stages[StaticValues._selectedStageNum - 1].getStars <= 2)
                                                    {
                                                        StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 2;
                                                    }
                                                }
                                                else
                                                {
                                                    StageClearData newStageData = new StageClearData();
                                                    newStageData.bestScore = StaticValues._currentScore;
                                                    StaticValues._currentStar = 2;
                                                    newStageData.getStars = 2;
                                                    _isFirstStage = true;

                                                    StaticValues._stages.Add(newStageData);
                                                }
                                            }
                                            else if (StaticValues._currentScore >= StaticValues._makeScore)
                                            {
                                                if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                                                {
                                                    if (StaticValues._currentScore > StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore)
                                                    {
                                                        StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore = StaticValues._currentScore;
                                                    }

                                                    StaticValues._currentStar = 1;

                                                    StaticValues._beforeStar = StaticValues._stages[StaticValues._selectedStageNum - 1].getStars;
                                                    if (StaticValues._stages[StaticValues._selectedStageNum - 1].getStars <= 1)
                                                    {
                                                        StaticValues._stages[StaticValues._selectedStageNum - 1].getStars = 1;
                                                    }
                                                }
                                                else
                                                {
                                                    StageClearData newStageData = new StageClearData();
                                                    newStageData.bestScore = StaticValues._currentScore;
                                                    StaticValues._currentStar = 1;
                                                    newStageData.getStars = 1;
                                                    _isFirstStage = true;

                                                    StaticValues._stages.Add(newStageData);
                                                }
                                            }

                                            Time.timeScale = 1.0f;
                                            DOVirtual.DelayedCall(0.3f, () =>
                                            {
                                                _isLastPang = false;
                                                GameUIEvent.Instance.OnShowPanelRankChange();
                                            }).SetUpdate(true);
                                        }
                                    }
                                });
                                // Returning here skips the shuffle check below.
                                return;
                            }
                            else
                            {
                                // A failed clear shows "Game Over" in the editor and increments
                                // _playCount, or shows the game-over panel in play mode. In both
                                // cases this happens after an unscaled 0.3 s delay.
                                if (_isMapEditor && _popupController)
                                {
                                    Time.timeScale = 1.0f;
                                    DOVirtual.DelayedCall(0.3f, () =>
                                    {
                                        _popupController._text.text = "Game Over";
                                        _popupController.gameObject.SetActive(true);

                                        StaticValues._playCount++;
                                    }).SetUpdate(true);
                                }
                                else if (!_isMapEditor)
                                {
                                    Time.timeScale = 1.0f;
                                    DOVirtual.DelayedCall(0.3f, () =>
                                    {
                                        GameUIEvent.Instance.OnShowPanelGameOver();
                                    }).SetUpdate(true);
                                }
                            }
                        }

                        // The goal is still open and moves remain. If CheckShuffle returns true,
                        // LastCheck runs again after _shuffleSpeed. Otherwise _isReadyCheckEnd is
                        // set, as it also is when no moves remain.
                        if (!StaticValues.CheckConditionSuccess() && StaticValues._turnCountLimit > 0)
                        {
                            if (CheckShuffle())
                            {
                                // The shuffle wait is tracked in _seqList like the main sequence
                                // and removed from it when done.
                                Sequence shuffleSeq = DOTween.Sequence();
                                _seqList.Add(shuffleSeq);

                                shuffleSeq.AppendInterval(_shuffleSpeed);
                                shuffleSeq.AppendCallback(() =>
                                {
                                    // This later call sees _isLastCheckBlocks already set, so only
                                    // the final judging callback is queued.
                                    LastCheck(speed);
                                });
                                shuffleSeq.OnComplete(() =>
                                {
                                    _seqList.Remove(shuffleSeq);
                                });
                            }
                            else
                            {
                                StaticValues._isReadyCheckEnd = true;
                            }
                        }
                        else
                        {
                            StaticValues._isReadyCheckEnd = true;
                        }
                    }
                }
            }
        });
        // Each sequence removes itself from _seqList when it finishes, so the list holds only
        // sequences that are still running.
        seq.OnComplete(() =>
        {
            _seqList.Remove(seq);
        });
    }
}
