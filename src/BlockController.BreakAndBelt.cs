/*
 * Schedules the block fall after a match or hammer use, and traces conveyor-belt tiles back to
 * where a chain starts. Remove_N_move raises the shared match and combo flags, then queues
 * MoveBlocks on a DOTween sequence that is kept in _seqList until it finishes. FindStartBelt walks
 * recursively against each belt tile's direction. It uses (-100, -100) as a "no belt here"
 * sentinel, so each caller can fall back to its own position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public partial class BlockController : MonoBehaviour
{
	/// <summary>
	/// Returns true only when a fall was queued, meaning a match was found or the hammer item is
	/// selected. Otherwise it changes no state.
	/// </summary>
	private bool Remove_N_move()
	{
		bool isFallScheduled = false;
		if (CheckMatch() > 0 || StaticValues._selectedItemNum == BlockType.ItemHammer)
		{
			// controll to even not combo to run hammer
			isFallScheduled = true;
			// The flag and the combo count are set at once, not when the delay ends, so they
			// already apply while the sequence waits.
			StaticValues._isCheckingMatch = true;
			StaticValues._comboCount++;
			Sequence innerSeq = DOTween.Sequence();
			// The sequence stays in _seqList until OnComplete removes it, so the list holds only
			// the sequences that are still running.
			_seqList.Add(innerSeq);
			float delay = _breakDelayTime;
			// For example, with a helper colour delete the delay becomes _helperColorBreakTime +
			// _delayTime, replacing _breakDelayTime. A plain helper delete adds _helperBreakTime
			// and _delayTime to _breakDelayTime.
			if (_isHelperDelete)
			{
				delay = _breakDelayTime + _helperBreakTime + _delayTime;
				if (_isHelperColorDelete)
				{
					delay = _helperColorBreakTime + _delayTime;
				}
				// The helper flags and _delayTime are cleared here, so the longer helper delay
				// applies to one fall only.
				_isHelperDelete = false;
				_isHelperColorDelete = false;
				_delayTime = 0f;
			}
			innerSeq.AppendInterval(delay);
			innerSeq.AppendCallback(delegate
			{
				MoveBlocks();
			});
			innerSeq.OnComplete(delegate
			{
				_seqList.Remove(innerSeq);
			});
		}
		return isFallScheduled;
	}

	/// <summary>
	/// Returns the first tile of the belt chain that ends at endPos, or (-100, -100) if endPos is
	/// inside the grid but not a belt tile.
	/// </summary>
	private Vector2 FindStartBelt(Vector2 endPos)
	{
		Vector2 result = default(Vector2);
		// A position outside the grid skips every check and returns default(Vector2), which is (0,
		// 0), not the sentinel.
		if (endPos.y >= 0f && endPos.y < StaticValues._blockLineCount && endPos.x >= 0f && endPos.x < StaticValues._tileChildCount)
		{
			// Take a row with MoveRight at x = 2, 3 and 4 and a plain tile at x = 1. A call at (4,
			// y) recurses to (3, y), then (2, y), then (1, y), which returns the sentinel. (2, y)
			// then keeps itself, and (2, y) is passed back up.
			if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveRight)
			{
				if (endPos.x - 1f >= 0f)
				{
					result = FindStartBelt(new Vector2(endPos.x - 1f, endPos.y));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				// A sentinel from the neighbour means this tile is where the chain starts.
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveLeft)
			{
				if (endPos.x + 1f < StaticValues._tileChildCount)
				{
					result = FindStartBelt(new Vector2(endPos.x + 1f, endPos.y));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveUp)
			{
				if (endPos.y - 1f >= 0f)
				{
					result = FindStartBelt(new Vector2(endPos.x, endPos.y - 1f));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveDown)
			{
				if (endPos.y + 1f < StaticValues._blockLineCount)
				{
					result = FindStartBelt(new Vector2(endPos.x, endPos.y + 1f));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveRightCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveRightUpCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveRightDownCross)
			{
				// Horizontal cross tiles look for a feeding belt below first and above second. The
				// upward search runs only if the downward one found nothing.
				if (endPos.y + 1f < StaticValues._blockLineCount)
				{
					result = FindStartBelt(new Vector2(endPos.x, endPos.y + 1f));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					if (endPos.y - 1f >= 0f)
					{
						result = FindStartBelt(new Vector2(endPos.x, endPos.y - 1f));
					}
					else
					{
						result = new Vector2(-100f, -100f);
					}
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveLeftCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveLeftUpCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveLeftDownCross)
			{
				if (endPos.y + 1f < StaticValues._blockLineCount)
				{
					result = FindStartBelt(new Vector2(endPos.x, endPos.y + 1f));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					if (endPos.y - 1f >= 0f)
					{
						result = FindStartBelt(new Vector2(endPos.x, endPos.y - 1f));
					}
					else
					{
						result = new Vector2(-100f, -100f);
					}
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveUpCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveUpLeftCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveUpRightCross)
			{
				// Vertical cross tiles look right first and then left.
				if (endPos.x + 1f < StaticValues._tileChildCount)
				{
					result = FindStartBelt(new Vector2(endPos.x + 1f, endPos.y));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					if (endPos.x - 1f >= 0f)
					{
						result = FindStartBelt(new Vector2(endPos.x - 1f, endPos.y));
					}
					else
					{
						result = new Vector2(-100f, -100f);
					}
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else if (StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveDownCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveDownLeftCross || StaticValues._tiles[(int)endPos.y][(int)endPos.x]._tileType == TileType.MoveDownRightCross)
			{
				if (endPos.x + 1f < StaticValues._tileChildCount)
				{
					result = FindStartBelt(new Vector2(endPos.x + 1f, endPos.y));
				}
				else
				{
					result = new Vector2(-100f, -100f);
				}
				if (result.x == -100f && result.y == -100f)
				{
					if (endPos.x - 1f >= 0f)
					{
						result = FindStartBelt(new Vector2(endPos.x - 1f, endPos.y));
					}
					else
					{
						result = new Vector2(-100f, -100f);
					}
				}
				if (result.x == -100f && result.y == -100f)
				{
					result = endPos;
				}
			}
			else
			{
				// Non-belt tiles return the sentinel so that the calling belt tile becomes the
				// start.
				result = new Vector2(-100f, -100f);
			}
		}
		return result;
	}
}
