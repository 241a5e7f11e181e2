// Stand-in for Unity's navigation (UnityEngine.AI): the agent records where it was sent and whether it is stopped.
namespace UnityEngine.AI
{
    public class NavMeshData : Object { }

    public class NavMeshAgent : Behaviour
    {
        public bool isStopped;
        public Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }
}
