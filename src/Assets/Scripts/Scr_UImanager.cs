/*
 * Persistent singleton for the player HUD: coin and level counters, a timed notification list, the
 * crosshair sprite and the Escape pause menu. Instance finds or creates the manager, and Awake
 * keeps the first one across scene loads and destroys later copies. Coin changes arrive through
 * the PlayerCoinManager static event while this component is enabled. Other scripts call
 * NotifyPlayer, SetCrosshair and UpdatePlayerLevel directly. Notifications are queued with their
 * Time.time stamp and pruned in Update, which rebuilds the text from the entries that remain.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_Manager : MonoBehaviour
{
    #region " Class Variables "

    //Instancing
    private static UI_Manager _instance;
    /// <summary>
    /// The scene is searched first. Only if no manager exists is a bare one created and made
    /// persistent, and that created one has none of its inspector references set.
    /// </summary>
    public static UI_Manager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UI_Manager>();

                if (_instance == null)
                {
                    GameObject gameObject = new GameObject(typeof(UI_Manager).Name);
                    _instance = gameObject.AddComponent<UI_Manager>();
                    DontDestroyOnLoad(gameObject);
                }
            }

            return _instance;
        }
    }
    #endregion

    #region " Inspector "

    [Header("UI")]
    [SerializeField] private Canvas _pauseScreen;

    [SerializeField] private Canvas _player_UI_Canvas;

    [SerializeField] private Image _coinUI;
    [SerializeField] private Image _notificationPanel;
    [SerializeField] private Image _crosshair;
    [SerializeField] private TextMeshProUGUI _playerLevel;

    [Header("Coin Management")]
    [SerializeField] private TextMeshProUGUI _coinCountText;
    [Space]
    [Header("Notification Management")]
    [SerializeField] private TextMeshProUGUI _playerNotification;

    [SerializeField] private int _notificationDysplayTime = 2;

    [Header("Crosshairs")]
    [SerializeField] private Sprite[] crosshairs;

    [Header("ESC Menu")]
    private bool _is_Esc_Menu_Enabled;
    #endregion

    #region " Methods "

    private void Awake()
    {
        // Whichever of Awake or the Instance getter runs first claims the slot. Any other
        // UI_Manager that wakes later destroys its own GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            if (_instance != this)
                Destroy(gameObject);
        }
    }

    public void EnableUI()
    {
        // Setting enabled changes only the Canvas component, so an inactive GameObject stays
        // inactive.
        if (!_player_UI_Canvas.isActiveAndEnabled)
        {
            Debug.Log("Enabling UI");
            _player_UI_Canvas.enabled = true;
        }
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static event from calling into
        // a disabled or destroyed manager.
        PlayerCoinManager.OnCoinCountChanged += UpdateCoinUI;
    }

    private void OnDisable()
    {
        PlayerCoinManager.OnCoinCountChanged -= UpdateCoinUI;
    }

    private void Start()
    {
        // Text fields left empty in the inspector are found by the CoinUI and NotifyUI tags.
        // _playerLevel has no such fallback and must be assigned.
        if(_coinCountText == null)
            _coinCountText = GameObject.FindGameObjectWithTag("CoinUI").GetComponent<TextMeshProUGUI>();

        if (_playerNotification == null)
            _playerNotification = GameObject.FindGameObjectWithTag("NotifyUI").GetComponent<TextMeshProUGUI>();

        _coinCountText.text = "Coin: 0";
        _playerNotification.text = "";
        _playerLevel.text = "0";
    }

    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            Toggle_ESC_Menu();
        }

        // The count is tested before pruning, so the frame that removes the last entry still
        // rewrites the text, to empty. Time.time stops advancing while timeScale is 0, so
        // notifications do not expire during the pause menu.
        if (_notificationQueue.Count > 0)
        {
            float currentTime = Time.time;

            // Remove outdated notifications
            while (_notificationQueue.Count > 0 && currentTime - _notificationQueue.Peek().Item2 >= _notificationDysplayTime)
            {
                // Entries are enqueued in time order, so only the front needs checking. With a 2 s
                // display time, a message queued at 10.0 is removed once Time.time reaches 12.0.
                _notificationQueue.Dequeue();
            }

            // Update the notification UI
            Update_NotificationUI();
        }
    }

    /// <summary>
    /// Values below 1000 are shown raw; from 1000 up the compact K/M form is used.
    /// </summary>
    public void UpdatePlayerLevel(int newPlayerLevel)
    {
        if (newPlayerLevel < 1000)
        {
            _playerLevel.text = $"{newPlayerLevel}";
        }
        else
        {
            _playerLevel.text = ConvertTo_CompactNotationFormat(newPlayerLevel);
        }
    }

    public void UpdateCoinUI(int newCoinCount)
    {
        if (newCoinCount < 1000)
        {
            _coinCountText.text = "Coins: " + newCoinCount.ToString();
        }
        else
        {
            _coinCountText.text = "Coins: " + ConvertTo_CompactNotationFormat(newCoinCount);
        }
    }

    /// <summary>
    /// Picks the unit and the number of decimal places by magnitude: 1234 gives 1.23K, 12345 gives
    /// 12.3K, 123456 gives 123K, and 2500000 gives 2.5M. Callers only pass values of 1000 or more.
    /// ToString uses the current culture's decimal separator.
    /// </summary>
    private string ConvertTo_CompactNotationFormat(int number)
    {
        // Define the compact notation format for thousands and millions
        if (number < 1000000)
        {
            if (number < 10000)
            {
                // Number is less than 10,000
                return (number / 1000.0).ToString("0.##") + "K"; // ex 9500 -> 9.5K
            }
            else if (number < 100000)
            {
                // Number is less than 100,000
                return (number / 1000.0).ToString("0.#") + "K"; // ex 95500 -> 95.5K
            }
            else
            {
                // Number is less than 1,000,000
                return (number / 1000.0).ToString("0") + "K"; // ex 560000 -> 560K
            }
        }
        else if (number < 10000000)
        {
            // Number is less than 10,000,000
            return (number / 1000000.0).ToString("0.##") + "M"; // ex 9500000 -> 9.5M
        }
        else if (number < 100000000)
        {
            // Number is less than 100,000,000
            return (number / 1000000.0).ToString("0.#") + "M"; // ex 95500000 -> 95.5M
        }
        else
        {
            // Number is 100,000,000 or larger
            return (number / 1000000.0).ToString("0") + "M"; // ex 560000000 -> 560M
        }
    }

    /// <summary>
    /// Coin pickup variant. The value follows the same under-1000 rule as the counters, so ("Gem",
    /// 1500) queues "- Gem: +1.5K Coins".
    /// </summary>
    public void NotifyPlayer(string itemName, int itemValue)
    {
        //Convert number for notification
        string itemValueCompactNotation = itemValue < 1000 ? itemValue.ToString() : ConvertTo_CompactNotationFormat(itemValue);

        // Create a new notification string with the item name and value
        string newItemNotification = "- " + itemName + ": +" + itemValueCompactNotation + " Coins\n";

        // Add timestamp to the notification
        float currentTime = Time.time;

        // Add the new notification to the queue
        _notificationQueue.Enqueue((newItemNotification, currentTime));

        // Update the notification UI
        Update_NotificationUI();
    }

    /// <summary>
    /// Free-text variant, marked with "-&gt;" instead of "-" in the shared queue.
    /// </summary>
    public void NotifyPlayer(string messege)
    {
        // Create a new notification string with the message
        string newItemNotification = "-> " + messege + "\n";

        // Add timestamp to the notification
        float currentTime = Time.time;

        // Add the new notification to the queue
        _notificationQueue.Enqueue((newItemNotification, currentTime));

        // Update the notification UI
        Update_NotificationUI();
    }

    private void Update_NotificationUI()
    {
        // Rebuilds the whole list oldest first. Each message already ends in a newline, so entries
        // land one per line.
        StringBuilder notificationText = new StringBuilder();

        foreach ((string, float) notificationItem in _notificationQueue)
        {
            string message = notificationItem.Item1;
            notificationText.Append(message);
        }

        _playerNotification.text = notificationText.ToString();
    }

    /// <summary>
    /// Resets to the default crosshair at index 0.
    /// </summary>
    public void SetCrosshair()
    {
        _crosshair.sprite = crosshairs[0];
    }

    public void SetCrosshair(ItemInteractionType type)
    {
        // Indices 0 to 2 are read, so the crosshairs array needs at least three sprites. AESTHETIC
        // and any unlisted type fall back to index 0.
        switch (type)
        {
            case ItemInteractionType.AESTHETIC:
                _crosshair.sprite = crosshairs[0];
                break;

            case ItemInteractionType.PICKUP:
                _crosshair.sprite = crosshairs[1];
                break;

            case ItemInteractionType.OPEN:
                _crosshair.sprite = crosshairs[2];
                break;

            default:
                _crosshair.sprite = crosshairs[0];
                break;
        }
    }

    #region " Esc And Pause Menu "
    public void Toggle_ESC_Menu()
    {
        // Pausing sets timeScale to 0, which freezes deltaTime-driven movement and tweens on
        // scaled time. Unpausing restores 1 and relocks the cursor for first-person look.
        if (_is_Esc_Menu_Enabled)
        {
            _is_Esc_Menu_Enabled = false;
            DisablePauseMenu();
            Time.timeScale = 1f;
        }
        else
        {
            _is_Esc_Menu_Enabled = true;
            EnablePauseMenu();
            Time.timeScale = 0f;
        }
    }

    private void EnablePauseMenu()
    {
        _pauseScreen.enabled = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void DisablePauseMenu()
    {
        _pauseScreen.enabled = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void ExitGame()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
    #endregion

    #endregion

    #region " Notificiaitons Fields "

    /// <summary>
    /// Each entry holds the message text and the Time.time at which it was queued. Update, both
    /// NotifyPlayer overloads and Update_NotificationUI share this queue.
    /// </summary>
    private Queue<(string, float)> _notificationQueue = new Queue<(string, float)>();
    #endregion
}
