// Stand-in for the Unity engine so that the scripts in src/ run here: colliders as axis-aligned
// boxes, ray, sphere and overlap queries, triggers, the character controller and rigid bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider trigger, Collider other)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
        static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.Components<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (Collider collider in Colliders(layerMask))
            {
                Bounds box = collider.bounds;
                Vector3 nearest = new Vector3(
                    Mathf.Clamp(position.x, box.min.x, box.max.x), Mathf.Clamp(position.y, box.min.y, box.max.y), Mathf.Clamp(position.z, box.min.z, box.max.z));
                if (Vector3.Distance(nearest, position) <= radius + 1e-4f) return true;
            }
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// The nearest box that the sphere swept from origin meets within maxDistance; a box that
        /// already holds the start is passed over.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider collider in Colliders(layerMask))
            {
                Bounds box = collider.bounds;
                box.extents += Vector3.one * radius;
                if (Enter(box, origin, direction, out float distance, out Vector3 normal) && distance > 0f && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { point = origin + direction * distance - normal * radius, normal = normal, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where a ray enters a box, and the face's normal; false when it misses.</summary>
        static bool Enter(Bounds box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            float near = 0f, far = float.MaxValue;
            normal = Vector3.zero;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float start = origin[axis], step = direction[axis], min = box.min[axis], max = box.max[axis];
                if (Math.Abs(step) < 1e-8f)
                {
                    if (start < min || start > max) return false;
                    continue;
                }
                float t1 = (min - start) / step, t2 = (max - start) / step;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    normal[axis] = -Math.Sign(step);
                }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            distance = near;
            return true;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                if (a.min[axis] >= b.max[axis] || a.max[axis] <= b.min[axis]) return false;
            }
            return true;
        }

        /// <summary>
        /// The top of the highest non-trigger collider under the body's centre that the body has
        /// sunk into, if any: the body comes to rest on it.
        /// </summary>
        internal static bool Support(Bounds body, GameObject self, out float top)
        {
            top = float.MinValue;
            foreach (Collider collider in Colliders(~0).Where(c => !c.isTrigger && c.gameObject != self))
            {
                Bounds box = collider.bounds;
                if (box.max.y > body.center.y || box.max.y <= body.min.y) continue;
                if (box.min.x < body.max.x && box.max.x > body.min.x && box.min.z < body.max.z && box.max.z > body.min.z) top = Math.Max(top, box.max.y);
            }
            return top > float.MinValue;
        }

        /// <summary>Moves the bodies, then tells triggers of the overlaps that began and ended.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Engine.Components<Rigidbody>()) body.Step(deltaTime);
            List<Collider> colliders = Colliders(~0).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders)
                {
                    bool counted = other.isTrigger && other.id < trigger.id;
                    if (other.gameObject != trigger.gameObject && !counted && Overlap(trigger.bounds, other.bounds)) now.Add((trigger, other));
                }
            }
            // Only enter and exit are sent, and for any overlapping pair; Unity also sends
            // OnTriggerStay on each physics step and needs a Rigidbody or CharacterController on
            // one side.
            foreach (var pair in now.Except(contacts)) Tell(pair, "OnTriggerEnter");
            // A collider that is disabled drops out of Colliders, so its pairs get OnTriggerExit
            // here; Unity sends no exit when a collider is deactivated.
            foreach (var pair in contacts.Except(now)) Tell(pair, "OnTriggerExit");
            contacts = now;
        }

        static void Tell((Collider trigger, Collider other) pair, string message)
        {
            if (!pair.trigger.destroyed) Engine.SendToObject(pair.trigger.gameObject, message, pair.other);
            if (!pair.other.destroyed) Engine.SendToObject(pair.other.gameObject, message, pair.trigger);
        }

        internal static void Clear() => contacts.Clear();
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        /// <summary>
        /// This stub always gives the collider's transform; Unity gives the transform of the hit
        /// Rigidbody when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world box that the collider fills.</summary>
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.MaxValue, max = -min;
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 local = center + new Vector3(
                        (corner & 1) == 0 ? -size.x / 2f : size.x / 2f, (corner & 2) == 0 ? -size.y / 2f : size.y / 2f, (corner & 4) == 0 ? -size.z / 2f : size.z / 2f);
                    Vector3 point = transform.TransformPoint(local);
                    for (int axis = 0; axis < 3; axis++)
                    {
                        min[axis] = Math.Min(min[axis], point[axis]);
                        max[axis] = Math.Max(max[axis], point[axis]);
                    }
                }
                return new Bounds((min + max) / 2f, (max - min) / 2f);
            }
        }
    }

    /// <summary>An upright capsule around the transform's position, seen as its bounding box.</summary>
    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;

        public override Bounds bounds => new Bounds(transform.position, new Vector3(radius, height / 2f, radius));

        public void Move(Vector3 motion)
        {
            transform.position += motion;
            // Sideways motion goes straight through walls in this stub; Unity's Move stops and
            // slides along the colliders it meets and returns CollisionFlags, where this returns
            // nothing.
            if (Physics.Support(bounds, gameObject, out float top)) transform.position += Vector3.up * (top - bounds.min.y);
        }
    }

    public enum ForceMode { Force }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        Vector3 force, torque;

        public void AddRelativeForce(Vector3 relativeForce, ForceMode mode) => force += transform.rotation * relativeForce;
        public void AddRelativeTorque(Vector3 relativeTorque, ForceMode mode) => torque += transform.rotation * relativeTorque;

        /// <summary>Gravity and the forces since the last step change the velocities, which move and turn the body.</summary>
        internal void Step(float deltaTime)
        {
            if (!isKinematic)
            {
                linearVelocity += (Physics.gravity + force / mass) * deltaTime;
                // Torque is divided by mass here, where Unity uses the inertia tensor, and no
                // angular drag slows the spin, while Unity's default angular damping is 0.05.
                angularVelocity += torque / mass * deltaTime;
                float degrees = angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg;
                if (degrees > 0f) transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity) * transform.rotation;
                transform.position += linearVelocity * deltaTime;
                Collider body = GetComponents<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
                if (body != null && Physics.Support(body.bounds, gameObject, out float top))
                {
                    transform.position += Vector3.up * (top - body.bounds.min.y);
                    if (linearVelocity.y < 0f) linearVelocity.y = 0f;
                }
            }
            force = torque = Vector3.zero;
        }
    }
}
