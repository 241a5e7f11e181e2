/*
 * Asset that pairs one room theme tag with a pool of collection prefabs. Callers read the tag and
 * draw one prefab at random from the pool.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CollectionThemesData", menuName = "ScriptableObjects/CollectionThemesData", order = 3)]
public class CollectionThemesData : ScriptableObject
{
    [Header("Objects Collection")]

    [SerializeField]
    private GameObject[] _collections;

    [SerializeField]
    private RoomThemeName ThemeName;

    public RoomThemeName GetThemeName()
    {
        return ThemeName;
    }

    public GameObject GetRandomThemedCollection()
    {
        // The integer Random.Range never returns its upper bound, so the index runs from 0 to
        // Length-1. The array must therefore hold at least one entry. A null slot is logged but
        // still returned.
        GameObject collection = _collections[Random.Range(0, _collections.Length)];

        if(collection == null)
        {
            Debug.LogError("Themed collection in " + name + " not assigned");
        }

        return collection;
    }
}
