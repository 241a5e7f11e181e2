using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class FirstPersonPlayerMovement : MonoBehaviour
{
    [Header("Camera Movement")]

    [SerializeField]
    [Range(1, 500)]
    private float _mouseSensitivityX = 100f;

    [SerializeField]
    [Range(1, 500)]
    private float _mouseSensitivityY = 100f;

    [SerializeField]
    private float _rotationSmoothing = 10f;

    [SerializeField]
    private bool _enableHeadBobbing = true;

    [SerializeField]
    private float _bobFrequency = 2f;

    [SerializeField]
    private float _bobMagnitude = 0.05f;

    [SerializeField]
    private Transform _playerCamera;

    private float _currentXRotation = 0f;

    private float _currentYRotation = 0f;

    //Camera Logic
    public Vector3 _originalCameraPosition { get; private set; }


    [Header("Player Movement")]

    [SerializeField]
    private float _baseSpeed = 6f;

    [SerializeField]
    private float _gravity = -9.81f;

    [SerializeField]
    private float _finalSpeed;

    //Controller
    private CharacterController _controller;

    // Internal rotation value for up/down
    private float _xRotation = 0f;

    // Vector for gravity
    private Vector3 _velocity;

    [Header("Sprint Controls")]

    [SerializeField]
    private float _sprintSpeedIncrease = 1.5f;

    [SerializeField]
    private float _BobFrequencyMultiplyer = 1.5f;

    /// <summary>
    /// Runtime bob multipliers. Set to the serialized values while sprinting with bobbing on, and
    /// to 1 otherwise.
    /// </summary>
    private float _bobFrequencyMultiplyer = 1.5f;

    [SerializeField]
    private float _BobMagnitudeMultiplyer = 1.5f;

    private float _bobMagnitudeMultiplyer = 1.5f;

    // Public properties to access the state
    public bool IsIdle { get; private set; }
    public bool IsSprinting { get; private set; }

    /// <summary>
    /// Only the vertical component of this vector is ever changed.
    /// </summary>
    public Vector3 GetPlayerVelocity()
    {
        return _velocity;
    }

    void Start()
    {
        _controller = GetComponent<CharacterController>();
        // Rest position for head bob, captured once.
        _originalCameraPosition = _playerCamera.localPosition;
        // Lock cursor to center of screen and hide it
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        // Get mouse input
        float mouseX = Input.GetAxis("Mouse X") * _mouseSensitivityX * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * _mouseSensitivityY * Time.deltaTime;

        _xRotation -= mouseY;
        // Pitch is limited to 80 degrees up and 60 down. Negative X looks up.
        _xRotation = Mathf.Clamp(_xRotation, -80f, 60f);

        // Smoothly interpolate to the target rotation
        _currentXRotation = Mathf.Lerp(_currentXRotation, _xRotation, _rotationSmoothing * Time.deltaTime);
        _playerCamera.localRotation = Quaternion.Euler(_currentXRotation, 0f, 0f);

        _currentYRotation += mouseX;
        transform.rotation = Quaternion.Euler(0f, _currentYRotation, 0f);

        if (_enableHeadBobbing)
        {
            HandleCameraHeadBob();
        }

        // Get WASD input
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        // Idle only on exactly zero axis input, so smoothed axes count as moving until they settle
        // fully.
        if (horizontal == 0f && vertical == 0f)
        {
            IsIdle = true;
        }
        else
        {
            IsIdle = false;
        }

        // Check if the left shift key is pressed for sprinting
        if (Input.GetKey(KeyCode.LeftShift))
        {
            IsSprinting = true;

            // Calculate the sprinting speed
            _finalSpeed = _baseSpeed * _sprintSpeedIncrease;

            if (_enableHeadBobbing)
            {
                _bobFrequencyMultiplyer = _BobFrequencyMultiplyer;
                _bobMagnitudeMultiplyer = _BobMagnitudeMultiplyer;
            }
        }
        else
        {
            IsSprinting = false;
            _finalSpeed = _baseSpeed;

            _bobFrequencyMultiplyer = 1f;
            _bobMagnitudeMultiplyer = 1f;
        }

        // Apply movement and gravity
        Vector3 move = transform.right * horizontal + transform.forward * vertical;

        // Apply gravity to simulate falling
        if (_controller.isGrounded && _velocity.y < 0)
        {
            _velocity.y = -2f; // Small downward force to keep the player grounded
        }

        // Input movement and gravity are separate Move calls. Only gravity builds up in _velocity
        // across frames, while input movement is applied per frame without carrying over.
        _controller.Move(move * _finalSpeed * Time.deltaTime);
        _velocity.y += _gravity * Time.deltaTime;
        _controller.Move(_velocity * Time.deltaTime);
    }

    private void HandleCameraHeadBob()
    {
        //Input
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        // Calculate the movement vector
        Vector3 movement = new Vector3(horizontal, 0f, vertical);

        // Small dead zone. Bob height is sin(time x frequency) x magnitude, e.g. 0.05 walking or
        // 0.05 x 1.5 = 0.075 sprinting.
        if (movement.magnitude > 0.1f)
        {
            // Apply the head bobbing effect
            float bobOffset = Mathf.Sin(Time.time * (_bobFrequency * _bobFrequencyMultiplyer)) * (_bobMagnitude * _bobMagnitudeMultiplyer);

            // Apply the head bobbing offset to the camera rig position
            _playerCamera.localPosition = Vector3.Lerp(_playerCamera.localPosition, _originalCameraPosition + new Vector3(0f, bobOffset, 0f), _rotationSmoothing * Time.deltaTime);
        }
        else
        {
            // Return the camera rig position to its original position when not moving
            _playerCamera.localPosition = Vector3.Lerp(_playerCamera.localPosition, _originalCameraPosition, _rotationSmoothing * Time.deltaTime);
        }
    }
}
