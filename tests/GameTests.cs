// Jobs 10-20 of the game (browse and join a challenge, up to reconnect and after the game): two players, one client
// in this process (Game, stepping the host's frames) and one host process (Client), driven by the commands a user
// types, read from their screens.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Photon.Pun;
using UnityEngine;
using Xunit;

[Collection("game")]
public class GameTests
{
    readonly Servers s;

    public GameTests(Servers servers) => s = servers;

    // The two clients of a match and their users; the Game's player is blue if it created the challenge, else yellow.
    public sealed record Two(Game G, Client C, string GU, string CU) : IDisposable
    {
        public void Dispose()
        {
            C.Dispose();
            G.Dispose();
        }
    }

    // The creator makes a challenge (2 players, 100 coins, 1 goti), the other joins it from its row; both wait until
    // each sees the other's player with its name. A creating Game first waits for its challenge id, which it sends to
    // the joiner when it enters (0 if the web API has not answered by then: a win the joiner posts then takes no stake).
    Two Match(bool gameCreates)
    {
        string gu = s.NewUser(), cu = s.NewUser();
        var m = new Two(new Game(), new Client(s), gu, cu);
        var (g, c, _, _) = m;
        try
        {
            g.Login(gu);
            c.Login(cu);
            Func<string, string> creator = gameCreates ? g.Run : c.Run, joiner = gameCreates ? c.Run : g.Run;
            foreach (var b in new[] { "Create", "MP2", "Coins1", "Goti1", "CreateRoom" }) creator("press " + b);
            joiner("press Challenges");
            if (gameCreates)
            {
                g.UntilShows("", "WaitingText");
                g.Until(() => Networkmanager.nm.enteredRoomIndex > 0);
                c.UntilShows("ChallengeItem(Clone)/Name", Q(gu));
            }
            else
            {
                c.UntilShows("", "WaitingText");
                g.UntilShows("ChallengeItem(Clone)/Name", Q(cu));
            }
            joiner("press ChallengeItem(Clone)/JoinButton");
            g.UntilShows("", "NameText " + Q(cu));
            c.UntilShows("", "NameText " + Q(gu));
            return m;
        }
        catch
        {
            m.Dispose();
            throw;
        }
    }

    static string Q(string text) => "\"" + text + "\"";

    string Coins(string user) => s.Post("loadcoins.php", ("username", user));

    // Runs the in-process game about that many seconds of game time (faster than real time).
    static void Step(Game g, double seconds)
    {
        int frames = (int)(seconds * 60);
        g.Until(() => frames-- <= 0, 60);
    }

    // A player's turn if its dice is shown: click the dice, let the roll end, click goti 1 if the roll lit the rings
    // (a 6 with a goti out); a single goti out or a 6 with none out is moved by the game itself.
    static void Roll(Func<string, string> run, Action<double> wait, string colour)
    {
        if (run("click " + colour + "Dice") != "") return;
        wait(1);
        if (run("show " + colour + "Goti1").Contains("Ring")) run("click " + colour + "Goti1");
        wait(1);
    }

    static void Roll(Client c, string colour) => Roll(c.Run, t => c.Run("wait " + t), colour);

    static void Roll(Game g, string colour)
    {
        Roll(g.Run, t => Step(g, t), colour);
        Step(g, 0.5);
    }

    // The in-process blue player's last step home: goti 1 one cell before home on its home path, moved by the game.
    static void WinBlue()
    {
        var t = GameObject.Find("BlueGoti1").transform;
        var goti = t.GetComponent<Goti>();
        goti._active = goti._homePathZone = true;
        goti._currLocation = 4;
        GameManager.gm.MoveGoti(t, 1, 1);
    }

    [Fact]
    public void Job10_RowsOfOpenChallengesGoWhenTheRoomClosesAndAStaleJoinFails()
    {
        string a = s.NewUser(), b = s.NewUser(), d = s.NewUser();
        using var alice = new Client(s);
        using var carol = new Client(s);
        using var g = new Game();
        alice.Login(a);
        foreach (var x in new[] { "Create", "MP2", "Coins1", "Goti4", "CreateRoom" }) alice.Run("press " + x);
        alice.UntilShows("", "WaitingText");
        g.Login(b);
        g.Run("press Challenges");
        g.UntilShows("ChallengeItem(Clone)/Name", Q(a));
        string row = g.Show("ChallengeItem(Clone)");
        Assert.Contains("MP \"2\"", row);
        Assert.Contains("Goti \"4\"", row);
        Assert.Contains("Coins \"100\"", row);

        // carol takes the seat while this client's row still stands (its frames are not stepped meanwhile).
        carol.Login(d);
        carol.Run("press Challenges");
        carol.UntilShows("ChallengeItem(Clone)/Name", Q(a));
        carol.Run("press ChallengeItem(Clone)/JoinButton");
        carol.UntilShows("", "YouText");
        Assert.Equal("", g.Run("press ChallengeItem(Clone)/JoinButton"));
        g.Until(() =>
        {
            string screen = g.Show();
            return screen.Contains("InfoText \"FAILED\"") && !screen.Contains("ChallengeItem");
        });
        Assert.Contains("StartOptions/Create", g.Show());
    }

