/*
 * Keeps a per-chunk grid of cells, nine columns wide, and picks ground mesh variants from the pit
 * layout around a cell. SetNewParams copies cell data from a generated map into this component's
 * own reusable Cell objects and caches the current theme stage data.
 * DefineGroundMeshForShovelBonus reads that cached data, so SetNewParams must run before it. Both
 * mesh methods turn a local position into grid indices by rounding its x and z. ClearIfAny hands
 * every child object back to the pool.
 */
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class ChunkMap : MonoBehaviour
    {
        private const int ChunkWidth = 9;
	
        /// <summary>
        /// Indexed [x, z]. It starts at the generator's chunk depth and is grown by SetNewParams
        /// whenever a deeper map arrives.
        /// </summary>
        [HideInInspector] public Cell[,] cellMap = new Cell[ChunkWidth, ChunkGenerator.ChunkDepth];

        [HideInInspector] public BoxCollider recyclerCollider;
        [HideInInspector] public int chunkDepth;
        [HideInInspector] public int chunkTransitionDepth;
        private int maxDepth;

        private StageDataWithMesh themeStageData;

        void Awake()
        {
            recyclerCollider = GetComponent<BoxCollider>();
            // Fills every slot up front so that SetNewParams and the neighbour lookups find a Cell
            // instance rather than null.
            for (int x = 0; x < ChunkWidth; x++)
            {
                for (int z = 0; z < ChunkGenerator.ChunkDepth; z++)
                {
                    cellMap[x, z] = new Cell();
                }
            }
        }

        public void ClearIfAny()
        {
            int childCount = transform.childCount;
            if (childCount == 0) return;

            // Children are walked from the last index down, so the remaining indices stay valid if
            // recycling takes a child out of this transform.
            for (int i = childCount-1; i >= 0; i--)
            {
                transform.GetChild(i).gameObject.Recycle();
            }
		
        }

        public void SetNewParams(Cell[,] newCellMap, int chunkDepth, int chunkTransitionDepth)
        {
            this.chunkDepth = chunkDepth;
            this.chunkTransitionDepth = chunkTransitionDepth;

            // The incoming map's depth sets how many rows are copied and which rows the mesh
            // lookups treat as current.
            maxDepth = newCellMap.GetLength(1);

            // The grid only grows. A shallower map leaves its extra rows holding the previous
            // chunk's cells.
            if (cellMap.GetLength(1) < maxDepth)
            {
                cellMap = ChunkGenerator.ResizeArray(cellMap, ChunkWidth, maxDepth);
            }
		
            for (int x = 0; x < ChunkWidth; x++)
            {
                for (int z = 0; z < maxDepth; z++)
                {
                    // Existing Cell objects are reused and only their fields are overwritten. The
                    // ?? creates a Cell for any slot that is still empty, such as new rows after a
                    // resize.
                    Cell myCell = cellMap[x, z] ?? (cellMap[x, z] = new Cell());
                    Cell newCell = newCellMap[x, z];
                    myCell.cellType = newCell.cellType;
                    myCell.groundType = newCell.groundType;	
                    myCell.gameObject = newCell.gameObject;
                }
            }
            themeStageData = ThemesLocator.GetCurrentStageData();
        }

        public GroundType DefineGroundMesh(Vector3 localPosition)
        {
            // Local positions map straight to grid indices: x 3.2 gives column 3 and x 3.8 gives
            // column 4.
            int xIndex = Mathf.RoundToInt(localPosition.x);
            int zIndex = Mathf.RoundToInt(localPosition.z);

            // Neighbour lookups stay inside the grid: the right column and the bottom row have no
            // +x or -z neighbour.
            if (xIndex +1  < ChunkWidth && zIndex - 1 >= 0)
            {
                var cellXPlus = cellMap[xIndex + 1, zIndex];
                var cellZMinus = cellMap[xIndex, zIndex - 1];
                if (cellXPlus.cellType == CellType.Pit && cellZMinus.cellType == CellType.Pit)
                {
                    return GroundType.Cube3;
                }
                if (cellXPlus.cellType == CellType.Pit)
                {
                    return GroundType.Cube2;
                }
                if (cellZMinus.cellType == CellType.Pit)
                {
                    return GroundType.Cube6;
                }
            }

            bool isRight = xIndex == ChunkWidth - 1;
            bool isBottom = zIndex == 0;
            // Reached when no neighbour is a pit, or when the cell sits on the right column or the
            // bottom row. For example, x 8 and z 0 give Cube3, while x 8 and z 4 give Cube6. An
            // interior cell with solid neighbours gets Cube5.
            if (isRight && isBottom) return GroundType.Cube3;
            if (isRight) return GroundType.Cube6;
            if (isBottom) return GroundType.Cube2;

            return GroundType.Cube5;
        }

        public ShovelEffectHelper DefineGroundMeshForShovelBonus(Vector3 localPosition, GroundType newGroundType)
        {
            int xIndex = Mathf.RoundToInt(localPosition.x);
            int zIndex = Mathf.RoundToInt(localPosition.z);

            var shovelHelperData = new ShovelEffectHelper();

            // Only the -x neighbour is examined. Column 0 has none, so for that column only the
            // buried obstacle mesh is set.
            if (xIndex - 1 >= 0)
            {
                var neighborCell = cellMap[xIndex - 1, zIndex];
                if (neighborCell.cellType != CellType.Pit &&  neighborCell.gameObject.CompareTag("Ground"))
                {
                    // A qualifying neighbour is always switched to the plain Cube5 variant.
                    GroundType neighborCellNewGroundType = GroundType.Cube5;

                    if (neighborCell.gameObject == null)
                    {
                        Debug.LogFormat("this should not happen... cell {0} | ground {1}", neighborCell.cellType, neighborCell.groundType);
                    }
                    else
                    {
                        var meshFilter = neighborCell.gameObject.GetComponent<MeshFilter>();
                        if (meshFilter != null)
                        {
                            shovelHelperData.neighborCellFilter = meshFilter;
                            shovelHelperData.neighborCellNewMesh = themeStageData.mesh.GetGroundMesh(neighborCellNewGroundType);
                        }
                    }
                }
            }
		
            // themeStageData here is the value cached by the last SetNewParams call.
            shovelHelperData.buriedObstacleMesh = themeStageData.mesh.GetGroundMesh(newGroundType);
            return shovelHelperData;
        }
    }
}
