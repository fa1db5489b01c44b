/*
 * Starts one DOTween animation on this object's transform when Unity calls Start, using settings
 * filled in on the component. m_tweenType picks which property moves. The same chain then applies
 * relative mode, easing and delay, and adds endless looping when m_isLoop is set. Settings changed
 * after Start have no effect on the tween already running. OnDestroy kills whatever tweens still
 * target the transform.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tweener : MonoBehaviour
{
    /// <summary>
    /// A value that matches none of the branches in Start starts no tween.
    /// </summary>
    public TweenType m_tweenType;
    public Ease m_easeType;
    /// <summary>
    /// Target position, Euler angles in degrees or scale; with m_isRelative it is an offset, so a
    /// start of (0,2,0) and a value of (1,0,0) ends at (1,2,0).
    /// </summary>
    public Vector3 m_value;
    public bool m_isLoop;
    public bool m_isRelative;
    public float m_duration;
    /// <summary>
    /// Seconds to wait before the tween begins.
    /// </summary>
    public float m_delay;
    /// <summary>
    /// Only read when m_isLoop is true.
    /// </summary>
    public LoopType m_loopType;

    public Tweener()
    {
    }

    private void Start()
    {
        if (m_tweenType == TweenType.Position)
        {
            // A loop count of -1 repeats forever, so this tween runs until it is killed.
            if (m_isLoop)
                transform.DOMove(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DOMove(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.LocalPosion)
        {
            // Moves in the parent's space rather than world space.
            if (m_isLoop)
                transform.DOLocalMove(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DOLocalMove(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.AnchoredPosion)
        {
            // Needs a RectTransform; m_value converts to a Vector2 here, so its z component is
            // ignored.
            if (m_isLoop)
                transform.rectTransform()
                    .DOAnchorPos(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.rectTransform()
                    .DOAnchorPos(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.Rotation)
        {
            // RotateMode.Fast takes the shortest route to the target angles.
            if (m_isLoop)
                transform.DORotate(m_value, m_duration, RotateMode.Fast)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DORotate(m_value, m_duration, RotateMode.Fast)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.LocalRotation)
        {
            // Same as Rotation but in the parent's space.
            if (m_isLoop)
                transform.DOLocalRotate(m_value, m_duration, RotateMode.Fast)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DOLocalRotate(m_value, m_duration, RotateMode.Fast)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.Scale)
        {
            // DOScale drives localScale, the only scale a transform can set.
            if (m_isLoop)
                transform.DOScale(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DOScale(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
        else if (m_tweenType == TweenType.LocalScale)
        {
            // Runs the same DOScale call as the Scale branch, so both settings animate the same
            // value.
            if (m_isLoop)
                transform.DOScale(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay)
                    .SetLoops(-1, m_loopType);
            else
                transform.DOScale(m_value, m_duration)
                    .SetRelative(m_isRelative)
                    .SetEase(m_easeType)
                    .SetDelay(m_delay);
        }
    }

    /// <summary>
    /// Looping tweens never end on their own, so they are killed here together with any unfinished
    /// tween on the transform.
    /// </summary>
    private void OnDestroy()
    {
        transform.DOKill();
    }
}
