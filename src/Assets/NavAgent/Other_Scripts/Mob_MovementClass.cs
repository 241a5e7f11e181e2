/*
 * Moves a mob straight at the player on its NavMeshAgent and reports through PlayerInRange whether
 * it has stopped near the player. It reads the attack range once from Mob_EntityClass and drives
 * that class's animator "isMoving" flag. MovementEnabled lets other code freeze the chase.
 */
using UnityEngine;
using UnityEngine.AI;

public class Mob_MovementClass : MonoBehaviour
{
    private SceneManager_Scr _sceneLoader;

    [SerializeField] private Mob_EntityClass _entityClass;
    [SerializeField] private NavMeshAgent _mobNavAgent;
    [SerializeField] private float _playerDistance;
    private float _attackRange = 0;

    public bool PlayerInRange { get; private set; } = false;
    private bool _canMove = true;

    private void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;

        // Serialized references take priority; GetComponent is only the fallback when none are
        // assigned in the inspector.
        _mobNavAgent = _mobNavAgent != null ? _mobNavAgent : gameObject.GetComponent<NavMeshAgent>();
        _entityClass = _entityClass != null ? _entityClass : gameObject.GetComponent<Mob_EntityClass>();
        // The attack range is copied once at Start, so later changes on Mob_EntityClass are not
        // picked up.
        _attackRange = _entityClass.AttackRange;
    }

    private void Update()
    {
        _playerDistance = Vector3.Distance(transform.position, _sceneLoader.GetPlayerPosition());
        // The mob chases while it is more than 2 + attack range away; with an attack range of 1.5
        // it stops at 3.5 units.
        if (_playerDistance > 2 + _attackRange && _canMove)
        {
            PlayerInRange = false;
            _mobNavAgent.isStopped = false;
            _mobNavAgent.SetDestination(_sceneLoader.GetPlayerPosition());
            _entityClass.ThisMobsAnimatior.SetBool("isMoving", true);
        }
        else
        {
            PlayerInRange = true;
            _mobNavAgent.isStopped = true;
            _entityClass.ThisMobsAnimatior.SetBool("isMoving", false);
        }
    }

    /// <summary>
    /// Only stores the flag; Update applies it on its next frame.
    /// </summary>
    public void MovementEnabled(bool canMove)
    {
        if (canMove)
        {
            _canMove = true;
            return;
        }
        _canMove = false;
    }
}
