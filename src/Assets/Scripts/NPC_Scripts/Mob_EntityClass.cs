/*
 * Runs a mob's health, navigation and attack loop. Start copies stats from MobData and subscribes
 * to the maze generator's nav-mesh event. A coroutine waits for that event before adding a
 * NavMeshAgent to a holder object, and until then Update returns early. Each frame, Update turns
 * on the mob by distance and runs the damage sphere. It then advances a small state machine held
 * in _thisMobsState, which Mob_State turns into agent and animator commands. Damage sets
 * TAKING_DAMAGE and starts HitReaction, which clears _canTakeDamage and _canAttack and later
 * restores them. Public methods can also toggle damage immunity and the damage sphere.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Outline))]
[RequireComponent(typeof(Animator))]
public class Mob_EntityClass : MonoBehaviour, IHasHealth
{
    /// <summary>
    /// Source of the health and attack values, which Start copies into the fields below.
    /// </summary>
    [SerializeField] private MobData _thisMobsData;
    #region Editor Manager Refeances
    private SceneManager_Scr _sceneLoader;
    private MazeGenerator _generator;
    private EditorManager _debug_Settings;

    #endregion
    #region Damage Outline Settings
    [Header("Outline Settings")]
    [SerializeField] private OutlineData _damageOutlineData;

    private Outline _outlineComponent;

    #endregion
    #region Anim Settings
    [Space(), Header("Anim Settings")]
    [SerializeField] private Animator _thisMobsAnimator;
    /// <summary>
    /// Exposed so Mob_MovementClass can drive the same animator's "isMoving" flag.
    /// </summary>
    public Animator ThisMobsAnimatior => _thisMobsAnimator;
    /// <summary>
    /// HitReaction picks a hit variant from 0 to this value minus one; at 0, no variant is set.
    /// </summary>
    [SerializeField] private int _numberOfHitAnims;
    #endregion
    #region Death Options
    [Space()]
    [SerializeField] private bool _changeModelOnDeath;
    [SerializeField] private GameObject _deadVersion;
    #endregion
    #region Health Settings
    [Space(), Header("Health Settings")]
    private float _maximumHealth = 1;
    [SerializeField] private float _currentHealth = 1;

    /// <summary>
    /// Gates damage in ChangeHealth. A hit clears it, and HitReaction or EnableTakeDamage sets it
    /// again.
    /// </summary>
    private bool _canTakeDamage = true;
    #endregion
    #region Attack Settings
    [Space(), Header("Attack Settings")]
    private float _attackRange = 0;
    public float AttackRange => _attackRange;
    private float _attackHeight = 1;
    /// <summary>
    /// Passed as the radius of the overlap sphere and of the gizmo sphere.
    /// </summary>
    private float _attackSphereCircumference = 0;
    private float _attackDamage = 0;

    [SerializeField] private LayerMask _playerLayer;
    /// <summary>
    /// Cleared during a hit reaction; CheckIfAttack will not enter ATTACKING while it is false.
    /// </summary>
    private bool _canAttack = true;
    #endregion
    #region Navigation Settings
    /// <summary>
    /// The NavMeshAgent is added to this holder and the mob is parented under it, so the agent
    /// moves the holder and the mob follows.
    /// </summary>
    [SerializeField] private GameObject _navMeshHolder;
    [SerializeField] private NavMeshAgent _mobNavAgent;
    [Header("Navigation Settings")]
    [SerializeField] private float _activationRadius = 16f;
    [SerializeField] private float _playerDetectionRadius = 8f;
    [SerializeField] private MobState _thisMobsState = MobState.NONE;

    private float _playerDistance;
    /// <summary>
    /// Set to 1 + attack range in Start; it is both the distance where chasing stops and the
    /// distance where attacking starts.
    /// </summary>
    private float _mobStopDistance;
    [SerializeField] private bool _entityIsEnabled = true;
    #endregion
    #region Debug
    [Header("Debug")]
    [SerializeField] private bool _castingSphere = false;
    #endregion

    #region Mob_State
    /// <summary>
    /// NONE is used while the mob is out of activation range, and Mob_State does nothing for it.
    /// </summary>
    private enum MobState
    {
        IDLE,
        MOVING,
        ATTACKING,
        TAKING_DAMAGE,
        NONE
    }
    #endregion

    #region Set Up
    /// <summary>
    /// Settings and the debug manager are fetched before the nav-mesh coroutine starts, because
    /// that coroutine reads _debug_Settings straight away.
    /// </summary>
    private void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;
        _generator = GameObject.FindGameObjectWithTag("MazeGenerator")?.GetComponent<MazeGenerator>();
        _debug_Settings = EditorManager.Instance;

        if (_generator != null)
        {
            // If no object is tagged MazeGenerator, nothing sets _genNavMeshCompleted, so no agent
            // is ever added and Update keeps returning early.
            _generator.OnMazeNavMeshSetupCompleted += MazeGenFinished_NavMeshSetUp;
        }

        _maximumHealth = _thisMobsData.MaximumHealth;
        _currentHealth = _thisMobsData.CurrentHealth;
        _attackDamage = _thisMobsData.AttackDamage;
        _attackRange = _thisMobsData.AttackRange;
        _attackHeight = _thisMobsData.AttackHeight;
        _attackSphereCircumference = _thisMobsData.AttackSphereCircumfrence;

        _thisMobsState = MobState.IDLE;
        // For example, an attack range of 2 gives a stop and attack distance of 3.
        _mobStopDistance = 1 + _attackRange;

        StartCoroutine(SetUpNavMeshAgent());

        if (_outlineComponent == null)
        {
            _outlineComponent = GetComponent<Outline>();
        }

        if (_damageOutlineData == null)
        {
            _damageOutlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
        }

        _damageOutlineData.SetOutlineValues(_outlineComponent, gameObject);
    }

    private void MazeGenFinished_NavMeshSetUp()
    {
        _genNavMeshCompleted = true;
    }

    private bool _genNavMeshCompleted = false;
    /// <summary>
    /// Creates a holder at the mob's position under the same parent and reparents the mob with
    /// world position kept. It then waits for the maze's nav mesh before adding the agent, so the
    /// agent only exists once there is a mesh to place it on.
    /// </summary>
    private IEnumerator SetUpNavMeshAgent()
    {
        if (_navMeshHolder == null)
        {
            if (_debug_Settings.Entity_Anim_DebugOn)
            {
                Debug.LogWarning("GameObject " + gameObject.name + " had no Nav Mesh Agent Holder,\nHolder empty has been created.");
            }
            _navMeshHolder = new GameObject("Nav_Mesh_Holder");
            _navMeshHolder.transform.SetParent(transform.parent, false);
            _navMeshHolder.transform.position = transform.position;
            transform.SetParent(_navMeshHolder.transform, true);
        }
        yield return new WaitUntil(() => _genNavMeshCompleted);
        _mobNavAgent = _navMeshHolder.AddComponent<NavMeshAgent>();
    }
    #endregion
    #region Health Controll

    /// <summary>
    /// Damage is ignored while _canTakeDamage is false, but healing always applies. For example, 10
    /// health taking 12 damage is clamped to 0 and the mob dies. Healing 8 by 5 with a maximum of
    /// 10 gives 10.
    /// </summary>
    public void ChangeHealth(float amount, bool isDamage = true)
    {
        // Damage
        if (isDamage && _canTakeDamage)
        {
            _canTakeDamage = false;
            _thisMobsState = MobState.TAKING_DAMAGE;
            // HitReaction starts before health is subtracted; if the hit is lethal, IsDead's
            // StopAllCoroutines ends it along with the object.
            StartCoroutine(HitReaction());
            _currentHealth -= amount;
            if (_currentHealth <= 0)
            {
                _currentHealth = 0;
                IsDead();
            }
        }
        // Health
        else if (!isDamage)
        {
            _currentHealth += amount;
            if (_currentHealth > _maximumHealth)
            {
                _currentHealth = _maximumHealth;
            }
        }
    }

    /// <summary>
    /// Uses realtime waits, so slow motion set through Time.timeScale does not stretch the flash or
    /// the recovery. Flags and the IDLE state come back either when the "TakeDamage" state is 90%
    /// played, or after a further 0.5 seconds if the animator is not in that state.
    /// </summary>
    private IEnumerator HitReaction()
    {
        _outlineComponent.enabled = true;

        // Hit animation Set up
        if (_numberOfHitAnims > 0)
        {
            // Random.Range with ints excludes the upper bound, so with 3 variants DamageState is
            // 0, 1 or 2.
            _thisMobsAnimator.SetFloat("DamageState", Random.Range(0, _numberOfHitAnims));
        }

        _thisMobsAnimator.SetTrigger("TakenDamage");
        _canAttack = false;
        yield return new WaitForSecondsRealtime(0.5f);
        _outlineComponent.enabled = false;
        if (_thisMobsAnimator.GetCurrentAnimatorStateInfo(0).IsName("TakeDamage"))
        {
            yield return new WaitUntil(() => _thisMobsAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f);
            _canTakeDamage = true;
            _canAttack = true;
            _thisMobsState = MobState.IDLE;
        }
        else
        {
            if (_debug_Settings.Entity_Anim_DebugOn)
            {
                Debug.LogWarning("No Anim Called 'TakeDamage'\nWas this blend tree not set up in " + gameObject.name + "'s Animator?");
            }
            yield return new WaitForSecondsRealtime(0.5f);
            _canTakeDamage = true;
            _canAttack = true;
            _thisMobsState = MobState.IDLE;
        }
    }

    /// <summary>
    /// Unsubscribes from the generator and stops coroutines before destroying the object,
    /// optionally leaving a dead model at the same pose.
    /// </summary>
    public void IsDead()
    {
        if (_generator != null)
        {
            _generator.OnMazeNavMeshSetupCompleted -= MazeGenFinished_NavMeshSetUp;
        }
        StopAllCoroutines();

        if (_changeModelOnDeath)
        {
            Instantiate(_deadVersion, transform.position, transform.rotation);
        }
        Destroy(gameObject);
    }
    #endregion

    #region Update
    /// <summary>
    /// Damage sphere checks run every frame, even while attacking or reacting to a hit. Detection
    /// runs before the attack check, so being within stop distance with _canAttack overrides MOVING
    /// with ATTACKING.
    /// </summary>
    private void Update()
    {
        _playerDistance = Vector3.Distance(transform.position, _sceneLoader.GetPlayerPosition());

        CheckIfMobEnabled();
        if (!_entityIsEnabled || _mobNavAgent == null) { return; }
        DamageSphereCast();

        if (_thisMobsState == MobState.ATTACKING)
        {
            CheckAnimationCompletion();
            return;
        }
        if (_thisMobsState == MobState.TAKING_DAMAGE)
        {
            Mob_State();
            return;
        }
        CheckIfDetectPlayer();

        CheckIfAttack(_playerDistance);

        Mob_State();
    }
    #endregion
    #region Check Behavior
    // Check if enabled
    private void CheckIfMobEnabled()
    {
        // Turning off sets NONE, so when the player comes back the state stays NONE until
        // CheckIfDetectPlayer runs in a later Update.
        if (!_entityIsEnabled && _playerDistance <= _activationRadius)
        {
            _entityIsEnabled = true;
            return;
        }

        if (_playerDistance > _activationRadius)
        {
            _entityIsEnabled = false;
            _thisMobsState = MobState.NONE;
        }
    }

    // Check if animations finished
    private void CheckAnimationCompletion()
    {
        // ATTACKING ends once "AttackAnimation" is 98% played, or as soon as the animator's base
        // layer is in any other state.
        AnimatorStateInfo _animInfo = _thisMobsAnimator.GetCurrentAnimatorStateInfo(0);
        float _normalizedTime = _animInfo.normalizedTime;
        bool _attackAnimActive = _animInfo.IsName("AttackAnimation");

        // Anim play compleate
        if (_attackAnimActive && _normalizedTime >= 0.98)
        {
            _thisMobsState = MobState.IDLE;
            return;
        }
        // Anim Interrupted
        else if (!_attackAnimActive)
        {
            _thisMobsState = MobState.IDLE;
        }
    }

    // Check if player in detection range
    private void CheckIfDetectPlayer()
    {
        // Chooses only between MOVING and IDLE; CheckIfAttack may then replace the result.
        if (_playerDistance <= _playerDetectionRadius)
        {
            _thisMobsState = MobState.MOVING;
            return;
        }
        _thisMobsState = MobState.IDLE;
    }

    // Check if player in attack range
    private void CheckIfAttack(float distanceToPlayer)
    {
        // With an attack range of 2, the mob attacks at 3 units or closer, provided it is not
        // recovering from a hit.
        if (distanceToPlayer <= _mobStopDistance && _canAttack)
        {
            _thisMobsState = MobState.ATTACKING;
        }
    }
    #endregion
    #region Attack System
    // Damage sphere cast start
    public void CastDamageSphere()
    {
        _castingSphere = true;
    }

    // Damage sphere cast stop
    public void StopDamageSphere()
    {
        // Clearing _playerHit allows the next activation to deal damage again.
        _castingSphere = false;
        _playerHit = false;
    }

    private bool _playerHit = false;
    // Sphere cast damage
    private void DamageSphereCast()
    {
        if (_castingSphere)
        {
            if (_playerHit) { return; }
            var _playerCollider = Physics.OverlapSphere(transform.position + (transform.forward * _attackRange) + (transform.up * _attackHeight), _attackSphereCircumference, _playerLayer);
            foreach (var item in _playerCollider)
            {
                if (item.TryGetComponent<IHasHealth>(out var health))
                {
                    health.ChangeHealth(_attackDamage);
                    _playerHit = true;
                }
            }
        }
        else
        {
            _playerHit = false;
        }
    }

    // Gizmo draw
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 1);
        // Draws the same centre and radius that DamageSphereCast uses, so the hit volume can be
        // checked in the scene view.
        Gizmos.DrawWireSphere(transform.position + (transform.forward * _attackRange) + (transform.up * _attackHeight), _attackSphereCircumference);
    }
    #endregion

    #region Mob Take Damage
    // Disable taking damage (Anim Calls)
    public void DisableTakeDamage()
    {
        // Shares _canTakeDamage with HitReaction, which sets it back to true when its recovery
        // finishes.
        _canTakeDamage = false;
    }

    // Enable taking damage (Anim Calls)
    public void EnableTakeDamage()
    {
        _canTakeDamage = true;
    }
    #endregion
    #region Mob Enum Controll
    /// <summary>
    /// Update only reaches the ATTACKING case on the frame CheckIfAttack sets it, because on later
    /// frames the ATTACKING branch returns first; so "Attacked" is triggered once per attack.
    /// </summary>
    private void Mob_State()
    {
        switch (_thisMobsState)
        {
            case MobState.IDLE:
                IdleMob();
                break;
            case MobState.MOVING:
                MoveMob();
                break;
            case MobState.TAKING_DAMAGE:
                _mobNavAgent.isStopped = true;
                _thisMobsAnimator.SetBool("isMoving", false);
                break;
            case MobState.ATTACKING:
                _mobNavAgent.isStopped = true;
                _thisMobsAnimator.SetBool("isMoving", false);
                MobAttack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears leftover triggers so a stale hit or attack does not play later, then rechecks
    /// detection, which may switch to MOVING.
    /// </summary>
    private void IdleMob()
    {
        _mobNavAgent.isStopped = true;
        _thisMobsAnimator.ResetTrigger("TakenDamage");
        _thisMobsAnimator.ResetTrigger("Attacked");
        _thisMobsAnimator.SetBool("isMoving", false);
        CheckIfDetectPlayer();
    }

    private void MobAttack()
    {
        _thisMobsAnimator.SetTrigger("Attacked");
    }

    /// <summary>
    /// Uses the same stop distance as CheckIfAttack, so the mob halts exactly where it becomes able
    /// to attack.
    /// </summary>
    private void MoveMob()
    {
        if (_playerDistance > _mobStopDistance)
        {
            _mobNavAgent.isStopped = false;
            _mobNavAgent.SetDestination(_sceneLoader.GetPlayerPosition());
            _thisMobsAnimator.SetBool("isMoving", true);
            return;
        }
        _mobNavAgent.isStopped = true;
        _thisMobsAnimator.SetBool("isMoving", false);
    }
    #endregion
}
