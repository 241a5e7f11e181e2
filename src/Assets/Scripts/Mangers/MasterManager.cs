/*
 * Persistent singleton that gathers references to the coin, UI, scene and editor managers and
 * hands them out by ManagerType. References assigned in the inspector are kept. In Start, any that
 * are missing are filled from each manager's own Instance accessor, which may create that manager
 * if none exists.
 */
using UnityEngine;

public class MasterManager : MonoBehaviour
{
    //SINGLETON STUFF
    private static MasterManager _instance;

    [SerializeField]
    PlayerCoinManager _coinManager;

    [SerializeField]
    UI_Manager _uiManager;

    [SerializeField]
    SceneManager_Scr _sceneManager;

    [SerializeField]
    EditorManager _editorManager;

    public static MasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MasterManager>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(MasterManager).Name);
                    _instance = singletonObject.AddComponent<MasterManager>();
                    DontDestroyOnLoad(singletonObject);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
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
        // Before Start runs, unassigned fields are still null, so a GetManager call made earlier
        // can return null for them.
        _coinManager = _coinManager != null ? _coinManager : PlayerCoinManager.Instance;
        _uiManager = _uiManager != null ? _uiManager : UI_Manager.Instance;
        _sceneManager = _sceneManager != null ? _sceneManager : SceneManager_Scr.Instance;
        _editorManager = _editorManager != null ? _editorManager : EditorManager.Instance;
    }

    /// <summary>
    /// Returns the base MonoBehaviour, so callers cast to the concrete manager type they asked for;
    /// an unlisted type logs an error and returns null.
    /// </summary>
    public MonoBehaviour GetManager(ManagerType type)
    {
        switch (type)
        {
            case ManagerType.CoinManager:
                return _coinManager;

            case ManagerType.UIManager:
                return _uiManager;

            case ManagerType.SceneManager:
                return _sceneManager;

            case ManagerType.EditorManager:
                return _editorManager;

            default:
                Debug.LogError("Manager type not listed in ManagerScript_Manager");
                return null;
        }
    }
}
