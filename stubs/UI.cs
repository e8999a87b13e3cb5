/*
 * Stand-in for Unity's UI (Text, Image, Button), its events (UnityEvent, UnityAction) and the
 * event system's types that the lobby uses.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke() {
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour {
        public string text;
    }

    public class Image : MonoBehaviour {
        public Color color;
    }

    public class Button : MonoBehaviour {
        /// <summary>
        /// Runs only when code invokes it; Unity's Button also raises onClick on pointer clicks,
        /// and only while it is interactable.
        /// </summary>
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class StandaloneInputModule : MonoBehaviour {
        public bool forceModuleActive;
    }

    public interface IDragHandler {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData {
        public Vector2 delta;

        public PointerEventData(EventSystem eventSystem) { }
    }
}
