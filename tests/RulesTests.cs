// Job 21, and the rules that the jobs rest on: GameManager's moves, PlayerInt's rolls, the
// create-challenge checks of LoginUIManager, the room list rows of Networkmanager, the web API's answers that
// LoginManager and UserAPI branch on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game of this process, ended after the test.
public abstract class GameTest : IDisposable
{
    protected readonly Servers servers;
    Game game;

    protected GameTest(Servers servers) => this.servers = servers;

    protected Game Start(string prefs = null) => game = new Game(prefs);

    public void Dispose()
    {
        game?.Dispose();
    }

    // Logged in (so Networkmanager.nm exists), the gamescene loaded, and both players on the board, made by
    // Object.Instantiate after Playerhandler's Start (which would destroy a blue one): outside a room
    // PhotonNetwork.Instantiate makes none.
    protected Game Board()
    {
        var g = Start();
        g.Login(servers.NewUser());
        SceneManager.LoadScene("gamescene");
        g.Until(() => GameManager.gm != null);
        g.Frames(0.05f);
        foreach (string p in new[] { "Blue", "Yellow" }) Object.Instantiate(Resources.Load<GameObject>("Players/" + p + "Player"));
        g.Frames(0.05f);
        return g;
    }
}

[Collection("game")]
public class RulesTests : GameTest
{
    public RulesTests(Servers servers) : base(servers) { }

    static Transform Find(string name) => GameObject.Find(name).transform;

    static Node Node(int i) => Find("Point" + i).GetComponent<Node>();

    // Goti i of that colour, open at point `at`, or closed for 0.
    static Goti Goti(string colour, int i, int at)
    {
        var goti = Find(colour + "Player(Clone)").GetChild(i).GetComponent<Goti>();
        goti._active = at > 0;
        goti._currLocation = at;
        return goti;
    }

    // Moves the goti as a click does; steps the frames until the move is done (and it stands on `to`, if given).
    static void Move(Game g, Goti goti, int dice, Transform to = null)
    {
        GameManager.gm.MoveGoti(goti.transform, goti.transform.parent.GetComponent<PlayerInt>().player_tag, dice);
        g.Until(() => !GameManager.gm.move && (to == null || goti.transform.position == to.position), 5);
    }

