// Stands in for the Unity engine's UI and events: plain state that the game code sets and a host
// can read. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void Invoke()
        {
            foreach (var a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer : Component
    {
        internal Color from = Color.white, to = Color.white;
        internal float start, duration;
        internal bool unscaled;
        /// <summary>The tint, part way through a cross-fade.</summary>
        public Color GetColor()
        {
            float now = unscaled ? Time.unscaledTime : Time.time;
            // The blend is worked out when the colour is read (Color.Lerp clamps it), whereas
            // Unity tweens the renderer's colour frame by frame; a duration of zero or less gives
            // the target at once.
            return duration <= 0 ? to : Color.Lerp(from, to, (now - start) / duration);
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB = true)
        {
            var r = canvasRenderer;
            var current = r.GetColor();
            if (!useAlpha) target.a = current.a;
            if (!useRGB) { target.r = current.r; target.g = current.g; target.b = current.b; }
            r.from = current;
            r.to = target;
            r.unscaled = ignoreTimeScale;
            r.start = ignoreTimeScale ? Time.unscaledTime : Time.time;
            r.duration = duration;
        }
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
