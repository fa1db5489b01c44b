/*
 * Works out which board cells the special pieces clear, and when. RemoveSameColors handles a
 * colour-bomb activation: for the ColorBomb type it marks every ordinary block on the board; for a
 * line or bomb type it turns every block of blockNum into that helper by a flying star; and with
 * blockNum above zero it marks every block of that number. CheckItemWLine, CheckItemHLine and
 * CheckItemBomb sweep a row, a column or a blast area. They set the match and removal flags and a
 * per-cell _delayTime, and they call one another when a swept cell holds another helper, so chains
 * spread. All of them raise the shared _delayTime to the latest time scheduled, and the match
 * flags act as a visited set that keeps the recursion from coming back to a cell.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using Random = UnityEngine.Random;

public partial class BlockController : MonoBehaviour
{
	void RemoveSameColors(Vector2 pos, float dt, float helperDelay, int blockNum, HelperType type)
	{
		// Each block the line and bomb branches convert gets _delayCount 1, as does each block the
		// final colour pass marks without _isLastPang. The sweeps only fire a helper again when
		// its _delayCount is below 1, so these pieces are removed without starting a new sweep
		// from that check.
		int delayCount = 1; // 헬퍼딜레이카운트는 딜레이 카운트에 영향을 끼치기에 1은 무조건 나오게 만듬.

		// Fired as its own type, the colour bomb clears every ordinary non-obstacle block
		// regardless of _blockNumber.
		if (type == HelperType.ColorBomb)
		{
			//오브젝트가 있으면서 클릭블럭이 아니면 
			if (_arrayBlocks[(int)pos.y][(int)pos.x] != null && !_arrayBlocks[(int)pos.y][(int)pos.x]._isClickedBlock)
			{
				// An occupied cell at pos that is not the clicked block ends the whole method
				// here; an empty cell at pos lets it go on.
				return;
			}
			
			// Base time for the board-wide clear is two seconds after dt; the loop adds a
			// per-distance stagger on top of it.
			float helperTime = dt + 2f;

			GameObject bigStar = Instantiate(_bigTwoStar, new Vector3(pos.x, pos.y), Quaternion.identity);
			
			bigStar.transform.localScale = new Vector3(1f, 1f, 1f);

			SoundResource.Instance.PlayColorBomb1(dt + helperDelay);
			// A zero-length tween serves as a timer: its completion destroys the big star 2.3
			// seconds later.
			bigStar.transform.DOMoveY(0, 0f).SetDelay(2.3f)
				.OnComplete(delegate { Destroy(bigStar); });

			SoundResource.Instance.PlayStarKoong(helperTime);
			
			CameraEffect(helperTime, 0.07f, 1.4f);
			
			int maxBlockNumber = 0; // 제일많이떨어진블럭번호
			for (int h = 0; h < _arrayBlocks.Length; h++)
			{
				for (int w = 0; w < _arrayBlocks[h].Length; w++)
				{
					if (_arrayBlocks[h][w] != null && !StaticValues.IsNotBlock(_arrayBlocks[h][w]._block._blockType) && !_arrayBlocks[h][w]._block._isObstacle)
					{
						// 시작한 컬러폭탄도 컬러폭탄이면 패스
						if (!_arrayBlocks[h][w]._isSwapBlock && _arrayBlocks[h][w]._block._helperType == HelperType.ColorBomb)
						{
							// Only colour bombs that are not the swap block are left unmarked; the
							// swapped colour bomb itself is marked and removed with the rest.
							continue;
						}

						_arrayBlocks[h][w]._isCheckWMatched = true;
						_arrayBlocks[h][w]._isCheckHMatched = true;
						_arrayBlocks[h][w]._isHelperRemove = true;
						_arrayBlocks[h][w]._isHelperColorRemove = true;
						
						// Distance is the larger of the row and column gaps, so blocks clear in
						// square rings around pos. Example: pos (3,4) and cell (6,2) give gaps 2
						// and 3, ring 3, so the cell is due at dt + 2.3.
						int differY = Mathf.Abs(h - (int)pos.y);
						int differX = Mathf.Abs(w - (int)pos.x);

						maxBlockNumber = Mathf.Max(differY, differX);
						helperTime = dt + 2f + 0.1f * maxBlockNumber;
						// _delayTime is shared by all sweeps and is only ever raised, so it ends
						// as the latest time any marked cell is due.
						if (helperTime > _delayTime)
						{
							_delayTime = helperTime;
						}
						_arrayBlocks[h][w]._delayTime = helperTime;
					}
				}
			}
		}
		else if (type == HelperType.Height1Line || type == HelperType.Width1Line) // 세로, 가로줄 제거만 단독은 아니고 다른 헬퍼들 끼리 마찬가지로 모두.
		{
			// Line branch: every block with number blockNum becomes a vertical or horizontal line
			// helper, each announced by a star flying from pos.
			float helperTime = helperDelay + _bigStarTime;
			GameObject bigStar = Instantiate(_bigStar, new Vector3(pos.x, pos.y), Quaternion.identity);
			bigStar.transform.localScale = new Vector3(1f, 1f, 1f);

			SoundResource.Instance.PlayColorBomb1(dt + helperDelay);
			bigStar.transform.DOMoveY(0, 0f).SetRelative(true).SetDelay(_bigStarDestroyTime)
				.OnComplete(delegate
				{ 
					SoundResource.Instance.PlayColorBomb2();
					Destroy(bigStar);
				});

			SoundResource.Instance.PlayStarKoong(helperTime + 0.1f);
			
			CameraEffect(helperTime + 0.1f, 0.06f, 1.2f);
			
			int maxBlockNumber = 0; // 제일많이떨어진블럭번호
			for (int h = 0; h < _arrayBlocks.Length; h++)
			{
				for (int w = 0; w < _arrayBlocks[h].Length; w++)
				{
					if (_arrayBlocks[h][w] != null && !StaticValues.IsNotBlock(_arrayBlocks[h][w]._block._blockType) && !_arrayBlocks[h][w]._block._isObstacle && _arrayBlocks[h][w]._blockNumber == blockNum)
					{
						_arrayBlocks[h][w]._delayCount = delayCount;

						// hTime is the same for every converted block. The stagger comes from
						// maxBlockNumber, which here counts conversions in scan order, not
						// distance. Example: the third block found gets hTime + 0.3 + 2 × 0.05 =
						// hTime + 0.4.
						float hTime = dt + 0.6f + 0.6f + _bigStarTime;

						if (hTime > _delayTime)
						{
							_delayTime = hTime;
						}

						// Integer Range(1, 101) returns 1 to 100, so "above 50" is an even split.
						// randNum is declared inside the loop, so each star's callback reads its
						// own roll.
						int randNum = UnityEngine.Random.Range(1, 101);
						if (randNum > 50)
						{
							// The helper type is set at once; OnChangeBlock with the same type
							// runs only when the star lands.
							_arrayBlocks[h][w]._block._helperType = HelperType.Height1Line;
						}
						else
						{
							_arrayBlocks[h][w]._block._helperType = HelperType.Width1Line;
						}

						_arrayBlocks[h][w]._delayTime = hTime + 0.3f + (maxBlockNumber * 0.05f);
						maxBlockNumber++;

						GameObject star = Instantiate(_lastStarImage, new Vector3(pos.x, pos.y), Quaternion.identity);
						star.transform.GetComponent<SpriteRenderer>().sortingOrder = 9;
						Vector3[] path = { new Vector3(pos.x, pos.y), new Vector3(w, h) };
						// A C# for-loop variable is shared by every closure made in the loop, so
						// without these copies the callbacks would read the final counter values.
						int _w = w;
						int _h = h;
						// The star starts at scale zero. The zero-duration DOScale calls pop it to
						// full size at dt + helperTime, which is also when its 0.5-second curved
						// flight from pos to (w, h) begins.
						star.transform.localScale = new Vector3(0, 0, 0);
						star.transform.GetChild(0).localScale = new Vector3(0, 0, 0);
						star.transform.DOScale(new Vector3(3, 3, 3), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.DOPath(path, 0.5f, PathType.CatmullRom).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						// A relative zero-distance DOMoveX acts as a timer that completes 0.1
						// seconds after the flight ends. The block may be gone by then, hence the
						// null check.
						star.transform.DOMoveX(0, 0.1f).SetRelative(true).SetDelay(0.5f + dt + helperTime).OnComplete(delegate
						{
							if (_arrayBlocks[_h][_w] != null)
							{
								SoundResource.Instance.PlayMakeItem();
								if (randNum > 50)
								{
									_arrayBlocks[_h][_w]._block.OnChangeBlock(HelperType.Height1Line, false);
								}
								else
								{
									_arrayBlocks[_h][_w]._block.OnChangeBlock(HelperType.Width1Line, false);
								}
							}
							Destroy(star);
						});
					}
				}
			}
			return;
		}
		else if (type == HelperType.Bomb) // 폭탄만 단독은 아니고 다른 헬퍼들 끼리 마찬가지로 모두. 
		{
			// Bomb branch: the same star-and-convert flow as the line branch, but every block of
			// blockNum becomes a Bomb.
			float helperTime = helperDelay + _bigStarTime;
			GameObject bigStar = Instantiate(_bigStar, new Vector3(pos.x, pos.y), Quaternion.identity);
			bigStar.transform.localScale = new Vector3(1f, 1f, 1f);

			SoundResource.Instance.PlayColorBomb1(dt + helperDelay);
			bigStar.transform.DOMoveY(0, 0f).SetRelative(true).SetDelay(_bigStarDestroyTime)
				.OnComplete(delegate
				{ 
					SoundResource.Instance.PlayColorBomb2();
					Destroy(bigStar);
				});

			SoundResource.Instance.PlayStarKoong(helperTime + 0.1f);
			
			CameraEffect(helperTime + 0.1f, 0.06f, 1.2f);

			int maxBlockNumber = 0; // 제일많이떨어진블럭번호
			for (int h = 0; h < _arrayBlocks.Length; h++)
			{
				for (int w = 0; w < _arrayBlocks[h].Length; w++)
				{
					if (_arrayBlocks[h][w] != null && !StaticValues.IsNotBlock(_arrayBlocks[h][w]._block._blockType) && !_arrayBlocks[h][w]._block._isObstacle && _arrayBlocks[h][w]._blockNumber == blockNum)
					{
						_arrayBlocks[h][w]._delayCount = delayCount;

						float hTime = dt + 0.6f + 0.6f + _bigStarTime;

						if (hTime > _delayTime)
						{
							_delayTime = hTime;
						}

						_arrayBlocks[h][w]._block._helperType = HelperType.Bomb;
		
						_arrayBlocks[h][w]._delayTime = hTime + 0.3f + (maxBlockNumber * 0.05f);
						maxBlockNumber++;

						GameObject star = Instantiate(_lastStarImage, new Vector3(pos.x, pos.y), Quaternion.identity);
						star.transform.GetComponent<SpriteRenderer>().sortingOrder = 9;
						Vector3[] path = { new Vector3(pos.x, pos.y), new Vector3(w, h) };
						int _w = w;
						int _h = h;

						star.transform.localScale = new Vector3(0, 0, 0);
						star.transform.GetChild(0).localScale = new Vector3(0, 0, 0);
						star.transform.DOScale(new Vector3(3, 3, 3), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.DOPath(path, 0.5f, PathType.CatmullRom).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.DOMoveX(0, 0.1f).SetRelative(true).SetDelay(0.5f + dt + helperTime).OnComplete(delegate
						{
							SoundResource.Instance.PlayMakeItem();
							// Only the conversion needs the block; the sound plays and the star is
							// destroyed even when the cell is empty by then.
							if (_arrayBlocks[_h][_w] != null)
							{
								_arrayBlocks[_h][_w]._block.OnChangeBlock(HelperType.Bomb, false);
							}
							Destroy(star);
						});
					}
				}
			}
			return;
		}

		// 레인보우핑크 가 시작헬퍼면
		if (blockNum > 0)
		{
			// Reached for any type other than the three above, and also after the ColorBomb
			// branch, which does not return. With blockNum above zero, every block of that number
			// is marked for removal.
			float helperTime = helperDelay + _bigStarTime;
			GameObject bigStar = Instantiate(_bigStar, new Vector3(pos.x, pos.y), Quaternion.identity);
			bigStar.transform.localScale = new Vector3(1f, 1f, 1f);

			SoundResource.Instance.PlayColorBomb1(dt + helperDelay);
			bigStar.transform.DOMoveY(0, 0f).SetRelative(true).SetDelay(_bigStarDestroyTime)
				.OnComplete(delegate
				{ 
					SoundResource.Instance.PlayColorBomb2();
					Destroy(bigStar);
				});

			SoundResource.Instance.PlayStarKoong(helperTime + 0.1f);
			
			CameraEffect(helperTime + 0.1f, 0.05f, 1.0f);

			for (int h = 0; h < _arrayBlocks.Length; h++)
			{
				for (int w = 0; w < _arrayBlocks[h].Length; w++)
				{
					if (_arrayBlocks[h][w] != null && !StaticValues.IsNotBlock(_arrayBlocks[h][w]._block._blockType) && !_arrayBlocks[h][w]._block._isObstacle && _arrayBlocks[h][w]._blockNumber == blockNum)
					{
						_arrayBlocks[h][w]._isCheckHMatched = true;
						_arrayBlocks[h][w]._isCheckWMatched = true;
						_arrayBlocks[h][w]._isHelperRemove = true;
						_arrayBlocks[h][w]._isHelperColorRemove = true;
						
						// Blocks flagged _isLastPang keep whatever _delayCount they already had.
						if (!_arrayBlocks[h][w]._isLastPang)
						{
							_arrayBlocks[h][w]._delayCount = delayCount;
						}

						// In this pass every block gets the same hTime, so they all clear
						// together. Example: dt 0.5 and _bigStarTime 1 give 2.7.
						float hTime = dt + 0.6f + 0.6f + _bigStarTime;

						if (hTime > _delayTime)
						{
							_delayTime = hTime;
						}

						_arrayBlocks[h][w]._delayTime = hTime;
						
						GameObject star = Instantiate(_lastStarImage, new Vector3(pos.x, pos.y), Quaternion.identity);
						star.transform.GetComponent<SpriteRenderer>().sortingOrder = 9;
						Vector3[] path = { new Vector3(pos.x, pos.y), new Vector3(w, h) };
						int _w = w;
						int _h = h;

						star.transform.localScale = new Vector3(0, 0, 0);
						star.transform.GetChild(0).localScale = new Vector3(0, 0, 0);
						star.transform.DOScale(new Vector3(3, 3, 3), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.DOPath(path, 0.5f, PathType.CatmullRom).SetDelay(dt + helperTime).SetEase(Ease.Linear);
						star.transform.DOMoveX(0, 0.1f).SetRelative(true).SetDelay(0.5f + dt + helperTime).OnComplete(delegate
						{
							if (_arrayBlocks[_h][_w] != null)
							{
								// On landing, a _starLight is parented to the block so it follows
								// it. It grows to scale 2 in 0.2 seconds and shrinks back from 0.5
								// seconds; its completion destroys both it and the star, which is
								// only hidden meanwhile.
								GameObject starLight = Instantiate(_starLight, new Vector3(0, 0), Quaternion.identity);
								starLight.transform.SetParent(_arrayBlocks[_h][_w].transform);
								starLight.transform.localPosition = new Vector3(0, 0);
								starLight.transform.DOScale(new Vector3(2, 2), 0.2f);
								starLight.transform.DOScale(new Vector3(0, 0), 0.2f).SetDelay(0.5f).OnComplete(delegate
								{
									Destroy(starLight);
									Destroy(star);
								});
								star.SetActive(false);
							}
							else
							{
								// No block is left to light, so the star is destroyed straight
								// away.
								Destroy(star);
							}
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Sweeps row h. Each eligible unmarked cell is timed at dt plus 0.03 seconds per column of
	/// distance from w, then either flagged as a hit obstacle or marked for removal; a vertical
	/// line, bomb or colour bomb found in the row is handled in turn. Example: w 2, i 6 and dt 1
	/// give 1.12.
	/// </summary>
	void CheckItemWLine(float dt, int w, int h)
	{
		for (int i = 0; i < _arrayBlocks[h].Length; i++)
		{
			// MBox obstacles, hurricanes and transparent cells are passed over by the sweep.
			if (_arrayBlocks[h][i] != null &&
			    !StaticValues.IsMBoxObstacle1(_arrayBlocks[h][i]._block._blockType) &&
			    !StaticValues.IsMBoxObstacle2(_arrayBlocks[h][i]._block._blockType) &&
			    !StaticValues.IsHurricane(_arrayBlocks[h][i]._block._blockType) &&
			    !StaticValues.IsTransparent(_arrayBlocks[h][i]._block._blockType))
			{
				// Ordinary blocks always qualify. Non-blocks qualify only when IsTileWeb holds,
				// which already covers bubble and chain obstacles as well as web tiles with
				// _webCount above 1.
				if (!StaticValues.IsNotBlock(_arrayBlocks[h][i]._block._blockType) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[h][i]._block._blockType) && IsTileWeb(h, i)) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[h][i]._block._blockType) && StaticValues.IsBubbleObstacle1(_arrayBlocks[h][i]._block._blockType)) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[h][i]._block._blockType) && StaticValues.IsChainObstacle1(_arrayBlocks[h][i]._block._blockType)))
				{
					// Skipping marked cells is what stops the cross-calls between sweeps from
					// looping: each cell is marked before any sweep it triggers starts.
					if (!_arrayBlocks[h][i]._isCheckHMatched && !_arrayBlocks[h][i]._isCheckWMatched)
					{
						float delayTime = dt + Mathf.Abs((w - i) * 0.03f);
						
						if (delayTime > _delayTime)
						{
							_delayTime = delayTime;
						}
						
						_arrayBlocks[h][i]._delayTime = delayTime;

						//미끄러져 툭
						if (CheckRemoveObstacle(i, h))
						{
							// A cell accepted by CheckRemoveObstacle only has its obstacle hit.
							// Its match flags stay clear, so a later sweep reaching it can time
							// and handle it again.
							_arrayBlocks[h][i]._isRemoveObstacle = true;
						}
						else
						{
							_arrayBlocks[h][i]._isCheckWMatched = true;
							_arrayBlocks[h][i]._isCheckHMatched = true;
							_arrayBlocks[h][i]._isHelperRemove = true;
							
							// A horizontal line met in this row is only removed, with no new
							// sweep. A vertical line with _delayCount below 1 starts a column
							// sweep.
							if (_arrayBlocks[h][i]._delayCount < 1 && _arrayBlocks[h][i]._block._helperType == HelperType.Height1Line)
							{
								int _w = i;
								int _h = h;
								
								// The effect waits in a sequence until this cell's own time. The
								// recursive sweep starts now with that time as its base, so its
								// cells fall due after this one. The sequence stays in _seqList
								// until it completes.
								Sequence seq = DOTween.Sequence();
								_seqList.Add(seq);
								seq.AppendInterval(delayTime);
								seq.AppendCallback(delegate
								{
									if (_arrayBlocks[_h][_w] != null)
									{
										StaticValues._tiles[_h][_w].OnLineVEffect();
										_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
									}
								}).OnComplete(delegate
								{
									_seqList.Remove(seq);
								});
								CheckItemHLine(delayTime, i, h);
							}
							else if (_arrayBlocks[h][i]._delayCount < 1 && _arrayBlocks[h][i]._block._helperType == HelperType.ColorBomb) // 폭탄 체크
							{
								if (!StaticValues.IsBubbleObstacle1(_arrayBlocks[h][i]._block._blockType) &&
								    !StaticValues.IsChainObstacle1(_arrayBlocks[h][i]._block._blockType))
								{
									// Clearing both flags takes the colour bomb back out of this
									// sweep's removal, so later checks can pick it up again. A
									// bubble or chain holding it keeps it marked. Its _delayTime
									// is zeroed either way.
									_arrayBlocks[h][i]._isCheckHMatched = false;
									_arrayBlocks[h][i]._isCheckWMatched = false;
								}

								_arrayBlocks[h][i]._delayTime = 0f;
							}
							else if (_arrayBlocks[h][i]._delayCount < 1 && _arrayBlocks[h][i]._block._helperType == HelperType.Bomb) // 폭탄 체크
							{
								int _w = i;
								int _h = h;
								
								Sequence seq = DOTween.Sequence();
								_seqList.Add(seq);
								seq.AppendInterval(delayTime);
								seq.AppendCallback(delegate
								{
									if (_arrayBlocks[_h][_w] != null)
									{
										// The block number passed to OnBombEffect is read when the
										// effect plays, after the delay.
										StaticValues._tiles[_h][_w].OnBombEffect(_arrayBlocks[_h][_w]._blockNumber);
										_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
										_arrayBlocks[_h][_w].OnBlockScale();
									}
								}).OnComplete(delegate
								{
									_seqList.Remove(seq);
								});
								CheckItemBomb(delayTime, i, h); // 그사람을 중심으로 체크함.
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True for a web tile with _webCount above 1, or for a bubble or chain obstacle; a web with a
	/// count of 1 or less does not count. The method reads _arrayBlocks[h][w]._block without a null
	/// check, so callers pass only occupied cells.
	/// </summary>
	private bool IsTileWeb(int h, int w)
	{
		if (StaticValues._tiles[h][w]._tileType == TileType.Web && StaticValues._tiles[h][w]._webCount > 1)
		{
			return true;
		}

		if (StaticValues.IsBubbleObstacle1(_arrayBlocks[h][w]._block._blockType))
		{
			return true;
		}

		if (StaticValues.IsChainObstacle1(_arrayBlocks[h][w]._block._blockType))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Column counterpart of CheckItemWLine. It runs over rows _bottomIndex[w] to _topIndex[w],
	/// adding 0.03 seconds per row from h. Here a horizontal line found in the column starts a row
	/// sweep, while a vertical one is only removed.
	/// </summary>
	void CheckItemHLine(float dt, int w, int h) // 세로 체크
	{
		for (int i = _bottomIndex[w]; i <= _topIndex[w]; i++) // 세로 체크
		{
			// The -1 guard sits inside the loop, so row -1 is never indexed. With both indexes at
			// -1 the loop runs once and skips; with only the top at -1 it does not run.
			if (_bottomIndex[w] == -1 || _topIndex[w] == -1)
			{
				continue;
			}

			if (_arrayBlocks[i][w] != null &&
			    !StaticValues.IsMBoxObstacle1(_arrayBlocks[i][w]._block._blockType) &&
			    !StaticValues.IsMBoxObstacle2(_arrayBlocks[i][w]._block._blockType) &&
			    !StaticValues.IsHurricane(_arrayBlocks[i][w]._block._blockType) &&
			    !StaticValues.IsTransparent(_arrayBlocks[i][w]._block._blockType))
			{
				if (!StaticValues.IsNotBlock(_arrayBlocks[i][w]._block._blockType) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[i][w]._block._blockType) && IsTileWeb(i, w)) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[i][w]._block._blockType) && StaticValues.IsBubbleObstacle1(_arrayBlocks[i][w]._block._blockType)) ||
				    (StaticValues.IsNotBlock(_arrayBlocks[i][w]._block._blockType) && StaticValues.IsChainObstacle1(_arrayBlocks[i][w]._block._blockType)))
				{
					if (!_arrayBlocks[i][w]._isCheckWMatched && !_arrayBlocks[i][w]._isCheckHMatched)
					{
						float delayTime = dt + Mathf.Abs((h - i) * 0.03f);
						
						if (delayTime > _delayTime)
						{
							_delayTime = delayTime;
						}

						_arrayBlocks[i][w]._delayTime = delayTime;

						//미끄러져 툭
						if (CheckRemoveObstacle(w, i))
						{
							_arrayBlocks[i][w]._isRemoveObstacle = true;
						}
						else
						{
							_arrayBlocks[i][w]._isCheckWMatched = true;
							_arrayBlocks[i][w]._isCheckHMatched = true;
							_arrayBlocks[i][w]._isHelperRemove = true;
							
							if (_arrayBlocks[i][w]._delayCount < 1 && _arrayBlocks[i][w]._block._helperType == HelperType.Width1Line)
							{
								int _w = w;
								int _h = i;

								Sequence seq = DOTween.Sequence();
								_seqList.Add(seq);
								seq.AppendInterval(delayTime);
								seq.AppendCallback(delegate
								{
									if (_arrayBlocks[_h][_w] != null)
									{
										StaticValues._tiles[_h][_w].OnLineHEffect();
										_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
									}
								}).OnComplete(delegate
								{
									_seqList.Remove(seq);
								});
								CheckItemWLine(delayTime, w, i);
							}
							else if (_arrayBlocks[i][w]._delayCount < 1 && _arrayBlocks[i][w]._block._helperType == HelperType.ColorBomb) // 폭탄 체크
							{
								if (!StaticValues.IsBubbleObstacle1(_arrayBlocks[i][w]._block._blockType) &&
								    !StaticValues.IsChainObstacle1(_arrayBlocks[i][w]._block._blockType))
								{
									_arrayBlocks[i][w]._isCheckHMatched = false;
									_arrayBlocks[i][w]._isCheckWMatched = false;
								}

								_arrayBlocks[i][w]._delayTime = 0f;
							}
							else if (_arrayBlocks[i][w]._delayCount < 1 && _arrayBlocks[i][w]._block._helperType == HelperType.Bomb) // 폭탄 체크
							{
								int _w = w;
								int _h = i;
								
								Sequence seq = DOTween.Sequence();
								_seqList.Add(seq);
								seq.AppendInterval(delayTime);
								seq.AppendCallback(delegate
								{
									if (_arrayBlocks[_h][_w] != null)
									{
										StaticValues._tiles[_h][_w].OnBombEffect(_arrayBlocks[_h][_w]._blockNumber);
										_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
										_arrayBlocks[_h][_w].OnBlockScale();
									}
								}).OnComplete(delegate
								{
									_seqList.Remove(seq);
								});
								CheckItemBomb(delayTime, w, i); // 레인보우가 아래로간다음에 그사람을 중심으로 체크함. 
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The bomb at (w, h) blasts the cells around it (_checkPos: the eight neighbours and the four two away) after dt,
	/// like CheckItemWLine does its row: each is broken (or its obstacle hit), and a special piece in the blast fires
	/// in turn.
	/// </summary>
	void CheckItemBomb(float dt, int w, int h)
	{
		// The bomb's own cell is marked first, so nothing triggered from its neighbours sweeps
		// back into it.
		if (_arrayBlocks[h][w] != null)
		{
			_arrayBlocks[h][w]._isCheckWMatched = true;
			_arrayBlocks[h][w]._isCheckHMatched = true;
			_arrayBlocks[h][w]._isHelperRemove = true;
		}
		for (int m = 0; m < _checkPos.Length; m++)
		{
			int row = h + (int)_checkPos[m].y;
			int col = w + (int)_checkPos[m].x;
			// Offsets that land off the board are dropped. Each row is checked against its own
			// length, since rows may differ.
			if (row < 0 || row >= _arrayBlocks.Length || col < 0 || col >= _arrayBlocks[row].Length) continue;
			BlockCover cell = _arrayBlocks[row][col];
			if (cell == null || StaticValues.IsMBoxObstacle1(cell._block._blockType) || StaticValues.IsMBoxObstacle2(cell._block._blockType) ||
			    StaticValues.IsHurricane(cell._block._blockType) || StaticValues.IsTransparent(cell._block._blockType)) continue;
			// There is no separate bubble or chain test here, as IsTileWeb covers both.
			if (StaticValues.IsNotBlock(cell._block._blockType) && !IsTileWeb(row, col)) continue;
			if (cell._isCheckHMatched || cell._isCheckWMatched) continue;

			// Every cell in the blast shares one time, 0.1 seconds after dt, whatever its
			// distance, and _delayTime is raised to 0.3 seconds past that. Example: dt 1.0 times
			// each neighbour at 1.1 and makes _delayTime at least 1.4.
			float delayTime = dt + 0.1f;
			if (delayTime + 0.3f > _delayTime)
			{
				_delayTime = delayTime + 0.3f;
			}
			cell._delayTime = delayTime;
			if (CheckRemoveObstacle(col, row))
			{
				cell._isRemoveObstacle = true;
				// A hit obstacle ends the work on this cell: it stays unmarked, and no helper in
				// it fires from this blast.
				continue;
			}
			cell._isCheckHMatched = true;
			cell._isCheckWMatched = true;
			cell._isHelperRemove = true;
			// Unlike the line sweeps, the blast also sets _isBomb on each cell it marks.
			cell._isBomb = true;

			int _w = col;
			int _h = row;
			// Both line directions fire from a blast. _w and _h copy col and row for the delayed
			// callbacks.
			if (cell._delayCount < 1 && cell._block._helperType == HelperType.Height1Line)
			{
				Sequence seq = DOTween.Sequence();
				_seqList.Add(seq);
				seq.AppendInterval(delayTime).AppendCallback(delegate
				{
					if (_arrayBlocks[_h][_w] == null) return;
					StaticValues._tiles[_h][_w].OnLineVEffect();
					_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
				}).OnComplete(delegate { _seqList.Remove(seq); });
				CheckItemHLine(delayTime, col, row);
			}
			else if (cell._delayCount < 1 && cell._block._helperType == HelperType.Width1Line)
			{
				Sequence seq = DOTween.Sequence();
				_seqList.Add(seq);
				seq.AppendInterval(delayTime).AppendCallback(delegate
				{
					if (_arrayBlocks[_h][_w] == null) return;
					StaticValues._tiles[_h][_w].OnLineHEffect();
					_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
				}).OnComplete(delegate { _seqList.Remove(seq); });
				CheckItemWLine(delayTime, col, row);
			}
			else if (cell._delayCount < 1 && cell._block._helperType == HelperType.ColorBomb)
			{
				// As in the line sweeps: the colour bomb is left to be matched and fired later, unless held.
				if (!StaticValues.IsBubbleObstacle1(cell._block._blockType) && !StaticValues.IsChainObstacle1(cell._block._blockType))
				{
					cell._isCheckHMatched = false;
					cell._isCheckWMatched = false;
				}
				cell._delayTime = 0f;
			}
			else if (cell._delayCount < 1 && cell._block._helperType == HelperType.Bomb)
			{
				Sequence seq = DOTween.Sequence();
				_seqList.Add(seq);
				seq.AppendInterval(delayTime).AppendCallback(delegate
				{
					if (_arrayBlocks[_h][_w] == null) return;
					StaticValues._tiles[_h][_w].OnBombEffect(_arrayBlocks[_h][_w]._blockNumber);
					_arrayBlocks[_h][_w]._transform.DOMoveZ(-1f, 0);
					_arrayBlocks[_h][_w].OnBlockScale();
				}).OnComplete(delegate { _seqList.Remove(seq); });
				// Nested bombs recurse. The recursion ends because each cell is marked before the
				// call, so the next blast skips it at the flag check.
				CheckItemBomb(delayTime, col, row);
			}
		}
	}
}
