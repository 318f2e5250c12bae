// Stands in for the Unity engine: UnityEngine.UI (Text, Image, Button) and the
// UnityEngine.EventSystems pointer handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f, 1f);
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;

        // The scene's listeners (wired by the host's builders) and those the code adds; neither
        // is copied by Instantiate here.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        // A press (Engine.PressButton) clicks only while the button is active and interactable.
        internal void Press()
        {
            if (enabled && gameObject.activeInHierarchy && interactable)
            {
                onClick.Invoke();
            }
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            internal void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    call();
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; internal set; }
        public Vector2 pressPosition { get; internal set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
