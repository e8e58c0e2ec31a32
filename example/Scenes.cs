// The host: builds the login scene in code, as the engine would load it from a scene file, and the helpers that make objects.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Registers scene 0 "login", scene 1 "gamescene" and the two Resources prefabs of the players.
    public static void Register()
    {
        // Login and Game are passed in as methods and are not run here. Player(true) and
        // Player(false) are run now, so each player prefab is built once, at registration, before
        // any scene is loaded.
        Host.AddScene("login", Login);
        Host.AddScene("gamescene", Game);
        Host.AddPrefab("Players/BluePlayer", Player(true));
        Host.AddPrefab("Players/YellowPlayer", Player(false));
    }

    /// <summary>
    /// Builds the login scene's objects first and wires them afterwards. Buttons get their
    /// listeners as they are made. The managers' and Networkmanager's serialized fields are filled
    /// by Set at the end, once every object they refer to exists.
    /// </summary>
    static void Login()
    {
        MainCamera();
        var loginManager = Obj("LoginManager", null).AddComponent<LoginManager>();
        // Both managers are created before any Button call. A method group such as
        // loginManager.LoginButton or ui.Mute makes its delegate from the instance as it is at
        // that moment, and no delegate can be made from a null instance.
        var ui = Obj("LoginUIManager", null).AddComponent<LoginUIManager>();
        // Canvas is a root object, so Show and Find name its UI by paths such as
        // Canvas/Lobby/Info.
        var canvas = Ui("Canvas", null).transform;
        var infoText = Text("InfoText", canvas, "");

        var loginPanel = Ui("LoginPanel", canvas);
        Text("Title", loginPanel.transform, "LOGIN");
        var username = Input("Username", loginPanel.transform);
        var password = Input("Password", loginPanel.transform);
        Button("LoginButton", loginPanel.transform, "LOGIN", loginManager.LoginButton);

        // Made inactive, like every panel below that is given false. Find never returns an object
        // under it, and Show skips it and all its children until something activates it.
        var lobby = Ui("Lobby", canvas, false).transform;
        var regionText = Text("RegionText", lobby, "");
        var usernameText = Text("UsernameText", lobby, "");
        var coinsText = Text("CoinsText", lobby, "");
        Button("Info", lobby, "INFO", ui.OpenUserInfoPanel);
        var mute = Button("Mute", lobby, null, ui.Mute);
        // This Sprite is both the image's first sprite and ui's muteSprite field (set below), so
        // both refer to the same object.
        var muteSprite = new Sprite("mute");
        var muteImage = mute.gameObject.AddComponent<Image>();
        muteImage.sprite = muteSprite;
        Button("ChangePassword", lobby, "CHANGE PASSWORD", ui.OpenNewPassowrd);
        Button("History", lobby, "HISTORY", ui.OpenCH);
        Button("Logout", lobby, "LOGOUT", ui.LogOut);
        Button("Challenges", lobby, "CHALLENGES", ui.ChallengeOptionButton);

        var startOptions = Ui("StartOptions", lobby, false).transform;
        // These are lambdas because the handler takes an argument: 0 for Create and 1 for Join.
        Button("Create", startOptions, "CREATE CHALLENGE", () => ui.CreateJoinChallengeButton(0));
        Button("Join", startOptions, "JOIN CHALLENGE", () => ui.CreateJoinChallengeButton(1));

        var createPanel = Ui("CreatePanel", lobby, false).transform;
        var mp2 = Button("MP2", createPanel, "2 PLAYERS", () => ui.SetMP(2));
        // These are GameObject arrays, not Button arrays, because Set assigns them by reflection
        // as they are. Their type has to fit the coin_Buttons and gotiChallengeButttons fields.
        var coinButtons = new GameObject[4];
        var gotiButtons = new GameObject[4];
        for (int i = 1; i <= 4; i++)
        {
            // Each pass makes a fresh copy of i. If the lambda captured i itself, every button
            // would see its value after the loop, 5: Coins1 to Coins4 would all call SetC(5)
            // instead of SetC(1) to SetC(4). The labels run from 100 to 400.
            int v = i;
            coinButtons[i - 1] = Button("Coins" + i, createPanel, (i * 100).ToString(), () => ui.SetC(v)).gameObject;
        }
        // Its label text is handed to ui as customCoinsButtonText. The same handler is also bound
        // to the OK button of CustomCoinsPanel.
        var customCoins = Button("CustomCoins", createPanel, "+", ui.SetCustomCoinPanelButton);
        for (int i = 1; i <= 4; i++)
        {
            int v = i;
            // The same per-pass copy as above; the labels read 1 GOTI to 4 GOTI.
            gotiButtons[i - 1] = Button("Goti" + i, createPanel, i + " GOTI", () => ui.SetGotiC(v)).gameObject;
        }
        Button("CreateRoom", createPanel, "CREATE", ui.CreateButton);
        Button("Back", createPanel, "BACK", ui.BackToStartOptions);

        var joinPanel = Ui("JoinPanel", lobby, false).transform;
        // Passed to Networkmanager as its listHolder, together with the ChallengeItem row below as
        // challengItemPrefab.
        var listHolder = Ui("ListHolder", joinPanel);
        listHolder.AddComponent<ListHolder>();
        Button("Back", joinPanel, "BACK", ui.BackToStartOptions);

        var infoPanel = Ui("PlayerInfoPanel", lobby, false);
        Text("Title", infoPanel.transform, "PLAYER INFO");

        // Children 1 and 2 are its two buttons (LoginUIManager turns them off while a request runs).
        var passwordPanel = Ui("ChangePasswordPanel", lobby, false);
        // Made first, so it is child 0 and Set and Close are children 1 and 2, as the comment
        // above states. A child added before it would shift them.
        var newPassword = Input("NewPassword", passwordPanel.transform);
        Button("Set", passwordPanel.transform, "SET", ui.SetNewPassword);
        // Close is bound to OpenNewPassowrd, the same method as the lobby's ChangePassword button.
        Button("Close", passwordPanel.transform, "CLOSE", ui.OpenNewPassowrd);

        // The info text's parent is the loading panel that SetTheCH hides.
        var historyPanel = Ui("CoinHistoryPanel", lobby, false).transform;
        var loading = Ui("Loading", historyPanel).transform;
        var chInfo = Text("CHInfo", loading, "loading..!!");
        // Starts hidden while Loading, which holds CHInfo, is shown. CHListHolder inside it is
        // passed to ui as ch_listHolder.
        var chList = Ui("CHList", historyPanel, false);
        var chListHolder = Ui("CHListHolder", chList.transform);

        var customPanel = Ui("CustomCoinsPanel", lobby, false).transform;
        Text("Title", customPanel, "COINS");
        var customField = Input("CustomCoinsField", customPanel);
        Button("OK", customPanel, "OK", ui.SetCustomCoinPanelButton);
        Button("Cancel", customPanel, "CANCEL", ui.CancelCoinsPanel);

        var waitingPanel = Ui("WaitingPanel", canvas, false);
        Text("WaitingText", waitingPanel.transform, "Waiting for the other player..!");

        // A row of the coin history (CoinsHistoryListElement and its three texts).
        var chRow = Ui("CHItem", null);
        // The three texts are assigned straight to the component, while the challenge row's fields
        // below go through Set by name.
        var che = chRow.AddComponent<CoinsHistoryListElement>();
        che.typeText = Text("Type", chRow.transform, "");
        che.amountText = Text("Amount", chRow.transform, "");
        che.dateText = Text("Date", chRow.transform, "");
        // Kept as a root object and handed to Host.MakeAsset; ui gets it as ch_list_element.
        Host.MakeAsset(chRow);

        // A row of the challenge list: ListElement, its four texts and a JoinButton that calls that row's Join.
        var item = Ui("ChallengeItem", null);
        var element = item.AddComponent<ListElement>();
        var nameText = Text("Name", item.transform, "");
        var mpText = Text("MP", item.transform, "");
        var gotiText = Text("Goti", item.transform, "");
        var itemCoins = Text("Coins", item.transform, "");
        // A method of the row's own ListElement: Instantiate points the copy's listener at the copy's ListElement.
        var joinButton = Button("JoinButton", item.transform, "JOIN", element.Join);
        // A misspelled name makes Set throw MissingFieldException, so renaming one of these fields
        // in ListElement breaks the building of the scene.
        Set(element, ("roomNameText", nameText), ("mpText", mpText), ("nGotiText", gotiText), ("coinsText", itemCoins),
            ("joinButton", joinButton));
        Host.MakeAsset(item);

        // Inactive at start: LoginManager turns it on after a login. Networkmanager keeps it across scenes, so UserAPI
        // sits here too: the game scene's WinDelay still posts the coins through UserAPI.api.
        var nmObject = Obj("NetworkManager", null, 0, 0, false);
        var nm = nmObject.AddComponent<Networkmanager>();
        nmObject.AddComponent<UserAPI>();
        // These fields are set after AddComponent, on the still inactive object. dice_no gets six
        // sprites named dice1 to dice6.
        Set(nm, ("waitingPanel", waitingPanel), ("challengItemPrefab", item), ("listHolder", listHolder), ("dice_no", DiceSprites()));

        // Here nm is the NetworkManager object's Transform, not the Networkmanager component held
        // in the local variable nm.
        Set(loginManager, ("nm", nmObject.transform), ("usernameIF", username), ("passwordIF", password),
            ("loginPanel", loginPanel), ("gameVersion", "1.0"));
        // Every name must match its field exactly, spelling included, and each value must be of a
        // type the field accepts.
        Set(ui, ("regionText", regionText), ("infoText", infoText), ("currCoinsText", coinsText), ("usernameText", usernameText),
            ("ch_info_text", chInfo), ("muteButton", muteImage), ("unMuteSprite", new Sprite("unmute")), ("muteSprite", muteSprite),
            ("player_2_Button", mp2.gameObject), ("coin_Buttons", coinButtons), ("gotiChallengeButttons", gotiButtons),
            ("loginPanel", loginPanel), ("userLobby", lobby.gameObject), ("startOptions", startOptions.gameObject),
            ("changepasswordPanel", passwordPanel), ("playerInfoPanel", infoPanel), ("coinHistoryPanel", historyPanel.gameObject),
            ("ch_list", chList), ("ch_listHolder", chListHolder), ("ch_list_element", chRow),
            ("challengeCreatePanel", createPanel.gameObject), ("challengeJoinPanel", joinPanel.gameObject),
            ("customCoinsPanel", customPanel.gameObject), ("customCoinsText", customField), ("newPasswordText", newPassword),
            ("customCoinsButtonText", customCoins.GetComponent<TextMeshProUGUI>()));
    }

    // ---- helpers ----

    static void MainCamera()
    {
        var camera = Obj("Main Camera", null);
        // Tagged so that Camera.main finds it; Commands' click needs it to turn an object's
        // position into a screen point. It sits at z -10, in front of root objects that Obj places
        // at z 0.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
    }

    static Vector3 V(float x, float y, float z = 0)
    {
        return new Vector3(x, y, z);
    }

    // A plain object under parent (null: a root) at a local position.
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        // Because worldPositionStays is false, the local values are kept as they are. The local
        // position is then set after parenting, so x and y are relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = V(x, y);
        // Activation comes last, after parenting and placing.
        go.SetActive(active);
        return go;
    }

    // A UI object: its transform is a RectTransform.
    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        // No position is set here, so a UI object keeps its default local position.
        go.SetActive(active);
        return go;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    // A button whose label (if any) is a text on the button itself.
    static Button Button(string name, Transform parent, string label, Action onClick)
    {
        var go = Ui(name, parent);
        // The label lives on the button's own object. Show therefore prints the text and [button]
        // on one line, and GetComponent<TextMeshProUGUI> on the button finds it. A null label adds
        // no text, as for Mute.
        if (label != null) go.AddComponent<TextMeshProUGUI>().text = label;
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static TMP_InputField Input(string name, Transform parent)
    {
        var field = Ui(name, parent).AddComponent<TMP_InputField>();
        // Starts empty, which Show prints as [input] "".
        field.text = "";
        return field;
    }

    static SpriteRenderer Renderer(string name, Transform parent, string sprite, float x = 0, float y = 0)
    {
        var r = Obj(name, parent, x, y).AddComponent<SpriteRenderer>();
        r.sprite = new Sprite(sprite);
        return r;
    }

    static Sprite[] DiceSprites()
    {
        var sprites = new Sprite[6];
        // Index 0 holds dice1 and index 5 holds dice6.
        for (int i = 0; i < 6; i++) sprites[i] = new Sprite("dice" + (i + 1));
        return sprites;
    }

    // Sets serialized fields (public or private) by name, as a scene file would.
    static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // These flags find fields declared on the object's own type and public fields it
            // inherits, but not a private field declared in a base class.
            var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A wrong name stops building the scene with an exception instead of leaving the field
            // unset.
            if (f == null) throw new MissingFieldException(target.GetType().Name, field);
            // FieldInfo.SetValue throws ArgumentException when the value's type cannot be assigned
            // to the field.
            f.SetValue(target, value);
        }
    }
}
