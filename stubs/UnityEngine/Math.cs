// Stand-in for the Unity engine (UnityEngine): vectors, Mathf, Color, Rect, Quaternion, Matrix4x4.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        private float sqrMagnitude { get { return x * x + y * y; } }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override bool Equals(object other) { return other is Vector2 v && x == v.x && y == v.y; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        private float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 v && x == v.x && y == v.y && z == v.z; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    [Serializable]
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() { return string.Format("({0}, {1})", x, y); }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        /// <summary>
        /// With no arguments, values[0] throws IndexOutOfRangeException, while Unity's Mathf.Min
        /// returns 0 for an empty array.
        /// </summary>
        public static float Min(params float[] values) { float m = values[0]; foreach (float v in values) { m = Math.Min(m, v); } return m; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        /// <summary>
        /// As with Min, an empty array throws here, while Unity's Mathf.Max returns 0.
        /// </summary>
        public static float Max(params float[] values) { float m = values[0]; foreach (float v in values) { m = Math.Max(m, v); } return m; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

        public override bool Equals(object other) { return other is Color c && r == c.r && g == c.g && b == c.b && a == c.a; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
        public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
        public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }

        /// <summary>As the engine's: min edges inclusive, max edges exclusive.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }

        public override bool Equals(object other) { return other is Rect r && x == r.x && y == r.y && width == r.width && height == r.height; }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    /// <summary>Rotations are kept but move nothing: the UI that the game builds uses none.</summary>
    [Serializable]
    public struct Quaternion
    {
        /// <summary>
        /// The stub's Quaternion has no components, so identity is an empty struct, whereas Unity's
        /// identity has w = 1.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    /// <summary>Translation and scale matrices, as the UI transforms need them.</summary>
    [Serializable]
    public struct Matrix4x4
    {
        private float m00, m11, m22;
        private float m03, m13, m23;

        internal static Matrix4x4 TS(Vector3 translation, Vector3 scale)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = scale.x;
            m.m11 = scale.y;
            m.m22 = scale.z;
            m.m03 = translation.x;
            m.m13 = translation.y;
            m.m23 = translation.z;
            return m;
        }

        /// <summary>
        /// Only diagonal scale and translation combine, and any rotation Unity would carry is lost.
        /// For a = TS((1,2,0),(2,2,1)) and b = TS((3,0,0),(1,1,1)), the product has translation
        /// (2*3+1, 2*0+2, 0) = (7,2,0) and scale (2,2,1).
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            return TS(a.MultiplyPoint3x4(new Vector3(b.m03, b.m13, b.m23)), new Vector3(a.m00 * b.m00, a.m11 * b.m11, a.m22 * b.m22));
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(m00 * p.x + m03, m11 * p.y + m13, m22 * p.z + m23);
        }

        /// <summary>
        /// Unlike Unity's MultiplyPoint, no perspective divide is done, since the stub keeps no
        /// projection row, so this returns the same result as MultiplyPoint3x4.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 p)
        {
            return MultiplyPoint3x4(p);
        }
    }
}
