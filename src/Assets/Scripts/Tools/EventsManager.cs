/*
 * Lets game systems talk through static events. Code anywhere raises an event by calling its
 * matching method, and each handler subscribed at that moment runs synchronously, in subscription
 * order, before the method returns. Each event has exactly one raise method, and no raise method
 * fires another event, so combined events such as OnAllDataLoaded are raised only by their own
 * callers. Because the events are static, they keep their subscribers referenced until the
 * handlers are removed, so objects that subscribe must unsubscribe when they go away.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Game-wide events. Each raise method calls its event's current subscribers and does nothing
    /// when there are none; handlers may unsubscribe while being called.
    /// </summary>
    public static class EventsManager
    {
        /// <summary>A new run begins.</summary>
        public static event Action OnStartGame;
        /// <summary>The level is reset before a new run.</summary>
        public static event Action OnRestart;
        /// <summary>The tower comes back after game over.</summary>
        public static event Action OnRevive;
        /// <summary>The screen transition has faded out.</summary>
        public static event Action OnTransitionFaded;

        /// <summary>
        /// Raised only through PlayerDataLoaded. Raising OnAllDataLoaded does not raise this event,
        /// so a subscriber that wants each part on its own listens here and to
        /// OnGameSettingsLoaded.
        /// </summary>
        public static event Action<PlayerData> OnPlayerDataLoaded;
        public static event Action<GameSettingsData> OnGameSettingsLoaded;
        /// <summary>Player data and settings are both loaded.</summary>
        public static event Action<PlayerData, GameSettingsData> OnAllDataLoaded;

        /// <summary>A generated chunk, by its world position.</summary>
        public static event Action<Vector3> OnChunkGenerated;
        /// <summary>
        /// Carries no payload, unlike OnChunkGenerated, so subscribers cannot tell from the event
        /// which chunk was recycled.
        /// </summary>
        public static event Action OnChunkRecycled;
        public static event Action OnPlayerEnteredNextTheme;
        /// <summary>The background colour to show, and whether it is the initial one.</summary>
        public static event Action<Color, bool> OnBackgrounColorChange;

        /// <summary>The player's row within the current chunk.</summary>
        public static event Action<int> OnPlayerMovedForward;
        /// <summary>The player's lane.</summary>
        public static event Action<int> OnPlayerMovedSide;

        /// <summary>A cube was picked up: the picked cube's transform.</summary>
        public static event Action<Transform> OnCubeCollected;
        /// <summary>A ghost cube was picked up: the ghost's transform.</summary>
        public static event Action<Transform> OnGhostCollected;
        /// <summary>
        /// OnCubeLost and OnAllCubesLost each have their own raise method, and raising one never
        /// raises the other.
        /// </summary>
        public static event Action OnCubeLost;
        public static event Action OnAllCubesLost;
        /// <summary>The tower's new number of cubes.</summary>
        public static event Action<int> OnCollectedCubesAmountChanged;
        /// <summary>
        /// Carries the CoinType, so one handler can tell coin kinds apart.
        /// </summary>
        public static event Action<CoinType> OnCoinCollected;
        public static event Action OnShovelCollected;
        public static event Action OnSlowMotionBonusCollected;
        public static event Action OnRefreshCoinsCounter;

        /// <summary>
        /// Applied and selected are separate events with the same SkinType payload, and raising one
        /// does not raise the other.
        /// </summary>
        public static event Action<SkinType> OnSkinApplied;
        public static event Action<SkinType> OnSkinSelected;

        /// <summary>A button was pressed at a screen position.</summary>
        public static event Action<Vector2, CommonButton.ButtonType> OnButtonClicked;
        /// <summary>
        /// Passes the InlayButton itself rather than a type or position, so handlers can compare it
        /// with buttons they hold.
        /// </summary>
        public static event Action<InlayButton> OnInlayButtonClick;

        /// <summary>
        /// The three tutorial events fire only from their own methods, in whatever order callers
        /// use them; nothing here enforces started, then steps, then completed.
        /// </summary>
        public static event Action OnTutorialStarted;
        public static event Action OnTutorialStepCompleted;
        public static event Action OnTutorialCompleted;

        /// <summary>
        /// If a handler throws, handlers subscribed after it do not run and the exception reaches
        /// the caller of StartGame; the same holds for every raise method here.
        /// </summary>
        public static void StartGame()
        {
            if (OnStartGame != null) OnStartGame();
        }

        public static void Restart()
        {
            if (OnRestart != null) OnRestart();
        }

        public static void Revive()
        {
            if (OnRevive != null) OnRevive();
        }

        public static void TransitionFaded()
        {
            if (OnTransitionFaded != null) OnTransitionFaded();
        }

        public static void PlayerDataLoaded(PlayerData playerData)
        {
            if (OnPlayerDataLoaded != null) OnPlayerDataLoaded(playerData);
        }

        public static void GameSettingsLoaded(GameSettingsData gameSettingsData)
        {
            if (OnGameSettingsLoaded != null) OnGameSettingsLoaded(gameSettingsData);
        }

        /// <summary>
        /// Calls only the OnAllDataLoaded subscribers, handing them both objects exactly as passed.
        /// </summary>
        public static void AllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            if (OnAllDataLoaded != null) OnAllDataLoaded(playerData, gameSettingsData);
        }

        public static void ChunkGenerated(Vector3 position)
        {
            if (OnChunkGenerated != null) OnChunkGenerated(position);
        }

        public static void ChunkRecycled()
        {
            if (OnChunkRecycled != null) OnChunkRecycled();
        }

        public static void PlayerEnteredNextTheme()
        {
            if (OnPlayerEnteredNextTheme != null) OnPlayerEnteredNextTheme();
        }

        /// <summary>
        /// initialBg is passed through unchanged as the second argument, next to the colour.
        /// </summary>
        public static void BackgrounColorChange(Color backgroundColor, bool initialBg)
        {
            if (OnBackgrounColorChange != null) OnBackgrounColorChange(backgroundColor, initialBg);
        }

        /// <summary>
        /// playerZ reaches subscribers as is. There is no range check here, so a value outside the
        /// chunk reaches every handler.
        /// </summary>
        public static void PlayerMovedForward(int playerZ)
        {
            if (OnPlayerMovedForward != null) OnPlayerMovedForward(playerZ);
        }

        public static void PlayerMovedSide(int playerX)
        {
            if (OnPlayerMovedSide != null) OnPlayerMovedSide(playerX);
        }

        public static void CubeCollected(Transform collectedCube)
        {
            if (OnCubeCollected != null) OnCubeCollected(collectedCube);
        }

        public static void GhostCollected(Transform ghost)
        {
            if (OnGhostCollected != null) OnGhostCollected(ghost);
        }

        public static void CubeLost()
        {
            if (OnCubeLost != null) OnCubeLost();
        }

        public static void AllCubesLost()
        {
            if (OnAllCubesLost != null) OnAllCubesLost();
        }

        /// <summary>
        /// Passes the count as given. Zero or negative values are not filtered, and this method
        /// does not raise OnAllCubesLost; for example, a count of 0 only notifies amount
        /// subscribers.
        /// </summary>
        public static void CollectedCubesAmountChanged(int collectedCubes)
        {
            if (OnCollectedCubesAmountChanged != null) OnCollectedCubesAmountChanged(collectedCubes);
        }

        public static void CoinCollected(CoinType coinType)
        {
            if (OnCoinCollected != null) OnCoinCollected(coinType);
        }

        public static void ShovelCollected()
        {
            if (OnShovelCollected != null) OnShovelCollected();
        }

        public static void SlowMotionBonusCollected()
        {
            if (OnSlowMotionBonusCollected != null) OnSlowMotionBonusCollected();
        }

        public static void RefreshCoinsCounter()
        {
            if (OnRefreshCoinsCounter != null) OnRefreshCoinsCounter();
        }

        public static void SkinApplied(SkinType skinType)
        {
            if (OnSkinApplied != null) OnSkinApplied(skinType);
        }

        public static void SkinSelected(SkinType skinType)
        {
            if (OnSkinSelected != null) OnSkinSelected(skinType);
        }

        /// <summary>
        /// The screen position and button type reach every subscriber unchanged and in that
        /// argument order.
        /// </summary>
        public static void ButtonClicked(Vector2 position, CommonButton.ButtonType buttonType)
        {
            if (OnButtonClicked != null) OnButtonClicked(position, buttonType);
        }

        public static void InlayButtonClick(InlayButton inlayButton)
        {
            if (OnInlayButtonClick != null) OnInlayButtonClick(inlayButton);
        }

        public static void TutorialStarted()
        {
            if (OnTutorialStarted != null) OnTutorialStarted();
        }

        public static void TutorialStepCompleted()
        {
            if (OnTutorialStepCompleted != null) OnTutorialStepCompleted();
        }

        public static void TutorialCompleted()
        {
            // As with every raise method here, the null check means a call with no subscribers
            // simply returns.
            if (OnTutorialCompleted != null) OnTutorialCompleted();
        }
    }
}
