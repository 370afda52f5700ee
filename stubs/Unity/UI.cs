// Stand-in for Unity's UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: events
// with persistent (prefab-wired) and runtime listeners, the event system and its handler
// interfaces, and the UI components that the app binds (Graphic, Image, RawImage, Text, Button,
// InputField, Slider, ScrollRect). Not Unity; written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener wired in a prefab: a method of a component, called by name.</summary>
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string arg;
        internal void Invoke(object[] args)
        {
            if (!target) return;
            var m = target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg != null ? 1 : args.Length));
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            m.Invoke(target, arg != null ? new object[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) } : args);
        }
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();
        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p => new PersistentCall { target = (Object)Prefab.CopyValue(p.target, map), method = p.method, arg = p.arg }).ToList();
            return copy;
        }
        protected void InvokePersistent(params object[] args)
        {
            foreach (var p in persistent.ToArray()) p.Invoke(args);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent();
            foreach (var c in calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        /// <summary>
        /// Invoke is internal here, so app code cannot raise such an event itself, unlike Unity's
        /// public Invoke.
        /// </summary>
        internal void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var c in calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        internal Vector2 delta;
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;
        void Awake() => current = this;
        /// <summary>True while the touch that the host started lies on an object of the UI.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            // The pointer id is ignored, and any object the host's current touch lies on counts
            // when it or a parent has a RectTransform. Unity asks about the pointer with that id
            // and what a raycaster hit.
            var over = Input.pointerTarget;
            return over != null && over.GetComponentInParent<RectTransform>() != null;
        }
    }

    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.Where(e => e.eventID == id)) e.callback.Invoke(data);
        }
        /// <summary>
        /// Only pointer down, up and click reach Execute, so entries for any other event type never
        /// fire here, unlike Unity's EventTrigger.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        internal RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount = 1f;
        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        /// <summary>
        /// Starts at 30, where Unity's Text starts at 14.
        /// </summary>
        public int fontSize = 30;

        /// <summary>Lines times 1.5 font sizes a line: a character of CJK or full width takes one
        /// font size across, any other half; a line wraps at the rect's width.</summary>
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : float.MaxValue;
                int lines = 0;
                foreach (var line in (text ?? "").Split('\n'))
                {
                    float w = line.Sum(ch => ch > 0x2E7F ? fontSize : fontSize / 2f);
                    lines += Math.Max(1, (int)Math.Ceiling(w / Math.Max(width, 1)));
                }
                return lines * fontSize * 1.5f;
            }
        }
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class SubmitEvent : Events.UnityEvent<string> { }

        public string text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public bool isFocused { get; private set; }

        public void ActivateInputField() => isFocused = true;
        /// <summary>Losing focus ends the edit, as Unity's field does.</summary>
        internal void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            m_OnEndEdit.Invoke(text);
        }
        public void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Always clamped to 0..1, since this stub has no minValue or maxValue. Setting it raises
        /// no onValueChanged, unlike Unity's Slider.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0, 1); }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// These fields only hold settings: nothing here moves content on drag or applies velocity,
        /// as Unity's ScrollRect does.
        /// </summary>
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
    }
}
