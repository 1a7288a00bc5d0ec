// Stand-in for the Unity engine (UnityEngine.UI, with Canvas, CanvasGroup and RectOffset of
// UnityEngine): widgets hold their state and answer clicks; nothing is drawn. Layout groups place
// their children.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Imitates uGUI widgets as plain state holders. Graphics keep a colour, sprite or texture,
    /// text fields turn null into an empty string, and a toggle flips when clicked. A root overlay
    /// canvas is sized to the screen and centred on it, and layout groups place their active
    /// children through anchors, pivot and size. RenderMode has only ScreenSpaceOverlay here, where
    /// Unity also has ScreenSpaceCamera and WorldSpace.
    /// </summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    /// <summary>A root screen-space-overlay canvas covers the screen: world position == screen pixels.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        private void OnEnable()
        {
            Drive();
        }

        /// <summary>Sizes a root overlay canvas to the screen and centres it there (each frame, as the
        /// engine drives it).</summary>
        internal void Drive()
        {
            if (renderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null)
            {
                return;
            }
            RectTransform rt = (RectTransform)transform;
            Vector2 size = new Vector2(Screen.width, Screen.height);
            Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (rt.anchorMin != Vector2.zero || rt.anchorMax != Vector2.zero || rt.pivot != new Vector2(0.5f, 0.5f) || rt.sizeDelta != size)
            {
                rt.anchorMin = rt.anchorMax = Vector2.zero;
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = size;
            }
            if (rt.lossyScale != Vector3.one || rt.position != centre)
            {
                rt.localScale = Vector3.one;
                rt.position = centre;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    /// <summary>
    /// In this stub the four sides are plain public fields, where Unity's RectOffset exposes them
    /// as properties.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? ""; EngineLoop.s_textChanged |= value != m_Text; m_Text = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    /// <summary>
    /// Button has no onClick event in this stub, unlike Unity's Button.
    /// </summary>
    public class Button : Selectable
    {
    }

    /// <summary>A click (the Player's finger) on an active, interactable toggle flips it.</summary>
    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }

        /// <summary>
        /// The event data is ignored here, so a click with any pointer button flips the toggle;
        /// Unity flips it only for the left button. This stub also has no onValueChanged event,
        /// which Unity raises when isOn changes.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>The scroll position as a normalized value: (0, 1) is the top left.</summary>
    public class ScrollRect : UIBehaviour
    {
    }

    /// <summary>Lays out its active children each frame after LateUpdate.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        protected List<RectTransform> Children()
        {
            List<RectTransform> list = new List<RectTransform>();
            foreach (Transform t in transform)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    list.Add((RectTransform)t);
                }
            }
            return list;
        }

        /// <summary>Where content of the given size starts along an axis (0 x, 1 y down from the top),
        /// inside the padding, per childAlignment.</summary>
        protected float StartOffset(int axis, float requiredSpace)
        {
            Rect r = ((RectTransform)transform).rect;
            float alignment = axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;
            float available = axis == 0 ? r.width - m_Padding.left - m_Padding.right : r.height - m_Padding.top - m_Padding.bottom;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + (available - requiredSpace) * alignment;
        }

        /// <summary>Places a child with its top-left corner at (x, y) right of and below the group's top-left.</summary>
        protected static void Place(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(x + size.x * child.pivot.x, -y - size.y * (1f - child.pivot.y));
        }

        internal abstract void Layout();
    }

    /// <summary>Stacks the children at their own sizes, spaced, along one axis.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected void Stack(int axis)
        {
            List<RectTransform> children = Children();
            float total = m_Spacing * Math.Max(0, children.Count - 1);
            foreach (RectTransform c in children)
            {
                total += axis == 0 ? c.sizeDelta.x : c.sizeDelta.y;
            }
            float pos = StartOffset(axis, total);
            foreach (RectTransform c in children)
            {
                Vector2 size = c.sizeDelta;
                float across = StartOffset(1 - axis, axis == 0 ? size.y : size.x);
                Place(c, axis == 0 ? pos : across, axis == 0 ? across : pos, size);
                pos += (axis == 0 ? size.x : size.y) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Layout()
        {
            Stack(0);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Layout()
        {
            Stack(1);
        }
    }

    /// <summary>Cells row by row from the upper-left corner, as many columns as fit the group's width.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        internal override void Layout()
        {
            List<RectTransform> children = Children();
            if (children.Count == 0)
            {
                return;
            }
            Rect r = ((RectTransform)transform).rect;
            float width = r.width - m_Padding.left - m_Padding.right;
            int columns = Math.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            columns = Math.Min(columns, children.Count);
            int rows = Mathf.CeilToInt(children.Count / (float)columns);
            float x0 = StartOffset(0, columns * m_CellSize.x + (columns - 1) * m_Spacing.x);
            float y0 = StartOffset(1, rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            for (int i = 0; i < children.Count; i++)
            {
                Place(children[i], x0 + i % columns * (m_CellSize.x + m_Spacing.x), y0 + i / columns * (m_CellSize.y + m_Spacing.y), m_CellSize);
            }
        }
    }
}
