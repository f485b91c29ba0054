// Stand-in for Unity's UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): they hold state; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
        }

        // Canvas.referencePixelsPerUnit of a default canvas.
        private const float ReferencePixelsPerUnit = 100f;

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;
        [NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        // Reads the sprite actually shown: the override if one is set, else sprite.
        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set => m_OverrideSprite = value;
        }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Math.Clamp(value, 0f, 1f);
        }

        // Sizes the rect to the sprite's pixel size, scaled by the sprite's pixels per unit.
        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown == null)
                return;

            float scale = ReferencePixelsPerUnit / shown.pixelsPerUnit;
            rectTransform.sizeDelta = new Vector2(shown.rect.width * scale, shown.rect.height * scale);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        // null is kept as an empty string, as Unity does.
        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }
}
