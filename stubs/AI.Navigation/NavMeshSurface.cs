// Stand-in for the AI Navigation package's NavMeshSurface: no navmesh is baked; it records what was asked of it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : Behaviour
    {
        public LayerMask layerMask;
        public NavMeshData navMeshData;
        /// <summary>"Build", "Remove" and "Update", in the order asked.</summary>
        public readonly List<string> requests = new List<string>();

        public void BuildNavMesh()
        {
            requests.Add("Build");
            navMeshData = new NavMeshData();
        }

        public void RemoveData()
        {
            requests.Add("Remove");
            navMeshData = null;
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            requests.Add("Update");
            return new AsyncOperation { isDone = true };
        }
    }
}
