/*
 * A tutorial step supplies message text, its chunk's height, template index and parameters, and
 * the cell type that shows it, plus reset, activation and chunk-generated hooks.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;

namespace Assets.Scripts.Tutorial
{
    /// <summary>Interface for all tutorial steps</summary>
    public interface ITutorialStep
    {
        string GetMessageText();
        int GetChunkHeight();
        int GetChunkTemplateIndex();
        ChunkParameters GetChunkParameters();

        void ResetValues();
        void SetActive();
        void TutorialChunkGenerated();

        CellType NeededCellToShowTutorial();
    }
}
