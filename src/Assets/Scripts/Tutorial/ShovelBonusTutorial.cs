/*
 * Tutorial step that asks for four shovel bonuses and one cube and completes on the first shovel
 * pickup. SetActive subscribes, and the handler unsubscribes before reporting completion.
 * ResetValues undoes both the subscription and the template flag.
 */
namespace Assets.Scripts.Tutorial
{
	using Core;
	using Level;
	using Tools;

	public class ShovelBonusTutorial : ITutorialStep
	{
		private readonly ChunkParameters chunkParameters;
		private readonly string message;
		private bool spawnedChunkWithBonuses;

		public ShovelBonusTutorial()
		{
			chunkParameters = new ChunkParameters();
			chunkParameters.shovelBonusAmount = 4;
			chunkParameters.cubesAmount = 1;
			message = "Collect a shovel\nto fill up gaps";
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
			// Template 3 is used only for the first chunk requested, and every later request gets
			// template 1 until ResetValues clears the flag.
			var index = spawnedChunkWithBonuses ? 1 : 3;
			spawnedChunkWithBonuses = true;

			return index;
		}

		public string GetMessageText()
		{
			return message;
		}

		public void SetActive()
		{
			EventsManager.OnShovelCollected += OnShovelCollected;
		}

		private void OnShovelCollected()
		{
			EventsManager.OnShovelCollected -= OnShovelCollected;
			EventsManager.TutorialStepCompleted();
		}

		public void TutorialChunkGenerated()
		{
		}

		public CellType NeededCellToShowTutorial()
		{
			return CellType.ShovelBonus;
		}

		public void ResetValues()
		{
			// Clearing the flag makes the next run of this step start again with template 3.
			spawnedChunkWithBonuses = false;
			EventsManager.OnShovelCollected -= OnShovelCollected;
		}
	}
}
