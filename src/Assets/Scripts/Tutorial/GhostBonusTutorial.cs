/*
 * Tutorial step that places one ghost bonus in a chunk built from template 1 and completes on the
 * first ghost-collected event. The handler unsubscribes before it reports completion, so a later
 * pickup cannot finish the step twice. ResetValues removes the subscription when the step is
 * abandoned.
 */
namespace Assets.Scripts.Tutorial
{
	using Core;
	using Level;
	using Tools;
	using UnityEngine;

	public class GhostBonusTutorial : ITutorialStep
	{
		private readonly ChunkParameters chunkParameters;
		private readonly string message;

		public GhostBonusTutorial()
		{
			chunkParameters = new ChunkParameters();
			chunkParameters.ghostBonusAmount = 1;
			message = "Collect a Bubble\nto become even\nhigher temporarily";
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
			EventsManager.OnGhostCollected += OnGhostCollected;
		}

		/// <summary>
		/// The collected transform is ignored, so any ghost pickup counts.
		/// </summary>
		private void OnGhostCollected(Transform collectedCube)
		{
			EventsManager.OnGhostCollected -= OnGhostCollected;
			EventsManager.TutorialStepCompleted();
		}

		public void TutorialChunkGenerated()
		{
		}

		public CellType NeededCellToShowTutorial()
		{
			return CellType.GhostBonus;
		}

		public void ResetValues()
		{
			EventsManager.OnGhostCollected -= OnGhostCollected;
		}
	}
}
