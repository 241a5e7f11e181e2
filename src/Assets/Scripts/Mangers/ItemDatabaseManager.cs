/*
 * Persistent singleton holding an array of item prefabs whose indices serve as item IDs, plus
 * three loot tables of such IDs for common, uncommon and rare drops. Lookups go from ID to prefab,
 * from name to ID by scanning the prefabs, and from a loot grade to a random ID or prefab drawn
 * from the matching table. If the inspector array is null or empty, Start replaces it with data
 * loaded from Resources. Lookups made before Start see the array exactly as assigned.
 */
using UnityEngine;

public class ItemDatabaseManager : MonoBehaviour
{
    private static ItemDatabaseManager _instance;


    /* LOOT TABLE
     * IDs for:
     * Items
     * Rarities
     */
    [Header("Item Database")]
    [SerializeField]
    private GameObject[] _ItemDatabase;

    [Header("Loot Tables")]
    [Space]
    //COMMON
    [Header("Common Loot")]
    [SerializeField]
    private int[] _CommonLootTable;

    //Uncommon
    [Space]
    [SerializeField]
    private int[] _uncommonLootTable;

    //Rare
    [Space]
    [SerializeField]
    private int[] _rareLootTable;

 

    public static ItemDatabaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ItemDatabaseManager>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(ItemDatabaseManager).Name);
                    _instance = singletonObject.AddComponent<ItemDatabaseManager>();
                    DontDestroyOnLoad(singletonObject);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (_ItemDatabase == null || _ItemDatabase.Length == 0)
        {
            Debug.LogWarning("Database was empty at runtime or _itemDatabase was null,\nManually assigning prefabs. This may reduce performance.");
            GetDefaultDatabaseValues();
        }
    }

    public GameObject GetPrefab_ByID(int itemID)
    {
        // Valid IDs run from 0 to Length - 1, so with 5 prefabs an ID of 5 or -1 logs an error and
        // yields null.
        if (itemID < _ItemDatabase.Length && itemID >= 0)
        {
            return _ItemDatabase[itemID];
        }
        else
        {
            Debug.LogError("Item ID was outside the bounds of _Itemdatabase.Length\nReturning null");
            return null;
        }
    }

    public int GetID_ByName(string itemName)
    {
        // Linear scan that returns the first prefab whose name matches exactly and
        // case-sensitively, and -1 means no match; every prefab must carry the component read
        // here.
        foreach (GameObject item in _ItemDatabase)
        {
            if (item.GetComponent<ItemClass>().GetItemName() == itemName)
            {
                return item.GetComponent<ItemClass>().GetItemID();
            }
        }

        Debug.LogError($"No item found with Name: {itemName}.\nReturning -1 for ID.");
        return -1;
    }


    //############
    //RANDOM LOOT
    //############

    public GameObject GetRandomLootItem(LootGrade lootGrade)
    {
        // Random.Range with int bounds excludes the maximum, so the index lies in 0..Length-1; for
        // example, table {3, 7, 12} drawing index 1 returns the prefab at database index 7. Each
        // table must be non-empty and hold valid database indices.
        int ID = 0;
        switch (lootGrade)
        {
            case LootGrade.common:
                ID = _CommonLootTable[Random.Range(0, _CommonLootTable.Length)];
                return (_ItemDatabase[ID]);

            case LootGrade.uncommon:
                ID = _uncommonLootTable[Random.Range(0, _uncommonLootTable.Length)];
                return (_ItemDatabase[ID]);

            case LootGrade.rare:
                ID = _rareLootTable[Random.Range(0, _rareLootTable.Length)];
                return (_ItemDatabase[ID]);

            default:
                Debug.LogError($"Invalid Loot Grade: {lootGrade}\nReturning null");
                return null;

        }
    }

    public int GetRandomLootID(LootGrade lootGrade)
    {
        // Same draw as GetRandomLootItem, but it returns the ID itself and leaves the prefab
        // lookup to the caller.
        int ID = 0;
        switch (lootGrade)
        {
            case LootGrade.common:
                ID = _CommonLootTable[Random.Range(0, _CommonLootTable.Length)];
                return ID;

            case LootGrade.uncommon:
                ID = _uncommonLootTable[Random.Range(0, _uncommonLootTable.Length)];
                return ID;

            case LootGrade.rare:
                ID = _rareLootTable[Random.Range(0, _rareLootTable.Length)];
                return ID;

            default:
                Debug.LogError($"Invalid Loot Grade: {lootGrade}\nReturning -1");
                return -1;

        }
    }

    public void GetDefaultDatabaseValues() // Used to assign values to _ItemDatabase at runtime.
    {
        // The path is relative to a Resources folder, and the loaded asset's array replaces the
        // whole database.
        DefaultItemDatabaseData loadedData = Resources.Load<DefaultItemDatabaseData>("Scripts/Scriptable Objects/Debug/DefaultItemDatabaseArray");
        _ItemDatabase = loadedData.GetDatabaseValues();
    }
}
