/*
 * Keeps a NavMesh surface's data present only while the player is near this object. Once a
 * Player-tagged object exists, a loop runs every 2.5 seconds and compares the player's distance to
 * this object with _surfaceRemoveRange. Inside that range it adds and rebuilds the surface data;
 * outside it, it removes the data. The _isUpdating flag marks a rebuild in progress so that
 * removal waits for it.
 */
using UnityEngine.AI;
using Unity.AI.Navigation;
using UnityEngine;
using System.Collections;

public class NavMeshSurface_Scr : MonoBehaviour
{
    private static NavMeshSurface_Scr _instance;
    /// <summary>
    /// Lazy accessor: it reuses an instance found among the loaded objects, or else creates a
    /// persistent GameObject with a new one, which then has no NavMeshSurface beside it.
    /// </summary>
    public static NavMeshSurface_Scr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<NavMeshSurface_Scr>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(NavMeshSurface_Scr).Name);
                    _instance = singletonObject.AddComponent<NavMeshSurface_Scr>();
                    DontDestroyOnLoad(singletonObject);
                }                
            }
            return _instance;
        }
    }

    [SerializeField]
    [Range(5.0f, 200.0f)]
    private float _surfaceRemoveRange = 60.0f;

    private GameObject _playerOBJ;
    private NavMeshSurface _surface;
    private bool _isUpdating = false;

    private void Awake()
    {
        // The first instance to wake claims the slot and survives scene loads, and any later
        // duplicate destroys its own GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        StartCoroutine(SearchForPlayer());
    }

    private IEnumerator SearchForPlayer()
    {
        // Polls every frame until a Player-tagged object exists, and the surface must be a
        // NavMeshSurface on this same GameObject.
        yield return new WaitUntil(() => GameObject.FindWithTag("Player") != null);
        _playerOBJ = GameObject.FindWithTag("Player");

        _surface = GetComponent<NavMeshSurface>();
        StartCoroutine(CheckForPlayerDistance());
    }

    private IEnumerator CheckForPlayerDistance()
    {
        WaitForSeconds wait = new WaitForSeconds(2.5f);
        while (true)
        {
            yield return wait;
            if (Vector3.Distance(_playerOBJ.transform.position, this.gameObject.transform.position) > _surfaceRemoveRange)
            {
                if (_isUpdating)
                {
                    yield return new WaitUntil(() => !_isUpdating);
                }
                _surface.RemoveData();
            }
            else
            {
                if (!_isUpdating)
                {
                    _isUpdating = true;
                    _surface.AddData();
                    // Yielding the returned operation suspends the loop until the rebuild
                    // completes, so the next distance check comes at least 2.5 seconds after it.
                    yield return _surface.UpdateNavMesh(_surface.navMeshData);
                    _isUpdating = false;
                }
            }
        }
    }
}
