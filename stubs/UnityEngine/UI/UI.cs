// Stand-in for UnityEngine.UI and UnityEngine.Events: the UI components keep their state (text, sprite, colour,
// clicks) for the host's screen and commands; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events call their persistent (target, method) listeners through the engine's message call
    /// before the added delegates. Each call runs over a snapshot list, so a listener can add or
    /// remove listeners during a call. Toggle and ToggleGroup turn the other grouped toggles off
    /// when one turns on. InputField trims its text to the limit and mirrors it into its Text
    /// component.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>Calls wired in a scene or prefab (target and method name); they survive Instantiate, pointing into the copy.</summary>
        internal readonly List<(Object target, string method)> _persistent = new List<(Object, string)>();
        public void AddPersistentListener(Object target, string method) => _persistent.Add((target, method));
        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, method) in _persistent.ToArray())
                if (target) StandIn.Engine.CallMessage(target, method, args);
        }
        public void RemoveAllListeners() => Clear();
        protected abstract void Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        protected override void Clear() => _listeners.Clear();
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in _listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        protected override void Clear() => _listeners.Clear();
        public void Invoke(T0 arg) { InvokePersistent(arg); foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        Graphic _targetGraphic;
        /// <summary>The graphic a scene's button shows: its own Image unless another is set.</summary>
        public Graphic targetGraphic { get => _targetGraphic ?? GetComponent<Image>(); set => _targetGraphic = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        [SerializeField] internal ToggleGroup _group;
        public ToggleGroup group
        {
            get => _group;
            set { _group = value; if (m_IsOn) _group?.NotifyOn(this); }
        }
        /// <summary>Setting it raises onValueChanged when it changes; a group turns the others off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                if (!value && _group != null && !_group.allowSwitchOff && _group.ActiveCount() == 1) return;
                m_IsOn = value;
                if (value) _group?.NotifyOn(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        /// <summary>The live toggles that name this group.</summary>
        System.Collections.Generic.IEnumerable<Toggle> Toggles => System.Linq.Enumerable.Where(FindObjectsOfType<Toggle>(), t => t._group == this);
        public bool allowSwitchOff { get; set; }
        internal int ActiveCount() => System.Linq.Enumerable.Count(Toggles, t => t.isOn);
        internal void NotifyOn(Toggle on) { foreach (Toggle t in System.Linq.Enumerable.ToArray(Toggles)) if (t != on && t.isOn) { bool keep = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = keep; } }
        public void SetAllTogglesOff() { bool keep = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in System.Linq.Enumerable.ToArray(Toggles)) t.isOn = false; allowSwitchOff = keep; }
        public bool AnyTogglesOn() => ActiveCount() > 0;
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }
        public int characterLimit { get; set; }
        /// <summary>Setting it cuts it to characterLimit (0: none), shows it in the text component and raises
        /// onValueChanged when it changes.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
