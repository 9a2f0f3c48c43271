// Stand-in for UnityEngine's QualitySettings: remembers the chosen quality level.
namespace UnityEngine
{
    /// <summary>Graphics quality; the level is stored only.</summary>
    public static class QualitySettings
    {
        private static int level;

        /// <summary>Stores the level.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = index;
        }
    }
}
