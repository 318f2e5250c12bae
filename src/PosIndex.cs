/*
 * Holds a column and row pair as one value, copied on assignment.
 */
using UnityEngine;
using DG.Tweening;

internal struct PosIndex
{
    public int col;
    public int row;
    public PosIndex(int _col, int _row)
    {
        col = _col;
        row = _row;
    }
}
