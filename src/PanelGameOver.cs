/*
 * Lets the player drag this panel, moving it each frame by the pointer's change since the last
 * frame. On release it tweens back over half a second to the anchored position recorded in Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PanelGameOver : MonoBehaviour {

	private Vector2 _startPos;
	private Vector2 _originPos;

	void Start() {
		_originPos = transform.rectTransform().anchoredPosition;
	}

	void OnMouseDown()
	{
		_startPos = Input.mousePosition;
	}

	void OnMouseDrag()
	{
		Vector2 newPos = new Vector2((Input.mousePosition.x - _startPos.x), (Input.mousePosition.y - _startPos.y));

		transform.rectTransform().anchoredPosition += newPos;

		_startPos = Input.mousePosition;
	}

	void OnMouseUp()
	{
		transform.rectTransform ().DOAnchorPos (_originPos, 0.5f);
	}
}
