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
        Assert.Equal(6f, Player.transform.position.z - start.z, 1);
        Assert.False(Movement.IsIdle || Movement.IsSprinting);
        Assert.NotEqual(Movement._originalCameraPosition, Camera.localPosition);

        start = Player.transform.position;
        Hold(60, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(9f, Player.transform.position.z - start.z, 1);
        Assert.True(Movement.IsSprinting);

        Hold(120);
        Assert.True(Movement.IsIdle);
        Assert.True((Movement._originalCameraPosition - Camera.localPosition).magnitude < 0.001f);

        Engine.Tick(null, 54, 0);
        Assert.Equal(90f, Player.transform.rotation.eulerAngles.y, 1);
        for (int i = 0; i < 120; i++) Engine.Tick(null, 0, 60);
        Assert.Equal(280f, Camera.localEulerAngles.x, 1);
        for (int i = 0; i < 120; i++) Engine.Tick(null, 0, -60);
        Assert.Equal(60f, Camera.localEulerAngles.x, 1);

        Player.transform.position += new Vector3(0, 5, 0);
        Hold(90);
        Assert.Equal(1f, Player.transform.position.y, 2);
    }

    [Fact]
    public void Job5_ArmsAnimationFollowsIdleWalkAndSprint()
    {
        StartGame();
        Hold(60, KeyCode.W);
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

    private static readonly Vector3 DoorPosition = Game.OverworldSpawn + new Vector3(-6, -1, 0);

    private static GameObject StartBesideADoor(Vector3 playerOffset, float yaw)
    {
        StartGame();
        GameObject door = Object.Instantiate(Game.DoorPrefab, DoorPosition, Quaternion.identity);
        PlacePlayer(DoorPosition + playerOffset, yaw);
        return door;
    }

    [Fact]
    public void Job13_FOpensTheDoorAwayFromThePlayerAndClosesIt()
    {
        GameObject door = StartBesideADoor(new Vector3(1.5f, 1, 0), 270);
        Assert.True(door.GetComponent<Outline>().enabled);

        Press(KeyCode.F);
        Hold(60);
        float halfway = door.transform.localEulerAngles.y;
        Assert.InRange(halfway, 240.5f, 359f);
        Hold(62);
        Assert.Equal(240f, door.transform.localEulerAngles.y, 1);

        PlacePlayer(DoorPosition + new Vector3(-1.5f, 1, 0), 90);
        Press(KeyCode.F);
        Hold(62);
        Assert.Equal(0f, Mathf.Repeat(door.transform.localEulerAngles.y + 180, 360) - 180, 1);

        Press(KeyCode.F);
        Hold(122);
        Assert.Equal(120f, door.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void Job13_SprintingIntoAClosedDoorBargesItOpenWithCameraShake()
    {
        GameObject door = StartBesideADoor(new Vector3(3, 1, 0), 270);
        Transform rig = Player.transform.Find("CameraRig");
        Vector3 rigStart = rig.localPosition;
        for (int i = 0; i < 20 && !Arms.GetCurrentAnimatorStateInfo(0).IsName("DoorBarge"); i++) Engine.Tick(new[] { KeyCode.W, KeyCode.LeftShift });
        Assert.True(Arms.GetCurrentAnimatorStateInfo(0).IsName("DoorBarge"));
        Hold(3);
        Assert.NotEqual(rigStart, rig.localPosition);

        Hold(12);
        Assert.Equal(240f, door.transform.localEulerAngles.y, 1);
        Hold(30);
        Assert.Equal(rigStart, rig.localPosition);
        Assert.Equal(0f, rig.localEulerAngles.magnitude, 2);
    }

    [Fact]
    public void Job13_WalkingIntoADoorDoesNotOpenIt()
    {
        GameObject door = StartBesideADoor(new Vector3(3, 1, 0), 270);
        Hold(60, KeyCode.W);
        Assert.Equal(0f, door.transform.localEulerAngles.y, 1);
    }
}
