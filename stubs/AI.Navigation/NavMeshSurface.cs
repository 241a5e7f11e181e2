// Stand-in for the AI Navigation package's NavMeshSurface: no navmesh is baked; it records what was asked of it
// and whether its data is in the navmesh.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : Behaviour
    {
        public LayerMask layerMask;
        public NavMeshData navMeshData;
        /// <summary>Whether navMeshData is in the navmesh that agents walk on.</summary>
        public bool dataAdded;
        /// <summary>"Build", "Remove", "Add" and "Update", in the order asked.</summary>
        public readonly List<string> requests = new List<string>();

        public void BuildNavMesh()
        {
            requests.Add("Build");
            navMeshData = new NavMeshData();
            dataAdded = true;
        }

        public void RemoveData()
        {
            requests.Add("Remove");
            dataAdded = false;
        }

        public void AddData()
        {
            requests.Add("Add");
            dataAdded = navMeshData != null;
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            requests.Add("Update");
            return new AsyncOperation { isDone = true };
        }
    }
}
