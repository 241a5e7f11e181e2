// Starts the game on the stand-in engine and runs one frame per input line (see README.md): the KeyCode names held
// during that frame and optionally mouse=DX,DY; "wait N" runs N frames with nothing held; "map" prints the dungeon;
// "quit" clicks the pause menu's Quit button.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Last text printed for each screen element, keyed by its name, so that PrintScreen writes a
    /// line only when an element is new or its text has changed. Elements that share a name share
    /// one entry.
    /// </summary>
    private static readonly Dictionary<string, string> _shown = new Dictionary<string, string>();

    public static void Main(string[] args)
    {
        // Developer tools are on when --dev appears anywhere on the command line.
        Game.DeveloperTools = args.Contains("--dev");
        // Without --seed the game starts with seed 0, and "--seed 42" starts it with 42. If --seed
        // comes last or is followed by a non-integer such as "x", the program stops with exit code
        // 2.
        int seedIndex = Array.IndexOf(args, "--seed"), seed = 0;
        if (seedIndex >= 0 && !(seedIndex + 1 < args.Length && int.TryParse(args[seedIndex + 1], out seed)))
        {
            Console.Error.WriteLine("--seed needs a whole number after it");
            Environment.Exit(2);
        }
        Game.Start(seed);
        // Prints the state after start-up, before any input, so the changes from the first input
        // line are measured against it.
        PrintScreen();

        string line;
        // Ends at end of input or once the engine has been asked to quit. The quit check comes
        // first, so no further line is read after a Quit click.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // "map" and "quit" count only when they stand alone on a line. With other words they
            // fall through to key parsing and are reported as unknown keys. "map" itself runs no
            // frame.
            if (words.Length == 1 && words[0] == "map")
            {
                Console.Write(Map());
                continue;
            }
            if (words.Length == 1 && words[0] == "quit")
            {
                // With the pause menu off, the line does nothing: there is no click and no frame.
                if (Game.PauseScreen.enabled) UI_Manager.Instance.ExitGame();
                continue;
            }
            // "wait 5" runs five frames with nothing held, while "wait 0" or a negative count runs
            // none. "wait" followed by a non-integer falls through, so "wait" is reported as an
            // unknown key and one frame runs.
            if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out int frames))
            {
                for (int i = 0; i < frames && !Engine.QuitRequested; i++) Frame(new List<KeyCode>(), 0, 0);
                continue;
            }
            List<KeyCode> held = new List<KeyCode>();
            float mouseX = 0, mouseY = 0;
            foreach (string word in words)
            {
                if (word.StartsWith("mouse="))
                {
                    // The text after "mouse=" is X, then an optional Y after a comma: "mouse=3,-2"
                    // gives 3 and -2, and "mouse=3" gives 3 and 0. Parsing ignores the machine's
                    // culture, so the decimal point is always '.'.
                    string[] delta = word.Substring(6).Split(',');
                    if (!float.TryParse(delta[0], NumberStyles.Float, CultureInfo.InvariantCulture, out mouseX)
                        || (delta.Length > 1 && !float.TryParse(delta[1], NumberStyles.Float, CultureInfo.InvariantCulture, out mouseY)))
                    {
                        Console.Error.WriteLine($"bad mouse value: {word}");
                        // A bad value drops only the mouse movement; keys on the same line still
                        // count and the frame still runs.
                        mouseX = mouseY = 0;
                    }
                }
                else if (Enum.TryParse(word, out KeyCode key)) held.Add(key);
                else Console.Error.WriteLine($"unknown key: {word}");
            }
            // An empty line also arrives here and runs one frame with nothing held.
            Frame(held, mouseX, mouseY);
        }
    }

    private static void Frame(List<KeyCode> held, float mouseX, float mouseY)
    {
        Engine.Tick(held, mouseX, mouseY);
        PrintScreen();
    }

    /// <summary>Prints what the screen would show that changed: HUD texts and crosshair, the loading screen and the pause menu.</summary>
    private static void PrintScreen()
    {
        // Every TextMeshProUGUI, by object name, with trailing newlines dropped and inner ones
        // shown as " | ", so each element fits on one output line.
        List<(string, string)> screen = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>()
            .Select(text => (text.name, text.text.TrimEnd('\n').Replace("\n", " | "))).ToList();
        // These checks use the object truth test, so an element that is unset or destroyed is left
        // out instead of printed.
        if (Game.LoadingScreen) screen.Add(("loading screen", Game.LoadingScreen.activeSelf ? "on" : "off"));
        if (Game.PauseScreen) screen.Add(("pause menu", Game.PauseScreen.enabled ? "on" : "off"));
        if (Game.Crosshair) screen.Add(("crosshair", Game.Crosshair.sprite ? Game.Crosshair.sprite.name : "none"));
        foreach ((string name, string text) in screen)
        {
            // A changed entry prints with the engine's frame count, for example "[frame 12] pause
            // menu: on".
            if (_shown.TryGetValue(name, out string before) && before == text) continue;
            _shown[name] = text;
            Console.WriteLine($"[frame {Engine.FrameCount}] {name}: {text}");
        }
    }

    /// <summary>A top-down view of the loaded dungeon, north (+z) up: walls, openings and what stands in each cell; and where the player is.</summary>
    private static string Map()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Facing is the yaw about the vertical axis, in degrees. With no object tagged Player,
        // this line is empty.
        string where = player ? $"player at {player.transform.position}, facing {player.transform.rotation.eulerAngles.y:F0} degrees; a cell is {Game.CellSize} units\n" : "";
        MazeCell[] cells = UnityEngine.Object.FindObjectsOfType<MazeCell>();
        if (cells.Length == 0) return "No dungeon is loaded.\n" + where;
        (int x, int z) CellOf(Vector3 position) => ((int)Math.Round(position.x / Game.CellSize), (int)Math.Round(position.z / Game.CellSize));
        // Cells snap to grid indices by dividing by CellSize and rounding, and the grid runs from
        // index 0 to the largest index found. Cells at 0, 1 and 2 cells along x give a width of 3.
        int width = cells.Max(c => CellOf(c.transform.position).x) + 1, depth = cells.Max(c => CellOf(c.transform.position).z) + 1;
        // Each cell takes an odd row and odd column, wall slots lie between them, and '+' fills
        // every even-row, even-column corner. A width of 3 and depth of 2 give 5 rows of 7
        // characters.
        char[,] view = new char[2 * depth + 1, 2 * width + 1];
        for (int row = 0; row <= 2 * depth; row++)
            for (int column = 0; column <= 2 * width; column++)
                view[row, column] = row % 2 == 0 && column % 2 == 0 ? '+' : ' ';

        void Mark(Vector3 position, char mark)
        {
            (int x, int z) = CellOf(position);
            // Rows count down from north: z = depth-1 lands on row 1 and z = 0 on the last cell
            // row, so +z is at the top. Marks outside the grid are dropped.
            if (x >= 0 && x < width && z >= 0 && z < depth) view[2 * (depth - 1 - z) + 1, 2 * x + 1] = mark;
        }
        foreach (MazeCell cell in cells)
        {
            (int x, int z) = CellOf(cell.transform.position);
            int row = 2 * (depth - 1 - z) + 1, column = 2 * x + 1;
            // Walls are found by child name. LeftWall and RightWall fill the slots beside the
            // cell, FrontWall the slot above it and BackWall the slot below it.
            if (cell.transform.Find("LeftWall")) view[row, column - 1] = '|';
            if (cell.transform.Find("RightWall")) view[row, column + 1] = '|';
            if (cell.transform.Find("FrontWall")) view[row - 1, column] = '-';
            if (cell.transform.Find("BackWall")) view[row + 1, column] = '-';
            // Room, room-empty and door cells show as '.', and all other cells stay blank.
            if (cell.ThisCellType == CellType.Room || cell.ThisCellType == CellType.RoomEmptyCell || cell.ThisCellType == CellType.Door)
                view[row, column] = '.';
        }
        // Each later mark overwrites the cell, so where things share a cell the player shows over
        // a mob, a mob over a dead mob, and so on back to items. Banner items are never drawn.
        foreach (ItemClass item in UnityEngine.Object.FindObjectsOfType<ItemClass>())
            if (item.ItemName != "Banner") Mark(item.transform.position, '$');
        foreach (CanLoot chest in UnityEngine.Object.FindObjectsOfType<CanLoot>()) Mark(chest.transform.position, 'C');
        // A door is drawn at its parent's position, not its own.
        foreach (DungeonDoor_Open door in UnityEngine.Object.FindObjectsOfType<DungeonDoor_Open>()) Mark(door.transform.parent.position, 'D');
        foreach (DungeonExitInteraction exit in UnityEngine.Object.FindObjectsOfType<DungeonExitInteraction>()) Mark(exit.transform.position, 'E');
        // Any renderer whose name starts with "MobDead" counts as a dead mob.
        foreach (Renderer dead in UnityEngine.Object.FindObjectsOfType<Renderer>())
            if (dead.name.StartsWith("MobDead")) Mark(dead.transform.position, 'x');
        foreach (Mob_EntityClass mob in UnityEngine.Object.FindObjectsOfType<Mob_EntityClass>()) Mark(mob.transform.position, 'M');
        if (player) Mark(player.transform.position, 'P');

        StringBuilder text = new StringBuilder();
        for (int row = 0; row <= 2 * depth; row++)
        {
            for (int column = 0; column <= 2 * width; column++) text.Append(view[row, column]);
            text.Append('\n');
        }
        return text.Append("P player  M mob  x dead mob  E exit  D door  C chest  $ item  . room\n").Append(where).ToString();
    }
}
