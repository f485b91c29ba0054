/*
 * Builds a 7 by 7 board of cells plus one hidden extra row, and records the chip object that sits
 * on each cell. It also keeps a spawn point for each column and a per-column counter. Its
 * neighbour queries (eight-way, four-way, same row, random) return Pos2 lists limited to the
 * visible 7 by 7 area. Cell selection is switched on or off for the whole board at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Grid : MonoBehaviour
{
    public const int CELL_COL = 7;
    public const int CELL_ROW = 7;

    /// <summary>
    /// Gap between neighbouring cells, added once for each preceding column or row.
    /// </summary>
    public const float SEPARATOR = 2;

    /// <summary>
    /// Both arrays have CELL_ROW + 1 rows. Index CELL_ROW is the extra row that Awake deactivates.
    /// </summary>
    private ChipObject[,] chipObjects = new ChipObject[CELL_COL, CELL_ROW + 1];
    private Cell[,] cells = new Cell[CELL_COL, CELL_ROW + 1];
    private Vector3[] respawnPositions = new Vector3[CELL_COL];
    /// <summary>
    /// Per-column counter, raised and lowered through Add/RemoveBufferContains. ClearBufferContains
    /// swaps in a new zeroed array, so an array taken earlier from GetBufferContains() keeps its
    /// old values.
    /// </summary>
    private int[] bufferContains = new int[CELL_COL];

    /// <summary>
    /// Starts true so that the UnSelectCells call at the end of Awake actually walks every cell.
    /// </summary>
    private bool isSelectCells = true;

    private void Awake()
    {
        Vector3 pos = new Vector3();
        for (int col = 0; col < CELL_COL; col++)
        {
            for (int row = 0; row < CELL_ROW + 1; row++)
            {
                // With k = Cell.WIDTH, column 0 gets x = k - 32 and column 2 gets 3k - 32 + 4.
                // Rows follow the same pattern with Cell.HEIGHT.
                pos.x = (col + 1) * Cell.WIDTH - 32f + SEPARATOR * col;
                pos.y = (row + 1) * Cell.HEIGHT - 32f + SEPARATOR * row;
                pos.z = 0;

                Cell cellObject = new GameObject("Cell " + col + "-" + row).AddComponent<Cell>();
                cellObject.transform.parent = transform;
                cellObject.Initialize(pos, new Pos2(col, row));
                cells[col, row] = cellObject;
            }
        }
        for (int col = 0; col < CELL_COL; col++)
        {
            pos.x = (col + 1) * Cell.WIDTH - 32f + SEPARATOR * col;
            // Each spawn point takes its column's x and a fixed local y of 600.
            pos.y = 600f;
            pos.z = 0;
            respawnPositions[col] = pos;

            // чтоб не попадали туда и не двигвались по диагонали
            cells[col, CELL_ROW].gameObject.SetActive(false);
        }

        UnSelectCells();
    }

    /// <summary>
    /// Repeated calls do nothing because of the flag. The hidden row's cells are included.
    /// </summary>
    public void SelectCells()
    {
        if (isSelectCells)
        {
            return;
        }
        for (int col = 0; col < CELL_COL; col++)
        {
            for (int row = 0; row < CELL_ROW + 1; row++)
            {
                cells[col, row].Select();
            }
        }
        isSelectCells = true;
    }

    public void UnSelectCells()
    {
        if (!isSelectCells)
        {
            return;
        }
        for (int col = 0; col < CELL_COL; col++)
        {
            for (int row = 0; row < CELL_ROW + 1; row++)
            {
                cells[col, row].UnSelect();
            }
        }
        isSelectCells = false;
    }

    public Vector3 GetCellLocalPosition(Pos2 pos)
    {
        return GetCellLocalPosition(pos.x, pos.y);
    }

    public Vector3 GetCellLocalPosition(int col, int row)
    {
        return cells[col, row].transform.localPosition;
    }

    public Vector3 GetCellPosition(Pos2 pos)
    {
        return GetCellPosition(pos.x, pos.y);
    }

    public Vector3 GetCellPosition(int col, int row)
    {
        return cells[col, row].transform.position;
    }

    public Vector3 GetCenterPosition()
    {
        return GetCellPosition(CELL_COL / 2, CELL_ROW / 2);
    }

    /// <summary>
    /// Linear search over every cell, the hidden row included. Returns (-1, -1) when the chip is
    /// not on the board. Equals is called on chipObject, so it must not be null.
    /// </summary>
    public Pos2 GetPos(ChipObject chipObject)
    {
        for (int col = 0; col < CELL_COL; col++)
        {
            for (int row = 0; row < CELL_ROW + 1; row++)
            {
                if (chipObject.Equals(chipObjects[col, row]))
                {
                    return new Pos2(col, row);
                }
            }
        }

        return new Pos2(-1, -1);
    }

    public void SetChipObject(ChipObject value, Pos2 pos)
    {
        SetChipObject(value, pos.x, pos.y);
    }

    public void SetChipObject(ChipObject value, int col, int row)
    {
        chipObjects[col, row] = value;
    }

    public ChipObject GetChipObject(Pos2 pos)
    {
        return GetChipObject(pos.x, pos.y);
    }

    public ChipObject GetChipObject(int col, int row)
    {
        return chipObjects[col, row];
    }

    public void DestroyChipObjects()
    {
        for (int col = 0; col < CELL_COL; col++)
        {
            for (int row = 0; row < CELL_ROW + 1; row++)
            {
                DestroyChipObject(col, row);
            }
        }
    }

    public void DestroyChipObject(Pos2 pos)
    {
        DestroyChipObject(pos.x, pos.y);
    }

    /// <summary>
    /// Destroys the chip if one is present and always clears the slot, so empty cells are allowed.
    /// </summary>
    public void DestroyChipObject(int col, int row)
    {
        ChipObject chipObject = chipObjects[col, row];
        if (chipObject != null)
        {
            chipObject.Destroy();
        }
        chipObjects[col, row] = null;
    }

    public Vector3 GetRespawnPosition(int col)
    {
        return respawnPositions[col];
    }

    public void AddBufferContains(int col)
    {
        bufferContains[col]++;
    }

    public void RemoveBufferContains(int col)
    {
        bufferContains[col]--;
    }

    public int GetBufferContains(int col)
    {
        return bufferContains[col];
    }

    public int[] GetBufferContains()
    {
        return bufferContains;
    }

    public void ClearBufferContains()
    {
        bufferContains = new int[CELL_COL];
    }

    /// <summary>
    /// True when both coordinates differ by at most one, which covers diagonals and equal
    /// positions.
    /// </summary>
    public bool IsBeside(Pos2 pos1, Pos2 pos2)
    {
        if (Mathf.Abs(pos1.x - pos2.x) <= 1 && Mathf.Abs(pos1.y - pos2.y) <= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects the eight-way neighbours of each position, removes duplicates and drops the input
    /// positions. For example, (0,0) and (1,0) give (0,1), (1,1), (2,0), (2,1).
    /// </summary>
    public List<Pos2> GetPosAround(List<Pos2> posList)
    {
        List<Pos2> posAround = new List<Pos2>();
        for (int i = 0; i < posList.Count; i++)
        {
            posAround.AddRange(GetPosAround(posList[i]));
        }

        return posAround.Distinct().Except(posList).ToList();
    }

    /// <summary>
    /// Tests the eight neighbours starting at x+1 and turning through y-1, x-1 and y+1. The upper
    /// bounds use CELL_ROW, so the hidden row is never returned.
    /// </summary>
    public List<Pos2> GetPosAround(Pos2 pos)
    {
        List<Pos2> posAround = new List<Pos2>();
        Pos2 posTemp = pos;

        posTemp.x++;
        if (posTemp.x < CELL_COL)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x++;
        posTemp.y--;
        if (posTemp.x < CELL_COL && posTemp.y >= 0)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.y--;
        if (posTemp.y >= 0)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x--;
        posTemp.y--;
        if (posTemp.x >= 0 && posTemp.y >= 0)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x--;
        if (posTemp.x >= 0)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x--;
        posTemp.y++;
        if (posTemp.x >= 0 && posTemp.y < CELL_ROW)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.y++;
        if (posTemp.y < CELL_ROW)
        {
            posAround.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x++;
        posTemp.y++;
        if (posTemp.x < CELL_COL && posTemp.y < CELL_ROW)
        {
            posAround.Add(posTemp);
        }

        return posAround;
    }

    public List<Pos2> GetPosSide(List<Pos2> posList)
    {
        List<Pos2> posAround = new List<Pos2>();
        for (int i = 0; i < posList.Count; i++)
        {
            posAround.AddRange(GetPosSide(posList[i]));
        }

        return posAround.Distinct().Except(posList).ToList();
    }

    /// <summary>
    /// Four-way neighbours in the order x+1, x-1, y+1, y-1, limited to the visible board.
    /// </summary>
    public List<Pos2> GetPosSide(Pos2 pos)
    {
        List<Pos2> posSides = new List<Pos2>();
        Pos2 posTemp = pos;

        posTemp.x++;
        if (posTemp.x < CELL_COL)
        {
            posSides.Add(posTemp);
        }

        posTemp = pos;
        posTemp.x--;
        if (posTemp.x >= 0)
        {
            posSides.Add(posTemp);
        }

        posTemp = pos;
        posTemp.y++;
        if (posTemp.y < CELL_ROW)
        {
            posSides.Add(posTemp);
        }

        posTemp = pos;
        posTemp.y--;
        if (posTemp.y >= 0)
        {
            posSides.Add(posTemp);
        }

        return posSides;
    }

    /// <summary>
    /// Returns the other cells of pos's row; Remove deletes the entry equal to pos.
    /// </summary>
    public List<Pos2> GetPosRow(Pos2 pos)
    {
        List<Pos2> posRows = new List<Pos2>();
        for (int col = 0; col < CELL_COL; col++)
        {
            posRows.Add(new Pos2(col, pos.y));
        }
        posRows.Remove(pos);

        return posRows;
    }

    /// <summary>
    /// Draws 10 random visible cells, removes those equal to pos, then removes duplicates, so it
    /// returns at most 10 cells. Integer Random.Range excludes its maximum, so the hidden row is
    /// never chosen.
    /// </summary>
    public List<Pos2> GetPosRandom(Pos2 pos)
    {
        List<Pos2> posRandoms = new List<Pos2>();
        for (int i = 0; i < 10; i++)
        {
            posRandoms.Add(new Pos2(Random.Range(0, CELL_COL), Random.Range(0, CELL_ROW)));
        }
        posRandoms.RemoveAll(p => p.Equals(pos));

        return posRandoms.Distinct().ToList();
    }
}
