/*
 * Drives the lobby through a Session's text commands: host, join, ready, wait, show, click and
 * drag. The tests assert on the joined screen text and on the lobby manager's slots: names and
 * colours, the ready countdown and what holds it, the game players' start positions, the info
 * panel and its callback, the single event system, and one-line error messages.
 */
using System.Linq;
using Prototype.NetworkLobby;
using UnityEngine;
using Xunit;

// The stand-in engine's state is static: one test at a time, each on a new Session.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LobbyTests {
    private readonly Session _session = new Session();

    string Run(params string[] lines) {
        // Outputs are joined as returned, with no separator; each already ends in its own newline,
        // as the error expectations in the last test show.
        return string.Concat(lines.Select(_session.Run));
    }

    [Fact]
    public void HostAndJoinGiveLobbyPlayersTheirNamesAndColours() {
        string screen = Run("host Alice 1 0 0", "join Bob 0 0 1", "show");
        Assert.Contains("lobby player Alice RGBA(1, 0, 0, 1) not ready", screen);
        Assert.Contains("lobby player Bob RGBA(0, 0, 1, 1) not ready", screen);
        // Slots keep join order, and the host's slot is local because its connection id is 0.
        Assert.True(LobbyManager.s_Singleton.lobbySlots[0].isLocalPlayer);
        Assert.False(LobbyManager.s_Singleton.lobbySlots[1].isLocalPlayer);
    }

    [Fact]
    public void AllReadyCountsDownThenLoadsTheGame() {
        // The countdown starts at 3 and drops by one per waited second; after the third second the
        // play scene is up but the match is not yet running.
        Assert.Contains("countdown: Match starts in 3", Run("host Alice 1 0 0", "join Bob 0 0 1", "ready", "show"));
        Assert.Contains("countdown: Match starts in 2", Run("wait 1", "show"));
        Assert.Contains("countdown: Match starts in 1", Run("wait 1", "show"));
        Assert.Contains("match not running", Run("wait 1", "show"));
    }

    [Fact]
    public void OnePlayerNotReadyHoldsTheCountdown() {
        Run("host Alice 1 0 0", "join Bob 0 0 1");
        // Only Alice is readied. The stub's check stops at Bob's unready slot, so no countdown
        // ever starts.
        LobbyManager.s_Singleton.lobbySlots[0].SendReadyToBeginMessage();
        string screen = Run("wait 4", "show");
        Assert.Contains("Alice RGBA(1, 0, 0, 1) ready", screen);
        Assert.Contains("Bob RGBA(0, 0, 1, 1) not ready", screen);
        Assert.DoesNotContain("countdown", screen);
    }

    [Fact]
    public void GamePlayersCarryTheirLobbyNameAndColourAndRemoteOnesLoseControls() {
        // 3.1 s clears the three-second countdown. The two game players take the first two start
        // positions in slot order, and only Alice, the local player, gets controls and camera.
        string screen = Run("host Alice 1 0 0", "join Bob 0 0 1", "ready", "wait 3.1", "show");
        Assert.Contains("player Alice RGBA(1, 0, 0, 1) at (-4, 0, 0)", screen);
        Assert.Contains("score 0 bar 0 RGBA(1, 0, 0, 0.7), controls on, camera on", screen);
        Assert.Contains("player Bob RGBA(0, 0, 1, 1) at (0, 0, -4)", screen);
        Assert.Contains("score 0 bar 0 RGBA(0, 0, 1, 0.7), controls off, camera off", screen);
        Assert.Equal(2, PlayerList.Singleton().GetAllId().Count);
    }

    [Fact]
    public void EndedConnectionShowsAMessageWhoseButtonRunsItsCallbackAndHides() {
        // A client started alone loses its connection at once, which opens this panel; clicking
        // the panel runs its callback and hides it.
        Assert.Contains("info panel shown: \"Connection to the host ended\" [Close]", Run("client", "show"));
        Assert.Contains("info panel hidden", Run("click info", "show"));
        Assert.False(LobbyManager.s_Singleton.isNetworkActive);
    }

    [Fact]
    public void DisplayWithNoCallbackOnlyHidesAndDropsTheOldCallback() {
        Run("client", "click info", "host Alice 1 0 0");
        // The panel is redisplayed with no callback, and the final assertion checks that the click
        // leaves the newly started host running.
        LobbyManager.s_Singleton.transform.Find("Info").GetComponent<LobbyInfoPanel>().Display("Hello", "OK", null);
        Assert.Contains("info panel shown: \"Hello\" [OK]", Run("show"));
        Assert.Contains("info panel hidden", Run("click info", "show"));
        Assert.True(LobbyManager.s_Singleton.isNetworkActive);
    }

    [Fact]
    public void InfoPanelFollowsTheDrag() {
        Assert.Contains("at (5, 3, 0)", Run("client", "drag 5 3", "show"));
    }

    [Fact]
    public void LobbyGetsOneEventSystemAndNoSecond() {
        Assert.Contains("event systems: 1", Run("show"));
        // A second checker added after the lobby's must not create a second event system.
        new GameObject("Checker").AddComponent<EventSystemChecker>();
        Assert.Contains("event systems: 1", Run("show"));
    }

    [Fact]
    public void UnknownCommandsNamesAndArgumentsSayOneLine() {
        Assert.Equal("unknown command: fly\n", Run("fly"));
        Assert.Equal("no host to join\n", Run("join Bob 0 0 1"));
        Assert.Equal("bad arguments: wait x\n", Run("wait x"));
        Assert.Equal("no return button on the screen\n", Run("click return"));
    }
}
