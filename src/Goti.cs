/*
 * Holds the per-piece state that GameManager reads and writes: track or home-path position, zone
 * flags, and the start position it returns to when cut.
 */
using UnityEngine;

public class Goti : MonoBehaviour
{
    public int _indexID;
    public int _startLocation;
    public int _homezoneLoc;
    public int _homezoneEndLoc;
    public bool _active;
    public bool _isHOme;
    public Vector3 _initPos;
    [HideInInspector]
    public bool _homezone;
    public bool _homePathZone;
    [HideInInspector]
    public bool _nExtendedforHome;
    public int _currLocation;
    [HideInInspector]
    public int _prevLocation;
    // Start is called before the first frame update
    void Start()
    {
        // Records the scene position as the return point.
        _initPos = transform.position;
    }

    public void SetInitPos()
    {
        _initPos = gameObject.transform.position;
    }
}
