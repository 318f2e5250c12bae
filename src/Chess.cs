/*
 * Fills NeighborList with the GameObjects next to this piece on a 2D grid of pieces.
 * CollectNeighbors chooses a four-way or an eight-way search. Each search first scans the whole
 * grid for cells holding this piece's GameObject, then scans it again for cells within one row and
 * one column of each match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Chess : MonoBehaviour
{
    public int SpriteNumber;
    public int RealNum;
    public int ShowNum;
    /// <summary>
    /// Filled by the neighbour searches and never cleared in this class, so neighbours from earlier
    /// calls stay in the list.
    /// </summary>
    public List<GameObject> NeighborList = new List<GameObject>();

    public int Step = -1;//计步器


    public Chess ( )
    {
    }

    /// <summary>
    /// 在棋盘中找到本方块，并把它周围相邻的方块加入 NeighborList
    /// </summary>
    /// <param name="isSequence">为 true 时只找上下左右相邻的方块，否则包括斜向相邻的方块。</param>
    /// <param name="grid">棋盘。</param>
    public void CollectNeighbors(bool isSequence, GameObject[,] grid)
    {
        if (isSequence == true)
        {
            CollectOrthogonalNeighbors(grid);
        } else
        {
            CollectSurroundingNeighbors(grid);
        }
    }
    private void CollectOrthogonalNeighbors(GameObject[,] grid)
    {
        for (int row = 0; row < grid.GetLength(0); row++)
        {
            for (int col = 0; col < grid.GetLength(1); col++)
            {
                if (grid[row, col] != this.gameObject)
                {
                    continue;
                }
                this.AddOrthogonalNeighbors(row, col, grid);
            }
        }
    }
    private void AddOrthogonalNeighbors(int row, int col, GameObject[,] grid)
    {
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                // Keeps only the 3×3 block centred on (row, col); because the loops stop at the
                // grid size, a piece on an edge gets fewer neighbours.
                if (Mathf.Abs(i - row) > 1 || Mathf.Abs(j - col) > 1)
                {
                    continue;
                }
                // Skipping cells already listed stops repeated calls from adding the same
                // neighbour twice.
                if (NeighborList.IndexOf(grid[i, j]) != -1
                    || grid[i, j] == this.gameObject)
                {
                    continue;
                }
                // Admits only the cells directly above, below, left or right: for (2,2) it adds
                // (1,2), (3,2), (2,1) and (2,3), and rejects (1,1).
                if (i == row || j == col)
                {
                    this.NeighborList.Add(grid[i, j]);
                }
            }
        }
    }
    private void CollectSurroundingNeighbors(GameObject[,] grid)
    {
        for (int row = 0; row < grid.GetLength(0); row++)
        {
            for (int col = 0; col < grid.GetLength(1); col++)
            {
                if (grid[row, col] == this.gameObject)
                {
                    AddSurroundingNeighbors(row, col, grid);
                }
                
            }
        }
    }
    //与上面的方法相同，但这里包括斜向相邻的方块，且不检查是否已在列表中
    private void AddSurroundingNeighbors(int row, int col, GameObject[,] grid)
    {
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                //周围一格以内
                if (Mathf.Abs(i - row) > 1 || Mathf.Abs(j - col) > 1) { continue; }
                if (Mathf.Abs(i - row) + Mathf.Abs(j - col) > 2) { continue; }
                if (Mathf.Abs(i - row) > 1 || Mathf.Abs(j - col) > 1) { continue; }
                // Only the centre cell is excluded, so an interior piece gets 8 neighbours and a
                // corner piece such as (0,0) gets 3.
                if (row == i && col == j) { continue; }

                this.NeighborList.Add(grid[i, j]);
            }
        }

    }
}
