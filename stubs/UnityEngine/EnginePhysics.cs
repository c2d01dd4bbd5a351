// Stand-in for Unity's physics and navigation update: the physics/nav part of the headless engine's frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Engine
    {
        // Pairs that touched at the last physics step (both orientations are stored for contacts).
        static HashSet<(Collider, Collider)> s_TriggerPairs = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> s_ContactPairs = new HashSet<(Collider, Collider)>();

        static partial void ResetPhysics()
        {
            s_TriggerPairs.Clear();
            s_ContactPairs.Clear();
            Physics.gravity = Physics.DefaultGravity;
        }

        static partial void ResetNavigation() { }

        static partial void StepNavigation(float dt)
        {
            if (dt <= 0f) return;
            foreach (NavMeshAgent agent in new List<NavMeshAgent>(Live<NavMeshAgent>()))
                if (agent.enabled && agent.gameObject.activeInHierarchy)
                    agent.Step(dt);
        }

        internal static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Live<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        internal static List<RaycastHit> RaycastColliders(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in LiveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0 || (skip != null && skip(c))) continue;
                float t; Vector3 n;
                if (c.WorldShape().Raycast(origin, dir, maxDistance, out t, out n))
                    hits.Add(new RaycastHit { point = origin + dir * t, normal = n, distance = t, m_Collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The Rigidbody or CharacterController that moves this collider: on its object or a parent.
        internal static Component Mover(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();
                if (rb != null) return rb;
                CharacterController cc = t.GetComponent<CharacterController>();
                if (cc != null && cc.enabled) return cc;
            }
            return null;
        }

        static bool Alive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void SendBoth(Collider c, string message, object arg)
        {
            Engine.Send(c.gameObject, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) Engine.Send(rb.gameObject, message, arg);
        }

        static partial void StepPhysics(float dt)
        {
            if (dt <= 0f) return;

            // 1. Rigidbodies: forces, gravity, drag, then positions from the pre-step poses (parents first).
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in Live<Rigidbody>())
                if (rb.gameObject.activeInHierarchy) bodies.Add(rb);
            Dictionary<Rigidbody, Vector3> moved = new Dictionary<Rigidbody, Vector3>();
            List<(Rigidbody rb, Vector3 pos, Quaternion rot)> poses = new List<(Rigidbody, Vector3, Quaternion)>();
            foreach (Rigidbody rb in bodies)
            {
                Vector3 before = rb.transform.position;
                Vector3 pos; Quaternion rot;
                if (rb.Integrate(dt, out pos, out rot))
                {
                    poses.Add((rb, pos, rot));
                    moved[rb] = pos - before;
                }
            }
            poses.Sort((a, b) => Depth(a.rb.transform).CompareTo(Depth(b.rb.transform)));
            foreach (var p in poses)
            {
                p.rb.transform.position = p.pos;
                p.rb.transform.rotation = p.rot;
            }
            // This is the only positional response in this stub, with no bounce or friction. Solid
            // bodies otherwise pass through each other and through walls, whereas Unity's solver
            // pushes every solid contact apart.
            foreach (var p in poses) RestOnGround(p.rb, moved);

            List<Collider> colliders = LiveColliders();
            PhysicsShape[] shapes = new PhysicsShape[colliders.Count];
            Bounds[] boxes = new Bounds[colliders.Count];
            Component[] movers = new Component[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                shapes[i] = colliders[i].WorldShape();
                boxes[i] = shapes[i].GetBounds();
                movers[i] = Mover(colliders[i]);
            }

            // 2. Collisions: a non-kinematic body's solid collider starts touching a solid collider
            //    (overlap now, or the body's move this step crossed it).
            HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
            List<(Collider a, Collider b, PhysicsShape sa, PhysicsShape sb)> collisionEnters = new List<(Collider, Collider, PhysicsShape, PhysicsShape)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Rigidbody rb = a.attachedRigidbody;
                if (a.isTrigger || rb == null || rb.isKinematic || !moved.ContainsKey(rb)) continue;
                Vector3 shift = moved[rb];
                Bounds sweep = boxes[i];
                sweep.Encapsulate(new Bounds(boxes[i].center - shift, boxes[i].size));
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (i == j || b.isTrigger || b.attachedRigidbody == rb) continue;
                    CharacterController bcc = b as CharacterController;
                    if (bcc != null && !bcc.detectCollisions) continue;
                    if (!sweep.Intersects(boxes[j])) continue;
                    bool touch = PhysicsShape.Overlap(shapes[i], shapes[j], -0.01f);   // Unity's default contact offset: resting on the ground is a contact
                    if (!touch && shift.sqrMagnitude > 0f)
                    {
                        float t; Vector3 n;
                        Vector3 from = shapes[i].Center - shift;
                        touch = shapes[j].Raycast(from, shift.normalized, shift.magnitude, out t, out n);
                    }
                    if (!touch || contacts.Contains((a, b))) continue;
                    contacts.Add((a, b));
                    contacts.Add((b, a));
                    if (!s_ContactPairs.Contains((a, b))) collisionEnters.Add((a, b, shapes[i], shapes[j]));
                }
            }
            // Only OnCollisionEnter is ever sent for solid contacts, and only Enter and Exit for
            // triggers. Unity also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
            s_ContactPairs = contacts;

            // 3. Triggers: a trigger and another collider, one of them moved by a Rigidbody or CharacterController.
            HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> triggerEnters = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (movers[i] == null && movers[j] == null) continue;
                    if (movers[i] == movers[j] || a.gameObject == b.gameObject) continue;
                    if (!boxes[i].Intersects(boxes[j]) || !PhysicsShape.Overlap(shapes[i], shapes[j], 0f)) continue;
                    overlaps.Add((a, b));
                    if (!s_TriggerPairs.Contains((a, b))) triggerEnters.Add((a, b));
                }
            }
            List<(Collider, Collider)> triggerExits = new List<(Collider, Collider)>();
            foreach (var pair in s_TriggerPairs)
                if (!overlaps.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2)) triggerExits.Add(pair);
            s_TriggerPairs = overlaps;

            // 4. Messages, after the world was examined.
            foreach (var (a, b) in triggerExits)
            {
                SendBoth(a, "OnTriggerExit", b);
                SendBoth(b, "OnTriggerExit", a);
            }
            foreach (var (a, b) in triggerEnters)
            {
                if (!Alive(a) || !Alive(b)) continue;
                SendBoth(a, "OnTriggerEnter", b);
                if (!Alive(a) || !Alive(b)) continue;
                SendBoth(b, "OnTriggerEnter", a);
            }
            foreach (var (a, b, sa, sb) in collisionEnters)
            {
                if (a == null || b == null) continue;
                // Each collision carries a single contact point: the point on b's shape closest to
                // a's centre. Unity reports the contact points found by its solver, which can be
                // several.
                Vector3 point = sb.ClosestPoint(sa.Center);
                Vector3 normal = sa.Center - point;
                normal = normal.sqrMagnitude > 1e-10f ? normal.normalized : Vector3.up;
                Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero;
                Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
                SendBoth(a, "OnCollisionEnter", NewCollision(b, point, normal, va - vb));
                if (b != null && a != null) SendBoth(b, "OnCollisionEnter", NewCollision(a, point, -normal, vb - va));
            }
        }

        // The one collision response: a body falling onto the top of a static solid collider (the ground) stops on it.
        static void RestOnGround(Rigidbody rb, Dictionary<Rigidbody, Vector3> moved)
        {
            Vector3 shift = moved[rb];
            if (shift.y >= 0f) return;
            List<Collider> all = LiveColliders();
            float lift = 0f;
            foreach (Collider own in all)
            {
                if (own.isTrigger || own.attachedRigidbody != rb) continue;
                Bounds b = own.bounds;
                float bottomBefore = b.min.y - shift.y;
                foreach (Collider c in all)
                {
                    if (c.isTrigger || c.attachedRigidbody != null || c is CharacterController) continue;
                    Bounds g = c.bounds;
                    // The ground test uses axis-aligned bounds of both colliders, so a body stops
                    // on the top of a rotated box's or a sphere's bounding box. Unity rests it on
                    // the actual surface.
                    if (g.max.y > bottomBefore + 1e-4f || g.max.y <= b.min.y) continue;
                    if (b.min.x >= g.max.x || b.max.x <= g.min.x || b.min.z >= g.max.z || b.max.z <= g.min.z) continue;
                    lift = Mathf.Max(lift, g.max.y - b.min.y);
                }
            }
            if (lift <= 0f) return;
            rb.transform.position += Vector3.up * lift;
            moved[rb] = shift + Vector3.up * lift;
            Vector3 v = rb.velocity;
            if (v.y < 0f) rb.velocity = new Vector3(v.x, 0f, v.z);
        }

        static Collision NewCollision(Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            ContactPoint cp = new ContactPoint { m_Point = point, m_Normal = normal };
            return new Collision { m_Collider = other, m_RelativeVelocity = relativeVelocity, m_Contacts = new[] { cp } };
        }

        static int Depth(Transform t)
        {
            int d = 0;
            for (Transform p = t.parent; p != null; p = p.parent) d++;
            return d;
        }
    }

    // A collider's shape in world space: an oriented box, or a capsule (a sphere when both ends meet).
    internal struct PhysicsShape
    {
        public bool IsBox;
        public Vector3 Center;
        public Vector3 Ax, Ay, Az, Half;   // box
        public Vector3 A, B; public float Radius;   // capsule segment and radius

        public static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            return new PhysicsShape { IsBox = true, Center = center, Ax = rotation * Vector3.right, Ay = rotation * Vector3.up, Az = rotation * Vector3.forward,
                Half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z)) };
        }

        public static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius)
        {
            return new PhysicsShape { IsBox = false, Center = (a + b) * 0.5f, A = a, B = b, Radius = radius };
        }

        public static PhysicsShape Sphere(Vector3 center, float radius) { return Capsule(center, center, radius); }

        Vector3 Axis(int i) { return i == 0 ? Ax : i == 1 ? Ay : Az; }
        float HalfOf(int i) { return i == 0 ? Half.x : i == 1 ? Half.y : Half.z; }

        public Bounds GetBounds()
        {
            if (IsBox)
            {
                Vector3 e = new Vector3(
                    Mathf.Abs(Ax.x) * Half.x + Mathf.Abs(Ay.x) * Half.y + Mathf.Abs(Az.x) * Half.z,
                    Mathf.Abs(Ax.y) * Half.x + Mathf.Abs(Ay.y) * Half.y + Mathf.Abs(Az.y) * Half.z,
                    Mathf.Abs(Ax.z) * Half.x + Mathf.Abs(Ay.z) * Half.y + Mathf.Abs(Az.z) * Half.z);
                return new Bounds(Center, e * 2f);
            }
            Bounds bb = new Bounds(A, Vector3.zero);
            bb.Encapsulate(B);
            bb.Expand(Radius * 2f);
            return bb;
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (IsBox)
            {
                Vector3 d = p - Center, q = Center;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 ax = Axis(i);
                    q += ax * Mathf.Clamp(Vector3.Dot(d, ax), -HalfOf(i), HalfOf(i));
                }
                return q;
            }
            Vector3 s = ClosestOnSegment(A, B, p);
            Vector3 off = p - s;
            return off.magnitude <= Radius ? p : s + off.normalized * Radius;
        }

        public float DistanceTo(Vector3 p) { return (ClosestPoint(p) - p).magnitude; }

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // Distance between segments p1q1 and p2q2 (Ericson, Real-Time Collision Detection 5.1.9).
        static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f) return r.magnitude;
            if (a < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        // True when the two shapes interpenetrate by more than margin (touching surfaces do not count).
        public static bool Overlap(PhysicsShape s1, PhysicsShape s2, float margin)
        {
            const float eps = 1e-5f;
            if (!s1.IsBox && !s2.IsBox)
                return SegmentDistance(s1.A, s1.B, s2.A, s2.B) < s1.Radius + s2.Radius - margin - eps;
            if (s1.IsBox && s2.IsBox) return BoxBox(s1, s2, margin + eps);
            PhysicsShape box = s1.IsBox ? s1 : s2, cap = s1.IsBox ? s2 : s1;
            return BoxSegmentDistance(box, cap.A, cap.B) < cap.Radius - margin - eps;
        }

        // The distance from a convex box to points along a segment is convex: ternary search.
        static float BoxSegmentDistance(PhysicsShape box, Vector3 a, Vector3 b)
        {
            if ((b - a).sqrMagnitude < 1e-12f) return box.DistanceTo(a);
            float lo = 0f, hi = 1f;
            for (int k = 0; k < 40; k++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (box.DistanceTo(a + (b - a) * m1) <= box.DistanceTo(a + (b - a) * m2)) hi = m2; else lo = m1;
            }
            return Mathf.Min(box.DistanceTo(a + (b - a) * ((lo + hi) * 0.5f)), Mathf.Min(box.DistanceTo(a), box.DistanceTo(b)));
        }

        static bool BoxBox(PhysicsShape p, PhysicsShape q, float margin)
        {
            Vector3 t = q.Center - p.Center;
            List<Vector3> axes = new List<Vector3> { p.Ax, p.Ay, p.Az, q.Ax, q.Ay, q.Az };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    Vector3 c = Vector3.Cross(p.Axis(i), q.Axis(j));
                    if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized);
                }
            foreach (Vector3 l in axes)
            {
                float rp = 0f, rq = 0f;
                for (int i = 0; i < 3; i++)
                {
                    rp += p.HalfOf(i) * Mathf.Abs(Vector3.Dot(p.Axis(i), l));
                    rq += q.HalfOf(i) * Mathf.Abs(Vector3.Dot(q.Axis(i), l));
                }
                if (Mathf.Abs(Vector3.Dot(t, l)) >= rp + rq - margin) return false;
            }
            return true;
        }

        // Ray (unit direction) against the shape; a ray that starts inside the shape (or on a box face) does not hit it.
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            float best = float.PositiveInfinity;
            if (IsBox)
            {
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, across = 0f;
                Vector3 d = origin - Center;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 ax = Axis(i);
                    float o = Vector3.Dot(d, ax), v = Vector3.Dot(dir, ax), h = HalfOf(i);
                    if (Mathf.Abs(v) < 1e-9f)
                    {
                        if (o < -h || o > h) return false;
                        continue;
                    }
                    float t1 = (-h - o) / v, t2 = (h - o) / v;
                    Vector3 n = v > 0f ? -ax : ax;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                    if (t1 > tmin) { tmin = t1; normal = n; across = Mathf.Abs(v); }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                // from inside or on the surface: no hit; nor a ray that only ends on it (a controller's feet, which Unity keeps a skin above the ground)
                if (tmin <= 1e-5f || tmin > maxDistance - 1e-4f) return false;
                // nor a line that lies along its surface, within the contact offset from it up to where it ends inside
                if (across * Mathf.Min(tmax, maxDistance) < 0.01f) return false;
                distance = tmin;
                return true;
            }
            if ((ClosestOnSegment(A, B, origin) - origin).magnitude < Radius) return false;
            Vector3 bestN = Vector3.zero;
            SphereHit(origin, dir, A, ref best, ref bestN);
            SphereHit(origin, dir, B, ref best, ref bestN);
            Vector3 axis = B - A;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len;
                Vector3 dp = dir - u * Vector3.Dot(dir, u), m = origin - A, mp = m - u * Vector3.Dot(m, u);
                float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - Radius * Radius;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    Vector3 p = origin + dir * t;
                    float along = Vector3.Dot(p - A, u);
                    if (t >= 0f && along >= 0f && along <= len && t < best)
                    {
                        best = t;
                        bestN = (p - (A + u * along)).normalized;
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            distance = best; normal = bestN;
            return true;
        }

        void SphereHit(Vector3 origin, Vector3 dir, Vector3 c, ref float best, ref Vector3 bestN)
        {
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir), cc = Vector3.Dot(m, m) - Radius * Radius;
            float disc = b * b - cc;
            if (disc < 0f) return;
            float t = -b - Mathf.Sqrt(disc);
            if (t >= 0f && t < best)
            {
                best = t;
                bestN = (origin + dir * t - c).normalized;
            }
        }
    }
}
