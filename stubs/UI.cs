// Stand-in for the Unity engine: Canvas and UnityEngine.UI (Text, Image, Button, Slider, Toggle,
// Dropdown, InputField, ScrollRect) with Unity's value and event rules, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here; Unity recalculates the layout of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) {
                onClick.Invoke();
            }
        }
    }

    /// <summary>Setting value, minValue, maxValue or wholeNumbers clamps (and rounds) the value
    /// and fires onValueChanged when it changes.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1, current;
        bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => min; set { min = value; set(current); } }
        public float maxValue { get => max; set { max = value; set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; set(current); } }
        public float value { get => current; set => set(value); }

        void set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole) {
                v = Mathf.Round(v);
            }
            if (v != current) {
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set {
                if (on != value) {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> optionList = new List<OptionData>();
        int current;

        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options { get => optionList; set { optionList = value; RefreshShownValue(); } }

        /// <summary>Clamped to the options; nothing happens while there are none.</summary>
        public int value
        {
            get => current;
            set {
                if (value == current || optionList.Count == 0) {
                    return;
                }
                current = Mathf.Clamp(value, 0, optionList.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<string> options) => AddOptions(options.Select(o => new OptionData(o)).ToList());

        public void AddOptions(List<OptionData> options)
        {
            optionList.AddRange(options);
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null) {
                captionText.text = current < optionList.Count ? optionList[current].text : "";
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        /// <summary>
        /// A plain stored value here; Unity computes it from the content's position and moves the
        /// content when it is set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
