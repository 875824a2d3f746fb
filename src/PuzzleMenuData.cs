/*
 * Small data holders for the assembly screen: one board cell in the padded check grid, and the
 * list-entry state of one part icon.
 */
using UnityEngine;
using uTools;

public class mbParam
{
	/// <summary>
	/// param is the value copied from the board, where a part cell fits only on 1 and padding is 0.
	/// base_idx is the board index 0..48 the cell maps to.
	/// </summary>
	public int param;
	public int base_idx;

	public mbParam(int p, int id)
	{
		param = p;
		base_idx = id;
	}
}

public class partsSortListInfo
{
    public partsInfo pt;
    public bool isCreated;
    /// <summary>
    /// 前に繋げていたらTrue
    /// </summary>
    public bool isPreCombo = false;
    public int npartsID;
    public Color nColor = Color.white;
    public Color comboColor = Color.white;

    public partsSortListInfo()
    {
        isCreated = false;
        nColor = Color.white;
        isPreCombo = false;
        comboColor = Color.white;
    }
}
