/*
 * Tests the scene loader with its loading screen, the master manager's lookup of the other
 * managers, and the developer-tools switch that gates the cheat keys. Invalid enum values are
 * passed on purpose to check the errors that get logged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ManagerTests : GameTest
{
    [Fact]
    public void Job1_ScenesLoadAndUnloadThroughTheSceneManagerWithTheLoadingScreen()
    {
        Game.Start();
        SceneManager_Scr loader = SceneManager_Scr.Instance;
        // Game.Start shows the loading screen at once. Only after the 190 frames below are both
        // scenes loaded and the screen hidden.
        Assert.True(Game.LoadingScreen.activeSelf);
        loader.ChangeLoadingScreen_CurrentPhaseInfo("Loading player");
        Assert.Equal("Current Phase: Loading player", loader.transform.Find("LoadingPhase_Info").GetComponent<TextMeshProUGUI>().text);

        Engine.Run(190);
        Assert.True(loader.IsSceneLoaded("Player Mechanics"));
        Assert.True(loader.IsSceneLoaded("overworld"));
        Assert.False(Game.LoadingScreen.activeSelf);
        Assert.Equal(Player, loader.GetPlayerObject());
        Assert.Equal("", Errors);

        // Once the loading screen is hidden, setting the phase text logs an error instead.
        loader.ChangeLoadingScreen_CurrentPhaseInfo("hidden");
        Assert.Contains("[Error] Loading Screen Not Found", Output.ToString());

        loader.SceneManagerLoad(SceneName.TheOverworld, LoadState.UNLOAD, LoadSceneMode.Additive);
        Engine.Tick();
        Assert.False(loader.IsSceneLoaded("Overworld"));
        // Unloading the overworld removes its PlayerSpawn object but keeps the player, so the
        // player is not part of that scene.
        Assert.Null(GameObject.FindGameObjectWithTag("PlayerSpawn"));
        Assert.NotNull(Player);
    }

    [Fact]
    public void Job1_TheMainMenuSceneLoadsByNameAndAnInvalidNameIsReported()
    {
        StartGame();
        // The engine needs a builder for the menu scene before it can load that scene by name.
        Engine.RegisterScene("MainMenu_UI_Scene", () => new GameObject("MainMenu"));
        SceneManager_Scr.Instance.WaitWhileLoad(SceneName.MainMenu_UI, LoadSceneMode.Additive);
        Engine.Run(190);
        Assert.True(SceneManager_Scr.Instance.IsSceneLoaded("MainMenu_UI_Scene"));
        Assert.False(Game.LoadingScreen.activeSelf);
        Assert.Equal("", Errors);

        // An unmapped enum value yields no name and logs an error.
        Assert.Null(SceneManager_Scr.Instance.ReturnSceneName((SceneName)42));
        Assert.Contains("[Error] Invalid SceneName Given TO Scene Manager", Output.ToString());
    }

    [Fact]
    public void Job2_MasterManagerHandsOutEachManagerByType()
    {
        StartGame();
        MasterManager master = MasterManager.Instance;
        Assert.Same(PlayerCoinManager.Instance, master.GetManager(ManagerType.CoinManager));
        Assert.Same(UI_Manager.Instance, master.GetManager(ManagerType.UIManager));
        Assert.Same(SceneManager_Scr.Instance, master.GetManager(ManagerType.SceneManager));
        Assert.Same(EditorManager.Instance, master.GetManager(ManagerType.EditorManager));
        // An unmapped ManagerType returns null and logs an error.
        Assert.Null(master.GetManager((ManagerType)9));
        Assert.Contains("[Error] Manager type not listed", Output.ToString());
    }

    [Fact]
    public void Job3_DeveloperToolsTurnOnCheatsAndSlowMotion()
    {
        StartGame(developerTools: true);
        Assert.True(EditorManager.Instance.Cheats_Enabled);
        Press(KeyCode.Keypad2);
        // Keypad2 sets time to a tenth of normal speed, and Keypad8 restores it.
        Assert.Equal(0.1f, Time.timeScale);
        Press(KeyCode.Keypad8);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Job3_WithoutDeveloperToolsTheKeysDoNothing()
    {
        StartGame();
        Press(KeyCode.Keypad2);
        // Without developer tools the cheat flag stays off, and Keypad2 leaves time at normal
        // speed.
        Assert.False(EditorManager.Instance.Cheats_Enabled);
        Assert.Equal(1f, Time.timeScale);
    }
}
