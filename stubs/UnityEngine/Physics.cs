// A plain stand-in for the Unity engine, written for this project: rigid bodies, sphere colliders, triggers and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Moves the bodies, then sends OnTriggerEnter to both objects of each pair that begins to overlap.
        internal static void Step()
        {
            foreach (var body in Active<Rigidbody>()) body.Move(Time.deltaTime);
            var colliders = Active<SphereCollider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    // Every pair of sphere colliders counts here, needing no isTrigger or
                    // Rigidbody as Unity does. Bodies never push apart, and no OnTriggerExit or
                    // OnTriggerStay is sent.
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    PlayerLoop.SendAll(a.gameObject, "OnTriggerEnter", b);
                    PlayerLoop.SendAll(b.gameObject, "OnTriggerEnter", a);
                }
            touching = now;
        }

        static List<T> Active<T>() where T : Component =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();

        // The nearest collider in front of the ray, on an active object whose layer is in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var c in Active<SphereCollider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var offset = ray.origin - c.transform.position;
                float b = Vector3.Dot(offset, ray.direction);
                float distance = -b - MathF.Sqrt(b * b - Vector3.Dot(offset, offset) + c.worldRadius * c.worldRadius);
                if (distance >= 0 && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = distance };
            }
            return hitInfo.collider != null;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public enum ForceMode { VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// No drag or angular drag is applied, while a Unity body loses spin by default through an
        /// angular drag of 0.05.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => angularVelocity += transform.rotation * torque;

        internal void Move(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity = Free(velocity, (int)RigidbodyConstraints.FreezePositionX);
            angularVelocity = Free(angularVelocity, (int)RigidbodyConstraints.FreezeRotationX);
            transform.position += velocity * dt;
            if (angularVelocity.magnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * 180 / MathF.PI, angularVelocity) * transform.rotation;
        }

        // Zeroes the frozen axes; the X flag is given, Y and Z are the next two bits.
        Vector3 Free(Vector3 v, int x)
        {
            int frozen = (int)constraints;
            return new Vector3((frozen & x) != 0 ? 0 : v.x, (frozen & x << 1) != 0 ? 0 : v.y, (frozen & x << 2) != 0 ? 0 : v.z);
        }
    }
}
