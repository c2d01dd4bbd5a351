// Stand-in for UnityEngine's navigation: a plain headless engine, renders nothing.
// There is no baked mesh: all ground is walkable, every path is the straight line, agents keep their height.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }
        public void ClearCorners() { m_Corners = new Vector3[0]; m_Status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The project's navigation layer names (project settings: they outlive Engine.Reset).
        static readonly string[] s_Layers = NewLayers();
        static string[] NewLayers()
        {
            string[] n = new string[32];
            n[0] = "Default"; n[1] = "Not Walkable"; n[2] = "Jump";
            return n;
        }

        public static int GetNavMeshLayerFromName(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (s_Layers[i] == layerName) return i;
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 3; i < 32; i++)
                if (s_Layers[i] == null) { s_Layers[i] = layerName; return i; }
            return -1;
        }

        // Every point is on the walkable ground, so the nearest navmesh point is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
        {
            hit = new NavMeshHit();
            if (allowedMask == 0 || maxDistance < 0f) return false;
            hit.position = sourcePosition;
            hit.normal = Vector3.up;
            hit.distance = 0f;
            hit.mask = 1;
            hit.hit = true;
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
        {
            if (passableMask == 0)
            {
                path.ClearCorners();
                return false;
            }
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public int avoidancePriority = 50;
        public bool updatePosition = true;
        public bool updateRotation = true;

        bool m_HasPath, m_Stopped, m_Arrived;
        Vector3 m_Destination, m_Velocity, m_DesiredVelocity;
        float m_Remaining;
        NavMeshPath m_Path = new NavMeshPath();

        public bool hasPath { get { return m_HasPath; } }
        public bool pathPending { get { return false; } }
        public float remainingDistance { get { return m_Remaining; } }
        public Vector3 desiredVelocity { get { return m_DesiredVelocity; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        // The straight path from the agent to the target, at the agent's own height.
        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 from = transform.position;
            m_Destination = new Vector3(target.x, from.y, target.z);
            m_Path.m_Corners = new[] { from, m_Destination };
            m_Path.m_Status = NavMeshPathStatus.PathComplete;
            m_HasPath = true;
            m_Stopped = false;
            m_Arrived = false;
            m_Remaining = Flat(m_Destination - from).magnitude;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            Vector3 from = transform.position;
            return NavMesh.CalculatePath(from, new Vector3(targetPosition.x, from.y, targetPosition.z), NavMesh.AllAreas, path);
        }

        // Unity 4: halts the agent on its path; Resume or a new SetDestination walks on.
        public void Stop()
        {
            m_Stopped = true;
            m_Velocity = Vector3.zero;
            m_DesiredVelocity = Vector3.zero;
        }

        public void Resume() { m_Stopped = false; }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Path.ClearCorners();
            m_Remaining = 0f;
            m_Velocity = Vector3.zero;
            m_DesiredVelocity = Vector3.zero;
        }

        public void Move(Vector3 offset)
        {
            transform.position += new Vector3(offset.x, 0f, offset.z);
            if (m_HasPath) m_Remaining = Flat(m_Destination - transform.position).magnitude;
        }

        void OnDisable() { ResetPath(); }

        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

        // One navigation step: walk the straight path at speed, turn toward the walk, stop at stoppingDistance.
        // An agent that reached the end of its path keeps it for one more step (scripts see hasPath with
        // remainingDistance 0), then drops it; one held back by stoppingDistance keeps its path.
        internal void Step(float dt)
        {
            if (!m_HasPath) return;
            if (m_Arrived)
            {
                ResetPath();
                return;
            }
            Vector3 pos = transform.position;
            Vector3 toGoal = Flat(m_Destination - pos);
            float distance = toGoal.magnitude;
            m_DesiredVelocity = distance > stoppingDistance && distance > 1e-4f ? toGoal / distance * speed : Vector3.zero;
            if (m_Stopped || m_DesiredVelocity.sqrMagnitude == 0f)
            {
                m_Velocity = Vector3.zero;
                m_Remaining = distance;
                if (!m_Stopped && distance <= 1e-4f) m_Arrived = true;
                return;
            }
            // it ends a hair inside stoppingDistance, so that rounding leaves it arrived, as Unity's agent is
            float travel = Mathf.Min(speed * dt, stoppingDistance > 0f ? distance - stoppingDistance + 1e-4f : distance);
            Vector3 step = toGoal / distance * travel;
            if (updatePosition) transform.position = pos + step;
            m_Velocity = step / dt;
            m_Remaining = distance - travel;
            if (m_Remaining <= 1e-4f) { m_Remaining = 0f; m_Arrived = true; }
            if (updateRotation)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toGoal), angularSpeed * dt);
        }
    }
}
