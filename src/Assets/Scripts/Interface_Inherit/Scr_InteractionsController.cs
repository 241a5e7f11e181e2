using UnityEngine;

public class InteractionsController : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;

    //The range that the player can interact from
    [SerializeField]
    private float _interactRange = 5f;

    private Vector3 _screenCenter;

    //Keeps track so there is a better interaction chain
    private IInteractable currentInteractable;

    [Header("Debug Options")]
    [SerializeField]
    private bool ToggleDebug;

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame so a resized window still aims at the centre. Integer division
        // drops the half pixel on odd sizes.
        _screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        //Player ray cast to check objests
        CastInteractionRay();

        // Runs after the raycast so a key press acts on this frame's target.
        CheckForImput();
    }

    private void CastInteractionRay()
    {
        Ray ray = _camera.ScreenPointToRay(_screenCenter);
        RaycastHit hitInfo;

        //Do top ray cast
        IInteractable interactable = Physics.Raycast(ray, out hitInfo, _interactRange) ? hitInfo.collider.gameObject.GetComponent<IInteractable>() : null;

        //Debug the code
        if (ToggleDebug)
        {
            Debug.DrawRay(ray.origin, ray.direction * _interactRange, Color.red);
        }

        //If the item does have a interface continue if it doesnt stop running code
        //**Handles Message Passing!!**
        if (interactable != null)
        {
            // Highlight only changes when the looked-at object changes, so IsBeingHighlighted is
            // called once per change rather than every frame.
            if (currentInteractable == null || currentInteractable != interactable)
            {
                // Remove highlight from the previous interactable object
                if (currentInteractable != null)
                {
                    // The cast and activeInHierarchy check skip unhighlighting an object that was
                    // destroyed or deactivated since it was last hovered.
                    MonoBehaviour previousInteractable = currentInteractable as MonoBehaviour;
                    if (previousInteractable != null && previousInteractable.gameObject != null && previousInteractable.gameObject.activeInHierarchy)
                    {
                        currentInteractable.IsBeingHighlighted(false);
                    }
                }

                // Highlight the current interactable object
                interactable.IsBeingHighlighted(true);
                currentInteractable = interactable;
            }
        }
        else
        {
            // Looking at nothing interactable drops the current target, so F does nothing until a
            // new one is hit.
            if (currentInteractable != null)
            {
                MonoBehaviour previousInteractable = currentInteractable as MonoBehaviour;
                if (previousInteractable != null && previousInteractable.gameObject != null && previousInteractable.gameObject.activeInHierarchy)
                {
                    currentInteractable.IsBeingHighlighted(false);
                }
                currentInteractable = null;
            }
        }
    }

    private void CheckForImput()
    {
        // Fires on key release, and only while something is currently highlighted.
        if (Input.GetKeyUp(KeyCode.F) && currentInteractable != null)
        {
            currentInteractable.OnInteract();
        }
    }
}
