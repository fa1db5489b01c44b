/*
 * Scrolls the main camera vertically over a map with touch drags, glides it after release, and
 * shows or hides the map's images by their distance from the camera. EasyTouch events drive
 * OnDragStart, OnDraging and OnDragEnd in turn: a drag moves the camera directly between 0 and an
 * upper bound, and a release tweens it with DOTween using a speed measured since the last change
 * of direction. The shared _isTouched flag is set when a drag starts and cleared when its glide
 * ends, and while it is set OnChangeScrollPosY leaves the camera alone. OnInitScrollPosY,
 * OnChangeScrollPosY and OnScrollValueChange turn an outside scroll value into a camera height,
 * and ShowImages runs after every camera move.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class ScrollPanel : MonoBehaviour
{
    /// <summary>
    /// Each child is expected to hold, as its first child, an object with a MapImage component and
    /// at least 30 children of its own, which ShowImages toggles.
    /// </summary>
    public RectTransform _scrollContent;
    /// <summary>
    /// The scroll bound is this height minus 1365.333, recomputed at each drag start and position
    /// call.
    /// </summary>
    public float _scrollOriginHeight;
    public float _scrollMaxHeight;

    bool _isTouched;

    float m_startPos;
    float m_endPos;


    /// <summary>
    /// Time summed over the drag events since m_downPos was last reset, used as the stroke's
    /// duration when the glide speed is worked out.
    /// </summary>
    float m_startDeltaTime;
    /// <summary>
    /// The y movement of the previous drag event, whose sign shows a reversal of direction.
    /// </summary>
    float m_v1;

    static ScrollPanel _instance;

    /// <summary>
    /// Counts drag events in a row with no y movement; three or more cancel the glide on release.
    /// </summary>
    int m_vZeroCount;

    /// <summary>
    /// Scaled touch position where the current stroke started, reset whenever the finger stops or
    /// turns back.
    /// </summary>
    Vector2 m_downPos = new Vector2();
    Vector2 m_dragPos = new Vector2();
    /// <summary>
    /// Scaled position of the previous drag event.
    /// </summary>
    Vector2 m_dragingPos = new Vector2();

    /// <summary>
    /// Returns the component found in the scene, or else creates one on a new "ScrollView" object
    /// kept across scene loads.
    /// </summary>
    public static ScrollPanel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ScrollPanel)) as ScrollPanel;
                if (_instance == null)
                {
                    _instance = new GameObject("ScrollView").AddComponent(typeof(ScrollPanel)) as ScrollPanel;
                    DontDestroyOnLoad(_instance);
                }
            }
            return _instance;
        }
    }

    void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_SwipeStart += OnDragStart;
        EasyTouch.On_Swipe += OnDraging;
        EasyTouch.On_SwipeEnd += OnDragEnd;
    }

    /// <summary>
    /// Unsubscribing here and again in OnDestroy does no harm, since removing a handler that is not
    /// attached leaves a C# event as it was.
    /// </summary>
    void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_SwipeStart -= OnDragStart;
        EasyTouch.On_Swipe -= OnDraging;
        EasyTouch.On_SwipeEnd -= OnDragEnd;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_SwipeStart -= OnDragStart;
        EasyTouch.On_Swipe -= OnDraging;
        EasyTouch.On_SwipeEnd -= OnDragEnd;
    }

    /// <summary>
    /// Objects farther than 3000 units above or below the camera are hidden and told
    /// SetImage(false), and nearer ones are shown with SetImage(true), only when their state
    /// changes; within a shown object, its first 30 children are toggled by a tighter 1200-unit
    /// band.
    /// </summary>
    public void ShowImages()
    {
        for (int i = 0; i < _scrollContent.childCount; i++)
        {
            if (_scrollContent.GetChild(i).position.y > Camera.main.transform.position.y + 3000f || _scrollContent.GetChild(i).position.y < Camera.main.transform.position.y - 3000f)
            {
                if (_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
                {
                    _scrollContent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    _scrollContent.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(false);
                }
            }
            else
            {
                if (!_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
                {
                    _scrollContent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    _scrollContent.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(true);
                }
            }

            if (_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
            {
                for (int j = 0; j < 30; j++)
                {
                    if (_scrollContent.GetChild(i).GetChild(0).GetChild(j).position.y > Camera.main.transform.position.y + 1200f || _scrollContent.GetChild(i).GetChild(0).GetChild(j).position.y < Camera.main.transform.position.y - 1200f)
                    {
                        if (_scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.activeSelf)
                        {
                            _scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!_scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.activeSelf)
                        {
                            _scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public void OnTouchStart(Gesture g)
    {
        if (StaticValues._isOnPromotionPanel)
        {
            return;
        }

        if (MapUIObjects.Instance._panelsParent != null && MapUIObjects.Instance._panelsParent.childCount > 0)
        {
            return;
        }

        if (MapUIEvent.Instance._isActiveSide)
        {
            return;
        }

        // A new touch clears the stall count and stops any running glide, so touching the screen
        // halts the camera where it is.
        m_vZeroCount = 0;

        MapUIEvent.Instance._isScrolling = false;
        Camera.main.transform.DOKill();
    }

    public void OnTouchUp(Gesture g)
    {
        if (StaticValues._isOnPromotionPanel)
        {
            return;
        }
    }

    public void OnDragStart(Gesture g)
    {
        if (StaticValues._isOnPromotionPanel)
        {
            return;
        }

        if (MapUIObjects.Instance._panelsParent != null && MapUIObjects.Instance._panelsParent.childCount > 0)
        {
            return;
        }

        if (MapUIEvent.Instance._isActiveSide)
        {
            return;
        }

        _isTouched = true;

        // k works out to 1365 / (width * 1.775), so the scale depends only on the screen width;
        // for a width of 1080, k is about 0.712.
        float k = (float)Screen.height / (float)Screen.width / 1.775f;
        k = k * 1365f / Screen.height;

        m_downPos = g.position * k;
        m_dragingPos = g.position * k;

        // Time starts at this frame's delta, and OnDraging adds to it.
        m_startDeltaTime = Time.deltaTime;

        _scrollMaxHeight = _scrollOriginHeight - 1365.333f;

        // The last drag's glide and the sequence that would end its hold are both stopped, so
        // they don't release this drag early.
        Camera.main.transform.DOKill();
        DOTween.Kill(this);
    }

    public void OnDraging(Gesture g)
    {
        if (StaticValues._isOnPromotionPanel)
        {
            return;
        }

        if (MapUIObjects.Instance._panelsParent != null && MapUIObjects.Instance._panelsParent.childCount > 0)
        {
            return;
        }

        if (MapUIEvent.Instance._isActiveSide)
        {
            return;
        }

        float k = (float)Screen.height / (float)Screen.width / 1.775f;
        k = k * 1365f / Screen.height;

        m_dragPos = g.position * k;

        Vector3 _v3 = Camera.main.transform.position;
        // The camera moves against the finger: a drag of 10 scaled units upward lowers the
        // camera's y by 10.
        var scrollHeight = _v3.y - (m_dragPos.y - m_dragingPos.y);
        // The upper bound is _scrollMaxHeight plus twice (682.6 minus the orthographic size); with
        // a size of 600 that adds 165.2, and with a size of 682.6 it adds nothing.
        if(scrollHeight > _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f))
        {
            scrollHeight = _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f);
        }
        if(scrollHeight < 0f)
        {
            scrollHeight = 0f;
        }
        Camera.main.transform.position = new Vector3(_v3.x, scrollHeight, _v3.z);

        m_startDeltaTime += Time.deltaTime;

        // This test must read m_v1 before it is updated below. If the finger has not moved from
        // the stroke's start, or the new movement runs against the last one, the stroke restarts
        // here, so the glide speed reflects only the latest direction.
        if (((m_dragPos.y - m_downPos.y) == 0) || ((m_dragPos.y - m_downPos.y) * m_v1) < 0)
        {
            m_downPos = m_dragPos;

            m_startDeltaTime = Time.deltaTime;
        }


        m_v1 = m_dragPos.y - m_dragingPos.y;

        if (m_v1 == 0f)
        {
            m_vZeroCount++;
        }
        else
        {
            m_vZeroCount = 0;
        }


        // Saved only after m_v1 is taken from it, so the next event measures its step from this
        // one.
        m_dragingPos = m_dragPos;

        ShowImages();
    }

    public void OnDragEnd(Gesture g)
    {
        // A drag that a panel or the side view interrupted ends without a glide, and lets go of
        // the map.
        if (StaticValues._isOnPromotionPanel)
        {
            _isTouched = false;
            return;
        }

        if (MapUIObjects.Instance._panelsParent != null && MapUIObjects.Instance._panelsParent.childCount > 0)
        {
            _isTouched = false;
            return;
        }

        if (MapUIEvent.Instance._isActiveSide)
        {
            _isTouched = false;
            return;
        }

        // The speed is taken over a fifth of the stroke time, and the glide distance below
        // multiplies it by 0.2, so the glide equals the stroke's distance divided by its seconds.
        // For example, an upward stroke of 100 scaled units over 0.5 s gives v = -1000 and s =
        // -200.
        float v = 0;

        float k = (float)Screen.height / (float)Screen.width / 1.775f;
        k = k * 1365f / Screen.height;

        if (m_startDeltaTime > 0f)
        {
            v = ((m_downPos.y - m_dragingPos.y) / (m_startDeltaTime / 5f));//速度
        }

        // A finger held still for three drag events before release leaves no glide.
        if (m_vZeroCount >= 3)
        {
            v = 0;
        }


        // From here on, this field is only the 0.2 factor for the glide distance; the next drag
        // start sets it again.
        m_startDeltaTime = 0.2f;

        var s = v * m_startDeltaTime;


        Vector3 _vTemp = Camera.main.transform.position;

        Vector3 _v3 = Camera.main.transform.position;
        // A camera at or past the upper bound eases back to it over 2 seconds and keeps the hold
        // for as long.
        if (_v3.y >= _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f))
        {
            Camera.main.transform.DOMoveY((_scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f)), 2f).SetEase(Ease.OutExpo).OnUpdate(delegate{
                ShowImages();
            });

            // _isTouched stays true for the length of the glide, which holds off
            // OnChangeScrollPosY until then; a new drag stops this sequence (it targets the panel).
            Sequence _s = DOTween.Sequence().SetTarget(this);
            _s.AppendInterval(2f);
            _s.AppendCallback(delegate ()
            {
                _isTouched = false;
            });
        }

        Vector3 _vv3 = Camera.main.transform.position;
        // A camera at or below 0 eases to 0 the same way.
        if (_vv3.y <= 0f)
        {
            Camera.main.transform.DOMoveY(0f, 2f).SetEase(Ease.OutExpo).OnUpdate(delegate {
                ShowImages();
            });

            Sequence _s = DOTween.Sequence().SetTarget(this);
            _s.AppendInterval(2f);
            _s.AppendCallback(delegate ()
            {
                _isTouched = false;
            });
        }

        Vector3 _vvv3 = Camera.main.transform.position;
        // Only a camera strictly between the bounds glides: it goes to its release height plus s,
        // clamped to the bounds, over 4 seconds.
        if (_vvv3.y < _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f))
        {
            if (Camera.main.transform.position.y > 0f)
            {
                float targetY = _vTemp.y + s;
                if (targetY >= _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f))
                {
                    targetY = _scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f);
                }
                else if(targetY <= 0f)
                {
                    targetY = 0f;
                }

                Camera.main.transform.DOMoveY(targetY, 4f).SetEase(Ease.OutExpo).OnUpdate(delegate {
                    ShowImages();
                });

                Sequence _s = DOTween.Sequence().SetTarget(this);
                _s.AppendInterval(4f);
                _s.AppendCallback(delegate ()
                {
                    _isTouched = false;
                });
            }
        }
    }


    public void OnInitScrollPosY(float pos)
    {
        _scrollMaxHeight = _scrollOriginHeight - 1365.333f;

        Vector3 _v3 = Camera.main.transform.position;

        // The position is scaled by pos / -_scrollMaxHeight, so a negative pos counts up from the
        // bottom; with _scrollMaxHeight 5000, orthographic size 682.6 and pos -2500, the height is
        // 2500. A positive pos gives a negative height, which is raised to 0.
        var scrollHeight = (_scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f)) * (pos / -_scrollMaxHeight);
        if (scrollHeight < 0f)
        {
            scrollHeight = 0f;
        }
        Camera.main.transform.position = new Vector3(_v3.x, scrollHeight, _v3.z);
    }

    /// <summary>
    /// Uses the same mapping as OnInitScrollPosY, but moves the camera with a 1-second linear
    /// tween, and only when no drag or glide holds _isTouched.
    /// </summary>
    public void OnChangeScrollPosY(float pos)
    {
        _scrollMaxHeight = _scrollOriginHeight - 1365.333f;
        Vector3 _v3 = Camera.main.transform.position;
        var scrollHeight = (_scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f)) * (pos / -_scrollMaxHeight);
        if (scrollHeight < 0f)
        {
            scrollHeight = 0f;
        }

        if(!_isTouched)
        {
            Camera.main.transform.DOMoveY(scrollHeight, 1f).SetEase(Ease.Linear).OnUpdate(delegate {
                ShowImages();
            });
        }
    }

    /// <summary>
    /// Here the bound comes from the content's sizeDelta height, and pos.y is a fraction of the
    /// upper bound: with pos.y 0.5, the camera goes to half of it. Camera tweens are stopped first
    /// so that they don't override the position.
    /// </summary>
    public void OnScrollValueChange(Vector2 pos)
    {
        _scrollMaxHeight = _scrollContent.sizeDelta.y - 1365.333f;

        Vector3 _v3 = Camera.main.transform.position;

        Camera.main.transform.DOKill();
        Camera.main.transform.position = new Vector3(_v3.x, (_scrollMaxHeight + ((682.6f - Camera.main.orthographicSize) * 2f)) * pos.y, _v3.z);

        // The same showing and hiding as ShowImages, run against the new camera position.
        for (int i = 0; i < _scrollContent.childCount; i++)
        {
            if (_scrollContent.GetChild(i).position.y > Camera.main.transform.position.y + 3000f || _scrollContent.GetChild(i).position.y < Camera.main.transform.position.y - 3000f)
            {
                if (_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
                {
                    _scrollContent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    _scrollContent.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(false);
                }
            }
            else
            {
                if (!_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
                {
                    _scrollContent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    _scrollContent.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(true);
                }
            }

            if (_scrollContent.GetChild(i).GetChild(0).gameObject.activeSelf)
            {
                for (int j = 0; j < 30; j++)
                {
                    if (_scrollContent.GetChild(i).GetChild(0).GetChild(j).position.y > Camera.main.transform.position.y + 1200f || _scrollContent.GetChild(i).GetChild(0).GetChild(j).position.y < Camera.main.transform.position.y - 1200f)
                    {
                        if (_scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.activeSelf)
                        {
                            _scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!_scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.activeSelf)
                        {
                            _scrollContent.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
