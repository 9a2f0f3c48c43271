/*
 * Exercises the skin carousel, the coin store, the daily prize and collection sharing on the start
 * menu by sending text commands. Each result is checked through three views: Data parses the saved
 * PlayerData, Label reads the text of a named TMP_Text, and Saved returns the raw JSON in
 * PlayerPrefs. The first argument of LaunchPlayed sets the starting coins, owned lists owned skin
 * indices, and prizeDate sets when the last prize was opened. Payments and rewarded videos are
 * decided by the TestPayNext and NextRewardWatched flags set before the click, and notification
 * scheduling is checked through Game.Printed.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Assets.Scripts.Tests
{
    /// <summary>Skins, the coin store, the daily prize and sharing the collection, pressed as a user would.</summary>
    public class StoreTests
    {
        private static PlayerData Data
        {
            // Reads the save anew on each access, so every assert sees the latest written state.
            get { return Commands.SavedPlayerData(); }
        }

        private static string Label(string name)
        {
            // Returns the text of the first TMP_Text whose object has that name, or null when none
            // is found.
            return UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.gameObject.name == name).Select(t => t.text).FirstOrDefault();
        }

        private static string Saved
        {
            get { return PlayerPrefs.GetString("PlayerData"); }
        }

        [Fact]
        public void SkinsScrollByButtonAndSwipeApplyOwnedAndShowCostOfLocked()
        {
            // Skins 0 and 4 are owned. The asserts below show that these are King and Cat.
            Game.LaunchPlayed(0, owned: "0,4");
            Game.Run("click NextSkin");
            Game.Run("wait 1");
            // Moving onto an owned skin applies and saves it, and switches the theme to Canyon.
            Assert.Equal(SkinType.Cat, Data.selectedSkin);
            Assert.True(UnityEngine.Object.FindObjectOfType<ThemesPool>().IsCurrentTheme(StageType.Canyon));

            Game.Run("click NextSkin");
            Game.Run("wait 1");
            // The next skin is locked, so it shows a cost of 200 and BuySkin takes the place of
            // Play.
            Assert.Equal("200", Label("BuySkinCost"));
            Assert.Contains("buttons: BuySkin, NextSkin, PreviousSkin, Store", Game.Run("show"));

            Game.Run("drag SkinSwipe 300");
            Game.Run("click PreviousSkin");
            Game.Run("wait 1");
            // A swipe of 300 followed by PreviousSkin lands back on King.
            Assert.Equal(SkinType.King, Data.selectedSkin);

            Game.Run("drag SkinSwipe -300");
            Game.Run("wait 1");
            EngineHost.Quit();
            // A swipe of −300 reaches Cat, and quitting writes selectedSkin 4 into the save.
            Assert.Contains("\"selectedSkin\": 4", Saved);
        }

        [Fact]
        public void BuyingASkinWithEnoughCoinsUnlocksAppliesAndSavesIt()
        {
            // 150 coins are enough for the Cat skin, and 50 remain after the purchase.
            Game.LaunchPlayed(150);
            Game.Run("click NextSkin");
            Game.Run("click BuySkin");
            Game.Run("wait 3");

            // The bought skin is added after King in the unlocked list.
            Assert.Equal(new[] { SkinType.King, SkinType.Cat }, Data.unlockedSkins);
            Assert.Equal(SkinType.Cat, Data.selectedSkin);
            Assert.Equal("50", Label("CoinsValue"));
            Assert.Contains("\"coinsCollected\": 50", Saved);
            Assert.Contains("buttons: Play, NextSkin, PreviousSkin, Store", Game.Run("show"));
        }

        [Fact]
        public void BuyingASkinWithTooFewCoinsChangesNothingAndOpensTheStore()
        {
            // 99 coins are one short of the 100 that Cat costs in the test above.
            Game.LaunchPlayed(99);
            Game.Run("click NextSkin");
            Game.Run("click BuySkin");
            Game.Run("wait 2");

            Assert.Equal(GuiState.Store, Game.State);
            Assert.Equal(99, Data.coinsCollected);
            Assert.Equal(new[] { SkinType.King }, Data.unlockedSkins);
            Assert.Equal(SkinType.King, Data.selectedSkin);
        }

        [Fact]
        public void ALockedSkinPreviewsItsThemeWithoutBeingApplied()
        {
            Game.LaunchPlayed(0);
            var themes = UnityEngine.Object.FindObjectOfType<ThemesPool>();
            Assert.True(themes.IsCurrentTheme(StageType.Sands));

            Game.Run("click NextSkin");
            Game.Run("wait 1");

            Assert.True(themes.IsCurrentTheme(StageType.Canyon));
            Assert.Equal(SkinType.King, Data.selectedSkin);
        }

        [Fact]
        public void StoreOpensFromTheCoinCounterWithGainsAndPricesAndAPaidPackAddsItsCoins()
        {
            Game.LaunchPlayed(0);
            Game.Run("click CoinsCounter");
            Game.Run("wait 1");
            Assert.Equal(GuiState.Store, Game.State);
            // Pack gains are fixed labels, while the shown costs must equal the localized prices
            // of the three products.
            Assert.Equal(new[] { "500", "1500", "5000", "25" },
                new[] { Label("SmallPackGain"), Label("MediumPackGain"), Label("BigPackGain"), Label("CoinsForVideoGain") });
            var products = Fields.Get<IStoreController>(Singleton<IAPManager>.Instance, "storeController").products;
            Assert.Equal(new[] { StoreScreen.PRODUCT_SMALL_COINS, StoreScreen.PRODUCT_MEDIUM_COINS, StoreScreen.PRODUCT_BIG_COINS }.Select(id => products.WithID(id).metadata.localizedPriceString),
                new[] { Label("SmallPackCost"), Label("MediumPackCost"), Label("BigPackCost") });

            // The next purchase succeeds, so the medium pack adds its 1500 coins.
            UnityPurchasing.TestPayNext = true;
            Game.Run("click MediumPack");
            Game.Run("wait 1");

            Assert.Equal(1500, Data.coinsCollected);
            Assert.Equal("1500", Label("CoinsValue"));
        }

        [Fact]
        public void UnpaidPackAddsNothingAndOnlyAWatchedVideoAddsAndSavesItsCoins()
        {
            Game.LaunchPlayed(10);
            Game.Run("click Store");
            Game.Run("wait 1");

            // TestPayNext is not set, so the small pack pays nothing.
            Game.Run("click SmallPack");
            Game.Run("wait 1");
            Assert.Equal(10, Data.coinsCollected);

            PsdkWrapper.NextRewardWatched = false;
            Game.Run("click CoinsForVideo");
            Game.Run("wait 1");
            // An unwatched video adds nothing. A watched one adds 25, giving 35, and writes it to
            // the save.
            Assert.Equal(10, Data.coinsCollected);

            Game.Run("click CoinsForVideo");
            Game.Run("wait 1");
            Assert.Equal(35, Data.coinsCollected);
            Assert.Contains("\"coinsCollected\": 35", Saved);
        }

        [Fact]
        public void ADuePrizeComesFirstPaysAndSetsTheNextTimeAndYesSchedulesTheReminder()
        {
            // The prize was last opened 25 hours ago, past the 24-hour wait, so the prize screen
            // comes first at launch.
            Game.LaunchPlayed(0, prizeDate: DateTime.Now.AddHours(-25).ToString("G"));
            Assert.Equal(GuiState.DailyPrize, Game.State);

            Game.Run("click OpenPrize");
            Game.Run("wait 5");

            Assert.Equal(GuiState.AskAboutNotification, Game.State);
            Assert.Equal(50, Data.coinsCollected);
            Assert.True((DateTime.Now - DateTime.Parse(Data.LastPrizeOpenedDate)).TotalMinutes < 1);
            // The next gift is due 24 hours after opening, allowing 0.1 hour for the time the test
            // takes.
            Assert.InRange((GiftNotification.nextGiftTime - DateTime.Now).TotalHours, 23.9, 24);

            string printed = Game.Printed(() => Game.Run("click Yes"));
            Game.Run("wait 2");

            // The next gift lies 23.9 to 24 hours ahead, which is 86040 to 86400 seconds. The
            // "863" prefix fits a delay of 86300 to 86399 seconds, with a repeat of one day.
            Assert.Contains("scheduled in 863", printed);
            Assert.Contains("every 86400 s", printed);
            Assert.Equal(1, PlayerPrefs.GetInt(DailyPrize.NotifyAboutDailyPrize));
            Assert.Equal(GuiState.StartMenu, Game.State);
            // The timer counts down from just under 24 hours.
            Assert.StartsWith("23:59:", Label("GiftTimerValue"));
        }

        [Fact]
        public void AnEarlyPrizeIsNotOfferedUntilTheTimerReachesZero()
        {
            // Opened 23 hours ago, so about one hour remains and the menu shows 00:59.
            Game.LaunchPlayed(0, prizeDate: DateTime.Now.AddHours(-23).ToString("G"));
            Assert.Equal(GuiState.StartMenu, Game.State);
            Assert.StartsWith("00:59:", Label("GiftTimerValue"));

            // Moving the timer target one second into the past makes the prize screen appear
            // within the 2-second wait.
            UnityEngine.Object.FindObjectOfType<UntilNewPrizeTimer>().SetTimer(DateTime.Now.AddSeconds(-1));
            Game.Run("wait 2");

            Assert.Equal(GuiState.DailyPrize, Game.State);
        }

        [Fact]
        public void ARunBeforeTheFirstPrizeEndsOnThePrizeScreenAndNoDoesNotAskForReminders()
        {
            // The first prize has not been received yet.
            Game.LaunchPlayed(0, firstPrize: 0);
            Assert.Equal(GuiState.StartMenu, Game.State);
            Game.Run("click Play");
            // Forty seconds are expected to end the run, so Home leaves the game over flow for the
            // prize screen.
            Game.Run("wait 40");
            Game.Run("click Home");
            Game.Run("wait 2");
            Assert.Equal(GuiState.DailyPrize, Game.State);

            Game.Run("click OpenPrize");
            Game.Run("wait 5");
            // The first prize pays 100 coins and sets its flag.
            Assert.Equal(100, Data.coinsCollected);
            Assert.Equal(1, PlayerPrefs.GetInt(DailyPrize.FirstPrizeReceived));

            Game.Run("click No");
            Game.Run("wait 2");
            Assert.Equal(GuiState.StartMenu, Game.State);
            // Answering No stores no reminder flag at all.
            Assert.False(PlayerPrefs.HasKey(DailyPrize.NotifyAboutDailyPrize));
        }

        [Fact]
        public void TheCollectionShowsOwnedSkinsAndSharingWritesThePictureAndPaysTheBonus()
        {
            Game.LaunchPlayed(0, owned: "0,4");
            string picture = Path.Combine(Application.persistentDataPath, "Collection.png");
            // The picture is deleted first, so its existence afterwards proves sharing wrote it.
            File.Delete(picture);
            Game.Run("click ShareProgress");
            Game.Run("wait 1");
            Assert.Equal("My collection 2/4", Label("CollectionText"));
            // Owned skins show an empty lock label and locked skins show "?".
            Assert.Equal(new[] { "", "", "?", "?" }, Enumerable.Range(0, 4).Select(i => Label("ProgressIcon" + i + "Lock")));

            Game.Run("click ShareCollection");
            Game.Run("wait 1");

            // The share bonus is 20 coins.
            Assert.Equal(20, Data.coinsCollected);
            Assert.Equal("20", Label("CoinsValue"));
            Assert.True(File.Exists(picture));
        }

        [Fact]
        public void TheShareBonusIsPaidOncePerItsInterval()
        {
            Game.LaunchPlayed(0);
            Game.Run("click ShareProgress");
            Game.Run("wait 1");
            Game.Run("click ShareCollection");
            Game.Run("click ShareCollection");
            Game.Run("click Home");
            Game.Run("wait 1");
            Game.Run("click ShareProgress");
            Game.Run("wait 1");
            Game.Run("click ShareCollection");
            Game.Run("wait 1");
            // Repeated shares within the first minute pay the 20-coin bonus only once.
            Assert.Equal(20, Data.coinsCollected);

            Game.Run("click Home");
            Game.Run("wait 60");
            Game.Run("click ShareProgress");
            Game.Run("wait 1");
            Game.Run("click ShareCollection");
            Game.Run("wait 1");
            // After a 60-second wait the bonus is paid again, giving 40.
            Assert.Equal(40, Data.coinsCollected);
        }
    }
}
