// Stand-in for the Unity engine: UnityEngine.UI components as plain data holders (nothing is drawn).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public VerticalWrapMode verticalOverflow;
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool preserveAspect;
    }
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Does nothing here; Unity moves the event system's selection to this control.
        /// </summary>
        public void Select() { }
    }
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }
    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn { get => on; set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
    }
    public class Slider : Selectable
    {
        float v;
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float normalizedValue { get => maxValue == minValue ? 0 : (v - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
        public float value
        {
            get => v;
            set
            {
                var n = Mathf.Clamp(wholeNumbers ? System.MathF.Round(value) : value, minValue, maxValue);
                if (n != v) { v = n; onValueChanged.Invoke(n); }
            }
        }
    }
    public class InputField : Selectable
    {
        string t = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public string text { get => t; set => t = value ?? ""; }
    }
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public abstract class UnityEventBase
    {
        internal System.Collections.Generic.List<System.Delegate> calls = new System.Collections.Generic.List<System.Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        internal UnityEventBase Copy()
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.calls = new System.Collections.Generic.List<System.Delegate>(calls);
            return e;
        }
    }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
