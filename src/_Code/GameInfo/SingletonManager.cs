/*
 * Lists manager kinds, numbered from zero in declared order, from CoinManager as 0 to
 * EditorManager as 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public enum ManagerType
{
    CoinManager,
    UIManager,
    SceneManager,
    EditorManager,
}
