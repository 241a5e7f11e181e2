/*
 * Turns an object into an exit that, once highlighted and activated, returns the player to the
 * overworld. Awake sets up the outline and, when the dungeon generation scene is loaded, tells the
 * maze generator to count one more exit. Highlighting sets the flag that lets Update pass an F key
 * release to OnInteract, which acts at most once per instance.
 */
using UnityEngine;

[RequireComponent(typeof(Outline))]
public class DungeonExitInteraction : MonoBehaviour, IInteractable
{
    #region Variables
    Outline _outlineComponent;
    [SerializeField] OutlineData _outlineData;
    bool _currentlyInteractable;

    //scene loading 
    private SceneManager_Scr _sceneLoader;
    private UI_Manager _UIManager;

    /// <summary>
    /// Set to true by the first OnInteract so that later presses, such as repeated F releases
    /// before the scene changes, do nothing.
    /// </summary>
    private bool onceOnly;
    #endregion

    #region Initialization//called once
    private void Awake()
    {
        if (_outlineComponent == null)
            _outlineComponent = GetComponent<Outline>();
        if (_outlineData == null)
            _outlineData = Resources.Load<OutlineData>("Scriptable Objects/Objects/OutlineData/DefaultInteractableData");

        _outlineData.SetOutlineValues(_outlineComponent, this.gameObject);

        _sceneLoader = SceneManager_Scr.Instance;
        _UIManager = UI_Manager.Instance;

        //increment exit counter
        bool DungeonExists = _sceneLoader.IsSceneLoaded(_sceneLoader.ReturnSceneName(SceneName.DungeonGenV2));
        // Each exit instance counts itself once in Awake; if the scene or the generator is
        // missing, only a log message is written and the exit still works.
        if(DungeonExists)
        {
            GameObject mazeGen = GameObject.FindGameObjectWithTag("MazeGenerator");
            if (mazeGen != null)
            {
                MazeGenerator mazeGenScript = mazeGen.GetComponent<MazeGenerator>();
                if (mazeGenScript != null)
                    mazeGenScript.IncrimentExitCount();
                else
                    Debug.LogError("MazeGenerator script not found on MazeGen object.");
            }
            else
                Debug.LogError("MazeGen object not found in the dungeonGen scene."); 
        }
        else
            Debug.LogWarning("Scene 'DungeonGenV2' is not currently loaded.");
    }
    #endregion
    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            if (!_outlineComponent)
                _outlineComponent = this.gameObject.AddComponent<Outline>();
            _outlineComponent.enabled = true;

            _currentlyInteractable = true;
            _UIManager.SetCrosshair(ItemInteractionType.OPEN);


        }
        else if (_outlineComponent)
        {
            _outlineComponent.enabled = false;
            _currentlyInteractable = false;
            _UIManager.SetCrosshair();

        }
    }
    void Update()
    {
       // Key polling only runs while the exit is highlighted, so F does nothing when the player is
       // not aiming at it.
       if(_currentlyInteractable)
        {
            if (Input.GetKeyUp(KeyCode.F))
            {
                OnInteract();
            }
        }
    }

    public void OnInteract()
    {
        if (onceOnly) return;
        _UIManager.SetCrosshair();
        onceOnly = true;


        Debug.Log("Exit pressed");
        _sceneLoader.ReturnPlayerToOverworld();


    }
}
