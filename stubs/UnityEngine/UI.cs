// Stand-in for the Unity engine: UI controls with their events, and pointer handlers.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Dropdown : Behaviour
    {
        int value_;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public int value { get => value_; set { if (value_ != value) onValueChanged.Invoke(value_ = value); } }
    }

    public class Slider : Behaviour
    {
        float value_;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        /// <summary>
        /// Unity's Slider clamps value between minValue and maxValue and rounds it when
        /// wholeNumbers is set. This stub stores any float. As in Unity, onValueChanged fires only
        /// when the value changes.
        /// </summary>
        public float value { get => value_; set { if (value_ != value) onValueChanged.Invoke(value_ = value); } }
    }

    public class Toggle : Behaviour
    {
        bool isOn_;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn { get => isOn_; set { if (isOn_ != value) onValueChanged.Invoke(isOn_ = value); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
