/*
 * Turns a container into a one-shot loot source. Awake applies the outline styling. Start picks
 * the item ID and fetches the UI manager. IsBeingHighlighted toggles the outline and crosshair and
 * records whether the object is currently interactable. OnInteract only acts after a highlight has
 * set that state and on the frame F is released: it spawns the prefab looked up by ID in
 * ItemDatabaseManager and then destroys this container.
 */
using UnityEngine;

[RequireComponent(typeof(Outline))]
public class CanLoot : MonoBehaviour, IInteractable
{
    #region Outline Settings
    [Header("Outline Settings")]
    [SerializeField] private OutlineData _outlineData;

    private Outline _outlineComponent;
    /// <summary>
    /// Set by IsBeingHighlighted and required by OnInteract, so the container can only be opened
    /// while it is hovered.
    /// </summary>
    private bool _currentlyInteractable = false;
    #endregion
    #region Loot Settings
    [Header("Loot Spawn Settings")]
    [SerializeField] private int _lootItemID = 6;
    [SerializeField] private bool _randomSpawnRotation = true;
    [SerializeField] private bool _isRandomItem = false;

    private Quaternion _spawnRotation;
    #endregion
    #region Manager Refrence
    private UI_Manager _UIManager;
    #endregion

    #region Set Up
    /// <summary>
    /// If no OutlineData is assigned, the default asset is loaded from Resources so
    /// SetOutlineValues always receives data.
    /// </summary>
    private void Awake()
    {
        if (_outlineComponent == null)
        {
            _outlineComponent = GetComponent<Outline>();
        }

        if (_outlineData == null)
        {
            _outlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
        }

        _outlineData.SetOutlineValues(_outlineComponent, gameObject);
    }
    private void Start()
    {
        // The UI manager is only fetched here, so the highlight and interact methods depend on
        // Start having already run.
        _UIManager = UI_Manager.Instance;

        if (_isRandomItem)
        {
            _lootItemID = ItemDatabaseManager.Instance.GetRandomLootID(LootGrade.common);
        }
    }
    #endregion

    #region Interact
    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            // Adds an Outline at runtime if the required one is missing, so enabling it below
            // cannot hit a null reference.
            if (!_outlineComponent) { _outlineComponent = gameObject.AddComponent<Outline>(); }

            _outlineComponent.enabled = true;
            _currentlyInteractable = true;
            _UIManager.SetCrosshair(ItemInteractionType.OPEN);
        }
        else
        {
            if (_outlineComponent)
            {
                _outlineComponent.enabled = false;
                _currentlyInteractable = false;
                _UIManager.SetCrosshair();
            }
        }
    }

    public void OnInteract()
    {
        // Input.GetKeyUp is true only on the frame F is released, so loot spawns only when this is
        // called on that frame while highlighted.
        if (_currentlyInteractable && Input.GetKeyUp(KeyCode.F))
        {
            _UIManager.SetCrosshair();
            if (_randomSpawnRotation)
            {
                _spawnRotation = Random.rotation;
            }
            else
            {
                _spawnRotation = transform.rotation;
            }
            // Vector3.up / 3 * 2 lifts the spawn point by about 0.67 units; for example, a
            // container at y = 1 spawns its item at about y = 1.67.
            Instantiate(ItemDatabaseManager.Instance.GetPrefab_ByID(_lootItemID), transform.position + Vector3.up / 3 * 2, _spawnRotation);
            // The container is removed right after spawning, so each one yields loot only once.
            Destroy(gameObject);
        }
    }
    #endregion
}