    [Fact]
    public void Job11_BothLoadTheGameWithTheOpponentNamedAndTheJoinerSeesTheBoardTurned()
    {
        using var m = Match(false);
        var (g, c, gu, cu) = m;
        string mine = g.Show(), theirs = c.Show();
        Assert.Contains("BluePlayer(Clone)/NetworkDice/DiceCanvas/NameText " + Q(cu), mine);
        Assert.Contains("YellowPlayer(Clone)/MyTextCnavas/YouText \"YOU\"", mine);
        Assert.Contains("YellowPlayer(Clone)/NetworkDice/DiceCanvas/NameText " + Q(gu), theirs);
        Assert.Contains("BluePlayer(Clone)/MyTextCnavas/YouText \"YOU\"", theirs);
        // Each sees its own gotis at the bottom left; the joiner's board is turned by 180 degrees.
        Assert.Contains("YellowGoti1/Body sprite yellow_goti at (-5.5, -5.5)", mine);
        Assert.Contains("YellowGoti1/Body sprite yellow_goti at (5.5, 5.5)", theirs);
        Assert.True(GameObject.Find("Point1").transform.position == -Scenes.Track(1));
    }

    [Fact]
    public void Job12_ATurnsMoveShowsInTheSamePlaceOnBothScreensAndA6KeepsTheTurn()
    {
        using var m = Match(false);
        var (g, c, _, _) = m;
        // Turns pass between the two until blue rolls a 6, which opens its goti 1 onto point 1.
        var clock = Stopwatch.StartNew();
        while (c.Show("BlueGoti1").Contains("at (-5.5, -5.5)") && clock.Elapsed.TotalSeconds < 90)
        {
            Roll(c, "Blue");
            Roll(g, "Yellow");
        }
        c.UntilShows("BlueGoti1", "at (-1.0, -6.0)", 10);
        g.UntilShows("BlueGoti1", "at (1.0, 6.0)", 10);
        // The 6 kept the turn: yellow's dice stays hidden on yellow's screen, blue rolls again and goti 1 moves on.
        Step(g, 3);
        Assert.Contains("not shown", g.Show("YellowDice"));
        for (int i = 0; i < 20 && c.Show("BlueGoti1").Contains("at (-1.0, -6.0)"); i++)
        {
            Roll(c, "Blue");
            c.Run("wait 0.2");
        }
        Assert.DoesNotContain("at (-1.0, -6.0)", c.Show("BlueGoti1"));
    }

    // A match where blue (this process) has opened its goti 1 by a 6, as a click would, and passes its turns while
    // yellow plays, until yellow's goti 1 stands ahead of blue's on a plain point that holds it, the turn blue's alone.
    Two Chase(out Goti blue, out Goti yellow)
    {
        var m = Match(true);
        var (g, c, _, _) = m;
        var b = GameObject.Find("BlueGoti1").GetComponent<Goti>();
        var y = GameObject.Find("YellowGoti1").GetComponent<Goti>();
        GameManager.gm.MoveGoti(b.transform, 1, 6);
        Networkmanager.nm.SendPlayerMovement(1, 6, 0);
        bool ready() => b._active && y._active && !GameManager.gm.move && !GameManager.gm.initTheGoti
            && b._currLocation < y._currLocation
            && GameObject.Find("Point" + y._currLocation).GetComponent<Node>() is var n && !n.safe && n.tag_dice == 2
            && g.Show("BlueDice").Contains("DiceSprite") && c.Show("YellowDice").Contains("not shown");
        for (var clock = Stopwatch.StartNew(); ; )
        {
            Step(g, 1.5);
            if (ready()) break;
            Assert.True(clock.Elapsed.TotalSeconds < 90, "yellow's goti never stood on a plain point");
            if (g.Show("BlueDice").Contains("DiceSprite")) b.transform.parent.GetComponent<PlayerInt>().TurnOver();
            Step(g, 1);
            Roll(c, "Yellow");
        }
        (blue, yellow) = (b, y);
        return m;
    }

    [Fact]
    public void Job13_ACutSendsTheGotiHomeOnBothScreensAndGivesAnExtraTurn()
    {
        using var m = Chase(out Goti blue, out Goti yellow);
        var (g, c, _, _) = m;
        // Blue's goti 1 lands on yellow's.
        int steps = yellow._currLocation - blue._currLocation;
        GameManager.gm.MoveGoti(blue.transform, 1, steps);
        Networkmanager.nm.SendPlayerMovement(1, (byte)steps, 0);
        g.UntilShows("YellowGoti1", "at (5.5, 5.5)");
        c.UntilShows("YellowGoti1", "at (-5.5, -5.5)", 10);
        Step(g, 2);
        Assert.Contains("DiceSprite", g.Show("BlueDice"));
        Assert.Contains("not shown", c.Show("YellowDice"));
    }

