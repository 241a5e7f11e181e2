using UnityEngine;

public class PlayerScr_HealthController : MonoBehaviour, IHasHealth
{
    [SerializeField]
    private float _maximumHealth = 100;

    [SerializeField]
    private float _currentHealth = 1;


    // Start is called before the first frame update
    void Start()
    {
        Resethealth();
    }

    public void Resethealth()
    {
        _currentHealth = _maximumHealth;
    }

    /// <summary>
    /// amount is expected positive, and isDamage picks the direction. Health is kept within 0 to
    /// _maximumHealth.
    /// </summary>
    public void ChangeHealth(float amount, bool isDamage = true)
    {
        if (isDamage)
        {
            // Decrease the current health by the given amount
            _currentHealth -= amount;

            // Clamp the current health to ensure it doesn't go below zero
            if (_currentHealth <= 0)
            {
                _currentHealth = 0;
                // Reaching zero sends the player to the overworld and refills health straight
                // away, so health does not stay at 0.
                IsDead();
            }
        }
        else
        {
            // Increase the current health by the given amount
            _currentHealth += amount;

            // Clamp the current health to ensure it doesn't exceed the maximum health
            if (_currentHealth > _maximumHealth)
            {
                _currentHealth = _maximumHealth;
            }
        }
        
    }

    public void IsDead()
    {
        SceneManager_Scr.Instance.ReturnPlayerToOverworld();
        Resethealth();
    }
}
