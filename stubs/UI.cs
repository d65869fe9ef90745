// Stand-in for UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems (not Unity): events
// with listeners, the UI components as state, and the event system's pointer routing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }

        internal override UnityEventBase Clone()
        {
            UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType());
            e.listeners = listeners.ToList();
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }

        internal override UnityEventBase Clone()
        {
            UnityEvent<T0> e = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            e.listeners = listeners.ToList();
            return e;
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        public Text() { color = new Color(0.196f, 0.196f, 0.196f); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>False also where a canvas group above it is not interactable.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                // Every parent group is checked here; Unity stops at a group that has
                // ignoreParentGroups set.
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so any pointer clicks the button, while Unity's Button
            // answers only the left button.
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }

        public float minValue = 0f, maxValue = 1f;
        float current;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to the range; a change raises onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                // There is no wholeNumbers rounding here, unlike Unity's Slider.
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field with no onValueChanged event, whereas Unity's Toggle raises one when isOn
        /// changes.
        /// </summary>
        public bool isOn;
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        /// <summary>-1 is the left mouse button, as in Unity.</summary>
        public int pointerId = -1;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }

        GameObject selected;

        internal override void DoOnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        /// <summary>Sends a pointer action to the object's handlers, if it is active and any
        /// BoxCollider2D on it is enabled. Returns false where nothing could take it.</summary>
        public static bool Pointer<T>(GameObject target, Action<T, PointerEventData> action) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            BoxCollider2D box = target.GetComponent<BoxCollider2D>();
            if (box != null && !box.enabled) return false;
            bool any = false;
            PointerEventData data = new PointerEventData();
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                StandIn.Engine.Call(() => action(handler, data));
            }
            return any;
        }
    }
}