    [Fact]
    public void Job14_AnIdlePlayerIsRolledForAfterEachCountdownUntilExhaustedThenLosesAndTheOtherWins()
    {
        using var m = Match(true);
        var (g, c, gu, cu) = m;
        // This client (blue) never touches its dice; the other plays its turns. Its gotis are held in the home path, so
        // each roll made for it passes the turn.
        for (int i = 1; i <= 4; i++)
        {
            var goti = GameObject.Find("BlueGoti" + i).GetComponent<Goti>();
            goti._active = goti._homePathZone = true;
        }
        var clock = Stopwatch.StartNew();
        while (!g.Show("LossPanel").Contains("YOU LOST") && clock.Elapsed.TotalSeconds < 150)
        {
            g.Frames(6);
            Roll(c, "Yellow");
        }
        Assert.Contains("BluePlayer(Clone)/NetworkDice/DiceCanvas/AutoMoveText \"Auto Move: 0\"", c.Show());
        g.Until(() => Coins(cu) == "595", 30);
        c.UntilShows("WonPanel", "WON 95c", 10);
        Assert.DoesNotContain("WonPanel", g.Show());
        Assert.Contains("LossPanel", g.Show());
        c.Run("wait 2");
        Assert.Equal("400", Coins(gu)); // the stake is taken once
    }

    [Fact]
    public void Job15_TheWinnerGetsItsWonPanelAndCoinsAndTheLoserItsLossPanel()
    {
        using var m = Match(true);
        var (g, c, gu, cu) = m;
        WinBlue();
        g.UntilShows("WonPanel", "WON 95c");
        c.UntilShows("LossPanel", "YOU LOST..!");
        Assert.DoesNotContain("LossPanel", g.Show());
        Assert.DoesNotContain("WonPanel", c.Show());
        Assert.Equal("595", Coins(gu));
        Assert.Equal("400", Coins(cu));
    }

    [Fact]
    public void Job16_AChatMessageShowsOnBothScreensAndAnEmptyOneIsNotSent()
    {
        using var m = Match(false);
        var (g, c, _, _) = m;
        c.Run("press Msg");
        c.Run("press Send");
        Assert.Contains("MsgField", c.Show("ChatPanel"));
        c.Run("type MsgField good luck");
        c.Run("press Send");
        g.UntilShows("MsgPanel", Q("good luck"));
        c.UntilShows("MsgPanel", Q("good luck"), 3);
        Assert.Contains("not shown", c.Show("ChatPanel"));
    }

    [Fact]
    public void Job17_QuitStaysOnNoLeavesOnYesAndTheOtherSeesItAndWins()
    {
        using var m = Match(false);
        var (g, c, _, _) = m;
        c.Run("press Exit");
        Assert.Contains("Leave the game?", c.Show("ConfirmQuitPanel"));
        c.Run("press No");
        Assert.Contains("not shown", c.Show("ConfirmQuitPanel"));
        Assert.Contains("Board", c.Show());
        c.Run("press Exit");
        c.Run("press Yes");
        c.UntilShows("", "Challenges");
        g.UntilShows("OtherSideLeft", "Other side left..!");
        g.UntilShows("WonPanel", "WON 95c");
    }

    [Fact]
    public void Job18_WhenTheOpponentsConnectionIsLostTheRemainingPlayerWins()
    {
        using var m = Match(true);
        var (g, c, gu, cu) = m;
        c.Kill();
        g.UntilShows("OtherSideIssue", "Other side has a network issue..!");
        g.UntilShows("WonPanel", "WON 95c");
        Assert.Equal("595", Coins(gu));
        Assert.Equal("400", Coins(cu));
    }

    [Fact]
    public void Job19_ReconnectRejoinsTheRoomByItsNameAfter10Seconds()
    {
        using var m = Match(false);
        var g = m.G;
        string room = PhotonNetwork.CurrentRoom.Name;
        Networkmanager.nm.Reconnect();
        // By then it has left the room (LeaveRoom forgets it at once), so being in it again means it rejoined.
        g.Frames(10.2f);
        g.Until(() => PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.Name == room);
    }

    [Fact]
    public void Job20_DoneAndMenuAfterTheGameBringBothBackToTheLobbyLoggedIn()
    {
        using var m = Match(true);
        var (g, c, _, _) = m;
        WinBlue();
        g.UntilShows("WonPanel", "WON 95c");
        c.UntilShows("LossPanel", "YOU LOST..!");
        g.Run("press Done");
        c.Run("press Menu");
        g.UntilShows("CoinsText", Q("595"));
        c.UntilShows("CoinsText", Q("400"));
        Assert.Contains("Challenges", g.Show());
    }
}
