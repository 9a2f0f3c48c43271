/*
 * Tests the game's tutorial by sending text commands through Game.Run and reading back the text
 * that `show` returns. PlayTutorial plays a tutorial run the way a player would: it taps each
 * description and calls SteerToward to change lane toward the pickup a step needs. The tests start
 * the game with Game.Launch (a new save) or Game.LaunchPlayed (a save where the tutorial was
 * already played). They then check the PlayerPrefs played flag, the distance counter, the record
 * mark and the tutorial pages screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Assets.Scripts.Tests
{
    /// <summary>The tutorial run on a new save, its completion and cancel, and the tutorial pages.</summary>
    public class TutorialTests
    {
        /// <summary>The cell each step's pickup shows as in `show`.</summary>
        private static readonly Dictionary<string, char> Targets = new Dictionary<string, char>
        {
            { "CubeCollectionTutorial", 'C' }, { "BulletTimeTutorial", 'M' }, { "ShovelBonusTutorial", 'S' }, { "GhostBonusTutorial", 'G' },
        };

        /// <summary>
        /// Step names in the order `show` reports them; two tests compare this with the list
        /// PlayTutorial returns.
        /// </summary>
        private static readonly string[] StepOrder =
        {
            "InputTutorial", "CubeCollectionTutorial", "WallHitTutorial", "BulletTimeTutorial", "ShovelBonusTutorial", "GhostBonusTutorial",
        };

        /// <summary>
        /// Runs one command and returns the game's text reply, which tests search or parse.
        /// </summary>
        private static string Do(string command)
        {
            return Game.Run(command);
        }

        /// <summary>
        /// Plays the tutorial run as a player reading `show` would: three lane changes for the
        /// input step, a tap on each description, steering toward the cell the step needs.
        /// Stops at the end, or once the step stopAt has shown its description and been tapped.
        /// Returns the steps seen, in order.
        /// </summary>
        private static List<string> PlayTutorial(string stopAt = null)
        {
            var steps = new List<string>();
            Do("wait 3");
            // After the three-second wait, `show` prints a line such as "tutorial: step 1 of 6
            // (InputTutorial), played 0", and the first step's name is taken from the brackets
            // before ", played".
            steps.Add(Regex.Match(Do("show"), @"\((\w+)\), played").Groups[1].Value);
            // Three lane changes of one lane each (120 per lane), alternating direction; the same
            // sequence is used in the pause test before the second description appears.
            foreach (var dx in new[] { "120", "-120", "120" })
            {
                Do("drag GameplayInput " + dx);
            }
            // At most 400 reads bound the run; the usual exit is when `show` no longer prints a
            // step line, meaning the tutorial has ended.
            for (int i = 0; i < 400; i++)
            {
                string show = Do("show");
                Match step = Regex.Match(show, @"tutorial: step \d of 6 \((\w+)\)");
                if (!step.Success)
                {
                    break;
                }
                string name = step.Groups[1].Value;
                // Many reads fall within the same step, so a name is added only when it differs
                // from the last one recorded.
                if (steps.LastOrDefault() != name)
                {
                    steps.Add(name);
                }
                // A description shown while paused is tapped first, since steering makes no sense
                // while the game is paused; stopAt is checked only here, so the run stops right
                // after that step's description is tapped.
                if (show.Contains("(paused)") && show.Contains("TutorialDescription,"))
                {
                    Do("click TutorialDescription");
                    if (name == stopAt)
                    {
                        break;
                    }
                    continue;
                }
                // Steps missing from Targets leave cell at its default char, which is then passed
                // to SteerToward like any other.
                Targets.TryGetValue(name, out char cell);
                SteerToward(show, cell);
            }
            return steps;
        }

        /// <summary>
        /// Changes lane toward the nearest cell ahead shown as cell, or waits a quarter second
        /// when there is none or the tower is in its lane.
        /// </summary>
        private static void SteerToward(string show, char cell)
        {
            // Lane numbers index the nine-character row strip directly, so a cell's position in a
            // row is the lane it lies in.
            int lane = int.Parse(Regex.Match(show, @"lane (\d)").Groups[1].Value);
            int target = -1;
            // Rows come farthest first, so the last one found is the nearest ahead.
            foreach (Match row in Regex.Matches(show, @"\+(\d+) +\|(.{9})"))
            {
                int at = row.Groups[2].Value.IndexOf(cell);
                // Rows at distance 0 or below are skipped, so only cells strictly ahead count.
                if (at >= 0 && int.Parse(row.Groups[1].Value) > 0)
                {
                    target = at;
                }
            }
            if (target >= 0 && target != lane)
            {
                // One lane is 120 of drag, and the sign gives the direction: from lane 1 to a cell
                // at index 3 drags 120 × (3 − 1) = 240.
                Do("drag GameplayInput " + 120 * (target - lane));
            }
            else
            {
                Do("wait 0.25");
            }
        }

        private static LevelMover Mover
        {
            get { return Singleton<LevelMover>.Instance; }
        }

        private static GameObject DistanceCounter
        {
            // Reads the mover's private label field and takes its parent object; the tests check
            // whether that object is active in the hierarchy to tell if the counter is shown.
            get { return Fields.Get<TMP_Text>(Mover, "distancePassedLabel").transform.parent.gameObject; }
        }

        [Fact]
        public void TutorialRunCompletesSixStepsInOrderAndSetsThePlayedFlag()
        {
            Game.Launch(seed: 2);
            Do("click Play");

            // A full first run must go through all six steps in StepOrder, set the played flag to
            // 1, show the counter and leave the passed distance between 0 and 1.
            Assert.Equal(StepOrder, PlayTutorial());
            Assert.Equal(1, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));
            Assert.True(DistanceCounter.activeInHierarchy);
            Assert.InRange(Mover.GetPassedDistance(), 0f, 1f);

            Game.LeaveRun();
            Do("click Play");
            Do("wait 3");
            // Once the flag is set, Play starts a normal run: no tutorial, and the level is
            // moving.
            Assert.Contains("tutorial: not running, played 1", Do("show"));
            Assert.True(GameController.move);
        }

        [Fact]
        public void DescriptionPausesTheGameAndTheTapResumesIt()
        {
            Game.Launch(seed: 2);
            Do("click Play");
            Do("wait 3");
            Assert.Contains("TutorialDescriptionText: Tap & Drag", Do("show"));
            Assert.Equal(1f, Time.timeScale);
            // Before the input step is done, tapping the description is refused with a "cannot be
            // pressed" reply.
            Assert.Contains("cannot be pressed", Do("click TutorialDescription"));
            foreach (var dx in new[] { "120", "-120", "120" })
            {
                Do("drag GameplayInput " + dx);
            }

            // Waits up to 30 seconds (60 × 0.5) for the next description to pause the game.
            for (int i = 0; i < 60 && !GuiController.paused; i++)
            {
                Do("wait 0.5");
            }
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("TutorialDescriptionText: Collect buddies", Do("show"));
            Do("click TutorialDescription");

            Assert.False(GuiController.paused);
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("TutorialDescriptionText", Do("show"));
        }

        [Fact]
        public void LeavingTheTutorialEarlyKeepsTheFlagAndTheNextPlayStartsItAgain()
        {
            Game.Launch(seed: 2);
            Do("click Play");
            Do("wait 3");
            Do("drag GameplayInput 120");
            Do("drag GameplayInput -120");
            Do("drag GameplayInput 120");
            Game.LeaveRun();
            Assert.Equal(GuiState.StartMenu, Game.State);
            // Leaving during the first step must not set the played flag.
            Assert.Equal(0, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));

            Do("click Play");
            Do("wait 3");
            Assert.Contains("tutorial: step 1 of 6 (InputTutorial), played 0", Do("show"));
            // The distance counter stays hidden while the tutorial runs.
            Assert.False(DistanceCounter.activeInHierarchy);
        }

        [Fact]
        public void AStepLeftEarlyDoesNotCountInTheTutorialPlayedAgain()
        {
            Game.Launch(seed: 2);
            Do("click Play");
            Assert.Equal("WallHitTutorial", PlayTutorial("WallHitTutorial").Last());
            Game.LeaveRun();

            Do("click Play");
            Do("wait 3");
            // Four cube losses are raised directly; `show` must still report step 1 afterwards, so
            // nothing from the WallHit step left in the previous run reacts to them.
            for (int i = 0; i < 4; i++)
            {
                EventsManager.CubeLost();
            }
            Assert.Contains("tutorial: step 1 of 6 (InputTutorial)", Do("show"));
        }

        [Fact]
        public void ReplayLeftEarlyIsCanceledByTheNextPlay()
        {
            // The save already has the tutorial played and a record of 30, so StartTutorial starts
            // a replay.
            Game.LaunchPlayed(record: 30, seed: 2);
            Do("click StartTutorial");
            Do("wait 3");
            Assert.Contains("tutorial: step 1 of 6", Do("show"));
            Game.LeaveRun();

            Do("click Play");
            Do("wait 3");
            Assert.Contains("tutorial: not running, played 1", Do("show"));
            Assert.True(DistanceCounter.activeInHierarchy);
            // In the normal run that follows, the record mark sits at the record divided by
            // DistanceModifier along z.
            Assert.Equal(30f / LevelMover.DistanceModifier, Fields.Get<Transform>(Mover, "previousRecordMark").localPosition.z);
        }

        [Fact]
        public void StepLeftAtItsDescriptionDoesNotEndTheTutorialInTheNextRun()
        {
            Game.LaunchPlayed(seed: 2);
            Do("click StartTutorial");
            Assert.Equal("GhostBonusTutorial", PlayTutorial("GhostBonusTutorial").Last());
            Game.LeaveRun();

            Do("click Play");
            Do("wait 3");
            Assert.Contains("tutorial: not running", Do("show"));
            // Cleared once the run is on, so that a tutorial completed by mistake would show.
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 0);
            int ghosts = 0;
            EventsManager.OnGhostCollected += ghost => ghosts++;
            float before = 0f;
            // Bounded at 600 reads; the loop stops at the first ghost or when the level stops
            // moving, and `before` keeps the distance from the last read so the next check shows
            // the distance never went back.
            for (int i = 0; i < 600 && ghosts == 0 && GameController.move; i++)
            {
                before = Mover.GetPassedDistance();
                SteerToward(Do("show"), 'G');
            }

            Assert.Equal(1, ghosts);
            Assert.True(Mover.GetPassedDistance() >= before);
            // The flag, cleared during the run, is still 0, so collecting a ghost outside the
            // tutorial did not complete it.
            Assert.Equal(0, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));
        }

        [Fact]
        public void AfterTheReplayedTutorialTheRecordMarkStandsWhereTheRecordIsReached()
        {
            Game.LaunchPlayed(record: 30, seed: 2);
            Do("click StartTutorial");
            Assert.Equal(StepOrder, PlayTutorial());

            var mark = Fields.Get<Transform>(Mover, "previousRecordMark");
            Assert.True(mark.gameObject.activeSelf);
            // The mark must be within 0.5 of where the record is reached: with a record of 30 and
            // 0.4 passed, that is 29.6 / DistanceModifier along z.
            Assert.InRange(mark.position.z - (30f - Mover.GetPassedDistance()) / LevelMover.DistanceModifier, -0.5f, 0.5f);
        }

        [Fact]
        public void TutorialPagesTurnByButtonsAndSwipeWithTheirDot()
        {
            Game.LaunchPlayed();
            Do("click Tutorial");
            Do("wait 1");
            var screen = UnityEngine.Object.FindObjectOfType<TutorialScreen>();
            // The page dots and header are private fields of the screen, read through Fields.Get.
            var dots = Fields.Get<Image[]>(screen, "dots");
            Func<string> header = () => Fields.Get<TMP_Text>(screen, "tutorialHeader").text;
            Assert.Equal("Move", header());
            // On the first page, the previous button replies "not active".
            Assert.Contains("not active", Do("click PreviousPage"));

            Do("click NextPage");
            Assert.Equal("Collect cubes", header());
            // A swipe of −300 turns forward one page and +300 turns back one.
            Do("drag TutorialSwipe -300");
            Assert.Equal("Walls", header());
            // Only the current page's dot is enabled; on the third page that is index 2.
            Assert.Equal(new[] { 2 }, Enumerable.Range(0, 9).Where(i => dots[i].enabled));
            Do("drag TutorialSwipe 300");
            Do("click PreviousPage");
            Assert.Equal("Move", header());

            // Eight turns from the first page reach the ninth and last page, where next is
            // refused.
            for (int i = 0; i < 8; i++)
            {
                Do("click NextPage");
                Do("wait 0.4");
            }
            Assert.Equal("Ghost", header());
            Assert.True(dots[8].enabled);
            Assert.Contains("not active", Do("click NextPage"));
        }
    }
}
