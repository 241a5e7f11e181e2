/*
 * Lowers the scene fog's end distance while the player is inside a room's trigger and restores it
 * when they leave. SetRoomDimensions must run first. It records the room size in world units and
 * the current fog distance, derives a room-specific fog distance, and fills a list of cell
 * centres. The trigger callbacks start a coroutine that blends RenderSettings.fogEndDistance. That
 * coroutine and the room running it are kept in static fields, so all rooms share one fog blend
 * and each new entry or exit stops the previous one.
 */
using System.Collections;
using UnityEngine;

public class OnRoomEntered : MonoBehaviour
{
    private float _fogChangeSpeed = 6f;
    /// <summary>
    /// Static so that every room shares one active fog blend; starting a new one stops the old one
    /// first.
    /// </summary>
    private static Coroutine _currentFogLerp;
    /// <summary>
    /// StopCoroutine has to be called on the MonoBehaviour that started the coroutine, so the
    /// owning room is stored alongside it.
    /// </summary>
    private static OnRoomEntered _currentFogLerpRoom;
    /// <summary>
    /// Only set by an entry, so an exit with no matching entry does not restore the fog.
    /// </summary>
    private bool _exitTriggerArmed = false;

    private Collider thisRoomsCollider;

    private int _gridCellSize;
    private int _gridWidth;
    private int _gridDepth;

    private Vector3 _roomStartPointOnGrid;
    private int _roomWidth;
    private int _roomDepth;

    private float _normalFogEndDistance;
    private float _thisRoomsFogEndDistance;

    private Vector3[] _thisRoomsCellPositions;

    private void Awake()
    {
        thisRoomsCollider = gameObject.GetComponent<Collider>() ?? thisRoomsCollider;
    }

    /// <summary>
    /// Grid coordinates are multiplied by the cell size to get world units; the start point's y
    /// stays at its default.
    /// </summary>
    public void SetRoomDimensions(Vector3 roomStartPointOnGrid, int roomWidth, int roomDepth, int gridCellSize, int gridWidth, int gridDepth, float fogChangeSpeed)
    {
        _fogChangeSpeed = fogChangeSpeed;

        _roomWidth = roomWidth;
        _roomDepth = roomDepth;

        _gridCellSize = gridCellSize;
        _roomStartPointOnGrid.x = roomStartPointOnGrid.x * _gridCellSize;
        _roomStartPointOnGrid.z = roomStartPointOnGrid.z * _gridCellSize;

        _gridWidth = gridWidth;
        _gridDepth = gridDepth;

        // Captures whatever fog distance is active at setup time as the value to return to on
        // exit.
        _normalFogEndDistance = RenderSettings.fogEndDistance;
        // For example, a 3 by 4 room gets a fog end distance of 3 * 4 + 2 = 14.
        _thisRoomsFogEndDistance = _roomDepth * _roomWidth + 2;

        GetRoomPositions();
    }
    
    /// <summary>
    /// Cells are stored x-major at index x * depth + z; for example, with start (4, 8), cell size 4
    /// and depth 3, index 4 is (8, 1, 12).
    /// </summary>
    private void GetRoomPositions()
    {
        int cellNumber = _roomWidth * _roomDepth;
        _thisRoomsCellPositions = new Vector3[cellNumber];

        cellNumber = 0;

        for (int x = 0; x < _roomWidth; x++)
        {
            for (int z = 0; z < _roomDepth; z++)
            {
                _thisRoomsCellPositions[cellNumber] = new Vector3(_roomStartPointOnGrid.x + (x * _gridCellSize), 1, _roomStartPointOnGrid.z + (z * _gridCellSize));
                cellNumber++;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            _exitTriggerArmed = true;

            if (_currentFogLerp != null)
            {
                if (_currentFogLerpRoom != null) _currentFogLerpRoom.StopCoroutine(_currentFogLerp);
                _currentFogLerp = null;
            }
            _currentFogLerpRoom = this;
            // Entering blends in twice as fast as leaving, because it uses half of
            // _fogChangeSpeed.
            _currentFogLerp = StartCoroutine(LerpFogEndDistance(_normalFogEndDistance, _thisRoomsFogEndDistance, _fogChangeSpeed / 2));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (!_exitTriggerArmed) { return; }

            _exitTriggerArmed = false;

            if (_currentFogLerp != null)
            {
                if (_currentFogLerpRoom != null) _currentFogLerpRoom.StopCoroutine(_currentFogLerp);
                _currentFogLerp = null;
            }

            _currentFogLerpRoom = this;
            _currentFogLerp = StartCoroutine(LerpFogEndDistance(_thisRoomsFogEndDistance, _normalFogEndDistance, _fogChangeSpeed));
        }
    }

    /// <summary>
    /// Sets the fog each frame from the elapsed fraction and then assigns the exact end value. With
    /// a duration of 3, the fog sits halfway at 1.5 seconds. A zero duration jumps straight to the
    /// end value.
    /// </summary>
    private IEnumerator LerpFogEndDistance(float startValue, float endValue, float duration)
    {
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            RenderSettings.fogEndDistance = Mathf.Lerp(startValue, endValue, elapsedTime / duration);
            elapsedTime += Time.deltaTime;

            yield return null;
        }

        RenderSettings.fogEndDistance = endValue;
    }

}
