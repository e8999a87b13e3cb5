/*
 * Plays matches through a Session and through direct calls into the game. It covers the two-second
 * hold after the game scene loads, key movement with camera and label following, remote updates,
 * wires laid and broken between connection points, scoring from powered points, the score cap, the
 * return to the lobby and the graphic's flip. Most tests begin with LoadGame and then read the
 * show output or the live objects, found by name, netId or type.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MatchTests {
    private readonly Session _session = new Session();

    string Run(params string[] lines) {
        return string.Concat(lines.Select(_session.Run));
    }

    // The game scene has just loaded; the match starts 2 s later.
    void LoadGame() {
        // 3.1 s clears the three-second countdown, so the game scene has just loaded.
        Run("host Alice 1 0 0", "join Bob 0 0 1", "ready", "wait 3.1");
    }

    static NetworkInstanceId Point(string name) {
        return GameObject.Find(name).GetComponent<ConnectionPoint>().netId;
    }

    // Alice's score gained over one second, once the scoring runs steadily.
    float AliceGainsInOneSecond() {
        Run("wait 1");
        float before = Session.Player("Alice").Score;
        Run("wait 1");
        return Session.Player("Alice").Score - before;
    }

    [Fact]
    public void KeysDoNothingUntilTwoSecondsAfterTheGameLoads() {
        LoadGame();
        // 1.5 s of keys still falls inside the hold, so Alice stays at (-4, 0, 0); another 0.5 s
        // reaches two seconds and the match starts.
        string screen = Run("keys d 1.5", "show");
        Assert.Contains("match not running", screen);
        Assert.Contains("Alice RGBA(1, 0, 0, 1) at (-4, 0, 0)", screen);
        Assert.Contains("match running", Run("wait 0.5", "show"));
    }

    [Fact]
    public void KeysWalkAndTurnThePlayerWhileCameraAndLabelFollow() {
        LoadGame();
        string screen = Run("wait 2", "keys w 1", "show");
        // One second of w moves Alice 3 units along z, from (-4, 0, 0) to (-4, 0, 3). The camera
        // sits 8 up and 6 behind her, so it looks along (0, -8, 6) / 10 = (0, -0.8, 0.6), and the
        // label faces the same way.
        Assert.Contains("Alice RGBA(1, 0, 0, 1) at (-4, 0, 3) facing (0, 0, 1) walk True label facing (0, -0.8, 0.6)", screen);
        Assert.Contains("camera at (-4, 8, -3) facing (0, -0.8, 0.6)", screen);
        Assert.Contains("at (-7, 0, 3) facing (-1, 0, 0) walk False", Run("keys a 1", "wait 0.1", "show"));
    }

    [Fact]
    public void RemoteUpdatesMoveOnlyARemotePlayer() {
        LoadGame();
        // Bob moves from (0, 0, -4) to (3, 0, -4) and turns to face along that step, which is +x.
        Assert.Contains("Bob RGBA(0, 0, 1, 1) at (3, 0, -4) facing (1, 0, 0) walk True", Run("wait 2", "put Bob 3 -4", "show"));
        Assert.Equal("no remote player Alice\n", Run("put Alice 1 1"));
    }

    [Fact]
    public void TouchingPointsLaysWiresInThePlayersColourAndNoPairTwice() {
        LoadGame();
        // At 3 units a second, 1.5 s of d puts Alice at x 0.5, carrying one piece from the
        // Generator. After 0.8 s more she is at x 2.9 with three pieces. After 0.3 s more, at x
        // 3.8, the wire is laid to Connector 1 and a new one is carried from there.
        Assert.Contains("wire Alice carried from Generator, 1 pieces in RGBA(1, 0, 0, 1)", Run("wait 2", "keys d 1.5", "show"));
        Assert.Contains("wire Alice carried from Generator, 3 pieces", Run("keys d 0.8", "show"));
        string screen = Run("keys d 0.3", "show");
        Assert.Contains("wire Alice Generator - Connector 1, 4 pieces in RGBA(1, 0, 0, 1)", screen);
        Assert.Contains("wire Alice carried from Connector 1, 1 pieces", screen);
        // Walking 1.5 s back picks up a wire at the Generator again, but no second static wire is
        // laid for the same pair.
        Assert.Contains("wire Alice carried from Generator", Run("keys a 1.5", "show"));
        Assert.Single(Object.FindObjectsOfType<StaticWire>());
        Assert.DoesNotContain(float.NaN, Object.FindObjectsOfType<WirePiece>().Select(p => p.transform.position.x));
    }

    [Fact]
    public void PoweredPointsScoreAndLightWhileTheRestStayDark() {
        LoadGame();
        Session.Player("Alice").Score = 2500.25f;
        // A score of 2500.25 shows as 2500 with a bar of 0.25.
        Assert.Contains("score 2500 bar 0.25 RGBA(1, 0, 0, 0.7)", Run("wait 2", "show"));
        string screen = Run("keys d 2.5", "show");
        Assert.Contains("Generator - Connector 1, 4 pieces in RGBA(1, 0, 0, 1), charged", screen);
        Assert.Contains("Connector 1 lit", screen);
        Assert.Contains("Connector 2 dark", screen);
        Assert.Equal(15, AliceGainsInOneSecond(), 2);
    }

    [Fact]
    public void PowerCountsEachLinkedPointOnceForItsOwnerOnly() {
        LoadGame();
        Run("wait 2");
        ConnectionManager manager = ConnectionManager.Singleton();
        NetworkInstanceId alice = Session.Player("Alice").NetId, generator = Point("Generator");
        manager.CreateStaticConnection(alice, generator, Point("Connector 1"));
        manager.CreateStaticConnection(alice, Point("Connector 1"), Point("Connector 2"));
        manager.CreateStaticConnection(alice, Point("Connector 2"), generator);
        manager.CreateStaticConnection(Session.Player("Bob").NetId, generator, Point("Connector 3"));
        // Three links join the Generator and two connectors, and Alice gains 30, twice the
        // one-link rate: the link that closes the loop adds no point a second time. Bob's link
        // adds nothing for her, though it still lights Connector 3.
        Assert.Equal(30, AliceGainsInOneSecond(), 2);
        Assert.Contains("Connector 3 lit", Run("show"));
    }

    [Fact]
    public void AnotherPlayerBreaksWiresButTheirOwnerDoesNot() {
        LoadGame();
        Run("wait 2", "keys d 2.5", "keys a 1.5");
        Assert.Single(Object.FindObjectsOfType<StaticWire>());
        // Putting Bob on Alice's wire for 0.6 s removes the wire, so her gain falls to 0 and
        // Connector 1 goes dark.
        Run("put Bob 1.33 0", "wait 0.6");
        Assert.Empty(Object.FindObjectsOfType<StaticWire>());
        Assert.Equal(0, AliceGainsInOneSecond());
        Assert.Contains("Connector 1 dark", Run("show"));
        Run("put Bob 0 -0.5");
        Assert.DoesNotContain(Object.FindObjectsOfType<DynamicWire>(), w => w.GetOwner() == Session.Player("Alice").NetId);
    }

    [Fact]
    public void CrossingTheCapMidEasingEndsTheMatchOnceWithTheScorePinned() {
        LoadGame();
        Session.Player("Alice").Score = 9995;
        int stops = 0;
        _session.Scenes.State.OnStopped += () => stops++;
        string screen = Run("wait 2", "keys d 2.5", "wait 1", "show");
        Assert.Contains("match not running", screen);
        // The score stops at exactly 10000 rather than passing it, and it stays there after
        // another second.
        Assert.Contains("score 10000 bar 1", screen);
        Assert.Contains("end screen: Alice wins on RGBA(1, 0, 0, 1), return button", screen);
        int stopsAtEnd = stops;
        Run("wait 1");
        Assert.Equal(stopsAtEnd, stops);
        Assert.Equal(10000, Session.Player("Alice").Score);
    }

    [Fact]
    public void ReturnBringsEveryoneBackNotReadyForANewMatch() {
        LoadGame();
        Session.Player("Alice").Score = 9995;
        string screen = Run("wait 2", "keys d 2.5", "wait 1", "click return", "show");
        Assert.Contains("lobby player Alice RGBA(1, 0, 0, 1) not ready", screen);
        Assert.Contains("lobby player Bob RGBA(0, 0, 1, 1) not ready", screen);
        // 5.1 s covers the three-second countdown plus the two-second hold. Then 2.5 s of d at 3
        // units a second takes Alice from x -4 to 3.5, and the same pair is wired again in the new
        // match.
        screen = Run("ready", "wait 5.1", "keys d 2.5", "show");
        Assert.Contains("match running", screen);
        Assert.Contains("Alice RGBA(1, 0, 0, 1) at (3.5, 0, 0)", screen);
        Assert.Contains("wire Alice Generator - Connector 1", screen);
    }

    [Fact]
    public void FlipGraphicTurnsOverItsFlipTime() {
        PlayerGraphic graphic = new GameObject("Graphic").AddComponent<PlayerGraphic>();
        graphic.FlipGraphic(true);
        Run("wait 0.25");
        // Partway through the turn at 0.25 s the angle lies between 80 and 100 degrees; by 0.55 s
        // the turn has finished at exactly 180.
        Assert.InRange(graphic.transform.localEulerAngles.y, 80, 100);
        Run("wait 0.3");
        Assert.Equal(180, graphic.transform.localEulerAngles.y);
        Assert.True(graphic.IsFacingRight());
    }
}
