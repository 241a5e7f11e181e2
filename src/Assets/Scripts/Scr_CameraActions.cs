/*
 * Camera shake helper. Awake resolves the movement script and the camera rig, falling back to a
 * component on this object and a child named CameraRig. ShakeCamera then runs DOTween position and
 * rotation shakes on that rig at the same time.
 */
using DG.Tweening;
using UnityEngine;

public class CameraActions : MonoBehaviour
{
    [SerializeField]
    private FirstPersonPlayerMovement _PlayerMovementScript;

    [SerializeField]
    private Transform _cameraRig;

    private void Awake()
    {
        _PlayerMovementScript = _PlayerMovementScript != null ? _PlayerMovementScript : gameObject.GetComponent<FirstPersonPlayerMovement>();

        _cameraRig = _cameraRig != null ? _cameraRig : gameObject.transform.Find("CameraRig");
    }

    /// <summary>
    /// Both tweens share the duration, vibrato and randomness values. The trailing true is the
    /// rotation shake's fade-out flag.
    /// </summary>
    public void ShakeCamera(float duration, float strength = 0.5f, float rotationStrength = 10f, int vibrato = 10, float randomness = 90f)
    {
        // Shake the camera position
        _cameraRig.transform.DOShakePosition(duration, strength: strength, vibrato: vibrato, randomness: randomness);

        // Shake the camera rotation
        _cameraRig.transform.DOShakeRotation(duration, strength: rotationStrength, vibrato: vibrato, randomness: randomness, true);
    }
}
