// Stand-in for Unity's UI (UnityEngine.UI, TextMesh Pro, event system interfaces, UnityEvent):
// only the members the game's scripts call. Nothing is drawn; the Player lists what is visible.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone(Func<object, object> remap);
    }

    /// <summary>Persistent listeners are the ones the scene wires (Unity's inspector): they are kept by
    /// RemoveAllListeners and follow a clone of their object; runtime listeners are not copied.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<(object target, MethodInfo method, object[] args)> persistent = new List<(object, MethodInfo, object[])>();
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void AddPersistentListener(UnityAction call) => persistent.Add((call.Target, call.Method, new object[0]));
        public void AddPersistentListener<T>(Action<T> call, T argument) => persistent.Add((call.Target, call.Method, new object[] { argument }));

        public void Invoke()
        {
            foreach ((object target, MethodInfo method, object[] args) in persistent.ToArray())
                // A listener's exception is logged as its own, and the next listeners still run.
                if (!(target is Object o) || o) Engine.Invoke(method, target, args);
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        internal override UnityEventBase Clone(Func<object, object> remap)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => (remap(p.target), p.method, p.args.Select(remap).ToArray())).ToList();
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The alpha the graphic fades to; the colour itself stays as it is.</summary>
        public float crossFadeAlpha { get; private set; } = 1f;

        /// <summary>
        /// Duration and ignoreTimeScale are ignored and the alpha is stored at once, while Unity
        /// fades the CanvasRenderer's alpha over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeAlpha = alpha;
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        /// <summary>The object the event system has selected.</summary>
        public static Selectable current { get; private set; }

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>
        /// Select only records this object, while Unity passes it to EventSystem.current as the
        /// selected GameObject.
        /// </summary>
        public void Select() => current = this;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        [SerializeField]
        private bool m_IsOn;

        /// <summary>
        /// Setting isOn only stores the value, while Unity's Toggle also calls its onValueChanged
        /// listeners and informs its ToggleGroup.
        /// </summary>
        public bool isOn { get => m_IsOn; set => m_IsOn = value; }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_Value;

        /// <summary>Kept between 0 and 1, the slider's default range.</summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0f, 1f); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class LayoutElement : MonoBehaviour
    {
        [SerializeField]
        private float m_PreferredWidth = -1;

        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out here.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [SerializeField]
        private string m_text = "";
        [SerializeField]
        private TextAlignmentOptions m_alignment;
        [SerializeField]
        private FontStyles m_fontStyle;

        public string text { get => m_text; set => m_text = value; }
        public TextAlignmentOptions alignment { get => m_alignment; set => m_alignment = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
    }
}
