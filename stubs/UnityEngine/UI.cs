// Stand-in for the Unity engine (not Unity itself): UnityEngine.UI controls, UnityEngine.Events and
// UnityEngine.EventSystems, as the game's screens use them. Click, Select and the value setters
// are how the example and the tests act as the player.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call)
        {
            m_Calls += call;
        }

        public void Invoke()
        {
            if (m_Calls != null)
            {
                m_Calls();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> m_Calls;

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls += call;
        }

        public void Invoke(T0 arg0)
        {
            if (m_Calls != null)
            {
                m_Calls(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        /// <summary>
        /// The player selects the control, as a tap on it does.
        /// </summary>
        public void Select()
        {
            OnSelect(new BaseEventData());
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// The player clicks the button: a disabled or hidden button takes no click.
        /// </summary>
        public void Click()
        {
            if (isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float m_Value;
        private float m_MinValue;
        private float m_MaxValue = 1;

        /// <summary>
        /// As in Unity, a new range clamps the value, with no event.
        /// </summary>
        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; m_Value = Math.Max(m_Value, value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; m_Value = Math.Min(m_Value, value); }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                var v = Math.Max(minValue, Math.Min(maxValue, value));
                if (v != m_Value)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    /// <summary>
    /// The on/off toggle of the settings screen.
    /// </summary>
    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value != m_IsOn)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
