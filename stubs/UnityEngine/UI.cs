// Stand-in for the Unity engine: the UI pieces the scripts use (Text, Image, Button, Toggle),
// their events and the EventSystem's selection. Nothing is drawn; the host clicks a button by
// selecting it and invoking onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action pListener) => listeners.Add(pListener);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (Action listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> pListener) => listeners.Add(pListener);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 pValue)
        {
            foreach (Action<T0> listener in listeners.ToArray())
            {
                listener(pValue);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        /// <summary>
        /// This gives a plain Transform; in Unity the property is a RectTransform.
        /// </summary>
        public Transform rectTransform => transform;
    }

    public class Button : Component
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Component
    {
        [SerializeField] private bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>
        /// Setting a new value raises onValueChanged.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject pSelected)
        {
            // This only stores the object; Unity also sends deselect and select events to the old
            // and new selection.
            currentSelectedGameObject = pSelected;
        }

        private void Awake()
        {
            current = this;
        }
    }
}
