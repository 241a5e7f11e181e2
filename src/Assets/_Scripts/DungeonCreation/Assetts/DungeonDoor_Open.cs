using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Outline))]
public class DungeonDoor_Open : MonoBehaviour, IInteractable
{
    [Header("Door Rotation Settings")]
    //the center of rotation of the door, so the door can have a custom pivot point if need
    GameObject _doorPositionEmpty; 
    [SerializeField] Transform _door;
    //is the door already open
    [Space] 
    bool _doorOpen; 
    [Space]
    [SerializeField] float _openDuration = 2;
    //how long the door will take to open, to allow for the player to barge the door when running into play
    [SerializeField] float _defaultDoorOpenDuration = 1; 
    [SerializeField] float _sprintingDoorOpenDuration = 0.1f; 
    //the angle the door will swing to when being opened
    [Space]
    [SerializeField] float _angle =120f; 

    //InteractableItem Settings
    [Header("Interaction Settings")]
    [SerializeField] bool _isInteractableItem; //can the door be opened and closed

    //object do be highlightined
    [SerializeField] OutlineData _outlineData;
    Outline _outlineComponent;

    //references to other scripts
    SceneManager_Scr Scene_Loader; //used for the getplayerposition func
    UI_Manager _UIManager;
    GameObject _playerObj;
    private FirstPersonPlayerMovement _playerMovementScript;
    private CameraActions _playerCameraActionsScript;

    bool _currentlyInteractable;

    bool _isbarging;
    void Awake()
    {
        // Any Transform assigned in the inspector is replaced here, so the door always rotates
        // itself.
        _door = this.gameObject.transform; //sets the object pos to empty and child to rotate for nice rotation while keeping original local pos

        // The pivot marker is a sibling, not a child, so it keeps the closed pose while the door
        // turns and the side test stays stable at any door angle. It copies the door's position
        // but keeps identity local rotation, so its right axis is the parent's right axis.
        _doorPositionEmpty = new GameObject("_doorPosition");
        _doorPositionEmpty.transform.SetParent(this.transform.parent, false);
        _doorPositionEmpty.transform.position = this.transform.position;



        if (_isInteractableItem)
        {
            if (_outlineComponent == null)
                _outlineComponent = GetComponent<Outline>();

            if (_outlineData == null)
                _outlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
            _outlineData.SetOutlineValues(_outlineComponent, this.gameObject);
        }
    }
    private void Start()
    {
        Scene_Loader = SceneManager_Scr.Instance;
        _UIManager = UI_Manager.Instance;

        // An object tagged Player must exist at Start and must carry the movement and camera
        // scripts, or later calls throw.
        _playerObj = GameObject.FindGameObjectWithTag("Player");

        _playerMovementScript = _playerObj.GetComponent<FirstPersonPlayerMovement>();
        _playerCameraActionsScript = _playerObj.GetComponent<CameraActions>();
    }

