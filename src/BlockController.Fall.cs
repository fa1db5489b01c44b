/*
 * Runs the fall-and-refill phase of a block grid, kept in _arrayBlocks[row][column] and mirrored
 * in StaticValues._tiles. Rows run upward: a block at row r, column c sits at world position (c,
 * r), so one cell is one world unit. MoveAnimation makes one pass over the grid and changes both
 * grids before starting each DOTween move. While anything is moving it reschedules itself through
 * a sequence, so the fall runs as a chain of passes until the board is still; then it calls
 * Remove_N_move, and LastCheck when that returns false. MoveBlocks clears per-turn block flags and
 * starts the first pass, and every sequence created here stays in _seqList until it completes.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public partial class BlockController : MonoBehaviour
{
	/// <summary>
	/// Runs one pass of the fall. For each visible cell it tries a straight drop, a diagonal slide,
	/// a jump over invisible tiles, a warp and a goal exit; then it refills an empty column top and
	/// bounces a block that has stopped. Rows are visited bottom-up. A block that drops into row i
	/// - 1 is not visited again, and a cell freed low down can be filled from the row above within
	/// the same pass.
	/// </summary>
	public void MoveAnimation(float speed)
	{
		// Scale for every duration in this pass; it is 1, so for example 0.015f / lastMoveSpeed is
		// 0.015 s.
		float lastMoveSpeed = 1;
		// isMove means another pass must be scheduled; isShuffleMove means some block landed in
		// this pass.
		bool isMove = false;
		bool isShuffleMove = false;

		for (int i = 0; i < StaticValues._blockLineCount; i++)
		{
			for (int j = 0; j < StaticValues._tileChildCount; j++)
			{

				// Invisible cells are skipped completely, including the refill at a column top.
				if (StaticValues._tiles[i][j]._isVisible)
				{
					bool isNext = false;
					// Straight drop: a non-fixed block above its column's bottom row whose cell
					// below is visible and empty in both grids; a Warp1 tile here or a Warp2 tile
					// below rules it out.
					if (_arrayBlocks[i][j] != null && i > _bottomIndex[j] && !_arrayBlocks[i][j]._isFixed
						&& _arrayBlocks[i - 1][j] == null && StaticValues._tiles[i][j]._tileType != TileType.Warp1 && StaticValues._tiles[i - 1][j]._tileType != TileType.Warp2
						&& StaticValues._tiles[i - 1][j]._isVisible && StaticValues._tiles[i - 1][j]._isEmpty)
					{
						// A block still on its way keeps its tween; continue skips every later
						// check for this cell until a later pass.
						if(_arrayBlocks[i][j]._isMoving)
						{
							continue;
						}
						if (!_arrayBlocks[i][j]._isMoving)
						{
							// DOKill(true) completes any leftover tween, so the block sits at that
							// tween's end position before the new move starts.
							_arrayBlocks[i][j].transform.DOKill(true);
						}

						// Copies of the loop variables for the completion callback, because the
						// closure would otherwise see i and j after the loops have moved on.
						int nextTile = j;
						int lastI = i;

						// Both grids change before the tween starts, so later cells in this pass
						// already see the target as taken and the source as free.
						StaticValues._tiles[i - 1][j]._isEmpty = false;
						StaticValues._tiles[i][j]._isEmpty = true;

						BlockCover movedBlock = _arrayBlocks[i][j];
						movedBlock._gameObject.SetActive(true);
						_arrayBlocks[i - 1][j] = movedBlock;
						_arrayBlocks[i][j] = null;


						StaticValues._tiles[i - 1][j]._block = movedBlock;
						StaticValues._tiles[i][j]._block = null;


						// Read before any movement, so this is still the source position; each
						// step below goes 0.2 lower, and five steps cover one cell.
						Vector3 pos = _arrayBlocks[i - 1][j]._transform.position;

						_arrayBlocks[i - 1][j]._isMoved = true;
						_arrayBlocks[i - 1][j]._isMoving = true;

						// The profile follows the block's _moveSpeed, which the reschedule step
						// lowers while the block idles. At 0.075 or less, five 0.015 s steps take
						// 0.075 s. Up to 0.1, steps of 0.025, 0.019 and three of 0.015 take 0.089
						// s. Otherwise steps of 0.04, 0.039, 0.037, 0.034 and 0.03 take 0.18 s.
						if (_arrayBlocks[i - 1][j]._moveSpeed <= 0.075f / lastMoveSpeed)
						{
							Sequence seq = DOTween.Sequence();
							_seqList.Add(seq);
							seq.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 2f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 3f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 4f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 5f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.OnComplete(() =>
								{
									// Clears _isMoving on whichever block now holds the
									// destination cell, if any, and drops the sequence from
									// _seqList.
									if (_arrayBlocks[lastI - 1][nextTile] != null)
										_arrayBlocks[lastI - 1][nextTile]._isMoving = false;
									_seqList.Remove(seq);
								});
						}
						else if (_arrayBlocks[i - 1][j]._moveSpeed <= 0.1f)
						{
							Sequence seq = DOTween.Sequence();
							_seqList.Add(seq);
							seq.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f), pos.z), 0.025f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 2f), pos.z), 0.019f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 3f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 4f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 5f), pos.z), 0.015f / lastMoveSpeed).SetEase(Ease.Linear))
								.OnComplete(() =>
								{
									if (_arrayBlocks[lastI - 1][nextTile] != null)
										_arrayBlocks[lastI - 1][nextTile]._isMoving = false;
									_seqList.Remove(seq);
								});
						}
						else
						{
							Sequence seq = DOTween.Sequence();
							_seqList.Add(seq);
							seq.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f), pos.z), 0.04f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 2f), pos.z), 0.039f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 3f), pos.z), 0.037f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 4f), pos.z), 0.034f / lastMoveSpeed).SetEase(Ease.Linear))
								.Append(_arrayBlocks[i - 1][j]._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 5f), pos.z), 0.03f / lastMoveSpeed).SetEase(Ease.Linear))
								.OnComplete(() =>
								{
									if (_arrayBlocks[lastI - 1][nextTile] != null)
										_arrayBlocks[lastI - 1][nextTile]._isMoving = false;
									_seqList.Remove(seq);
								});
						}


						// isNext tells the later steps for this cell that a move already happened,
						// which rules out the left slide and the warp.
						isMove = true;
						isNext = true;
					}

					// Diagonal slide: the cell below is occupied, so the block may slide to the
					// lower right or lower left, depending on the column scans below.
					if (_arrayBlocks[i][j] != null && !_arrayBlocks[i][j]._isFixed && i > _bottomIndex[j]
						&& _arrayBlocks[i - 1][j] != null
						&& StaticValues._tiles[i - 1][j]._isVisible && !StaticValues._tiles[i - 1][j]._isEmpty)
					{
						// 옆 대각이동
						if (_arrayBlocks[i][j]._isMoving)
						{
							continue;
						}
						// Every flag starts true and is cleared by the scans below. isNextTile
						// concerns column j, isNextTileLeftDown column j + 1, isNextTileRightDown
						// column j - 1, isIce column j + 1 and isIce2 column j - 1.
						bool isNextTile = true;
						bool isNextTileLeftDown = true;
						bool isNextTileRightDown = true;
						bool isIce = true;
						bool isIce2 = true;
						//<iceArea>
						if (j + 1 < StaticValues._tileChildCount && _arrayBlocks[i - 1][j + 1] == null && StaticValues._tiles[i][j + 1]._isVisible == false && StaticValues._tiles[i-1][j+1]._tileType != TileType.Warp2)
						{
							// Runs only when the lower-right cell is free, the tile beside is
							// invisible and the lower-right tile is not Warp2. It walks up column
							// j + 1 from the row above this block. A fixed block, or a block on a
							// Warp1 tile beside a non-Warp1 tile in column j, ends the walk with
							// isIce still true. A Warp2 tile, a visible tile or reaching
							// _topIndex[j + 1] clears it, and an empty range leaves it true.
							for (int h = i + 1; h < _topIndex[j + 1] + 1; h++)
							{
								if (StaticValues._tiles[h][j + 1]._tileType == TileType.Warp2)
								{
									isIce = false;
									break;
								}
								if (_arrayBlocks[h][j + 1] != null && (_arrayBlocks[h][j + 1]._isFixed || (StaticValues._tiles[h][j]._tileType != TileType.Warp1 && StaticValues._tiles[h][j + 1]._tileType == TileType.Warp1)))
								{
									break;
								}
								if (StaticValues._tiles[h][j + 1]._isVisible == true)
								{
									isIce = false;
									break;
								}
								if (h == _topIndex[j + 1])
								{
									isIce = false;
								}
							}

							// A column whose bottom index is negative never allows this slide.
							if (_bottomIndex[j + 1] < 0)
							{
								if (isIce == true)
								{
									isIce = false;

								}
							}
						}
						else
						{
							isIce = false;
						}
						//<if(!isIce)>
						if (!isIce && j - 1 >= 0 && _bottomIndex[j - 1] >= 0 && _arrayBlocks[i - 1][j - 1] == null && StaticValues._tiles[i][j - 1]._isVisible == false && StaticValues._tiles[i - 1][j - 1]._tileType != TileType.Warp2)
						{
							// The same walk for column j - 1, tried only when the right side did
							// not qualify and that column's bottom index is not negative.
							for (int h = i + 1; h < _topIndex[j - 1] + 1; h++)
							{
								if (StaticValues._tiles[h][j - 1]._tileType == TileType.Warp2)
								{
									isIce2 = false;
									break;
								}
								if (_arrayBlocks[h][j - 1] != null && (_arrayBlocks[h][j - 1]._isFixed || (StaticValues._tiles[h][j]._tileType != TileType.Warp1 && StaticValues._tiles[h][j - 1]._tileType == TileType.Warp1)))
								{
									break;
								}
								if (StaticValues._tiles[h][j - 1]._isVisible == true)
								{
									isIce2 = false;
									break;
								}
								if (h == _topIndex[j - 1])
								{
									isIce2 = false;
								}
							}

							if (_bottomIndex[j - 1] < 0 && isIce2 == true)
							{
								isIce2 = false;
							}
						}
						else
						{
							isIce2 = false;
						}
						//</if(!isIce)>
						//</iceArea>

						if (i == _topIndex[j])
						{
							// At the column top isNextTile is false, so only a fixed neighbour or
							// the isIce flags can allow a side slide.
							isNextTile = false;
						}

						//다음 블럭이 고정일때 밑의 타일 왼쪽
						for (int h = i + 1; h < _topIndex[j] + 1; h++)
						{
							// Scans up column j above this block. A fixed block, or an invisible
							// tile below the top, ends the scan with isNextTile unchanged, and a
							// non-fixed block clears it. Empty visible cells are passed over, so
							// nothing movable above leaves it true.
							if (_arrayBlocks[h][j] != null && _arrayBlocks[h][j]._isFixed)
							{
								break;
							}
							else if (_arrayBlocks[h][j] != null && !_arrayBlocks[h][j]._isFixed)
							{
								isNextTile = false;
								break;
							}
							else if (i < _topIndex[j] && !StaticValues._tiles[h][j]._isVisible)
							{
								break;
							}
							else if(i == _topIndex[j])
							{
								isNextTile = false;
							}
						}

						//다음 블럭이 움직이는 블럭일때 / 다음블럭의 대각선 영역에서 움직일 수 있는지 확인
						if (isNextTile)
						{
							// Scans column j + 1 from this row up. A fixed block with an empty
							// cell just below it, or a Warp1 tile beside a non-Warp1 tile in
							// column j, ends the scan with the flag still true. A Warp2 tile, a
							// non-fixed block or reaching _topIndex[j + 1] clears it, and other
							// cells are passed over.
							if (j + 1 < StaticValues._tileChildCount && _arrayBlocks[i - 1][j + 1] == null && StaticValues._tiles[i-1][j+1]._tileType != TileType.Warp2)
							{
								for (int h = i; h < _topIndex[j + 1] + 1; h++)
								{
									if (StaticValues._tiles[h][j + 1]._tileType == TileType.Warp2)
									{
										isNextTileLeftDown = false;
										break;
									}
									else if (_arrayBlocks[h][j + 1] != null
										&& ((h - 1 >= 0 && _arrayBlocks[h - 1][j + 1] == null && _arrayBlocks[h][j + 1]._isFixed) || (StaticValues._tiles[h][j]._tileType != TileType.Warp1 && StaticValues._tiles[h][j + 1]._tileType == TileType.Warp1)))
									{
										break;
									}
									else if (_arrayBlocks[h][j + 1] != null && !_arrayBlocks[h][j + 1]._isFixed)
									{
										isNextTileLeftDown = false;
										break;
									}
									else if (h == _topIndex[j + 1])
									{
										isNextTileLeftDown = false;
									}
								}
							}
							else
							{
								isNextTileLeftDown = false;
							}

							// The same scan for column j - 1, only when the right side failed;
							// here any block on a Warp1 tile ends the scan.
							if (!isNextTileLeftDown && j - 1 >= 0 && _arrayBlocks[i - 1][j - 1] == null && StaticValues._tiles[i - 1][j - 1]._tileType != TileType.Warp2)
							{
								for (int h = i; h < _topIndex[j - 1] + 1; h++)
								{
									if (StaticValues._tiles[h][j - 1]._tileType == TileType.Warp2)
									{
										isNextTileRightDown = false;
										break;
									}

									else if (_arrayBlocks[h][j - 1] != null
										&& ((h - 1 >= 0 && _arrayBlocks[h - 1][j - 1] == null && _arrayBlocks[h][j - 1]._isFixed) || StaticValues._tiles[h][j - 1]._tileType == TileType.Warp1))
									{
										break;
									}
									else if (_arrayBlocks[h][j - 1] != null && !_arrayBlocks[h][j - 1]._isFixed)
									{
										isNextTileRightDown = false;
										break;
									}
									else if (h == _topIndex[j - 1])
									{
										isNextTileRightDown = false;
									}
								}
							}
							else
							{
								isNextTileRightDown = false;
							}
						}


						if (j + 1 < StaticValues._tileChildCount)
						{
							// && binds tighter than ||, so the neighbour test is one term. The
							// right slide is allowed when the block beside is fixed or on a Warp1
							// tile next to a non-Warp1 tile. It is also allowed when isIce holds,
							// or when isNextTile and isNextTileLeftDown both hold.
							if (_arrayBlocks[i][j + 1] != null
							   && (_arrayBlocks[i][j + 1]._isFixed || (StaticValues._tiles[i][j]._tileType != TileType.Warp1 && StaticValues._tiles[i][j + 1]._tileType == TileType.Warp1)) || isIce || (isNextTile && isNextTileLeftDown != false))
							{
								// The target must also be visible, marked empty, free in
								// _arrayBlocks and not Warp2.
								if (StaticValues._tiles[i - 1][j + 1]._isVisible && StaticValues._tiles[i - 1][j + 1]._isEmpty
									&& _arrayBlocks[i - 1][j + 1] == null && StaticValues._tiles[i - 1][j + 1]._tileType != TileType.Warp2)
								{
									//일반 대각
									int nextTile = j;
									int lastI = i;
									_arrayBlocks[i][j].transform.DOKill(true);

									StaticValues._tiles[i - 1][j + 1]._isEmpty = false;
									StaticValues._tiles[i][j]._isEmpty = true;

									BlockCover movedBlock = _arrayBlocks[i][j];
									movedBlock._gameObject.SetActive(true);
									_arrayBlocks[i - 1][j + 1] = movedBlock;
									_arrayBlocks[i][j] = null;


									StaticValues._tiles[i - 1][j + 1]._block = movedBlock;
									StaticValues._tiles[i][j]._block = null;


									Vector3 pos = _arrayBlocks[i - 1][j + 1]._transform.position;

									_arrayBlocks[i - 1][j + 1]._isMoved = true;
									_arrayBlocks[i - 1][j + 1]._isMoving = true;
									// A diagonal move resets the block to _originMoveSpeed, so
									// speed gained from straight drops is lost, and one tween
									// covers one cell across and one down in that time.
									_arrayBlocks[i - 1][j + 1]._moveSpeed = _originMoveSpeed / lastMoveSpeed;

									// Unlike the straight drops, this tween is not kept in
									// _seqList.
									_arrayBlocks[i - 1][j + 1]._transform.DOMove(new Vector3(pos.x + 1f, pos.y - 1f, pos.z), _arrayBlocks[i - 1][j + 1]._moveSpeed)
										.SetEase(Ease.Linear).OnComplete(() =>
									{
										if (_arrayBlocks[lastI - 1][nextTile + 1] != null)
											_arrayBlocks[lastI - 1][nextTile + 1]._isMoving = false;
									});

									isMove = true;
									isNext = true;
								}
							}
						}

						// The left slide is tried only when neither the right slide nor the
						// straight drop happened, so right wins when both sides are open.
						if (!isNext && j - 1 >= 0)
						{
							if (_arrayBlocks[i][j - 1] != null // 다음 블럭이 움직이는 불럭일때 								
								&& (_arrayBlocks[i][j - 1]._isFixed || (StaticValues._tiles[i][j]._tileType != TileType.Warp1 && StaticValues._tiles[i][j - 1]._tileType == TileType.Warp1)) || (isIce2 || (isNextTile && isNextTileRightDown != false)))
							{
								if (StaticValues._tiles[i - 1][j - 1]._isVisible && StaticValues._tiles[i - 1][j - 1]._isEmpty
									&& _arrayBlocks[i - 1][j - 1] == null  && StaticValues._tiles[i - 1][j - 1]._tileType != TileType.Warp2)
								{
									//일반 대각

									int nextTile = j;
									int lastI = i;

									_arrayBlocks[i][j].transform.DOKill(true);

									StaticValues._tiles[i - 1][j - 1]._isEmpty = false;
									StaticValues._tiles[i][j]._isEmpty = true;

									BlockCover movedBlock = _arrayBlocks[i][j];
									movedBlock._gameObject.SetActive(true);
									_arrayBlocks[i - 1][j - 1] = movedBlock;
									_arrayBlocks[i][j] = null;


									StaticValues._tiles[i - 1][j - 1]._block = movedBlock;
									StaticValues._tiles[i][j]._block = null;


									Vector3 pos = _arrayBlocks[i - 1][j - 1]._transform.position;

									_arrayBlocks[i - 1][j - 1]._isMoved = true;
									_arrayBlocks[i - 1][j - 1]._isMoving = true;
									_arrayBlocks[i - 1][j - 1]._moveSpeed = _originMoveSpeed / lastMoveSpeed;

									_arrayBlocks[i - 1][j - 1]._transform.DOMove(new Vector3(pos.x - 1f, pos.y - 1f, pos.z), _arrayBlocks[i - 1][j - 1]._moveSpeed)
										.SetEase(Ease.Linear).OnComplete(() =>
									{
										if (_arrayBlocks[lastI - 1][nextTile - 1] != null)
											_arrayBlocks[lastI - 1][nextTile - 1]._isMoving = false;
									});

									isMove = true;
									isNext = true;
								}
							}
						}
					}

					//옆에 동적블럭이 없을 때 / 밑에친 옆으로 이동
					if (_arrayBlocks[i][j] != null && !_arrayBlocks[i][j]._isFixed && StaticValues._tiles[i][j]._tileType != TileType.Warp1
						&& i > _bottomIndex[j] && !StaticValues._tiles[i - 1][j]._isVisible)
					{
						// Gap jump: the tile below is invisible, so the block drops past invisible
						// tiles to the first visible one in its column, if no block holds that
						// cell.
						if (_arrayBlocks[i][j]._isMoving)
						{
							continue;
						}
						//해당 열 빈타일 확인
						int bottomNum = 0;
						bool isfind = false;
						int tileIndex = i;


						// Counts the rows walked down. With rows i - 1 and i - 2 invisible and i -
						// 3 visible, bottomNum is 3 and tileIndex is i - 3. With no visible tile
						// down to the bottom index, isfind stays false and the block stays where
						// it is.
						for (int k = i - 1; k >= _bottomIndex[j]; k--)
						{
							bottomNum++;
							if (StaticValues._tiles[k][j]._isVisible)
							{
								tileIndex = k;
								isfind = true;
								break;
							}
						}

						if (isfind && _arrayBlocks[tileIndex][j] == null)
						{
							StaticValues._tiles[tileIndex][j]._isEmpty = false;
							StaticValues._tiles[i][j]._isEmpty = true;

							BlockCover movedBlock = _arrayBlocks[i][j];
							movedBlock._gameObject.SetActive(true);

							_arrayBlocks[tileIndex][j] = movedBlock;
							_arrayBlocks[i][j] = null;


							StaticValues._tiles[tileIndex][j]._block = movedBlock;
							StaticValues._tiles[i][j]._block = null;


							Vector3 pos = _arrayBlocks[tileIndex][j]._transform.position;

							// saveJ is captured for the same closure reason as nextTile; tileIndex
							// is declared inside this block, so each capture keeps its own value.
							int saveJ = j;
							_arrayBlocks[tileIndex][j]._isMoved = true;
							_arrayBlocks[tileIndex][j]._isMoving = true;
							_arrayBlocks[tileIndex][j]._moveSpeed = _originMoveSpeed / lastMoveSpeed;
							// bottomNum units are covered in one tween of _moveSpeed, so a
							// three-cell gap takes as long as a one-cell slide.
							_arrayBlocks[tileIndex][j]._transform.DOMove(new Vector3(pos.x, pos.y - (bottomNum), pos.z), _arrayBlocks[tileIndex][j]._moveSpeed)
								.SetEase(Ease.Linear).OnComplete(() =>
								{
									if (_arrayBlocks[tileIndex][saveJ] != null)
										_arrayBlocks[tileIndex][saveJ]._isMoving = false;
								});
							isMove = true;
							isNext = true;
						}
					}

					//워프타일
					if (!isNext && _arrayBlocks[i][j] && StaticValues._tiles[i][j]._tileType == TileType.Warp1)
					{
						// Warp: a block on a Warp1 tile with no other move this pass goes to the
						// first empty Warp2 tile with the same _warpNum, searched from row 0 up.
						// If none is empty, it waits on the Warp1 tile.
						if(_arrayBlocks[i][j]._isMoving)
						{
							continue;
						}

						bool loopOut = false;
						for (int k = 0; k < StaticValues._tiles.Length; k++)
						{
							for (int h = 0; h < StaticValues._tiles[k].Length; h++)
							{
								if (StaticValues._tiles[k][h]._tileType == TileType.Warp2 && StaticValues._tiles[i][j]._warpNum == StaticValues._tiles[k][h]._warpNum
									&& StaticValues._tiles[k][h]._isEmpty)
								{

									StaticValues._tiles[k][h]._isEmpty = false;
									StaticValues._tiles[i][j]._isEmpty = true;

									BlockCover tempBlock = _arrayBlocks[i][j];
									_arrayBlocks[k][h] = tempBlock;
									_arrayBlocks[i][j] = null;

									// World position equals (column, row), so the block is placed
									// directly on the exit cell and hidden there.
									Vector3 tempV = new Vector3(h, k, 0);
									tempBlock._transform.position = tempV;
									tempBlock._gameObject.SetActive(false);
									tempBlock._isMoved = true;
									tempBlock._isMoving = true;

									tempBlock.transform.DOKill(true);

									tempBlock._moveSpeed = _originMoveSpeed / lastMoveSpeed;
									// The tween targets the position the block already has, with
									// snapping on, so it works as a pause of _moveSpeed. Its
									// completion shows the block again and clears _isMoving.
									tempBlock._transform.DOMove(new Vector3(tempV.x, tempV.y, tempV.z), tempBlock._moveSpeed, true)
										.SetEase(Ease.Linear).OnComplete(() =>
									{
										if (tempBlock != null)
											tempBlock._isMoving = false;
										tempBlock._gameObject.SetActive(true);
									});

									StaticValues._tiles[k][h]._block = tempBlock;
									StaticValues._tiles[i][j]._block = null;


									isMove = true;
									isNext = true;
									// Stops the outer search after the first match, so the block
									// takes exactly one exit.
									loopOut = true;
									break;
								}
							}
							if (loopOut)
								break;
						}

					}

					// Goal exit: a block in a column's bottom row on a GoalDown tile leaves the
					// board if it is an ingredient or passes IsNotBlock; any other block stays.
					if (i == _bottomIndex[j] && StaticValues._tiles[i][j]._tileType != TileType.Warp1 && StaticValues._tiles[i][j]._tileType == TileType.GoalDown && _arrayBlocks[i][j])
					{
						if(_arrayBlocks[i][j]._isMoving)
						{
							continue;
						}

						if (StaticValues.IsIngredient(_arrayBlocks[i][j]._block._blockType))
						{
							//바텀 타일 사라짐 방지

							BlockCover tempBlock = _arrayBlocks[i][j];
							_arrayBlocks[i][j] = null;

							StaticValues._tiles[i][j]._block = null;
							StaticValues._tiles[i][j]._isEmpty = true;
							// The counter slot is the block type's enum value minus 21, so a type
							// whose value is 21 uses slot 0.
							StaticValues._ingredientCount[(int)tempBlock._block._blockType - 20 - 1]--;
							// Read after the decrement and captured, so the mission animation
							// later shows the count as it was at removal.
							int count = StaticValues._ingredientCount[(int)tempBlock._block._blockType - 20 - 1];

							Vector3 pos = tempBlock._transform.position;
							SoundResource.Instance.PlayGoalItem();
							tempBlock._isMoved = true;
							tempBlock._isMoving = true;
							tempBlock._moveSpeed = _originMoveSpeed / lastMoveSpeed;
							// Moves one unit below the bottom cell, off the grid. The block is
							// already out of both grids, so the post-loop scan does not count it
							// as moving. On completion it is reset and returned to the _blocks
							// pool.
							tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - 1f, pos.z), tempBlock._moveSpeed)
								.SetEase(Ease.Linear).OnComplete(() =>
							   {
								   if (_isMapEditor == false && StaticValues._isDelivery == true)
								   {
									   GameUIEvent.Instance.OnMissionAnimation(tempBlock._block._spriteRenderer.sprite, tempBlock._transform.position, tempBlock._block.transform.localScale, count);
								   }
								   if (tempBlock != null)
									   tempBlock._isMoving = false;
								   tempBlock.Reset();
								   _blocks.Add(tempBlock);
							   });
						}
						else if (StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType))
						{
							BlockCover tempBlock = _arrayBlocks[i][j];
							_arrayBlocks[i][j] = null;

							StaticValues._tiles[i][j]._block = null;
							StaticValues._tiles[i][j]._isEmpty = true;
							// Every IsNotBlock type counts against slot 0 of _rescueCount.
							// Otherwise this matches the ingredient path, with
							// MainResources._alienMission as the sprite and _isRescue as the gate.
							StaticValues._rescueCount[0]--;
							int count = StaticValues._rescueCount[0];

							Vector3 pos = tempBlock._transform.position;
							SoundResource.Instance.PlayGoalItem();
							tempBlock._isMoved = true;
							tempBlock._isMoving = true;
							tempBlock._moveSpeed = _originMoveSpeed / lastMoveSpeed;
							tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - 1f, pos.z), tempBlock._moveSpeed)
								.SetEase(Ease.Linear).OnComplete(() =>
							   {
								   if (_isMapEditor == false && StaticValues._isRescue == true)
								   {
									   GameUIEvent.Instance.OnMissionAnimation(MainResources._alienMission, tempBlock._transform.position, tempBlock._block.transform.localScale, count);
								   }
								   if (tempBlock != null)
									   tempBlock._isMoving = false;
								   tempBlock.Reset();
								   _blocks.Add(tempBlock);
							   });
						}
					}

					//맨위 떨어질 놈 생성 및 이동
					if (i == _topIndex[j] && StaticValues._tiles[i][j]._tileType != TileType.Warp2 && _arrayBlocks[i][j] == null && StaticValues._tiles[i][j]._isEmpty)
					{
						// Refill: an empty top cell that is not Warp2 takes the front block of the
						// _blocks pool, which is read without a check, so the pool must not be
						// empty here.
						StaticValues._tiles[i][j]._isEmpty = false;
						BlockCover tempBlock = _blocks[0];
						tempBlock._gameObject.SetActive(true);
						tempBlock.Init();
						tempBlock._block.Init();
						_blocks.RemoveAt(0);
						// The block starts one unit above the top cell and falls one cell with the
						// 0.18 s profile.
						tempBlock._transform.position = new Vector3(j, i + 1, 0);

						_arrayBlocks[i][j] = tempBlock;
						StaticValues._tiles[i][j]._block = tempBlock;

						Vector3 pos = tempBlock._transform.position;

						tempBlock._isMoved = true;
						tempBlock._isMoving = true;
						tempBlock._moveSpeed = _originMoveSpeed / lastMoveSpeed;

						Sequence seq = DOTween.Sequence();
						_seqList.Add(seq);
						seq.Append(tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f), pos.z), 0.04f / lastMoveSpeed).SetEase(Ease.Linear))
							.Append(tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 2f), pos.z), 0.039f / lastMoveSpeed).SetEase(Ease.Linear))
							.Append(tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 3f), pos.z), 0.037f / lastMoveSpeed).SetEase(Ease.Linear))
							.Append(tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 4f), pos.z), 0.034f / lastMoveSpeed).SetEase(Ease.Linear))
							.Append(tempBlock._transform.DOMove(new Vector3(pos.x, pos.y - (0.2f * 5f), pos.z), 0.03f / lastMoveSpeed).SetEase(Ease.Linear))
							.OnComplete(() =>
							{
								if (tempBlock != null)
									tempBlock._isMoving = false;
								_seqList.Remove(seq);
							});

						isMove = true;
						isNext = true;
					}

					//움직였던 재료나 알 계속 내리기
					if (!isNext && _arrayBlocks[i][j] && _arrayBlocks[i][j]._isMoved && !_arrayBlocks[i][j]._isMoving)
					{
						// Landing: a block that moved earlier, has finished its tween and had no
						// move in this pass gets the ground sound and a squash bounce. Clearing
						// _isMoved means it bounces once per stop.
						SoundResource.Instance.PlayBlockGround();
						_arrayBlocks[i][j]._isMoved = false;
						_arrayBlocks[i][j]._block.transform.DOKill(true);
						// A block at the fast cap of 0.075 or less gets a 0.2 s bounce; slower
						// ones get 0.3 s.
						if (_arrayBlocks[i][j]._moveSpeed <= 0.075f / lastMoveSpeed)
						{
							_arrayBlocks[i][j]._block.transform.DOPunchPosition(new Vector3(0, -0.2f, 0), 0.2f, 2).SetEase(Ease.Linear);
							_arrayBlocks[i][j]._block.transform.DOPunchScale(new Vector3(0.1f, -0.1f, 0f), 0.2f, 10);
						}
						else
						{
							_arrayBlocks[i][j]._block.transform.DOPunchPosition(new Vector3(0, -0.2f, 0), 0.3f, 2).SetEase(Ease.Linear);
							_arrayBlocks[i][j]._block.transform.DOPunchScale(new Vector3(0.1f, -0.1f, 0f), 0.3f, 10);
						}
						// Routes the end of the fall through the deferred Remove_N_move call
						// below.
						isShuffleMove = true;
					}
				}
			}
		}


		// A block still tweening from an earlier pass keeps the chain going even when nothing new
		// moved in this pass.
		for (int i = 0; i < StaticValues._blockLineCount; i++)
		{
			for (int j = 0; j < StaticValues._tileChildCount; j++)
			{
				if (_arrayBlocks[i][j] && _arrayBlocks[i][j]._isMoving == true)
				{
					isMove = true;
				}
			}
		}

		if (isMove)
		{
			_moveCount++;

			Sequence seq = DOTween.Sequence();
			_seqList.Add(seq);

			// Waits the controller's current _moveSpeed, then sets it to 0.015, so later passes
			// poll every 0.015 s.
			seq.AppendInterval(_moveSpeed / lastMoveSpeed).AppendCallback(() =>
			{
				_moveSpeed = 0.015f / lastMoveSpeed;
				for (int i = 0; i < StaticValues._blockLineCount; i++)
				{
					for (int j = 0; j < StaticValues._tileChildCount; j++)
					{
						if (_arrayBlocks[i][j] && _arrayBlocks[i][j]._isMoving == false)
						{
							// Only idle blocks speed up. A block at 0.2 drops to 0.109, then to
							// 0.018, which is clamped to 0.075, so repeated straight drops move to
							// the faster profiles.
							_arrayBlocks[i][j]._moveSpeed -= 0.091f / lastMoveSpeed;
							if (_arrayBlocks[i][j]._moveSpeed <= 0.075f / lastMoveSpeed)
							{
								_arrayBlocks[i][j]._moveSpeed = 0.075f / lastMoveSpeed;
							}
						}
					}
				}
				// The next pass is started from this callback, so the chain runs until a pass
				// finds nothing moving.
				MoveAnimation(_moveSpeed / lastMoveSpeed);
			}).OnComplete(() => 
			{
				_seqList.Remove(seq);
			});
		}
		else
		{
			// Nothing moving: the controller and every block go back to _originMoveSpeed, and the
			// two counters below are reset to 0.
			_moveSpeed = _originMoveSpeed / lastMoveSpeed;
			for (int i = 0; i < StaticValues._blockLineCount; i++)
			{
				for (int j = 0; j < StaticValues._tileChildCount; j++)
				{
					if (_arrayBlocks[i][j])
						_arrayBlocks[i][j]._moveSpeed = _moveSpeed;
				}
			}
			StaticValues._missionAniCount = 0;
			_shufflingCount = 0;
			// After a landing, Remove_N_move runs through a zero-length sequence, so it is called
			// from a DOTween update rather than inside this pass. Without a landing it is called
			// at once. Either way a false result schedules LastCheck through another zero-length
			// sequence.
			if (isShuffleMove)
			{
				Sequence exSeq = DOTween.Sequence();
				_seqList.Add(exSeq);

				exSeq.AppendInterval(0f)
				.AppendCallback(() =>
				{
					if (Remove_N_move() == false)
					{
						float delay = 0f;
						Sequence seq = DOTween.Sequence();
						_seqList.Add(seq);
						seq.AppendInterval(delay).AppendCallback(() =>
						{
								LastCheck(_moveSpeed);
						}).OnComplete(() =>
						{
							_seqList.Remove(seq);
						});
					}
				})
				.OnComplete(() =>
				{
					_seqList.Remove(exSeq);
				});
			}
			else if (Remove_N_move() == false)
			{
				float delay = 0f;
				Sequence seq = DOTween.Sequence();
				_seqList.Add(seq);
				seq.AppendInterval(delay).AppendCallback(() =>
				{
					LastCheck(_moveSpeed);
				}).OnComplete(() =>
				{
					_seqList.Remove(seq);
				});
			}
		}
	}

	/// <summary>
	/// Starts the fall after a break: the pieces left on the board drop this turn's marks (runs, blast and move
	/// state), then the pieces fall and the board refills.
	/// </summary>
	private void MoveBlocks()
	{
		// The controller's _delayTime and each block's _delayTime and _delayCount are reset before
		// the fall begins.
		_delayTime = 0f;
		for (int h = 0; h < StaticValues._blockLineCount; h++)
		{
			for (int w = 0; w < StaticValues._tileChildCount; w++)
			{
				BlockCover cell = _arrayBlocks[h][w];
				if (cell == null) continue;
				// Clearing _isMoved means only blocks that move during this fall get the landing
				// bounce in MoveAnimation.
				cell._isMoved = false;
				// Each block starts at _originMoveSpeed, the value MoveAnimation lowers between
				// passes to speed up straight drops.
				cell._moveSpeed = _originMoveSpeed;
				cell._isCheckWItem = false;
				cell._isCheckHItem = false;
				cell._isBomb = false;
				cell._isHelperRemove = false;
				cell._isHelperColorRemove = false;
				cell._isRemoveObstacle = false;
				cell._delayTime = 0f;
				cell._delayCount = -1;
			}
		}
		// First pass only; MoveAnimation schedules every later pass itself until nothing moves.
		MoveAnimation(_moveSpeed);
	}
}
