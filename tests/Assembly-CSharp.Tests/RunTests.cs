/*
 * Drives whole runs through the Game and Commands helpers and checks them. Each test launches a
 * saved profile and starts a run with Play, then either steers with Steer or calls controllers
 * directly. Results are read from singletons, EventsManager events, private fields read through
 * Fields, the `show` text and PlayerPrefs. Steer is the shared autopilot: it reads the printed
 * track rows every third frame and moves the tower at most one lane per decision. It stops when
 * the run halts or the test's own condition holds. Every test that subscribes to an EventsManager
 * event removes its handler afterwards, so later tests in the same process do not count into stale
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;
using Xunit;

namespace Assets.Scripts.Tests
{
    /// <summary>A whole run from the start: launch, play, steer, what the track brings, game over.</summary>
    public class RunTests
    {
        /// <summary>Launches a played save and presses Play; returns once the run moves.</summary>
        internal static void Play(int seed)
        {
            Game.LaunchPlayed(seed: seed);
            Game.Run("click Play");
            // The 1.5 second wait covers the start of the run, and the assert fails the test right
            // here if the run is not moving by then.
            Commands.Wait(1.5f);
            Assert.True(GameController.move);
        }

        /// <summary>
        /// Lane index read from the linker's private playerX field. The drag test shows lanes 0 to
        /// 8, with 4 as the starting lane.
        /// </summary>
        private static int Lane => Fields.Get<int>(Singleton<PlayerMapLinker>.Instance, "playerX");

        private static float Distance => Singleton<LevelMover>.Instance.GetPassedDistance();

        /// <summary>
        /// Plays on for up to seconds or until done holds, every third frame dragging one lane toward
        /// the lane whose rows ahead (as `show` prints them) hold most cubes and pick-ups and fewest
        /// pits, traps and balls.
        /// </summary>
        internal static void Steer(float seconds, Func<bool> done)
        {
            // The frame budget is seconds * 30, so Steer(60, ...) allows up to 1800 single-frame
            // steps. done is evaluated before every frame, which lets callers capture state inside
            // it, as several tests do with assignments.
            for (int f = 0; f < seconds * 30 && GameController.move && !done(); f++)
            {
                // Only every third frame prints the track. On the other frames show is empty, no
                // rows match, the lane loop is skipped, best stays at Lane and no drag is sent,
                // which gives the previous drag time to take effect.
                string show = f % 3 == 0 ? Commands.Show() : string.Empty;
                // A row is a line of its own: a plus sign, a row count k, optional spaces, a bar,
                // then exactly nine cells with no space or parenthesis, one per lane. For example,
                // `+3 |` followed by nine cells whose third is C gives k = 3 and a C in lane 2.
                MatchCollection rows = Regex.Matches(show, @"^\+(\d+)\s*\|([^ ()]{9})$", RegexOptions.Multiline);
                int best = Lane;
                // H cells count as top targets only while the tower holds at least 10 cubes.
                bool chestOpens = PlayerTowerController.GetCubesCount() >= 10;
                double bestScore = double.MinValue;
                // With no rows matched, the loop does not run and the tower keeps its lane.
                for (int x = 0; rows.Count > 0 && x < 9; x++)
                {
                    // Each lane starts at minus 0.3 per lane of distance from the current one, so
                    // a far lane must offer clearly more to be chosen.
                    double score = -Math.Abs(x - Lane) * 0.3;
                    foreach (Match row in rows)
                    {
                        int k = int.Parse(row.Groups[1].Value);
                        char c = row.Groups[2].Value[x];
                        // Rows weigh 1/k for k from 1 to 8 and nothing otherwise, so the nearest
                        // rows dominate and row 0 or rows past 8 are ignored.
                        double w = k >= 1 && k <= 8 ? 1.0 / k : 0;
                        // Per cell: O costs 15, T or R costs 3, C (or H when chestOpens) earns 6,
                        // and any other of $, H, S, M or G earns 2. For example, a C two rows
                        // ahead adds 6 / 2 = 3, while an O one row ahead subtracts 15.
                        score += w * (c == 'O' ? -15 : c == 'T' || c == 'R' ? -3 : c == 'C' || (c == 'H' && chestOpens) ? 6 : "$HSMG".IndexOf(c) >= 0 ? 2 : 0);
                    }
                    // The strict comparison keeps the lowest lane among equal scores. Since every
                    // score is finite, lane 0 always beats double.MinValue once rows exist.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = x;
                    }
                }
                if (best != Lane)
                {
                    // The drag test shows that 120 units move one lane, so each decision shifts
                    // the tower by a single lane toward best.
                    Commands.Drag("GameplayInput", best > Lane ? 120 : -120);
                }
                Commands.Frames(1);
            }
        }

        [Fact]
        public void LaunchShowsSavedRecordCoinsAndSkin()
        {
            // The owned list holds skin 0 and the Cat skin, and Cat is also selected, so the menu
            // must show Cat at launch.
            Game.LaunchPlayed(coins: 15, record: 40, owned: "0," + (int)SkinType.Cat, selected: (int)SkinType.Cat);

            string show = Game.Run("show");
            Assert.Equal(GuiState.StartMenu, Game.State);
            Assert.Contains("BestScoreValue: Best 40", show);
            Assert.Contains("CoinsValue: 15", show);
            Assert.Equal("SkinCat", UnityEngine.Object.FindObjectOfType<SkinScroller>().GetSelectedSkin().name);
            // The stand-in device runs Android 14, so the splash keeps the default quality.
            Assert.Equal(0, Fields.Find(typeof(QualitySettings), "level").GetValue(null));
        }

        [Fact]
        public void RunMovesTheWorldCountsDistanceSpeedsUpAndStepsDown()
        {
            Play(7);
            // Counts OnChunkRecycled events during steering. The handler is kept in a variable so
            // the exact same delegate can be removed afterwards.
            int recycled = 0;
            Action onRecycled = () => recycled++;
            EventsManager.OnChunkRecycled += onRecycled;
            LevelMover mover = Singleton<LevelMover>.Instance;
            float distance = Distance;

            // Steering ends once the stage has left Sands and forward speed is above 7, or after
            // 60 seconds. The asserts below then require both, with the run still alive.
            Steer(60, () => ThemesLocator.GetCurrentStageData().stageType != StageType.Sands && LevelMover.forwardSpeed > 7f);
            EventsManager.OnChunkRecycled -= onRecycled;

            Assert.True(GameController.move);
            Assert.True(Distance > distance + 20);
            // Any " / " in the show text is removed before it is compared with the distance
            // rounded to a whole number.
            Assert.Contains("DistanceValue: " + Mathf.RoundToInt(Distance), Game.Run("show").Replace(" / ", ""));
            Assert.True(LevelMover.forwardSpeed > 7f);
            Assert.True(recycled >= 2);
            // The step down is checked as a negative worldLevelHeight on the mover.
            Assert.True(mover.worldLevelHeight < 0);
            // The stage that follows Sands on this seed must be Canyon.
            Assert.Equal(StageType.Canyon, ThemesLocator.GetCurrentStageData().stageType);
            var linker = Singleton<PlayerMapLinker>.Instance;
            float z = Fields.Get<ChunkMap>(linker, "currentChunkMap").transform.localPosition.z;
            // At least one chunk map must sit at a greater local z than the current one, so new
            // track is still placed ahead of the tower.
            Assert.Contains(Fields.Get<ChunkMap[]>(linker, "chunkMaps"), c => c.transform.localPosition.z > z);
        }

        [Fact]
        public void DragMovesTheTowerLaneByLaneWithinTheTrack()
        {
            Play(1);
            Assert.Equal(4, Lane);

            var lanes = new List<int>();
            // Traced from lane 4: +120 gives 5, −120 gives 4, −120 gives 3, +480 (four lanes)
            // gives 7 and +120 gives 8. Then −1080, nine lanes left, would reach −1 but stops at
            // 0.
            foreach (int dx in new[] { 120, -120, -120, 480, 120, -1080 })
            {
                Game.Run("drag GameplayInput " + dx);
                // 0.3 seconds lets each lane change finish before the lane is read.
                Commands.Wait(0.3f);
                lanes.Add(Lane);
            }

            Assert.Equal(new[] { 5, 4, 3, 7, 8, 0 }, lanes);
        }

        [Fact]
        public void CollectingACubeGrowsTheTower()
        {
            Play(2);
            // A run starts with one cube.
            Assert.Equal(1, PlayerTowerController.GetCubesCount());

            Steer(10, () => PlayerTowerController.GetCubesCount() > 1);

            Assert.Equal(2, PlayerTowerController.GetCubesCount());
            Assert.Contains("tower 2", Game.Run("show"));
            // The tower's cube meshes are counted as CubeMeshHelper components under it, and they
            // must match the count of 2.
            Assert.Equal(2, Singleton<PlayerTowerController>.Instance.GetComponentsInChildren<CubeMeshHelper>().Length);
        }

        [Fact]
        public void WallAndPitEachTakeOneCube()
        {
            Play(7);
            int count = 1;
            var taken = new List<string>();
            // count holds the last total announced by OnCollectedCubesAmountChanged. It starts at
            // 1, the tower size at the start of a run.
            Action<int> onChanged = n => count = n;
            Action onLost = () =>
            {
                // Records the obstacle name and how many cubes went since the last announced
                // total. For example, a count of 3 with 2 left records "Wall 1". count is then
                // resynchronised so the next loss is measured from here.
                taken.Add(PlayerTowerController.lastObstacle + " " + (count - PlayerTowerController.GetCubesCount()));
                count = PlayerTowerController.GetCubesCount();
            };
            EventsManager.OnCollectedCubesAmountChanged += onChanged;
            EventsManager.OnCubeLost += onLost;

            // Steering stops only once both a pit and a wall have taken a cube.
            Steer(60, () => taken.Contains("Pit 1") && taken.Contains("Wall 1"));
            EventsManager.OnCollectedCubesAmountChanged -= onChanged;
            EventsManager.OnCubeLost -= onLost;

            Assert.Contains("Wall 1", taken);
            Assert.Contains("Pit 1", taken);
            // Every recorded loss, whatever the obstacle, must have taken exactly one cube.
            Assert.All(taken, t => Assert.EndsWith(" 1", t));
        }

        /// <summary>
        /// Plays seed 1 with the hidden test menu's handlers on (a chest every chunk, and walls that
        /// take no cube, so the tower reaches the 10 cubes a chest needs) while play runs; returns
        /// the coins collected.
        /// </summary>
        private static List<CoinType> CollectInTestMode(Action<List<CoinType>> play)
        {
            Play(1);
            var collected = new List<CoinType>();
            Action<CoinType> onCoin = c => collected.Add(c);
            EventsManager.OnCoinCollected += onCoin;
            try
            {
                // Test mode and invincibility are switched on after the run has started, so they
                // apply to this run's chunks and collisions.
                Singleton<GameController>.Instance.OnEnableTestAchievementsModeClick();
                Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(true);
                play(collected);
            }
            finally
            {
                EventsManager.OnCoinCollected -= onCoin;
                // The static flag is cleared even when play throws, so later tests in the same
                // process do not start in test mode.
                GameController.testAchievementsMode = false;
            }
            return collected;
        }

        [Fact]
        public void CoinsAndAChestRaiseTheCoinCount()
        {
            var collected = CollectInTestMode(c => Steer(60, () => c.Contains(CoinType.Chest)));

            Assert.Contains(CoinType.Coin, collected);
            Assert.Contains(CoinType.Chest, collected);
            // A plain coin counts 1 and a chest 20. For example, seven coins and one chest expect
            // a saved total of 27.
            int expected = collected.Sum(c => c == CoinType.Chest ? 20 : 1);
            Assert.Equal(expected, GameDataManager.GetCollectedCoinsCount());
            Assert.Contains("CoinsValue: " + expected, Game.Run("show"));
        }

        [Fact]
        public void AChestInTheNextLaneOnTheRightOpensAsThePlayerPassesIt()
        {
            var collected = CollectInTestMode(c =>
            {
                for (int i = 0; i < 15; i++)
                {
                    // Fifteen extra cubes lift the tower well past the ten a chest needs.
                    Singleton<PlayerTowerController>.Instance.OnCubeCollected();
                }
                CoinTrigger chest = null;
                // Waits for a chest more than 4 units ahead whose rounded x is 2 or more, so the
                // lane on its left exists. The assignment inside the lambda keeps the found chest
                // for later use.
                Steer(30, () => (chest = UnityEngine.Object.FindObjectsOfType<CoinTrigger>().FirstOrDefault(t =>
                    t.coinType == CoinType.Chest && t.transform.position.z > 4f && Mathf.RoundToInt(t.transform.position.x) >= 2)) != null);
                // Drags to the lane just left of the chest. For example, a chest at x 6 with the
                // tower in lane 4 gives 120 * (6 − 1 − 4) = 120, one lane right.
                Game.Run("drag GameplayInput " + 120 * (Mathf.RoundToInt(chest.transform.position.x) - 1 - Lane));
                // Runs up to 900 frames, stopping once the chest has fallen behind (z below −1) or
                // has paid out.
                for (int f = 0; f < 900 && chest.transform.position.z > -1f && !c.Contains(CoinType.Chest); f++)
                {
                    Commands.Frames(1);
                }
            });

            Assert.Contains(CoinType.Chest, collected);
        }

        [Fact]
        public void LosingTheLastCubeEndsTheRunAndSavesTheRecord()
        {
            Play(1);
            // done never holds, so steering runs until the run stops or 30 seconds pass. The next
            // asserts require the run to have ended with no cubes left.
            Steer(30, () => false);
            Assert.False(GameController.move);
            Assert.Equal(0, PlayerTowerController.GetCubesCount());
            int distance = Mathf.RoundToInt(Distance);
            Assert.True(distance > 5);

            // Three seconds let the game over flow reach the record screen.
            Commands.Wait(3);

            Assert.Equal(GuiState.ShareDistanceRecord, Game.State);
            // The record is saved unrounded, written in invariant culture, and matched as text
            // inside the PlayerData JSON.
            Assert.Contains("\"distanceRecord\": " + Distance.ToString(System.Globalization.CultureInfo.InvariantCulture), PlayerPrefs.GetString("PlayerData"));
            EngineHost.Quit();
            // Quitting and relaunching proves the record came from the save, which the menu then
            // shows rounded.
            Game.Relaunch();
            Assert.Equal(GuiState.StartMenu, Game.State);
            Assert.Contains("BestScoreValue: Best " + distance, Game.Run("show"));
        }

        [Fact]
        public void ObstaclesLeftAheadByALeftRunDoNotFireInTheNextRun()
        {
            Play(2);
            PlayerTrigger wall = null;
            // Looks for a wall between 1.2 and 2.8 units ahead and at least two lanes from the
            // tower, so it is close but not yet hit.
            Steer(60, () => (wall = PlayerMapLinker.wallPlayerPositionListeners.FirstOrDefault(w =>
                w.transform.position.z > 1.2f && w.transform.position.z < 2.8f && Math.Abs(Mathf.RoundToInt(w.transform.position.x) - Lane) >= 2)) != null);
            int lane = Mathf.RoundToInt(wall.transform.position.x);
            // Leaves the run while that wall is still ahead.
            Game.LeaveRun();

            Game.Run("click Play");
            Commands.Wait(1.5f);
            // The wall object kept from the old run must be inactive once the new run has started.
            Assert.False(wall.gameObject.activeInHierarchy);
            // Invincible, the tower meets walls up to 2 units ahead.
            Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(true);
            string printed = Game.Printed(() =>
            {
                // Moves into the old wall's lane. Any listener left over from the old run could
                // fire here and be caught as an exception in the printed output.
                Game.Run("drag GameplayInput " + 120 * (lane - Lane));
                Commands.Wait(0.5f);
            });

            Assert.Equal(lane, Lane);
            Assert.DoesNotContain("Exception", printed);
            // No registered wall or position listener may belong to an inactive object.
            Assert.DoesNotContain(PlayerMapLinker.wallPlayerPositionListeners, w => !w.gameObject.activeInHierarchy);
            Assert.DoesNotContain(PlayerMapLinker.playerPositionListeners, l => !l.GetTransform().gameObject.activeInHierarchy);
        }

        [Fact]
        public void ReleaseAfterAQuickDragCarriesOnToTheNextLaneEitherWay()
        {
            Play(1);
            PlayerController player = Singleton<PlayerController>.Instance;

            // A small drag left followed by a release value of −24 carries on to lane 3 from lane
            // 4.
            player.MoveHorizontal(-0.05f);
            player.RoundToLine(-24f);
            Assert.Equal(3f, Fields.Get<float>(player, "targetLine"));

            // The same small drag right with +24 carries back to lane 4.
            player.MoveHorizontal(0.05f);
            player.RoundToLine(24f);
            Assert.Equal(4f, Fields.Get<float>(player, "targetLine"));

            player.MoveHorizontal(0.05f);
            // A tiny release value opposite to the drag does not carry on, so the target stays at
            // lane 4.
            player.RoundToLine(-0.05f);
            Assert.Equal(4f, Fields.Get<float>(player, "targetLine"));
        }

        [Fact]
        public void BonusesSlowTimeBuryPitsAndAddGhostCubesAndAChestNeedsTenCubes()
        {
            Play(2);
            var seen = new List<string>();
            Action onSlow = () => seen.Add("slow");
            Action onShovel = () => seen.Add("shovel");
            EventsManager.OnSlowMotionBonusCollected += onSlow;
            EventsManager.OnShovelCollected += onShovel;
            float slowScale = 1f;
            int buried = 0;
            int ghosts = 0;
            try
            {
                Singleton<GameController>.Instance.OnEnableTestAchievementsModeClick();
                Singleton<PlayerTowerController>.Instance.OnEnableInvincibility(true);
                CoinTrigger chest = null;
                // Finds any chest within 5 seconds of steering, keeping it through the assignment
                // in the lambda.
                Steer(5, () => (chest = UnityEngine.Object.FindObjectsOfType<CoinTrigger>().FirstOrDefault(c => c.coinType == CoinType.Chest)) != null);
                // The chest is entered by hand, and the coin total must stay 0, so a chest opened
                // this way pays nothing.
                chest.OnPlayerEnter();
                Assert.Equal(0, GameDataManager.GetCollectedCoinsCount());

                Steer(60, () =>
                {
                    // Each frame records the lowest time scale, the most pits marked buried at
                    // once, and the most ghost cubes. Only ghost cubes whose parent is a direct
                    // child of the tower are counted.
                    slowScale = Mathf.Min(slowScale, Time.timeScale);
                    buried = Math.Max(buried, UnityEngine.Object.FindObjectsOfType<PitObstacleController>().Count(p => Fields.Get<bool>(p, "buried")));
                    ghosts = Math.Max(ghosts, UnityEngine.Object.FindObjectsOfType<CubeMeshHelper>().Count(h => h.ghost && h.transform.parent != null && h.transform.parent.parent == Singleton<PlayerTowerController>.Instance.transform));
                    return seen.Contains("slow") && buried > 0 && ghosts > 0;
                });
            }
            finally
            {
                EventsManager.OnSlowMotionBonusCollected -= onSlow;
                EventsManager.OnShovelCollected -= onShovel;
                GameController.testAchievementsMode = false;
            }

            // Slow motion must have brought the time scale down to 0.5, compared to 3 decimal
            // places.
            Assert.Equal(0.5f, slowScale, 3);
            Assert.Contains("shovel", seen);
            Assert.True(buried > 0);
            Assert.True(ghosts > 0);
        }
    }
}
