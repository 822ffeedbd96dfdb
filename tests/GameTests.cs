/*
 * Drives the example host as a player would: each test opens the menu, clicks into the match and
 * feeds frames of held input names through Program.Frame. It then checks the printed line, the
 * sounds and errors captured from the console, or fields on the players and the ball. The stub
 * moves bodies before scripts run and loads a scene only at a frame's end, so a press shows in
 * positions one frame later and a new scene's Start runs in the frame after the click. Program and
 * Engine keep static state, so every test reloads the scenes before it plays.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The jobs as a player drives them, through the example's scenes and frames.
public class GameTests
{
    static string Frame(string line) => Program.Frame(line);

    static Rigidbody2D Body(Component component) => component.GetComponent<Rigidbody2D>();

    /// <summary>
    /// Open loads the menu at once, since no frame is running. The click's frame then loads the
    /// match at its end, so the match's scripts start in the test's first frame.
    /// </summary>
    static void Match()
    {
        Program.Open();
        Frame("click LoadGame");
    }

    /// <summary>
    /// Restores the console even when play throws.
    /// </summary>
    static string Printed(Action play)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { play(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void StickMovesAtPlayerSpeedWithTheWalkOfItsDirectionAndStopsOnRelease()
    {
        Match();
        // Physics runs before Update sets the velocity, so each stick shows one frame late: at the
        // walking speed of 15 and 0.1 s frames, P1 has gone from -5 to -3.5 after two frames.
        Frame("Horizontal_P1=1 Vertical_P2=-1");
        var line = Frame("Horizontal_P1=1 Vertical_P2=-1");
        Assert.Contains("P1 (-3.5, 0) WalkRight", line);
        Assert.Contains("P2 (5, -1.5) WalkDown", line);
        // The new stick changes the walk animation at once, but the position still takes the last
        // frame's velocity: P1 reaches -2 on x and P2 -3 on y.
        line = Frame("Vertical_P1=1 Horizontal_P2=-1");
        Assert.Contains("P1 (-2, 0) WalkUp", line);
        Assert.Contains("P2 (5, -3) WalkLeft", line);
        // The first empty frame still carries the previous velocity, so both players take one more
        // step of 1.5 before they stand idle.
        Frame("");
        line = Frame("");
        Assert.Contains("P1 (-2, 1.5) Idle", line);
        Assert.Contains("P2 (3.5, -3) Idle", line);
    }

    [Fact]
    public void DashBoostsTheSpeedForMaxTimerThenGoesBack()
    {
        Match();
        var printed = Printed(() => Frame("Horizontal_P1=1 Dash_P1"));
        Assert.Contains("sound: Shout_P1", printed);
        // The dash frame and the nine after it hold 60, four times the walking 15, and the
        // eleventh frame is back to 15.
        for (int frame = 1; frame < 10; frame++)
        {
            Assert.Equal(60f, Body(Program.P1).velocity.x);
            Frame("Horizontal_P1=1");
        }
        Assert.Equal(60f, Body(Program.P1).velocity.x);
        Frame("Horizontal_P1=1");
        Assert.Equal(15f, Body(Program.P1).velocity.x);
    }

    [Fact]
    public void WavePushesTheBallInRangeAwayHarderWhenCloser()
    {
        Match();
        var ball = Body(Program.Ball);
        Frame("Horizontal_P1=-1");
        Frame("Horizontal_P1=-1");
        // P1 is at least 6.5 from the ball at the origin, beyond the wave range of 6, so the ball
        // stays still. P2 at 5 is in range.
        Frame("Wave_P1");
        Assert.Equal(new Vector2(0, 0), ball.velocity);
        Assert.Contains("P2 (5, 0) Wave", Frame("Wave_P2"));
        Assert.Equal(-5f, ball.velocity.x, 3);
        // The stub has no drag, so the ball keeps its speed through a frame without a wave.
        Frame("");
        Assert.Equal(-5f, ball.velocity.x, 3);

        Match();
        Frame("Horizontal_P2=-1");
        Frame("Horizontal_P2=-1");
        Frame("Wave_P2");
        Assert.Equal(-20f, Body(Program.Ball).velocity.x, 3);
    }

    /// <summary>
    /// Rows: a dash takes one life, and a walk without a dash takes none. A dash from 1 to 0 gives
    /// the shield, or gives the upgrade when the attacker already holds the ultimate. A rival at 0
    /// is put back to 3.
    /// </summary>
    [Theory]
    [InlineData(3, false, true, 2, false, false)]
    [InlineData(3, false, false, 3, false, false)]
    [InlineData(1, false, true, 0, true, false)]
    [InlineData(1, true, true, 0, false, true)]
    [InlineData(0, false, true, 3, false, false)]
    public void DashIntoTheRivalTakesALifeAndRewardsBringingItToZero(int lives, bool hasUlt, bool dash, int livesAfter, bool shield, bool upgraded)
    {
        Match();
        Program.P2.PlayerLife = lives;
        Program.P1.hasUlt = hasUlt;
        Frame("Horizontal_P1=1" + (dash ? " Dash_P1" : ""));
        for (int frame = 0; frame < 11; frame++)
            Frame("Horizontal_P1=1");
        // The stub never separates bodies, so P1 walks through the rival and ends past its start
        // at 5.
        Assert.True(Program.P1.transform.position.x > Program.PlayerX);
        Assert.Equal(livesAfter, Program.P2.PlayerLife);
        Assert.Equal(shield, Program.P1.hasShield);
        Assert.Equal(upgraded, Program.P1.hasUlt_V2);
    }

    [Fact]
    public void GoalScoresForTheOtherTeamRecentresTheBallAndGivesTheConcedingTeamTheUltimate()
    {
        Match();
        var ball = Body(Program.Ball);
        // Pushed right by P1's wave, the ball meets Goal_Green at x 12 once it is within 2.5, the
        // goal's radius of 2 plus its own 0.5, and red scores.
        Frame("Horizontal_P1=1");
        Frame("Horizontal_P1=1");
        Frame("Wave_P1");
        string printed = "", line = "";
        for (int frame = 0; frame < 8 && !printed.Contains("sound"); frame++)
            printed = Printed(() => line = Frame(""));
        Assert.Contains("sound: GoalSound", printed);
        Assert.EndsWith("ball (0, 0) | red 1 green 0", line);
        Assert.Equal(new Vector2(0, 0), ball.velocity);
        Assert.True(Program.P2.hasUlt);
        Assert.False(Program.P1.hasUlt);

        Frame("Horizontal_P2=-1");
        Frame("Horizontal_P2=-1");
        Frame("Wave_P2");
        for (int frame = 0; frame < 8; frame++)
            line = Frame("");
        Assert.EndsWith("ball (0, 0) | red 1 green 1", line);
        Assert.True(Program.P1.hasUlt);
    }

    // Frames after the press in which the effect still holds, while the rival holds its stick.
    static int Lasting(string press, string stick, Func<bool> holds)
    {
        Frame(press + " " + stick);
        int frames = 0;
        while (frames < 30)
        {
            Frame(stick);
            if (!holds()) break;
            frames++;
        }
        return frames;
    }

    // The attacker, its rival and the stick that walks the attacker toward the rival.
    static (Controls, Controls, string) Facing(string attacker)
    {
        var (controls, rival) = attacker == "P1" ? (Program.P1, Program.P2) : (Program.P2, Program.P1);
        return (controls, rival, $"Horizontal_{attacker}={Math.Sign(-controls.transform.position.x)}");
    }

    // P1's thunder turns the rival's stick; P2's earthquake holds the rival still. The upgrade is won
    // by dashing the rival from 1 life to 0 on the way, which leaves it outside the plain circle.
    [Theory]
    [InlineData("P1", 4, false, false, 10)]
    [InlineData("P1", 4, true, false, 0)]
    [InlineData("P1", 4, false, true, 20)]
    [InlineData("P1", 0, false, false, 0)]
    [InlineData("P2", 4, false, false, 10)]
    public void UltimateHoldsARivalInTheCircleForItsTime(string attacker, int walk, bool shielded, bool upgraded, int frames)
    {
        Match();
        var (controls, rival, stick) = Facing(attacker);
        controls.hasUlt = true;
        if (upgraded)
            rival.PlayerLife = 1;
        for (int frame = 0; frame < walk; frame++)
            Frame(stick + (upgraded && frame == 0 ? " Dash_" + attacker : ""));
        Assert.Equal(upgraded, controls.hasUlt_V2);
        rival.hasShield = shielded;
        float x = rival.transform.position.x;
        // For the earthquake, the old x is read before the assignment stores the new one, so each
        // call compares two consecutive frames.
        Func<bool> holds = attacker == "P1" ? () => Body(rival).velocity.x < 0 : () => x == (x = rival.transform.position.x);
        Assert.Equal(frames, Lasting("Ultimate_" + attacker, $"Horizontal_{rival.name}=1", holds));
        Assert.False(controls.hasUlt || controls.hasUlt_V2 || rival.hasShield);
        Assert.Equal(3f, controls.GetComponent<CircleCollider2D>().radius);
    }

    [Theory]
    [InlineData("P1")]
    [InlineData("P2")]
    public void UltimateOnTwoRivalsLetsBothGo(string attacker)
    {
        Match();
        var (controls, rival, stick) = Facing(attacker);
        var teammate = Program.Player("P3", rival.tag, rival.transform.position.x, rival.ultimates, Program.Ball.gameObject);
        for (int frame = 0; frame < 4; frame++)
            Frame(stick);
        controls.hasUlt = true;
        Func<Controls, bool> free = c => c.coeffAxis == 1 && (Body(c).constraints & RigidbodyConstraints2D.FreezePositionX) == 0;
        Frame("Ultimate_" + attacker);
        Assert.False(free(rival) || free(teammate));
        for (int frame = 0; frame < 10; frame++)
            Frame("");
        Assert.True(free(rival) && free(teammate));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ScoreBoardFollowsScoresAndFlagsUnlessALinkIsMissing(bool missingLink)
    {
        Match();
        if (missingLink)
            Program.Board.PlayerGreenScoreDisplay = null;
        // The board's Start runs in this first frame of the match, so a missing text is reported
        // here, and afterwards the line shows neither the new score nor the flags.
        var printed = Printed(() => Frame(""));
        Program.Ball.ScoreTeamRed = 2;
        Program.P1.hasShield = true;
        Program.P2.hasUlt = true;
        var line = Frame("");
        if (missingLink)
        {
            Assert.Contains("error: Be sure that ScoreDisplay texts are linked", printed);
            Assert.Contains("P1 (-5, 0) Idle lives 3 | P2 (5, 0) Idle lives 3 | ball (0, 0) | red 0 green 0", line);
        }
        else
            Assert.Contains("P1 (-5, 0) Idle lives 3 [shield] | P2 (5, 0) Idle lives 3 [ultimate] | ball (0, 0) | red 2 green 0", line);
    }

    [Fact]
    public void MenuTogglesLoadsTheMatchReturnsOnStartAndQuits()
    {
        // The first frame starts the menu and its theme, and the two Toggles swap title and
        // credits. LoadGame builds the match at its frame's end, so that frame already prints the
        // match, and the next frame starts its music. Start_P1 brings the menu back, and QuitGame
        // stops Main before the last Toggle is read.
        Console.SetIn(new StringReader("\nclick Toggle\nclick Toggle\nclick LoadGame\n\nStart_P1\nclick QuitGame\nclick Toggle\n"));
        var lines = Printed(Program.Main).Split(Environment.NewLine);
        Assert.Equal(new[] { "sound: MainTheme", "menu: Title", "menu: Credits", "menu: Title" }, lines[..4]);
        Assert.Equal("sound: Music", lines[5]);
        Assert.Equal(new[] { "menu: Title", "sound: MainTheme", "menu: Title", "" }, lines[^4..]);
    }
}
