/*
 * Drives the arms Animator from the movement controller's state. Each frame it maps idle, walking
 * or sprinting to a speed value and tweens the Animator float toward it. It also exposes trigger
 * and state queries for other scripts, such as the combat controller.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerScr_AnimController : MonoBehaviour
{
    [SerializeField]
    private FirstPersonPlayerMovement playerMovementController;

    [SerializeField]
    private Animator _armsAnimator;

    private bool _isSprinting;

    private bool _isIdle;

    private float _targetSpeed;

    private void Update()
    {
        _isSprinting = playerMovementController.IsSprinting;
        _isIdle = playerMovementController.IsIdle;

        // Idle is tested first, so holding sprint while standing still still yields 0. Walking
        // gives 0.5 and sprinting gives 1.
        if (_isIdle)
        {
            _targetSpeed = 0f;
        }
        else if (!_isSprinting)
        {
            _targetSpeed = 0.5f;
        }
        else
        { 
            _targetSpeed = 1f;
        }

        // A new tween starts every frame over a random 0.05–0.15 s. Its getter reads the
        // Animator's live value, so each tween begins wherever the previous one left off. The
        // parameter name must match the Animator's exactly.
        DOTween.To(
            () => _armsAnimator.GetFloat("PlayerSpead"),
            x => _armsAnimator.SetFloat("PlayerSpead", x),
            _targetSpeed,
            Random.Range(0.05f, 0.15f))
            .SetEase(Ease.InOutSine);
    }

    public void SetTrigger(string triggerName)
    {
        _armsAnimator.SetTrigger(triggerName);
    }

    public AnimatorStateInfo GetStateInfo()
    {
        // Only layer 0 is read. Callers compare this state's name and normalized time.
        return _armsAnimator.GetCurrentAnimatorStateInfo(0);
    }

    public void DoorBargeAnimPlay()
    {
        _armsAnimator.SetTrigger("DoorBarged");
    }
}
