/*
 * Exercises the screens around a run by clicking named buttons through Game.Run. It then asserts
 * on GuiState, the show text, Time.timeScale and PlayerPrefs. RunToGameover and EndRun give tests
 * a shared way to reach game over: press Play and stay invincible until a distance is reached,
 * then drop invincibility until GameController.move turns false and the next screen has had time
 * to appear. Click checks the exact echo of each click, so a missing or misnamed button fails at
 * the click itself. Several tests wait 5.5 seconds after game over, which the first test shows is
 * long enough to reach the record screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using GooglePlayGames;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

namespace Assets.Scripts.Tests
{
    /// <summary>The screens around a run: game over and revive, pause, back key, sharing, settings, achievements.</summary>
    public class ScreensTests
    {
        /// <summary>Plays a run kept alive by the invincibility cheat up to a distance, then lets it end; returns its distance.</summary>
        private static float RunToGameover(float distance = 25f)
        {
            // Expects to start from the start menu of a launched game.
            Click("Play");
            Commands.Wait(1f);
            var mover = Singleton<LevelMover>.Instance;
            Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(true);
            // The 9000-frame cap bounds the wait. The distance is read again after the run ends,
            // so the returned value can exceed the target.
            for (int i = 0; i < 9000 && mover.GetPassedDistance() < distance; i++)
            {
                Commands.Frames(1);
            }
            EndRun();
            return mover.GetPassedDistance();
        }

        /// <summary>Drops invincibility and runs frames until the obstacles end the run and its next screen shows.</summary>
        private static void EndRun()
        {
            Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(false);
            // The 1800-frame cap bounds how long obstacles may take to end the run.
            for (int i = 0; i < 1800 && GameController.move; i++)
            {
                Commands.Frames(1);
            }
            // Two seconds let the screen that follows the run open before the caller asserts on
            // it.
            Commands.Wait(2f);
        }

        private static void Click(string name)
        {
            // Requires the exact echo, including the trailing newline, so a failed click stops the
            // test here.
            Assert.Equal("clicked " + name + "\n", Game.Run("click " + name));
        }

        [Fact]
        public void GameoverCountdownSavesRunAndShowsRecordThenMenu()
        {
            Game.LaunchPlayed();
            float distance = RunToGameover();
            Assert.Equal(GuiState.Gameover, Game.State);

            // 5.5 seconds take the game over countdown through to the record screen.
            Commands.Wait(5.5f);
            Assert.Equal(GuiState.ShareDistanceRecord, Game.State);
            // The saved record equals the run distance exactly, read back by parsing the
            // PlayerData JSON.
            Assert.Equal(distance, JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).distanceRecord);

            Click("Home");
            Commands.Wait(3f);
            string show = Game.Run("show");
            Assert.Equal(GuiState.StartMenu, Game.State);
            // The "#" format prints a whole number with no decimals. For example, 25.6 prints as
            // "26", matching how the menu shows both values.
            Assert.Contains("LastRunValue: " + distance.ToString("#"), show);
            Assert.Contains("BestScoreValue: Best " + distance.ToString("#"), show);
        }

        [Fact]
        public void ReviveForGoldTakesCostAndResumesWithOneCube()
        {
            // 500 coins are enough for a gold revive.
            Game.LaunchPlayed(coins: 500);
            RunToGameover();
            int coins = GameDataManager.GetCollectedCoinsCount();
            Click("ReviveGold");
            Commands.Wait(4f);

            Assert.Equal(GuiState.Gameplay, Game.State);
            // A gold revive costs 50 coins.
            Assert.Equal(coins - 50, GameDataManager.GetCollectedCoinsCount());
            Assert.Equal(1, PlayerTowerController.GetCubesCount());
            Assert.True(GameController.move);
            // The time scale must be back to 1 after the revive.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void VideoClosedEarlyKeepsCountdownAndWatchedVideoRevives()
        {
            Game.LaunchPlayed();
            RunToGameover();
            // The next rewarded video counts as closed before the end.
            PsdkWrapper.NextRewardWatched = false;
            Click("ReviveVideo");
            Commands.Wait(1f);
            Assert.Equal(GuiState.Gameover, Game.State);
            // After an unwatched video the countdown keeps going and shows 4 a second later.
            Assert.Contains("ReviveCountdown: 4", Game.Run("show"));

            Click("ReviveVideo");
            Commands.Wait(4f);
            Assert.Equal(GuiState.Gameplay, Game.State);
            Assert.Equal(1, PlayerTowerController.GetCubesCount());
            Assert.True(GameController.move);
        }

        [Fact]
        public void CanReviveOnlyOnceAfterTwentyAndSixtyPercentOfRecord()
        {
            Game.LaunchPlayed(coins: 10, record: 100);
            var screen = Fields.Get<GameoverScreen>(Singleton<GameController>.Instance, "gameoverScreen");
            // With a record of 100, distances of 19 and 59 are refused and 61 is allowed.
            Assert.False(screen.CanRevive(19f));
            Assert.False(screen.CanRevive(59f));
            Assert.True(screen.CanRevive(61f));
            // reviveUsed is static, so setting it blocks revival even at an allowed distance. It
            // is reset right after so the run below can be revived.
            GameoverScreen.reviveUsed = true;
            Assert.False(screen.CanRevive(61f));

            // Too few coins for gold: only the video is offered.
            GameoverScreen.reviveUsed = false;
            // A run of at least 65 passes the 61 check, so a revive is offered.
            RunToGameover(65f);
            Assert.Equal(GuiState.Gameover, Game.State);
            string show = Game.Run("show");
            Assert.DoesNotContain("ReviveGold", show);
            Assert.Contains("ReviveVideo", show);

            // A second end of the same run skips the game over screen.
            Click("ReviveVideo");
            Commands.Wait(4f);
            EndRun();
            // The second end of the same run must not reach the Gameover state again.
            Assert.NotEqual(GuiState.Gameover, Game.State);
        }

        [Fact]
        public void PauseStopsTimeAndUnpauseCountsDownAndRestoresIt()
        {
            Game.LaunchPlayed();
            Click("Play");
            Commands.Wait(2f);
            Click("Pause");
            Assert.Equal(GuiState.Pause, Game.State);
            Assert.True(GuiController.paused);
            // With the time scale at 0, the passed distance must not change over the next 2
            // seconds.
            Assert.Equal(0f, Time.timeScale);
            float distance = Singleton<LevelMover>.Instance.GetPassedDistance();
            Commands.Wait(2f);
            Assert.Equal(distance, Singleton<LevelMover>.Instance.GetPassedDistance());

            Click("Unpause");
            Commands.Wait(0.6f);
            // After 0.6 seconds the unpause countdown shows 2.
            Assert.Contains("PauseCountdown: 2", Game.Run("show"));
            Commands.Wait(2f);
            Assert.Equal(GuiState.Gameplay, Game.State);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GuiController.paused);
        }

        [Fact]
        public void RestartFromRecordScreenStartsAFreshRunWhoseRecordReplacesThePicture()
        {
            Game.LaunchPlayed();
            RunToGameover();
            Commands.Wait(5.5f);
            var screenshots = UnityEngine.Object.FindObjectOfType<ScreenshotHelper>();
            // Keeps references to the last record's picture and game frame so their fate can be
            // checked later.
            var picture = Fields.Get<Texture2D>(screenshots, "currentScreenshot");
            var gameFrame = Fields.Get<UnityEngine.UI.RawImage>(screenshots, "screenshotImageAtCameraGui").texture;
            Click("Restart");
            Commands.Wait(2f);

            Assert.Equal(GuiState.Gameplay, Game.State);
            Assert.Equal(1f, Time.timeScale);
            // A fresh run has only covered a short distance after 2 seconds.
            Assert.InRange(Singleton<LevelMover>.Instance.GetPassedDistance(), 0.5f, 5f);

            // The next record's picture replaces the textures of the last one.
            Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(true);
            // Twelve seconds of invincible play are meant to beat the old record, so a new record
            // screen follows.
            Commands.Wait(12f);
            EndRun();
            Commands.Wait(5.5f);
            Assert.Equal(GuiState.ShareDistanceRecord, Game.State);
            // Unity's == reports destroyed objects as null, so both old textures must have been
            // destroyed.
            Assert.True(picture == null && gameFrame == null);
        }

        [Fact]
        public void BackKeyPausesRunGoesHomeAndQuitsFromMenu()
        {
            Game.LaunchPlayed();
            Click("Play");
            Commands.Wait(2f);
            // The first Escape pauses the run, and the second leaves it for the start menu.
            Game.Run("key Escape");
            Assert.Equal(GuiState.Pause, Game.State);
            Game.Run("key Escape");
            Commands.Wait(3f);
            Assert.Equal(GuiState.StartMenu, Game.State);
            Assert.Equal(1f, Time.timeScale);
            // Leaving resets the passed distance to 0, compared to 2 places, and restores a time
            // scale of 1.
            Assert.Equal(0f, Singleton<LevelMover>.Instance.GetPassedDistance(), 2);

            Click("Settings");
            Commands.Wait(1f);
            // Escape in settings returns to the menu, and Escape on the menu quits.
            Game.Run("key Escape");
            Commands.Wait(2f);
            Assert.Equal(GuiState.StartMenu, Game.State);
            Game.Run("key Escape");
            Assert.True(EngineHost.HasQuit);
        }

        [Fact]
        public void ShareRecordHandsPictureAndLinkAndPaysBonusOnce()
        {
            Game.LaunchPlayed();
            RunToGameover();
            Commands.Wait(5.5f);
            string picture = Path.Combine(Application.persistentDataPath, "Record.png");
            int coins = GameDataManager.GetCollectedCoinsCount();

            string printed = Game.Printed(() => Click("Share"));
            // The share output must carry the app store link and the path of the record picture,
            // and the picture must exist.
            Assert.Contains("[share] text: " + SocialWrapper.GetAppStoreLink() + " | image: " + picture + " (exists)", printed);
            Commands.Wait(1f);
            // A second share must not pay again: the total rises by exactly one bonus.
            Click("Share");
            Commands.Wait(1f);
            Assert.Equal(coins + GameDataManager.shareScreenshotCoinsBonusAmount, GameDataManager.GetCollectedCoinsCount());
        }

        [Fact]
        public void SettingsButtonsSignOutInAndOpenTheirAddresses()
        {
            Game.LaunchPlayed();
            Click("Settings");
            Commands.Wait(1f);
            // The first SignIn click signs out, so the label offers login and auto login is stored
            // as 0. The second click signs back in and stores 1.
            Click("SignIn");
            Assert.Contains("SignInLabel: LOGIN GOOGLE PLAY", Game.Run("show"));
            Assert.Equal(0, PlayerPrefs.GetInt("AutoLoginGPGS"));
            Commands.Wait(0.5f);
            Click("SignIn");
            Assert.Contains("SignInLabel: EXIT GOOGLE PLAY", Game.Run("show"));
            Assert.Equal(1, PlayerPrefs.GetInt("AutoLoginGPGS"));

            string printed = Game.Printed(() =>
            {
                Click("RemoveAds");
                Click("RateApp");
                Click("MoreApps");
                Click("AboutTab");
                Click("PrivacyPolicy");
            });
            // Clicking RemoveAds must not set the ads-disabled flag.
            Assert.Equal(0, PlayerPrefs.GetInt("publishing_service/are_ads_disabled"));
            Assert.Contains("OpenURL " + SocialWrapper.GetAppStoreLink(), printed);
            Assert.Contains("[ads] show moreApps", printed);
            Assert.Contains("OpenURL https://example.com/privacy", printed);
        }

        [Fact]
        public void ToggleStatePersistsAcrossRelaunch()
        {
            Game.LaunchPlayed();
            Click("Settings");
            Commands.Wait(1f);
            Click("Music");
            // Quitting here stores the settings before the relaunch reads them back.
            Game.Run("quit");

            Game.Relaunch();
            Click("Settings");
            Commands.Wait(1f);
            string show = Game.Run("show");
            // Only music was toggled, so sound stays on.
            Assert.Contains("MusicState: Off", show);
            Assert.Contains("SoundState: On", show);
            Assert.Equal(0, PlayerPrefs.GetInt("MusicOnKey"));
        }

        [Fact]
        public void ClearSavesResetsProfileAndFlagsAndQuits()
        {
            Game.LaunchPlayed(coins: 300, record: 40);
            Click("Settings");
            Commands.Wait(1f);
            Click("ClearSaves");
            // Clearing saves quits the game at once.
            Assert.True(EngineHost.HasQuit);

            Game.Relaunch();
            // After the relaunch, coins, the tutorial flag and the first-prize flag are all back
            // to 0.
            Assert.Equal(0, GameDataManager.GetCollectedCoinsCount());
            Assert.Equal(0, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));
            Assert.Equal(0, PlayerPrefs.GetInt("FirstPrizeReceived"));
        }

        [Fact]
        public void TestAchievementsModeShowsTheCheatButtons()
        {
            Game.LaunchPlayed();
            Click("Settings");
            Commands.Wait(1f);
            Click("TestAchievementsMode");
            Assert.True(GameController.testAchievementsMode);
            // Test mode also shows the cheat buttons held in a private field of GameController.
            Assert.True(Fields.Get<GameObject>(Singleton<GameController>.Instance, "cheatButtons").activeSelf);
        }

        [Fact]
        public void RecordIsReportedAndAchievementsUnlockAtThresholdOnceAndTheServiceScreensShowThem()
        {
            Game.LaunchPlayed();
            // These private dictionaries of the games platform hold what was reported. They are
            // cleared so only this test's reports count.
            var kept = Fields.Get<Dictionary<string, long>>(PlayGamesPlatform.Instance, "bestScores");
            var progress = Fields.Get<Dictionary<string, double>>(PlayGamesPlatform.Instance, "achievementProgress");
            kept.Clear();
            progress.Clear();

            float distance = RunToGameover();
            // The leaderboard receives the run distance cut to a long.
            Assert.Equal((long)distance, kept["YOUR_LEADERBOARD_ID"]);

            // Nine cubes do not unlock the first-stack achievement. Ten cubes unlock it at 100.
            EventsManager.CollectedCubesAmountChanged(9);
            Assert.False(progress.ContainsKey("ACHIEVEMENT_ID_FIRST_STACK"));
            EventsManager.CollectedCubesAmountChanged(10);
            Assert.Equal(100, progress["ACHIEVEMENT_ID_FIRST_STACK"]);
            // A record of 100 unlocks the hiker achievement.
            Singleton<AchievementsMonitor>.Instance.NewDistanceRecord(100f);
            Assert.Equal(100, progress["ACHIEVEMENT_ID_HIKER"]);
            Commands.Wait(5.5f);
            Click("Home");
            Commands.Wait(3f);
            string printed = Game.Printed(() =>
            {
                Click("Leaderboard");
                Click("Achievements");
            });
            // The leaderboard output must end with the reported score followed by a newline.
            Assert.Matches(@"\[games\] leaderboard YOUR_LEADERBOARD_ID: .* " + (long)distance + "\n", printed);
            Assert.Matches(@"\[games\] achievements: .*ACHIEVEMENT_ID_FIRST_STACK=100%", printed);

            // The unlock is remembered in the save, so the next launch does not send it again.
            Game.Run("quit");
            Game.Relaunch();
            // progress is cleared after the relaunch, so any report of 12 cubes would show up as a
            // new entry.
            progress.Clear();
            EventsManager.CollectedCubesAmountChanged(12);
            Assert.Empty(progress);
        }
    }
}
