/*
 * Builds a dungeon level at scene start as a chain of coroutines: a grid of maze cells, floor and
 * roof tiles, rectangular rooms carved into the grid, a depth-first maze through the remaining
 * cells, doors linking rooms to corridors, lights, themed room objects, exits on the outer edge,
 * mobs, and finally the player's position. Every phase reads and writes the shared _mazeGrid,
 * whose indices equal a cell's world position divided by _cellSize. Rooms must be placed before
 * the maze because they mark their cells visited, and doors come after it to open the walls
 * between rooms and corridors. Each phase updates the loading screen text and yields frames, and
 * per-phase timings go into a log printed at the end. The navigation mesh is built once mid-way,
 * rebuilt after everything is spawned, and an event then announces completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System;
using System.Text;
using UnityEngine.SceneManagement;
using Unity.AI.Navigation;
using Debug = UnityEngine.Debug;

public class MazeGenerator : MonoBehaviour
{
    #region fields
    /* Scene Manager Objects */
    private SceneManager_Scr _sceneLoader;
    /// <summary>
    /// Source of the debug flags copied in CheckDebugOptions; it is also read directly for cell and
    /// banner warnings later on.
    /// </summary>
    private EditorManager _debug_Settings;
    /// <summary>
    /// Looked up by name in Start and made the active scene; it is also passed when instantiating
    /// room collections and mob collections.
    /// </summary>
    private Scene _dungeonScene;
    private ItemDatabaseManager _itemDatabase;

    [Header("Maze Creation Prefabs")]
    //Prefab of maze cell to instantiate
    [SerializeField] private MazeCell[] _mazeCellPrefabs;
    //Maze floor prefabs
    [SerializeField] private GameObject[] _mazeFloorPrefabs;
    //Dungeon Door Prefabs
    [SerializeField] private GameObject[] _dungeonDoorPrefabs;
    //Mob collection prefab
    [SerializeField] private GameObject[] _dungeonMobCollectionsPrefabs;
    //Object prefab spawned once on every possible maze exit
    [SerializeField] private GameObject _dungeonExitPrefab;

    [Header("Maze Creation Settings")]
    //width of the maze
    [SerializeField] private int _mazeWidth;
    // depth of the maze
    [SerializeField] private int _mazeDepth;
    //cell size
    [SerializeField] private int _cellSize;
    //maze roof height
    [SerializeField] private float _mazeRoofHeight = 5.5f;

    //list that stores the cells on the edge of the maze
    private List<MazeCell> _mazeEdgeCells = new();

    [Header("Room Creation Settings")]
    [SerializeField] private int _maxRoomSize;
    /// <summary>
    /// One theme is drawn at random per room in GenerateRoomObjects; it supplies that room's
    /// collection prefabs and decides the texture index given to its banners.
    /// </summary>
    [SerializeField] private CollectionThemesData[] _collectionThemes;

    [Header("Room Settings")]
    //max room width to create
    [SerializeField] private int _maxRoomWidth = 10;
    //max room depth to create
    [SerializeField] private int _maxRoomDepth = 10;
    //min room width to create
    [SerializeField] private int _minRoomWidth = 3;
    //min room depth to create
    [SerializeField] private int _minRoomDepth = 3;
    /// <summary>
    /// Divisor for the room target in GenerateRooms: a 30 by 30 maze with factor 10 aims for 900 /
    /// 10 = 90 rooms, though the failure and attempt limits can stop placement earlier.
    /// </summary>
    [Tooltip("Number of rooms based on maze size.")]
    [SerializeField] private int _roomSizeFactor = 10;
    /// <summary>
    /// Counts consecutive failed placements only, because a successfully placed room resets the
    /// failure counter to zero.
    /// </summary>
    [Tooltip("Maximum number of failed room placement attempts.")]
    [SerializeField] private int _maxFailures = 100;
    /// <summary>
    /// Counts every placement try, successful or not, so this bounds the loop even when successes
    /// keep resetting the failure counter.
    /// </summary>
    [Tooltip("Maximum number of attempts for when maze is densly packed and failier count cant break loop")]
    [SerializeField] private int _maxRoomPlacementAttempts = 150;

    [Header("Dungeon Exit Settings")]
    //Number of 'Exits' to the dungeon the player can reach
    [SerializeField] private int _minExitCount = 5;
    /// <summary>
    /// A maximum of 2 or less is replaced in Start by a value derived from the number of perimeter
    /// cells.
    /// </summary>
    [SerializeField] private int _maxExitsCount = 10;
    /// <summary>
    /// Raised by PlaceExitDoor and the IncrimentExitCount methods and reset to zero in Start;
    /// CreateExits stops placing exits once it reaches _maxExitsCount.
    /// </summary>
    [SerializeField] private int _currentExitCount;
    /// <summary>
    /// Compared against Random.Range(1, 101), which returns 1 to 100, and the roll must be strictly
    /// below this value; with 20, the rolls 1 through 19 pass.
    /// </summary>
    [SerializeField, Range(0, 100)] private int _percentChanceOfExit = 20;

    [Header("Room Fog Setting")]
    //Speed at which the room fog colour changes
    [SerializeField] private float _fogChangeSpeed = 5f;


    /// <summary>
    /// _doorChance is the exclusive upper bound of Random.Range(0, _doorChance) and a cell is a
    /// candidate only when it rolls 0, so 1 makes every edge cell a candidate and 4 gives one in
    /// four. _doorCountMin is forced to at least 1 before doors are placed.
    /// </summary>
    [Header("Door Implimentation Settings")]
    //chance of spawning door
    [Tooltip("Chance  of door is 1/_doorChance.")]
    [SerializeField] private int _doorChance = 1;
    //Max Number of doors per room
    [SerializeField] private int _doorCountMax = 2;
    //Min number of doors per room
    private int _doorCountMin = 1;

    /// <summary>
    /// Both percentages are compared as Random.Range(0, 100) &lt; value, an integer from 0 to 99,
    /// so 50 passes for 50 of 100 rolls and 0 never passes.
    /// </summary>
    [Header("Room Object And Mob Spawn Settings")]
    //Percent of spawning a room object
    [SerializeField, Range(0, 100)] private int _objectSpawnChangePercent = 50;
    [SerializeField, Range(0, 100)] private int _monsterSpawnChangePercent = 20;

    //list that stores all the spawned enemies
    private List<GameObject> _maze_Mobs = new();

    /// <summary>
    /// Layers the NavMeshSurface added in Start gathers geometry from.
    /// </summary>
    [SerializeField] private LayerMask _navMeshLayers;
    private NavMeshSurface NavMesh;

    /// <summary>
    /// _player is overwritten by a tag lookup in SpawnPlayer. The safe radius is measured in cells:
    /// mobs within radius times _cellSize world units of the spawn point are destroyed, so 4 cells
    /// of size 4 give 16 units.
    /// </summary>
    [Header("Player Start Point Settings")]
    //Player game object
    [SerializeField] private GameObject _player;
    //player safe spawn zone
    [SerializeField] private int _player_SafeSpawn_Radius = 4;

    /* Objects to hold Maze Pieces in heiariarchy */
    private GameObject _mazeHolder;
    private GameObject _mazeFloorHolder;
    private GameObject _mazeRoofHolder;
    private GameObject _mazeDoorHolder;
    private GameObject _mazeRoomTriggerHolder;
    private GameObject _mazeRoomItemCollectionsHolder;
    private GameObject _MazeMonstersHolder;
    private GameObject _mazeExitHolder;

    /// <summary>
    /// _RoomsEdgesArray holds, per placed room, the non-corner perimeter cells that may become
    /// doors. _roomCellPositions holds, per room, the world position of every cell, filled in
    /// CreateRoomTrigger; both are appended once per room in the same step, so their indices refer
    /// to the same room.
    /// </summary>
    private List<List<MazeCell>> _RoomsEdgesArray = new();
    private List<List<Vector3>> _roomCellPositions = new();

    /// <summary>
    /// Indexed [x, z] in cell coordinates; the cell at [x, z] sits at world (x * _cellSize, 0, z *
    /// _cellSize), which is how other methods recover indices from transform positions.
    /// </summary>
    private MazeCell[,] _mazeGrid = null;

    /* Debugging Fields */

    [Header("Debug Options")]
    private StringBuilder _mazeGeneration_InfoLog = new(100);
    /// <summary>
    /// The first stopwatch measures the whole run; the second is restarted after each phase so each
    /// log line shows that phase's time alone.
    /// </summary>
    private Stopwatch _mazeGen_Stopwatch = new();
    private Stopwatch _mazeGen_Stopwatch_indervidualTimes = new();
    private bool _maze_Generation_Flags_DebugOn;
    private bool _roomItem_Pos_DebugOn;
    private bool _roomItem_SpawnChance_DebugOn;
    private bool _timeAsLocalTime;
    private bool _exitGeneration_DebugOn;
    [SerializeField] private bool _disableRoofCreation_DebugOn;

    /* For Maze preparation */
    private HashSet<Vector2Int> _occupiedCells = new();
    /// <summary>
    /// _occupiedCells records every room cell so later rooms can detect overlap.
    /// _cellsToRemoveFromEdgeCellList gathers exit cells during the foreach in CreateExits, since a
    /// List cannot be changed while it is being enumerated; they are removed after the loop.
    /// </summary>
    private List<MazeCell> _cellsToRemoveFromEdgeCellList = new();

    #region Loading Screen Fields
    /// <summary>
    /// Loading screen text per phase; UpdateLoadingScreen_Info falls back to "---" for any phase
    /// without an entry.
    /// </summary>
    private readonly Dictionary<CurrentDungeonGenerationPhase, string> _phaseMessages = new()
    {
        {CurrentDungeonGenerationPhase.None, "Beginning dungeon generation..."},
        {CurrentDungeonGenerationPhase.CellGeneration, "Generating cells"},
        {CurrentDungeonGenerationPhase.RoofAndFloorTiles, "Placing roof and floor tiles"},
        {CurrentDungeonGenerationPhase.GenerateRooms, "Generating rooms"},
        {CurrentDungeonGenerationPhase.CreateRoomTrigger, "Placing room trigger"},
        {CurrentDungeonGenerationPhase.GenerateMaze, "Generating maze"},
        {CurrentDungeonGenerationPhase.PlaceDoors, "Placing doors"},
        {CurrentDungeonGenerationPhase.SetUpLights, "Setting up lights"},
        {CurrentDungeonGenerationPhase.GenerateRoomItems, "Generating objects in rooms"},
        {CurrentDungeonGenerationPhase.SetUpBanners, "Setting up banners"},
        {CurrentDungeonGenerationPhase.GenerateMazeMobs, "Generating mobs"},
        {CurrentDungeonGenerationPhase.SetUpPlayerSpawn, "Setting player spawn"},
    };
    private enum CurrentDungeonGenerationPhase
    {
        None, CellGeneration, RoofAndFloorTiles,
        GenerateRooms, CreateRoomTrigger, GenerateMaze,
        PlaceDoors, SetUpLights, GenerateRoomItems,
        SetUpBanners, GenerateMazeMobs, SetUpPlayerSpawn,
    }
    /// <summary>
    /// Each phase sets this before calling UpdateLoadingScreen_Info, which reads it to choose the
    /// message.
    /// </summary>
    private CurrentDungeonGenerationPhase _currentDunGenPhase = CurrentDungeonGenerationPhase.None;
    #endregion

    #endregion

    #region properties
    /// <summary>
    /// Anything added through these counts toward the _maxExitsCount check in CreateExits and the
    /// minimum check in GenerateExits.
    /// </summary>
    public void IncrimentExitCount() { _currentExitCount++; }
    public void IncrimentExitCount(int num) { _currentExitCount += num; }
    #endregion

    #region events
    // Declare a delegate type
    public delegate void NavMeshSetupCompletedEventHandler();
    // Declare an event using the delegate
    public event NavMeshSetupCompletedEventHandler OnMazeNavMeshSetupCompleted;
    #endregion

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Must be assigned before CheckDebugOptions, which copies its flags into the local debug
        // fields.
        _debug_Settings = EditorManager.Instance;

        CheckDebugOptions();

        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.LogWarning("Maze Gen Start called");
        }

        _mazeGeneration_InfoLog.Append("Maze Generation Information:\n");
        _sceneLoader = SceneManager_Scr.Instance;
        _itemDatabase = ItemDatabaseManager.Instance;

        // Once the dungeon scene is active, GameObjects created with new, such as the holders
        // below, belong to it.
        _dungeonScene = _sceneLoader.SceneNameToScene(SceneName.DungeonGenV2);
        SceneManager.SetActiveScene(_dungeonScene);

        // A maximum that is not positive becomes 2 here, and the next check then recomputes any
        // maximum of 2 or less.
        if (_maxExitsCount <= 0)
        {
            Debug.LogError($"_maxMazeEdgeExits is {_maxExitsCount}, _maxMazeEdgeExits cannot be assigned a variable less than 1");
            _maxExitsCount = 2;
        }
        if (_maxExitsCount <= 2)
        {
            Debug.LogWarning("_maxMazeEdgeExits will be recalculated based on maze height and width.");
            // 2 * depth + 2 * (width - 2) is the number of perimeter cells; a 10 by 10 maze has
            // 36, and 36 / 7.89 truncates to 4 exits.
            int recalculated_Num = (int)((2 * _mazeDepth + (_mazeWidth - 2) * 2) / 7.89f);
            Debug.Log($"New Max Doors: {recalculated_Num}");
            _maxExitsCount = recalculated_Num;
        }
        // A minimum that is not positive, or that is not below the maximum, is reset to 1.
        if (_minExitCount <= 0)
        {
            Debug.LogError($"_minExitCount is {_minExitCount}, _minExitCount cannot be assigned a variable less than 1!\n_minExitCount set to 1");
            _minExitCount = 1;
        }
        else if (_minExitCount >= _maxExitsCount)
        {
            Debug.LogError($"_minExitCount is {_minExitCount}, _minExitCount cannot be assigned a variable greater or equal to _maxMazeEdgeExits\n_minExitCount set to 1");
            _minExitCount = 1;
        }
        // Resets any value set in the inspector so counting starts from zero.
        _currentExitCount = 0;
        _mazeEdgeCells.Clear();

        RenderSettings.fog = true;

        _mazeHolder = new("_mazeHolder");
        _mazeFloorHolder = new("_mazeFloorHolder");
        _mazeRoofHolder = new("_mazeRoof_Holder");
        _mazeDoorHolder = new("_mazeDoor_Holder");
        _mazeRoomTriggerHolder = new("_mazeRoomTrigger_Holder");
        _mazeRoomItemCollectionsHolder = new("_mazeRoomItemCollections_Holder");
        _MazeMonstersHolder = new("_MazeMonsters_Holder");
        _mazeExitHolder = new("_mazeExit_Holder");

        // The surface lives on the floor holder and is built twice: once after lights are set up
        // and again in BuildNavMesh after everything is spawned.
        NavMesh = _mazeFloorHolder.AddComponent<NavMeshSurface>();
        NavMesh.layerMask = _navMeshLayers;

        // Allocated at the configured size; SetUpCells fills every slot before any later phase
        // reads it.
        _mazeGrid = new MazeCell[_mazeWidth, _mazeDepth];

        yield return null;

        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("Maze Generation Started...");
        }
        _mazeGeneration_InfoLog.Append($"Maze Generation started at {GetCurrentTime()}.\n\n");
        _mazeGen_Stopwatch.Start();
        _mazeGen_Stopwatch_indervidualTimes.Start();

        yield return StartCoroutine(SetUpCells());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- maze Cells Generated -"); }
        _mazeGeneration_InfoLog.Append($"MazeCell set-up took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(SetRoofAndFloor());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Roof and Floor tiles placed -"); }
        _mazeGeneration_InfoLog.Append($"Roof and Floor tile generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(GenerateRooms());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Room shaped placed -"); }
        _mazeGeneration_InfoLog.Append($"Room placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // GenerateMaze recurses and never sets a phase or updates the loading screen itself, so
        // both happen here once.
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateMaze;
        yield return StartCoroutine(UpdateLoadingScreen_Info());
        // Starts the depth-first walk from the first cell, in array enumeration order ([0,0],
        // [0,1], ...), that no room has already marked visited.
        yield return StartCoroutine(GenerateMaze(null, _mazeGrid.Cast<MazeCell>().First(cell => !cell.IsVisited)));
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Maze Created -"); }
        _mazeGeneration_InfoLog.Append($"Maze generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // Room cells were marked visited, so the maze walk never opens a wall into a room; the
        // doors placed here are what join each room to the corridors.
        yield return StartCoroutine(StartDoorGeneration());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Doors Placed -"); }
        _mazeGeneration_InfoLog.Append($"Door placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(SetUpMazeLights());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Lights placed -"); }
        _mazeGeneration_InfoLog.Append($"Lights placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // First build, made before room objects, exits and mobs exist.
        NavMesh.BuildNavMesh();


        yield return StartCoroutine(GenerateRoomObjects());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Room objects generated -"); }
        _mazeGeneration_InfoLog.Append($"Room object collection generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();


        yield return StartCoroutine(GenerateExits());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Exits Checked & Placed -"); }
        _mazeGeneration_InfoLog.Append($"Exit placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(GenerateMobs());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Maze mobs placed -"); }
        _mazeGeneration_InfoLog.Append($"Mob placement took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        yield return StartCoroutine(SpawnPlayer());
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- Player moved to start position -"); }
        _mazeGeneration_InfoLog.Append($"Spawning player happened at {GetCurrentTime()},\n and took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}.\n\n");
        _mazeGen_Stopwatch_indervidualTimes.Restart();

        // Final rebuild after every object is placed; the completion event is raised inside
        // BuildNavMesh.
        yield return StartCoroutine(BuildNavMesh());

        RenderSettings.fog = true;
        _mazeGeneration_InfoLog.Append($"NavMesh generation took {_mazeGen_Stopwatch_indervidualTimes.Elapsed.TotalSeconds:F2}\n\n");

        _mazeGeneration_InfoLog.Append($"Maze Generation Took {_mazeGen_Stopwatch.Elapsed.TotalSeconds:F2},\n Generation Finished at {GetCurrentTime()}.");

        _mazeGen_Stopwatch.Stop();
        _mazeGen_Stopwatch_indervidualTimes.Stop();
        if (_maze_Generation_Flags_DebugOn) { Debug.Log("- NavMesh built -"); }

        Debug.Log(_mazeGeneration_InfoLog);
        // The loading screen is hidden only after the frame holding the last generation step has
        // finished.
        yield return new WaitForEndOfFrame();
        _sceneLoader.SetLoadingScreen(false);
    }
    #region Set up maze
    /// <summary>
    /// Only sets up the logical cells used in the creation of the maze 
    /// </summary>
    private IEnumerator SetUpCells()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.CellGeneration;
        yield return StartCoroutine(UpdateLoadingScreen_Info());
        for (int x = 0; x < _mazeWidth; x++)
        {
            float xPos = x * _cellSize;

            for (int z = 0; z < _mazeDepth; z++)
            {
                // Each cell takes a random prefab; positions step by _cellSize, so index (x, z)
                // maps to world (x * _cellSize, 0, z * _cellSize).
                MazeCell ObjectCurrentlyToBeSpawned = _mazeCellPrefabs[UnityEngine.Random.Range(0, _mazeCellPrefabs.Length)];
                Vector3 newCellPos = new(xPos, 0, z * _cellSize);

                MazeCell newMazeCell = Instantiate(ObjectCurrentlyToBeSpawned, newCellPos, ObjectCurrentlyToBeSpawned.transform.rotation);
                newMazeCell.SetCellType(CellType.Maze);

                newMazeCell.transform.SetParent(_mazeHolder.transform, true);
                _mazeGrid[x, z] = newMazeCell;

                // Only perimeter cells are registered as edges and given exit directions.
                if (x == 0 || x == _mazeWidth - 1 || z == 0 || z == _mazeDepth - 1)
                {
                    yield return StartCoroutine(SetupCellsEdges(newMazeCell, x, z));
                }

                // Yields when z is a multiple of 10 and again after each column, spreading
                // instantiation across frames; a maze 20 deep yields at z = 0 and z = 10, then
                // once more after the column ends.
                if (z % 10 == 0)
                {
                    yield return null;
                }
            }
            yield return null;
        }
        yield return null;
    }
    /// <summary>
    /// Checks for Cells on the edge of the maze, and sets their type and exit direction
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="x"></param>
    /// <param name="z"></param>
    private IEnumerator SetupCellsEdges(MazeCell cell, int x, int z)
    {
        // Low z is tagged Top and high z Bottom; a corner gets two directions, so [0, 0] receives
        // both Left and Top.
        if (x == 0 || x == _mazeWidth - 1 || z == 0 || z == _mazeDepth - 1)
        {
            SetCellAsEdge(cell);

            _mazeEdgeCells.Add(cell);
        }


        if (x == 0)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Left);
        }
        if (x == _mazeWidth - 1)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Right);
        }
        if (z == 0)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Top);
        }
        if (z == _mazeDepth - 1)
        {
            cell.AddToMazeExitDirections(MazeExitDirection.Bottom);
        }
        yield return null;
    }
    /// <summary>
    /// helper function to increase code readablity in SetUpCells function, Sets the cell as an edge of the maze.
    /// </summary>
    /// <param name="cell"></param>
    private void SetCellAsEdge(MazeCell cell)
    {
        cell.SetCellType(CellType.MazeEdge);
    }
    /// <summary>
    /// Function that sets the floor and roof tiles over all cells plus a 1 cell boarder arround the maze
    /// </summary>
    private IEnumerator SetRoofAndFloor()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.RoofAndFloorTiles;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        // Runs from -1 to the size inclusive, adding a one-tile border around the grid: a 10 by 10
        // maze gets 12 * 12 = 144 floor tiles.
        for (int x = -1; x <= _mazeWidth; x++)
        {
            float xPos = x * _cellSize;

            for (int z = -1; z <= _mazeDepth; z++)
            {
                Vector3 floorPos = new(xPos, 0, z * _cellSize);
                Vector3 roofPos = new(floorPos.x, _mazeRoofHeight, floorPos.z);

                GameObject SelectedFloorTile = _mazeFloorPrefabs[UnityEngine.Random.Range(0, _mazeFloorPrefabs.Length)];

                // Both tiles are lowered by half a unit, and the roof reuses the prefab chosen for
                // the floor at the same position.
                GameObject FloorTile = Instantiate(SelectedFloorTile, floorPos + (Vector3.down / 2), Quaternion.identity);
                FloorTile.transform.SetParent(_mazeFloorHolder.transform, true);

                if (!_disableRoofCreation_DebugOn)
                {
                    GameObject RoofTile = Instantiate(SelectedFloorTile, roofPos + (Vector3.down / 2), Quaternion.identity);
                    RoofTile.transform.SetParent(_mazeRoofHolder.transform, true);
                    // The roof copy loses its collider, so only the floor tile at each position
                    // keeps one.
                    Destroy(RoofTile.GetComponent<Collider>());
                }
                


                if (z % 10 == 0)
                {
                    yield return null;
                }
            }

            yield return null;
        }
        yield return null;
    }
    #endregion
    #region Generate Maze
    /// <summary>
    /// Function to create the maze
    /// </summary>
    /// <param name="previousCell"></param>
    /// <param name="currentCell"></param>
    private IEnumerator GenerateMaze(MazeCell previousCell, MazeCell currentCell)
    {
        // visit the current cell
        currentCell.Visit();

        //if there is a previous cell, clear the respictive walls
        if (previousCell != null)
        {
            ClearWalls(previousCell, currentCell);
        }


        MazeCell next;

        // Recursive backtracking: after each child walk returns, the neighbours are queried again
        // because the child may have visited them; once none remain, control returns to the
        // caller's loop. Each step waits a frame before descending.
        while ((next = GetNextUnvisitedCell(currentCell)) != null)
        {
            yield return null;
            yield return StartCoroutine(GenerateMaze(currentCell, next));
        }

        yield return null;
    }

    /// <summary>
    /// function that will check tile positions arround the current tile, return a random unvisited cell
    /// </summary>
    /// <param name="currentCell"></param>
    /// <returns></returns>
    private MazeCell GetNextUnvisitedCell(MazeCell currentCell)
    {
        List<MazeCell> unvisitedCells = new();
        // Grid indices come from world position; with _cellSize 4, a cell at x = 12 gives index 3.
        int xCellCoordinate = (int)currentCell.transform.position.x / _cellSize;
        int zCellCoordinate = (int)currentCell.transform.position.z / _cellSize;

        if (xCellCoordinate + 1 < _mazeWidth && !_mazeGrid[xCellCoordinate + 1, zCellCoordinate].IsVisited)
        {
            unvisitedCells.Add(_mazeGrid[xCellCoordinate + 1, zCellCoordinate]);
        }
        if (xCellCoordinate - 1 >= 0 && !_mazeGrid[xCellCoordinate - 1, zCellCoordinate].IsVisited)
        {
            unvisitedCells.Add(_mazeGrid[xCellCoordinate - 1, zCellCoordinate]);
        }
        if (zCellCoordinate + 1 < _mazeDepth && !_mazeGrid[xCellCoordinate, zCellCoordinate + 1].IsVisited)
        {
            unvisitedCells.Add(_mazeGrid[xCellCoordinate, zCellCoordinate + 1]);
        }
        if (zCellCoordinate - 1 >= 0 && !_mazeGrid[xCellCoordinate, zCellCoordinate - 1].IsVisited)
        {
            unvisitedCells.Add(_mazeGrid[xCellCoordinate, zCellCoordinate - 1]);
        }

        // Room cells are already visited, so they are never offered as the next step.
        if (unvisitedCells.Count > 0)
        {
            return unvisitedCells[UnityEngine.Random.Range(0, unvisitedCells.Count)];
        }
        return null;
    }

    /// <summary>
    /// Function to 'clear' the respective walls of the previous and current given cells, to make path between them
    /// </summary>
    /// <param name="previousCell"></param>
    /// <param name="currentCell"></param>
    private void ClearWalls(MazeCell previousCell, MazeCell currentCell)
    {
        //Right Wall...
        if (previousCell.transform.position.x < currentCell.transform.position.x)
        {
            // The two cells are grid neighbours, so exactly one axis differs; the right wall faces
            // +x and the front wall faces +z, the same sides doors and exits open.
            previousCell.ClearRightWall();
            currentCell.ClearLeftWall();
            return;
        }
        //Left Wall...
        if (previousCell.transform.position.x > currentCell.transform.position.x)
        {
            previousCell.ClearLeftWall();
            currentCell.ClearRightWall();
            return;
        }
        //Back Wall...
        if (previousCell.transform.position.z < currentCell.transform.position.z)
        {
            previousCell.ClearFrontWall();
            currentCell.ClearBackWall();
            return;
        }
        //Front Wall...
        if (previousCell.transform.position.z > currentCell.transform.position.z)
        {
            previousCell.ClearBackWall();
            currentCell.ClearFrontWall();
            return;
        }
    }
    #endregion
    #region Create Rooms
    /// <summary>
    /// Function that will run until either the target number of rooms is placed or the failure/attempt limits are reached
    /// </summary>
    private IEnumerator GenerateRooms()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateRooms;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        // Total cell count divided by the size factor gives the number of rooms to aim for.
        int targetMazeSize = _mazeWidth * _mazeDepth;
        int targetRoomCount = targetMazeSize / _roomSizeFactor;

        int failureCount = 0;
        int attemptCount = 0;

        int roomsPlaced = 0;

        // Stops on reaching the target, after _maxFailures consecutive misses, or after
        // _maxRoomPlacementAttempts tries of any outcome.
        while ((roomsPlaced < targetRoomCount) && ((failureCount < _maxFailures) && (attemptCount < _maxRoomPlacementAttempts)))
        {
            int startX = UnityEngine.Random.Range(0, _mazeWidth);
            int startZ = UnityEngine.Random.Range(0, _mazeDepth);
            // Integer Random.Range excludes its maximum, hence the + 1: sizes run from the minimum
            // to the maximum inclusive.
            int roomWidth = UnityEngine.Random.Range(_minRoomWidth, _maxRoomWidth + 1);
            int roomDepth = UnityEngine.Random.Range(_minRoomDepth, _maxRoomDepth + 1);

            // A room that would spill past the far edge is shifted back to end on it; with width
            // 20, start 18 and room width 5, the start becomes 15.
            if (startX + roomWidth > _mazeWidth)
            {
                startX = _mazeWidth - roomWidth;
            }
            if (startZ + roomDepth > _mazeDepth)
            {
                startZ = _mazeDepth - roomDepth;
            }

            // Check if the room overlaps with existing cells
            List<MazeCell> roomEdges = new();
            bool roomPlacementSuccsessful = true;


            // The check covers a one-cell ring around the room (from -1 to size inclusive), so a
            // new room can neither overlap nor touch an existing one; ring cells outside the grid
            // are ignored.
            for (int x = -1; x <= roomWidth; x++)
            {
                for (int z = -1; z <= roomDepth; z++)
                {
                    int cellX = startX + x;
                    int cellZ = startZ + z;

                    if (cellX >= 0 && cellZ >= 0 && cellX < _mazeWidth && cellZ < _mazeDepth)
                    {
                        Vector2Int cellPosition = new(cellX, cellZ);
                        if (_mazeGrid[cellX, cellZ] == null || _occupiedCells.Contains(cellPosition))
                        {
                            roomPlacementSuccsessful = false;
                            break;
                        }
                    }
                }
                if (!roomPlacementSuccsessful)
                {
                    break;
                }
            }

            if (!roomPlacementSuccsessful)
            {
                failureCount++;
                attemptCount++;//attempts to find space made
                yield return null;
            }
            else
            {
                // Carving: every room cell is marked visited and recorded as occupied. Corner
                // cells keep their two outward walls, side cells keep one outward wall and become
                // door candidates tagged with the side they face, and interior cells lose all four
                // walls.
                for (int x = 0; x < roomWidth; x++)
                {
                    for (int z = 0; z < roomDepth; z++)
                    {
                        int cellX = startX + x;
                        int cellZ = startZ + z;

                        MazeCell cell = _mazeGrid[cellX, cellZ];
                        cell.Visit();
                        cell.SetCellType(CellType.Room);
                        _occupiedCells.Add(new Vector2Int(cellX, cellZ));

                        // The corner at low x and low z keeps its back and left walls, the two
                        // facing outside the room; the other three corners follow the same
                        // pattern.
                        if (x == 0 && z == 0)
                        {
                            cell.ClearFrontWall();
                            cell.ClearRightWall();
                            continue;
                        }
                        if (x == 0 && z == roomDepth - 1)
                        {
                            cell.ClearRightWall();
                            cell.ClearBackWall();
                            continue;
                        }
                        if (x == roomWidth - 1 && z == roomDepth - 1)
                        {
                            cell.ClearBackWall();
                            cell.ClearLeftWall();
                            continue;
                        }
                        if (x == roomWidth - 1 && z == 0)
                        {
                            cell.ClearFrontWall();
                            cell.ClearLeftWall();
                            continue;
                        }
                        // Side cells lying on the grid's outer boundary are not made door
                        // candidates, so CreateDoor's neighbour lookup stays inside the array.
                        if (z == roomDepth - 1)
                        {
                            cell.ClearBackWall();
                            cell.ClearLeftWall();
                            cell.ClearRightWall();
                            if (cellZ != _mazeDepth - 1)
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.top);
                            }
                            continue;
                        }
                        if (x == roomWidth - 1)
                        {
                            cell.ClearLeftWall();
                            cell.ClearFrontWall();
                            cell.ClearBackWall();
                            if (cellX != _mazeWidth - 1)
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.right);
                            }
                            continue;
                        }
                        if (z == 0)
                        {
                            cell.ClearFrontWall();
                            cell.ClearLeftWall();
                            cell.ClearRightWall();
                            if (cellZ != 0)
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.bottom);
                            }
                            continue;
                        }
                        if (x == 0)
                        {
                            cell.ClearRightWall();
                            cell.ClearFrontWall();
                            cell.ClearBackWall();
                            if (cellX != 0)
                            {
                                roomEdges.Add(cell);
                                cell.SetCellRoomEdge(CellRoomEdge.left);
                            }
                            continue;
                        }

                        cell.ClearAllWalls();
                        cell.SetCellType(CellType.RoomEmptyCell);
                    }
                    // Yields after every other column of the room.
                    if (x % 2 == 0)
                    {
                        yield return null;
                    }
                }

                // do a room trigger here
                yield return StartCoroutine(CreateRoomTrigger(startX, startZ, roomWidth, roomDepth));

                // Appended after CreateRoomTrigger has added this room's positions. The failure
                // count resets on success, but the attempt count still rises.
                _RoomsEdgesArray.Add(roomEdges);
                roomsPlaced++;
                failureCount = 0;
                attemptCount++;
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Function to create a room trigger arround room cells for use in lighting up detection
    /// </summary>
    /// <param name="startX"></param>
    /// <param name="startZ"></param>
    /// <param name="roomWidth"></param>
    /// <param name="roomDepth"></param>
    private IEnumerator CreateRoomTrigger(int startX, int startZ, int roomWidth, int roomDepth)
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.CreateRoomTrigger;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        // Create a new game object to hold the room trigger
        int middleOffset = _cellSize / 2;
        GameObject roomTrigger = new($"RoomTrigger_{startX * _cellSize}_{startZ * _cellSize}");

        // Set the position and scale of the room trigger
        float xPos = startX * _cellSize + (roomWidth * _cellSize / 2) - middleOffset;
        float zPos = startZ * _cellSize + (roomDepth * _cellSize / 2) - middleOffset;
        roomTrigger.transform.position = new Vector3(xPos, 1, zPos);
        BoxCollider collider = roomTrigger.AddComponent<BoxCollider>();
        // One unit tall at height 1, covering the whole room footprint.
        collider.size = new Vector3(_cellSize * roomWidth, 1, _cellSize * roomDepth);
        collider.isTrigger = true;

        // Set the parent of the room trigger to the _mazeRoomTriggerHolder
        roomTrigger.transform.SetParent(_mazeRoomTriggerHolder.transform, true);

        // Add the OnRoomEntered script to the room trigger and initialize its variables
        OnRoomEntered onRoomEnteredScript = roomTrigger.AddComponent<OnRoomEntered>();
        // The room start is passed in cell coordinates, not world units, along with the maze size
        // and fog speed.
        onRoomEnteredScript.SetRoomDimensions(new Vector3(startX, 0, startZ), roomWidth, roomDepth, _cellSize, _mazeWidth, _mazeDepth, _fogChangeSpeed);

        List<Vector3> RoomCellPositions = new();
        // Records each cell's world position and yields once per cell plus once per column, so a
        // 10 by 10 room takes about 110 frames.
        for (int x = 0; x < roomWidth; x++)
        {
            for (int z = 0; z < roomDepth; z++)
            {
                if (_roomItem_Pos_DebugOn)
                {
                    GameObject debug_RoomCellPosCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    debug_RoomCellPosCube.GetComponent<Renderer>().material.color = Color.red;
                    debug_RoomCellPosCube.transform.position = new(startX * _cellSize + x * _cellSize, 0, startZ * _cellSize + z * _cellSize);
                }

                RoomCellPositions.Add(new(startX * _cellSize + x * _cellSize, 0, startZ * _cellSize + z * _cellSize));
                yield return null;
            }
            yield return null;
        }
        _roomCellPositions.Add(RoomCellPositions);

        yield return null;
    }
    #endregion
    #region door placement
    /// <summary>
    /// Starts generation of doors and places within rooms by call GenerateDoors(List of MazeCells)
    /// </summary>
    private IEnumerator StartDoorGeneration()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.PlaceDoors;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (_doorCountMin < 1)
        {
            _doorCountMin = 1;
        }

        // Rooms are processed one at a time, in the order they were placed.
        foreach (List<MazeCell> roomEdges in _RoomsEdgesArray)
        {
            yield return StartCoroutine(GenerateDoors(roomEdges));
        }

        yield return null;
    }
    /// <summary>
    /// Function to generate doors in the room, flags cell as a door, and calls CreateDoor(MazeCell DoorCell)
    /// </summary>
    /// <param name="cellArray"></param>
    private IEnumerator GenerateDoors(List<MazeCell> cellArray)
    {
        int doorCellCount = 0;
        List<MazeCell> doorCells = new();
        List<MazeCell> validDoorCells = new();

        // First pass: a candidate must pass the 1 in _doorChance roll and must not sit
        // orthogonally beside a candidate already accepted.
        foreach (MazeCell cell in cellArray)
        {
            if (doorCellCount >= _doorCountMax)
            {
                yield break;
            }

            if (UnityEngine.Random.Range(0, _doorChance) == 0)
            {
                if (CanPlaceDoor(cell, validDoorCells))
                {
                    validDoorCells.Add(cell);
                }
            }

            yield return null;
        }
        // Randomize the valid door cells
        validDoorCells = validDoorCells.OrderBy(x => UnityEngine.Random.Range(0, validDoorCells.Count)).ToList();

        // Place doors in the valid cells
        foreach (MazeCell cell in validDoorCells)
        {
            if (doorCellCount >= _doorCountMax)
            {
                break;
            }

            cell.SetCellType(CellType.Door);
            CreateDoor(cell);
            doorCells.Add(cell);
            doorCellCount++;
            yield return null;
        }

        // If the minimum number of doors is not reached, place additional valid doors
        if (doorCellCount < _doorCountMin && cellArray.Count > 0)
        {
            while (doorCellCount < _doorCountMin)
            {
                MazeCell cell = cellArray[UnityEngine.Random.Range(0, cellArray.Count)];
                if (!doorCells.Contains(cell)) //prevents same cell being used multiple times
                {
                    if (CanPlaceDoor(cell, doorCells))
                    {
                        cell.SetCellType(CellType.Door);
                        doorCells.Add(cell);
                        CreateDoor(cell);
                        doorCellCount++;
                    }
                }

                if (doorCells.Count >= cellArray.Count)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// function to check and stop doors being placed directly next to eachother, instead 1 cell away from eachother
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="doorCells"></param>
    /// <returns></returns>
    private bool CanPlaceDoor(MazeCell cell, List<MazeCell> doorCells)
    {
        int xDoorCoordinate = (int)cell.transform.position.x / _cellSize;
        int zDoorCoordinate = (int)cell.transform.position.z / _cellSize;
        foreach (MazeCell doorCell in doorCells)
        {
            int xDiff = Mathf.Abs((int)doorCell.transform.position.x / _cellSize - xDoorCoordinate);
            int zDiff = Mathf.Abs((int)doorCell.transform.position.z / _cellSize - zDoorCoordinate);
            // Only orthogonal neighbours are rejected; with a door at (3, 5), (4, 5) fails but the
            // diagonal (4, 6) passes.
            if ((xDiff == 1 && zDiff == 0) || (xDiff == 0 && zDiff == 1))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Function that actually builds doors into the dungeon
    /// </summary>
    /// <param name="DoorCell"></param>
    private void CreateDoor(MazeCell DoorCell)
    {
        int xDoorCoordinate = (int)(DoorCell.transform.position.x / _cellSize);
        int zDoorCoordinate = (int)(DoorCell.transform.position.z / _cellSize);

        Vector3 doorRot = Vector3.zero;

        // Opens the wall on the door cell and the facing wall of its neighbour outside the room,
        // using the side recorded in GenerateRooms; the left case keeps rotation zero.
        switch (DoorCell.DoorDirection)
        {
            case CellRoomEdge.top:
                doorRot = new Vector3(0, 90, 0);
                DoorCell.ClearFrontWall();
                _mazeGrid[xDoorCoordinate, zDoorCoordinate + 1].ClearBackWall();
                break;
            case CellRoomEdge.bottom:
                doorRot = new Vector3(0, 270, 0);
                DoorCell.ClearBackWall();
                _mazeGrid[xDoorCoordinate, zDoorCoordinate - 1].ClearFrontWall();
                break;
            case CellRoomEdge.left:
                DoorCell.ClearLeftWall();
                _mazeGrid[xDoorCoordinate - 1, zDoorCoordinate].ClearRightWall();
                break;
            case CellRoomEdge.right:
                doorRot = new Vector3(0, 180, 0);
                DoorCell.ClearRightWall();
                _mazeGrid[xDoorCoordinate + 1, zDoorCoordinate].ClearLeftWall();
                break;
            default:
                Debug.LogWarning($"Cell with no CellRoomEdge assigned was passed as argument in CreateDoor(MazeCell DoorCell)\nCell Name: {DoorCell.name}\nCell Possition: {DoorCell.transform.position.x}, {DoorCell.transform.position.z}");
                break;
        }


        // A random door prefab is placed at the door cell's position with the rotation chosen
        // above.
        GameObject doorPrefabToUse = _dungeonDoorPrefabs[UnityEngine.Random.Range(0, _dungeonDoorPrefabs.Length)];
        GameObject newDoor = Instantiate(doorPrefabToUse, DoorCell.transform.position, Quaternion.Euler(doorRot));
        newDoor.transform.SetParent(_mazeDoorHolder.transform, true);


    }
    #endregion
    #region Room contents placement
    /// <summary>
    /// Funtion to create collections of item obaects in the cells of a room
    /// </summary>
    private IEnumerator GenerateRoomObjects()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateRoomItems;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        // A zero chance ends the phase before any room is visited, so banners are not set either.
        if (_objectSpawnChangePercent == 0)
        {
            Debug.LogError("Spawn Chance Is 0,\nEnding Item Spawning...");
            yield break;
        }

        foreach (List<Vector3> room in _roomCellPositions)
        {
            if (_objectSpawnChangePercent > 0 && _objectSpawnChangePercent <= 100)
            {
                // One theme per room, shared by all of its collections and banners.
                CollectionThemesData thisRooms_Theme = _collectionThemes[UnityEngine.Random.Range(0, _collectionThemes.Length)];

                foreach (Vector3 cellPosition in room)
                {
                    // Converts the stored world position back to grid indices.
                    int gridX = (int)cellPosition.x / _cellSize;
                    int gridZ = (int)cellPosition.z / _cellSize;

                    MazeCell cell = _mazeGrid[gridX, gridZ];

                    if (cell != null)
                    {
                        // Banners are themed before the door and spawn checks, so a banner cell is
                        // set even where no collection spawns.
                        if (cell.IsBannerCell())
                        {
                            yield return StartCoroutine(SetBanners(cell, thisRooms_Theme));
                        }

                    }
                    else
                    {
                        if (_debug_Settings.Maze_CellGen_DebugOn)
                        {
                            Debug.LogWarning($"{cell} is null");
                        }
                        continue;
                    }

                    // Door cells never receive object collections.
                    if (IsCellTypeDoor(gridX, gridZ))
                    {
                        continue;
                    }

                    if (UnityEngine.Random.Range(0, 100) < _objectSpawnChangePercent)
                    {
                        if (_roomItem_SpawnChance_DebugOn)
                        {
                            Debug.Log($"Item created at {cellPosition}");
                            GameObject debug_ObjectPosCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            debug_ObjectPosCube.GetComponent<Renderer>().material.color = Color.red;
                            debug_ObjectPosCube.transform.position = cellPosition + Vector3.up;
                        }

                        // Create an empty GameObject as a parent for all objects in the set
                        GameObject objectSetParent = new($"ObjectSet_{cellPosition}");
                        objectSetParent.transform.position = cellPosition;

                        GameObject ThemeObjectsInstance = (GameObject)Instantiate(thisRooms_Theme.GetRandomThemedCollection(), _dungeonScene);

                        ThemeObjectsInstance.transform.position = cellPosition;
                        ThemeObjectsInstance.transform.SetParent(objectSetParent.transform, true);

                        objectSetParent.transform.SetParent(_mazeRoomItemCollectionsHolder.transform, true);
                    }
                    yield return null;
                }
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// function to check cell is in the right form to have banners assigned to it, sets the banner texture in the respective ItemClass script
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="roomTheme"></param>
    private IEnumerator SetBanners(MazeCell cell, CollectionThemesData roomTheme)
    {
        // Each banner cell switches the loading message to the banner phase and yields a frame.
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpBanners;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (cell == null || roomTheme == null)
        {
            Debug.LogError("Cell has no theme or no cell");
            yield break;
        }

        List<GameObject> banners = cell.GetCellsBanners();
        RoomThemeName roomThemeType = roomTheme.GetThemeName();

        // The theme selects a texture index passed to each banner's ItemClass; destroyed banners
        // are skipped, and an unassigned or unknown theme only logs an error.
        switch (roomThemeType)
        {
            case RoomThemeName.PRISON:

                foreach (GameObject item in banners)
                {
                    if (item == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn)
                        {
                            Debug.LogWarning($"A banner has been destroyed and is being skipped.");
                        }
                        continue;
                    }
                    item.TryGetComponent(out ItemClass item_Script);
                    if (item_Script != null)
                    {
                        item_Script.SetTexture(0);
                    }
                }
                break;

            case RoomThemeName.STORAGE_ROOM:

                foreach (GameObject item in banners)
                {
                    if (item == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn)
                        {
                            Debug.LogWarning($"A banner has been destroyed and is being skipped.");
                        }
                        continue;
                    }
                    item.TryGetComponent(out ItemClass item_Script);
                    if (item_Script != null)
                    {
                        item_Script.SetTexture(2);
                    }
                }
                break;

            case RoomThemeName.SORCERERS_STUDY:

                foreach (GameObject item in banners)
                {
                    if (item == null)
                    {
                        if (_debug_Settings.BannerGen_DebugOn)
                        {
                            Debug.LogWarning($"A banner has been destroyed and is being skipped.");
                        }
                        continue;
                    }
                    item.TryGetComponent(out ItemClass item_Script);
                    if (item_Script != null)
                    {
                        item_Script.SetTexture(1);
                    }
                }
                break;

            case RoomThemeName.UNASSIGNED:

                Debug.LogError("Room Theme Unassigned");
                break;

            default:

                Debug.LogError("Invalid RoomThemeName given to the '.SetBanner()' method in MazeGenerator");
                break;
        }
        yield return null;
    }


    /// <summary>
    /// Returns true if any of the four orthogonal neighbours is a door; bounds checks skip
    /// neighbours outside the grid, and ?. makes a null cell compare unequal.
    /// </summary>
    private bool AdjacentCellIsDoor(int x, int z)
    {
        int gridWidth = _mazeGrid.GetLength(0);
        int gridDepth = _mazeGrid.GetLength(1);

        if (x + 1 < gridWidth)
        {
            if (_mazeGrid[x + 1, z]?.ThisCellType == CellType.Door)
            {
                return true;
            }
        }
        if (x - 1 >= 0)
        {
            if (_mazeGrid[x - 1, z]?.ThisCellType == CellType.Door)
            {
                return true;
            }
        }
        if (z + 1 < gridDepth)
        {
            if (_mazeGrid[x, z + 1]?.ThisCellType == CellType.Door)
            {
                return true;
            }
        }
        if (z - 1 >= 0)
        {
            if (_mazeGrid[x, z - 1]?.ThisCellType == CellType.Door)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A null cell makes ?. yield null, which is not equal to Door, so the result is false.
    /// </summary>
    private bool IsCellTypeDoor(int x, int z)
    {
        return _mazeGrid[x, z]?.ThisCellType == CellType.Door;
    }
    #endregion
    #region Exit Generation
    /// <summary>
    /// Function to create designated exit point/points for the dungeon
    /// </summary>
    private IEnumerator GenerateExits()
    {
        // Random exits are placed first; the minimum is topped up afterwards.
        yield return StartCoroutine(CreateExits());

        // CreateExits has already removed these cells from the edge list, so only the scratch list
        // is emptied here.
        _cellsToRemoveFromEdgeCellList.Clear();

        // Ensure minimum number of doors are placed
        if (_currentExitCount < _minExitCount)
        {
            // With minimum 5 and 2 exits placed, 3 more go on random remaining edge cells, each
            // removed after use so it cannot be picked twice.
            int doorsLeftToReachMinimum = _minExitCount - _currentExitCount;
            for (int i = 0; i < doorsLeftToReachMinimum; i++)
            {
                MazeCell cell = _mazeEdgeCells[UnityEngine.Random.Range(0, _mazeEdgeCells.Count)];
                yield return StartCoroutine(PlaceExitDoor(cell));
                _mazeEdgeCells.Remove(cell);
            }
        }

        yield return null;
    }
    /// <summary>
    /// Creates exit points for the maze by randomly selecting the maze edge cells to spawn doors, calls PlaceExitDoor(MazeCell cell) for door placement
    /// </summary>
    private IEnumerator CreateExits()
    {
        #region Null Checks
        if (_mazeEdgeCells.Count < 1)
        {
            Debug.LogError($"NO MAZE EDGES STORED IN _mazeEdgeCells LIST");
            yield break;
        }
        #endregion

        int exitCount = 0; //For debugging
        int loopCount = 0; //For debugging

        // Walks edge cells in creation order, column by column, and stops as soon as the maximum
        // is reached, so earlier columns get the first chances.
        foreach (MazeCell cell in _mazeEdgeCells)
        {
            if (_currentExitCount >= _maxExitsCount)
            {
                yield break;
            }
            if (_exitGeneration_DebugOn)
            {
                loopCount++;
            }

            // Cells already marked MazeExit are skipped before rolling.
            if ((cell.ThisCellType != CellType.MazeExit) && (UnityEngine.Random.Range(1, 101) < _percentChanceOfExit))
            {
                if (_exitGeneration_DebugOn)
                {
                    exitCount++;
                }
                yield return StartCoroutine(PlaceExitDoor(cell));

                _cellsToRemoveFromEdgeCellList.Add(cell);
            }
        }

        if (_exitGeneration_DebugOn)
        {
            Debug.Log($"Out of {_mazeEdgeCells.Count}\n{exitCount} exits were created.\nLooped {loopCount} times.");
        }

        // Removal happens after the loop because the edge list is the collection being enumerated
        // above.
        foreach (var item in _cellsToRemoveFromEdgeCellList)
        {
            _mazeEdgeCells.Remove(item);
        }

        yield return null;
    }

    /// <summary>
    /// Places exit, door object, at given cell, accounting for the direction those exits have
    /// </summary>
    /// <param name="cell"></param>
    private IEnumerator PlaceExitDoor(MazeCell cell)
    {
        if (_exitGeneration_DebugOn)
        {
            Debug.Log("DOOR PLACED");
            GameObject debug_DoorPosCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            debug_DoorPosCube.GetComponent<Renderer>().material.color = Color.red;
            debug_DoorPosCube.name = $"DebugCube-{cell.transform.position}";
            debug_DoorPosCube.transform.position = cell.transform.position;
            debug_DoorPosCube.transform.localScale = new Vector3(1, 10, 1);
            debug_DoorPosCube.transform.SetParent(_mazeExitHolder.transform, true);
        }


        _currentExitCount++;
        Vector3 exitRot = Vector3.zero;

        // Opens the outer wall matching the cell's exit direction: Bottom (high z) clears the
        // front wall and Top (low z) the back wall; Left keeps rotation zero.
        switch (cell.ThisMazeExitDirection)
        {
            case MazeExitDirection.Bottom:
                exitRot = new Vector3(0, 90, 0);
                cell.ClearFrontWall();
                break;

            case MazeExitDirection.Top:
                exitRot = new Vector3(0, 270, 0);
                cell.ClearBackWall();
                break;

            case MazeExitDirection.Left:
                cell.ClearLeftWall();
                break;

            case MazeExitDirection.Right:
                exitRot = new Vector3(0, 180, 0);
                cell.ClearRightWall();
                break;

            default:
                Debug.LogWarning($"Cell with no MazeExitDirections passed into exit creation method.\nMazeExitDirection given: {cell.ThisMazeExitDirection}", gameObject);
                yield break;
        }

        GameObject newDoor = Instantiate(_dungeonExitPrefab, cell.transform.position, Quaternion.Euler(exitRot));
        // Named with grid coordinates, the position divided by _cellSize.
        newDoor.name = $"Exit_({cell.transform.position.x / _cellSize}, 0, {cell.transform.position.z / _cellSize})";
        newDoor.transform.SetParent(_mazeExitHolder.transform, true);

        // The MazeExit type excludes the cell from later exit rolls and from mob spawning.
        cell.SetCellType(CellType.MazeExit);
        yield return null;
    }
    #endregion
    #region Monster
    private IEnumerator GenerateMobs()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.GenerateMazeMobs;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        if (_mazeGrid == null)
        {
            Debug.LogError("Maze Cell Grid _mazeGrid is null in MazeGenerator Script");
            yield break;
        }

        // Only cells still typed Maze qualify. Perimeter cells were set to MazeEdge, and room,
        // door and exit cells have their own types, so mobs spawn only in interior corridors.
        foreach (MazeCell cell in _mazeGrid)
        {
            if (cell.ThisCellType != CellType.Maze)
            {
                continue;
            }

            if (UnityEngine.Random.Range(0, 100) < _monsterSpawnChangePercent)
            {
                Vector3 spawnPos = cell.transform.position;

                GameObject setParent = new($"MobCollection_{spawnPos}");
                setParent.transform.position = spawnPos;

                GameObject EnemyInstance = (GameObject)Instantiate(_dungeonMobCollectionsPrefabs[UnityEngine.Random.Range(0, _dungeonMobCollectionsPrefabs.Length)], _dungeonScene);
                EnemyInstance.transform.position = spawnPos;

                EnemyInstance.transform.SetParent(setParent.transform, true);

                setParent.transform.SetParent(_MazeMonstersHolder.transform, true);

                // Parents are tracked so ClearAreaOfMobs can find and remove the ones near the
                // player.
                _maze_Mobs.Add(setParent);
            }
        }


        yield return null;
    }
    #endregion
    #region light set up
    /// <summary>
    /// Sets up the lights of every other cell, in a checkerboard-like grid
    /// </summary>
    private IEnumerator SetUpMazeLights()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpLights;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        // Stepping both axes by 2 lights one cell in each 2 by 2 block, those with even x and even
        // z; door cells are skipped.
        for (int x = 0; x < _mazeWidth; x += 2)
        {
            for (int z = 0; z < _mazeDepth; z += 2)
            {
                //setting stride to 2, to give grid formation of cells almost like a checkerboard
                if (x < _mazeWidth && z < _mazeDepth) //a bit redundant because stride will ensure cell is never out of bounds
                {
                    MazeCell cell = _mazeGrid[x, z];
                    if (cell != null && cell.ThisCellType != CellType.Door)
                    {
                        cell.SetUpLights();
                    }
                }
            }
        }

        yield return null;
    }
    #endregion
    #region Player Spawn
    private IEnumerator SpawnPlayer()
    {
        _currentDunGenPhase = CurrentDungeonGenerationPhase.SetUpPlayerSpawn;
        yield return StartCoroutine(UpdateLoadingScreen_Info());

        _player = GameObject.FindGameObjectWithTag("Player");
        if (_player != null)
        {
            // Random world position from 1.5 to (size - 1) * _cellSize on each axis, not snapped
            // to a cell; with width 10 and _cellSize 4, x lies between 1.5 and 36.
            float randomPositionInMazeX = UnityEngine.Random.Range(1.5f, ((_mazeWidth - 1) * _cellSize));
            float randomPositionInMazeZ = UnityEngine.Random.Range(1.5f, ((_mazeDepth - 1) * _cellSize));

            CharacterController playerController = _player.GetComponent<CharacterController>();
            bool wasActive = playerController.enabled;

            // A CharacterController overrides direct transform moves, so it is disabled for the
            // move and restored to its previous state.
            playerController.enabled = false;
            _player.transform.position = new(randomPositionInMazeX, 2, randomPositionInMazeZ);
            playerController.enabled = wasActive;

            // Uses the same horizontal spawn position, at height 0, as the centre of the cleared
            // area.
            yield return StartCoroutine(ClearAreaOfMobs(randomPositionInMazeX, randomPositionInMazeZ, _player_SafeSpawn_Radius));
        }
        else
        {
            Debug.LogError("Maze Generator Could Not Locate Player.");
        }

        yield return null;
    }

    private IEnumerator ClearAreaOfMobs(float xPos, float zPos, int radius_InNumberOfCells)
    {
        List<GameObject> toDelete = new();
        float radius = radius_InNumberOfCells * _cellSize;
        foreach (GameObject mob in _maze_Mobs)
        {
            // A mob is kept only if strictly farther than the radius, so one exactly on it is
            // removed; distance uses the mob parent's position against the spawn point at height
            // 0.
            if (!((mob.transform.position - new Vector3(xPos, 0, zPos)).magnitude > radius))
            {
                toDelete.Add(mob);
            }
        }

        // Deletion runs in a second loop because _maze_Mobs cannot change during its own foreach.
        foreach (GameObject mob in toDelete)
        {
            _maze_Mobs.Remove(mob);
            Destroy(mob);
        }
        yield return null;

        if (_maze_Generation_Flags_DebugOn)
        {
            Debug.Log("- Mobs Around Player Spawn Have Been Cleared -");
        }
        yield return null;
    }
    #endregion
    /// <summary>
    /// NavMesh surfaces cannot be built more than once, need to remove surface data before re-building
    /// </summary>
    private IEnumerator BuildNavMesh()
    {
        // Waits for the end of the frame, discards the earlier build's data, builds again, and
        // then notifies subscribers.
        yield return new WaitForEndOfFrame();
        NavMesh.RemoveData();
        NavMesh.BuildNavMesh();
        OnMazeNavMeshSetupCompleted?.Invoke();
        yield return null;
    }

    #region Helper Functions
    DateTime GetCurrentTime()
    {
        return _timeAsLocalTime ? DateTime.Now : DateTime.UtcNow;
    }

    /// <summary>
    /// gets the correct phase message, and updates the loading screen at the currently given phase.
    /// </summary>
    private IEnumerator UpdateLoadingScreen_Info()
    {
        // A missing entry leaves message null, which becomes "---".
        _phaseMessages.TryGetValue(_currentDunGenPhase, out string message);
        string messageTOInsert = message ?? "---";
        _sceneLoader.ChangeLoadingScreen_CurrentPhaseInfo(messageTOInsert);
        yield return null;
    }

    /// <summary>
    /// The flags are copied once in Start, so later changes on the EditorManager are not seen by
    /// these fields.
    /// </summary>
    private void CheckDebugOptions()
    {
        _maze_Generation_Flags_DebugOn = _debug_Settings.Maze_Generation_Flags_DebugOn;
        _timeAsLocalTime = _debug_Settings.TimeAsLocalTime;
        _roomItem_Pos_DebugOn = _debug_Settings.Room_Pos_DebugOn;
        _roomItem_SpawnChance_DebugOn = _debug_Settings.Room_Item_SpawnChance_DebugOn;
    }
    #endregion
}
