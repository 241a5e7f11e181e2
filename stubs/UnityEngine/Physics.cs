// Stand-in for Unity's physics: box colliders (as the axis-aligned box around them), a CharacterController that
// stands on what is below it, ray casts and sphere overlaps. No rigid bodies and no other collision. Ray casts leave
// trigger colliders out, as with the project's physics setting "Queries Hit Triggers" off.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in; Unity's RaycastHit also carries point, normal and
        /// distance.
        /// </summary>
        public Collider collider { get; internal set; }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal virtual (Vector3 min, Vector3 max) Bounds() => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The axis-aligned box around the turned box.</summary>
        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 middle = transform.TransformPoint(center);
            Quaternion rotation = transform.rotation;
            Vector3 half = Vector3.Scale(transform.lossyScale, size) / 2;
            Vector3 Extent(Vector3 axis) { Vector3 v = rotation * axis; return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
            half = Extent(new Vector3(half.x, 0, 0)) + Extent(new Vector3(0, half.y, 0)) + Extent(new Vector3(0, 0, half.z));
            return (middle - half, middle + half);
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// The size is fixed at Unity's defaults, height 2 and radius 0.5, with no height or radius
        /// properties to change it.
        /// </summary>
        private const float Height = 2, Radius = 0.5f;

        public bool isGrounded { get; private set; }

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 half = new Vector3(Radius, Height / 2, Radius);
            return (transform.position - half, transform.position + half);
        }

        /// <summary>Moves the transform; a downward move stops on top of a solid collider below.</summary>
        public void Move(Vector3 motion)
        {
            // Only downward moves are checked here, so sideways and upward moves pass through
            // colliders. Unity's controller collides and slides in every direction. A move with no
            // vertical part leaves isGrounded unchanged.
            Vector3 target = transform.position + motion;
            if (motion.y < 0)
            {
                float feet = transform.position.y - Height / 2;
                (Vector3 min, Vector3 max) box = (target - new Vector3(Radius, 0, Radius), target + new Vector3(Radius, 0, Radius));
                float? floor = null;
                foreach (Collider other in Physics.LiveColliders())
                {
                    if (other == this || other.isTrigger) continue;
                    (Vector3 min, Vector3 max) bounds = other.Bounds();
                    bool below = bounds.max.y <= feet + 0.05f && bounds.max.y >= feet + motion.y;
                    bool under = box.min.x < bounds.max.x && box.max.x > bounds.min.x && box.min.z < bounds.max.z && box.max.z > bounds.min.z;
                    if (below && under && (floor == null || bounds.max.y > floor)) floor = bounds.max.y;
                }
                isGrounded = floor.HasValue;
                if (floor.HasValue) target.y = floor.Value + Height / 2;
            }
            else if (motion.y > 0) isGrounded = false;
            transform.position = target;
        }
    }

    public static class Physics
    {
        internal static IEnumerable<Collider> LiveColliders() =>
            Engine.components.OfType<Collider>().Where(c => !c.destroyed && c.enabled && c.go.IsLive && c.go.activeInHierarchy);

        internal static bool Overlaps((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;

        /// <summary>The nearest solid collider along the ray, leaving out any the ray starts inside: triggers are left out,
        /// as with the project's physics setting "Queries Hit Triggers" off.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (Collider collider in LiveColliders().Where(c => !c.isTrigger))
            {
                (Vector3 min, Vector3 max) = collider.Bounds();
                float enter = 0, exit = float.MaxValue;
                bool missed = false;
                for (int axis = 0; axis < 3 && !missed; axis++)
                {
                    float origin = Component(ray.origin, axis), direction = Component(ray.direction, axis);
                    float low = Component(min, axis), high = Component(max, axis);
                    if (Math.Abs(direction) < 1e-8f)
                    {
                        missed = origin < low || origin > high;
                        continue;
                    }
                    float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                    missed = enter > exit;
                }
                bool startsInside = enter == 0;
                if (missed || startsInside || enter > nearest) continue;
                nearest = enter;
                hitInfo = new RaycastHit { collider = collider };
            }
            return hitInfo.collider != null;
        }

        /// <summary>The colliders on the masked layers whose boxes meet the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Trigger colliders are included here, unlike in Raycast. With "Queries Hit Triggers"
            // off, Unity's OverlapSphere leaves them out as well.
            return LiveColliders().Where(collider =>
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) return false;
                (Vector3 min, Vector3 max) = collider.Bounds();
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        private static float Component(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
