/*
 * Tutorial step that starts with a chunk of height 1 from template 2 and completes after enough
 * cubes have been lost. Once the tutorial chunk is generated, later chunks switch to height 0 and
 * template 1. OnCubeLost counts losses toward CubeCollectionTutorial.cubesToFind, and ResetValues
 * restores the starting height, template, counter and subscription.
 */
namespace Assets.Scripts.Tutorial
{
	using Core;
	using Level;
	using Tools;

	public class WallHitTutorial : ITutorialStep
	{
		private readonly ChunkParameters chunkParameters;
		private readonly string message;
		private int lostCubesCounter;
		private int currentChunkHeight = 1;
		private int currentChunkTemplateIndex = 2;

		public WallHitTutorial()
		{
			chunkParameters = new ChunkParameters();
			message = "Sacrifice buddies\nto ovecome obstacles";
		}

		public int GetChunkHeight()
		{
			return currentChunkHeight;
		}

		public ChunkParameters GetChunkParameters()
		{
			return chunkParameters;
		}

		public int GetChunkTemplateIndex()
		{
			return currentChunkTemplateIndex;
		}

		public string GetMessageText()
		{
			return message;
		}

		public void SetActive()
		{
			EventsManager.OnCubeLost += OnCubeLost;
		}

		private void OnCubeLost()
		{
			lostCubesCounter++;
			// With cubesToFind at 4, the fourth loss completes the step. Losses that happen before
			// SetActive are not counted, because the handler is not yet subscribed.
			if (lostCubesCounter >= CubeCollectionTutorial.cubesToFind)
			{
				EventsManager.OnCubeLost -= OnCubeLost;
				EventsManager.TutorialStepCompleted();
			}
		}


		public void TutorialChunkGenerated()
		{
			currentChunkHeight = 0;
			currentChunkTemplateIndex = 1;
		}

		public CellType NeededCellToShowTutorial()
		{
			return CellType.Pit;
		}

		public void ResetValues()
		{
			currentChunkHeight = 1;
			currentChunkTemplateIndex = 2;
			lostCubesCounter = 0;
			EventsManager.OnCubeLost -= OnCubeLost;
		}
	}
}
