/*
 * Tests the game's scripts in the stub engine, each against a scene that Program.Build makes anew
 * when xUnit constructs the class for that test. Tests drive the scene with Program.Play frames,
 * Program.Hit contacts and direct calls of GameStateManager's button methods, then check objects
 * looked up by name. Parallel runs are switched off because the engine's object list, Input, Time
 * and GameStateManager.Instance are statics that every test shares. The two tests that submit a
 * score open their own HighscoreServer on the port named in Server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.RigidbodyType2D;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    const string Server = "http://127.0.0.1:8766/";
    readonly Dictionary<string, GameObject> s = Program.Build(Server);

    GameStateManager game => GameStateManager.Instance;
    Rigidbody2D body => s["Player"].GetComponent<Rigidbody2D>();
    bool Shown(string name) => s[name].activeInHierarchy;
    float X(string name) => s[name].transform.position.x;
    string TextOf(string name) => s[name].GetComponent<Text>().text;

    [Fact]
    public void StartClickedStartsARun()
    {
        Assert.True(Shown("MainMenu"));
        Assert.Equal(Static, body.bodyType);
        game.startGame();
        Assert.False(Shown("MainMenu"));
        Assert.True(GameStateManager.isPlaying);
        Assert.Equal(Dynamic, body.bodyType);
    }

    [Fact]
    public void EscapeTogglesTheMenuAndTheBodyFollowsIsPlaying()
    {
        // Before start, Escape still hides the menu and leaves the body Static.
        Program.Play(1 / 60f, 0, KeyCode.Escape);
        Assert.False(Shown("MainMenu"));
        Assert.Equal(Static, body.bodyType);
        game.startGame();
        // A frame without Escape is needed so that the next press counts as a new key-down; it
        // shows the menu again but leaves the body Dynamic.
        Program.Play(1 / 60f);
        Program.Play(1 / 60f, 0, KeyCode.Escape);
        Assert.True(Shown("MainMenu"));
        Assert.Equal(Dynamic, body.bodyType);
    }

    [Fact]
    public void ThrustAndAHeldJumpThatNeedsALandingAfterRelease()
    {
        game.startGame();
        Program.Play(0.2f, 1, KeyCode.Space);
        float rise = body.velocity.y;
        Program.Play(1 / 60f, 1);
        // Pressing Space again before any landing adds no lift.
        Program.Play(0.2f, 1, KeyCode.Space);
        Assert.Equal(rise, body.velocity.y);
        // 12 + 1 + 12 = 25 frames with the axis at 1 are expected to give 4.3 × 25 / 60, about
        // 1.792.
        Assert.Equal(4.3 * 25 / 60, body.velocity.x, 3);

        // A Ground contact counts as a landing, after which a second of Space adds between 9.9 and
        // 10.4 to the vertical speed.
        Program.Hit(s["Player"], s["Ground0"]);
        Program.Play(1, 0, KeyCode.Space);
        Assert.InRange(body.velocity.y - rise, 9.9f, 10.4f);
        Assert.Equal("rolling", s["Player"].GetComponent<SpriteRenderer>().sprite.name);
        // The sprite is expected to switch to spinning once the angular velocity is -5.
        body.angularVelocity = -5;
        Program.Play(1 / 60f);
        Assert.Equal("spinning", s["Player"].GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ScoreTextIsXRounded()
    {
        game.startGame();
        // An x of 12.6 is expected to show as 13.
        s["Player"].transform.position = new Vector3(12.6f, 0);
        Program.Play(1 / 60f);
        Assert.Equal("13", TextOf("ScoreCounter"));
    }

    [Fact]
    public void ScrollerMovesOnlyWhilePlaying()
    {
        // Before start the Scroller stays at 0; after it, 60 frames at scrollspeed 5 move it 5
        // units.
        Program.Play(1);
        Assert.Equal(0, X("Scroller"));
        game.startGame();
        Program.Play(1);
        Assert.Equal(5, X("Scroller"), 2);
    }

    [Fact]
    public void CameraWidensAboveSpeedFive()
    {
        var cam = s["Camera"].GetComponent<Camera>();
        game.startGame();
        body.velocity = new Vector2(5, 0);
        Program.Play(1 / 60f);
        Assert.Equal(5, cam.orthographicSize);
        body.velocity = new Vector2(10, 0);
        Program.Play(1 / 60f);
        Assert.Equal(13, cam.orthographicSize, 3);
    }

    [Fact]
    public void SpawnerSpawnsAboutEveryTenUnitsIntoEnvAndTheTracker()
    {
        game.startGame();
        // 594 frames move the Scroller to 49.5 and the Spawner, 20 units ahead of it, to 69.5;
        // four clones are expected, the first near 30 and each next about 10 further on.
        Program.Play(9.9f);
        var xs = Program.Pieces().Where(g => g.name.EndsWith("(Clone)")).Select(g => g.transform.position.x).ToList();
        Assert.Equal(4, xs.Count);
        Assert.InRange(xs[0], 30, 30.2f);
        Assert.All(xs.Zip(xs.Skip(1)), pair => Assert.InRange(pair.Second - pair.First, 10, 10.2f));
        // Clones come back on too, so the tracker holds them along with the grounds.
        Program.Pieces().ForEach(g => g.SetActive(false));
        s["Env"].GetComponent<ObjectTracker>().enableChildren();
        Assert.All(Program.Pieces(), g => Assert.True(g.activeSelf));
    }

    [Fact]
    public void CleanUpSwitchesOffPiecesFifteenUnitsBehindTheKillWall()
    {
        // Without startGame the Scroller stays where it is set; Ground0 at x 0 is expected to stay
        // on at 14.9 and go off at 15.
        s["Scroller"].transform.position = new Vector3(14.9f, 0);
        Program.Play(2 / 60f);
        Assert.True(Shown("Ground0"));
        s["Scroller"].transform.position = new Vector3(15, 0);
        Program.Play(2 / 60f);
        Assert.False(Shown("Ground0"));
        Assert.True(Shown("Ground1"));
    }

    [Theory]
    [InlineData("Player", "Spike")]
    [InlineData("KillWall", "Player")]
    public void GameOverFromALethalHitAndFromTheKillWall(string target, string other)
    {
        game.startGame();
        Program.Play(1, 1);
        // A Ground contact is not lethal, whether it reaches the player or the kill wall.
        Program.Hit(s[target], s["Ground0"]);
        Assert.True(GameStateManager.isPlaying);
        Program.Hit(s[target], s[other]);
        Assert.False(GameStateManager.isPlaying);
        Assert.True(Shown("ScoreSubmitScreen"));
        Assert.False(Shown("Env"));
        Assert.Equal(0, X("Scroller"));
        Assert.Equal(Static, body.bodyType);
    }

    [Fact]
    public void SubmitChecksTheNameSendsTheScoreAndListsTheServersEntriesBestFirst()
    {
        using var server = new HighscoreServer(8766);
        using var client = new HttpClient();
        foreach (var (name, score) in new[] { ("Zed", "100"), ("Amy", "5") })
        {
            var form = new Dictionary<string, string> { ["name"] = name, ["score"] = score, ["id"] = "1" };
            // Waits for each post, so both entries are stored before the game fetches the list.
            client.PostAsync(Server, new FormUrlEncodedContent(form)).Wait();
        }
        game.startGame();
        // An x of 42 makes the score 42.
        s["Player"].transform.position = new Vector3(42, 0);
        Program.Play(1 / 60f);
        // This is the Spike template under Prefabs; it keeps its Lethal tag and collider, so the
        // hit still ends the run.
        Program.Hit(s["Player"], s["Spike"]);
        foreach (var name in new[] { "", "Anna<3", "Anna" })
        {
            Assert.True(Shown("ScoreSubmitScreen"));
            s["PlayerName"].GetComponent<Text>().text = name;
            game.buttonaction_highscorescreen();
        }
        Assert.False(Shown("ScoreSubmitScreen"));
        Assert.True(Shown("ScoreScreen"));
        // The server's entries, best first and one per line: Zed 100, Anna 42, Amy 5.
        Assert.Equal("Zed\nAnna\nAmy\n", TextOf("Names"));
        Assert.Equal("100\n42\n5\n", TextOf("Scores"));
    }

    [Fact]
    public void RestartSwitchesCleanedUpPiecesBackOnAndStartsAFreshRun()
    {
        using var server = new HighscoreServer(8766);
        game.startGame();
        Program.Play(12, 1);
        var off = Program.Pieces().Where(g => !g.activeSelf).ToList();
        // Twelve seconds running right are expected to leave at least one spawned clone switched
        // off.
        Assert.Contains(off, g => g.name.EndsWith("(Clone)"));
        Program.Hit(s["KillWall"], s["Player"]);
        s["PlayerName"].GetComponent<Text>().text = "Ben";
        game.buttonaction_highscorescreen();
        game.buttonaction_restart();
        // activeInHierarchy also needs Env to be shown again.
        Assert.All(off, g => Assert.True(g.activeInHierarchy));
        Assert.Equal("", TextOf("Names") + TextOf("Scores"));
        Assert.False(Shown("ScoreScreen"));
        Assert.Equal(Dynamic, body.bodyType);
        Assert.Equal(new Vector2(6, -1.5f), (Vector2)s["Player"].transform.position);
        Assert.Equal(5, s["Camera"].GetComponent<Camera>().orthographicSize);
    }

    [Fact]
    public void ExitRaisesQuitting()
    {
        // Main is not run in the tests, so no handler ends the process; the counter is removed
        // again because the event is static and outlives the test.
        int quits = 0;
        Action count = () => quits++;
        Application.quitting += count;
        game.exitGame();
        Application.quitting -= count;
        Assert.Equal(1, quits);
    }
}
