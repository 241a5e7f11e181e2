/*
 * Persistent singleton that tracks the player's coin total and level. Both places that change the
 * total raise the static OnCoinCountChanged event with the new count, and level changes are pushed
 * to UI_Manager. LevelPlayerWithCoins spends the current cost to gain one level, then recomputes
 * the cost from the new level with a three-band quadratic formula. Start must run before
 * levelling, because it fetches the UI and editor managers.
 */
using UnityEngine;

public class PlayerCoinManager : MonoBehaviour
{
    private static PlayerCoinManager _instance;
    public static PlayerCoinManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerCoinManager>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject(typeof(PlayerCoinManager).Name);
                    _instance = singletonObject.AddComponent<PlayerCoinManager>();
                    DontDestroyOnLoad(singletonObject);
                }
            }
            return _instance;
        }
    }

    //Other Managers
    private EditorManager _debug_Settings;
    private UI_Manager _UIManager;

    //Coin Count Changed Event
    public delegate void CoinCountChanged(int newCoinCount);
    /// <summary>
    /// The event is static, so listeners subscribe without holding the instance, and Start fires it
    /// once with the starting total so they can show it.
    /// </summary>
    public static event CoinCountChanged OnCoinCountChanged;

    //Coin UI
    [Header("Coin UI")]
    [SerializeField] private Canvas _player_UI_Canvas;
    [SerializeField] private GameObject _coin_UI;

    //Player Level
    [Header("Player level")]
    private int _playerLevel = 0;




    [Space]
    //Player Total Coins
    [Header("Player Coins")]
    [SerializeField]
    private int _playerCurrentCoins;

    [SerializeField]
    private int _base_coins_for_level = 8;

    [SerializeField]
    private int _coinsForNextLevel = 10;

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

    public void EnableCoinUI()
    {
        // The canvas component is enabled and the coin object activated only when each is not
        // already on.
        if (!_player_UI_Canvas.isActiveAndEnabled)
        {
            Debug.Log("Enabling UI");
            _player_UI_Canvas.enabled = true;
        }

        if (!_coin_UI.activeInHierarchy)
        {
            _coin_UI.SetActive(true);
        }
    }

    void Start()
    {
        _debug_Settings = EditorManager.Instance;
        _UIManager = UI_Manager.Instance;


        //trigger event
        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
        _UIManager.UpdatePlayerLevel(_playerLevel);
    }

    void Update()
    {
        if (!_debug_Settings.Cheats_Enabled)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            AddCoins(10000);
        }
    }

    //Coins ######################################################################################################
    public void AddCoins(int coinsAmount)
    {
        // The amount is added as given, with no clamping, so a negative value lowers the total.
        _playerCurrentCoins += coinsAmount;
        OnCoinCountChanged?.Invoke(_playerCurrentCoins);
    }

    public int GetCurrentCoins()
    {
        return _playerCurrentCoins;
    }

    public int GetCoinsForNextlevel()
    {
        return _coinsForNextLevel;
    }

    public bool LevelPlayerWithCoins()
    {

        // Grants one level per call: for example, 25 coins against a cost of 10 gives level 1,
        // leaves 15 coins, and sets a new cost of 2.
        if (_playerCurrentCoins >= _coinsForNextLevel)
        {
            _playerLevel++;
            _UIManager.UpdatePlayerLevel(_playerLevel);
            _playerCurrentCoins -= _coinsForNextLevel;
            OnCoinCountChanged?.Invoke(_playerCurrentCoins);
            // This is computed after the increment, so the new cost depends on the level just
            // reached.
            _coinsForNextLevel = GetNewCoinTargetNumber();
            return true;
        }
        else
        {
            return false;
        }





    }

    private int GetNewCoinTargetNumber()
    {
        float coinMultiplier = 0;
        float coinAdditve = 0;

        if (_playerLevel <= 4)
        {
            coinMultiplier = 0.2429f;
            coinAdditve = 0;
        }

        else if (_playerLevel <= 10)
        {
            coinMultiplier = 0.11f;
            coinAdditve = 16.96f;
        }


        else
        {
            coinMultiplier = 0.05f;
            coinAdditve = 64.96f;
        }


        // Computes ceil(base × level² × multiplier + additive) with base 8: level 4 gives
        // ceil(31.09) = 32, level 5 gives ceil(22 + 16.96) = 39, and level 11 gives ceil(48.4 +
        // 64.96) = 114.
        return (Mathf.CeilToInt(_base_coins_for_level * Mathf.Pow(_playerLevel, 2) * coinMultiplier + coinAdditve));
    }
}
