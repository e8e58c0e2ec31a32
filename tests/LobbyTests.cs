// Jobs 1-9 of the game (log in up to create a challenge), each through the login scene as the host builds it, in
// this process.
using System.IO;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the shared "game" collection, with GameTests and RulesTests, never run in parallel, so
/// they can share PhotonNetwork's static state.
/// </summary>
[Collection("game")]
public class LobbyTests : GameTest
{
    /// <summary>
    /// GameTest keeps the servers; its Start makes this process's Game and its Dispose ends it
    /// after each test.
    /// </summary>
    public LobbyTests(Servers servers) : base(servers) { }

    [Fact]
    public void Job1_LoginConnectsAndSavesTheCredentials()
    {
        // Without prefs no credentials are saved, so the login panel waits for input.
        var g = Start();
        string user = servers.NewUser();
        g.Run("type Username " + user);
        g.Run("type Password pw");
        g.Run("press LoginButton");
        // These are read before any frame is stepped. The press alone shows CONNECTING and hides
        // the button, while UsernameText fills in only after the frames that Until steps.
        Assert.Contains("CONNECTING", g.Show("InfoText"));
        Assert.Contains("not shown", g.Show("LoginButton"));
        g.UntilShows("UsernameText", user);
        // Saved credentials are lines of key, type and value in the file that g.Prefs names.
        Assert.Contains("username string " + user, File.ReadAllText(g.Prefs));
    }

    [Fact]
    public void Job2_SavedCredentialsLogInAtStart()
    {
        string user = servers.NewUser();
        // The prefs text seeds saved credentials, so login starts with no press.
        var g = Start("username string " + user + "\npassword string pw\n");
        Assert.Contains("not shown", g.Show("LoginButton"));
        g.UntilShows("UsernameText", user);
    }

    [Fact]
    public void Job3_LogoutClearsTheCredentialsAndDisconnects()
    {
        var g = Start();
        g.Login(servers.NewUser());
        g.Run("press Logout");
        g.UntilShows("", "LoginButton");
        // Logout removes the saved password and leaves Photon disconnected.
        Assert.DoesNotContain("password", File.ReadAllText(g.Prefs));
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void Job4_LobbyShowsRegionNameAndCoins()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        Assert.Contains("\"local\"", g.Show("RegionText"));
        Assert.Contains("\"" + user + "\"", g.Show("UsernameText"));
        // A new user starts with 500 coins.
        Assert.Contains("\"500\"", g.Show("CoinsText"));
        Assert.Equal(user, PhotonNetwork.NickName);
    }

    [Fact]
    public void Job5_InfoLoadsTheCoinsOfTheWebApi()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        // The coins change on the web API behind the game's back, so CoinsText changes only when
        // Info reloads them; LOADING shows until the answer arrives.
        servers.Post("newaddcoins.php", ("username", user), ("coins", "750"));
        g.Run("press Info");
        Assert.Contains("LOADING..!!", g.Show("CoinsText"));
        g.UntilShows("CoinsText", "\"750\"");
    }

    [Fact]
    public void Job6_ChangePasswordSetsAndSavesIt()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        g.Run("press ChangePassword");
        g.Run("type NewPassword secret");
        g.Run("press Set");
        Assert.Contains("Processing..!!", g.Show("InfoText"));
        g.UntilShows("InfoText", "New Password Set..!");
        Assert.Contains("password string secret", File.ReadAllText(g.Prefs));
        Assert.StartsWith("Found", servers.Post("user_login.php", ("username", user), ("password", "secret"), ("version", "1.0")));
    }

    [Fact]
    public void Job7_HistoryShowsOneRowPerRecord()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        g.Run("press History");
        g.UntilShows("CHInfo", "NO DATA FOUND..!");
        g.Run("press History");
        // Raising 500 to 620 makes one history record, shown as WON 120.
        servers.Post("newaddcoins.php", ("username", user), ("coins", "620"));
        g.Run("press History");
        g.UntilShows("CHList", "CHItem(Clone)/Type \"WON\"");
        Assert.Contains("CHItem(Clone)/Amount \"120\"", g.Show("CHList"));
    }

    [Fact]
    public void Job8_MuteAndUnmute()
    {
        var g = Start();
        g.Login(servers.NewUser());
        g.Run("press Mute");
        // Each press flips AudioListener.volume between 0 and 1, and the sprite names what the
        // next press does.
        Assert.Equal(0, AudioListener.volume);
        Assert.Contains("sprite unmute", g.Show("Mute"));
        g.Run("press Mute");
        Assert.Equal(1, AudioListener.volume);
        Assert.Contains("sprite mute", g.Show("Mute"));
    }

    [Fact]
    public void Job9_CreateChallengeMakesTheRoomAndPostsIt()
    {
        var g = Start();
        string user = servers.NewUser();
        g.Login(user);
        g.Run("press Create");
        g.Run("press CustomCoins");
        // Cancel hides the custom field, so the stake comes from the Coins2 button.
        g.Run("press Cancel");
        Assert.Contains("not shown", g.Show("CustomCoinsField"));
        foreach (string b in new[] { "MP2", "Coins2", "Goti1", "CreateRoom" }) g.Run("press " + b);
        Assert.Contains("Creating Room..!", g.Show("InfoText"));
        // This waits both for the challenge id from the web API and for Photon's room.
        g.Until(() => Networkmanager.nm.enteredRoomIndex > 0 && PhotonNetwork.InRoom);
        Assert.Equal(user + "_1_200", PhotonNetwork.CurrentRoom.Name);
        Assert.Contains("Waiting for the other player", g.Show("WaitingPanel"));
    }
}
