/*
 * Names room themes, with UNASSIGNED first, so it is the default value 0.
 */
using UnityEngine;




public enum RoomThemeName
{
    UNASSIGNED,
    SORCERERS_STUDY,
    PRISON,
    STORAGE_ROOM,
}
