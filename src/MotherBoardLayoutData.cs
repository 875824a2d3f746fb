/*
 * Holds one board slot's index, layout, placed part object, name, part ID and position; the
 * constructor leaves partsObj and name null.
 */
using UnityEngine;

public class MotherBoardLayoutData
{
    public int idx;
    public int layout;
    public GameObject partsObj;
    public string name;
    public int partsID;
    public Vector3 lPos;

    public MotherBoardLayoutData(int _idx, int _layout)
    {
        idx = _idx;
        layout = _layout;
        partsObj = null;
        name = null;
    }
}
