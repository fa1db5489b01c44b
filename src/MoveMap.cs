using UnityEngine;
using DG.Tweening;

/// <summary>
/// Scrolls the main camera vertically by swipe, then lets it glide on with an eased tween after the
/// finger lifts.
/// </summary>
public class MoveMap : MonoBehaviour
{
    private Vector3 _beginPos = new Vector3();
    private Vector3 _endPos = new Vector3();

    private bool _isTouchable = true;

    public void OnSwipeStart(HedgehogTeam.EasyTouch.Gesture g)
    {
        // Stopping the running glide lets a new swipe take over the camera at once instead of
        // fighting the tween. The glide's tween is on the camera's transform, and a glide
        // stopped this way gives the next one its turn.
        Camera.main.transform.DOKill();
        _isTouchable = true;

        // Screen points are turned into world points at depth 1 so finger movement maps to world
        // units.
        var v_curScreenPos = new Vector3(g.position.x, g.position.y, 1f);
        Vector3 v_curWorldPos = Camera.main.ScreenToWorldPoint(v_curScreenPos);
        _beginPos = v_curWorldPos;
    }

    public void OnSwipe(HedgehogTeam.EasyTouch.Gesture g)
    {
        var v_curScreenPos = new Vector3(g.position.x, g.position.y, 1f);
        Vector3 v_curWorldPos = Camera.main.ScreenToWorldPoint(v_curScreenPos);
        // The offset is taken from the swipe start but applied to the camera every frame, so the
        // motion builds up while the finger is held away from its start.
        MoveCamera(v_curWorldPos.y - _beginPos.y);

        _endPos = v_curWorldPos - _beginPos;
    }

    public void OnSwipeEnd(HedgehogTeam.EasyTouch.Gesture g)
    {
        // A new glide starts only after the last one has finished.
        if (_isTouchable == true)
            MoveCameraDst(_endPos.y);
    }

    private void MoveCamera(float posY)
    {
        // The camera moves down only while it sits at or above y 0; once below, only swipes that
        // bring it back up move it.
        if (Camera.main.transform.position.y >= 0f || posY < 0f)
            Camera.main.transform.position += new Vector3(0f, -posY);
    }

    private void MoveCameraDst(float posY)
    {
        var v_curPos = Camera.main.transform.position;
        if (v_curPos.y >= 0f || posY < 0f)
        {
            _isTouchable = false;
            // The camera glides on by the last swipe offset over 1 second. With an offset of 2
            // units upward, it eases toward 2 units lower.
            Camera.main.transform.DOMoveY(Camera.main.transform.position.y - posY, 1.0f)
                .SetEase(Ease.OutExpo).OnComplete(
                () =>
                {
                    _isTouchable = true;
                });
        }
    }
}
