// Stand-in for UnityEngine's colliders and CharacterController: a plain headless engine, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>
        /// A plain field here, so setting it triggers no code, whereas Unity's enabled is a
        /// property that adds or removes the collider from the physics scene.
        /// </summary>
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        /// <summary>
        /// Returns the shared material itself, unlike Unity, where reading material makes and
        /// returns a copy of the shared one.
        /// </summary>
        public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds { get { return WorldShape().GetBounds(); } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        internal virtual PhysicsShape WorldShape() { return PhysicsShape.Sphere(transform.position, 0f); }

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override PhysicsShape WorldShape()
        {
            return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, AbsScale(transform)) * 0.5f);
        }
    }

    // No meshes in the stand-in: a MeshCollider is a box of `size` around `center` (local space), as its mesh's bounds would be.
    public class MeshCollider : Collider
    {
        /// <summary>
        /// Stored but never read here: the shape is the same box whether convex is set or not.
        /// </summary>
        public bool convex;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override PhysicsShape WorldShape()
        {
            return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, AbsScale(transform)) * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = AbsScale(transform);
            return PhysicsShape.Sphere(transform.TransformPoint(center), radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;   // 0 = X, 1 = Y, 2 = Z

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = AbsScale(transform);
            Vector3 localAxis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float radiusScale = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
            float r = radius * radiusScale;
            float half = Mathf.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center);
            Vector3 axis = transform.rotation * localAxis;
            return PhysicsShape.Capsule(c - axis * half, c + axis * half, r);
        }
    }

    // An upright capsule that moves by Move: it stops at solid colliders (triggers and its own hierarchy aside),
    // climbs what is lower than stepOffset, and is grounded when a downward move met a solid collider below it.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float stepOffset = 0.3f;
        public bool detectCollisions = true;

        Vector3 m_Velocity;
        CollisionFlags m_Flags;

        public Vector3 velocity { get { return m_Velocity; } }
        public bool isGrounded { get { return (m_Flags & CollisionFlags.Below) != 0; } }

        float WorldRadius { get { Vector3 s = AbsScale(transform); return radius * Mathf.Max(s.x, s.z); } }
        float WorldHeight { get { return Mathf.Max(height * AbsScale(transform).y, 2f * WorldRadius); } }
        Vector3 CenterAt(Vector3 position) { return position + Vector3.Scale(center, transform.lossyScale); }

        PhysicsShape ShapeAt(Vector3 position)
        {
            float r = WorldRadius, half = WorldHeight * 0.5f - r;
            Vector3 c = CenterAt(position);
            return PhysicsShape.Capsule(c - Vector3.up * half, c + Vector3.up * half, r);
        }

        internal override PhysicsShape WorldShape() { return ShapeAt(transform.position); }

        // The capsule used against walls: its bottom raised by stepOffset, so floors and low steps do not block.
        PhysicsShape SideShapeAt(Vector3 position)
        {
            float r = WorldRadius;
            Vector3 foot = CenterAt(position) - Vector3.up * (WorldHeight * 0.5f);
            Vector3 top = foot + Vector3.up * (WorldHeight - r);
            // A step lower than stepOffset misses this raised capsule, so it does not block
            // horizontal motion, but the controller is not lifted onto it during that move; only a
            // later downward Move raises it, because that cast starts at the capsule's centre.
            Vector3 bottom = foot + Vector3.up * (r + stepOffset);
            if (bottom.y > top.y) bottom = top;
            return PhysicsShape.Capsule(bottom, top, r);
        }

        bool Ignores(Collider c)
        {
            if (c == this || c.isTrigger) return true;
            CharacterController cc = c as CharacterController;
            if (cc != null && !cc.detectCollisions) return true;
            return c.transform.IsChildOf(transform) || transform.IsChildOf(c.transform);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 pos = start;
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> solids = new List<Collider>();
            foreach (Collider c in Engine.LiveColliders())
                if (!Ignores(c)) solids.Add(c);

            Vector3 horizontal = new Vector3(motion.x, 0f, motion.z);
            if (horizontal.sqrMagnitude > 0f)
            {
                List<PhysicsShape> walls = new List<PhysicsShape>();
                PhysicsShape here = SideShapeAt(pos);
                foreach (Collider c in solids)
                {
                    PhysicsShape s = c.WorldShape();
                    if (!PhysicsShape.Overlap(here, s, 0f)) walls.Add(s);   // what it already stands in does not hold it
                }
                Vector3 rest = horizontal;
                if (!SlideTo(ref pos, rest, walls))
                {
                    flags |= CollisionFlags.Sides;
                    rest = start + horizontal - pos;
                    // When blocked, the rest of the move is retried along world X and then world Z
                    // only, not along the wall's surface as in Unity, so against a wall at an
                    // angle to those axes the controller can stop short.
                    SlideTo(ref pos, new Vector3(rest.x, 0f, 0f), walls);
                    SlideTo(ref pos, new Vector3(0f, 0f, rest.z), walls);
                }
            }

            if (motion.y != 0f)
            {
                Vector3 foot = CenterAt(pos) - Vector3.up * (WorldHeight * 0.5f);
                if (motion.y < 0f)
                {
                    // Cast from the capsule's centre, so a controller that starts sunk into the floor stands back on it.
                    Vector3 from = CenterAt(pos);
                    RaycastHit hit;
                    // Ground is found by one ray straight down from the centre rather than by
                    // sweeping the whole capsule as Unity does, so ground that lies under the
                    // capsule's edge but not under its centre is missed.
                    if (CastSolid(from, Vector3.down, from.y - foot.y - motion.y, out hit))
                    {
                        pos.y += hit.point.y - foot.y;
                        flags |= CollisionFlags.Below;
                    }
                    else pos.y += motion.y;
                }
                else
                {
                    Vector3 head = foot + Vector3.up * WorldHeight;
                    RaycastHit hit;
                    if (CastSolid(head - Vector3.up * 0.01f, Vector3.up, motion.y + 0.01f, out hit))
                    {
                        pos.y += hit.point.y - head.y;
                        flags |= CollisionFlags.Above;
                    }
                    else pos.y += motion.y;
                }
            }

            transform.position = pos;
            m_Flags = flags;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (pos - start) / dt : Vector3.zero;
            return flags;
        }

        bool CastSolid(Vector3 from, Vector3 dir, float distance, out RaycastHit hit)
        {
            List<RaycastHit> hits = Engine.RaycastColliders(from, dir, distance, Physics.AllLayers, Ignores);
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        // Moves by delta, or as far along it as the walls allow; true when the whole move was free.
        bool SlideTo(ref Vector3 pos, Vector3 delta, List<PhysicsShape> walls)
        {
            if (delta.sqrMagnitude < 1e-12f) return true;
            if (Free(pos + delta, walls)) { pos += delta; return true; }
            float lo = 0f, hi = 1f;
            for (int k = 0; k < 12; k++)
            {
                float mid = (lo + hi) * 0.5f;
                if (Free(pos + delta * mid, walls)) lo = mid; else hi = mid;
            }
            pos += delta * lo;
            return false;
        }

        bool Free(Vector3 pos, List<PhysicsShape> walls)
        {
            PhysicsShape me = SideShapeAt(pos);
            foreach (PhysicsShape w in walls)
                if (PhysicsShape.Overlap(me, w, 0f)) return false;
            return true;
        }
    }
}
