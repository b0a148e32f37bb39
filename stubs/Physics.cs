// Stand-in for the Unity engine's physics: not the engine. A rigidbody's velocity moves it each
// fixed step, with unit mass and no gravity, drag or collisions; queries test capsule colliders as
// spheres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { VelocityChange, Impulse }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 1, FreezeRotationY = 2, FreezeRotationZ = 4 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
    }

    /// <summary>Keeps its mesh; it takes part in no query.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static IEnumerable<CapsuleCollider> Spheres() => Object.FindObjectsOfType<CapsuleCollider>().Where(c => c.enabled);

        /// <summary>The nearest collider along the ray; one that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (CapsuleCollider c in Spheres())
            {
                Vector3 toCentre = c.transform.position - origin;
                float along = Vector3.Dot(toCentre, d), r = c.radius;
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                if (toCentre.magnitude < r || missSquared > r * r) { continue; }
                float distance = along - (float)Math.Sqrt(r * r - missSquared);
                if (distance >= 0 && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider that a sphere of that radius touches on its way.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (CapsuleCollider c in Spheres())
            {
                float along = Mathf.Clamp(Vector3.Dot(c.transform.position - origin, d), 0, maxDistance);
                if (Vector3.Distance(origin + d * along, c.transform.position) <= c.radius + radius)
                {
                    hits.Add(new RaycastHit { collider = c, distance = along });
                }
            }
            return hits.ToArray();
        }
    }
}
