// Stand-in for the QuickOutline package's Outline: a Behaviour that holds the outline's look; enabled shows it.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public Color OutlineColor = Color.white;
    public float OutlineWidth = 2f;
}
