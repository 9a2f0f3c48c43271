/*
 * The first tutorial step: it completes once the player has moved both left and right. SetActive
 * subscribes to side-move events; the first reported X is only a baseline, later values set the
 * direction flags, and once both are set the step unsubscribes and raises TutorialStepCompleted.
 * ResetValues clears the flags and unsubscribes so the step can run again; its chunks have zero
 * height and use template 1.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using Assets.Scripts.Core;

namespace Assets.Scripts.Tutorial
{
    public class InputTutorial : ITutorialStep
    {
        /// <summary>
        /// -1 means no baseline yet.
        /// </summary>
        private int previousPlayerX = -1;
        private bool playerMovedLeft;
        private bool playerMovedRight;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;

        public InputTutorial()
        {
            chunkParameters = new ChunkParameters();
            message = "Tap & Drag left\nand right to move";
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
            EventsManager.OnPlayerMovedSide += OnPlayerMovedSide;
        }

        private void OnPlayerMovedSide(int playerX)
        {
            if (previousPlayerX == -1)
            {
                previousPlayerX = playerX;
                return;
            }

            // Example: baseline 2, then 1 sets left, then 3 sets right and completes; an unchanged
            // X sets nothing.
            if (playerX < previousPlayerX)
            {
                playerMovedLeft = true;
            }
            if (playerX > previousPlayerX)
            {
                playerMovedRight = true;
            }
            previousPlayerX = playerX;

            if (playerMovedLeft && playerMovedRight)
            {
                // Unsubscribing before raising completion keeps this handler from running for
                // later moves.
                EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
                EventsManager.TutorialStepCompleted();
            }
        }

        public void TutorialChunkGenerated()
        {

        }

        /// <summary>
        /// The controller activates this step once a chest cell is visible.
        /// </summary>
        public CellType NeededCellToShowTutorial()
        {
            return CellType.Chest;
        }

        public void ResetValues()
        {
            playerMovedRight = false;
            playerMovedLeft = false;
            previousPlayerX = -1;

            // Removing a handler that is not subscribed does nothing, so this is harmless before
            // SetActive.
            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
        }
    }
}
