// Plain stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, Canvas, CanvasGroup) so that the game's scripts run without the engine; nothing is drawn, clicks come from the host.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Runtime listeners only; Instantiate gives the copy an empty event, as Unity copies only persistent ones.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners = new();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>Interactable, and no CanvasGroup above it turns interaction or raycasts off.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && (!group.interactable || !group.blocksRaycasts)) return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new();

        /// <summary>Stand-in for a pointer click: invokes onClick only when the button is active, enabled and interactable.</summary>
        public bool Click()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new();

        /// <summary>Clamped to minValue..maxValue; onValueChanged fires when the value changes.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}
