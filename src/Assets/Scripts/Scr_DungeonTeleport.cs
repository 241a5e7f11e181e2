/*
 * Interactable portal that asks the scene manager to switch between the DungeonGenV2 and
 * TheOverworld scenes. Start caches the scene and UI singletons and prepares the outline.
 * Highlighting sets a flag and the crosshair, and OnInteract reads that flag on an F release. A
 * Player-tagged object entering the trigger takes a second, one-shot route. Both routes end in
 * ChangeScene, which checks that the player exists before asking for the switch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Outline))]
public class DungeonTeleport : MonoBehaviour, IInteractable
{
    [SerializeField] private string _dungeonGenName;

    [SerializeField] private string _overworldName;

    [SerializeField] private GameObject _player;

    [Header("Interaction Settings")]

    [SerializeField] private Outline _outlineComponent;

    [SerializeField] private OutlineData _outlineData;

    private bool _currentlyInteractable;

    private SceneManager_Scr _sceneLoader;

    private UI_Manager _UIManager;

    /// <summary>
    /// One-shot latch for the trigger route, reset only in Start.
    /// </summary>
    private bool _hasBeenRun;

    #region " Class Methods "

    #region " Build In Unity Methods "
    private void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;

        _UIManager = UI_Manager.Instance;

        SetUpOutline();

        _player = _sceneLoader.GetPlayerObject();

        if (_dungeonGenName == null || _overworldName == null)
        {
            Debug.LogError("Scene names incorrect or scenes do not exist.\n_dungeonGenerator or _overworld have not been set correctly.\n" +
                $"_dungeonGenerator: {_dungeonGenName}\n" +
                $"_overworld: {_overworldName}");
        }

        _hasBeenRun = false;
    }

    private void Update()
    {
        // OnInteract is polled here every frame and is also called by the interaction controller
        // on an F release. Because the flag is cleared before ChangeScene, a single release
        // switches scenes only once, whichever caller runs first.
        OnInteract();
    }
    #endregion

    #region " Interaction Methods "
    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            //Check if there is an Outline component if not add one
            if (!_outlineComponent)
            {
                _outlineComponent = gameObject.AddComponent<Outline>();
            }

            _outlineComponent.enabled = true;
            _currentlyInteractable = true;
            _UIManager.SetCrosshair(ItemInteractionType.OPEN);
        }
        else
        {
            // The flag and crosshair are cleared only when an outline exists. Highlighting always
            // creates one, so after any highlight this branch runs.
            if (_outlineComponent)
            {
                _outlineComponent.enabled = false;
                _currentlyInteractable = false;
                _UIManager.SetCrosshair();
            }
        }
    }

    public void OnInteract()
    {
        if (_currentlyInteractable && Input.GetKeyUp(KeyCode.F))
        {
            _UIManager.SetCrosshair();
            _currentlyInteractable = false;
            ChangeScene();
        }
    }

    void ChangeScene()
    {
        // The player is looked up again instead of reusing the value cached in Start. A null
        // result logs an error and aborts with no scene change.
        _player = _sceneLoader.GetPlayerObject();

        if(_player == null)
        {
            Debug.LogError("Player Not Found In SceneManager By DungeonTeleport Script", gameObject);
            return;
        }

        // The SceneName values are passed directly. The serialized name strings are only checked
        // for null in Start.
        _sceneLoader.WaitWhileLoadThenUnload(SceneName.DungeonGenV2, SceneName.TheOverworld, LoadSceneMode.Additive);
    }
    #endregion

    #region " Class Helper Methods "

    private void SetUpOutline()
    {
        // RequireComponent guarantees an Outline on this object, so GetComponent covers an
        // unassigned field. Missing outline data falls back to the default asset loaded from
        // Resources.
        if (_outlineComponent == null)
        {
            _outlineComponent = GetComponent<Outline>();
        }

        if (_outlineData == null)
        {
            _outlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
        }

        _outlineData.SetOutlineValues(_outlineComponent, this.gameObject);
    }
    #endregion

    #region " Selection Methods "
    private void OnTriggerEnter(Collider other)
    {
        // This needs a trigger collider. The latch makes it fire once per Start, however often the
        // player re-enters.
        if (other.gameObject.CompareTag("Player") && !_hasBeenRun)
        {
            _hasBeenRun = true;
            _UIManager.SetCrosshair();
            ChangeScene();
        }
    }

    #endregion
    #endregion
}
