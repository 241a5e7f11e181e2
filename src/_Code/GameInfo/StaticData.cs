/*
 * Scene names and load or unload states; scene values start at 1, so no scene has the default
 * value 0.
 */
using UnityEngine;

public enum SceneName
{
    ManagerMaster = 1,
    DungeonGenV2,
    TheOverworld,
    PlayerScene,
    MainMenu_UI
}

public enum LoadState
{
    LOAD,
    UNLOAD
}
