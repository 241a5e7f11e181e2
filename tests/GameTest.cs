using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine, with the game's output captured.</summary>
public abstract class GameTest
{
    /// <summary>
    /// Everything the game writes to the console is captured here; Errors keeps only the lines
    /// starting with "[Error]".
    /// </summary>
    protected readonly StringWriter Output = new StringWriter();

    /// <summary>
    /// Every test starts with developer tools off and a reset engine.
    /// </summary>
    protected GameTest()
    {
        Console.SetOut(Output);
        Game.DeveloperTools = false;
        Engine.Reset();
    }

    protected string Errors => string.Join("\n", Array.FindAll(Output.ToString().Split('\n'), l => l.StartsWith("[Error]")));

    /// <summary>Starts the game as the example does and lets the player and overworld load.</summary>
    protected static void StartGame(bool developerTools = false, int seed = 0)
    {
        Game.DeveloperTools = developerTools;
        Game.Start(seed);
        // 190 frames let the player and the overworld finish loading.
        Engine.Run(190);
    }

    /// <summary>Starts the game, walks back into the dungeon teleport and waits for the generation to end.</summary>
    protected static MazeGenerator EnterDungeon(Action eachFrame = null, int seed = 0)
    {
        StartGame(seed: seed);
        Hold(50, KeyCode.S);
        // Waits up to 5000 frames for a generator with the loading screen hidden; if that never
        // happens, the result may be null.
        for (int i = 0; i < 5000 && !(Find<MazeGenerator>() && !Game.LoadingScreen.activeSelf); i++)
        {
            Engine.Tick();
            // The callback runs after each tick, so it sees that frame's state.
            eachFrame?.Invoke();
        }
        return Find<MazeGenerator>();
    }

    protected static void Hold(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++) Engine.Tick(keys);
    }

    /// <summary>Presses and releases a key: one frame held, one frame not.</summary>
    protected static void Press(KeyCode key)
    {
        Engine.Tick(new[] { key });
        Engine.Tick();
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static string Hud(string text) => UI_Manager.Instance.transform.Find("PlayerUI/" + text).GetComponent<TMPro.TextMeshProUGUI>().text;

    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    protected static T Get<T>(object target, string field)
    {
        // DeclaredOnly needs the walk up the base types to reach inherited private fields; if no
        // type has the field, MissingFieldException is thrown.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null) return (T)info.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Places the player at a point, facing along yaw degrees, with the camera level.</summary>
    protected static void PlacePlayer(Vector3 position, float yaw = 0)
    {
        Player.transform.position = position;
        // The yaw goes through the movement script's field, and the tick applies it.
        Game.Set(Player.GetComponent<FirstPersonPlayerMovement>(), "_currentYRotation", yaw);
        Engine.Tick();
    }

    /// <summary>Places the player at a point and turns the body and camera so that the eye looks at the target.</summary>
    protected static void PlacePlayerLookingAt(Vector3 position, Vector3 target)
    {
        // The look vector starts at the eye, the camera's offset from the body, moved with the
        // body to the new position.
        Vector3 look = target - (position + Player.transform.Find("CameraRig/Camera").position - Player.transform.position);
        // The pitch is positive when the target is below the eye, and atan2(x, z) gives a yaw of
        // 90 for a target along +x.
        float pitch = MathF.Atan2(-look.y, new Vector3(look.x, 0, look.z).magnitude) * Mathf.Rad2Deg;
        FirstPersonPlayerMovement movement = Player.GetComponent<FirstPersonPlayerMovement>();
        // Game.Set returns its target, so both pitch fields are set to the same value in one
        // chain.
        Game.Set(Game.Set(movement, "_xRotation", pitch), "_currentXRotation", pitch);
        PlacePlayer(position, MathF.Atan2(look.x, look.z) * Mathf.Rad2Deg);
    }
}
