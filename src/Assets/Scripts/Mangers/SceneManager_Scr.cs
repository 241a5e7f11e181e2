/*
 * Persistent singleton that turns SceneName enum values into the scene names set in the inspector
 * and loads or unloads those scenes asynchronously. The coroutine paths show a tagged loading
 * screen while a load runs and wait for its AsyncOperation to finish. Along the way they update a
 * phase label found under this object. ReturnSceneName writes its result into _currentSceneName,
 * which SceneManagerLoad then reads, whereas SceneNameToString and SceneNameToScene resolve
 * without side effects. The player object is found by its Player tag in Start and searched for
 * again every frame while the reference is null.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager_Scr : MonoBehaviour
{
    private static SceneManager_Scr _instance;

    /// <summary>
    /// These names must match scenes included in the build, or loading by name cannot find them.
    /// </summary>
    [Header("Scene names:")]
    [SerializeField]
    private string _ManagerMasterScene = "Const Managers";
    [SerializeField]
    private string _DungeonGenV2Scene = "DungeonGenV2";
    [SerializeField]
    private string _TheOverworld = "Overworld";
    [SerializeField]
    private string _PlayerScene = "Player Mechanics";
    [SerializeField]
    private string _MainMenuUI_Scene = "MainMenu_UI_Scene";

    [Header("Loading screen")]
    [SerializeField]
    private GameObject _loadingScreen;
    [SerializeField]
    private TextMeshProUGUI _loadingScreenPhase;
    /// <summary>
    /// Holds the name last resolved by ReturnSceneName, or null after an invalid value.
    /// </summary>
    [SerializeField]
    private string _currentSceneName;

    [Header("Player Object Reference")]
    [SerializeField]
    private GameObject _playerObj;

    [SerializeField]
    private Transform _overworldPlayerSpawn;

    /// <summary>
    /// Mirrors the last value passed to SetLoadingScreen.
    /// </summary>
    private bool LoadingScreenActive;

    public static SceneManager_Scr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SceneManager_Scr>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(SceneManager_Scr).Name);
                    _instance = singletonObject.AddComponent<SceneManager_Scr>();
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

    //############
    //GET
    //############

    public Vector3 GetPlayerPosition()
    {
        // Vector3.zero is returned when no player is known, and callers cannot tell this apart
        // from a player standing at the origin.
        if (_playerObj != null)
        {
            return _playerObj.transform.position;
        }
        else
        {
            Debug.LogError($"Player is nul in sceneLoader/n_playerObj = {_playerObj}");
            return Vector3.zero;
        }
    }

    public GameObject GetPlayerObject()
    {
        return _playerObj;
    }

    public FirstPersonPlayerMovement GetplayerRef()
    {
        // Returns null if the player object has no FirstPersonPlayerMovement component.
        return _playerObj.GetComponent<FirstPersonPlayerMovement>();
    }
    #region Update

    private void Start()
    {
        if (_loadingScreenPhase == null)
        {
            // Transform.Find with a plain name searches only direct children, so the phase label
            // must be a child of this object named LoadingPhase_Info.
            _loadingScreenPhase = this.gameObject.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>();
        }

        // Whichever way the screen is found, it is hidden at startup so that no scene begins
        // behind it.
        if (_loadingScreen == null)
        {
            Debug.LogError("Loading screen is not assigned! Assigning...");
            _loadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
            if (_loadingScreen == null)
            {
                Debug.LogError("Couldnot locate LoadingScreen Tag");
            }
            else
            {
                SetLoadingScreen(false);
            }
        }
        else
        {
            SetLoadingScreen(false);
        }

        // This may find nothing if the player scene has not loaded yet, in which case Update keeps
        // retrying.
        _playerObj = GameObject.FindGameObjectWithTag("Player");
    }
    #endregion Update

    //######
    //SCENE NAME TO STRING
    //######

    //Return the string for a given scene name
    public string ReturnSceneName(SceneName name)
    {
        // Besides returning the name, this stores it in _currentSceneName, which SceneManagerLoad
        // depends on.
        switch (name)
        {
            case SceneName.ManagerMaster:
                _currentSceneName = _ManagerMasterScene;
                break;
            case SceneName.DungeonGenV2:
                _currentSceneName = _DungeonGenV2Scene;
                break;

            case SceneName.TheOverworld:
                _currentSceneName = _TheOverworld;
                break;

            case SceneName.PlayerScene:
                _currentSceneName = _PlayerScene;
                break;

            case SceneName.MainMenu_UI:
                _currentSceneName = _MainMenuUI_Scene;
                break;

            default:
                Debug.LogError("Invalid SceneName Given TO Scene Manager");
                _currentSceneName = null;
                break;
        }

        return _currentSceneName;
    }

    //##########
    //LOAD UNLOAD
    //##########

    //Load or unload a given scene by enum, with LoadState enum.
    public void SceneManagerLoad(SceneName SceneName, LoadState State, LoadSceneMode loadMode)
    {
        // Called for its side effect: an invalid SceneName leaves _currentSceneName null, and the
        // request is dropped after the error logged there.
        ReturnSceneName(SceneName);

        if (_currentSceneName != null)
        {
            switch (State)
            {
                case LoadState.LOAD:
                    // The returned operation is not kept, so callers get no signal when the load
                    // finishes; WaitWhileLoad provides that.
                    SceneManager.LoadSceneAsync(_currentSceneName, loadMode);
                    break;

                case LoadState.UNLOAD:
                    // loadMode has no effect on unloading.
                    SceneManager.UnloadSceneAsync(_currentSceneName);
                    break;

                default:
                    Debug.LogError($"Incorrect load state passed into LOAD/UNLOAD switch\nState:{State}\nName:{_currentSceneName}\nReturning FALSE");
                    return;
            }
        }
    }

    /// <summary>
    /// Either loads or unloads the ManagerMaster scene.
    /// LOAD is not usually used, as All Managers are child objects of the scene.
    /// </summary>
    /// <param name="State"></param>
    public void ManagerMasterScene(LoadState State)
    {
        #region Unity Version 6

        // Only UNLOAD does anything here, and LOAD or any other state just logs a warning.
        if (State == LoadState.UNLOAD)
        {
            SceneManager.UnloadSceneAsync(_ManagerMasterScene);
            return;
        }

        Debug.LogWarning($"If no LoadSceneMode is passed, UNLOAD is assumed.\nState:{State}");

        #endregion Unity Version 6
    }

    /// <summary>
    /// Loads the given scene.
    /// Coroutine will wait untill scene has been fully loaded.
    /// </summary>
    public void WaitWhileLoad(SceneName SceneName, LoadSceneMode loadMode)
    {
        string sceneName;
        // Same mapping as SceneNameToString, repeated here.
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                sceneName = _ManagerMasterScene;
                break;

            case SceneName.DungeonGenV2:
                sceneName = _DungeonGenV2Scene;
                break;

            case SceneName.TheOverworld:
                sceneName = _TheOverworld;
                break;

            case SceneName.PlayerScene:
                sceneName = _PlayerScene;
                break;

            case SceneName.MainMenu_UI:
                sceneName = _MainMenuUI_Scene;
                break;

            default:
                Debug.LogError("Invalid SceneName Given TO Scene Manager");
                sceneName = null;
                break;
        }

        // The coroutine runs on this object, so it stops if this GameObject is destroyed.
        StartCoroutine(_WaitWhileLoad(sceneName, loadMode));
    }

    /// <summary>
    /// Coroutine that waits for the scene to finish loading.
    /// CONST MANAGERS MUST BE FULLY LOADED AS PREFAB HAVE SCRIPTS NOT AVALIABLE UNTILL THEN.
    /// </summary>
    private IEnumerator _WaitWhileLoad(string _SceneName, LoadSceneMode loadMode)
    {
        // The load starts before the screen appears, so loading overlaps the fixed 3-second
        // real-time pause, which ignores Time.timeScale.
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(_SceneName, loadMode);

        // If the screen is already showing, the pause is skipped and only the load is awaited.
        if (!_loadingScreen.activeSelf)
        {
            SetLoadingScreen(true);
            yield return new WaitForSecondsRealtime(3);
        }

        // Polls once per frame until the operation reports completion.
        while (!asyncOp.isDone)
        {
            yield return null;
        }

        Debug.Log($"Scene: {_SceneName} has been LOADED");
        // Unlike the load-then-unload path, this coroutine hides the screen itself.
        SetLoadingScreen(false);

    }

    public void WaitWhileLoadThenUnload(SceneName loadSceneName, SceneName unloadSceneName, LoadSceneMode loadMode)
    {
        string sceneNameToLoad = SceneNameToString(loadSceneName);
        string sceneNameToUnload = SceneNameToString(unloadSceneName);
        StartCoroutine(_WaitWhileLoadThenUnload(sceneNameToLoad, sceneNameToUnload, loadMode));
    }



    /// <summary>
    /// Coroutine that waits for the scene to finish loading.
    /// CONST MANAGERS MUST BE FULLY LOADED AS PREFAB HAVE SCRIPTS NOT AVALIABLE UNTILL THEN.
    /// </summary>
    private IEnumerator _WaitWhileLoadThenUnload(string _SceneName, string _unloadSceneName, LoadSceneMode loadMode)
    {
        // The unload starts first and is not awaited, so both operations run together.
        SceneManager.UnloadSceneAsync(_unloadSceneName);

        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(_SceneName, loadMode);
        // Stays true so the load can activate and isDone can become true, because with activation
        // held back the loop below would never end.
        asyncOp.allowSceneActivation = true;

        if (!_loadingScreen.activeSelf)
        {
            SetLoadingScreen(true);
            yield return new WaitForSecondsRealtime(3);
        }

        // The loading screen stays up after this returns, and _ReturnPlayerToOverworld hides it
        // once the player is placed.
        while (!asyncOp.isDone)
        {
            yield return null;
        }
      
        Debug.Log($"Scene: {_SceneName} has been LOADED");
    }

    public void ReturnPlayerToOverworld()
    {
        // The screen is shown first because ChangeLoadingScreen_CurrentPhaseInfo ignores text
        // updates while the screen is inactive.
        SetLoadingScreen(true);
        ChangeLoadingScreen_CurrentPhaseInfo("Unloading dungeon");
        StartCoroutine(_ReturnPlayerToOverworld());
    }


    /// <summary>
    /// 
    /// Returns player to the Overworld
    /// 
    /// needed for fast-travel/portal breaks
    /// 
    /// </summary>
    private IEnumerator _ReturnPlayerToOverworld()
    {
        Debug.Log("Returning Player to overworld...");

        string overworldSN = SceneNameToString(SceneName.TheOverworld);
        string unloadSN = SceneNameToString(SceneName.DungeonGenV2);

        // Yielding the nested coroutine pauses here until the overworld load has finished, which
        // is what lets the active-scene switch below find a loaded scene.
        ChangeLoadingScreen_CurrentPhaseInfo("Loading Overworld");
        //Load and unload the dungeon
        yield return StartCoroutine(_WaitWhileLoadThenUnload(overworldSN, unloadSN, LoadSceneMode.Additive));

        ChangeLoadingScreen_CurrentPhaseInfo("Setting active scene");
        //Set the overworld as the new acitve scene
        SceneManager.SetActiveScene(SceneNameToScene(SceneName.TheOverworld));

        // FindGameObjectWithTag returns the first active object with this tag among all loaded
        // scenes.
        ChangeLoadingScreen_CurrentPhaseInfo("Getting player spawn");
        //Find the Player spawn position on the primary scene
        GameObject playerSpawn = GameObject.FindGameObjectWithTag("PlayerSpawn");

        // Moves the player onto the spawn point, keeping the spawn's pitch and roll but fixing yaw
        // at 180 degrees, so a spawn rotated (0, 90, 0) gives (0, 180, 0).
        ChangeLoadingScreen_CurrentPhaseInfo("Spawning player");
        //Move the player
        _playerObj.transform.position = playerSpawn.transform.position;        

        //Fix the rotation, so its pointing the corrrect direction
        _playerObj.transform.rotation = Quaternion.Euler(playerSpawn.transform.rotation.eulerAngles.x, 180, playerSpawn.transform.rotation.eulerAngles.z); //Closest Rotation is not fully developed.

        // Waits one frame after moving the player before hiding the screen.
        yield return null;
        SetLoadingScreen(false);
    }

    /// <summary>
    /// Return a string var generated from an enum.
    /// Made so the string can be private, and variable.
    /// </summary>
    public string SceneNameToString(SceneName SceneName)
    {
        // Plain lookup that, unlike ReturnSceneName, leaves _currentSceneName untouched.
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                return this._ManagerMasterScene;
            case SceneName.DungeonGenV2:
                return this._DungeonGenV2Scene;
            case SceneName.TheOverworld:
                return this._TheOverworld;

            case SceneName.PlayerScene:
                return this._PlayerScene;

            case SceneName.MainMenu_UI:
                return this._MainMenuUI_Scene;

            default:
                Debug.LogError("Invalid SceneName Given To Scene Manager");
                return null;
        }
    }

    /// <summary>
    /// Return a Scene var generated from an enum.
    /// Made so the string can be private, and variable.
    /// </summary>
    public UnityEngine.SceneManagement.Scene SceneNameToScene(SceneName SceneName)
    {
        // GetSceneByName finds only scenes the SceneManager currently holds and otherwise returns
        // an invalid Scene, as the default branch does.
        switch (SceneName)
        {
            case SceneName.ManagerMaster:
                return SceneManager.GetSceneByName(_ManagerMasterScene);
            case SceneName.DungeonGenV2:
                return SceneManager.GetSceneByName(_DungeonGenV2Scene);
            case SceneName.TheOverworld:
                return SceneManager.GetSceneByName(_TheOverworld);

            case SceneName.PlayerScene:
                return SceneManager.GetSceneByName(_PlayerScene);

            case SceneName.MainMenu_UI:
                return SceneManager.GetSceneByName(_MainMenuUI_Scene);

            default:
                Debug.LogError("Invalid SceneName Given To Scene Manager");
                return new Scene(); //Invalid null scene.
        }
    }

    public bool IsSceneLoaded(string _SceneName)
    {
        // The name match ignores case, and a scene still loading is listed but reports isLoaded
        // false, so it counts as not loaded.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name.Equals(_SceneName, System.StringComparison.OrdinalIgnoreCase))
            {
                if (scene.isLoaded)
                {
                    return true;
                }
            }
        }
        return false;
    }


    void Update()
    {
        if (_playerObj == null)
        {
            GetPlayerObj();
        }
    }

    private void GetPlayerObj()
    {
        _playerObj = GameObject.FindGameObjectWithTag("Player");
    }
    // Using a "bool isOn" param, set the loading screen on or off.
    public void SetLoadingScreen(bool isOn)
    {
        // Finds the screen by tag when no reference is set yet.
        if (_loadingScreen == null)
        {
            _loadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
            if (_loadingScreen == null)
            {
                Debug.LogError("Could not locate LoadingScreen with Tag");
            }
        }

        if (isOn)
        {
            _loadingScreen.SetActive(true);
            // The phase label is also fetched here, so phase text can be set right after the
            // screen is shown.
            if (_loadingScreenPhase == null)
            {
                _loadingScreenPhase = this.gameObject.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>();
            }
            LoadingScreenActive = true;
        }
        else
        {
            _loadingScreen.SetActive(false);
            LoadingScreenActive = false;
        }

    }

    /// <param name="currentPhaseText"></param>
    public void ChangeLoadingScreen_CurrentPhaseInfo(string currentPhaseText)
    {        
        // Text updates need the screen active in the hierarchy and the label enabled; otherwise an
        // error is logged and the text stays unchanged.
        if (_loadingScreen == null || !_loadingScreen.activeInHierarchy)
        {
            Debug.LogError("Loading Screen Not Found");
            return;
        }

        if (_loadingScreenPhase == null || !_loadingScreenPhase.isActiveAndEnabled)
        {
            Debug.LogError("Loading Screen Phase Text Not Found");
            return;
        }

            
        // For example, "Loading Overworld" becomes "Current Phase: Loading Overworld".
        _loadingScreenPhase.text = "Current Phase: " + currentPhaseText;
    }
}
