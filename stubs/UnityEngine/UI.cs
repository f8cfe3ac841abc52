// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, Canvas and
// CanvasGroup): only the members src/ calls. Controls keep their values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void Invoke() { foreach (var a in listeners.ToList()) a(); }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// This is an empty body, unlike Unity, which rebuilds layouts immediately.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class UILineInfo { }

    /// <summary>Text layout, plainly: lines of at most 40 characters, broken at spaces and newlines.</summary>
    public class TextGenerator
    {
        readonly Text owner;
        internal TextGenerator(Text owner) { this.owner = owner; }
        public IList<UILineInfo> lines
        {
            get
            {
                int n = 0;
                foreach (var para in (owner.text ?? "").Split('\n'))
                {
                    int len = 0; n++;
                    foreach (var w in para.Split(' '))
                    {
                        if (len > 0 && len + 1 + w.Length > 40) { n++; len = 0; }
                        len += (len > 0 ? 1 : 0) + w.Length;
                    }
                }
                return Enumerable.Range(0, n).Select(_ => new UILineInfo()).ToList();
            }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
        internal override Component cloneComponent()
        {
            var b = (Button)base.cloneComponent();
            b.onClick = new ButtonClickedEvent();
            return b;
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Unity clamps Slider.value to its minimum and maximum and raises a change event. This
        /// stub stores any value and raises nothing.
        /// </summary>
        public float value { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options = new List<OptionData>();
        int v;
        public int value
        {
            get => v;
            set
            {
                // a blank dropdown's options are the scene's: it takes any value until the scripts give it options
                v = options.Count == 0 ? value : Mathf.Clamp(value, 0, options.Count - 1);
            }
        }
        /// <summary>
        /// Setting value directly would not reset an out-of-range index while options are empty, so
        /// v is zeroed here.
        /// </summary>
        public void ClearOptions() { options.Clear(); v = 0; }
        public void AddOptions(List<string> o) => options.AddRange(o.Select(s => new OptionData(s)));
    }

    public class InputField : Selectable
    {
        public bool isFocused { get; internal set; }
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
