/// <summary>
/// Enums that label maze grid cells: the room edge a cell lies on, the cell's kind, its exit
/// directions and its loot grade.
/// </summary>
public enum CellRoomEdge
{
    inapplicable,
    top,
    right,
    bottom,
    left
}


public enum CellType
{
    Unasigned,
    Maze,
    Room,
    Door,
    RoomEmptyCell,
    MazeEdge,
    MazeExit
}

/// <summary>
/// Values are powers of two, so exits combine by bitwise OR, for example Top|Left is 9.
/// </summary>
[System.Flags]
public enum MazeExitDirection
{
    None = 0,
    Top = 1,
    Right = 2,
    Bottom = 4,
    Left = 8,

}

public enum LootGrade
{ 
    common,
    uncommon,
    rare
}
