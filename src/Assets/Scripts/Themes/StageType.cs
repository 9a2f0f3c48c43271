/*
 * Enumerates fifteen stage types, valued 0 (Sands) through 14 (RetroWave). Beach here is 2,
 * unrelated to SkinType.Beach.
 */
namespace Assets.Scripts.Themes
{
    /// <summary>Defines types of stages.</summary>
    public enum StageType
    {
        Sands,
        Canyon,
        Beach,
        Field,
        Sea,
        Forest,
        Clouds,
        NorthPole,
        NightPark,
        Volcano,
        Circus,
        Space,
        Dungeon,
        Sweets,
        RetroWave
    }
}
