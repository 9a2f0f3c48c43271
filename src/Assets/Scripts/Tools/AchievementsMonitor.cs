/*
 * Counts bonus pickups and tracks the best tower height and distance, unlocking achievements
 * through SocialWrapper when thresholds are met. Awake reads the counts and the best height from
 * PlayerPrefs, and they are written back whenever they change, so progress carries across
 * sessions. Each pickup handler is subscribed only while its count is below the target and removes
 * itself once CheckCollection reports an unlock. NewDistanceRecord is called from outside with a
 * distance and unlocks the highest distance tier reached.
 */
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class AchievementsMonitor : Singleton<AchievementsMonitor>
    {
        private const string shovelCollectedKey = "shovelCollectedKey";
        private const string slowMotionCollectedKey = "slowMotionCollectedKey";
        private const string ghostCollectedKey = "ghostCollectedKey";
        private const string chestCollectedKey = "chestCollectedKey";
        /// <summary>
        /// Pickup count shared by the shovel, slow-motion, ghost and chest achievements.
        /// </summary>
        private const int collectItemsToUnlock = 20;

        private const string maxCollectedTowerKey = "maxCollectedTowerHeight";
        private const int SkyscraperUnlock = 40;
        private const int EquilibristUnlock = 30;
        private const int CircusActorUnlock = 20;
        /// <summary>
        /// Tower tiers are checked from the highest down, so one height unlocks one tier.
        /// </summary>
        private const int FirstStuckUnlock = 10;

        /// <summary>
        /// Distance tiers, checked from the highest down like the tower tiers.
        /// </summary>
        private const float ChampionUnlock = 800.0f;
        private const float AthleteUnlock = 400.0f;
        private const float LongRangerUnlock = 200.0f;
        private const float HikerUnlock = 100.0f;

        private SocialWrapper socialWrapper;
        
        private int shovelCollected;
        private int slowMotionCollected;
        private int ghostCollected;
        private int chestCollected;

        private int maxCollectedTowerHeight;
        
        private void Awake()
        {
            socialWrapper = Singleton<SocialWrapper>.Instance;

            // GetInt returns 0 for keys never written, so a first run starts every count at zero.
            maxCollectedTowerHeight = PlayerPrefs.GetInt(maxCollectedTowerKey);

            shovelCollected = PlayerPrefs.GetInt(shovelCollectedKey);
            slowMotionCollected = PlayerPrefs.GetInt(slowMotionCollectedKey);
            ghostCollected = PlayerPrefs.GetInt(ghostCollectedKey);
            chestCollected = PlayerPrefs.GetInt(chestCollectedKey);

            EventsManager.OnCollectedCubesAmountChanged += OnCollectedCubesAmountChanged;

            // Counters already at the target skip their subscription, so completed collections
            // cost nothing per pickup.
            if (shovelCollected < collectItemsToUnlock)
            {
                EventsManager.OnShovelCollected += OnShovelCollected;
            }

            if (slowMotionCollected < collectItemsToUnlock)
            {
                EventsManager.OnSlowMotionBonusCollected += OnSlowMotionBonusCollected;
            }
            
            if (ghostCollected < collectItemsToUnlock)
            {
                EventsManager.OnGhostCollected += OnGhostCollected;
            }

            if (chestCollected < collectItemsToUnlock)
            {
                EventsManager.OnCoinCollected += OnCoinCollected;
            }
        }

        private void OnDestroy()
        {
            // Flushes the values set with SetInt during play before the handlers are detached.
            PlayerPrefs.Save();

            EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
            EventsManager.OnShovelCollected -= OnShovelCollected;
            EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            EventsManager.OnGhostCollected -= OnGhostCollected;
            EventsManager.OnCoinCollected -= OnCoinCollected;
        }

        private void OnCoinCollected(CoinType coinType)
        {
            // Only chest coins count toward this collection; other coin types are ignored.
            if (coinType != CoinType.Chest)
            {
                return;
            }

            chestCollected++;

            if (CheckCollection(chestCollected, chestCollectedKey, "ACHIEVEMENT_ID_MAGPIE"))
            {
                EventsManager.OnCoinCollected -= OnCoinCollected;
            }
        }

        private void OnGhostCollected(Transform ghost)
        {
            ghostCollected++;

            if (CheckCollection(ghostCollected, ghostCollectedKey, "ACHIEVEMENT_ID_INVISIBLE_MAN"))
            {
                EventsManager.OnGhostCollected -= OnGhostCollected;
            }
        }

        private void OnSlowMotionBonusCollected()
        {
            slowMotionCollected++;

            if (CheckCollection(slowMotionCollected, slowMotionCollectedKey, "ACHIEVEMENT_ID_SIC_EM"))
            {
                EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            }
        }

        private void OnShovelCollected()
        {
            shovelCollected++;

            if (CheckCollection(shovelCollected, shovelCollectedKey, "ACHIEVEMENT_ID_DIGGER"))
            {
                EventsManager.OnShovelCollected -= OnShovelCollected;
            }
        }

        /// <summary>
        /// Saves the new count before the threshold test, so partial progress persists too.
        /// Example: with 19 stored, one more pickup gives 20, which is saved, unlocks the
        /// achievement and returns true so the caller unsubscribes.
        /// </summary>
        private bool CheckCollection(int collectedAmount, string collectionKey, string achievementId)
        {
            PlayerPrefs.SetInt(collectionKey, collectedAmount);

            if (collectedAmount < collectItemsToUnlock)
            {
                return false;
            }

            socialWrapper.UnlockAchievement(achievementId);

            return true;
        }

        /// <summary>
        /// Ignores heights below the best so far; an equal height passes and sends the same unlock
        /// again. Example: a new best of 35 stores 35 and unlocks only Equilibrist, while a jump
        /// from 5 to 25 unlocks Circus Actor but not First Stack.
        /// </summary>
        private void OnCollectedCubesAmountChanged(int collectedCubes)
        {
            if (maxCollectedTowerHeight > collectedCubes)
            {
                return;
            }

            maxCollectedTowerHeight = collectedCubes;
            PlayerPrefs.SetInt(maxCollectedTowerKey, maxCollectedTowerHeight);

            if (collectedCubes >= SkyscraperUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_SKYSCRAPER");
                return;
            }

            if (collectedCubes >= EquilibristUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_EQUILIBRIST");
                return;
            }

            if (collectedCubes >= CircusActorUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_CIRCUS_ACTOR");
                return;
            }

            if (collectedCubes >= FirstStuckUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_FIRST_STACK");
                return;
            }
        }

        /// <summary>
        /// Persists nothing itself. A distance of 450 skips Champion and unlocks Athlete, and
        /// anything under 100 returns at once.
        /// </summary>
        public void NewDistanceRecord(float newDistance)
        {
            if (newDistance < HikerUnlock)
            {
                return;
            }

            if (newDistance >= ChampionUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_CHAMPION");
                return;
            }

            if (newDistance >= AthleteUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_ATHLETE");
                return;
            }

            if (newDistance >= LongRangerUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_LONG_RANGER");
                return;
            }

            if (newDistance >= HikerUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_HIKER");
                return;
            }
        }
    }
}
