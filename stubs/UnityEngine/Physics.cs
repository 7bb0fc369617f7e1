// Stand-in for the Unity engine (not Unity itself): 2D colliders, layers and point queries, with
// only the members that the game's scripts and the example host call. Shapes do not turn with
// their object; the host sends the trigger messages each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Component
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }

        internal Vector2 center => transform.position + transform.rotation * offset;
        /// <summary>The point of the shape nearest to p: p itself when the shape holds it.</summary>
        internal abstract Vector2 Closest(Vector2 p);
        public bool OverlapPoint(Vector2 point) => Vector2.Distance(Closest(point), point) < 1e-5f;

        internal bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c) return Vector2.Distance(Closest(c.center), c.center) < c.radius;
            if (this is CircleCollider2D) return other.Overlaps(this);
            var a = (BoxCollider2D)this;
            var b = (BoxCollider2D)other;
            Vector2 d = a.center - b.center;
            return Math.Abs(d.x) < (a.size.x + b.size.x) / 2 && Math.Abs(d.y) < (a.size.y + b.size.y) / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - center;
            return d.magnitude <= radius ? p : center + d * (radius / d.magnitude);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 c = center;
            return new Vector2(Math.Clamp(p.x, c.x - size.x / 2, c.x + size.x / 2), Math.Clamp(p.y, c.y - size.y / 2, c.y + size.y / 2));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>A point query: the first active collider that holds origin, on a layer in the mask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            foreach (var c in Host.Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(origin))
                    return new RaycastHit2D { collider = c };
            return new RaycastHit2D();
        }
    }

    public struct LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default" };

        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }
}
