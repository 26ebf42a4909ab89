// Stand-in for the Unity engine: a flat walkable NavMesh and an agent that walks toward its destination.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Stand-in only: the walkable rectangle on the ground (x and z), at height 0.</summary>
        public static Vector2 WalkableMin { get; set; } = new Vector2(-12f, -10f);
        public static Vector2 WalkableMax { get; set; } = new Vector2(8f, 6f);

        /// <summary>The nearest walkable point, when it lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is ignored: the nearest point is the source clamped into the walkable
            // rectangle, at height 0.
            var nearest = new Vector3(Mathf.Clamp(sourcePosition.x, WalkableMin.x, WalkableMax.x), 0f,
                Mathf.Clamp(sourcePosition.z, WalkableMin.y, WalkableMax.y));
            hit = new NavMeshHit { position = nearest };
            return Vector3.Distance(nearest, sourcePosition) <= maxDistance;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public bool updateRotation = true;
        public bool updatePosition = true;

        public Vector3 velocity { get; set; }
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }

        public bool isOnNavMesh => NavMesh.SamplePosition(transform.position, out _, 0.01f, NavMesh.AllAreas);

        /// <summary>Straight toward the destination at full speed: the mesh is flat and open.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 toTarget = destination - transform.position;
                toTarget.y = 0f;
                return hasPath && toTarget.magnitude > stoppingDistance + 0.001f ? toTarget.normalized * speed : Vector3.zero;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out NavMeshHit hit, float.MaxValue, NavMesh.AllAreas))
                return false;
            destination = hit.position;
            hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal override void EngineUpdate()
        {
            if (!hasPath || !updatePosition)
                return;
            velocity = desiredVelocity;
            // Unity's agent accelerates, turns and stops short by stoppingDistance; here
            // acceleration, angularSpeed, autoBraking and updateRotation are ignored, and the
            // position goes straight to destination at speed.
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }
}
