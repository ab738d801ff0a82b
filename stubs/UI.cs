// Stand-in for Unity's UI, rendering, animation, audio and pointer-event types (engine not available here).
// Nothing is drawn: these keep the values the game sets; a played clip prints one line.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unity returns false when there is no clip to play, but this stub always returns true.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }
    public enum SpriteDrawMode { Sliced = 1 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>精灵占位：只有名字</summary>
    public class Sprite : Object { }

    /// <summary>音频占位：只有名字</summary>
    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Vector2 size;
        public SpriteDrawMode drawMode;
    }

    public class LineRenderer : Behaviour
    {
    }

    public class Animator : Behaviour
    {
    }

    /// <summary>没有动画片段，播放即结束</summary>
    public class Animation : Behaviour
    {
        public bool Play() { return true; }
    }

    public class ParticleSystem : Component
    {
    }

    /// <summary>播放时打印一行 "[audio] 片段名"</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
            if (clip != null)
            {
                Console.Out.WriteLine("[audio] " + clip.name);
            }
        }

        /// <summary>
        /// volumeScale is ignored here, and the volume and loop fields change nothing that is
        /// printed.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null)
                Console.Out.WriteLine("[audio] " + oneShot.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float dynamicPixelsPerUnit = 1f;
    }

    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>自己可交互、激活，且上方每个 CanvasGroup 都可交互、接收射线</summary>
        internal bool IsClickable()
        {
            if (!interactable || !isActiveAndEnabled)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts))
                    return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Unity's Button returns early unless eventData.button is the left button, but this stub
        /// ignores eventData. Its IsClickable also refuses a click when any parent CanvasGroup has
        /// blocksRaycasts off, and it never stops at ignoreParentGroups as Unity does.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable())
                onClick.Invoke();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
    }
}
