/*
 * Drives the coin manager, the HUD and the pause screen through real ticks and key presses, then
 * reads each result back from the HUD text objects. A change to wording or number format in the
 * game will therefore fail these string matches. The tests cover level-up costs and targets,
 * compact numbers, notification expiry, crosshair sprites, pausing, and a skybox that turns only
 * while the overworld is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class InterfaceTests : GameTest
{
    [Fact]
    public void Job10_TheShopLevelsThePlayerWithCoins()
    {
        StartGame();
        PlayerCoinManager coins = PlayerCoinManager.Instance;
        int raised = -1;
        PlayerCoinManager.OnCoinCountChanged += count => raised = count;
        coins.AddCoins(7);
        Assert.Equal(7, raised);
        Assert.Equal("Coins: 7", Hud("CoinCount"));

        Press(KeyCode.F);
        // 7 coins against a first target of 10 leaves 3 to go, so the press is refused.
        Assert.Equal("-> You cant level up yet!\nCoins untill next level: 3\n", Hud("Notification"));

        coins.AddCoins(4);
        // 11 coins pass the target of 10, and levelling spends exactly 10. That leaves 1 coin, and
        // the level 2 target becomes 2.
        Press(KeyCode.F);
        Assert.EndsWith("-> Player Has Leveled Up!\n", Hud("Notification"));
        Assert.Equal("1", Hud("PlayerLevel"));
        Assert.Equal("Coins: 1", Hud("CoinCount"));
        Assert.Equal(2, coins.GetCoinsForNextlevel());
    }

    [Fact]
    public void Job10_TheNextTargetFollowsTheLevelBands()
    {
        StartGame();
        PlayerCoinManager coins = PlayerCoinManager.Instance;
        int[] targets = new int[12];
        for (int level = 1; level <= 11; level++)
        {
            // Each pass adds exactly the current target and then levels, so the balance returns to
            // 0. That is why the twelfth call below fails.
            coins.AddCoins(coins.GetCoinsForNextlevel());
            Assert.True(coins.LevelPlayerWithCoins());
            targets[level] = coins.GetCoinsForNextlevel();
        }
        // The range 1..5 means indices 1 to 4. Those targets are 2 × level²: 2, 8, 18, 32.
        Assert.Equal(new[] { 2, 8, 18, 32 }, targets[1..5]);
        Assert.Equal(new[] { 39, 105, 114 }, new[] { targets[5], targets[10], targets[11] });
        Assert.False(coins.LevelPlayerWithCoins());
        Assert.Equal("11", Hud("PlayerLevel"));
    }

    [Fact]
    public void Job10_Keypad7AddsCoinsOnlyWithDeveloperTools()
    {
        StartGame();
        Press(KeyCode.Keypad7);
        Assert.Equal(0, PlayerCoinManager.Instance.GetCurrentCoins());

        StartGame(developerTools: true);
        Press(KeyCode.Keypad7);
        Assert.Equal(10000, PlayerCoinManager.Instance.GetCurrentCoins());
        Assert.Equal("Coins: 10K", Hud("CoinCount"));
    }

    [Fact]
    public void Job11_HudTextsUseCompactNotationAndNotificationsExpire()
    {
        StartGame();
        UI_Manager ui = UI_Manager.Instance;
        // K and M keep a decimal only when it is not zero: 1500 gives 1.5K, but 560000 gives 560K.
        Assert.Equal("Coins: 999", Show(ui, 999));
        Assert.Equal("Coins: 1.5K", Show(ui, 1500));
        Assert.Equal("Coins: 95.5K", Show(ui, 95500));
        Assert.Equal("Coins: 560K", Show(ui, 560000));
        Assert.Equal("Coins: 9.5M", Show(ui, 9500000));
        Assert.Equal("Coins: 95.5M", Show(ui, 95500000));
        Assert.Equal("Coins: 560M", Show(ui, 560000000));
        ui.UpdatePlayerLevel(1500);
        Assert.Equal("1.5K", Hud("PlayerLevel"));

        // Gem is posted at tick 0 and first at tick 60. At tick 121 only first (61 ticks old)
        // remains, and by tick 181 both are gone, so a notification lasts more than 61 and at most
        // 121 ticks.
        ui.NotifyPlayer("Gem", 2500);
        Hold(60);
        ui.NotifyPlayer("first");
        Assert.Equal("- Gem: +2.5K Coins\n-> first\n", Hud("Notification"));
        Hold(61);
        Assert.Equal("-> first\n", Hud("Notification"));
        Hold(60);
        Assert.Equal("", Hud("Notification"));

        UnityEngine.UI.Image crosshair = ui.transform.Find("PlayerUI/Crosshair").GetComponent<UnityEngine.UI.Image>();
        string[] expected = { "Crosshair_PickUp", "Crosshair_Open", "Crosshair_Default" };
        ItemInteractionType[] types = { ItemInteractionType.PICKUP, ItemInteractionType.OPEN, ItemInteractionType.AESTHETIC };
        for (int i = 0; i < types.Length; i++)
        {
            ui.SetCrosshair(types[i]);
            Assert.Equal(expected[i], crosshair.sprite.name);
        }
    }

    private static string Show(UI_Manager ui, int coins)
    {
        ui.UpdateCoinUI(coins);
        return Hud("CoinCount");
    }

    [Fact]
    public void Job12_EscapePausesAndResumes()
    {
        StartGame();
        Press(KeyCode.Escape);
        // Paused time also blocks movement: 30 frames of W leave the position unchanged.
        Assert.True(Game.PauseScreen.enabled);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Vector3 before = Player.transform.position;
        Hold(30, KeyCode.W);
        Assert.Equal(before, Player.transform.position);

        Press(KeyCode.Escape);
        Assert.False(Game.PauseScreen.enabled);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);

        UI_Manager.Instance.ExitGame();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void Job14_TheSkyboxTurnsWhileTheOverworldIsLoaded()
    {
        StartGame();
        float start = RenderSettings.skybox.GetFloat("_Rotation");
        Engine.Run(120);
        Assert.Equal(start + 2f, RenderSettings.skybox.GetFloat("_Rotation"), 2);

        SceneManager.UnloadSceneAsync("Overworld");
        // These 60 frames let the asynchronous unload finish before sampling. After that the
        // rotation must hold still.
        Engine.Run(60);
        float unloaded = RenderSettings.skybox.GetFloat("_Rotation");
        Engine.Run(60);
        Assert.Equal(unloaded, RenderSettings.skybox.GetFloat("_Rotation"));
    }
}
