/*
 * Tests drive a Scene through Turn, whose text holds key names, button names and a number, and
 * check the text it returns for ball, paddles, score and clock. Console output is captured so the
 * "Ton:" lines printed by AudioSource.Play can be checked. The clock values show that each turn
 * runs one frame, or the given number of frames, at 0.02 s each: "20" after "D" is 21 frames, 0.42
 * s, so 90 shows as 89,6.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// One class, since the stand-in's state is static. Each test plays the example's scene frame by frame.
public class BallTests {
    readonly StringWriter output = new StringWriter();
    readonly Scene scene;
    readonly Rigidbody2D body;

    public BallTests() {
        // Redirected before the scene is built, so every sound line lands in output.
        Console.SetOut(output);
        scene = new Scene();
        body = scene.ball.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Places the ball and sets its speed directly, skipping a serve, so a test can stage any
    /// bounce or miss.
    /// </summary>
    void Throw(float x, float y, float velocityX) {
        scene.ball.transform.position = new Vector3(x, y, 0);
        body.velocity = new Vector2(velocityX, 0);
    }

    // The ball flies past the paddle into the danger zone beside x, then the next serve is waited for.
    void Miss(float x) {
        Throw(x, 3, Math.Sign(x) * 10);
        scene.Turn("60");
    }

    [Fact]
    public void ServerServesWithOwnKeyAndFirstServeStartsClock() {
        Assert.StartsWith("Unbekannt: foo", scene.Turn("D foo"));
        Assert.Contains("Ball (-6,63; 0,00)", scene.Turn("LeftArrow"));
        Assert.Contains("Schläger (-6,80; 0,00)", scene.Turn("D"));
        // The vertical sign is dropped so the check passes whichever way the serve goes up or
        // down.
        Assert.Equal(new Vector2(8, 4), body.velocity with { y = Math.Abs(body.velocity.y) });
        Assert.Contains("Schläger (-7,10; 0,00) (7,10; 0,00)  Punkte 0:0  Zeit: 89,6 sec", scene.Turn("20"));
        Miss(7.9f);
        Assert.Contains("Ball (6,63; 0,00)", scene.Turn("D"));
        Assert.Contains("(6,80; 0,00)", scene.Turn("LeftArrow"));
        Assert.Equal(-8, body.velocity.x, 3);
    }

    [Fact]
    public void PaddlesMoveOnlyInPlayAndStopAtEdge() {
        Assert.Contains("Schläger (-7,10; 0,00) (7,10; 0,00)", scene.Turn("W UpArrow 5"));
        scene.Turn("D");
        Assert.Contains("Schläger (-6,80; 1,00) (7,10; 1,00)", scene.Turn("W UpArrow 5"));
        Assert.Contains("Schläger (-7,10; 2,70) (7,10; 2,70)", scene.Turn("W UpArrow 11"));
        Assert.Contains("Schläger (-7,10; -2,70) (7,10; -2,70)", scene.Turn("S DownArrow 30"));
    }

    [Fact]
    public void BallBouncesWithSoundAndEverySecondPaddleHitSpeedsUp() {
        scene.Turn("D");
        Throw(-3, 3.8f, 1);
        body.velocity = new Vector2(1, 5);
        scene.Turn("3");
        // From y 3.8 moving up at 5, the ball meets the top edge within three frames and its
        // vertical speed flips.
        Assert.Equal(-5, body.velocity.y, 3);
        Throw(-1, 0.2f, 5);
        scene.Turn("10");
        Assert.Equal(-5, body.velocity.x, 3);
        Throw(-6.5f, 0, -5);
        scene.Turn("5");
        Assert.Equal(5, body.velocity.x, 3);
        Throw(6.5f, 0, 5);
        scene.Turn("5");
        // The second paddle hit of the rally adds a tenth: 5 becomes -5.5, while the first hit
        // only turned 5 into -5.
        Assert.Equal(-5.5f, body.velocity.x, 3);
        // Split gives one piece more than there are matches, so 5 means four collision sounds, one
        // per staged bounce.
        Assert.Equal(5, output.ToString().Split("Ton: Kollision").Length);
    }

    [Fact]
    public void MissGivesOtherPlayerPointAndMissingPlayerServesOneSecondLater() {
        scene.Turn("D W 5");
        Throw(-6.5f, 1, -5);
        scene.Turn("5");
        Throw(-7.9f, 3, -10);
        Assert.Contains("Ball versteckt  Schläger versteckt versteckt  Punkte 0:1", scene.Turn("49"));
        Assert.Contains("Ton: Punkt", output.ToString());
        // 49 plus 3 frames is 1.04 s, just past the one-second wait before the serve.
        Assert.Contains("Ball (-6,63; 0,00)  Schläger (-7,10; 0,00) (7,10; 0,00)", scene.Turn("3"));
        Assert.Contains("Ball (-6,63; 0,00)", scene.Turn("LeftArrow"));
        scene.Turn("D");
        Assert.Equal(8, body.velocity.x, 3);
        // The hit count starts again: the first paddle hit of this rally keeps the speed.
        Throw(6.5f, 0, 5);
        scene.Turn("5");
        Assert.Equal(-5, body.velocity.x, 3);
    }

    [Fact]
    public void ClockCountsDownFromFirstServeAndTurnsRed() {
        scene.Turn("D");
        Miss(7.9f);
        scene.Turn("D LeftArrow");
        // 1 + 60 + 1 + 38 frames are 2 s since the first serve, so 90 becomes 88,0.
        Assert.Contains("Zeit: 88,0 sec (weiß)", scene.Turn("38"));
        // 4000 more frames are 80 s, leaving 8,0, now shown in red.
        Assert.Contains("Zeit: 8,0 sec (rot)", scene.Turn("4000"));
    }

    [Theory]
    [InlineData(new[] { -7.9f, 7.9f }, "Unentschieden! [NewGame] [Cancel]")]
    [InlineData(new[] { 7.9f }, "Der linke Spieler hat gewonnen! [NewGame] [Cancel]")]
    [InlineData(new[] { -7.9f }, "Der rechte Spieler hat gewonnen! [NewGame] [Cancel]")]
    public void ClockEndsGameWithResultAndButtons(float[] misses, string result) {
        scene.Turn("D");
        foreach (var x in misses) {
            Miss(x);
        }
        string seen = scene.Turn("4500");
        Assert.Contains("Ball versteckt", seen);
        Assert.EndsWith(result, seen);
        // The win sound plays only when one side leads; a draw stays silent.
        Assert.Equal(misses.Length == 1, output.ToString().Contains("Ton: Sieg"));
    }

    [Fact]
    public void NewGameStartsOverWithLeftServing() {
        scene.Turn("D");
        Miss(7.9f);
        Assert.Contains("Punkte 1:0", scene.Turn("NewGame"));
        scene.Turn("4500");
        Assert.EndsWith("Ball (-6,63; 0,00)  Schläger (-7,10; 0,00) (7,10; 0,00)  Punkte 0:0  Zeit: 90,0 sec (weiß)  ", scene.Turn("NewGame"));
        scene.Turn("D");
        Assert.Equal(8, body.velocity.x, 3);
    }

    [Fact]
    public void CancelQuits() {
        scene.Turn("D");
        scene.Turn("Cancel");
        // Cancel has no effect while the clock runs; it quits only after 4500 frames, 90 s, end
        // the game.
        Assert.False(Application.quitCalled);
        scene.Turn("4500");
        scene.Turn("Cancel");
        Assert.True(Application.quitCalled);
    }
}
