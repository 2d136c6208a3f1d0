/*
 * Plays stages of the gameplay scene and checks the robot's state, position and velocity, plus the
 * managers' flags, after timed waits, taps and button presses. Play unlocks what a stage needs and
 * opens it through the world and stage select. Wait, Frames and WaitFor then advance the engine in
 * 0.02 s steps, and Frames and WaitFor sample the game between steps. Robot is looked up by name
 * on every access, so once a stage is rebuilt after a death, the new robot is the one read.
 * Positions are compared with the start point at x 0, y StartY.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The robot, played through the start program's "gameplay" scene on the level data,
    /// from the world select behind the licence check. Times are seconds after the stage button.
    /// </summary>
    public class PlayerTests : GameTest
    {
        /// <summary>
        /// The robot's starting height. Tests compare y against it to two decimals.
        /// </summary>
        private const float StartY = 0.9f;

        /// <summary>Opens that stage of that world button ("Platform", "World01", "World02").</summary>
        private void Play(string world, int worldId, int stage)
        {
            var levelManager = GameManager.LevelManager;
            // World id 3 sits behind the World02 button: after Platform 0, World01 1 and
            // World01Rush 2. Its statistics entry is unlocked before the button is clicked.
            if (worldId == 3)
            {
                levelManager.WorldStatistics[3].Unlock();
            }
            if (stage > 1)
            {
                // The stage before it counts as skipped, which opens it.
                levelManager.LevelStatistics[worldId][stage - 1].Skipped = true;
            }
            // Stage numbers are padded to two digits, so stage 6 clicks "StageSelect/Stage06".
            this.Do("panel WorldSelect", "click WorldSelect/" + world, "click StageSelect/Stage" + stage.ToString("00"));
            // Waits at most 0.5 s for the gameplay scene to load and a robot to exist.
            Assert.True(this.WaitFor(() => Application.loadedLevelName == "gameplay" && Robot != null, 0.5f));
            // SelectedLevel counts from zero, so stage 13 must give 12.
            Assert.Equal(stage - 1, GameManager.LevelManager.SelectedLevel);
        }

        private static Player Robot
        {
            get
            {
                var go = GameObject.Find("Player");
                // Gives null while no object named Player exists, for example between a death and
                // the rebuild. Callers check for this.
                return go == null ? null : go.GetComponent<Player>();
            }
        }

        private static Vector3 At
        {
            get { return Robot.transform.position; }
        }

        private void Wait(float seconds)
        {
            this.Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Runs frame by frame for that long, calling back after each frame.</summary>
        private void Frames(float seconds, Action<Player> each)
        {
            // The step count is seconds divided by EngineHost.FrameDelta, rounded. With a 0.02
            // delta, 2.2 s gives 110 steps. The callback is skipped on any step where no robot is
            // found.
            for (var i = 0; i < Mathf.RoundToInt(seconds / EngineHost.FrameDelta); i++)
            {
                this.Do("wait 0.02");
                var robot = Robot;
                if (robot != null)
                {
                    each(robot);
                }
            }
        }

        /// <summary>Runs frames until the condition holds, at most that long; tells whether it held.</summary>
        private bool WaitFor(Func<bool> condition, float seconds)
        {
            // The condition is checked before each step and once more after the last one. With a
            // 0.02 delta, 4 s gives up to 200 steps and 201 checks, and a condition that already
            // holds returns at once without advancing time.
            for (var i = 0; i < Mathf.RoundToInt(seconds / EngineHost.FrameDelta); i++)
            {
                if (condition())
                {
                    return true;
                }
                this.Do("wait 0.02");
            }
            return condition();
        }

        /// <summary>The dying states are Die and those after it.</summary>
        private static bool IsDying(Player robot)
        {
            // This relies on the declaration order of ActionState: every state declared at or
            // after Die, such as DieByX1Shock or DieBySpikes, counts as dying.
            return robot.State >= Player.ActionState.Die;
        }

        private static IEnumerable<T> Live<T>(ReusableObjectType type)
        {
            // Cast throws InvalidCastException if a live object of that kind is not a T.
            return GameManager.ReusableObjectsFactory.GetLiveObjects(type).Cast<T>();
        }

        private void NoErrors()
        {
            // Fails on any case-sensitive "error" substring in everything the run has printed so
            // far.
            Assert.DoesNotContain("error", this.Output.ToString());
        }

        [Fact]
        public void TheRobotWaitsThenRunsAtSpeedAndATapMakesItJump()
        {
            this.Play("Platform", 0, 1);
            // At 0.4 s the robot must still be in Start at x 0, with input locked.
            this.Wait(0.4f);
            Assert.Equal(Player.ActionState.Start, Robot.State);
            Assert.Equal(0f, At.x, 2);
            Assert.True(GameManager.IsLocked);

            // By 0.9 s it runs to the right. Over the next 0.2 s it must cover 0.2 × Speed, give
            // or take 0.05, while staying on the floor.
            this.Wait(0.5f);
            var x = At.x;
            Assert.Equal(Player.ActionState.Run, Robot.State);
            Assert.True(Robot.Direction.x > 0);
            this.Wait(0.2f);
            Assert.InRange(At.x - x, 0.2f * Constants.Speed - 0.05f, 0.2f * Constants.Speed + 0.05f);
            Assert.Equal(StartY, At.y, 2);
            Assert.False(GameManager.IsLocked);

            // A tap must put it in Jump within 0.1 s, rising, over a unit above the floor.
            this.Do("tap");
            this.Wait(0.1f);
            Assert.Equal(Player.ActionState.Jump, Robot.State);
            Assert.True(Robot.rigidbody.velocity.y > 0);
            Assert.True(At.y > StartY + 1);
            // It keeps running while in the air.
            Assert.True(Robot.rigidbody.velocity.x > Constants.Speed - 0.1f);
            this.NoErrors();
        }

        [Fact]
        public void AtTheVortexTheStageClearsCountsTheScoreSavesRecordsAndUnlocksTheNextStage()
        {
            this.Play("Platform", 0, 1);
            var next = GameManager.LevelManager.LevelStatistics[0][2];
            Assert.False(next.IsUnlocked);

            // Up to 4 s for the vortex. The records saved under the "_0_0_1" keys must match the
            // score just counted.
            Assert.True(this.WaitFor(() => GameManager.IsLevelClear, 4));
            Assert.Equal(Player.ActionState.Clear, Robot.State);
            var score = GameManager.Score;
            Assert.True(score.CurrentTotalscore > 0);
            Assert.Equal(score.CurrentTotalscore, PlayerPrefs.GetInt("BestTotalScore_0_0_1", 0));
            Assert.Equal(score.CurrentAgility, PlayerPrefs.GetInt("BestAgility_0_0_1", 0));
            Assert.True(PlayerPrefs.GetInt("BestClock_0_0_1", 0) > 0);
            Assert.True(next.IsUnlocked);

            // The level clear panel counts up to the score.
            var clear = GameObject.Find("LevelClear");
            Assert.NotNull(clear);
            var total = clear.transform.FindChild("LeftPanel").FindChild("TotalLabel").GetComponent<SpriteText>();
            // The label counts up over time, so this waits up to 3.5 s for its text to reach the
            // total.
            Assert.True(this.WaitFor(() => total.Text == score.CurrentTotalscore.ToString(), 3.5f));
            this.NoErrors();
        }

        [Fact]
        public void AJumpPlatformThrowsItHigherThanATapCan()
        {
            this.Play("Platform", 0, 2);
            var top = 0f;
            // Records the highest y reached on any frame during 2.2 s.
            this.Frames(2.2f, r => top = Mathf.Max(top, r.transform.position.y));
            // Jump² / (2 × Gravity) is the apex a tap's launch speed reaches under gravity alone.
            // The platform must throw the robot more than a unit higher than that.
            Assert.True(top - StartY > Constants.Jump * Constants.Jump / (2 * Constants.Gravity) + 1,
                "apex " + top);
            Assert.False(IsDying(Robot));
        }

        [Fact]
        public void AGravitySwitchPlatformTurnsGravityOverSoItRunsOnTheCeiling()
        {
            this.Play("Platform", 0, 6);
            // At 1.2 s gravity still points down. By 2.4 s the switch has turned it up:
            // Physics.gravity.y equals the positive Gravity constant, and the robot's own Gravity
            // vector has y 1.
            this.Wait(1.2f);
            Assert.Equal(DirectionType.Down, GameManager.GravityDirection);

            this.Wait(1.2f);
            Assert.Equal(DirectionType.Up, GameManager.GravityDirection);
            Assert.Equal(Constants.Gravity, Physics.gravity.y, 2);
            Assert.Equal(1f, Robot.Gravity.y);
            Assert.Equal(Player.ActionState.Run, Robot.State);
            Assert.True(At.y > StartY + 1.5f);
            var x = At.x;
            this.Wait(0.2f);
            Assert.True(At.x > x + 1, "runs on along the ceiling");
        }

        [Fact]
        public void ATeleportPlatformMovesItToThePartnerPadAndItRunsOnAfterTheCameraGlide()
        {
            this.Play("Platform", 0, 10);
            // Sorting by x puts the near pad at index 0 and its partner at index 1.
            var pads = Live<TeleportPlatform>(ReusableObjectType.TeleportPlatform).OrderBy(p => p.transform.position.x).ToList();
            Assert.Equal(2, pads.Count);
            var far = pads[1].transform.position.x;

            // One frame takes it from the near pad to the far one (running covers 0.12 a frame).
            var xs = new List<float>();
            this.Frames(2f, r => xs.Add(r.transform.position.x));
            // The hop is the first frame whose x is more than 5 past the previous frame's, which
            // plain running never reaches. The range starts at 1, so FirstOrDefault's 0 can only
            // mean that no frame qualified.
            var hop = Enumerable.Range(1, xs.Count - 1).FirstOrDefault(i => xs[i] > xs[i - 1] + 5);
            Assert.True(hop > 0, "no teleport");
            Assert.InRange(xs[hop - 1], pads[0].transform.position.x - 1.5f, pads[0].transform.position.x + 1.5f);
            Assert.InRange(xs[hop], far - 1.5f, far + 1.5f);
            var after = xs[hop];
            // The camera glides to it with time frozen, then the game goes on.
            Assert.Equal(0f, Time.timeScale);

            // The glide takes under 3.2 s. Afterwards time runs again and the robot keeps running
            // from where it landed.
            this.Wait(3.2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Player.ActionState.Run, Robot.State);
            Assert.True(At.x > after + 1);
        }

        [Fact]
        public void InTheCentredBossStageTheCameraGlideEndsToo()
        {
            // Stage 30 of world 3 is the BossX3 stage. DoFreezeTranslate is called directly to
            // start the same frozen-time glide there.
            this.Play("World02", 3, 30);
            this.Wait(0.5f);
            // As a teleport does.
            GameManager.CameraFollow.DoFreezeTranslate();
            Assert.Equal(0f, Time.timeScale);
            this.Wait(2f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AWaitPlatformHoldsItUntilATapThatLetsItGoWithoutAJump()
        {
            this.Play("Platform", 0, 13);
            // By 1.8 s the wait platform holds the robot. A second later its x must be unchanged
            // and its state still Hold.
            this.Wait(1.8f);
            var held = At;
            Assert.Equal(Player.ActionState.Hold, Robot.State);
            this.Wait(1f);
            Assert.Equal(held.x, At.x, 2);
            Assert.Equal(Player.ActionState.Hold, Robot.State);

            // After the tap it runs on at the same height, so the release did not jump.
            this.Do("tap");
            this.Wait(0.3f);
            Assert.Equal(Player.ActionState.Run, Robot.State);
            Assert.True(At.x > held.x + 1);
            Assert.Equal(held.y, At.y, 2);
        }

        [Fact]
        public void AnX1KillsItAndTheStageIsBuiltAgain()
        {
            this.Play("Platform", 0, 5);
            // Single also asserts that the stage has exactly one X1.
            var x1 = Live<X1>(ReusableObjectType.X1).Single();
            var x1Start = x1.transform.position;

            Assert.True(this.WaitFor(() => IsDying(Robot), 2.5f));
            Assert.Equal(Player.ActionState.DieByX1Shock, Robot.State);
            // The X1 must have moved away from its start, to one decimal, by the time of the
            // shock.
            Assert.NotEqual(x1Start.x, x1.transform.position.x, 1);
            var timeSpent = GameManager.Score.TimeSpent;

            // After the death the stage is rebuilt: the robot is back at the start, TimeSpent has
            // dropped below its value at death, and a single X1 is back at its original x.
            Assert.True(this.WaitFor(() => Robot != null && Robot.State == Player.ActionState.Start, 1.5f));
            Assert.Equal(0f, At.x, 2);
            Assert.Equal(StartY, At.y, 2);
            Assert.True(GameManager.Score.TimeSpent < timeSpent);
            var rebuilt = Live<X1>(ReusableObjectType.X1).Single();
            Assert.Equal(x1Start.x, rebuilt.transform.position.x, 2);
            this.NoErrors();
        }

        /// <summary>
        /// Each row pairs a Platform stage with the death its hazard causes when no tap is given.
        /// </summary>
        [Theory]
        [InlineData(20, Player.ActionState.DieByCircularSaw)]
        [InlineData(22, Player.ActionState.DieBySmash)]
        [InlineData(17, Player.ActionState.DieByTNT)]
        public void WithNoTapTheStageHazardKillsIt(int stage, Player.ActionState death)
        {
            this.Play("Platform", 0, stage);
            Assert.True(this.WaitFor(() => IsDying(Robot), 3f));
            Assert.Equal(death, Robot.State);
        }

        [Fact]
        public void WithASavedCheckPointItComesBackThereAfterTheSpikes()
        {
            this.Play("Platform", 0, 8);
            // The check point test needs at least one Checkpoint item in stock.
            var checkpoints = Quantity(ItemType.Checkpoint);
            Assert.True(checkpoints > 0);
            this.Wait(1.2f);
            // At 1.2 s the robot is past x 1. The button must spend one item and save that spot.
            this.Do("button Checkpoint");
            this.Wait(0.04f);
            Assert.True(GameManager.CheckPoint.HaveCheckPoint);
            Assert.Equal(checkpoints - 1, Quantity(ItemType.Checkpoint));
            var saved = GameManager.CheckPoint.Position;
            Assert.True(saved.x > 1);

            Assert.True(this.WaitFor(() => IsDying(Robot), 1.5f));
            Assert.Equal(Player.ActionState.DieBySpikes, Robot.State);
            // After the spikes death, it must come back at the saved position in Start.
            Assert.True(this.WaitFor(() => !IsDying(Robot), 1.5f));
            Assert.Equal(saved.x, At.x, 2);
            Assert.Equal(saved.y, At.y, 2);
            Assert.Equal(Player.ActionState.Start, Robot.State);

            this.Wait(1f);
            Assert.True(At.x > saved.x + 1, "runs on from the check point");
        }

        [Fact]
        public void WithTheShieldOnItSurvivesTheX1()
        {
            this.Play("Platform", 0, 5);
            var shields = Quantity(ItemType.Shield);
            this.Wait(1f);
            this.Do("button Shield");
            this.Wait(0.04f);
            Assert.True(GameManager.IsShieldOn);
            Assert.Equal(shields - 1, Quantity(ItemType.Shield));

            var died = false;
            // Once any frame shows a dying state, died stays true.
            this.Frames(1.4f, r => died |= IsDying(r));
            Assert.False(died);
            // By x 7 the robot has passed the X1.
            Assert.True(At.x > 7, "past the X1");
        }

        [Fact]
        public void TheShieldLastsShieldTime()
        {
            // Held on the WaitPlatform of 00_13, where nothing else ends the shield.
            this.Play("Platform", 0, 13);
            // The shield goes on at 1.8 s. The later checks fall 0.2 s either side of ShieldTime,
            // so it must still be on just before that time and off just after.
            this.Wait(1.8f);
            this.Do("button Shield");
            this.Wait(Constants.ShieldTime - 0.2f);
            Assert.True(GameManager.IsShieldOn);
            this.Wait(0.4f);
            Assert.False(GameManager.IsShieldOn);
        }

        [Fact]
        public void BossX2EndsInBossVictoryOnceItHasLostItsLives()
        {
            this.Play("World01", 1, 30);
            var boss = Live<BossX2>(ReusableObjectType.BossX2).Single();
            this.Wait(2.5f);
            // At 2.5 s the boss still has lives and the stage is not clear.
            Assert.True(boss._lives > 0);
            Assert.False(GameManager.IsLevelClear);

            // The thrown saw flies out from the SawPoint to its target, which lies above it.
            var sawTarget = boss._bossX2SawState[0].TargetPosition;
            // Starts at MaxValue, so the first live saw seen lowers it. Each WaitFor step takes
            // the closest any saw has come to the target while waiting for the clear.
            var nearest = float.MaxValue;
            Assert.True(this.WaitFor(() =>
            {
                foreach (var saw in Live<BossX2Saw>(ReusableObjectType.BossX2Saw))
                {
                    nearest = Mathf.Min(nearest, Vector3.Distance(saw.transform.position, new Vector3(sawTarget[0], sawTarget[1], sawTarget[2])));
                }
                return GameManager.IsLevelClear;
            }, 4));
            Assert.True(nearest < 1f, "the saw came no nearer its target than " + nearest);
            Assert.True(boss._lives <= 0);
            Assert.Equal(Player.ActionState.Clear, Robot.State);
            Assert.True(GameObject.Find("LevelClear").activeInHierarchy);
            this.NoErrors();
        }

        [Fact]
        public void BossX3EndsInBossVictoryOnceItHasLostItsLives()
        {
            this.Play("World02", 3, 30);
            var boss = Live<BossX3>(ReusableObjectType.BossX3).Single();
            this.Wait(1.5f);
            // For BossX3 the lives count reads 0 or more while the stage runs and must drop below
            // 0 once it is clear.
            Assert.True(boss._lives >= 0);
            Assert.False(GameManager.IsLevelClear);

            Assert.True(this.WaitFor(() => GameManager.IsLevelClear, 4));
            Assert.True(boss._lives < 0);
            Assert.Equal(Player.ActionState.Clear, Robot.State);
            Assert.True(GameObject.Find("LevelClear").activeInHierarchy);
            this.NoErrors();
        }
    }
}
