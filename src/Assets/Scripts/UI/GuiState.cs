/*
 * Enumerates eleven UI states, with implicit values from StartMenu (0) to ShareProgress (10) in
 * declaration order.
 */
namespace Assets.Scripts.UI
{
    /// <summary>Defines states of UI of game.</summary>
    public enum GuiState
    {
        StartMenu,
        Gameplay,
        Gameover,
        Pause,
        Store,
        ShareDistanceRecord,
        DailyPrize,
        AskAboutNotification,
        Tutorial,
        Settings,
        ShareProgress
    }
}
