/*
 * Three xUnit facts, each starting from Game.LaunchPlayed on a fresh save whose tutorial is
 * already done. The first changes the player data, saves it, quits, relaunches on the same save,
 * and checks that every field comes back in a new object. The second spawns an object from a
 * prefab, recycles it and spawns again, checking that the pooled instance is reused. The third
 * makes two purchases that are never paid and checks that both report failure and grant nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;
using Xunit;

namespace Assets.Scripts.Tests
{
    /// <summary>
    /// Saves (the profile through the game's JsonToPlayerPrefs), and two classes the build added:
    /// the object pool and purchases.
    /// </summary>
    public class BuildTests
    {
        [Fact]
        public void PlayerDataSavedThroughPlayerPrefsLoadsBackEqual()
        {
            Game.LaunchPlayed();
            var data = Commands.SavedPlayerData();
            data.coinsCollected = 42;
            data.distanceRecord = 12.5f;
            data.unlockedSkins.Add(SkinType.Cat);
            data.selectedSkin = SkinType.Cat;
            GameDataManager.SavePlayerData();
            EngineHost.Quit();

            // Relaunch, unlike Launch, does not delete PlayerPrefs, so the load here reads what
            // SavePlayerData wrote before Quit.
            Game.Relaunch();

            var loaded = Commands.SavedPlayerData();
            Assert.NotSame(data, loaded);
            Assert.Equal(42, loaded.coinsCollected);
            Assert.Equal(12.5f, loaded.distanceRecord);
            // The first entry is whatever skin the launch's save already owned; only the appended
            // Cat is fixed by this test.
            Assert.Equal(new List<SkinType> { data.unlockedSkins[0], SkinType.Cat }, loaded.unlockedSkins);
            Assert.Equal(SkinType.Cat, loaded.selectedSkin);
            Assert.Equal(data.LastPrizeOpenedDate, loaded.LastPrizeOpenedDate);
        }

        [Fact]
        public void RecycledObjectIsReusedByTheNextSpawn()
        {
            Game.LaunchPlayed();
            GameObject prefab = null;
            EngineHost.Load(() => prefab = EngineHost.Prefab(new GameObject("Pooled")));
            var parent = new GameObject("Parent").transform;

            var first = prefab.Spawn(parent, new Vector3(1, 2, 3));
            Assert.Same(parent, first.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), first.transform.localPosition);
            first.Recycle();
            Assert.False(first.activeSelf);
            // Recycling deactivates the instance and unparents it, so the next Spawn has to parent
            // it again.
            Assert.Null(first.transform.parent);

            var second = prefab.Spawn(parent);
            Assert.Same(first, second);
            Assert.True(second.activeSelf);
            // The one pooled instance is now in use, so a third spawn must create a new object.
            Assert.NotSame(second, prefab.Spawn(parent));
        }

        [Fact]
        public void UnpaidPurchaseReportsFailure()
        {
            Game.LaunchPlayed();
            var results = new List<bool>();
            IAPManager.Instance.onPurchase += (succeed, id) => results.Add(succeed);

            IAPManager.Instance.Purchase(StoreScreen.PRODUCT_SMALL_COINS);
            IAPManager.Instance.PurchaseNoAds();
            Commands.Frames(2);

            // Both requests must report false and grant nothing: the coin count stays 0 and the
            // ads-disabled flag stays 0.
            Assert.Equal(new[] { false, false }, results);
            Assert.Equal(0, GameDataManager.GetCollectedCoinsCount());
            Assert.Equal(0, PlayerPrefs.GetInt("publishing_service/are_ads_disabled"));
        }
    }
}
