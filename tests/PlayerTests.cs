/*
 * Exercises first-person movement, the camera, arm animation, interaction and dungeon doors by
 * holding keys and feeding mouse deltas through Engine.Tick. The door tests work out a turned
 * door's doorway and the direction into its room. They then stand the player on one side or the
 * other, because the swing direction depends on where the player stands.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    private static FirstPersonPlayerMovement Movement => Player.GetComponent<FirstPersonPlayerMovement>();
    private static Transform Camera => Player.transform.Find("CameraRig/Camera");
    private static Animator Arms => Player.transform.Find("CameraRig/Arms").GetComponent<Animator>();

    [Fact]
    public void Job4_WalkSprintLookFallAndHeadBob()
    {
        StartGame();
        Assert.True(Player.GetComponent<CharacterController>().isGrounded);
        Assert.Equal(1f, Player.transform.position.y, 2);
        Assert.True(Movement.IsIdle);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Vector3 start = Player.transform.position;
        Hold(60, KeyCode.W);
        // Walking covers 6 units over 60 frames. Sprinting below covers 9, which is 1.5 times as
        // far.
        Assert.Equal(6f, Player.transform.position.z - start.z, 1);
        Assert.False(Movement.IsIdle || Movement.IsSprinting);
        // Walking moves the camera away from its rest position (head bob). 120 idle frames bring
        // it back to within 0.001.
        Assert.NotEqual(Movement._originalCameraPosition, Camera.localPosition);

        start = Player.transform.position;
        Hold(60, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(9f, Player.transform.position.z - start.z, 1);
        Assert.True(Movement.IsSprinting);

        Hold(120);
        Assert.True(Movement.IsIdle);
        Assert.True((Movement._originalCameraPosition - Camera.localPosition).magnitude < 0.001f);

        // The arguments after the keys are mouse deltas: 54 across in one tick turns the body to a
        // yaw of 90.
        Engine.Tick(null, 54, 0);
        Assert.Equal(90f, Player.transform.rotation.eulerAngles.y, 1);
        for (int i = 0; i < 120; i++) Engine.Tick(null, 0, 60);
        // Long drags stop at the pitch limits: 280 (that is, -80 degrees) after dragging one way,
        // and 60 after the other.
        Assert.Equal(280f, Camera.localEulerAngles.x, 1);
        for (int i = 0; i < 120; i++) Engine.Tick(null, 0, -60);
        Assert.Equal(60f, Camera.localEulerAngles.x, 1);

        // Lifted 5 units, the player falls and lands back at height 1 within 90 frames.
        Player.transform.position += new Vector3(0, 5, 0);
        Hold(90);
        Assert.Equal(1f, Player.transform.position.y, 2);
    }

    [Fact]
    public void Job5_ArmsAnimationFollowsIdleWalkAndSprint()
    {
        StartGame();
        Hold(60, KeyCode.W);
        // PlayerSpead nears 0.5 when walking, 1 when sprinting and 0 when idle.
        Assert.InRange(Arms.GetFloat("PlayerSpead"), 0.45f, 0.5f);
        Hold(60, KeyCode.W, KeyCode.LeftShift);
        Assert.InRange(Arms.GetFloat("PlayerSpead"), 0.95f, 1f);
        Hold(60);
        Assert.InRange(Arms.GetFloat("PlayerSpead"), 0f, 0.05f);
    }

    [Fact]
    public void Job6_AimingHighlightsAndFInteracts()
    {
        StartGame();
        GameObject shop = Find<PlayerLevelUp_Shop>().gameObject;
        Assert.True(shop.GetComponent<Outline>().enabled);

        // The start view faces the shop. A 90 degree turn, plus one tick to update the aim, clears
        // the outline, and F then posts nothing.
        Engine.Tick(null, 54, 0);
        Engine.Tick();
        Assert.False(shop.GetComponent<Outline>().enabled);
        Press(KeyCode.F);
        Assert.Equal("", Hud("Notification"));

        Engine.Tick(null, -54, 0);
        Engine.Tick();
        Assert.True(shop.GetComponent<Outline>().enabled);
        Press(KeyCode.F);
        Assert.StartsWith("-> You cant level up yet!", Hud("Notification"));
    }

    /// <summary>Enters the dungeon and finds a door that MazeGenerator placed turned by 90 or 270 degrees; inward points
    /// from the middle of its doorway into its room cell.</summary>
    private static DungeonDoor_Open TurnedDoor(out Vector3 doorway, out Vector3 inward)
    {
        EnterDungeon();
        DungeonDoor_Open door = Object.FindObjectsOfType<DungeonDoor_Open>().First(d => System.MathF.Round(d.transform.parent.rotation.eulerAngles.y) % 180 == 90);
        Transform root = door.transform.parent;
        // The doorway lies half a cell along the frame's local -x from the frame's position.
        // Inward points from the doorway back to that position.
        doorway = root.position + root.rotation * new Vector3(-Game.CellSize / 2f, 0, 0);
        inward = (root.position - doorway).normalized;
        return door;
    }

    private static void LookAtDoorway(Vector3 doorway, Vector3 from) => PlacePlayerLookingAt(doorway + from + Vector3.up, doorway + Vector3.up * 1.5f);

    private static bool Closed(DungeonDoor_Open door) => (door.transform.forward - door.transform.parent.forward).magnitude < 0.001f;

    [Fact]
    public void Job13_FOpensATurnedDoorAwayFromThePlayerAndClosesIt()
    {
        DungeonDoor_Open door = TurnedDoor(out Vector3 doorway, out Vector3 inward);
        LookAtDoorway(doorway, inward * 1.5f);
        Assert.True(door.GetComponent<Outline>().enabled);
        Press(KeyCode.F);
        // After 122 frames the opened door faces against inward, having swung away from a player
        // standing inside the room.
        Hold(122);
        Assert.True(Vector3.Dot(door.transform.forward, inward) < -0.8f);

        // A quarter cell along the leaf's facing and 1.5 up is the middle of the open leaf, which
        // is the point aimed at to close it.
        Vector3 leafMiddle = door.transform.position + door.transform.forward * (Game.CellSize / 4f) + Vector3.up * 1.5f;
        PlacePlayerLookingAt(doorway - inward * 1.5f + Vector3.up, leafMiddle);
        Press(KeyCode.F);
        Hold(62);
        Assert.True(Closed(door));

        LookAtDoorway(doorway, -inward * 1.5f);
        Press(KeyCode.F);
        Hold(122);
        // From outside, the same press swings the door into the room.
        Assert.True(Vector3.Dot(door.transform.forward, inward) > 0.8f);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void Job13_SprintingIntoAClosedDoorBargesItOpenWithCameraShake()
    {
        DungeonDoor_Open door = TurnedDoor(out Vector3 doorway, out Vector3 inward);
        LookAtDoorway(doorway, -inward * 3);
        Transform rig = Player.transform.Find("CameraRig");
        Vector3 rigStart = rig.localPosition;
        // Sprinting from 3 units outside must reach the DoorBarge arm state within 20 frames.
        for (int i = 0; i < 20 && !Arms.GetCurrentAnimatorStateInfo(0).IsName("DoorBarge"); i++) Engine.Tick(new[] { KeyCode.W, KeyCode.LeftShift });
        Assert.True(Arms.GetCurrentAnimatorStateInfo(0).IsName("DoorBarge"));
        Hold(3);
        // Three frames into the barge, camera shake has displaced the rig. 12 frames later the
        // door stands open into the room, and after 30 more the rig is back at rest with no
        // rotation.
        Assert.NotEqual(rigStart, rig.localPosition);

        Hold(12);
        Assert.True(Vector3.Dot(door.transform.forward, inward) > 0.8f);
        Hold(30);
        Assert.Equal(rigStart, rig.localPosition);
        Assert.Equal(0f, rig.localEulerAngles.magnitude, 2);
    }

    [Fact]
    public void Job13_WalkingIntoADoorDoesNotOpenIt()
    {
        DungeonDoor_Open door = TurnedDoor(out Vector3 doorway, out Vector3 inward);
        LookAtDoorway(doorway, -inward * 3);
        // Walking rather than sprinting into the door for 60 frames leaves it closed.
        Hold(60, KeyCode.W);
        Assert.True(Closed(door));
    }
}
