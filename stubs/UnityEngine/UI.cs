// Stand-in for UnityEvents, the event-system interfaces, uGUI and TextMeshPro: the values and events
// the mod reads and listens to.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        /// <summary>
        /// Only listeners added in code are stored and called; Unity's UnityEvent.Invoke also calls
        /// persistent listeners set up in the Inspector, which this stub lacks.
        /// </summary>
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Constructed here without arguments, whereas Unity's PointerEventData constructor takes an
    /// EventSystem.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Entry is empty here, while Unity's EventTrigger.Entry carries an eventID and a callback.
        /// </summary>
        [Serializable]
        public class Entry { }
        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Toggle : MonoBehaviour
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    /// <summary>
    /// Unity's Button implements IPointerClickHandler and ISubmitHandler; this stub handles
    /// neither, so onClick runs only through Invoke.
    /// </summary>
    public class Button : MonoBehaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public static class LayoutRebuilder
    {
        // No layout groups are simulated; children keep the order and places they were given.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TextMeshProUGUI : Behaviour
    {
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value; }
    }

    public class TMP_InputField : MonoBehaviour
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public string text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
        public void SetTextWithoutNotify(string input) => m_Text = input ?? "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData(string text) { m_Text = text; }
            public OptionData() { }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
