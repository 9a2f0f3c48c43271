/*
 * Enumerates twenty player skin types, with implicit values 0 for King through 19 for Profs.
 * Adding members at the end keeps existing numbers.
 */
namespace Assets.Scripts.Themes
{
    /// <summary>Defines types of player skins.</summary>
    public enum SkinType
    {
        King,
        Chinise,
        Clown,
        Diablo,
        Cat,
        Pig,
        SuperHero,
        Eskimo,
        Viking,
        BirdsTotem,
        Elementals,
        Cake,
        Ufo,
        Cars,
        Pirat,
        Undead,
        Beach,
        Dishes,
        House,
        Profs
    }
}
