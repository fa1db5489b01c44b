/*
 * Holds the board-level shuffle logic and swipe input of the match board. CheckShuffle copies the
 * grid into plain arrays and tries every neighbour swap to find a legal move. The moves it finds
 * go into _matchBlocks, which Update later pulses as a hint. When no move exists, ShuffleBlocks
 * permutes the movable blocks, or ends the game once the shuffle count passes five. SwapBlocks
 * turns a swipe into a swap direction and blocks further swaps until SwapDragEnd runs. Shared
 * StaticValues flags (_isShuffling, _isCheckingMatch, _isRunning) keep shuffles, hints and swaps
 * from overlapping.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public partial class BlockController : MonoBehaviour
{
	/// <summary>
	/// Returns false when the board already has a move, or when blocks are moving or the shuffle
	/// limit is reached. Returns true after it has called ShuffleBlocks. As a side effect it
	/// rebuilds _blockFaceAniPos and _matchBlocks.
	/// </summary>
	private bool CheckShuffle()
	{
		// Once the sixth shuffle has ended the stage, the turn ends here instead of shuffling again.
		if (StaticValues._isMovingBlocks || _shufflingCount > 5)
		{
			return false;
		}
		// Stays true only while no candidate swap yields a match, a helper pair or a colour-bomb
		// pair.
		bool result = true;
		_blockFaceAniPos.Clear();
		int[][] blockNumbers = new int[_arrayBlocks.Length][];
		int[][] blockTypes = new int[_arrayBlocks.Length][];
		bool[][] isHelpers = new bool[_arrayBlocks.Length][];
		bool[][] isColorBombs = new bool[_arrayBlocks.Length][];
		for (int i = 0; i < _arrayBlocks.Length; i++)
		{
			blockNumbers[i] = new int[_arrayBlocks[i].Length];
			blockTypes[i] = new int[_arrayBlocks[i].Length];
			isHelpers[i] = new bool[_arrayBlocks[i].Length];
			isColorBombs[i] = new bool[_arrayBlocks[i].Length];
			for (int j = 0; j < _arrayBlocks[i].Length; j++)
			{
				// -1 marks a cell that takes part in neither swapping nor run counting.
				blockNumbers[i][j] = -1;
				// A cell is skipped when it is null. A fixed, non-movable cell is also skipped
				// unless its type is bubble1, chain1, box2, or cloud2 with fewer than three
				// shields. Those kept obstacles still carry a number, so they can extend a run,
				// but the swap loop below never moves them.
				if (_arrayBlocks[i][j] == null || (_arrayBlocks[i][j]._isFixed && !_arrayBlocks[i][j]._isFixedAMovable && !_arrayBlocks[i][j]._isFixedHMovable && !_arrayBlocks[i][j]._isFixedVMovable && (!_arrayBlocks[i][j]._isFixed || (!StaticValues.IsBubbleObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsChainObstacle1(_arrayBlocks[i][j]._block._blockType) && ((!StaticValues.IsCloudObstacle2(_arrayBlocks[i][j]._block._blockType) || _arrayBlocks[i][j]._shieldCount >= 3) && !StaticValues.IsBoxObstacle2(_arrayBlocks[i][j]._block._blockType))))))
				{
					continue;
				}
				blockTypes[i][j] = (int)_arrayBlocks[i][j]._block._blockType;
				blockNumbers[i][j] = _arrayBlocks[i][j]._blockNumber;
				if (_arrayBlocks[i][j]._block._helperType != HelperType.None)
				{
					isHelpers[i][j] = true;
					if (_arrayBlocks[i][j]._block._helperType == HelperType.ColorBomb)
					{
						isColorBombs[i][j] = true;
					}
				}
				if (StaticValues.IsBlock(_arrayBlocks[i][j]._block._blockType))
				{
					// Stored as (column, row). This list feeds the idle face animations in Update
					// and the start-item targets in UseStartItem.
					_blockFaceAniPos.Add(new Vector2(j, i));
				}
			}
		}
		_matchBlocks.Clear();
		for (int k = 0; k < blockNumbers.Length; k++)
		{
			for (int l = 0; l < blockNumbers[k].Length; l++)
			{
				if (blockNumbers[k][l] < 0)
				{
					continue;
				}
				// Tries each of the four _checkPos offsets. Every neighbour pair is therefore
				// tested from both sides.
				for (int m = 0; m < 4; m++)
				{
					// The swap is skipped when the neighbour is off the grid or holds -1. It is
					// also skipped for a horizontal swap touching value 702, or a vertical swap
					// touching value 701. Finally, it is skipped when either cell is a chain1,
					// bubble1, box2 or cloud2 obstacle.
					if (k + (int)_checkPos[m].y < 0 || k + (int)_checkPos[m].y >= blockNumbers.Length || l + (int)_checkPos[m].x < 0 || l + (int)_checkPos[m].x >= blockNumbers[k].Length || blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x] < 0 || (_checkPos[m].y == 0f && _checkPos[m].x != 0f && (blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x] == 702 || blockNumbers[k][l] == 702)) || (_checkPos[m].y != 0f && _checkPos[m].x == 0f && (blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x] == 701 || blockNumbers[k][l] == 701)) || StaticValues.IsChainObstacle1((BlockType)blockTypes[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x]) || StaticValues.IsBubbleObstacle1((BlockType)blockTypes[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x]) || StaticValues.IsBoxObstacle2((BlockType)blockTypes[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x]) || StaticValues.IsCloudObstacle2((BlockType)blockTypes[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x]) || StaticValues.IsChainObstacle1((BlockType)blockTypes[k][l]) || StaticValues.IsBubbleObstacle1((BlockType)blockTypes[k][l]) || StaticValues.IsBoxObstacle2((BlockType)blockTypes[k][l]) || StaticValues.IsCloudObstacle2((BlockType)blockTypes[k][l]))
					{
						continue;
					}
					// Swaps in place, tests the result, and swaps back at the end of the
					// iteration, so blockNumbers is unchanged for the next candidate.
					int temp = blockNumbers[k][l];
					blockNumbers[k][l] = blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x];
					blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x] = temp;
					List<Vector2> wMatch = new List<Vector2>();
					wMatch.Add(new Vector2(l, k));
					// Both runs start from the neighbour cell, which now holds the moved value.
					// Each list is seeded with the origin cell, so a stored hint names the cell to
					// drag plus the cells it would line up with.
					int wCount = CheckSameWLeftBlocks(blockNumbers, 0, l + (int)_checkPos[m].x, k + (int)_checkPos[m].y, wMatch);
					wCount = CheckSameWRightBlocks(blockNumbers, wCount, l + (int)_checkPos[m].x, k + (int)_checkPos[m].y, wMatch);
					List<Vector2> hMatch = new List<Vector2>();
					hMatch.Add(new Vector2(l, k));
					int hCount = CheckSameHDownBlocks(blockNumbers, 0, l + (int)_checkPos[m].x, k + (int)_checkPos[m].y, hMatch);
					hCount = CheckSameHUpBlocks(blockNumbers, hCount, l + (int)_checkPos[m].x, k + (int)_checkPos[m].y, hMatch);
					// Both directional walks count the starting cell, so the count is one too
					// high. Example: a row 3,[3],3 gives 2 from the left walk, then 4 after the
					// right walk, and 4-1=3 counts as a match.
					if (wCount - 1 >= 3 || hCount - 1 >= 3)
					{
						if (wCount - 1 >= 3)
						{
							_matchBlocks.Add(wMatch);
						}
						if (hCount - 1 >= 3)
						{
							_matchBlocks.Add(hMatch);
						}
						result = false;
					}
					if (isHelpers[k][l] && isHelpers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x])
					{
						List<Vector2> helperMatch = new List<Vector2>();
						helperMatch.Add(new Vector2(l, k));
						helperMatch.Add(new Vector2(l + (int)_checkPos[m].x, k + (int)_checkPos[m].y));
						_matchBlocks.Add(helperMatch);
						result = false;
					}
					// temp still holds the origin's pre-swap value. A plain coloured block (1 to
					// 6) next to a colour bomb counts as a move.
					if (!isHelpers[k][l] && temp > 0 && temp < 7 && isColorBombs[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x])
					{
						List<Vector2> colorBombMatch = new List<Vector2>();
						colorBombMatch.Add(new Vector2(l, k));
						colorBombMatch.Add(new Vector2(l + (int)_checkPos[m].x, k + (int)_checkPos[m].y));
						_matchBlocks.Add(colorBombMatch);
						result = false;
					}
					temp = blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x];
					blockNumbers[k + (int)_checkPos[m].y][l + (int)_checkPos[m].x] = blockNumbers[k][l];
					blockNumbers[k][l] = temp;
				}
			}
		}
		if (result)
		{
			ShuffleBlocks();
		}
		return result;
	}

	/// <summary>
	/// Walks left along row h while adjacent values are equal and both lie in 1 to 6. It adds one
	/// per visited cell, including the start, and appends each extra cell to posx.
	/// </summary>
	private int CheckSameWLeftBlocks(int[][] tempBlocksNum, int sameCount, int w, int h, List<Vector2> posx)
	{
		sameCount++;
		if (w - 1 >= 0 && tempBlocksNum[h][w] > 0 && tempBlocksNum[h][w] < 7 && tempBlocksNum[h][w - 1] > 0 && tempBlocksNum[h][w - 1] < 7 && tempBlocksNum[h][w] == tempBlocksNum[h][w - 1])
		{
			posx.Add(new Vector2(w - 1, h));
			sameCount = CheckSameWLeftBlocks(tempBlocksNum, sameCount, w - 1, h, posx);
		}
		return sameCount;
	}

	/// <summary>
	/// Mirror of the left walk. It receives the left count and adds the starting cell again, which
	/// is the extra one subtracted in CheckShuffle.
	/// </summary>
	private int CheckSameWRightBlocks(int[][] tempBlocksNum, int sameCount, int w, int h, List<Vector2> posx)
	{
		sameCount++;
		if (w + 1 < tempBlocksNum[h].Length && tempBlocksNum[h][w] > 0 && tempBlocksNum[h][w] < 7 && tempBlocksNum[h][w + 1] > 0 && tempBlocksNum[h][w + 1] < 7 && tempBlocksNum[h][w] == tempBlocksNum[h][w + 1])
		{
			posx.Add(new Vector2(w + 1, h));
			sameCount = CheckSameWRightBlocks(tempBlocksNum, sameCount, w + 1, h, posx);
		}
		return sameCount;
	}

	/// <summary>
	/// Walks toward row index 0 with the same equality and 1-to-6 rule, appending (w, row) entries
	/// to posy.
	/// </summary>
	private int CheckSameHDownBlocks(int[][] tempBlocksNum, int sameCount, int w, int h, List<Vector2> posy)
	{
		sameCount++;
		if (h - 1 >= 0 && tempBlocksNum[h][w] > 0 && tempBlocksNum[h][w] < 7 && tempBlocksNum[h - 1][w] > 0 && tempBlocksNum[h - 1][w] < 7 && tempBlocksNum[h][w] == tempBlocksNum[h - 1][w])
		{
			posy.Add(new Vector2(w, h - 1));
			sameCount = CheckSameHDownBlocks(tempBlocksNum, sameCount, w, h - 1, posy);
		}
		return sameCount;
	}

	/// <summary>
	/// Walks toward higher row indices. It continues the count from the down walk, so the starting
	/// cell is counted twice.
	/// </summary>
	private int CheckSameHUpBlocks(int[][] tempBlocksNum, int sameCount, int w, int h, List<Vector2> posy)
	{
		sameCount++;
		if (h + 1 < tempBlocksNum.Length && tempBlocksNum[h][w] > 0 && tempBlocksNum[h][w] < 7 && tempBlocksNum[h + 1][w] > 0 && tempBlocksNum[h + 1][w] < 7 && tempBlocksNum[h][w] == tempBlocksNum[h + 1][w])
		{
			posy.Add(new Vector2(w, h + 1));
			sameCount = CheckSameHUpBlocks(tempBlocksNum, sameCount, w, h + 1, posy);
		}
		return sameCount;
	}

	/// <summary>
	/// Each call counts as one shuffle, including calls from OnShuffleBlocks. The sixth call ends
	/// the game instead of moving anything.
	/// </summary>
	private void ShuffleBlocks()
	{
		_shufflingCount++;
		if (_shufflingCount > 5)
		{
			if (_isMapEditor && _popupController != null)
			{
				// Resets the time scale before the delayed call, so the 0.3 s game-over delay runs
				// in real time even if play was slowed.
				Time.timeScale = 1f;
				DOVirtual.DelayedCall(0.3f, delegate
				{
					_popupController._text.text = "Game Over";
					_popupController.gameObject.SetActive(true);
					StaticValues._playCount++;
				});
			}
			else if (!_isMapEditor)
			{
				Time.timeScale = 1f;
				DOVirtual.DelayedCall(0.3f, delegate
				{
					GameUIEvent.Instance.OnShowPanelGameOver();
				});
			}
			return;
		}
		// Block world positions double as grid coordinates. x is the column and y is the row,
		// which the lookup and newBlocks indexing below rely on.
		List<Vector2> shuffledPositions = new List<Vector2>();
		List<Vector2> positions = new List<Vector2>();
		for (int i = 0; i < _arrayBlocks.Length; i++)
		{
			for (int j = 0; j < _arrayBlocks[i].Length; j++)
			{
				// This filter must match the one in the move loop. A block with no entry in
				// positions would keep target at default(Vector2) and be sent to cell (0,0).
				if (_arrayBlocks[i][j] != null && !_arrayBlocks[i][j]._isFixed && !StaticValues.IsMBoxObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsMBoxObstacle3(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsBubbleObstacle1(_arrayBlocks[i][j]._block._blockType) && !StaticValues.IsNotBlock(_arrayBlocks[i][j]._block._blockType))
				{
					shuffledPositions.Add(_arrayBlocks[i][j]._transform.position);
					positions.Add(_arrayBlocks[i][j]._transform.position);
				}
			}
		}
		shuffledPositions = StaticValues.ShuffleList(shuffledPositions);
		BlockCover[][] newBlocks = new BlockCover[_arrayBlocks.Length][];
		for (int k = 0; k < _arrayBlocks.Length; k++)
		{
			newBlocks[k] = new BlockCover[_arrayBlocks[k].Length];
		}
		// The shuffle banner is shown once per active period and hidden after _shuffleSpeed
		// seconds. The map editor skips it.
		if (!_isMapEditor && !GameUIObjects.Instance._panelShuffling.activeSelf)
		{
			GameUIObjects.Instance._panelShuffling.SetActive(true);
			GameUIObjects.Instance._shuffleStuff.color = new Color(1f, 1f, 1f, 0f);
			GameUIObjects.Instance._shuffleStuff.DOFade(1f, 0.3f);
			SoundResource.Instance.PlayShuffle();
			SoundResource.Instance.PlayShuffle2();
			Sequence seq = DOTween.Sequence();
			// Every sequence is registered in _seqList and removes itself on completion, so the
			// list holds only running sequences.
			_seqList.Add(seq);
			seq.AppendInterval(_shuffleSpeed).AppendCallback(delegate
			{
				GameUIObjects.Instance._panelShuffling.SetActive(false);
			});
			seq.OnComplete(delegate
			{
				_seqList.Remove(seq);
			});
		}
		for (int l = 0; l < _arrayBlocks.Length; l++)
		{
			for (int m = 0; m < _arrayBlocks[l].Length; m++)
			{
				if (_arrayBlocks[l][m] != null && !_arrayBlocks[l][m]._isFixed && !StaticValues.IsMBoxObstacle1(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsMBoxObstacle2(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsMBoxObstacle3(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsHurricane(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsBubbleObstacle1(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsTransparent(_arrayBlocks[l][m]._block._blockType) && !StaticValues.IsNotBlock(_arrayBlocks[l][m]._block._blockType))
				{
					Vector2 target = default(Vector2);
					// Finds this block's index in positions by matching its row and column. The
					// same index in shuffledPositions gives its destination.
					for (int n = 0; n < positions.Count; n++)
					{
						if ((int)positions[n].y == l)
						{
							if ((int)positions[n].x == m)
							{
								target = shuffledPositions[n];
								break;
							}
						}
					}
					Sequence seq2 = DOTween.Sequence();
					_seqList.Add(seq2);
					seq2.AppendInterval(_shuffleChangeTime).AppendCallback(delegate
					{
						SoundResource.Instance.PlayShuffleChange();
					})
						.Append(_arrayBlocks[l][m]._transform.DOMove(new Vector3(target.x, target.y, 0f), 0.75f));
					seq2.OnComplete(delegate
					{
						_seqList.Remove(seq2);
					});
					newBlocks[(int)target.y][(int)target.x] = _arrayBlocks[l][m];
				}
			}
		}
		// Only cells that received a shuffled block are overwritten. Fixed, obstacle and null
		// cells keep their entries.
		for (int row = 0; row < _arrayBlocks.Length; row++)
		{
			for (int col = 0; col < _arrayBlocks[row].Length; col++)
			{
				if (newBlocks[row][col] != null)
				{
					_arrayBlocks[row][col] = newBlocks[row][col];
				}
			}
		}
	}

	/// <summary>
	/// Manual shuffle entry point. It is ignored during a swap, during match checking, or while the
	/// game is not running.
	/// </summary>
	public void OnShuffleBlocks()
	{
		if (!StaticValues._isSwapping && !StaticValues._isCheckingMatch && StaticValues._isRunning)
		{
			for (int i = 0; i < _preMatchBlock.Count; i++)
			{
				if (_preMatchBlock[i] != null)
				{
					// complete: true jumps the hint pulse to its end state before the hint
					// material is removed.
					_preMatchBlock[i].DOKill(complete: true);
					_preMatchBlock[i].GetComponent<BlockCover>()._block.RemoveMaterial();
				}
			}
			// While this flag is set, Update and SwapBlocks both return early, until checkSeq
			// completes.
			StaticValues._isShuffling = true;
			_isLastCheckBlocks = true;
			ShuffleBlocks();
			Sequence checkSeq = DOTween.Sequence();
			_seqList.Add(checkSeq);
			// Remove_N_move runs 0.7 s before the shuffle period ends. The trailing 0.7 s interval
			// makes the whole sequence last exactly _shuffleSpeed before _isShuffling is cleared.
			checkSeq.AppendInterval(_shuffleSpeed - 0.7f).AppendCallback(delegate
			{
				Remove_N_move();
			})
				.AppendInterval(0.7f);
			checkSeq.OnComplete(delegate
			{
				_seqList.Remove(checkSeq);
				StaticValues._isShuffling = false;
			});
		}
	}

	private void Update()
	{
		if (StaticValues._isPause || StaticValues._isTutorial || StaticValues._isShuffling)
		{
			return;
		}
		if (StaticValues._isRunning)
		{
			_dtSum += Time.deltaTime;
			// Hints appear after five seconds without a swap, because SwapBlocks resets _dtSum.
			if (_dtSum >= 5f)
			{
				_dtSum = 0f;
				if (!StaticValues._isCheckingMatch && _matchBlocks.Count > 0)
				{
					// SwapBlocks sets _guideBlockIndex to -1, so the first hint after a move picks
					// a new random entry. Until then the same hint repeats.
					if (_guideBlockIndex < 0 || _guideBlockIndex >= _matchBlocks.Count)
					{
						_guideBlockIndex = UnityEngine.Random.Range(0, _matchBlocks.Count);
						_preMatchBlock.Clear();
					}
					for (int i = 0; i < _matchBlocks[_guideBlockIndex].Count; i++)
					{
						if (_arrayBlocks[(int)_matchBlocks[_guideBlockIndex][i].y][(int)_matchBlocks[_guideBlockIndex][i].x] != null)
						{
							int y = (int)_matchBlocks[_guideBlockIndex][i].y;
							int x = (int)_matchBlocks[_guideBlockIndex][i].x;
							_arrayBlocks[y][x]._block.OnStopFaceAnimation();
							_arrayBlocks[y][x]._block.transform.DOKill(complete: true);
							_arrayBlocks[y][x].transform.DOKill(complete: true);
							// Six 0.5 s yoyo loops make a 3 s pulse to 1.2 scale and back.
							_arrayBlocks[y][x].transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f).SetLoops(6, LoopType.Yoyo);
							_arrayBlocks[y][x]._block.SetMaterial(0.3f, 0.5f, 6);
							_preMatchBlock.Add(_arrayBlocks[y][x].transform);
						}
					}
				}
			}
			_dtFaceSum += Time.deltaTime;
			// Every three seconds one random plain block from _blockFaceAniPos plays its face
			// animation.
			if (_dtFaceSum >= 3f)
			{
				_dtFaceSum = 0f;
				if (!StaticValues._isCheckingMatch && _blockFaceAniPos.Count > 0)
				{
					int faceIndex = UnityEngine.Random.Range(0, _blockFaceAniPos.Count);
					_arrayBlocks[(int)_blockFaceAniPos[faceIndex].y][(int)_blockFaceAniPos[faceIndex].x]._block.OnStartFaceAnimation();
				}
			}
		}
		else
		{
			// Only the hint timer resets while not running. _dtFaceSum keeps its value.
			_dtSum = 0f;
		}
	}

	/// <summary>
	/// Plays one start-item effect and returns the time at which it finishes, so calls can be
	/// chained by passing the result as the next delay. Example: type 0 with delay 0 returns 0.8,
	/// and a following item called with 0.8 returns 1.1.
	/// </summary>
	public float UseStartItem(int type, float delay, bool isfirst)
	{
		if (isfirst)
		{
			// The first call builds the target pool from the non-helper cells of _blockFaceAniPos.
			// This depends on CheckShuffle having filled that list.
			for (int i = 0; i < _blockFaceAniPos.Count; i++)
			{
				if (!_arrayBlocks[(int)_blockFaceAniPos[i].y][(int)_blockFaceAniPos[i].x]._block._isHelper)
				{
					_useItemPos.Add(_blockFaceAniPos[i]);
				}
			}
		}
		// Type 0 adds five moves to the turn limit. The move text is refreshed only after the "+5"
		// label fades out.
		if (type == 0)
		{
			GameObject startItem = Instantiate(GameUIObjects.Instance._startItemImage, new Vector3(4f, 4f), Quaternion.identity);
			startItem.transform.localScale = new Vector3(4f, 4f);
			startItem.GetComponent<SpriteRenderer>().sprite = GameUIObjects.Instance._startItemImages[type];
			startItem.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			startItem.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f).SetDelay(delay);
			StaticValues._turnCountLimit += 5;
			GameUIObjects.Instance._more5Move.gameObject.SetActive(true);
			GameUIObjects.Instance._more5Move.DOFade(1f, 0.3f).SetDelay(delay);
			GameUIObjects.Instance._more5Move.transform.rectTransform().DOAnchorPosY(40f, 0.8f).SetDelay(delay);
			GameUIObjects.Instance._more5Move.DOFade(0f, 0.3f).SetDelay(0.2f + delay).OnComplete(delegate
			{
				GameUIEvent.Instance.OnSetMoveText(StaticValues._turnCountLimit);
			});
			startItem.GetComponent<SpriteRenderer>().DOFade(0f, 0.3f).SetDelay(0.8f + delay)
				.OnComplete(delegate
				{
					Destroy(startItem);
				});
			return 0.8f + delay;
		}
		if (type > 0)
		{
			GameObject startItem = Instantiate(GameUIObjects.Instance._startItemImage, new Vector3(4f, 4f), Quaternion.identity);
			startItem.transform.localScale = new Vector3(5f, 5f);
			startItem.GetComponent<SpriteRenderer>().sprite = GameUIObjects.Instance._startItemImages[type];
			startItem.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			startItem.GetComponent<SpriteRenderer>().DOFade(1f, 0.15f).SetDelay(delay);
			// Each target is removed from the pool, so two start items never land on the same
			// cell.
			int index = UnityEngine.Random.Range(0, _useItemPos.Count);
			int posY = (int)_useItemPos[index].y;
			int posX = (int)_useItemPos[index].x;
			_useItemPos.RemoveAt(index);
			startItem.transform.DOScale(new Vector3(1f, 1f), 0.3f).SetDelay(delay);
			startItem.transform.DOMove(new Vector3(posX, posY), 0.3f).SetDelay(delay)
				.OnComplete(delegate
				{
					// Converts the target block into the helper type mapped by _useItemTypes for
					// this item.
					_arrayBlocks[posY][posX]._block.OnChangeBlock(_useItemTypes[type], true);
					Destroy(startItem);
				});
			return 0.3f + delay;
		}
		return 0f;
	}

	/// <summary>
	/// Handles a swipe on a block. It is ignored while paused, not running, shuffling, checking
	/// matches, after an earlier swipe in the same drag, or while a targeted item is selected.
	/// </summary>
	public void SwapBlocks(Gesture gesture)
	{
		if (StaticValues._isPause || !StaticValues._isRunning || StaticValues._isShuffling || !_isAvailableSwap || StaticValues._isCheckingMatch || StaticValues._selectedItemNum == BlockType.ItemHammer || StaticValues._selectedItemNum == BlockType.ItemHLine || StaticValues._selectedItemNum == BlockType.ItemWLine || StaticValues._selectedItemNum == BlockType.ItemSwitch || StaticValues._selectedItemNum == BlockType.ItemCrossBomb)
		{
			return;
		}
		// These per-turn resets run before the picked object is checked, so they also apply when
		// the swipe starts on a non-block.
		_dtSum = 0f;
		_isBrokenCloud = false;
		_isBrokenPoison = false;
		_isBrokenLava = false;
		_isLastCheckBlocks = false;
		StaticValues._comboCount = 0;
		_isLastMoved = false;
		GameObject pickedObject = gesture.pickedObject;
		if (!pickedObject.CompareTag("Block") || StaticValues._isSwapping)
		{
			return;
		}
		_guideBlockIndex = -1;
		Vector3 position = pickedObject.GetComponent<BlockCover>()._transform.position;
		for (int i = 0; i < _preMatchBlock.Count; i++)
		{
			if (_preMatchBlock[i] != null)
			{
				_preMatchBlock[i].DOKill(complete: true);
				_preMatchBlock[i].GetComponent<BlockCover>()._block.RemoveMaterial();
			}
		}
		_dtSum = 0f;
		float dx = Mathf.Abs(gesture.position.x - gesture.startPosition.x);
		float dy = Mathf.Abs(gesture.position.y - gesture.startPosition.y);
		int tutorialIndex = -1;
		// Uses the first active tutorial. The swipe must start on that tutorial's block and go in
		// its required direction.
		for (int j = 0; j < StaticValues._isTutorials.Length; j++)
		{
			if (StaticValues._isTutorials[j])
			{
				tutorialIndex = j;
				break;
			}
		}
		if (tutorialIndex >= 0)
		{
			if (_tutorialPos[tutorialIndex].x != position.x || _tutorialPos[tutorialIndex].y != position.y)
			{
				return;
			}
			if (tutorialIndex == 0 || tutorialIndex == 1 || tutorialIndex == 3)
			{
				// Tutorials 0, 1 and 3 accept only a mostly vertical swipe toward lower screen y.
				if (dx >= dy)
				{
					return;
				}
				if (dx < dy && gesture.position.y - gesture.startPosition.y > 0f)
				{
					return;
				}
			}
			else if (tutorialIndex == 2 || tutorialIndex == 4)
			{
				// Tutorials 2 and 4 accept only a mostly horizontal swipe toward higher screen x.
				if (dx < dy)
				{
					return;
				}
				if (dx >= dy && gesture.position.x - gesture.startPosition.x < 0f)
				{
					return;
				}
			}
			GameUIEvent.Instance.OnCloseTutorial();
		}
		// Locks out further swaps until SwapDragEnd. This holds even when the swipe has zero
		// length and no SwapAnimation call is made.
		_isAvailableSwap = false;
		// Ties, where dx equals dy, count as horizontal swipes.
		if (dx >= dy)
		{
			if (gesture.position.x - gesture.startPosition.x > 0f)
			{
				SwapAnimation(position, EasyTouch.SwipeDirection.Right);
			}
			else if (gesture.position.x - gesture.startPosition.x < 0f)
			{
				SwapAnimation(position, EasyTouch.SwipeDirection.Left);
			}
		}
		else if (dy > dx)
		{
			if (gesture.position.y - gesture.startPosition.y > 0f)
			{
				SwapAnimation(position, EasyTouch.SwipeDirection.Up);
			}
			else if (gesture.position.y - gesture.startPosition.y < 0f)
			{
				SwapAnimation(position, EasyTouch.SwipeDirection.Down);
			}
		}
	}

	/// <summary>
	/// Re-enables swapping when the drag gesture ends, so each drag performs at most one swap.
	/// </summary>
	public void SwapDragEnd(Gesture g)
	{
		_isAvailableSwap = true;
	}
}
