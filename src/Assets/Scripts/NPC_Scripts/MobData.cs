/*
 * Editor asset of a mob's stats: maximum and current health (100 each by default) and attack
 * damage, range, height and sphere size (10, 1, 1 and 1). Each is exposed through a read-only
 * property, so code can read the asset's values but not set them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MobData", menuName = "ScriptableObjects/MobData", order = 4)]
public class MobData : ScriptableObject
{
    [Header("Health Settings")]
    [SerializeField] private float _maximumHealth = 100f;
    public float MaximumHealth => _maximumHealth;
    [SerializeField] private float _currentHealth = 100f;
    public float CurrentHealth => _currentHealth;

    [Header("Attack Settings")]
    [SerializeField] private float _attackDamage = 10f;
    public float AttackDamage => _attackDamage;
    [SerializeField] private float _attackRange = 1f;
    public float AttackRange => _attackRange;
    [SerializeField] private float _attackHeight = 1f;
    public float AttackHeight => _attackHeight;
    [SerializeField] private float _attackSphereCircumfrence = 1f;
    public float AttackSphereCircumfrence => _attackSphereCircumfrence;
}
