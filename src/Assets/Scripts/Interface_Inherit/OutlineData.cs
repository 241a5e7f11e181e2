/*
 * Editor asset holding an outline colour and width, white and 5 by default. SetOutlineValues
 * copies them onto an Outline component, adding one to the owner when passed null, and switches
 * that component off.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OutlineData", menuName = "ScriptableObjects/OutlineData", order = 2)]
public class OutlineData : ScriptableObject
{
    [Header("Outline Look")]

    [SerializeField]
    private Color _outlineColor = Color.white;

    [SerializeField]
    private float _outlineWidth = 5f;

    //Gives the outline its look, then hides it untill the owner highlights it
    public void SetOutlineValues(Outline outlineComponent, GameObject owner)
    {
        if (outlineComponent == null)
        {
            outlineComponent = owner.AddComponent<Outline>();
        }

        outlineComponent.OutlineColor = _outlineColor;
        outlineComponent.OutlineWidth = _outlineWidth;
        outlineComponent.enabled = false;
    }
}
