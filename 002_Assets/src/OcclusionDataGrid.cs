 /*
  * Maps world X/Z positions onto a flat, row-major array of fixed-size occlusion cells, ignoring Y
  * for indexing. SetExtents sizes the grid to cover a bounding box. Cells are then stored and
  * fetched by absolute cell index, and one lookup also filters by camera height. Out-of-range
  * indices return null or -1 instead of throwing.
  */
 using UnityEngine;

[System.Serializable]
public class OcclusionDataGrid
{

    //index from locations into cells, y is ignored
    public int cellSize = 50;                       //standard size, meter per side
    public int cellStartX, cellEndX;                //absolute, unscaled indexes
    public int cellStartZ, cellEndZ;                //absolute, unscaled indexes

    public float maxY;
    public float cellCameraHeightThreshold = 10f;  //if camera is this much above or below the cell, do not use it

    public float minY;
    public OcclusionDataCell[] cells;

    //return the x dimension
    public int NumCellsX
    {
        // Both ends are inclusive, so a start of -3 and an end of 3 give 7 cells.
        get { return cellEndX - cellStartX + 1;}
    }

    //return the z dimension
    public int NumCellsZ
    {
        get { return cellEndZ - cellStartZ + 1; }
    }

    public void SetExtents(Bounds range)
    {
        ClearData();
        this.cellSize = 50;
        // Example: min.x -120 and max.x 130 give a start of floor(-2.4) = -3 and an end of
        // ceil(2.6) = 3; cellSize is forced to 50 first, whatever value was serialized.
        this.cellStartX = Mathf.FloorToInt(range.min.x / cellSize);    ; //floor left edge
        this.cellStartZ = Mathf.FloorToInt(range.min.z / cellSize);    ; //floor left edge
        this.cellEndX = Mathf.CeilToInt(range.max.x / cellSize);       ; //ceiling top right
        this.cellEndZ = Mathf.CeilToInt(range.max.z / cellSize);       ; //ceiling top right
        this.maxY = (float)range.max.y;
        this.minY = (float)range.min.y;


        // Entries stay null until SetCellWorld fills them.
        this.cells = new OcclusionDataCell[NumCellsX * NumCellsZ];
    }

    public void ClearData()
    {
        this.cellStartX = 0; 
        this.cellEndX = 0;
        this.cellStartZ = 0;
        this.cellEndZ = 0;
        this.cells = null;
        
    }
    
    public OcclusionDataCell GetCellWorld(int worldCellIdxX, int worldCellIdxZ)
    {
        // Rows run along Z: with 7 cells per row and starts (-3,-2), cell (0,-1) lands at 7*1 + 3
        // = 10.
        int cellArrayIdx = NumCellsX * (worldCellIdxZ - cellStartZ) + (worldCellIdxX - cellStartX);
        if (cells == null || cells.Length == 0)
        {
            return null;
        }

        if (cellArrayIdx < 0 || cellArrayIdx >= cells.Length)
        {
            Debug.LogError("GetCellWorld(" + worldCellIdxX + "," + worldCellIdxZ + ") out of range");
            return null;
        }
        return cells[cellArrayIdx];
    }

    public OcclusionDataCell GetCellWorld(int worldCellIdxX, int worldCellIdxZ, float yPos)
    {
        int cellArrayIdx = NumCellsX * (worldCellIdxZ - cellStartZ) + (worldCellIdxX - cellStartX);
        if (cells == null || cells.Length == 0)
        {
            return null;
        }

        if (cellArrayIdx < 0 || cellArrayIdx >= cells.Length)
        {
            Debug.LogError("GetCellWorld(" + worldCellIdxX + "," + worldCellIdxZ + ") out of range");
            return null;
        }   

        OcclusionDataCell ret = cells[cellArrayIdx];
        // A cell is returned only when it is valid and non-empty, and the height is at least minY
        // and below maxY plus the threshold; for example, maxY 20 accepts yPos up to just under
        // 30.
        if (ret.valid && ret.visable.Count != 0 && ret.minY <= yPos && ret.maxY + cellCameraHeightThreshold > yPos)
        {
            return ret;

        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Computes the same index as GetCellWorld but reports -1 on an empty grid or when out of
    /// range, without logging.
    /// </summary>
    public int GetCellWorldIdx(int worldCellIdxX, int worldCellIdxZ)
    {
        int cellArrayIdx = NumCellsX * (worldCellIdxZ - cellStartZ) + (worldCellIdxX - cellStartX);
        if (cells == null || cells.Length == 0)
        {
            return -1;
        }
        if (cellArrayIdx < 0 || cellArrayIdx >= cells.Length)
        {
            return -1;
        }

        return cellArrayIdx;
    }

    public void SetCellWorld(int worldCellIdxX, int worldCellIdxZ, OcclusionDataCell cell)
    {
        int cellArrayIdx = NumCellsX * (worldCellIdxZ - cellStartZ) + (worldCellIdxX - cellStartX);
        if (this.cells == null)
        {
            return;
        }
        if (cellArrayIdx < 0 || cellArrayIdx >= this.cells.Length)
        {
            Debug.LogError("SetCellWorld(" + worldCellIdxX + "," + worldCellIdxZ + ") out of range");
            return;
        }
        cells[cellArrayIdx] = cell;
    }

    public Vector3 GetCellWorldCenterPosition(int worldCellIdxs, int worldCellIdxz)
    {
        // Takes absolute indices and returns the cell's center in X and Z at the grid's minY; for
        // example, index 2 gives X = 125.
        return new Vector3((worldCellIdxs * cellSize), minY, (worldCellIdxz * cellSize))
        + new Vector3(0.5f * cellSize, 0, 0.5f * cellSize);
    }

    public Vector3 GetCellWorldCenterPosition(int cellArrayIdx )
    {
        // Inverts the row-major index: with 7 cells per row and starts (-3,-2), index 10 gives
        // (0,-1).
        int worldCellIdxs = cellStartX + cellArrayIdx % NumCellsX;
        int worldCellIdxz = cellStartZ + cellArrayIdx / NumCellsX;
        // Uses the stored cell's own maxY for height, so that cell must already be set.
        return new Vector3((worldCellIdxs * cellSize), cells[cellArrayIdx].maxY, (worldCellIdxz * cellSize))
            + new Vector3(0.5f * cellSize, 0, 0.5f * cellSize);
    }

}
