// Stand-in for the Unity engine: box colliders, raycasts against them and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int mask;

        public static implicit operator int(LayerMask pMask) => pMask.mask;
        public static implicit operator LayerMask(int pMask) => new LayerMask { mask = pMask };
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is set here; Unity's RaycastHit also gives the point, the normal and
        /// the distance.
        /// </summary>
        public Collider collider { get; internal set; }

        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// Centre, the three world axes of the box and its half size along each.
        /// </summary>
        internal abstract (Vector3 Center, Vector3[] Axes, float[] Extents) Box { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3 Center, Vector3[] Axes, float[] Extents) Box
        {
            get
            {
                Quaternion rotation = transform.rotation;
                Vector3 scale = transform.lossyScale;
                Vector3 half = Vector3.Scale(scale, size) * 0.5f;
                return (transform.position + rotation * Vector3.Scale(scale, center),
                    new[] { rotation * new Vector3(1, 0, 0), rotation * Vector3.up, rotation * Vector3.forward },
                    new[] { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) });
            }
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Nearest active collider on the mask within the distance; one that holds the ray's
        /// origin is not hit.
        /// </summary>
        public static bool Raycast(Ray pRay, out RaycastHit pHitInfo, float pMaxDistance, int pLayerMask)
        {
            pHitInfo = new RaycastHit();
            float nearest = pMaxDistance;
            foreach (Collider collider in Colliders())
            {
                if ((pLayerMask >> collider.gameObject.layer & 1) != 0 && Intersect(pRay, collider, out float distance) && distance <= nearest)
                {
                    nearest = distance;
                    pHitInfo.collider = collider;
                }
            }
            return pHitInfo.collider != null;
        }

        public static bool Raycast(Vector3 pOrigin, Vector3 pDirection, out RaycastHit pHitInfo, float pMaxDistance, int pLayerMask)
        {
            return Raycast(new Ray(pOrigin, pDirection), out pHitInfo, pMaxDistance, pLayerMask);
        }

        /// <summary>
        /// OnTriggerEnter on both sides for each pair that begins to overlap, one being a trigger.
        /// </summary>
        internal static void Step()
        {
            List<Collider> colliders = Colliders().ToList();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    (Collider first, Collider second) = (colliders[i], colliders[j]);
                    // No Rigidbody is needed and only OnTriggerEnter is sent, unlike Unity, which
                    // needs a Rigidbody on one side and also sends OnTriggerStay and
                    // OnTriggerExit.
                    if ((first.isTrigger || second.isTrigger) && Overlap(first, second) && touching.Add((first, second)) && !contacts.Contains((first, second)))
                    {
                        Notify(first, second);
                        Notify(second, first);
                    }
                }
            }
            contacts = touching;
        }

        private static IEnumerable<Collider> Colliders()
        {
            return Host.scene.Where(gameObject => !gameObject.destroyed && gameObject.activeInHierarchy)
                .SelectMany(gameObject => gameObject.components.OfType<Collider>());
        }

        private static void Notify(Collider pCollider, Collider pOther)
        {
            foreach (MonoBehaviour behaviour in pCollider.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Host.Send(behaviour, "OnTriggerEnter", pOther);
            }
        }

        private static bool Intersect(Ray pRay, Collider pCollider, out float pDistance)
        {
            (Vector3 center, Vector3[] axes, float[] extents) = pCollider.Box;
            float near = 0;
            float far = float.MaxValue;
            bool inside = true;
            pDistance = 0;
            for (int i = 0; i < 3; i++)
            {
                float offset = Dot(axes[i], pRay.origin - center);
                float speed = Dot(axes[i], pRay.direction);
                inside &= Math.Abs(offset) <= extents[i];
                if (Math.Abs(speed) < 1e-7f)
                {
                    if (Math.Abs(offset) > extents[i])
                    {
                        return false;
                    }
                    continue;
                }
                float enter = (-extents[i] - offset) / speed;
                float exit = (extents[i] - offset) / speed;
                near = Math.Max(near, Math.Min(enter, exit));
                far = Math.Min(far, Math.Max(enter, exit));
            }
            pDistance = near;
            return !inside && near <= far;
        }

        /// <summary>
        /// Separating axis test of the two boxes: the faces of each, and the crossings of their
        /// edges.
        /// </summary>
        private static bool Overlap(Collider pFirst, Collider pSecond)
        {
            (Vector3 firstCenter, Vector3[] firstAxes, float[] firstExtents) = pFirst.Box;
            (Vector3 secondCenter, Vector3[] secondAxes, float[] secondExtents) = pSecond.Box;
            Vector3 gap = secondCenter - firstCenter;
            foreach (Vector3 axis in firstAxes.Concat(secondAxes).Concat(firstAxes.SelectMany(first => secondAxes.Select(second => Vector3.Cross(first, second)))))
            {
                float reach = 0;
                for (int i = 0; i < 3; i++)
                {
                    reach += Math.Abs(Dot(firstAxes[i], axis)) * firstExtents[i] + Math.Abs(Dot(secondAxes[i], axis)) * secondExtents[i];
                }
                if (axis.magnitude > 1e-5f && Math.Abs(Dot(gap, axis)) >= reach)
                {
                    return false;
                }
            }
            return true;
        }

        private static float Dot(Vector3 pLeft, Vector3 pRight)
        {
            return pLeft.x * pRight.x + pLeft.y * pRight.y + pLeft.z * pRight.z;
        }
    }
}
