/*
 * Interactable that raises the player's level by spending coins. Hovering toggles an outline,
 * which is added on first use. Interacting asks the coin manager to level up and reports the
 * outcome through the UI manager's notification queue.
 */
using UnityEngine;

public class PlayerLevelUp_Shop : MonoBehaviour, IInteractable
{
    [Header("Interaction Settings")]
    [SerializeField] private OutlineData _outlineData;
    private Outline _outlineComponent;
    private UI_Manager UImanager;
    private PlayerCoinManager CoinManager;
    private void Start()
    {
        // Both singletons are cached here, so OnInteract depends on Start having run before the
        // first interaction.
        UImanager = UI_Manager.Instance;
        CoinManager = PlayerCoinManager.Instance;
    }

    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            //Check if there is an Outline component if not add one
            if (!_outlineComponent)
            {
                _outlineComponent = gameObject.AddComponent<Outline>();
            }

            _outlineComponent.enabled = true;
        }
        else
        {
            if (_outlineComponent)
            {
                _outlineComponent.enabled = false;
            }
        }
    }

    public void OnInteract()
    {
        // A false result shows the coins still missing: for example, 100 needed with 40 held reads
        // 60.
        if (CoinManager.LevelPlayerWithCoins())
            UImanager.NotifyPlayer("Player Has Leveled Up!");
        else
            UImanager.NotifyPlayer($"You cant level up yet!\nCoins untill next level: {CoinManager.GetCoinsForNextlevel() - CoinManager.GetCurrentCoins()}");
    }
}
