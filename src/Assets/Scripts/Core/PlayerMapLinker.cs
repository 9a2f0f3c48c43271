/*
 * Maps the player's rounded grid position onto chunk cell maps and fires whatever the player steps
 * on. The X and Z setters round their input and, when the value changes, call OnPositionChanged.
 * That method finds the row within the current chunk, switches to the next chunk once the player
 * has passed its end plus the next chunk's transition rows, recycles the old chunk and triggers
 * the cell underneath and any chest beside it. Each frame, Update also checks two static listener
 * lists against world positions. Nothing is tracked until SetStartChunk supplies a current chunk.
 * The class also answers look-ahead queries for cell visibility and nearby pits.
 */
using System.Collections.Generic;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Core
{
	using Tools;

	public class PlayerMapLinker : Singleton<PlayerMapLinker>
	{
		/// <summary>
		/// Number of rows ahead of the player that IsCellVisible scans.
		/// </summary>
		private const int VisibleRange = 10;

		[SerializeField] private ChunkMap[] chunkMaps;
		[SerializeField] private ChunkRecycler chunkRecycler;
		[SerializeField] private GameObject buryPitSignPrefab;
		[SerializeField] private GameObject buryPitSignGroundPrefab;

		/// <summary>
		/// Set by GetNextChunkMap: true when no chunk lies ahead of the current one, false
		/// otherwise.
		/// </summary>
		[HideInInspector] public static bool needNewChunkFast;
		/// <summary>
		/// Shared static lists, cleared in Awake so entries from an earlier scene do not carry
		/// over.
		/// </summary>
		[HideInInspector] public static List<ITriggeredByPlayer> playerPositionListeners = 
			new List<ITriggeredByPlayer>();
		[HideInInspector] public static List<PlayerTrigger> wallPlayerPositionListeners =
			new List<PlayerTrigger>();

		/// <summary>
		/// playerZ counts rows from the start of the run; passedChunksDepth is the playerZ at which
		/// row 0 of the current chunk lies, so their difference is the row within the chunk.
		/// </summary>
		private int playerX;
		private int playerZ;
		private int passedChunksDepth;
		private int nextChunkTransitionDepth;

		private ChunkMap currentChunkMap;
		private ChunkMap nextChunkMap;

		private Vector3 playerAtPos;
		private List<Transform> visibleTest = new List<Transform>(); 


		void Awake()
		{
			playerPositionListeners.Clear();
			wallPlayerPositionListeners.Clear();
			EventsManager.OnRestart += OnRestart;
		}

		private void OnDisable()
		{
			EventsManager.OnRestart -= OnRestart;
		}

		void OnRestart()
		{
			// currentChunkMap is kept here; SetStartChunk is what replaces it.
			nextChunkMap = null;
			passedChunksDepth = 0;
			nextChunkTransitionDepth = 0;
			playerX = 0;
			playerZ = 0;
		}

		public void OnPlayerXChanged(float newPlayerX)
		{
			// Mathf.RoundToInt rounds halves to even, so 1.4 maps to 1, 1.6 to 2 and 2.5 to 2;
			// only a change of the rounded lane raises PlayerMovedSide.
			var newPlayerXInt = Mathf.RoundToInt(newPlayerX);
			if (playerX == newPlayerXInt) return;

			playerX = newPlayerXInt;
			EventsManager.PlayerMovedSide(playerX);

			OnPositionChanged();
		}

		public void OnPlayerZChanged(float newPlayerZ)
		{
			var newPlayerZInt = Mathf.RoundToInt(newPlayerZ);
			if (newPlayerZInt == playerZ) return;

			playerZ = newPlayerZInt;
			OnPositionChanged();
		}

		public void SetStartChunk(ChunkMap startChunk)
		{
			nextChunkMap = null;
			currentChunkMap = startChunk;
			passedChunksDepth = 0;
			nextChunkTransitionDepth = 0;
		}

		public bool IsCellVisible(CellType cellType)
		{
			// Counted from row 0 of the current chunk; it can exceed chunkDepth while the player
			// crosses the transition rows.
			var distanceInCurrentChunk = playerZ - passedChunksDepth;

			// The player is beyond the current chunk, in the transition rows, so the answer is
			// false.
			if (distanceInCurrentChunk >= currentChunkMap.chunkDepth) 
				return false;

			visibleTest.Clear();

			// Example with chunkDepth 20 and the player on row 15: min(25, 19) = 19, so rows 15 to
			// 18 are scanned. Because 19 < 25, the first min(5, nextDepth - 1) rows of the next
			// chunk follow.
			var maxDistance =
				Mathf.Min(distanceInCurrentChunk + VisibleRange, currentChunkMap.chunkDepth - 1);

			for (var z = distanceInCurrentChunk; z < maxDistance; z++) {
				for (var x = 0; x < ChunkGenerator.ChunkWidth; x++) {
					// A cell with no spawned object ends the search as false, even if a match lies
					// further on.
					if (currentChunkMap.cellMap[x, z].gameObject == null) return false;

					visibleTest.Add(currentChunkMap.cellMap[x, z].gameObject.transform);

					if (currentChunkMap.cellMap[x, z].cellType == cellType)
						return true;
				}
			}

			if (nextChunkMap != null && maxDistance < (distanceInCurrentChunk + VisibleRange)) {
				//if nextChunkMap == null then there already was last chunk and no need to spawn anything new
				maxDistance = Mathf.Min(5, nextChunkMap.chunkDepth - 1);

				for (var z = 0; z < maxDistance; z++) {
					for (var x = 0; x < ChunkGenerator.ChunkWidth; x++) {
						if (nextChunkMap.cellMap[x, z].gameObject == null) return false;

						visibleTest.Add(nextChunkMap.cellMap[x, z].gameObject.transform);

						if (nextChunkMap.cellMap[x, z].cellType == cellType) return true;
					}
				}
			}
			return false;
		}

		void Update()
		{
			InvokePlayerPositionListeners();
			InvokeWallPlayerListeners();
		}

		void OnPositionChanged()
		{
			if (currentChunkMap == null) return;

			var distanceInCurrentChunk = playerZ - passedChunksDepth;
			// Raised before any chunk switch, so listeners can receive a row of chunkDepth or more
			// during a transition.
			EventsManager.PlayerMovedForward(distanceInCurrentChunk);


			if (distanceInCurrentChunk >= currentChunkMap.chunkDepth) {

				// The next chunk is looked up lazily, the first time the player steps past the
				// current chunk's end.
				if (nextChunkMap == null) {
					nextChunkMap = GetNextChunkMap();
					if (nextChunkMap != null)
						nextChunkTransitionDepth = nextChunkMap.chunkTransitionDepth;
				}

				// Example with chunkDepth 20 and a next transition depth of 3: rows 20 to 22
				// return here. At row 23, passedChunksDepth grows by 20 and then by 3, so the row
				// becomes 0 in the new chunk.
				if ((distanceInCurrentChunk - (currentChunkMap.chunkDepth + nextChunkTransitionDepth)) < 0)
					return;

				passedChunksDepth += currentChunkMap.chunkDepth;

				var oldCurrentChunkMap = currentChunkMap;
				currentChunkMap = (nextChunkMap == null) ? GetNextChunkMap() : nextChunkMap;

				chunkRecycler.RecycleChunk(oldCurrentChunkMap);

				passedChunksDepth += currentChunkMap.chunkTransitionDepth;

				nextChunkMap = GetNextChunkMap();

				if (nextChunkMap != null)
					nextChunkTransitionDepth = nextChunkMap.chunkTransitionDepth;

				distanceInCurrentChunk = 0;
			}

			// cellMap is indexed [x, z], with x as the lane and z as the row within the chunk.
			var cell = currentChunkMap.cellMap[playerX, distanceInCurrentChunk];

			// Neighbours are checked before the NothingToTrigger test, so a chest beside a clear
			// cell still opens.
			CheckNeighborCells(distanceInCurrentChunk);

			if (NothingToTrigger(cell.cellType)) return;

			ITriggeredByPlayer entity;

			if (cell.cellType == CellType.GhostBonus || cell.cellType == CellType.Cube) {
				// * IMPORTANT ghost and cubes must be ANOTHER child INSIDE togglre class
				entity = cell.gameObject.GetComponentInChildren<ITriggeredByPlayer>();
			}
			else {
				entity = cell.gameObject.GetComponent<ITriggeredByPlayer>();
			}
			entity.OnPlayerEnter();
		}

		void CheckNeighborCells(int z)
		{
			var cell = currentChunkMap.cellMap[playerX, z];
			// A chest under the player was triggered in OnPositionChanged, so the neighbours are
			// not checked.
			if (cell.cellType == CellType.Chest) return;

			var xLeft = playerX - 1;
			// Checks the left neighbour and then the right one, each where it lies inside the track.
			if (xLeft >= 0) {
				TriggerCell(xLeft, z, CellType.Chest);
			}
			var xRight = playerX + 1;
			if (xRight < ChunkGenerator.ChunkWidth) {
				TriggerCell(xRight, z, CellType.Chest);
			}
		}

		void TriggerCell(int cellX, int cellZ, CellType cellTypeToTrigger)
		{
			var cell = currentChunkMap.cellMap[cellX, cellZ];
			if (cell.cellType == cellTypeToTrigger) {
				ITriggeredByPlayer entity = cell.gameObject.GetComponent<ITriggeredByPlayer>();
				entity.OnPlayerEnter();
			}
		}

		/// <summary>
		/// Chooses the chunk whose local z is closest at or above the current chunk's z + 1. For
		/// example, with current z 40 and candidates at 0, 60 and 45, it picks 45. On equal
		/// distances the earlier array entry wins.
		/// </summary>
		ChunkMap GetNextChunkMap()
		{
			var minDistance = float.PositiveInfinity;
			ChunkMap closestChunk = null;
			var currentChunkMapZ = currentChunkMap.transform.localPosition.z + 1;

			for (int i = 0; i < chunkMaps.Length; i++) {
				var chunk = chunkMaps[i];
				var chunkZ = chunk.transform.localPosition.z;

				if (chunkZ < currentChunkMapZ) continue;

				var distance = chunkZ - currentChunkMapZ;

				if (distance >= minDistance) continue;

				minDistance = distance;
				closestChunk = chunk;
			}

			if (closestChunk == null) {
				Debug.LogError("Failed to find closest chunk");
				needNewChunkFast = true;
			}
			else {
				needNewChunkFast = false;
			}
			return closestChunk;
		}

		private void InvokePlayerPositionListeners()
		{
			// Iterating from the end lets RemoveAt run without skipping the next listener.
			for (int i = playerPositionListeners.Count - 1; i >= 0; i--) {

				var playerPositionListener = playerPositionListeners[i];

				var playerPositionListenerTransform = playerPositionListener.GetTransform();

				if (playerPositionListenerTransform.position.z < 0f || !playerPositionListenerTransform.gameObject.activeInHierarchy) {
					//this listener will never be triggered cause it's < z of player or recycled
					playerPositionListeners.RemoveAt(i);
					continue;
				}
				// World z 0 is treated as the player's row: a listener is triggered once its z is
				// between 0 and 0.999 in the player's lane, then removed. Listeners in other lanes
				// stay until they pass below 0.
				if (playerPositionListenerTransform.position.z > 0.999f) continue;

				if (Mathf.RoundToInt(playerPositionListenerTransform.position.x) == playerX)
				{
					playerPositionListener.OnPlayerEnter();
					playerPositionListeners.RemoveAt(i);
				}
			}
		}

		private void InvokeWallPlayerListeners()
		{
			for (int i = wallPlayerPositionListeners.Count - 1; i >= 0; i--) {
				var playerPositionListener = wallPlayerPositionListeners[i];
				var playerPositionListenerTransform = playerPositionListener.GetTransform();

				if (playerPositionListenerTransform.position.z < 0f || !playerPositionListenerTransform.gameObject.activeInHierarchy) {
					//this listener will never be triggered cause it's < z of player or recycled
					wallPlayerPositionListeners.RemoveAt(i);
					continue;
				}
				// While the player is invincible, walls are triggered from up to 2.999 ahead
				// instead of 0.999.
				var invincibleOffset = PlayerTowerController.invincible ? 2f : 0f;
				if (playerPositionListenerTransform.position.z > 0.999f + invincibleOffset) continue;

				if (Mathf.RoundToInt(playerPositionListenerTransform.position.x) == playerX)
				{
					playerPositionListener.OnPlayerEnter();
					wallPlayerPositionListeners.RemoveAt(i);
				}
			}
		}

		private bool NothingToTrigger(CellType cellType)
		{
			// The cell types listed here trigger nothing when the player stands on them.
			if (cellType == CellType.Clear 
				|| cellType == CellType.RollingObstacle
				|| cellType == CellType.TopStuff)
				return true;

			return false;
		}

		public List<PitObstacleController> GetNearToPlayerPits(int nearCellX, int depth)
		{
			int distanceInCurrentChunk = playerZ - passedChunksDepth;

			// Example with chunkDepth 20, the player on row 17 and depth 5: 20 < 22, so rows 17 to
			// 19 of this chunk and rows 0 to 1 of the next are searched.
			if (currentChunkMap.chunkDepth >= distanceInCurrentChunk + depth)
			{
				return GetNearToPlayerPits(nearCellX, distanceInCurrentChunk, distanceInCurrentChunk + depth, currentChunkMap);
			}
			else
			{
				var restCurrentChunk = currentChunkMap.chunkDepth - distanceInCurrentChunk;
				var pits = GetNearToPlayerPits(nearCellX, distanceInCurrentChunk, currentChunkMap.chunkDepth, currentChunkMap);
				var restDepth = depth - restCurrentChunk;
				var nextChunkPits = GetNearToPlayerPits(nearCellX, 0, restDepth, nextChunkMap);
				// For a lane off the track, both lookups return null and so does the result.
				if (nextChunkPits  != null)
				{
					pits.AddRange(nextChunkPits);
				}
				return pits;
			}
		}

		private List<PitObstacleController> GetNearToPlayerPits(int nearCellX, int depthFrom, int depthTo, ChunkMap chunkMap)
		{
			int x = playerX + nearCellX;

			// Out-of-track lanes yield null rather than an empty list.
			if (x < 0 || x >= ChunkGenerator.ChunkWidth) return null;

			List<PitObstacleController> pits = new List<PitObstacleController>();

			for (int z = depthFrom; z < depthTo; z++)
			{
				var cell = chunkMap.cellMap[x, z];

				var isPit = cell.cellType == CellType.Pit;

				if (cell.gameObject == null) continue;

				// Every cell with an object in the range gets a sign: a pit sign on pits and a
				// ground sign otherwise. Only pits are returned.
				SpawnBuryPitSign(cell.gameObject.transform, isPit);

				if (isPit == false) continue;

				pits.Add(cell.gameObject.GetComponent<PitObstacleController>());
			}
			return pits;
		}

		void SpawnBuryPitSign(Transform cell, bool pit)
		{
			// The sign goes at the cell's local x and z under the same parent, with y set to 0.
			var pos = cell.localPosition;
			pos.y = 0;

			if (pit == true) {
				buryPitSignPrefab.Spawn(cell.parent, pos);
			}
			else {
				buryPitSignGroundPrefab.Spawn(cell.parent, pos);
			}
		}
	}
}

namespace Assets.Scripts.Level
{
	using UnityEngine;

	public class ShovelEffectHelper
	{
		public Mesh buriedObstacleMesh;
		public MeshFilter neighborCellFilter;
		public Mesh neighborCellNewMesh;

		public void SetNewMeshToNeighbor()
		{
			// With no neighbour filter assigned, nothing is changed.
			if (neighborCellFilter == null) return;
			neighborCellFilter.mesh = neighborCellNewMesh;
		}
	}
}
