/*
 * Tutorial step that puts one slow-motion bonus in its chunk and finishes when a slow-motion bonus
 * is collected. SetActive subscribes to the collection event, and the handler unsubscribes before
 * it reports completion. ResetValues clears both the subscription and the template flag so the
 * step can run again.
 */
namespace Assets.Scripts.Tutorial
{
	using Core;
	using Level;
	using Tools;

	public class BulletTimeTutorial : ITutorialStep
	{
		private readonly ChunkParameters chunkParameters;
		private readonly string message;
		private bool spawnedChunkWithBonuses;

		public BulletTimeTutorial()
		{
			chunkParameters = new ChunkParameters();
			chunkParameters.slowMotionBonusAmount = 1;
			message = "Collect a clock\nto slow down time";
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
			// The first call returns template 4 and sets the flag, so every later call returns
			// template 1 until ResetValues clears it.
			var index = spawnedChunkWithBonuses ? 1 : 4;
			spawnedChunkWithBonuses = true;
			return index;
		}

		public string GetMessageText()
		{
			return message;
		}

		public void SetActive()
		{
			EventsManager.OnSlowMotionBonusCollected += OnSlowMotionBonusCollected;
		}

		private void OnSlowMotionBonusCollected()
		{
			EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
			EventsManager.TutorialStepCompleted();
		}

		public void TutorialChunkGenerated()
		{
		}

		public CellType NeededCellToShowTutorial()
		{
			return CellType.SlowMotionBonus;
		}

		public void ResetValues()
		{
			spawnedChunkWithBonuses = false;
			EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
		}
	}
}
