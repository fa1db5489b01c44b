// Stand-in for UnityEngine.Transform and RectTransform: parent, children in sibling order, local and world position,
// rotation and scale, GetChild, Find/FindChild. On a placeholder object a missing child is added blank.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale per transform and derives world values by walking
    /// the parent chain. SetParent moves the transform between child lists and reports the move to
    /// the engine.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        [NonSerialized] internal Vector3 _localPosition;
        [NonSerialized] internal Quaternion _localRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 _localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || ReferenceEquals(p, _parent)) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = _gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            Engine.Reparented(_gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != _gameObject.activeInHierarchy) Engine.ActivationChanged(_gameObject, !wasActive);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Transform GetChild(int index)
        {
            // Unity throws for any index past the last child. In this stub, a placeholder first
            // gets blank children up to that index.
            if (_gameObject._placeholder)
                while (_children.Count <= index) Placeholders.Child(this, "Child" + _children.Count);
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children) if (c.name == part) { next = c; break; }
                // Unity's Find gives null for a missing name. In this stub, a placeholder makes
                // the child instead.
                if (next == null && t._gameObject._placeholder) next = Placeholders.Child(t, part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public void SetSiblingIndex(int i)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(i, 0, _parent._children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void DetachChildren() { foreach (Transform c in _children.ToArray()) c.SetParent(null); }
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
            set => _localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }
        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;
        public Vector3 position
        {
            get => TransformPoint(Vector3.zero, true);
            set
            {
                if (_parent == null) { _localPosition = value; return; }
                Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                Vector3 s = _parent.lossyScale;
                _localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        Vector3 TransformPoint(Vector3 p, bool self)
        {
            Vector3 local = self ? _localPosition : p;
            if (!self) return position + rotation * Vector3.Scale(lossyScale, p);
            return _parent != null ? _parent.TransformPoint(local, false) : local;
        }
    }

    public class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 _sizeDelta = new Vector2(100, 100);
        [NonSerialized] internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // In Unity this is measured from the anchors and pivot. Here it is only the local x
            // and y, so anchors and pivot are ignored.
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