    [Fact]
    public void Job21_BoardCameraRingTurnDiceCountdownAndScore()
    {
        var g = Board();
        Assert.Equal(15 * 1920 / 1080f * 0.55f, Camera.main.orthographicSize, 3);
        var blue = Find("BluePlayer(Clone)");
        var ring = blue.GetChild(0).GetChild(1);
        var probe = new GameObject("Probe").transform;
        probe.SetParent(ring, false);
        probe.localPosition = new Vector3(1, 0, 0);
        Vector3 at = probe.position;
        g.Frames(0.5f);
        Assert.True(probe.position == at);
        ring.GetComponent<SpriteRenderer>().enabled = true;
        g.Frames(0.5f);
        Assert.False(probe.position == at);
        var dice = blue.Find("BlueDice").gameObject;
        dice.SetActive(false);
        Assert.False(blue.GetComponent<PlayerInt>().turnCountDown);
        dice.SetActive(true);
        Assert.True(blue.GetComponent<PlayerInt>().turnCountDown);
        Object.FindObjectsOfType<ScoreHelper>()[0].Score = 7;
        g.Frames(0.05f);
        Assert.Equal(7, typeof(Player).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PhotonNetwork.LocalPlayer));
    }

    [Fact]
    public void MoveGoti_OpensOnlyOnASixAndOwnGotiBlocksAPlainPoint()
    {
        var g = Board();
        var b0 = Goti("Blue", 0, 0);
        Vector3 based = b0.transform.position;
        Move(g, b0, 5);
        Assert.False(b0._active);
        Assert.True(b0.transform.position == based);
        Move(g, b0, 6);
        Assert.Equal(1, b0._currLocation);
        Assert.Contains(b0.transform, Node(1).gotiesOn);
        Move(g, Goti("Blue", 1, 10), 2);
        var b2 = Goti("Blue", 2, 4);
        Move(g, b2, 4, Find("Point8"));
        Move(g, b2, 4);
        Assert.Equal(8, b2._currLocation);
        Assert.True(b2.transform.position == Find("Point8").position);
        Assert.True(Node(8).dice_trans == b2.transform); // the point that it stays on still holds it
    }

    [Fact]
    public void MoveGoti_WrapsPast51AndEntersButNeverOvershootsTheHomePath()
    {
        var g = Board();
        var y = Goti("Yellow", 0, 49);
        Move(g, y, 5);
        Assert.Equal(2, y._currLocation);
        Assert.True(y.transform.position == Find("Point2").position);
        Assert.Equal(2, Node(2).tag_dice);
        var b = Goti("Blue", 0, 44);
        Move(g, b, 4);
        var path1 = Find("BlueHome1");
        Move(g, b, 5, path1); // 48 + 5: three to the zone's end at 51, two into the home path
        Assert.True(b._homePathZone);
        Assert.Equal(1, b._currLocation);
        var b1 = Goti("Blue", 1, 3);
        b1._homePathZone = true;
        Move(g, b1, 1, Find("BlueHome4")); // another goti moves on the home path in between
        Move(g, b, 5); // past home: it stays
        Assert.Equal(1, b._currLocation);
        Assert.True(b.transform.position == path1.position);
    }

    [Fact]
    public void CheckGotiCut_CutsOnAPlainPointAndStacksOnASafeOne()
    {
        var g = Board();
        var y = Goti("Yellow", 0, 28);
        Move(g, y, 2);
        var b = Goti("Blue", 0, 26);
        Move(g, b, 4);
        Assert.Equal(1, Node(30).tag_dice);
        Assert.True(Node(30).dice_trans == b.transform);
        g.Frames(1);
        Assert.True(Find("BluePlayer(Clone)").Find("BlueDice").gameObject.activeSelf); // the cutter plays again
        // The cut goti's owner gets event 4 from the cutter's screen, and its goti goes home.
        Networkmanager.nm.OnEvent(new EventData { Code = 4, CustomData = new object[] { 0, 2 } });
        g.Until(() => !GameManager.gm.initTheGoti, 5);
        Assert.False(y._active);
        Assert.True(y.transform.position == y._initPos);
        var y1 = Goti("Yellow", 1, 33);
        Move(g, y1, 2);
        Move(g, Goti("Blue", 1, 31), 4);
        Assert.Equal(2, Node(35).gotiesOn.Count);
        Assert.Equal(35, y1._currLocation);
    }

    [Fact]
    public void AutoRoll_ASixWithOneGotiOutMovesIt()
    {
        var g = Board();
        var blue = Find("BluePlayer(Clone)").GetComponent<PlayerInt>();
        Find("YellowPlayer(Clone)").Find("YellowDice").gameObject.SetActive(false);
        var b = Goti("Blue", 0, 10);
        Field("no_6_occur").SetValue(blue, 6); // the roll is a 6
        Networkmanager.nm.gameStarted = true;
        g.Frames(31); // the countdown runs out and the game rolls for the player
        g.Until(() => !GameManager.gm.move, 5);
        Assert.Equal(16, b._currLocation);
        g.Frames(1.5f);
        Assert.True(blue.turnCountDown); // the 6 keeps the turn, and its countdown runs again
    }

    static FieldInfo Field(string name) => typeof(PlayerInt).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

    [Fact]
    public void ManualRoll_AfterAnAutoMoveWaitsForAClick_ASixCountsAgainAfterTheTurnPassed()
    {
        var g = Board();
        var blue = Find("BluePlayer(Clone)").GetComponent<PlayerInt>();
        Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().enabled = false;
        var b = Goti("Blue", 0, 10);
        Field("dice_6_index").SetValue(blue, 2); // after two sixes in a row the roll is not a 6
        Networkmanager.nm.gameStarted = true;
        g.Frames(31); // the countdown runs out, and the roll moves the one goti out
        g.Until(() => !GameManager.gm.move, 5);
        Field("dice_6_index").SetValue(blue, 2);
        Field("d_output").SetValue(blue, 3);
        blue.TurnOver(); // a 3 after two sixes passes the turn
        g.Frames(1);
        Networkmanager.nm.OnEvent(new EventData { Code = 1, CustomData = (byte)1 }); // blue's turn again
        var b1 = Goti("Blue", 1, 30);
        int at = b._currLocation;
        Field("no_6_occur").SetValue(blue, 6);
        g.Run("click BlueDice");
        g.Frames(2);
        Assert.Contains("dice6", g.Show("BlueDice"));
        Assert.Equal(at, b._currLocation); // the player picks the goti
        Assert.Equal(30, b1._currLocation);
    }

    [Fact]
    public void CreateButton_RefusesMissingChoicesBadStakesAndTooFewCoins()
    {
        var g = Start();
        g.Login(servers.NewUser());
        g.Run("press Create");
        g.Run("press CreateRoom");
        Assert.Contains("Select MP and Coins and Goti", g.Show("InfoText"));
        foreach (string b in new[] { "MP2", "Coins1", "Goti1", "Coins1", "CreateRoom" }) g.Run("press " + b);
        Assert.Contains("Select MP and Coins and Goti", g.Show("InfoText"));
        g.Run("press CustomCoins");
        g.Run("type CustomCoinsField -100");
        g.Run("press OK");
        Assert.Contains("CustomCoinsField", g.Show("CustomCoinsPanel"));
        g.Run("type CustomCoinsField 600");
        g.Run("press OK");
        Assert.Contains("\"600\"", g.Show("CustomCoins"));
        g.Run("press CreateRoom");
        Assert.Contains("Not enough coins..!!", g.Show("InfoText"));
        Assert.False(PhotonNetwork.InRoom);
    }

    static void CreateRoom(Client c, string user)
    {
        c.Login(user);
        foreach (string b in new[] { "Create", "MP2", "Coins1", "Goti1", "CreateRoom" }) c.Run("press " + b);
        c.UntilShows("WaitingPanel", "Waiting");
    }

    [Fact]
    public void RoomList_OneRowPerOtherUsersRoom_RemovedWhenTheRoomGoes_AndATakenNameFailsUnposted()
    {
        string me = servers.NewUser(), other = servers.NewUser();
        using var mine = new Client(servers);
        using var theirs = new Client(servers);
        CreateRoom(mine, me); // my own room, from another client of the same account
        var g = Start();
        g.Login(me);
        g.Run("press Challenges");
        CreateRoom(theirs, other);
        g.UntilShows("ListHolder", "ChallengeItem(Clone)/Name \"" + other + "\"");
        PhotonNetwork.JoinLobby(); // the list comes again, with their room in it
        System.Threading.Thread.Sleep(1000);
        g.Frames(0.1f);
        Assert.Single(g.Show("ListHolder").Split('\n'), l => l.Contains("ChallengeItem(Clone)/Name"));
        theirs.Kill();
        g.Until(() => !g.Show("ListHolder").Contains("ChallengeItem"));
        int posted = int.Parse(servers.Post("challengesapi.php", ("csb", me)));
        foreach (string b in new[] { "Create", "MP2", "Coins1", "Goti1", "CreateRoom" }) g.Run("press " + b); // my room's name
        g.UntilShows("InfoText", "FAILED");
        Assert.Equal(posted + 1, int.Parse(servers.Post("challengesapi.php", ("csb", me)))); // no challenge in between
    }

    [Fact]
    public void Login_EmptyFieldSendsNothing_WrongPasswordAndOldVersionGiveTheLoginBack()
    {
        var g = Start();
        g.Run("type Username " + servers.NewUser());
        g.Run("press LoginButton");
        Assert.DoesNotContain("CONNECTING", g.Show("InfoText"));
        Assert.Contains("LoginButton", g.Show("LoginPanel"));
        g.Run("type Password wrong");
        g.Run("press LoginButton");
        g.UntilShows("InfoText", "Wrong username or password");
        Assert.Contains("LoginButton", g.Show("LoginPanel"));
        typeof(LoginManager).GetField("gameVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(LoginManager.lm, "0.9");
        var stdout = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            g.Run("type Password pw");
            g.Run("press LoginButton");
            g.UntilShows("InfoText", "Update your game..!");
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("OpenURL https://play.google.com/", printed.ToString());
        Assert.Contains("LoginButton", g.Show("LoginPanel"));
    }

    [Fact]
    public void ChangePassword_SpacesAreNotSent_AFailureIsShown()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        g.Run("press ChangePassword");
        g.Run("type NewPassword    ");
        g.Run("press Set");
        Assert.DoesNotContain("Processing", g.Show("InfoText"));
        LoginUIManager.loginUI.username = "nobody"; // an account that the web API doesn't know
        g.Run("type NewPassword secret");
        g.Run("press Set");
        g.UntilShows("InfoText", "Error occured..!!");
        Assert.Contains("Set \"SET\" [button]", g.Show("ChangePasswordPanel"));
        Assert.StartsWith("Found", servers.Post("user_login.php", ("username", user), ("password", "pw"), ("version", "1.0")));
    }
}
