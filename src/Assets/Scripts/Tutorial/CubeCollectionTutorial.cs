/*
 * Tutorial step that asks for five cubes in its chunk and completes once the collected-cube count
 * rises above cubesToFind. SetActive subscribes to the count-change event, and the handler
 * unsubscribes itself before signalling completion. ResetValues removes the subscription if the
 * step never finished.
 */
namespace Assets.Scripts.Tutorial
{
	using Core;
	using Level;
	using Tools;

	public class CubeCollectionTutorial : ITutorialStep
	{
		/// <summary>
		/// Public so that WallHitTutorial can use the same value as its goal for lost cubes.
		/// </summary>
		public const int cubesToFind = 4;

		private readonly ChunkParameters chunkParameters;
		private readonly string message;

		public CubeCollectionTutorial()
		{
			chunkParameters = new ChunkParameters();
			chunkParameters.cubesAmount = 5;
			message = "Collect buddies\nto become higher";
		}

		public int GetChunkHeight()
		{
			return 0;
		}

		public ChunkParameters GetChunkParameters()
		{
			return chunkParameters;
		}

		public int GetChunkTemplateIndex()
		{
			return 1;
		}

		public string GetMessageText()
		{
			return message;
		}

		public void SetActive()
		{
			EventsManager.OnCollectedCubesAmountChanged += OnCollectedCubesAmountChanged;
		}

		public void TutorialChunkGenerated()
		{
		}

		private void OnCollectedCubesAmountChanged(int collectedCubes)
		{
			// The comparison is strict, so with cubesToFind at 4 the step completes on a count of
			// 5, the number of cubes the constructor requests.
			if (collectedCubes > cubesToFind)
			{
				EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
				EventsManager.TutorialStepCompleted();
			}
		}

		public CellType NeededCellToShowTutorial()
		{
			return CellType.Cube;
		}

		public void ResetValues()
		{
			EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
		}
	}
}
