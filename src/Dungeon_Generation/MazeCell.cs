/*
 * Holds one maze grid cell's wall, unvisited-block and light-sconce objects, plus the state that
 * the maze generator assigns to it. Visit marks the cell as carved and removes its blocker. The
 * Clear methods destroy walls and null their fields, and SetUpLights then reads which wall fields
 * are still non-null to decide which way the sconce faces, so it must run after the walls are
 * cleared. Update copies the cell type and exit direction into serialized fields so they can be
 * viewed in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class MazeCell : MonoBehaviour
{
    #region Maze_Props

    [Header("Maze Creation Prefabs")]
    [SerializeField] private GameObject _leftWall;
    [SerializeField] private GameObject _rightWall;
    [SerializeField] private GameObject _frontWall;
    [SerializeField] private GameObject _backWall;
    [SerializeField] private GameObject _unvisitedBlock;
    [SerializeField] private GameObject _lightSconce;
    [Header("Maze Banner Prefabs")]
    [SerializeField] private bool _isBannerCell;
    [SerializeField] private List<GameObject> _cellBanners = new List<GameObject>();

    /// <summary>
    /// Set in maze generatos collapse function, used to set unique banners if this is a banner cell
    /// </summary>
    /// <returns></returns>
    public bool IsBannerCell()
        { return _isBannerCell; }
    public List<GameObject> GetCellsBanners() 
        { return _cellBanners; }
    #endregion

    [Header("Maze Lights Prefabs")]
    [SerializeField] private bool use_light_sconce = true;

    public CellType ThisCellType { get; private set; }
    public CellRoomEdge DoorDirection { get; private set; }
    public MazeExitDirection ThisMazeExitDirection { get; private set; }

    /// <summary>
    /// Only Visit sets this, and it is never set back to false.
    /// </summary>
    public bool IsVisited { get; private set; }

    [SerializeField] private CellType ThisCellType_Debug;
    [SerializeField] private MazeExitDirection ThisExitDirection_Debug;


    private void Update()
    {
        // Update the debug variables with the current cell state
        ThisCellType_Debug = ThisCellType;
        ThisExitDirection_Debug = ThisMazeExitDirection;
    }

    public void Visit()
    {
        IsVisited = true;
        // Deactivating the blocker hides it this frame, because Destroy only takes effect at the
        // end of the frame.
        _unvisitedBlock.SetActive(false);
        Destroy(_unvisitedBlock);
        // The sconce stays hidden after a visit until SetUpLights turns it back on.
        if (use_light_sconce)
            _lightSconce.SetActive(false);

    }

    public void SetCellType(CellType newType)
    {
        ThisCellType = newType;

    }

    public void SetCellRoomEdge(CellRoomEdge RemainingEdgeDirection)
    {
        DoorDirection = RemainingEdgeDirection;
    }

    public void AddToMazeExitDirections(MazeExitDirection mazeExitDirection)
    {
        // Exit directions accumulate with bitwise OR, so a cell can carry several; adding two
        // different flags keeps both, and adding the same one twice changes nothing.
        ThisMazeExitDirection |= mazeExitDirection;
    }

    #region ClearWalls
    public void ClearLeftWall()
    {
        Destroy(_leftWall);
        _leftWall = null;
    }

    public void ClearRightWall()
    {   
        Destroy(_rightWall);
        _rightWall = null;
    }

    public void ClearFrontWall()
    {
        Destroy(_frontWall);
        _frontWall = null;
    }

    public void ClearBackWall()
    {
        Destroy(_backWall);
        _backWall = null;
    }

    public  void ClearAllWalls()
    {
        Destroy(_leftWall);
        Destroy(_rightWall);
        Destroy(_frontWall);
        Destroy(_backWall);
        // The sconce is destroyed only when sconces are in use, but its field is nulled either
        // way, which makes SetUpLights return early afterwards.
        if (use_light_sconce)
            Destroy(_lightSconce);


        _leftWall = null;
        _rightWall = null;
        _frontWall = null;
        _backWall = null;
        _lightSconce = null;
    }
    #endregion

    public void SetUpLights()
        {
        if (use_light_sconce == false || _lightSconce == null)
            return;
            _lightSconce.SetActive(true);

        // The first remaining wall, checked in the order right, left, back, front, sets the
        // sconce's yaw to 0, 180, 90 or -90 degrees; with no walls left the sconce is shown but
        // keeps its current rotation.
        if (_rightWall != null)
        {

            _lightSconce.transform.localRotation = Quaternion.Euler(Vector3.zero);
            return;
        }
        else if (_leftWall != null)
        {


            _lightSconce.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            return;
        }
         
        else if (_backWall != null)
        {

            _lightSconce.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            return;
        }
         
        else if (_frontWall != null)
        {
          
            _lightSconce.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
            return;
        }
    }
}
