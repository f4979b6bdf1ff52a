/*
 * One test a job of the game, run through the example's scene and typed
 * commands as a player runs it, then the rules the jobs rest on. Tests run one at a time, since
 * the stand-in's scene and PlayerPrefs are shared; each gets a fresh scene and its own PlayerPrefs
 * file, which the program started as its own process uses too.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary folder, and
    /// Dispose removes it again.
    /// </summary>
    private readonly string dataFolder = Directory.CreateTempSubdirectory().FullName;
    private GameScene scene;

    public GameTests()
    {
        // The program keeps PlayerPrefs in the user's local data folder, here the test's own.
        PlayerPrefs.FilePath = Path.Combine(dataFolder, "unity-stand-in", "playerprefs.txt");
        // Drops the boards that an earlier test left cached.
        PlayerPrefsController.ResetScoreboards();
        // Load(false) opens at the start buttons, as the first test checks; Load(true) opens in a
        // round that is already running.
        scene = GameScene.Load(false);
    }

    public void Dispose()
    {
        // Deletes the folder recursively, so the PlayerPrefs file written in it goes too.
        Directory.Delete(dataFolder, true);
    }

    #region Jobs

    [Fact]
    public void OpeningShowsTheStartButtonsOrWithDebugPlayARunningRound()
    {
        Assert.Contains("start buttons", scene.Screen());
        Assert.DoesNotContain("ball", scene.Screen());
        Assert.DoesNotContain("hold panel", scene.Screen());

        // Replaces the scene loaded by the constructor; the clock then counts up from zero, so one
        // second shows 00:1.0, with no leading zero on the seconds.
        scene = GameScene.Load(true);
        Run("wait 1");
        Assert.DoesNotContain("menu", scene.Screen());
        Assert.Contains("time: 00:1.0", scene.Screen());
    }

    /// <summary>
    /// Mode 0 counts down from 60 seconds and mode 1 from 120, so one second later they show
    /// 00:59.0 and 01:59.0; mode 5 counts up, as the endless mode 2 does.
    /// </summary>
    [Theory]
    [InlineData(0, "time: 00:59.0")]
    [InlineData(1, "time: 01:59.0")]
    [InlineData(5, "time: 00:1.0")]
    public void StartingARoundResetsBallAimPointsAndStarsAndRunsTheModesClock(int mode, string clockAfterOneSecond)
    {
        // A round that collected both stars, was aimed up and ended at the finish.
        Run("StartPlaying 2", "jump down", "wait 3", "jump up", "move 0 1", "wait 1");
        Assert.All(scene.stars, star => Assert.False(star.activeSelf));

        scene.canvas.StartPlaying(mode);
        Assert.Equal(0, scene.player.GetPlayerPoints());
        Assert.StartsWith("ball (1.50, 0.01, 0.00)", BallLine());
        Assert.EndsWith(" right marker", BallLine());
        Assert.All(scene.stars, star => Assert.True(star.activeSelf));
        Assert.DoesNotContain("menu", scene.Screen());
        Run("wait 1");
        Assert.Contains(clockAfterOneSecond, scene.Screen());
    }

    [Fact]
    public void ReadoutsShowClockBestHeightPointsAndHoldWhileJumpIsHeld()
    {
        // 75.28 seconds is 1 minute and 15.28 seconds, which the clock shows to one decimal as
        // 01:15.3.
        Run("StartPlaying 2", "wait 75.28");
        Assert.Contains("time: 01:15.3", scene.Screen());

        // 1.36 seconds of holding reads 50 %, and 2.74 seconds in all reads 100 %, the same time
        // that gives the full tint in a later test.
        Run("jump down", "wait 1.36");
        Assert.Contains("hold: 50 %", scene.Screen());
        Run("wait 1.38");
        Assert.Contains("hold: 100 %", scene.Screen());
        Run("move 0 1", "jump up");
        Assert.DoesNotContain("hold", scene.Screen());

        float peak = 0f;
        for (int i = 0; i < 200; i++)
        {
            Host.Frame();
            peak = Math.Max(peak, scene.player.transform.position.y);
        }
        // Points are the best height in hundredths of a unit, floored and padded to five digits: a
        // peak of 3.217 gives 321.7, then 321, shown as 00321.
        Assert.Contains($"points: {(int)Math.Floor(100 * peak):D5} Punkte", scene.Screen());
    }

    [Fact]
    public void MoveAimsWithOneMarkerAndSteersOnlyWhileFallingAfterAnUpwardJump()
    {
        Run("StartPlaying 2", "move -1 0");
        Assert.EndsWith(") left marker", BallLine());
        Run("move 0 1");
        Assert.EndsWith(") up marker", BallLine());
        Run("move 1 1", "move 0 0");
        Assert.EndsWith(") right marker", BallLine());

        // While the ball still rises after an upward jump, a side input leaves its horizontal
        // speed at 0.
        Run("move 0 1", "jump down", "wait 1", "jump up", "move -1 0");
        Assert.Equal(0f, Ball.velocity.x);
        // Half a second later the ball is falling, so the same input sets the horizontal speed to
        // -10.
        Run("move 0 0", "wait 0.5", "move -1 0");
        Assert.Equal(-10f, Ball.velocity.x, 3);
    }

    [Fact]
    public void ReleasingJumpPushesTheTintedBallByItsChargeOnceOnTheGround()
    {
        // Releasing without a press first gives no push.
        Run("StartPlaying 2", "wait 0.1", "jump up");
        Assert.Equal(0f, Ball.velocity.y);

        Run("jump down", "wait 0.68");
        Color tint = scene.player.GetComponent<SpriteRenderer>().color;
        Assert.Equal(0.509f, tint.r, 2);
        Assert.Equal(1f, tint.b, 3);
        Run("jump up");
        // The expected speed scales with Physics2D.FIXED_STEP, so changing the step changes this
        // value.
        Assert.Equal(0.5f * 0.7f / 3f * 1000f * Physics2D.FIXED_STEP, Ball.velocity.x, 3);
        // After release the ball is back at its unpressed tint.
        Assert.Contains("RGBA(0.000, 0.500, 1.000, 1.000)", BallLine());

        float speed = Ball.velocity.x;
        // A second press and release while in the air adds nothing, so the speed stays as it was.
        Run("jump down", "jump up");
        Assert.Equal(speed, Ball.velocity.x);
    }

    [Fact]
    public void LandingOrFiveSecondsAirborneAndNotRisingAllowTheNextJump()
    {
        Run("StartPlaying 2", "move 0 1", "jump down", "wait 1", "jump up", "wait 2");
        // Two seconds after the release the ball is back on the ground at its start point, and a
        // new press is accepted.
        Assert.StartsWith("ball (1.50, 0.00, 0.00)", BallLine());
        Run("jump down");
        Assert.Contains("hold", scene.Screen());

        Run("wait 1", "jump up");
        // After 4.9 seconds in the air, not rising, a press is still refused. The refused press is
        // released before the next one, and the extra 0.1 seconds reaches the five seconds.
        Hover(4.9f);
        Run("jump down");
        Assert.DoesNotContain("hold", scene.Screen());
        Run("jump up");
        Hover(0.1f);
        Run("jump down");
        Assert.Contains("hold", scene.Screen());
    }

    [Fact]
    public void AStarAddsItsPointsDisappearsAndIsBackNextRound()
    {
        // A 3-second side jump with the default right aim collects both stars, 50 and 100, so the
        // points are the height points plus 150.
        Run("StartPlaying 2", "jump down", "wait 3", "jump up", "wait 0.8");
        Assert.DoesNotContain("star", scene.Screen());
        Assert.Equal(Mathf.FloorToInt(100f * scene.player.transform.position.y) + 150, scene.player.GetPlayerPoints());

        Run("wait 1", "StartPlaying 2");
        Assert.Contains("star 50 (4.50, 2.50, 0.00)", scene.Screen());
        Assert.Contains("star 100 (8.50, 4.50, 0.00)", scene.Screen());
    }

    [Fact]
    public void TheFinishOrTheClockAtZeroEndsTheRoundAndAddsTheBonus()
    {
        // Mode 2 is the endless board. Reaching the finish a few seconds in gives a bonus of 3000,
        // which fits the rule tested below: 1000 for each full half minute under two minutes.
        Run("StartPlaying 2");
        JumpToTheFinish();
        Assert.DoesNotContain("ball", scene.Screen());
        Assert.Contains("name input", scene.Screen());
        int points = scene.player.GetPlayerPoints();
        Run("name Ann", "ConfirmName");
        Assert.Equal(points + 3000, PlayerPrefs.GetInt("infinite_score_0"));

        // Mode 0's clock runs out at 60 seconds: at 59.9 the round still runs, and at 60.0 it ends
        // showing 00:0.0.
        Run("StartPlaying 0", "wait 59.9");
        Assert.Contains("ball", scene.Screen());
        Run("wait 0.1");
        Assert.DoesNotContain("ball", scene.Screen());
        Assert.Contains("name input", scene.Screen());
        Assert.Contains("time: 00:0.0", scene.Screen());
    }

    [Fact]
    public void ConfirmingANameSavesTheScoreAndShowsTheBoardButAnEmptyNameSavesNothing()
    {
        Run("StartPlaying 1");
        JumpToTheFinish();
        // With no name typed, the name input stays open and the empty slot still reads 0.
        Run("ConfirmName");
        Assert.Contains("name input", scene.Screen());
        Assert.Equal(0, PlayerPrefs.GetInt("long_score_0"));

        Run("name Ann", "ConfirmName");
        Assert.DoesNotContain("name input", scene.Screen());
        // The long mode's board is titled with its 120 seconds.
        Assert.Matches(@"scoreboard\s+board: Scoreboard: 120s", scene.Screen());
        Assert.Equal("Ann", PlayerPrefs.GetString("long_name_0"));
    }

    [Fact]
    public void ABoardListsTenRowsHighestFirstEndlessWithTimesAndSurvivesARestart()
    {
        PlayerPrefsController.NewScore(Mode.SHORT, "Bo", 300);
        PlayerPrefsController.NewScore(Mode.SHORT, "Al", 900);
        PlayerPrefsController.NewScore(Mode.INF, "Cy", 500, 45.5f);

        Run("ShowScoreBoard 0");
        // Rows run from the highest score down, and the eight slots left empty show ??? with 0.
        Assert.Matches(@"Al\s+900\s+Bo\s+300(\s+\?\?\?\s+0){8}\s*$", scene.Screen());
        Run("ShowScoreBoard 2");
        Assert.Matches(@"Cy\s+500\s+45.5\s", scene.Screen());

        // A new process reads the same PlayerPrefs file, so the scores survive a restart.
        Assert.Matches(@"Al\s+900\s+Bo\s+300\s", RunProgram("ShowScoreBoard 0"));
    }

    [Fact]
    public void TwoAbortPressesWithinHalfASecondReturnToTheStartButtons()
    {
        // Presses 0.5 seconds apart do not count as a pair; the third press, right after the
        // second, does.
        Run("StartPlaying 2", "AbortTry", "wait 0.5", "AbortTry");
        Assert.Contains("ball", scene.Screen());
        Assert.DoesNotContain("menu", scene.Screen());

        Run("AbortTry");
        Assert.Contains("start buttons", scene.Screen());
        Assert.DoesNotContain("ball", scene.Screen());
    }

    [Fact]
    public void TwoResetPressesWithinHalfASecondEmptyAllBoardsAlsoAfterARestart()
    {
        PlayerPrefsController.NewScore(Mode.SHORT, "Al", 900);
        PlayerPrefsController.NewScore(Mode.LONG, "Bo", 800);
        PlayerPrefsController.NewScore(Mode.INF, "Cy", 700, 30f);

        Run("ResetScores", "wait 0.5", "ResetScores");
        // One reset press alone, or a pair 0.5 seconds apart, leaves the boards as they were.
        Assert.Contains("Al", PlayerPrefsController.GetScoreboardString(Mode.SHORT));

        Run("ResetScores");
        foreach (Mode mode in new[] { Mode.SHORT, Mode.LONG, Mode.INF })
        {
            Assert.Equal(10, Regex.Matches(PlayerPrefsController.GetScoreboardString(mode), @"\?\?\?").Count);
        }
        // Each board has ten empty ??? rows, and a restarted program shows none of the names.
        Assert.DoesNotMatch(@"\b(Al|Bo|Cy)\b", RunProgram("ShowScoreBoard 0\nShowScoreBoard 1\nShowScoreBoard 2"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // No points readout is printed, so the command after Quit never ran.
        Assert.DoesNotContain("Punkte", RunProgram("Quit\nStartPlaying 0"));
    }

    #endregion

    #region Rules

    [Fact]
    public void ANewScoreGoesBeforeTheFirstLowerOneAndTheTenthDropsOff()
    {
        string[] names = { "A", "B", "C", "D", "E", "F" };
        int[] scores = { 500, 900, 300, 500, 0, -5 };
        for (int i = 0; i < names.Length; i++)
        {
            PlayerPrefsController.NewScore(Mode.SHORT, names[i], scores[i]);
        }
        // A (500) fills slot 0, and B (900) goes before it. C (300) goes last, and D (500) goes
        // before C, since A's equal 500 is not lower. E (0) and the -5 find no lower score,
        // because empty slots count as 0, so slot 4 stays ???.
        Assert.Equal(new[] { "B", "A", "D", "C", "???" }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetString("short_name_" + i)));
        Assert.Equal(new[] { 900, 500, 500, 300, 0 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("short_score_" + i)));

        for (int points = 100; points < 800; points += 100)
        {
            PlayerPrefsController.NewScore(Mode.SHORT, "Q" + points, points);
        }
        // Q500 goes after the two 500s already there, and the ten-slot limit drops the Q100.
        Assert.Equal(new[] { 900, 700, 600, 500, 500, 500, 400, 300, 300, 200 }, Enumerable.Range(0, 10).Select(i => PlayerPrefs.GetInt("short_score_" + i)));
    }

    [Fact]
    public void EmptySlotsAreScoreZeroInTimedBoardsAndTimeZeroInTheEndlessBoard()
    {
        // A name with no score counts as an empty timed slot. An endless slot counts as empty when
        // it has no time: its name shows as ??? even though its score of 700 still shows.
        PlayerPrefs.SetString("short_name_0", "Ghost");
        PlayerPrefs.SetInt("infinite_score_0", 700);
        PlayerPrefs.SetString("infinite_name_0", "Nobody");
        PlayerPrefs.SetFloat("infinite_time_1", 12.5f);
        PlayerPrefs.SetString("infinite_name_1", "Zoe");

        Assert.DoesNotContain("Ghost", PlayerPrefsController.GetScoreboardString(Mode.SHORT));
        string endless = PlayerPrefsController.GetScoreboardString(Mode.INF);
        // Each row is the name, then the score at 35 % and the time at 65 % in TextMeshPro pos
        // tags, ending with br.
        Assert.Contains("???<pos=35%> 700<pos=65%> 0<br>Zoe<pos=35%> 0<pos=65%> 12.5<br>", endless);
    }

    [Theory]
    [InlineData(2, 45f, "infinite_score_0", 2000)]
    [InlineData(0, 29.5f, "short_score_0", 762)]
    public void EndlessAddsAThousandPerHalfMinuteUnderTwoMinutesTimedTwentyFivePerSecondLeft(int mode, float seconds, string key, int bonus)
    {
        scene.canvas.StartPlaying(mode);
        Run("wait " + seconds);
        scene.canvas.EndGame();
        Run("name Ann", "ConfirmName");
        Assert.Equal(scene.player.GetPlayerPoints() + bonus, PlayerPrefs.GetInt(key));
    }

    [Fact]
    public void AFullChargeTintsTheBallInTheFullyPressedColor()
    {
        Run("StartPlaying 2", "jump down", "wait 2.74");
        // 2.74 seconds is a full charge.
        Assert.Contains("RGBA(1.000, 0.000, 0.000, 1.000)", BallLine());
    }

    [Theory]
    [InlineData("move -1 0", -5f, 5f)]
    [InlineData("move 0 1", 0f, 6.6f)]
    public void SideJumpsSplitTheForceByAnglePercentAndUpJumpsUseTwoThirds(string aim, float speedX, float speedY)
    {
        // A 1.48-second charge splits evenly to -5 and 5 when aimed left, and gives 6.6 when aimed
        // up.
        Run("StartPlaying 2", aim, "jump down", "wait 1.48", "jump up");
        Assert.Equal(speedX, Ball.velocity.x, 3);
        // The expected vertical speed already holds one fixed step of gravity.
        Assert.Equal(speedY + Physics2D.GRAVITY * Physics2D.FIXED_STEP, Ball.velocity.y, 3);
    }

    [Fact]
    public void MoveDoesNotSteerAfterASideJump()
    {
        Run("StartPlaying 2", "jump down", "wait 1", "jump up", "wait 0.5", "move -1 0");
        // After a jump with the default right aim, a left input while falling does not turn the
        // ball back.
        Assert.True(Ball.velocity.x > 0f);
    }

    #endregion

    private Rigidbody2D Ball
    {
        get { return scene.player.GetComponent<Rigidbody2D>(); }
    }

    private void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Command gives false for a command it could not run; the command text becomes the
            // failure message.
            Assert.True(scene.Command(command), command);
        }
    }

    private void JumpToTheFinish()
    {
        // A 3-second charge with the default right aim reaches the finish within the following
        // second.
        Run("jump down", "wait 3", "jump up", "wait 1");
    }

    private string BallLine()
    {
        // Single fails when there is no ball line or more than one; TrimEnd drops trailing spaces
        // and any carriage return.
        return scene.Screen().Split('\n').Single(line => line.StartsWith("ball ")).TrimEnd();
    }

    /// <summary>
    /// Holds the ball still in the air, as if it were stuck on something, for the given time.
    /// </summary>
    private void Hover(float seconds)
    {
        // For example, 0.1 seconds runs Math.Round(0.1 / FRAME_TIME) frames. The speed and
        // position are pinned before each frame, so the ball neither falls nor rises and stays
        // airborne.
        for (int i = 0; i < Math.Round(seconds / Host.FRAME_TIME); i++)
        {
            Ball.velocity = Vector2.zero;
            scene.player.transform.position = new Vector3(1.5f, 2f);
            Host.Frame();
        }
    }

    /// <summary>
    /// Starts the program as a player does and returns all it printed.
    /// </summary>
    private string RunProgram(string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        // .NET puts the local data folder under XDG_DATA_HOME on Linux, so the program uses the
        // PlayerPrefs file set in the constructor.
        start.Environment["XDG_DATA_HOME"] = dataFolder;
        using Process program = Process.Start(start);
        program.StandardInput.WriteLine(input);
        // Closing input marks its end, so the program gets no commands after the given ones.
        program.StandardInput.Close();
        // Reading all the output before waiting keeps a full output pipe from blocking the child;
        // the wait then allows up to 30 seconds and expects exit code 0.
        string output = program.StandardOutput.ReadToEnd();
        Assert.True(program.WaitForExit(30000));
        Assert.Equal(0, program.ExitCode);
        return output;
    }
}
