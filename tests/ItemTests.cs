/*
 * Checks items, chests and the item database, placing the player by hand and pressing F to
 * interact. The tests expect the database to map ID 1 to the Gem and ID 2 to the Goblet. A
 * destroyed Unity object compares equal to null, which is how pickup and looting are confirmed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
    private static Sprite Crosshair => UI_Manager.Instance.transform.Find("PlayerUI/Crosshair").GetComponent<UnityEngine.UI.Image>().sprite;

    /// <summary>Stands the player in the middle of the room cell that holds the object, looking at a point of it.</summary>
    private static void LookFromItsCell(Component thing, Vector3 offset)
    {
        PlacePlayerLookingAt(thing.transform.parent.position + Vector3.up, thing.transform.position + offset);
    }

    [Fact]
    public void Job7_FPicksUpACoinInADungeonRoom()
    {
        EnterDungeon();
        ItemClass coin = Object.FindObjectsOfType<ItemClass>().First(i => i.ItemName == "Coin");
        LookFromItsCell(coin, Vector3.zero);
        // Aiming alone outlines the coin and switches the crosshair, before any key is pressed.
        Assert.True(coin.GetComponent<Outline>().enabled);
        Assert.Equal("Crosshair_PickUp", Crosshair.name);

        Press(KeyCode.F);
        Assert.Equal(5, PlayerCoinManager.Instance.GetCurrentCoins());
        Assert.Equal("Coins: 5", Hud("CoinCount"));
        Assert.Equal("- Coin: +5 Coins\n", Hud("Notification"));
        // After the pickup nothing is aimed at, so the crosshair falls back to the default.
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
        // The error names the object and lists all three unset fields at once.
        Assert.Contains("[Error] Item Nameless: has not been assigned: 'ID' 'Name' 'Value'", Output.ToString());

        Texture[] variants = { new Texture(), new Texture() };
        // The Banner is built through Engine.MakeAsset and then instantiated, so the checks run on
        // a copy.
        GameObject banner = Engine.MakeAsset(() =>
        {
            GameObject asset = new GameObject("Banner");
            Game.Set(Game.Set(Game.Set(asset.AddComponent<ItemClass>(), "_itemID", 3), "_itemName", "Banner"), "_itemTextures", variants);
            return asset;
        });
        ItemClass item = Object.Instantiate(banner).GetComponent<ItemClass>();
        Material material = item.GetComponent<Renderer>().material;
        // A new instance starts on variant 0.
        Assert.Same(variants[0], material.mainTexture);
        item.SetTexture(1);
        Assert.Same(variants[1], material.mainTexture);
        // With two variants, index 5 is out of range, so SetTexture logs a message and falls back
        // to variant 0.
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
    public void Job8_OpeningAChestInADungeonRoomSpawnsItsLootAboveIt()
    {
        EnterDungeon();
        CanLoot[] chests = Object.FindObjectsOfType<CanLoot>();
        CanLoot chest = chests[0];
        // Loot appears 2/3 of a unit above the chest's origin. Single below requires exactly one
        // item within 0.001 of that point.
        Vector3 lootPosition = chest.transform.position + new Vector3(0, 2f / 3, 0);
        LookFromItsCell(chest, new Vector3(0, 0.5f, 0));
        Assert.True(chest.GetComponent<Outline>().enabled);
        Assert.Equal("Crosshair_Open", Crosshair.name);
        Press(KeyCode.F);
        Assert.True(chest == null);
        ItemClass loot = Object.FindObjectsOfType<ItemClass>().Single(i => (i.transform.position - lootPosition).magnitude < 0.001f);
        Assert.Equal("Coin", loot.ItemName);

        // Turning off random loot and setting ID 1 makes this chest drop the Gem, which the
        // database maps to 1.
        Game.Set(Game.Set(chests[1], "_isRandomItem", false), "_lootItemID", 1);
        LookFromItsCell(chests[1], new Vector3(0, 0.5f, 0));
        Press(KeyCode.F);
        Assert.True(chests[1] == null);
        Assert.Contains(Object.FindObjectsOfType<ItemClass>(), i => i.ItemName == "Gem");
        Assert.Equal("", Errors);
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
            // Ten rounds exercise the random choice. Common gives only Coin, uncommon gives Gem or
            // Goblet (IDs 1 and 2), and rare gives only ID 1.
            Assert.Equal("Coin", database.GetRandomLootItem(LootGrade.common).name);
            Assert.Contains(database.GetRandomLootItem(LootGrade.uncommon).name, new[] { "Gem", "Goblet" });
            Assert.Contains(database.GetRandomLootID(LootGrade.uncommon), new[] { 1, 2 });
            Assert.Equal(1, database.GetRandomLootID(LootGrade.rare));
        }
        Assert.Equal("", Errors);

        // ID 3 is past the known items and -1 is negative. With the unknown name and the invalid
        // grade 7, these five calls each log one error line, and Errors joins those lines so the
        // split below counts 5.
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
        // The tick lets the destroy take effect before a second manager is created.
        Engine.Tick();
        ItemDatabaseManager empty = new GameObject("ItemDatabaseManager").AddComponent<ItemDatabaseManager>();
        Engine.Tick();
        // A database with no data warns, loads the default items and takes over as Instance.
        Assert.Contains("[Warning] Database was empty at runtime", Output.ToString());
        Assert.Same(empty, ItemDatabaseManager.Instance);
        Assert.Equal("Goblet", empty.GetPrefab_ByID(2).name);
    }
}
