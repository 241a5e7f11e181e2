/*
 * Component holding an item's identity (ID and name set in the inspector), its classification
 * enums and its runtime inventory state, which other code reads through the getters and changes
 * through the two setters.
 */
using UnityEngine;

[System.Serializable]
public class Item : MonoBehaviour
{
    [SerializeField]
    private int _itemID;
    [SerializeField]
    private string _itemName;
    [SerializeField]
    private int _inventoryLocationID; //Always -1 unless in inventory, use this for interactions in inventories

    /// <summary>
    /// This field is not serialized, so it stays null until SetItemSprite is called at runtime.
    /// </summary>
    private Sprite _itemSprite;

    //ENUMS

    public enum ItemType { gun, consumable }
    public ItemType itemType;

    public enum LootGrade { common, uncommon, rare }
    public LootGrade itemLootGrade;

    public enum GunMagazineType { ball, stick }
    public GunMagazineType gunMagType;

    public enum WeaponSourceType { random, combined }
    public WeaponSourceType weaponSourceType;

    public bool hasBeenEquipped;

    public void SetInventoryPosition(int position) { _inventoryLocationID = position; } //Inventory
    public void SetItemSprite(Sprite sprite) { _itemSprite = sprite; } //Inventory visuals

    public int GetItemID() { return _itemID; }
    public string GetItemName() { return _itemName; }
    public int GetInventoryLocationID() { return _inventoryLocationID; }
    public Sprite GetItemSprite() { return _itemSprite; }

}
