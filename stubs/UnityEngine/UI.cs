// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the widgets
// keep their state and fire their events; nothing is drawn. The host delivers pointer events by
// calling the handlers, as Unity's event system would.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Canvas : Behaviour { }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// In this stub, value is a plain field: setting it neither clamps it nor raises an event,
        /// unlike Unity's Slider, which clamps it to minValue..maxValue and fires onValueChanged.
        /// </summary>
        public float value;
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float value
        {
            get { return m_Value; }
            set { float v = Mathf.Clamp01(value); if (v != m_Value) { m_Value = v; onValueChanged.Invoke(v); } }
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    /// <summary>Keeps four vertices a quad; the stream gives each quad as six (0,1,2,2,3,0).</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();
        public int currentVertCount => m_Verts.Count;
        public int currentIndexCount => m_Indices.Count;
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }
        public void SetUIVertex(UIVertex vertex, int i) => m_Verts[i] = vertex;
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
        public abstract void ModifyMesh(VertexHelper vh);
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        // Whether the pointer is over a UI object, as the host sets it.
        public bool pointerOverGameObject;
        void Awake() { if (current == null) current = this; }
        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverGameObject;
    }

    public class BaseEventData
    {
        /// <summary>
        /// This stub drops the event system argument; Unity's BaseEventData keeps it and reads
        /// selectedObject through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect }

    /// <summary>
    /// This stub declares only IPointerClickHandler and has no OnDrag, OnDrop, OnScroll or
    /// OnDeselect, so entries of those types never run. Unity's EventTrigger implements a handler
    /// interface for every EventTriggerType.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
        public virtual void OnUpdateSelected(BaseEventData eventData) => Execute(EventTriggerType.UpdateSelected, eventData);
    }
}
