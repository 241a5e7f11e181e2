/*
 * Describes a world item by ID, name, description and value. In Awake it checks required data,
 * applies outline styling when the item is interactable, and picks a random or default texture
 * variant. Hover handling shows the outline and sets the crosshair to match the item's interaction
 * type. Interacting with a PICKUP item adds its value as coins, notifies the player and destroys
 * the item.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Renderer))]
public class ItemClass : MonoBehaviour, IInteractable
{
    #region Base Item values
    [Header("Base Item values:")]
    [SerializeField] private int _itemID = -1;
    [SerializeField] private string _itemName = "Unassigned";
    [SerializeField] private string _itemDescription = "";
    /// <summary>
    /// Added as coins on pickup; a negative value is reported only for PICKUP items.
    /// </summary>
    [SerializeField] private int _itemValue = -1;

    public int ItemID => _itemID;
    public string ItemName => _itemName;
    public string ItemDescription => _itemDescription;
    public int ItemValue => _itemValue;
    #endregion


    #region Texture Variaton Options
    // Option:
    #region Texture Variaton Options
    [Header("Texture Variation Options:")]
    [SerializeField] private bool _randomTwxtureOnSpawn = false;

    [SerializeField] private Texture[] _itemTextures;
    /// <summary>
    /// Index into _itemTextures; an index past the end falls back to 0 in SetTexture.
    /// </summary>
    [SerializeField] private int _defaultVeriant_ID = 0;
    /// <summary>
    /// Cleared in Awake when there are no textures, which skips the default texture and makes
    /// SetTexture log an error.
    /// </summary>
    private bool _usesDefalutVarientTexture = true;

    private Renderer _thisRenderer;
    #endregion
    #endregion
    #region Interaction Settings
    // Option
    #region Interaction Options
    [Header("Interaction Settings")]
    [SerializeField] private bool _isInteractableItem;
    [SerializeField] private ItemInteractionType _itemType;
    [SerializeField] private OutlineData _outlineData;

    private Outline _outlineComponent;
    #endregion
    #endregion
    #region Use in World Settings
    // Option
    #region Item Spawn Options
    [Header("Item Spawn Options")]
    [SerializeField] private bool _randomRotation_OnSpawn = false;

    public bool RandomRotation_OnSpawn => _randomRotation_OnSpawn;
    #endregion
    #endregion
    #region Manager Refrence
    [Header("Manager Refrence")]
    [SerializeField] private UI_Manager _UIManager;
    #endregion


    #region Set Up
    /// <summary>
    /// Random texturing takes priority over the default variant; the default is applied only when
    /// random is off and textures exist.
    /// </summary>
    private void Awake()
    {
        CheckRequredData();

        _UIManager = UI_Manager.Instance;

        if (_isInteractableItem)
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

        _thisRenderer = GetComponent<Renderer>();

        if (_itemTextures.Length < 1)
        {
            _usesDefalutVarientTexture = false;
        }

        if (_randomTwxtureOnSpawn)
        {
            SetRandomTexture();
        }
        else if (_usesDefalutVarientTexture)
        {
            SetTexture(_defaultVeriant_ID);
        }
    }

    // Use when checking item name to ID and vice versa
    public string GetItemName()
    {
        return _itemName;
    }
    public int GetItemID()
    {
        return _itemID;
    }

    /// <summary>
    /// Builds a single error line and logs it only if at least one problem was counted. For
    /// example, ID -1, name "Sword", type PICKUP and value -1 give "Item Sword: has not been
    /// assigned: 'ID'  'Value'" with a count of 2. It is virtual so subclasses can override the
    /// check.
    /// </summary>
    protected virtual void CheckRequredData()
    {
        string _errors = "Item ";
        int _errorCount = 0;
        if (_itemID < 0)
        {
            if (_itemName == "Unassigned" || string.IsNullOrEmpty(_itemName))
            {
                _errors += gameObject.name + ": has not been assigned: 'ID' 'Name'";
                _errorCount++;
            }
            else
            {
                _errors += _itemName + ": has not been assigned: 'ID' ";
                _errorCount++;
            }
        }
        else
        {
            if (_itemName == "Unassigned" || string.IsNullOrEmpty(_itemName))
            {
                _errors += gameObject.name + ": has not been assigned: 'Name' ";
                _errorCount++;
            }
            else
            {
                _errors += _itemName + ": has not been assigned: ";
            }
        }
        if (_itemValue < 0 && _itemType == ItemInteractionType.PICKUP) { _errors += " 'Value'"; _errorCount++; }

        if (_errorCount > 0) { Debug.LogError(_errors); }
    }

    public void SetRandomTexture()
    {
        // Random.Range with ints excludes the upper bound, so every index in the array can be
        // picked.
        _thisRenderer.material.mainTexture = _itemTextures[Random.Range(0, _itemTextures.Length)];
    }

    /// <summary>
    /// An index past the end logs an error and uses texture 0; for example, 5 with three textures
    /// becomes 0.
    /// </summary>
    public void SetTexture(int _default_ID)
    {
        if (!_usesDefalutVarientTexture || _itemTextures.Length < 1)
        {
            Debug.LogError("Item has no varient texturs");
            return;
        }
        if (_default_ID >= _itemTextures.Length)
        {
            Debug.LogError(string.Format("default_ID of {0} was higher than veriant array length.\nID given: {1}\nMax ID: {2}\nUsing texture '0'.", _itemName, _default_ID, _itemTextures.Length));
            _default_ID = 0;
        }

        _thisRenderer.material.mainTexture = _itemTextures[_default_ID];
    }
    #endregion

    #region Handle Item Interactions
    /// <summary>
    /// Only PICKUP items react here; coins are added before the player is notified, and the item is
    /// then destroyed.
    /// </summary>
    public void OnInteract()
    {
        if (_itemType == ItemInteractionType.PICKUP)
        {
            _UIManager.SetCrosshair();
            PlayerCoinManager.Instance.AddCoins(_itemValue);
            UI_Manager.Instance.NotifyPlayer(_itemName, _itemValue);
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Re-reads the Outline on every call and adds one if it is missing. Items that are not
    /// interactable always take the else branch, so hovering them resets the crosshair.
    /// </summary>
    public void IsBeingHighlighted(bool hoveredOver)
    {
        _outlineComponent = GetComponent<Outline>();

        if (hoveredOver && _isInteractableItem)
        {
            if (_outlineComponent == null) { _outlineComponent = gameObject.AddComponent<Outline>(); }
            _outlineComponent.enabled = true;
            _UIManager.SetCrosshair(_itemType);
        }
        else
        {
            if (_outlineComponent != null) { _outlineComponent.enabled = false; }
            _UIManager.SetCrosshair();
        }
    }
    #endregion
}
