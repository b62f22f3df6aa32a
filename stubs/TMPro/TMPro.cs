// Stand-in for TextMesh Pro's UI controls: TMP_Text, TMP_InputField and TMP_Dropdown. A dropdown opens as a child
// "Dropdown List" holding a "Viewport"; a choice closes it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    /// <summary>Setting text to a new value fires onValueChanged.</summary>
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        private string _text = "";
        public OnChangeEvent onValueChanged { get; private set; } = new();

        public string text
        {
            get => _text;
            set
            {
                if (value == _text) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private int _value;
        public List<OptionData> options { get; set; } = new();
        public DropdownEvent onValueChanged { get; private set; } = new();

        /// <summary>Setting a new value (kept within the options) fires onValueChanged.</summary>
        public int value
        {
            get => _value;
            set
            {
                value = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (value == _value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> optionTexts) => options.AddRange(optionTexts.Select(t => new OptionData(t)));

        /// <summary>Opens the list below the dropdown, one 20-unit row per option.</summary>
        public void Show()
        {
            if (transform.Find("Dropdown List") != null) return;
            var size = new Vector2(((RectTransform)transform).sizeDelta.x, 20 * options.Count);
            var list = new GameObject("Dropdown List").transform as RectTransform;
            list.SetParent(transform);
            list.sizeDelta = size;
            list.localPosition = new Vector3(0, -(((RectTransform)transform).sizeDelta.y + size.y) / 2);
            var viewport = new GameObject("Viewport", typeof(Image)).transform as RectTransform;
            viewport.SetParent(list);
            viewport.sizeDelta = size;
        }

        public void Hide()
        {
            var list = transform.Find("Dropdown List");
            if (list != null) Object.Destroy(list.gameObject);
        }
    }
}
