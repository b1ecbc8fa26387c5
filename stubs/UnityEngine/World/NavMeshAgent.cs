// Stand-in for Unity's NavMeshAgent (UnityEngine, pre-5.5 location): walks its transform straight toward its destination at speed.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 dest;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, dest) : 0f;
        /// <summary>
        /// Always accepts the target; Unity returns false when the destination request fails.
        /// </summary>
        public bool SetDestination(Vector3 target) { dest = target; hasPath = true; return true; }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        void Update()
        {
            if (!hasPath || Time.deltaTime <= 0f) { velocity = Vector3.zero; return; }
            Vector3 from = transform.position, to = Vector3.MoveTowards(from, dest, speed * Time.deltaTime), flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            transform.position = to;
            velocity = (to - from) / Time.deltaTime;
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            if (to == dest) hasPath = false;
        }
    }
}
