using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DefaultItemDatabaseData", menuName = "ScriptableObjects/Debug Objects/DefaultItemDatabaseData", order = 1)]
public class DefaultItemDatabaseData : ScriptableObject
{
    [SerializeField]
    private List<GameObject> DefaultItemDatabase;

    //Called by a dungeon class for initialization values
    public GameObject[] GetDatabaseValues()
    {
        //Check if there is anything taht needs to be initialized in the list function
        if (DefaultItemDatabase == null || DefaultItemDatabase.Count <= 0)
        {
            // When the list is unset or empty it is replaced by a one-entry list loaded from
            // Resources, so the array always has an entry, null if nothing loads.
            DefaultItemDatabase = new List<GameObject>();

            DefaultItemDatabase.Add(Resources.Load<GameObject>("The Prefabs Path"));

            return DefaultItemDatabase.ToArray();
        }

        //Return the itemDatabaseValues as an array;
        return DefaultItemDatabase.ToArray();
    }
}
