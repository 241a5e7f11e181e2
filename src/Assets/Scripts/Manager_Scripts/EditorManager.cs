/*
 * Holds editor and debug switches as a single persistent instance. Other scripts read the exposed
 * flags to decide whether to log or draw debug information. The Instance getter finds an existing
 * manager or creates one and keeps it across scene loads. Awake keeps the first instance and
 * destroys any later duplicates. Each frame, Update makes the cheats flag follow the developer
 * tools toggle, and while tools are on the keypad keys switch between slow motion and normal time.
 */
using UnityEngine;

public class EditorManager : MonoBehaviour
{
    private static EditorManager _instance;

    #region Staic Instance

    /// <summary>
    /// Lazily resolves the singleton: it uses the field, then any EditorManager in the scene, and
    /// as a last resort a new GameObject named after the type.
    /// </summary>
    public static EditorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EditorManager>();

                if (_instance == null)
                {
                    GameObject _singleton = new GameObject(typeof(EditorManager).Name);
                    // AddComponent runs Awake right away while _instance is still null, so Awake
                    // also claims this instance and marks it DontDestroyOnLoad.
                    _instance = _singleton.AddComponent<EditorManager>();

                    DontDestroyOnLoad(_singleton);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// The first instance wins and survives scene loads; a second manager loaded with a later scene
    /// destroys its own GameObject.
    /// </summary>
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

    #endregion
    [Header("General Debug/Editor Settings")]
    [SerializeField] private bool _developerTools_Enabled = false;
    /// <summary>
    /// The Time.timeScale applied when Keypad2 is pressed; 0.1 runs the game at a tenth of normal
    /// speed.
    /// </summary>
    [SerializeField] private float slowMotionScale = 0.1f;
    private bool _cheats_Enabled = false;
    public bool Cheats_Enabled => _cheats_Enabled;

    [Space()]
    [Header("Entity Debug Settings")]
    [SerializeField] private bool _entity_Anim_DebugOn = false;
    public bool Entity_Anim_DebugOn => _entity_Anim_DebugOn;

    [Space()]
    [Header("Dungeon Generation Debug Settings")]
    [SerializeField] private bool _maze_CellGen_DebugOn = false;
    public bool Maze_CellGen_DebugOn => _maze_CellGen_DebugOn;
    [SerializeField] private bool _bannerGen_DebugOn = false;
    public bool BannerGen_DebugOn => _bannerGen_DebugOn;

    [SerializeField] private bool _maze_Generation_Flags_DebugOn = false;
    public bool Maze_Generation_Flags_DebugOn => _maze_Generation_Flags_DebugOn;

    [SerializeField] private bool _roomItem_Pos_DebugOn = false;
    public bool Room_Pos_DebugOn => _roomItem_Pos_DebugOn;

    [SerializeField] private bool _roomItem_SpawnChance_DebugOn = false;
    public bool Room_Item_SpawnChance_DebugOn => _roomItem_SpawnChance_DebugOn;

    [SerializeField] private bool _timeAsLocalTime = false;
    public bool TimeAsLocalTime => _timeAsLocalTime;

    /// <summary>
    /// Cheats_Enabled follows _developerTools_Enabled every frame, so turning tools off in the
    /// inspector clears it on the next Update.
    /// </summary>
    private void Update()
    {
        if (!_developerTools_Enabled)
        {
            _cheats_Enabled = false;
            return;
        }

        if (!_cheats_Enabled)
        {
            _cheats_Enabled = true;
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            Time.timeScale = slowMotionScale;
        }
        // Keypad8 restores normal speed; both keys are only read while developer tools are
        // enabled.
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            Time.timeScale = 1f;
        }
    }
}
