// A stand-in for the Unity engine: UI components, events and the event system. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        // For Instantiate: a listener whose target is in the cloned hierarchy is moved to the clone.
        internal UnityEventBase Clone(Func<object, object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in calls)
            {
                var target = remap(d.Target);
                e.calls.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// One fixed instance, so current is never null here. In Unity, current is null when no
        /// event system is active.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        // What the host says (Host.PointerOverUI).
        public bool IsPointerOverGameObject() => Host.PointerOverUI;
        /// <summary>
        /// The pointerId argument is ignored.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverUI;
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        // Sets the alpha at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = color;
            c.a = alpha;
            color = c;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    // Setting text does not invoke onEndEdit; the start invokes it when typing ends.
    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Behaviour
    {
        float current;
        /// <summary>
        /// Setting minValue or maxValue here does not re-clamp the current value. Unity's Slider
        /// re-clamps value when either bound changes.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();
        // Clamped; invokes onValueChanged when it changes.
        public float value
        {
            get { return current; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Behaviour
    {
        bool state;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();
        // Invokes onValueChanged when it changes.
        public bool isOn
        {
            get { return state; }
            set
            {
                if (state == value) return;
                state = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour { }
}
