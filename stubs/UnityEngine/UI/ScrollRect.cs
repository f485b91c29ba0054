// Stand-in for Unity's ScrollRect: vertical scrolling of content inside viewport by anchoredPosition, with inertia; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Geometry (one simple convention): content.anchoredPosition.y == -(offset of the viewport's bottom
    // edge above the content's bottom edge). verticalNormalizedPosition is that offset divided by the
    // hidden height (content height - viewport height): 0 shows the bottom, 1 the top.
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        // Unity's default: the velocity keeps 13.5% of itself per second.
        private const float DecelerationRate = 0.135f;

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_HasPrevious;
        [NonSerialized] private float m_PrevPosition;
        [NonSerialized] private float m_PrevContentHeight;
        [NonSerialized] private float m_PrevViewHeight;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : GetComponent<RectTransform>();

        private float HiddenHeight => m_Content.rect.height - ViewRect.rect.height;

        public float verticalNormalizedPosition
        {
            get
            {
                float offset = -m_Content.anchoredPosition.y;
                float hidden = HiddenHeight;
                if (hidden <= 0f)
                    return offset > 0f ? 1f : 0f;
                return offset / hidden;
            }
            set
            {
                Vector2 position = m_Content.anchoredPosition;
                position.y = -value * Math.Max(HiddenHeight, 0f);
                m_Content.anchoredPosition = position;
            }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        // Moves the content by its velocity (kept inside the scroll range), then reports a changed
        // position or size through onValueChanged, once a frame as Unity does.
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;

            float hidden = Math.Max(HiddenHeight, 0f);
            if (m_Velocity.y != 0f)
            {
                float deltaTime = Time.deltaTime;
                Vector2 position = m_Content.anchoredPosition;
                position.y += m_Velocity.y * deltaTime;
                m_Velocity.y *= (float)Math.Pow(DecelerationRate, deltaTime);
                if (Math.Abs(m_Velocity.y) < 1f)
                    m_Velocity.y = 0f;
                if (position.y > 0f || position.y < -hidden)
                {
                    position.y = Math.Clamp(position.y, -hidden, 0f);
                    m_Velocity.y = 0f;
                }
                m_Content.anchoredPosition = position;
            }

            float current = m_Content.anchoredPosition.y;
            float contentHeight = m_Content.rect.height;
            float viewHeight = ViewRect.rect.height;
            if (m_HasPrevious && current == m_PrevPosition && contentHeight == m_PrevContentHeight && viewHeight == m_PrevViewHeight)
                return;

            m_HasPrevious = true;
            m_PrevPosition = current;
            m_PrevContentHeight = contentHeight;
            m_PrevViewHeight = viewHeight;
            m_OnValueChanged.Invoke(new Vector2(0f, verticalNormalizedPosition));
        }
    }
}
