// Stand-in for Unity's UI: UnityEvent, the uGUI graphics and controls, Canvas and its GraphicRaycaster, the
// EventSystem types, Camera, RectTransformUtility and Physics2D. Screen, world and canvas points are the same: a rect
// covers sizeDelta times its scale around its world position.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() { foreach (var call in _listeners.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in _listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; private set; } = new();
    }

    /// <summary>Setting isOn to a new value fires onValueChanged.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        private bool _isOn = true;
        public ToggleEvent onValueChanged { get; private set; } = new();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (value == _isOn) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>The active graphics under the point, topmost (last drawn) first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            resultAppendList.AddRange(GetComponentsInChildren<Graphic>()
                .Where(g => g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, null))
                .Reverse().Select(g => new RaycastResult { gameObject = g.gameObject }));
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public EventSystem() { current = this; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new();
        }

        public List<Entry> triggers { get; set; } = new();

        /// <summary>What the EventSystem does on a click: the PointerClick entries run.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (var entry in triggers.Where(e => e.eventID == EventTriggerType.PointerClick).ToList())
                entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Ray ScreenPointToRay(Vector3 position) => new() { origin = position };
        public Vector3 ScreenToViewportPoint(Vector3 position) => new(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // The rect's world position is treated as its centre, ignoring pivot and rotation;
            // Unity measures from the pivot and applies rotation, so a rect whose pivot is
            // off-centre is hit at a different place here.
            var center = rect.position;
            var scale = rect.lossyScale;
            var size = new Vector2(Math.Abs(rect.sizeDelta.x * scale.x), Math.Abs(rect.sizeDelta.y * scale.y));
            return new Rect(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y).Contains(screenPoint);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var offset = (Vector3)screenPoint - rect.position;
            var scale = rect.lossyScale;
            // Only the scale is divided out, not any rotation, unlike Unity, which maps the point
            // through the rect's full transform.
            localPoint = new Vector2(offset.x / scale.x, offset.y / scale.y);
            return true;
        }
    }

    public class Collider2D : Component { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    /// <summary>The stand-in has no physics world: a ray hits nothing.</summary>
    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray) => default;
    }
}
