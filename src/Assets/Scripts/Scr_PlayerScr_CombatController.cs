using System.Collections.Generic;
using UnityEngine;

public class PlayerScr_CombatController : MonoBehaviour
{
    [Header("Debug Settings")]
    [SerializeField]
    private bool _debugOn;

    [SerializeField]
    private float _attackRange = 2f; // The range in front of the player that can be attacked

    [SerializeField]
    private float _attackSphereCircumference = 0.5f; // The size of the sphere for detecting enemies

    [SerializeField]
    private float _attackDamage = 10f; // The damage dealt by the attack

    [Header("Animation Settings")]
    [SerializeField]
    private PlayerScr_AnimController _AnimController;

    [SerializeField]
    private bool _isDealingDamage;

    [SerializeField]
    private LayerMask _enemyLayer; // The layer mask to filter enemies

    /// <summary>
    /// Keyed by the component, so an enemy with several colliders takes damage once per swing.
    /// </summary>
    private HashSet<IHasHealth> damagedEnemies = new HashSet<IHasHealth>(); // Set to store the enemies that have been damaged

    public void SetDealingDamage(bool isDealingDamage)
    {
        _isDealingDamage = isDealingDamage;
    }

    void Update()
    {
        AnimatorStateInfo combatAnimInfo = _AnimController.GetStateInfo();
        // The attack state must be named AttackAnim1 on layer 0, and clicks are ignored while it
        // plays.
        bool attack1ClipIsActive = combatAnimInfo.IsName("AttackAnim1");

        if (Input.GetKeyDown(KeyCode.Mouse0) && !attack1ClipIsActive)
        {
            _AnimController.SetTrigger("Attack");
            // Clearing on each new swing lets every swing hit each enemy once.
            damagedEnemies.Clear(); // Clear the damagedEnemies set before each new active attack
        }
        // Check if the attack animations are playing
        if (attack1ClipIsActive)
        {
            float normalizedTime1 = combatAnimInfo.normalizedTime;
            // Check if the normalized time is within the desired range (0.3 - 0.42)
            if (normalizedTime1 >= 0.3f && normalizedTime1 <= 0.42f)
            {
                DealDamageInArea(); // Call the method to deal damage to multiple objects
            }
        }
    }

    private void DealDamageInArea()
    {
        // Calculate the position of the attack area
        Vector3 attackPosition = transform.position + transform.forward * _attackRange;

        // Find all objects within the attack area with the specified layer mask
        Collider[] colliders = Physics.OverlapSphere(attackPosition, _attackSphereCircumference, _enemyLayer);

        // Iterate over the colliders and deal damage to each object
        foreach (Collider collider in colliders)
        {
            // Check if the collider has an IHasHealth component
            if (collider.TryGetComponent<IHasHealth>(out IHasHealth enemy))
            {
                // Check if the enemy has already been damaged
                if (!damagedEnemies.Contains(enemy))
                {
                    // Deal damage to the current object
                    enemy.ChangeHealth(_attackDamage);

                    // Add the damaged enemy to the set
                    damagedEnemies.Add(enemy);

                    if(_debugOn)
                    {
                        Debug.Log("Dealt damage to " + collider.gameObject.name);
                    }
                }
            }
        }
    }

    // Visualize the attack area using Gizmos
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Same centre and radius as DealDamageInArea.
        Gizmos.DrawWireSphere(transform.position + transform.forward * _attackRange, _attackSphereCircumference);
    }
}
