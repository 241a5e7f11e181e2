using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
    private static readonly Vector3 InFront = Game.OverworldSpawn + new Vector3(0, 0.6f, 2);

    private static Sprite Crosshair => UI_Manager.Instance.transform.Find("PlayerUI/Crosshair").GetComponent<UnityEngine.UI.Image>().sprite;

    [Fact]
    public void Job7_FPicksUpACoin()
    {
        StartGame();
        ItemClass coin = Object.Instantiate(ItemDatabaseManager.Instance.GetPrefab_ByID(0), InFront, Quaternion.identity).GetComponent<ItemClass>();
        Engine.Tick();
        Assert.True(coin.GetComponent<Outline>().enabled);
        Assert.Equal("Crosshair_PickUp", Crosshair.name);

        Press(KeyCode.F);
        Assert.Equal(5, PlayerCoinManager.Instance.GetCurrentCoins());
        Assert.Equal("Coins: 5", Hud("CoinCount"));
        Assert.Equal("- Coin: +5 Coins\n", Hud("Notification"));
        Assert.Equal("Crosshair_Default", Crosshair.name);
        Assert.True(coin == null);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void Job7_ItemDataErrorsAndTextureVariants()
    {
        StartGame();
        GameObject unnamed = new GameObject("Nameless");
        Game.Set(unnamed.AddComponent<ItemClass>(), "_itemType", ItemInteractionType.PICKUP);
        Assert.Contains("[Error] Item Nameless: has not been assigned: 'ID' 'Name' 'Value'", Output.ToString());

        Texture[] variants = { new Texture(), new Texture() };
        GameObject banner = Engine.MakeAsset(() =>
        {
            GameObject asset = new GameObject("Banner");
            Game.Set(Game.Set(Game.Set(asset.AddComponent<ItemClass>(), "_itemID", 3), "_itemName", "Banner"), "_itemTextures", variants);
            return asset;
        });
        ItemClass item = Object.Instantiate(banner).GetComponent<ItemClass>();
        Material material = item.GetComponent<Renderer>().material;
        Assert.Same(variants[0], material.mainTexture);
        item.SetTexture(1);
        Assert.Same(variants[1], material.mainTexture);
        item.SetTexture(5);
        Assert.Contains("default_ID of Banner was higher than veriant array length.", Output.ToString());
        Assert.Same(variants[0], material.mainTexture);
        for (int i = 0; i < 10; i++)
        {
            item.SetRandomTexture();
            Assert.Contains(material.mainTexture, variants);
        }
    }

    [Fact]
    public void Job8_OpeningAChestSpawnsItsLootAboveIt()
    {
        StartGame();
        GameObject chest = Object.Instantiate(Game.ChestPrefab, InFront - new Vector3(0, 0.8f, 0), Quaternion.identity);
        Engine.Tick();
        Assert.Equal("Crosshair_Open", Crosshair.name);
        Press(KeyCode.F);
        Assert.True(chest == null);
        ItemClass loot = Object.FindObjectsOfType<ItemClass>().Single();
        Assert.Equal("Coin", loot.ItemName);
        Assert.True((loot.transform.position - (InFront - new Vector3(0, 0.8f - 2f / 3, 0))).magnitude < 0.001f);

        Press(KeyCode.F);
        Assert.Equal(5, PlayerCoinManager.Instance.GetCurrentCoins());
        GameObject gemChest = Object.Instantiate(Game.ChestPrefab, InFront - new Vector3(0, 0.8f, 0), Quaternion.identity);
        Game.Set(Game.Set(gemChest.GetComponent<CanLoot>(), "_isRandomItem", false), "_lootItemID", 1);
        Engine.Tick();
        Press(KeyCode.F);
        Assert.True(gemChest == null);
        Assert.Contains(Object.FindObjectsOfType<ItemClass>(), i => i.ItemName == "Gem");
    }

    [Fact]
    public void Job9_TheItemDatabaseFindsPrefabsIdsAndLoot()
    {
        StartGame();
        ItemDatabaseManager database = ItemDatabaseManager.Instance;
        Assert.Equal("Gem", database.GetPrefab_ByID(1).name);
        Assert.Equal(2, database.GetID_ByName("Goblet"));
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal("Coin", database.GetRandomLootItem(LootGrade.common).name);
            Assert.Contains(database.GetRandomLootItem(LootGrade.uncommon).name, new[] { "Gem", "Goblet" });
            Assert.Contains(database.GetRandomLootID(LootGrade.uncommon), new[] { 1, 2 });
            Assert.Equal(1, database.GetRandomLootID(LootGrade.rare));
        }
        Assert.Equal("", Errors);

        Assert.Null(database.GetPrefab_ByID(3));
        Assert.Null(database.GetPrefab_ByID(-1));
        Assert.Equal(-1, database.GetID_ByName("Sword"));
        Assert.Null(database.GetRandomLootItem((LootGrade)7));
        Assert.Equal(-1, database.GetRandomLootID((LootGrade)7));
        Assert.Equal(5, Errors.Split('\n').Length);
    }

    [Fact]
    public void Job9_AnEmptyDatabaseLoadsTheDefaultData()
    {
        StartGame();
        Object.Destroy(ItemDatabaseManager.Instance.gameObject);
        Engine.Tick();
        ItemDatabaseManager empty = new GameObject("ItemDatabaseManager").AddComponent<ItemDatabaseManager>();
        Engine.Tick();
        Assert.Contains("[Warning] Database was empty at runtime", Output.ToString());
        Assert.Same(empty, ItemDatabaseManager.Instance);
        Assert.Equal("Goblet", empty.GetPrefab_ByID(2).name);
    }
}
