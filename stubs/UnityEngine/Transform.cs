// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (the hierarchy, local and
// world positions, rects from sizeDelta, anchors and pivot).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        public bool hasChanged { get; set; } = true;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        /// <summary>Moves this object under p (null: to the root); activation follows the new parent.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPos = position;
            Vector3 worldScale = lossyScale;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
            }
            // Unity also keeps the world rotation when worldPositionStays is true; this stub
            // recomputes only the scale and the position.
            if (worldPositionStays)
            {
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
                position = worldPos;
            }
            hasChanged = true;
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Lifecycle.Activate(gameObject);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.Deactivate(gameObject);
            }
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object has no sibling order in this stub: setting its index does nothing and
            // GetSiblingIndex gives 0, while Unity orders root objects within the scene.
            if (m_parent == null)
            {
                return;
            }
            List<Transform> siblings = m_parent.m_children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public virtual Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        /// <summary>
        /// Unity exposes localToWorldMatrix publicly; this stub keeps it internal, so scripts
        /// cannot read it.
        /// </summary>
        internal Matrix4x4 localToWorldMatrix
        {
            get
            {
                // The matrices here are built from position and scale only, so the stored
                // m_localRotation never affects position, world corners or SetParent, while Unity
                // applies rotation in all of them.
                Matrix4x4 local = Matrix4x4.TS(localPosition, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 s = new Vector3(Div(1f, m_localScale.x), Div(1f, m_localScale.y), Div(1f, m_localScale.z));
                Matrix4x4 inverse = Matrix4x4.TS(-Vector3.Scale(localPosition, s), s);
                return m_parent == null ? inverse : inverse * m_parent.worldToLocalMatrix;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        private Vector2 m_anchoredPosition;

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; hasChanged = true; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; hasChanged = true; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; hasChanged = true; }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; hasChanged = true; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_anchoredPosition; }
            set { m_anchoredPosition = value; hasChanged = true; }
        }

        private Rect ParentRect
        {
            get { RectTransform p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = new Vector2(Mathf.LerpUnclamped(m_anchorMin.x, m_anchorMax.x, m_pivot.x),
                    Mathf.LerpUnclamped(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference + m_anchoredPosition; return new Vector3(p.x, p.y, m_localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y) - AnchorReference; m_localPosition.z = value.z; }
        }

        /// <summary>The rect in local space: size from sizeDelta and the anchors' spread, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = m_sizeDelta.x + pr.width * (m_anchorMax.x - m_anchorMin.x);
                float h = m_sizeDelta.y + pr.height * (m_anchorMax.y - m_anchorMin.y);
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        /// <summary>The rect's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Matrix4x4 m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal void CopyRectFrom(RectTransform other)
        {
            m_anchorMin = other.m_anchorMin;
            m_anchorMax = other.m_anchorMax;
            m_pivot = other.m_pivot;
            m_sizeDelta = other.m_sizeDelta;
            m_anchoredPosition = other.m_anchoredPosition;
        }
    }
}
