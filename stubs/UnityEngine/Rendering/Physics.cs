// Stand-in for Unity's colliders, RaycastHit, Physics and Physics2D (UnityEngine): axis-aligned box tests on collider bounds, no simulation.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        [SerializeField] bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Slab test of the ray against this collider's bounds.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 lo = bounds.min, hi = bounds.max, o = ray.origin, d = ray.direction;
            // Because tMin starts at 0, a ray that begins inside the box hits at distance 0 with a
            // zero normal; Unity's raycasts do not report a collider the ray starts inside.
            float tMin = 0f, tMax = maxDistance;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[i] = -Math.Sign(d[i]); }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            hitInfo = new RaycastHit { point = ray.GetPoint(tMin), normal = normal, distance = tMin, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 _center, _size = Vector3.one;
        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }
        /// <summary>
        /// The size is scaled but never rotated, so a rotated box is tested as if it were
        /// axis-aligned; Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale)));
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 _offset;
        public Vector2 offset { get => _offset; set => _offset = value; }
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 _size = Vector2.one;
        public Vector2 size { get => _size; set => _size = value; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])_points.Clone(); set => _points = (Vector2[])value.Clone(); }
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(_points[0] + offset), Vector3.zero);
                foreach (var p in _points) b.Encapsulate(transform.TransformPoint(p + offset));
                return b;
            }
        }
    }

    public static class Physics2D
    {
        // Of the enabled colliders on active objects that hold the point, the one with the lowest z, as Unity does.
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.isActiveAndEnabled && c.OverlapPoint(point) && (best == null || c.transform.position.z < best.transform.position.z))
                    best = c;
            return best;
        }
    }

    public static class Physics
    {
        // --- Stand-in only: sends OnTriggerEnter/OnTriggerExit to both objects, each with the other's collider.
        public static void SendTrigger(Collider a, Collider b, bool enter)
        {
            string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
            a.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            b.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
