/*
 * Builds the level out of chunks nine cells wide, laid end to end along z. Awake parses text
 * templates from Resources into cell, ground and obstacle grids. Each Generate call takes the next
 * ChunkMap from a ring of child objects. It places a height transition if needed and copies a
 * template into the shared cellMap. It then scatters extra items with a centre-weighted random
 * pick, hands the map to the ChunkMap and spawns scene objects row by row in a coroutine.
 * previousChunkPosition and previousChunkHeight carry where the last chunk ended from one call to
 * the next, and OnRestart resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Cell coordinates are [x column, z row] throughout; x runs 0..8 across the track and z runs
	/// along it, one unit per cell.
	/// </summary>
	public class ChunkGenerator : MonoBehaviour
	{
		/// <summary>
		/// Number of columns; template files must have exactly this many lines.
		/// </summary>
		public const int ChunkWidth = 9;
		/// <summary>
		/// Initial row capacity of cellMap only; SetChunkDepth grows the array when a template is
		/// deeper.
		/// </summary>
		public const int ChunkDepth = 100;

		/// <summary>
		/// Regular templates, picked by difficulty in PickRandomTemplate.
		/// </summary>
		private readonly List<ChunkTemplate> chunkTemplates       = new List<ChunkTemplate>();
		/// <summary>
		/// Tutorial templates, picked by 1-based position in PickTutorialTemplate.
		/// </summary>
		private readonly List<ChunkTemplate> tutorialChunkTemplates = new List<ChunkTemplate>();

		//SerializedObjects.
		[SerializeField]
		private GameObject              pitObstaclePrefab;
		[SerializeField]
		private GameObject              coinPrefab;
		[SerializeField]
		private GameObject              chestPrefab;
		[SerializeField]
		private GameObject              rollingObstaclePrefab;
		[SerializeField]
		private GameObject              trapPrefab;
		[SerializeField]
		private GameObject              shovelPrefab;
		[SerializeField]
		private GameObject              slowMotionPrefab;
		[SerializeField]
		private GameObject				ghostBonusPrefab;
		[SerializeField, Space(10f)]
		private TransitionsGenerator    transitionsGenerator;

		private SkinsPool           skinsPool;
		private PlayerMapLinker     playerMapLinker;

		private ChunkTemplate startChunkTemplate;

		/// <summary>
		/// Highest difficulty digit seen while loading templates, including the start and tutorial
		/// ones.
		/// </summary>
		[HideInInspector]
		public int maxChunkDifficulty;

		/// <summary>
		/// Child ChunkMaps reused in rotation; a chunk's objects live until its parent comes round
		/// again in GetChunkParent.
		/// </summary>
		private ChunkMap[] chunkParents;
		private int chunksCount;
		/// <summary>
		/// Incremented before use, so with three parents the order is 1, 2, 0, 1, and so on.
		/// </summary>
		private int chunkIndex;

		/// <summary>
		/// Rows used by the chunk being built; set from the template by SetChunkDepth, and ClearMap
		/// also relies on it.
		/// </summary>
		private int currentChunkDepth = 40;
		/// <summary>
		/// Working grid reused for every chunk; the Cell objects are created once and then
		/// overwritten.
		/// </summary>
		private Cell[,] cellMap = new Cell[ChunkWidth, ChunkDepth];

		/// <summary>
		/// Hides Component.transform with a copy cached in Awake.
		/// </summary>
		private Transform transform;

		/// <summary>
		/// Static, shared by every fill coroutine: each FillMapWithObjects sets it true when it
		/// starts and false when it ends.
		/// </summary>
		public static bool chunkGenerationInProgress = false;

		/// <summary>
		/// Where the next chunk or transition goes; z grows by each chunk and transition depth, and
		/// y is the current chunk height.
		/// </summary>
		private Vector3 previousChunkPosition = Vector3.zero;
		/// <summary>
		/// Height of the last chunk; SpawnTransition builds a step from this to the new height.
		/// </summary>
		private float previousChunkHeight;


		//Methods.
		void Awake() 
		{
			// Cache the transform before anything else uses it.
			transform = base.transform;

			// The pool size is fixed here, from whatever ChunkMap children exist when Awake runs.
			chunkParents		= GetComponentsInChildren<ChunkMap>();
			chunksCount			= chunkParents.Length;

			skinsPool = Singleton<SkinsPool>.Instance;
			playerMapLinker = Singleton<PlayerMapLinker>.Instance;
			
			// Fill every slot of the initial 9×100 grid, so that later code can write cell fields
			// without null checks.
			for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
			{
				for(int depthVal = 0; depthVal < ChunkDepth; depthVal++)
				{
					cellMap[widthVal, depthVal] = new Cell();
				}
			}

			// Templates are parsed once; maxChunkDifficulty is ready after Awake.
			LoadAllTemplates();
		}
		
		public void OnRestart()
		{
			// Resetting z as well puts the next chunk back at the origin.
			previousChunkPosition = Vector3.zero;
			previousChunkHeight = 0;
			
			transitionsGenerator.OnRestart();
		}

		public void GenerateStartChunk()
		{
			ChunkMap currChunkMap = GetChunkParent();
			Transform parent =  currChunkMap.transform;
			
			// The start chunk always sits at height 0 with no transition, but z carries on from
			// previousChunkPosition.
			previousChunkPosition.y = 0;
			parent.localPosition = previousChunkPosition;

			// Must come before the copy loop so that cellMap has at least as many rows as the
			// template.
			SetChunkDepth(startChunkTemplate.chunkDepth);
			for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
			{
				for(int depthVal = 0; depthVal < currentChunkDepth; depthVal++)
				{
					Cell cell = cellMap[widthVal, depthVal];
					cell.cellType = startChunkTemplate.cellMap[widthVal, depthVal];
					cell.groundType = startChunkTemplate.groundMap[widthVal, depthVal];
				}
			}

			// Ten decorations, kept off the border and away from pits; see ReplaceFreeFarFromPits.
			AddCellByDistributionWithoutNearPits(CellType.TopStuff, 10);

			// Advance z by this chunk's depth so the next chunk starts right after its last row.
			previousChunkPosition.z += currentChunkDepth;

			currChunkMap.SetNewParams(cellMap, currentChunkDepth, 0);

			StageDataWithMesh stageData = ThemesLocator.GetCurrentStageData();
			// firstChunk true turns template pits into clear cells and spawns all rows in one
			// frame.
			StartCoroutine(FillMapWithObjects(parent, currChunkMap, startChunkTemplate, stageData, true));
			
			playerMapLinker.SetStartChunk(currChunkMap);
		}

		public void GenerateTutorialChunk(ChunkParameters chunkParameters, float height, int templatedIndex, bool nextWithTransition)
		{
			ChunkMap chunkParent = GetChunkParent();
			Transform parent = chunkParent.transform;

			// Runs before ClearMap and SetChunkDepth, so the ladder check in
			// FindBetterPlaceForLadder still sees the previous chunk's cells and depth.
			int depth = SpawnTransition(height, ref previousChunkPosition);
			
			// Clears only up to the previous depth; the template copy below overwrites cell and
			// ground types for the new depth.
			ClearMap();
			previousChunkPosition.y = height;
			parent.localPosition = previousChunkPosition;

			// Reports the world position after the transition offset has been applied.
			EventsManager.ChunkGenerated(parent.position);

			// templatedIndex is 1-based.
			ChunkTemplate template = PickTutorialTemplate(templatedIndex);
			
			SetChunkDepth(template.chunkDepth);
			for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
			{
				for(int depthVal = 0; depthVal < currentChunkDepth; depthVal++)
				{
					Cell cell = cellMap[widthVal, depthVal];
					cell.cellType = template.cellMap[widthVal, depthVal];
					cell.groundType = template.groundMap[widthVal, depthVal];
				}
			}

			previousChunkPosition.z += currentChunkDepth;

			// maxWidth 8 lets GetRandomNumber span columns 0..8 after rounding.
			AddCellByDistribution(CellType.Cube, chunkParameters.cubesAmount, 0, 8);

			AddCellByDistribution(CellType.RollingObstacle, chunkParameters.rollingObstaclesAmount, 0, 8);
			AddCellByDistribution(CellType.TrapObstacle, chunkParameters.trapObstaclesAmount, 0, 8);
			AddCellByDistribution(CellType.GhostBonus, chunkParameters.ghostBonusAmount, 0, 8);
			// Decorations are placed after the gameplay items, so they only get the clear cells
			// those left.
			AddCellByDistributionWithoutNearPits(CellType.TopStuff, 10);

			StageDataWithMesh stageData = ThemesLocator.GetCurrentStageData();
			// The extra ground row past the far end is only needed when a transition follows this
			// chunk.
			if (nextWithTransition)
			{
				CheckGroundHolesAtFarEnd(parent, stageData);
			}
			
			// depth is the transition depth returned above, or 0 when no transition was spawned.
			chunkParent.SetNewParams(cellMap, currentChunkDepth, depth);
			
			StartCoroutine(FillMapWithObjects(parent, chunkParent, template, stageData));
		}

		public void GenerateChunk(ChunkParameters chunkParameters, float height)
		{
			ChunkMap chunkParent = GetChunkParent();
			Transform parent = chunkParent.transform;

			int depth = SpawnTransition(height, ref previousChunkPosition);
			
			ClearMap();
			previousChunkPosition.y = height;
			parent.localPosition = previousChunkPosition;

			EventsManager.ChunkGenerated(parent.position);

			// A random template whose difficulty lies in the requested range.
			ChunkTemplate template = PickRandomTemplate(chunkParameters);

			SetChunkDepth(template.chunkDepth);
			for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
			{
				for(int depthVal = 0; depthVal < currentChunkDepth; depthVal++)
				{
					Cell cell = cellMap[widthVal, depthVal];
					cell.cellType = template.cellMap[widthVal, depthVal];
					cell.groundType = template.groundMap[widthVal, depthVal];
				}
			}

			previousChunkPosition.z += currentChunkDepth;

			// Order matters: each call only takes cells still Clear, so earlier types get the
			// first pick.
			AddCellByDistribution(CellType.Cube, chunkParameters.cubesAmount, 0, 8);
			AddCellByDistribution(CellType.Coin, chunkParameters.coinsAmount, 0, 8);
			// Chests are limited to columns 0..5.
			AddCellByDistribution(CellType.Chest, chunkParameters.chestAmount, 0, 5);

			AddCellByDistribution(CellType.RollingObstacle, chunkParameters.rollingObstaclesAmount, 0, 8);
			AddCellByDistribution(CellType.TrapObstacle, chunkParameters.trapObstaclesAmount, 0, 8);
			AddCellByDistribution(CellType.GhostBonus, chunkParameters.ghostBonusAmount, 0, 8);
			AddCellByDistributionWithoutNearPits(CellType.TopStuff, 10);
			AddCellByDistribution(CellType.ShovelBonus, chunkParameters.shovelBonusAmount, 0, 8);
			AddCellByDistribution(CellType.SlowMotionBonus, chunkParameters.slowMotionBonusAmount, 0, 8);

			StageDataWithMesh stageData = ThemesLocator.GetCurrentStageData();
			// Regular chunks always get the far-end ground row.
			CheckGroundHolesAtFarEnd(parent, stageData);

			chunkParent.SetNewParams(cellMap, currentChunkDepth, depth);
			
			StartCoroutine(FillMapWithObjects(parent, chunkParent, template, stageData));
		}
		
		
		/// <summary>
		/// Walks the map row by row, spawns ground under every non-pit cell and then the item for
		/// its type, and stores the spawned object in the cell. Except for the first chunk it
		/// yields after each row, so a 40-row chunk is spread over 40 frames.
		/// </summary>
		private IEnumerator FillMapWithObjects(Transform parent, ChunkMap chunkMap, ChunkTemplate chunkTemplate, StageDataWithMesh stageData, bool firstChunk = false)
		{
			chunkGenerationInProgress = true;

			// Reads the ChunkMap's own grid and depth as set by SetNewParams.
			Cell[,] chunkCellMap = chunkMap.cellMap;
			Vector3 position = Vector3.zero;

			for(int depthVal = 0; depthVal < chunkMap.chunkDepth; depthVal++)
			{
				position.z = depthVal;

				for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
				{
					position.x = widthVal;

					// Every item type first spawns its ground tile at y 0 and then places the item
					// one unit up.
					switch(chunkCellMap[widthVal, depthVal].cellType)
					{
						case CellType.Clear:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);
						}
						break;

						case CellType.TopStuff:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);
							
							// Decoration sits at ground level, not raised.
							Transform topStuff = ThemesLocator.GetStuff().transform;
							topStuff.SetParent(parent);
							topStuff.localPosition = position;
							chunkCellMap[widthVal, depthVal].gameObject = topStuff.gameObject;
						}
						break;

						case CellType.Cube:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);
							
							Vector3 cubePos = position;
							cubePos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = skinsPool.SpawnCollectablePlayerCube(parent, cubePos);
						}
						break;

						case CellType.Coin:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 coinPos = position;
							coinPos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = coinPrefab.Spawn(parent, coinPos);
						}
						break;

						case CellType.Chest:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 chestPos = position;
							chestPos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = chestPrefab.Spawn(parent, chestPos);
						}
						break;

						case CellType.RollingObstacle:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 obstaclePos = position;
							obstaclePos.y++;

							// The obstacle rolls back toward row 0 until the nearest pit behind it
							// in the same column; with no pit it rolls to z -5, past the chunk
							// start.
							Vector3 rollTarget = obstaclePos;
							rollTarget.z = -5.0f;
							for(int i = depthVal; i >= 0; i--)
							{
								if(chunkCellMap[widthVal, i].cellType == CellType.Pit)
								{
									rollTarget.z = i;
									break;
								}
							}

							// Only z differs, so this is rows travelled: at row 10 with a pit at
							// row 4 the distance is 6, and with no pit it is 15.
							float rollDistance = (obstaclePos - rollTarget).magnitude;
							if(rollDistance < 1.0f)
							{
								continue;
							}

							GameObject rollingObstacleInstance = rollingObstaclePrefab.Spawn(parent, obstaclePos);
							
							RollingObstacle oController = rollingObstacleInstance.GetComponent<RollingObstacle>();
							oController.RollUntil(rollDistance);

							chunkCellMap[widthVal, depthVal].gameObject = rollingObstacleInstance;
						}
						break;

						case CellType.TrapObstacle:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 trapPos = position;
							trapPos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = trapPrefab.Spawn(parent, trapPos);
						}
						break;

						case CellType.ShovelBonus:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 shovelPos = position;
							shovelPos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = shovelPrefab.Spawn(parent, shovelPos);
						}
						break;

						case CellType.SlowMotionBonus:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 slowMoPos = position;
							slowMoPos.y++;
							chunkCellMap[widthVal, depthVal].gameObject = slowMotionPrefab.Spawn(parent, slowMoPos);
						}
						break;
						
						case CellType.GhostBonus:
						{
							SpawnGround(widthVal, depthVal, position, chunkCellMap, parent, stageData);

							Vector3 ghostPos = position;
							ghostPos.y++;
							
							GameObject ghost = ghostBonusPrefab.Spawn(parent, ghostPos);
							// The ghost's detector is switched on as soon as it is spawned.
							ghost.GetComponentInChildren<CubeObstacle>().SetDetectorActive(true);
							chunkCellMap[widthVal, depthVal].gameObject = ghost;
						}
						break;

						case CellType.Pit:
						{
							// The start chunk has no pits: the cell is marked Clear and nothing is
							// spawned for it.
							if(firstChunk)
							{
								chunkCellMap[widthVal, depthVal].cellType = CellType.Clear;
								continue;
							}
							
							GameObject obstacleInstance = pitObstaclePrefab.Spawn(parent, position);
							
							PitObstacleController pitObstacleController = obstacleInstance.GetComponent<PitObstacleController>();
							// Passes the template flag for this cell (true for template values
							// other than 0, 1, 3 and 4) plus the owning map.
							pitObstacleController.SetParameters(chunkTemplate.obstaclesInfo[widthVal, depthVal], chunkMap);
							
							chunkCellMap[widthVal, depthVal].gameObject = obstacleInstance;
						}
						break;

						default:
						{

						}
						break;
					}
				}
				
				// Yielding per row spreads spawning over frames; the start chunk is built at once
				// so it is complete on its first frame.
				if (!firstChunk)
				{
					//Wait one frame to avoid wasting one frame generation.
					yield return null;
				}
			}

			// Reached only when every row has been spawned.
			chunkGenerationInProgress = false;
		}
		
		/// <summary>
		/// The grid only ever grows; a shallower template just uses fewer rows. Example: capacity
		/// 100 and a 120-row template resize it to 9×120, and rows 100..119 get new Cells.
		/// </summary>
		private void SetChunkDepth(int newDepth)
		{
			currentChunkDepth = newDepth;
			
			if(cellMap.GetLength(1) < currentChunkDepth)
			{
				// Existing Cell references are carried over by ResizeArray, and only the new slots
				// are null.
				cellMap = ResizeArray(cellMap, ChunkWidth, currentChunkDepth);

				for(int widthVal = 0; widthVal < ChunkWidth; widthVal++)
				{
					for(int depthVal = 0; depthVal < currentChunkDepth; depthVal++)
					{
						if(cellMap[widthVal, depthVal] == null)
						{
							cellMap[widthVal, depthVal] = new Cell();
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the overlapping block of dimension 0 (rows) and dimension 1 (cols) into a new
		/// array; slots outside it keep the default value.
		/// </summary>
		public static T[,] ResizeArray<T>(T[,] original, int rows, int cols)
		{
			var newArray = new T[rows,cols];
			int minRows = Math.Min(rows, original.GetLength(0));
			int minCols = Math.Min(cols, original.GetLength(1));
			
			for(int i = 0; i < minRows; i++)
			{
				for(int j = 0; j < minCols; j++)
				{
					newArray[i, j] = original[i, j];
				}
			}
			
			return newArray;
		}

		/// <summary>
		/// Heights below 1 mean flat ground: no transition, depth 0. Otherwise the step is the
		/// truncated height difference, for example 3.0 after 1.0 gives 2. The transition is placed
		/// one unit above the previous chunk at its end z, and z is pushed past it.
		/// </summary>
		private int SpawnTransition(float chunkHeight, ref Vector3 previousChunkPosition)
		{
			if(chunkHeight < 1.0f)
			{
				previousChunkHeight = chunkHeight;
				return 0;
			}

			int chunkDepth;
			Transform ladder;
			
			Transform transition = transitionsGenerator.GenerateTransition((int)(chunkHeight - previousChunkHeight), out chunkDepth, out ladder);

			// Called while cellMap still holds the previous chunk, so this tests that chunk's last
			// rows.
			FindBetterPlaceForLadder(cellMap, ladder);

			Vector3 transitionPos = previousChunkPosition;
			transitionPos.y += 1;
			
			transition.localPosition = transitionPos;

			previousChunkHeight = chunkHeight;
			// The next chunk is placed after the transition's own depth.
			previousChunkPosition.z += chunkDepth;

			return chunkDepth;
		}

		private void FindBetterPlaceForLadder(Cell[,] cellsMap, Transform ladder)
		{
			if(ladder == null) return;

			// The ladder's column comes from its rounded local x; the two last rows of that column
			// are checked.
			int ladderColumn = Mathf.RoundToInt(ladder.localPosition.x);
			int ladderLine = currentChunkDepth - 1;
			// Needs at least two rows; the ladder is only kept when neither of the two last cells
			// in its column is a pit.
			if(cellsMap[ladderColumn, ladderLine].cellType != CellType.Pit && cellsMap[ladderColumn, ladderLine-1].cellType != CellType.Pit)
			{
				return;
			}

			//Collapse ladder.
			ladder.gameObject.Recycle();
		}

		/// <summary>
		/// Takes the next pooled parent and clears any objects it still holds from an earlier
		/// chunk.
		/// </summary>
		private ChunkMap GetChunkParent()
		{
			chunkIndex++;
			if(chunkIndex >= chunksCount)
			{
				chunkIndex = 0;
			}

			ChunkMap chunkMap = chunkParents[chunkIndex];

			chunkMap.ClearIfAny();
			return chunkMap;
		}

		/// <summary>
		/// For each interior pit cell (rows 1..depth-2, columns 1..7), places edge sticks on the
		/// non-pit neighbours, two on the neighbour in the next row; the margins keep neighbour
		/// indices in range.
		/// </summary>
		private void AddSelfElumObjects(Transform parent)
		{
			for(int row = 1; row < (currentChunkDepth - 1); row++)
			{
				Vector3 cell = Vector3.zero;
				cell.z = row;

				for(int col = 1; col < 8; col++)
				{
					if(cellMap[col, row].cellType != CellType.Pit)
					{
						continue;
					}

					cell.x = col;

					Cell leftNeighbour = cellMap[col - 1, row];
					if(leftNeighbour.cellType != CellType.Pit)
					{
						Vector3 pos = cell;
						pos.x--;

						SpawnSelfElumStick(CellSide.Top, CellEdge.Right, pos, parent);
					}

					Cell rightNeighbour = cellMap[col + 1, row];
					if(rightNeighbour.cellType != CellType.Pit)
					{
						Vector3 pos = cell;
						pos.x++;

						SpawnSelfElumStick(CellSide.Top, CellEdge.Left, pos, parent);
					}

					Cell upNeighbour = cellMap[col, row - 1];
					if(upNeighbour.cellType != CellType.Pit)
					{
						Vector3 pos = cell;
						pos.z--;

						SpawnSelfElumStick(CellSide.Top, CellEdge.Up, pos, parent);
					}

					Cell bottomNeighbour = cellMap[col, row + 1];
					if(bottomNeighbour.cellType != CellType.Pit)
					{
						Vector3 pos = cell;
						pos.z++;

						SpawnSelfElumStick(CellSide.Left, CellEdge.Up, pos, parent);
						SpawnSelfElumStick(CellSide.Left, CellEdge.Left, pos, parent);
					}
				}
			}
		}

		private void SpawnSelfElumStick(CellSide cellSide, CellEdge cellEdge, Vector3 position, Transform parent)
		{
			Transform stickTransform = ThemesLocator.GetSelfElumStick(cellSide, cellEdge).transform;
			stickTransform.SetParent(parent);
			stickTransform.localPosition = position;
		}

		/// <summary>
		/// Same as the overload below, but records where each cell landed when the random draw
		/// succeeds.
		/// </summary>
		private void AddCellByDistribution(CellType cellType, int amount, List<Coordinates> coordinates, int minDepth = 0)
		{
			for(int cellIter = 0; cellIter < amount; cellIter++)
			{
				ReplaceFreeCell(cellType, minDepth, coordinates);
			}
		}

		private void AddCellByDistribution(CellType cellType, int amount, int minDepth = 0, int maxWidth = 8)
		{
			for(int cellIter = 0; cellIter < amount; cellIter++)
			{
				ReplaceFreeCell(cellType, minDepth, maxWidth);
			}
		}

		private void AddCellByDistributionWithoutNearPits(CellType cellType, int amount)
		{
			for(int cellIter = 0; cellIter < amount; cellIter++)
			{
				ReplaceFreeFarFromPits(cellType);
			}
		}

		/// <summary>
		/// Tries up to 5000 centre-weighted draws for a Clear cell in columns 0..maxWidth and rows
		/// minDepth..depth-1. If none hits, it falls back to a uniform pick among all clear cells,
		/// and that fallback uses every column, not just up to maxWidth.
		/// </summary>
		private void ReplaceFreeCell(CellType cellType, int minDepth, int maxWidth)
		{
			const int MaxIterationsCount = 5000;

			for(int iter = 0; iter < MaxIterationsCount; iter++)
			{
				int x = Mathf.RoundToInt(GetRandomNumber(0, maxWidth));
				int y = Mathf.RoundToInt(GetRandomNumber(minDepth, currentChunkDepth - 1));
				
				if(cellMap[x, y].cellType != CellType.Clear)
				{
					continue;
				}

				cellMap[x, y].cellType = cellType;
				return;
			}

			//Fallback.
			TrySetCellToAnyFreeCell(cellType, minDepth);
		}

		/// <summary>
		/// Columns 1..7 and rows 1..depth-2 keep all four neighbours in range. There is no
		/// fallback: after 5000 misses nothing is placed.
		/// </summary>
		private void ReplaceFreeFarFromPits(CellType cellType)
		{
			const int MaxIterationsCount = 5000;

			for(int iter = 0; iter < MaxIterationsCount; iter++)
			{
				int x = Mathf.RoundToInt(GetRandomNumber(1, ChunkWidth - 2));
				int y = Mathf.RoundToInt(GetRandomNumber(1, currentChunkDepth - 2));

				if(cellMap[x, y].cellType != CellType.Clear)
				{
					continue;
				}

				// Only orthogonal neighbours count; a pit on a diagonal does not block.
				if(cellMap[x - 1, y].cellType == CellType.Pit
				   || cellMap[x + 1, y].cellType == CellType.Pit
				   || cellMap[x, y - 1].cellType == CellType.Pit
				   || cellMap[x, y + 1].cellType == CellType.Pit)
				{
					continue;
				}

				cellMap[x, y].cellType = cellType;
				return;
			}
		}

		private void ReplaceFreeCell(CellType cellType, int minDepth, List<Coordinates> coordinates)
		{
			const int MaxIterationsCount = 5000;

			for(int iter = 0; iter < MaxIterationsCount; iter++)
			{
				// Draws over all columns, 0..8.
				int x = Mathf.RoundToInt(GetRandomNumber(0, ChunkWidth - 1));
				int y = Mathf.RoundToInt(GetRandomNumber(minDepth, currentChunkDepth - 1));
				
				if(cellMap[x, y].cellType != CellType.Clear)
				{
					continue;
				}

				coordinates.Add(new Coordinates { x = x, y = y });
				cellMap[x, y].cellType = cellType;
				return;
			}

			//Fallback.
			TrySetCellToAnyFreeCell(cellType, minDepth);
		}

		/// <summary>
		/// Collects every Clear cell from minDepth on and picks one uniformly; if the chunk is full
		/// it logs and places nothing.
		/// </summary>
		private void TrySetCellToAnyFreeCell(CellType cellType, int minDepth)
		{
			// Shared list, emptied on each call.
			possibleCells.Clear();

			for(int widthIter = 0; widthIter < ChunkWidth; widthIter++)
			{
				for(int lengthIter = minDepth; lengthIter < currentChunkDepth; lengthIter++)
				{
					if(cellMap[widthIter, lengthIter].cellType != CellType.Clear)
					{
						continue;
					}

					possibleCells.Add(new Coordinates { x = widthIter, y = lengthIter });
				}
			}

			int cellCount = possibleCells.Count;
			if(cellCount == 0)
			{
				Debug.Log("No place for cell at chunk");
				return;
			}

			int pickedCellIndex = UnityEngine.Random.Range(0, cellCount);
			Coordinates cellCoords = possibleCells[pickedCellIndex];

			cellMap[cellCoords.x, cellCoords.y].cellType = cellType;
		}

		/// <summary>
		/// Normally distributed value for the range [min, max], so cells near the middle are picked
		/// more often; callers round it and use it as an index.
		/// </summary>
		private static float GetRandomNumber(float min, float max)
		{
			return RandomFromDistribution.RandomRangeNormalDistribution(min, max, RandomFromDistribution.ConfidenceLevel_e._60);
		}

		/// <summary>
		/// Checks that a width×depth block at the start cell fits in the chunk and that it and one
		/// extra cell on its lower-index sides are all Clear. Example: start (2,3) with size 2×2
		/// checks columns 1..3 and rows 2..4.
		/// </summary>
		private bool CanSetObstacle(int obstacleStartWidth, int obstacleStartDepth, int obstacleMaxWidth, int obstacleMaxDepth)
		{
			obstacleMaxWidth = Mathf.Clamp(obstacleMaxWidth - 1, 0, obstacleMaxWidth);
			int widthEndInd = (obstacleStartWidth + obstacleMaxWidth);
			if(widthEndInd >= ChunkWidth)
			{
				return false;
			}
			
			obstacleMaxDepth = Mathf.Clamp(obstacleMaxDepth - 1, 0, obstacleMaxDepth);
			int depthEndInd = (obstacleStartDepth + obstacleMaxDepth);
			if(depthEndInd >= currentChunkDepth)
			{
				return false;
			}
			
			obstacleStartWidth = Mathf.Clamp(obstacleStartWidth - 1, 0, obstacleStartWidth);
			obstacleStartDepth = Mathf.Clamp(obstacleStartDepth - 1, 0, obstacleStartDepth);

			// This clamp is just +1, which turns the inclusive end into the exclusive loop bound.
			widthEndInd = Mathf.Clamp(widthEndInd + 1, widthEndInd, widthEndInd + 1);
			depthEndInd = Mathf.Clamp(depthEndInd + 1, depthEndInd, depthEndInd + 1);

			for(int widthIter = obstacleStartWidth; widthIter < widthEndInd; widthIter++)
			{
				for(int depthIter = obstacleStartDepth; depthIter < depthEndInd; depthIter++)
				{
					if(cellMap[widthIter, depthIter].cellType != CellType.Clear)
					{
						return false;
					}
				}
			}			
			
			return true;
		}

		/// <summary>
		/// Marks the block as pits (size at least 1×1). It then sets ground edges: Cube6 on the
		/// column before the block, Cube2 on the row after it, and Cube8 on that diagonal corner if
		/// it is clear.
		/// </summary>
		private void SetObstacle(int obstacleStartWidth, int obstacleStartDepth, int obstacleMaxWidth, int obstacleMaxDepth, Transform parent)
		{
			//Minimum obstacle length == 1.
			if(obstacleMaxWidth < 1)
			{
				obstacleMaxWidth = 1;
			}
			if(obstacleMaxDepth < 1)
			{
				obstacleMaxDepth = 1;
			}
			
			int widthEndInd = obstacleStartWidth + obstacleMaxWidth;
			int depthEndInd = obstacleStartDepth + obstacleMaxDepth;

			cellMap[obstacleStartWidth, obstacleStartDepth].cellType = CellType.Pit;
			
			for(int widthIter = obstacleStartWidth; widthIter < widthEndInd; widthIter++)
			{
				for(int depthIter = obstacleStartDepth; depthIter < depthEndInd; depthIter++)
				{
					cellMap[widthIter, depthIter].cellType = CellType.Pit;
				}
			}

			int x = obstacleStartWidth - 1;
			if(x >= 0)
			{
				for(int depthIter = obstacleStartDepth; depthIter < depthEndInd; depthIter++)
				{
					cellMap[x, depthIter].groundType = GroundType.Cube6;
				}
			}

			int y = depthEndInd;
			if(y < currentChunkDepth)
			{
				for(int widthIter = obstacleStartWidth; widthIter < widthEndInd; widthIter++)
				{
					cellMap[widthIter, y].groundType = GroundType.Cube2;
				}
			}

			x = obstacleStartWidth - 1;
			if((depthEndInd < currentChunkDepth) && (x >= 0))
			{
				Cell cell = cellMap[x, depthEndInd];
				if(cell.cellType == CellType.Clear)
				{
					cell.groundType = GroundType.Cube8;
				}
			}
		}

		/// <summary>
		/// Resets type, object and ground for the rows of the current depth; call it before
		/// SetChunkDepth so the old chunk's rows are covered.
		/// </summary>
		private void ClearMap()
		{
			for(int widehIter = 0; widehIter < ChunkWidth; widehIter++)
			{
				for(int lengthIter = 0; lengthIter < currentChunkDepth; lengthIter++)
				{
					Cell cell = cellMap[widehIter, lengthIter];
					cell.cellType = CellType.Clear;
					cell.gameObject = null;
					cell.groundType = GroundType.Clear;
				}
			}
		}
		
		/// <summary>
		/// Corrects corner tiles on clear cells. Cube6 becomes Cube3 at row 0 or when the cell one
		/// row back is a pit. Cube2 becomes Cube3 at the right edge or when the cell to its right
		/// is a pit. Outside the start chunk, row-0 Cube3 then becomes Cube6.
		/// </summary>
		private void DefineGroundAngles(CellType[,] cellMap, GroundType[,] groundMap, int currentChunkDepth, bool firstChunk)
		{
			for(int depthIter = 0; depthIter < currentChunkDepth; depthIter++)
			{
				for(int widthIter = 0; widthIter < ChunkWidth; widthIter++)
				{
					if(cellMap[widthIter, depthIter] != CellType.Clear)
					{
						continue;
					}

					if(groundMap[widthIter, depthIter] == GroundType.Cube6)
					{
						int previousDepth = depthIter - 1;
						if(previousDepth < 0)
						{
							groundMap[widthIter, depthIter] = GroundType.Cube3;
							continue;
						}
						
						if(cellMap[widthIter, previousDepth] == CellType.Pit)
						{
							groundMap[widthIter, depthIter] = GroundType.Cube3;
							continue;
						}
					}

					if(groundMap[widthIter, depthIter] == GroundType.Cube2)
					{
						int x = widthIter + 1;
						if(x >= ChunkWidth)
						{
							groundMap[widthIter, depthIter] = GroundType.Cube3;
							continue;
						}

						if(cellMap[x, depthIter] == CellType.Pit)
						{
							groundMap[widthIter, depthIter] = GroundType.Cube3;
							continue;
						}
					}
				}
			}

			if(firstChunk)
			{
				return;
			}
			
			for(int widthIter = (ChunkWidth - 1); widthIter >= 0; widthIter--)
			{
				if(groundMap[widthIter, 0] == GroundType.Clear)
				{
					continue;
				}

				if(groundMap[widthIter, 0] == GroundType.Cube3)
				{
					groundMap[widthIter, 0] = GroundType.Cube6;
				}
			}
		}

		/// <summary>
		/// Cube6 tiles come in a shadowed variant; every other type uses the plain ground.
		/// </summary>
		private void SpawnGround(int x, int y, Vector3 position, Cell[,] map, Transform parent, StageDataWithMesh stageData)
		{
			GroundType groundType = DefineGroundType(x, y, map);
			if(groundType == GroundType.Cube6)
			{
				map[x, y].gameObject = LocateGroundWithShadowAtScene(groundType, position, parent, stageData);
			}
			else
			{
				map[x, y].gameObject = LocateGroundAtScene(groundType, position, parent, stageData);
			}
		}
		
		/// <summary>
		/// Cells with no assigned ground default to Cube5.
		/// </summary>
		private GroundType DefineGroundType(int x, int y, Cell[,] map)
		{
			if(map[x, y].groundType != GroundType.Clear)
			{
				return map[x, y].groundType;
			}

			return GroundType.Cube5;
		}
		
		/// <summary>
		/// Fills empty ground on the chunk's borders. Row 0 gets Cube1 in the start chunk and Cube4
		/// otherwise. The far-right cell of row 0 always gets the side cube unless it is a pit. The
		/// rest of column 8 gets Cube6. This runs before DefineGroundAngles, which may turn those
		/// Cube6 into Cube3.
		/// </summary>
		private static void DefineGroundAtMapEdges(CellType[,] cellMap, GroundType[,] groundMap, int currentChunkDepth, bool firstChunk)
		{
			GroundType backBorderCube = firstChunk ? GroundType.Cube1 : GroundType.Cube4;
			for(int i = 0; i < (ChunkWidth - 1); i++)
			{
				if(groundMap[i, 0] != GroundType.Clear)
				{
					continue;
				}
				
				if(cellMap[i, 0] != CellType.Pit)
				{
					groundMap[i, 0] = backBorderCube;
				}
			}
			
			GroundType sideCube = firstChunk ? GroundType.Cube2 : GroundType.Cube3;
			if(cellMap[ChunkWidth - 1, 0] != CellType.Pit)
			{
				groundMap[ChunkWidth - 1, 0] = sideCube;
			}
			
			for(int j = 1; j < currentChunkDepth; j++)
			{
				int edgeX = ChunkWidth - 1;
				if(groundMap[edgeX, j] != GroundType.Clear)
				{
					continue;
				}
				
				if(cellMap[edgeX, j] != CellType.Pit)
				{
					groundMap[edgeX, j] = GroundType.Cube6;
				}
			}
		}

		/// <summary>
		/// Spawns one extra row of ground at z = depth, just past the last row, straight into the
		/// scene without recording it in cellMap. It works from right to left. Example: if the last
		/// row's columns 7 and 6 are Pit and Clear, column 7 gets Cube2, column 6 Cube8 and column
		/// 5 Cube5.
		/// </summary>
		private void CheckGroundHolesAtFarEnd(Transform parent, StageDataWithMesh stageData)
		{
			Vector3 position = Vector3.zero;
			position.z = currentChunkDepth;
			position.x = ChunkWidth - 1;
			
			// Column 8 uses Cube2 when its last cell has no ground set, otherwise Cube3.
			GroundType groundType = (cellMap[ChunkWidth-1, currentChunkDepth - 1].groundType == GroundType.Clear) ? GroundType.Cube2 : GroundType.Cube3;
			LocateGroundAtScene(groundType, position, parent, stageData);
			
			GroundType groundBorder = (groundType == GroundType.Cube3) ? GroundType.Cube1 : GroundType.Clear;

			for(int widthIter = (ChunkWidth - 2); widthIter >= 0; widthIter--)
			{
				position.x = widthIter;

				Cell neighbour = cellMap[widthIter, currentChunkDepth - 1];
				// Any non-clear cell in the last row is followed by Cube2; a clear cell right
				// after one gets Cube8, and other clear cells get Cube5.
				if(neighbour.cellType != CellType.Clear)
				{
					groundBorder = GroundType.Cube2;
				}
				else
				{
					if(groundBorder == GroundType.Cube2)
					{
						groundBorder = GroundType.Cube8;
					}
					else
					{
						groundBorder = GroundType.Cube5;
					}
				}
				
				LocateGroundAtScene(groundBorder, position, parent, stageData);
			}
		}
		
		/// <summary>
		/// Gets a ground object for the type and stage from ThemesLocator and parents it to the
		/// chunk at the local cell position.
		/// </summary>
		private GameObject LocateGroundAtScene(GroundType groundType, Vector3 position, Transform parent, StageDataWithMesh stageData)
		{
			Transform groundTransform = ThemesLocator.GetGround(groundType, stageData).transform;
			groundTransform.SetParent(parent);
			groundTransform.localPosition = position;
			return groundTransform.gameObject;
		}

		private GameObject LocateGroundWithShadowAtScene(GroundType groundType, Vector3 position, Transform parent, StageDataWithMesh stageData)
		{
			Transform groundTransform = ThemesLocator.GetGroundWithShadow(groundType, stageData).transform;
			groundTransform.SetParent(parent);
			groundTransform.localPosition = position;
			return groundTransform.gameObject;
		}
		
		/// <summary>
		/// Templates that fail to parse come back null and are skipped. The start template is
		/// loaded directly and is not checked for null here.
		/// </summary>
		private void LoadAllTemplates()
		{
			TextAsset[] chunkTemplatesAssets = Resources.LoadAll<TextAsset>("ChunkTemplates");

			foreach(TextAsset chunkAssetInfo in chunkTemplatesAssets)
			{
				ChunkTemplate chunkTemplate = LoadChunkTemplates(chunkAssetInfo, false);
				if(chunkTemplate == null)
				{
					continue;
				}

				chunkTemplates.Add(chunkTemplate);
			}

			TextAsset startChunkAsset = Resources.Load<TextAsset>("StartChunk/0");
			startChunkTemplate = LoadChunkTemplates(startChunkAsset, true);

			
			// The folder name must match the Resources folder exactly as written.
			TextAsset[] tutorialChunkTemplatesAssets = Resources.LoadAll<TextAsset>("TutorualChunkTemplates");

			foreach(TextAsset chunkAssetInfo in tutorialChunkTemplatesAssets)
			{
				ChunkTemplate chunkTemplate = LoadChunkTemplates(chunkAssetInfo, false);
				if(chunkTemplate == null)
				{
					continue;
				}

				tutorialChunkTemplates.Add(chunkTemplate);
			}
		}

		/// <summary>
		/// templatedIndex 1 picks the first loaded tutorial template, in the order
		/// Resources.LoadAll returned them; 0 is out of range.
		/// </summary>
		private ChunkTemplate PickTutorialTemplate(int templatedIndex)
		{
			templatedIndex--;
			return tutorialChunkTemplates[templatedIndex];
		}
		
		/// <summary>
		/// Difficulty bounds are inclusive. If no template matches, any template is picked
		/// uniformly, with a log message.
		/// </summary>
		private ChunkTemplate PickRandomTemplate(ChunkParameters chunkParameters)
		{
			List<int> indices = new List<int>();

			for(int templateIter = 0; templateIter < chunkTemplates.Count; templateIter++)
			{
				if(chunkTemplates[templateIter].templateDifficulty <= chunkParameters.maxDifficulty &&
				   chunkTemplates[templateIter].templateDifficulty >= chunkParameters.minDifficulty)
				{
					indices.Add(templateIter);
				}
			}

			if(indices.Count == 0)
			{
				Debug.Log("Picked random template, failed to find any matchig");
				return chunkTemplates[UnityEngine.Random.Range(0, chunkTemplates.Count)];
			}

			int index = indices[UnityEngine.Random.Range(0, indices.Count)];
			return chunkTemplates[index];
		}
		
		/// <summary>
		/// Parsed template: per-cell type, precomputed ground tiles, and pit flags that are passed
		/// on to PitObstacleController.
		/// </summary>
		private class ChunkTemplate
		{
			public string name;
			
			public CellType[,] cellMap;
			public GroundType[,] groundMap;
			
			public bool[,] obstaclesInfo;
			
			public int templateDifficulty;
			public int chunkDepth;
		}

		/// <summary>
		/// Each of the 9 lines is one column x, and its comma-separated values are the rows along
		/// z. Depth comes from the first line, so a trailing newline adds a tenth, empty line and
		/// the template is rejected. Difficulty is the first character of the asset name, so "3..."
		/// gives 3; if that character is not a digit, an error is logged and difficulty stays 0.
		/// </summary>
		private ChunkTemplate LoadChunkTemplates(TextAsset templateAsset, bool firstChunk)
		{
			// Splits on both CRLF and LF, so files with either line ending load the same way.
			string[] lines = templateAsset.text.Split(lineSeparator, StringSplitOptions.None);

			if(lines.Length != ChunkWidth)
			{
				Debug.LogErrorFormat("Wrong lines count '{0}' for template: {1}", lines.Length, templateAsset.name);
				return null;
			}
			
			int chunkDepth = lines[0].Split(new []{','}).Length;

			int templateDifficulty = 0;
			char difficultyChar = templateAsset.name[0];
			bool parseDifficultyRes = Int32.TryParse(difficultyChar.ToString(), out templateDifficulty);
			if(!parseDifficultyRes)
			{
				Debug.LogError("Failed to parse template difficulty");
			}

			ChunkTemplate template = new ChunkTemplate
			{
				name = templateAsset.name,
				cellMap		        = new CellType[ChunkWidth, chunkDepth],
				groundMap	        = new GroundType[ChunkWidth, chunkDepth],
				obstaclesInfo       = new bool[ChunkWidth, chunkDepth],
				templateDifficulty = templateDifficulty,
				chunkDepth = chunkDepth
			};

			if(templateDifficulty > maxChunkDifficulty)
			{
				maxChunkDifficulty = templateDifficulty;
			}

			for(int lineIter = 0; lineIter < ChunkWidth; lineIter++)
			{
				string[] values = lines[lineIter].Split(new []{','});
				for(int valuesIter = 0; valuesIter < chunkDepth; valuesIter++)
				{
					int value = 0;
					// A non-numeric value, or a line shorter than the first one (IndexOutOfRange),
					// is caught here, logged, and rejects the whole template.
					try
					{
						value = Int32.Parse(values[valuesIter]);
					}
					catch(Exception)
					{
						Debug.LogFormat("Value: {0}, file: {1}", valuesIter < values.Length ? values[valuesIter] : null, templateAsset.name);
						return null;
					}

					// Value mapping: 3 is a shovel bonus, 4 a slow-motion bonus, 0 clear; anything
					// else is a pit, with obstaclesInfo set true unless the value is 1.
					if(value == 3)
					{
						template.cellMap[lineIter, valuesIter] = CellType.ShovelBonus;
						continue;
					}
					else if(value == 4)
					{
						template.cellMap[lineIter, valuesIter] = CellType.SlowMotionBonus;
						continue;
					}
					
					if(value == 0)
					{
						template.cellMap[lineIter, valuesIter] = CellType.Clear;
						continue;
					}
					
					template.cellMap[lineIter, valuesIter] = CellType.Pit;
					template.obstaclesInfo[lineIter, valuesIter] = (value == 1) ? false : true;
				}
			}

			// For each pit, marks ground on its neighbours. The cell to its left becomes Cube6.
			// The cell in the next row becomes Cube2 if that cell is already Cube6, otherwise
			// Cube1, or Cube3 in the rightmost column. When both neighbours exist and are not
			// pits, the diagonal cell becomes Cube8. Iterating from the far end lets a nearer pit
			// override what a farther one set.
			for(int widthIter = (ChunkWidth - 1); widthIter >= 0; widthIter--)
			{
				for(int depthIter = (chunkDepth - 1); depthIter >= 0; depthIter--)
				{
					if(template.cellMap[widthIter, depthIter] != CellType.Pit)
					{
						continue;
					}

					// Stays true only when both the left and next-row neighbours are in range and
					// not pits, which also keeps the diagonal lookup in range.
					bool borders = true;

					int x = widthIter - 1;
					int y = depthIter - 0;
					if((x >= 0) && (template.cellMap[x, y] != CellType.Pit))
					{
						template.groundMap[x, y] = GroundType.Cube6;
					}
					else
					{
						borders = false;
					}

					x = widthIter - 0;
					y = depthIter + 1;
					if((y <= (chunkDepth - 1)) && (template.cellMap[x, y] != CellType.Pit))
					{
						GroundType groundType = (template.groundMap[x, y] == GroundType.Cube6) ? GroundType.Cube2 : GroundType.Cube1;
						if(widthIter == (ChunkWidth - 1))
						{
							groundType = GroundType.Cube3;
						}

						template.groundMap[x, y] = groundType;
					}
					else
					{
						borders = false;
					}

					x = widthIter - 1;
					y = depthIter + 1;
					if(borders && (template.cellMap[x, y] != CellType.Pit))
					{
						template.groundMap[x, y] = GroundType.Cube8;
					}
				}
			}

			// Edges first, then angles, since the angle pass corrects tiles that the edge pass
			// just set.
			DefineGroundAtMapEdges(template.cellMap, template.groundMap, template.chunkDepth, firstChunk);
			DefineGroundAngles(template.cellMap, template.groundMap, template.chunkDepth, firstChunk);

			return template;
		}
		
		
		//Utils.
		private class Coordinates
		{
			public int x, y;
		}
		
		/// <summary>
		/// Scratch list for TrySetCellToAnyFreeCell, cleared at the start of each call.
		/// </summary>
		private readonly List<Coordinates> possibleCells = new List<Coordinates>();
		
		private readonly string[] lineSeparator = new string[] { "\r\n", "\n" };
	}
}
