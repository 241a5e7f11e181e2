/*
 * Tests the dungeon from entry to exit. This covers the overworld teleport, the MazeGenerator's
 * phased build and its result, and the rules for rooms, doors, themes, exits, mobs and the spawn
 * point. It also covers the return to the overworld, the room fog, and the nav mesh kept near the
 * player. World positions become grid cells by dividing by Cell and rounding, and walls are found
 * as named child transforms of each MazeCell. Two cells count as joined only when neither has its
 * wall on the shared side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class DungeonTests : GameTest
{
    private const int Cell = Game.CellSize;
    // An exit placed after the rooms may open a room's edge cell.
    private static readonly CellType[] RoomTypes = { CellType.Room, CellType.RoomEmptyCell, CellType.Door, CellType.MazeExit };
    /// <summary>
    /// Each entry holds a step to a neighbour, the wall on this cell on that side, and the
    /// neighbour's wall facing back; for example, (1, 0) checks this cell's RightWall and the +x
    /// neighbour's LeftWall. The door check picks entries by index, so the order right, left,
    /// front, back must stay.
    /// </summary>
    private static readonly (int dx, int dz, string wall, string facing)[] Sides =
    {
        (1, 0, "RightWall", "LeftWall"), (-1, 0, "LeftWall", "RightWall"), (0, 1, "FrontWall", "BackWall"), (0, -1, "BackWall", "FrontWall"),
    };

    /// <summary>
    /// Math.Round rounds halves to even, so a position of 2.5 cells maps to 2 and one of 3.5 cells
    /// maps to 4.
    /// </summary>
    private static (int x, int z) CellOf(Vector3 position) => ((int)Math.Round(position.x / Cell), (int)Math.Round(position.z / Cell));
    /// <summary>
    /// A wall is present when the cell has a child with that name; an open side has no such child.
    /// </summary>
    private static bool Has(MazeCell cell, string wall) => cell.transform.Find(wall) != null;
    /// <summary>
    /// Reads the loading-phase label under the SceneManager_Scr instance.
    /// </summary>
    private static string PhaseText => SceneManager_Scr.Instance.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// A new GameObject goes into the active scene, so its scene name shows which scene is active;
    /// each call leaves its probe object in that scene.
    /// </summary>
    private static string ActiveScene => new GameObject("probe").scene.name;

    [Fact]
    public void Job15_WalkingIntoTheTeleportLoadsTheDungeon()
    {
        // Holding S for 50 frames walks the player onto the teleport. The loading screen shows at
        // once; one tick later the overworld is unloaded and the dungeon loaded, and a further
        // tick makes the dungeon the active scene.
        StartGame();
        Hold(50, KeyCode.S);
        Assert.True(Game.LoadingScreen.activeSelf);
        Engine.Tick();
        Assert.False(SceneManager_Scr.Instance.IsSceneLoaded("Overworld"));
        Assert.True(SceneManager_Scr.Instance.IsSceneLoaded("DungeonGenV2"));
        Engine.Tick();
        Assert.Equal("DungeonGenV2", ActiveScene);
        Assert.NotNull(Find<MazeGenerator>());
    }

    [Fact]
    public void Job15_FOnTheTeleportLoadsTheDungeon()
    {
        StartGame();
        // The player stands 3 units along -z from the spawn, facing -z on the teleport, where F
        // starts the same load.
        PlacePlayer(Game.OverworldSpawn + new Vector3(0, 0, -3), 180);
        Press(KeyCode.F);
        Assert.True(Game.LoadingScreen.activeSelf);
        Engine.Tick();
        Assert.True(SceneManager_Scr.Instance.IsSceneLoaded("DungeonGenV2"));
        Assert.False(SceneManager_Scr.Instance.IsSceneLoaded("Overworld"));
    }

    [Fact]
    public void Job16_TheMazeIsCompleteConnectedAndBuiltInPhases()
    {
        List<string> phases = new List<string>();
        int? visited = null;
        int mostVisitedInAFrame = 0;
        // The callback records each distinct phase text in order. While the maze phase runs, it
        // also records the largest rise in visited cells between two calls; the first call sets
        // the baseline, so now - now gives 0.
        MazeGenerator generator = EnterDungeon(() =>
        {
            if (PhaseText.StartsWith("Current Phase: ") && phases.LastOrDefault() != PhaseText) phases.Add(PhaseText);
            if (!PhaseText.EndsWith("Generating maze")) return;
            int now = Get<MazeCell[,]>(Find<MazeGenerator>(), "_mazeGrid").Cast<MazeCell>().Count(cell => cell.IsVisited);
            mostVisitedInAFrame = Math.Max(mostVisitedInAFrame, now - (visited ?? now));
            visited = now;
        });
        // A largest step of 1 means the maze is carved one cell per callback, not all at once.
        Assert.Equal(1, mostVisitedInAFrame);
        Assert.Equal(new[] { "Generating cells", "Placing roof and floor tiles", "Generating rooms", "Placing room trigger", "Generating maze",
            "Placing doors", "Setting up lights", "Generating objects in rooms", "Setting up banners", "Generating mobs", "Setting player spawn" },
            phases.Select(p => p.Substring("Current Phase: ".Length)));
        Assert.False(Game.LoadingScreen.activeSelf);
        Assert.Contains("[Log] Maze Generation Information:", Output.ToString());
        Assert.Contains("Maze Generation Took", Output.ToString());
        Assert.Equal("", Errors);
        // The NavMeshSurface here logs each request, showing that the generator builds, removes
        // and then builds again.
        Assert.Equal(new[] { "Build", "Remove", "Build" }, Get<NavMeshSurface>(generator, "NavMesh").requests);

        MazeCell[,] grid = Get<MazeCell[,]>(generator, "_mazeGrid");
        Assert.All(grid.Cast<MazeCell>(), cell => Assert.True(cell.IsVisited && !Has(cell, "UnvisitedBlock")));

        // A breadth-first search from the player's cell across open sides; reaching all MazeWidth
        // × MazeDepth cells proves the maze is connected.
        HashSet<(int, int)> reached = new HashSet<(int, int)> { CellOf(Player.transform.position) };
        Queue<(int x, int z)> next = new Queue<(int, int)>(reached);
        while (next.Count > 0)
        {
            (int x, int z) = next.Dequeue();
            foreach ((int dx, int dz, string wall, string facing) in Sides)
            {
                int nx = x + dx, nz = z + dz;
                if (nx < 0 || nz < 0 || nx >= Game.MazeWidth || nz >= Game.MazeDepth) continue;
                // HashSet.Add returns false for a cell already reached, so each cell is queued
                // once.
                if (!Has(grid[x, z], wall) && !Has(grid[nx, nz], facing) && reached.Add((nx, nz))) next.Enqueue((nx, nz));
            }
        }
        Assert.Equal(Game.MazeWidth * Game.MazeDepth, reached.Count);

        for (int x = 0; x < Game.MazeWidth; x++)
            for (int z = 0; z < Game.MazeDepth; z++)
            {
                // Only cells with a sconce are checked: it is lit exactly when both coordinates
                // are even and the cell is not a door, so (2, 4) is lit, while (2, 3) or a door at
                // (0, 0) stays dark.
                Transform sconce = grid[x, z].transform.Find("LightSconce");
                bool lit = x % 2 == 0 && z % 2 == 0 && grid[x, z].ThisCellType != CellType.Door;
                if (sconce) Assert.Equal(lit, sconce.gameObject.activeSelf);
            }
    }

    [Fact]
    public void Job16_RoomsHaveTriggersDoorsAndOneTheme()
    {
        MazeGenerator generator = EnterDungeon();
        MazeCell[,] grid = Get<MazeCell[,]>(generator, "_mazeGrid");
        // _roomCellPositions holds one list of world positions per room; each room needs exactly
        // one OnRoomEntered trigger, and at least two rooms must exist.
        List<List<Vector3>> rooms = Get<List<List<Vector3>>>(generator, "_roomCellPositions");
        OnRoomEntered[] triggers = UnityEngine.Object.FindObjectsOfType<OnRoomEntered>();
        Assert.Equal(rooms.Count, triggers.Length);
        Assert.True(rooms.Count >= 2);

        Dictionary<(int, int), RoomThemeName> themes = new Dictionary<(int, int), RoomThemeName>();
        // A chest's parent is named after its theme plus _Collection(Clone), so stripping that
        // suffix and parsing it gives the theme of the parent's cell.
        foreach (CanLoot chest in UnityEngine.Object.FindObjectsOfType<CanLoot>())
            themes[CellOf(chest.transform.parent.position)] = Enum.Parse<RoomThemeName>(chest.transform.parent.name.Replace("_Collection(Clone)", ""));
        // These are parallel arrays: the banner texture at index i stands for the theme at index
        // i.
        RoomThemeName[] textureThemes = { RoomThemeName.PRISON, RoomThemeName.SORCERERS_STUDY, RoomThemeName.STORAGE_ROOM };
        string[] textureNames = { "Banner_Prison", "Banner_SorcerersStudy", "Banner_StorageRoom" };

        foreach (List<Vector3> room in rooms)
        {
            HashSet<(int x, int z)> cells = new HashSet<(int, int)>(room.Select(CellOf));
            Assert.All(cells, c => Assert.Contains(grid[c.x, c.z].ThisCellType, RoomTypes));
            // No wall may separate two adjacent cells of the same room, and this is checked on
            // both cells of each pair.
            foreach ((int x, int z) in cells)
                foreach ((int dx, int dz, string wall, string facing) in Sides)
                    if (cells.Contains((x + dx, z + dz))) Assert.False(Has(grid[x, z], wall) || Has(grid[x + dx, z + dz], facing));

            // Width and depth span the room's cells, so x from 3 to 5 gives a width of 3; the
            // trigger is matched by the room's lowest x and z and must report these sizes.
            int width = cells.Max(c => c.x) - cells.Min(c => c.x) + 1, depth = cells.Max(c => c.z) - cells.Min(c => c.z) + 1;
            OnRoomEntered trigger = Assert.Single(triggers, t =>
                CellOf(Get<Vector3>(t, "_roomStartPointOnGrid")) == (cells.Min(c => c.x), cells.Min(c => c.z)));
            Assert.Equal((width, depth), (Get<int>(trigger, "_roomWidth"), Get<int>(trigger, "_roomDepth")));

            // Each room has between one and _doorCountMax doors. Each door holds a
            // DungeonDoor_Open and is open on its DoorDirection side: right, left and top map to
            // Sides entries 0, 1 and 2, and any other direction maps to the back entry.
            List<(int x, int z)> doors = cells.Where(c => grid[c.x, c.z].ThisCellType == CellType.Door).ToList();
            Assert.InRange(doors.Count, 1, Get<int>(generator, "_doorCountMax"));
            foreach ((int x, int z) in doors)
            {
                MazeCell door = grid[x, z];
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<DungeonDoor_Open>(), d => CellOf(d.transform.parent.position) == (x, z));
                (int dx, int dz, string wall, string facing) = Sides[door.DoorDirection switch
                {
                    CellRoomEdge.right => 0, CellRoomEdge.left => 1, CellRoomEdge.top => 2, _ => 3,
                }];
                Assert.False(Has(door, wall) || Has(grid[x + dx, z + dz], facing));
            }

            // Themes from the room's chests and banners must agree, so each room has at most one
            // theme.
            HashSet<RoomThemeName> roomThemes = new HashSet<RoomThemeName>(cells.Where(themes.ContainsKey).Select(c => themes[c]));
            foreach ((int x, int z) in cells.Where(c => grid[c.x, c.z].IsBannerCell()))
                foreach (GameObject banner in grid[x, z].GetCellsBanners().Where(b => b != null))
                    roomThemes.Add(textureThemes[Array.IndexOf(textureNames, banner.GetComponent<Renderer>().material.mainTexture.name)]);
            Assert.True(roomThemes.Count <= 1, string.Join(",", roomThemes));
        }
        // Chests sit only in room, empty room or exit cells, and at least one chest exists.
        Assert.All(themes.Keys, c => Assert.Contains(grid[c.Item1, c.Item2].ThisCellType, new[] { CellType.Room, CellType.RoomEmptyCell, CellType.MazeExit }));
        Assert.NotEmpty(themes);
    }

    [Fact]
    public void Job16_ExitsMobsAndThePlayerArePlacedByTheRules()
    {
        // Seed 13 has mobs near the spawn: those within the safe radius are cleared, the others wait for their NavMeshAgent.
        MazeGenerator generator = EnterDungeon(seed: 13);
        MazeCell[,] grid = Get<MazeCell[,]>(generator, "_mazeGrid");

        DungeonExitInteraction[] exits = UnityEngine.Object.FindObjectsOfType<DungeonExitInteraction>();
        // Each exit lies on the grid border with its outward wall removed and its cell marked
        // MazeExit; a corner cell is checked on the first side that matches, in the order left,
        // right, back, front.
        Assert.True(Get<int>(generator, "_currentExitCount") >= Get<int>(generator, "_minExitCount"));
        Assert.NotEmpty(exits);
        foreach (DungeonExitInteraction exit in exits)
        {
            (int x, int z) = CellOf(exit.transform.position);
            string outward = x == 0 ? "LeftWall" : x == Game.MazeWidth - 1 ? "RightWall" : z == 0 ? "BackWall" : z == Game.MazeDepth - 1 ? "FrontWall" : null;
            Assert.NotNull(outward);
            Assert.False(Has(grid[x, z], outward));
            Assert.Equal(CellType.MazeExit, grid[x, z].ThisCellType);
        }

        // The player spawns inside the grid, grounded, at a height of 1 to two decimal places.
        Vector3 spawn = Player.transform.position;
        (int px, int pz) = CellOf(spawn);
        Assert.InRange(px, 0, Game.MazeWidth - 1);
        Assert.InRange(pz, 0, Game.MazeDepth - 1);
        Assert.True(Player.GetComponent<CharacterController>().isGrounded);
        Assert.Equal(1f, spawn.y, 2);

        Mob_EntityClass[] mobs = UnityEngine.Object.FindObjectsOfType<Mob_EntityClass>();
        Assert.NotEmpty(mobs);
        // The safe radius is given in cells and converted to world units. Every mob sits in a
        // corridor cell, strictly beyond that horizontal distance from the spawn, with a
        // NavMeshAgent set.
        float safeRadius = Get<int>(generator, "_player_SafeSpawn_Radius") * Cell;
        foreach (Mob_EntityClass mob in mobs)
        {
            (int x, int z) = CellOf(mob.transform.position);
            Assert.Equal(CellType.Maze, grid[x, z].ThisCellType);
            Assert.True(new Vector3(mob.transform.position.x - spawn.x, 0, mob.transform.position.z - spawn.z).magnitude > safeRadius);
            Assert.NotNull(Get<NavMeshAgent>(mob, "_mobNavAgent"));
        }
        Hold(5);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void Job17_FOnAnExitReturnsThePlayerToTheOverworld()
    {
        MazeGenerator generator = EnterDungeon();
        int exitCount = Get<int>(generator, "_currentExitCount");
        // Instantiating and destroying an exit prefab raises _currentExitCount by one; the count
        // grows on creation and is not lowered on destroy.
        UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(Get<GameObject>(generator, "_dungeonExitPrefab")));
        Assert.Equal(exitCount + 1, Get<int>(generator, "_currentExitCount"));

        DungeonExitInteraction exit = UnityEngine.Object.FindObjectsOfType<DungeonExitInteraction>().First();
        (int x, int z) = CellOf(exit.transform.position);
        (Vector3 offset, float yaw) = x == 0 ? (Vector3.right, 270f) : x == Game.MazeWidth - 1 ? (-Vector3.right, 90f) : z == 0 ? (Vector3.forward, 180f) : (-Vector3.forward, 0f);
        PlacePlayer(exit.transform.position + offset * 1.5f + Vector3.up, yaw);
        // Pressing F and then calling OnInteract directly still logs Exit pressed only once, so a
        // second interaction while leaving is ignored.
        Press(KeyCode.F);
        exit.OnInteract();
        Assert.True(Game.LoadingScreen.activeSelf);
        Assert.Equal("Current Phase: Loading Overworld", PhaseText);
        Assert.Single(Output.ToString().Split('\n'), line => line == "[Log] Exit pressed");

        // The player gets up to three ticks to reach the overworld spawn, where it faces yaw 180;
        // three more frames finish loading and hide the screen.
        for (int i = 0; i < 3 && Player.transform.position != Game.OverworldSpawn; i++) Engine.Tick();
        Assert.Equal(180f, Player.transform.rotation.eulerAngles.y, 1);
        Hold(3);
        Assert.False(Game.LoadingScreen.activeSelf);
        Assert.False(SceneManager_Scr.Instance.IsSceneLoaded("DungeonGenV2"));
        Assert.True(SceneManager_Scr.Instance.IsSceneLoaded("Overworld"));
        Assert.Equal("Overworld", ActiveScene);
        Assert.Equal(Game.OverworldSpawn, Player.transform.position);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void Job18_EnteringARoomPullsTheFogInAndLeavingLetsItOut()
    {
        MazeGenerator generator = EnterDungeon();
        // Standing in the first corridor cell for 310 frames brings the fog end to the open value
        // of 300.
        MazeCell corridor = Get<MazeCell[,]>(generator, "_mazeGrid").Cast<MazeCell>().First(c => c.ThisCellType == CellType.Maze);
        Player.transform.position = corridor.transform.position + Vector3.up;
        Hold(310);
        Assert.Equal(300f, RenderSettings.fogEndDistance);

        OnRoomEntered room = UnityEngine.Object.FindObjectsOfType<OnRoomEntered>().First();
        // Room fog is width × depth + 2, so a 3 by 4 room gives 14. On entering a room the fog
        // moves in: after 75 frames it is still between the two values, and after 152 it has
        // arrived.
        float roomFog = Get<int>(room, "_roomWidth") * Get<int>(room, "_roomDepth") + 2;
        Player.transform.position = new Vector3(room.transform.position.x, 1, room.transform.position.z);
        Hold(75);
        Assert.InRange(RenderSettings.fogEndDistance, roomFog + 1, 299);
        Hold(77);
        Assert.Equal(roomFog, RenderSettings.fogEndDistance);

        // Leaving is slower: after 150 frames the fog is still going out, and it reaches 300 only
        // after 302.
        Player.transform.position = corridor.transform.position + Vector3.up;
        Hold(150);
        Assert.InRange(RenderSettings.fogEndDistance, roomFog + 1, 299);
        Hold(152);
        Assert.Equal(300f, RenderSettings.fogEndDistance);

        // Walking on from one room into another while the first room's fog is still going out.
        OnRoomEntered next = UnityEngine.Object.FindObjectsOfType<OnRoomEntered>().Last();
        Player.transform.position = new Vector3(room.transform.position.x, 1, room.transform.position.z);
        // 160 frames settles the fog in the first room, and 60 frames in the corridor leaves it
        // partway out when the next room is entered.
        Hold(160);
        Player.transform.position = corridor.transform.position + Vector3.up;
        Hold(60);
        Player.transform.position = new Vector3(next.transform.position.x, 1, next.transform.position.z);
        Hold(400);
        Assert.Equal(Get<int>(next, "_roomWidth") * Get<int>(next, "_roomDepth") + 2, RenderSettings.fogEndDistance);
    }

    [Fact]
    public void Job19_TheNavMeshIsUpdatedNearThePlayerAndDroppedWhenFar()
    {
        EnterDungeon();
        NavMeshSurface surface = Find<NavMeshSurface_Scr>().GetComponent<NavMeshSurface>();
        // Only requests made after entering are compared; 150 frames near the player add the nav
        // mesh data and then update it.
        int requests = surface.requests.Count;
        Hold(150);
        Assert.Equal(new[] { "Add", "Update" }, surface.requests.Skip(requests));

        surface.BuildNavMesh();
        // After a fresh build the player is moved 200 units away with its CharacterController off,
        // which makes the surface remove its data; returning adds the data again, ending with an
        // update.
        Player.GetComponent<CharacterController>().enabled = false;
        Vector3 near = Player.transform.position;
        Player.transform.position = new Vector3(200, 1, 0);
        Hold(150);
        Assert.Equal("Remove", surface.requests.Last());
        Assert.False(surface.dataAdded);

        Player.transform.position = near;
        Hold(150);
        Assert.True(surface.dataAdded);
        Assert.Equal("Update", surface.requests.Last());
    }
}