    //for neatness functions for highlighting and interacting
    #region IntractionFuncs
    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver && _isInteractableItem)
        {
            if (!_outlineComponent)
                _outlineComponent = this.gameObject.AddComponent<Outline>();
            _outlineComponent.enabled = true;
            _currentlyInteractable = true;
            _UIManager.SetCrosshair(ItemInteractionType.OPEN);
        }
        else if (_outlineComponent)
        {
            _outlineComponent.enabled = false;
            _currentlyInteractable = false;
            _UIManager.SetCrosshair();

        }
    }

    public void OnInteract()
    {
        // This flag is set only by IsBeingHighlighted, so interaction works only while the door is
        // highlighted.
        if (!_currentlyInteractable) return;

        _UIManager.SetCrosshair();

        // Open time is _openDuration times this factor. With defaults that is 2 x 1 = 2 s walking
        // and 2 x 0.1 = 0.2 s sprinting.
        float effectiveDoorOpenDuration = _defaultDoorOpenDuration;

        bool isPlayerRunning = _playerMovementScript.IsSprinting;

        if (isPlayerRunning)
        {
            effectiveDoorOpenDuration = _sprintingDoorOpenDuration;
        }

        // Closing ignores sprinting and always takes half of _openDuration (1 s with defaults) to
        // rotate back to 0.
        if (_doorOpen)
        {
            //close door
            RotateDoor(transform.localEulerAngles.y, 0, _openDuration *0.5f);
            _doorOpen = false;
            _isbarging = false;
            return;
        }
            

        // The barge animation plays on every open, sprinting or not; the camera shake is added
        // only when sprinting.
        DoorBarge();

        if (isPlayerRunning)
            _playerCameraActionsScript.ShakeCamera(0.5f, 1f, 10f, 10, 90f);

        // A player right of the pivot swings the door to -_angle, otherwise to +_angle, so the
        // swing direction depends on the player's side.
        if (IsPlayerOnRightSide(Scene_Loader.GetPlayerPosition()))
        {
            RotateDoor(transform.localEulerAngles.y, -1 * _angle, _openDuration * effectiveDoorOpenDuration);
            _doorOpen = true;
            return;
        }

        RotateDoor(transform.localEulerAngles.y, _angle, _openDuration * effectiveDoorOpenDuration);
        _doorOpen = true;
    }
    #endregion
    #region Door_Movement

    //called by interact
    public void RotateDoor(float startYRotation, float endYRotation, float duration)
    {
        //starting rotation
        transform.DOKill();
        // Any running tween is killed first so a close started mid-open does not fight it.
        // localEulerAngles.y reads 0 to 360, so a door at -120 reports 240, and snapping to that
        // leaves the pose unchanged.
        transform.localRotation = Quaternion.Euler(0f, startYRotation, 0f);
        transform.DOLocalRotate(new Vector3(0, endYRotation, 0), duration).SetEase(Ease.InOutQuad);
    }
    /// <summary>
    /// Works out if the pos is on the right side of the door transformh
    /// </summary>
    public bool IsPlayerOnRightSide(Vector3 playerPos)
    {

 
        // The right side normal using the right vector
        Vector3 rightSideNormal = _doorPositionEmpty.transform.right;

        // Calculate the vector from the door position to the player position
        Vector3 doorToPlayerVector = playerPos - _doorPositionEmpty.transform.position;

        // Calculate the dot product between the normal and the vector from the door to the player
        float dotProduct = Vector3.Dot(rightSideNormal, doorToPlayerVector);

        // If dot product is positive, the player is on the right side of the door
        // If dot product is negative, the player is on the left side of the door
        return dotProduct > 0;
    }

    /// <summary>
    /// This needs a trigger collider on the door. A sprinting player hitting a closed door opens it
    /// here without the highlight, always at sprint speed: 2 x 0.1 = 0.2 s with defaults.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;


        float effectiveDoorOpenDuration = _sprintingDoorOpenDuration;

        bool isPlayerRunning = _playerMovementScript.IsSprinting;


        if (isPlayerRunning == true && _doorOpen == false)
        {
            DoorBarge();

            if (isPlayerRunning)
                _playerCameraActionsScript.ShakeCamera(0.5f, 1f, 10f, 10, 90f);

            if (IsPlayerOnRightSide(Scene_Loader.GetPlayerPosition()))
            {
                RotateDoor(transform.localEulerAngles.y, -1 * _angle, _openDuration * effectiveDoorOpenDuration);
                _doorOpen = true;
                return;
            }

            RotateDoor(transform.localEulerAngles.y, _angle, _openDuration * effectiveDoorOpenDuration);
            _doorOpen = true;
        }
    }
    private void DoorBarge()
    {
        if (_isbarging)
            return;      

        // The player object must carry PlayerScr_AnimController, which is looked up on every call.
        _playerObj.GetComponent<PlayerScr_AnimController>().DoorBargeAnimPlay();



    }
    #endregion
}
