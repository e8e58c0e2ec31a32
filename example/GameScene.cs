// The host: builds the game scene (the board, the managers, the panels) and the two player prefabs in code.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public static partial class Scenes
{
    // Blue's four base places (bottom left); yellow's are the same turned by 180 degrees (top right).
    static readonly Vector3[] BluePlaces = { V(-5.5f, -5.5f), V(-3.5f, -5.5f), V(-5.5f, -3.5f), V(-3.5f, -3.5f) };
    /// <summary>
    /// Two points on each arm: 1 and 9, each shifted by 13 per arm. So 1, 14, 27 and 40 are the
    /// Home nodes the handler gets below, and 9, 22, 35 and 48 are the HomeZone nodes.
    /// </summary>
    static readonly int[] SafePoints = { 1, 9, 14, 22, 27, 35, 40, 48 };

    // Track point i on the 15x15 cross, one unit a cell, centred at the origin: points 0..12 go up blue's arm
    // from the bottom edge and out along the left arm; each further 13 are the same turned by 90 degrees
    // clockwise, so point i + 26 sits at minus point i.
    public static Vector3 Track(int i)
    {
        // r is the point's place on its own arm. i / 13 counts the quarter turns still to apply,
        // from 0 to 3 for the 52 points.
        int r = i % 13;
        // r 0..5 is the column x = -1, y from -7 up to -2. r 6..11 is the row y = -1, x from -2
        // out to -7. r 12 is (-7, 0). For example, i = 7 gives r = 7 and (-3, -1).
        float x = r < 6 ? -1 : r < 12 ? -(r - 4) : -7;
        float y = r < 6 ? -7 + r : r < 12 ? -1 : 0;
        for (int q = 0; q < i / 13; q++)
        {
            // (x, y) becomes (y, -x), a clockwise quarter turn. i = 20 has r = 7, so (-3, -1)
            // turns once to (-1, 3).
            float t = x;
            x = y;
            y = -t;
        }
        return V(x, y);
    }

    /// <summary>
    /// The board's points and nodes are built first, because GameManager and Playerhandler take
    /// those arrays as their fields.
    /// </summary>
    static void Game()
    {
        MainCamera();

        // The board: its sprite is as wide as the board; the track, the home columns and the overlap places are its children.
        var board = Obj("Board", null);
        var boardSprite = board.AddComponent<SpriteRenderer>();
        boardSprite.sprite = new Sprite("board");
        // Fifteen units wide and high, matching the track's cells, which run from -7 to 7 on both
        // axes.
        boardSprite.size = new Vector2(15, 15);
        Set(board.AddComponent<BoardInit>(), ("_offset", 0.55f));
        var points = new Transform[52];
        var nodes = new Node[52];
        // 52 points in all: four arms of 13.
        for (int i = 0; i < 52; i++)
        {
            Vector3 p = Track(i);
            points[i] = Obj("Point" + i, board.transform, p.x, p.y).transform;
            nodes[i] = points[i].gameObject.AddComponent<Node>();
            nodes[i].safe = Array.IndexOf(SafePoints, i) >= 0;
            // Each point gets one array per number k of gotis, from 2 to 8. Only safe points get
            // places; the others get empty arrays.
            for (int k = 2; k <= 8; k++)
            {
                var places = new Transform[nodes[i].safe ? k : 0];
                for (int j = 0; j < places.Length; j++)
                {
                    // The k places lie evenly on a circle of radius 0.3 around the point, starting
                    // at 45 degrees. For k = 2 that is 45 and 225 degrees, two diagonal opposites.
                    // For k = 4 it is the four diagonal corners.
                    double a = 2 * Math.PI * j / k + Math.PI / 4;
                    places[j] = Obj("Overlap" + i + "_" + k + "_" + j, board.transform,
                        p.x + 0.3f * (float)Math.Cos(a), p.y + 0.3f * (float)Math.Sin(a)).transform;
                    places[j].localScale = V(0.15f, 0.15f, 1);
                }
                // The field name carries k, so for k = 3 it is overlap3_goitesTrans.
                Set(nodes[i], ("overlap" + k + "_goitesTrans", places));
            }
        }
        // The home columns: five cells, then the home in the centre.
        var blueHome = new Transform[6];
        var yellowHome = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            // Blue's cells run up the middle column from y = -6 to -2, then the last at -1.
            // Yellow's are mirrored: 6 to 2, then 1.
            float y = i < 5 ? -6 + i : -1;
            blueHome[i] = Obj("BlueHome" + i, board.transform, 0, y).transform;
            yellowHome[i] = Obj("YellowHome" + i, board.transform, 0, -y).transform;
        }

        var gmObject = Obj("GameManager", null);
        gmObject.AddComponent<AudioSource>();
        Set(gmObject.AddComponent<GameManager>(), ("points", points), ("blueHomePoints", blueHome), ("yellowHomePoints", yellowHome),
            ("goit_cutSound", new AudioClip("cut")), ("goti_openSound", new AudioClip("open")),
            ("goti_homeSound", new AudioClip("home")), ("goti_moveSound", new AudioClip("move")));

        // The panels of GameUIManager.
        var ui = Obj("GameUIManager", null).AddComponent<GameUIManager>();
        var canvas = Ui("Canvas", null).transform;
        var exit = Button("Exit", canvas, "EXIT", ui.DisconnectButton);
        var msgButton = Button("Msg", canvas, "MSG", ui.OpenCloseChatPanel);
        var chat = Ui("ChatPanel", canvas, false);
        var msgField = Input("MsgField", chat.transform);
        Button("Send", chat.transform, "SEND", ui.SendMsg);
        var msgPanel = Panel("MsgPanel", canvas, "");
        var confirm = Panel("ConfirmQuitPanel", canvas, "Leave the game?");
        // Yes passes 1 and No passes 0 to the same QuitConfirm handler.
        Button("Yes", confirm.transform, "YES", () => ui.QuitConfirm(1));
        Button("No", confirm.transform, "NO", () => ui.QuitConfirm(0));
        var wonAnim = Panel("WonAnimPanel", canvas, "YOU WON..!");
        var won = Panel("WonPanel", canvas, "");
        Button("Done", won.transform, "DONE", ui.DoneButton);
        var loss = Panel("LossPanel", canvas, "YOU LOST..!");
        Button("Menu", loss.transform, "MENU", ui.LossMenuButton);
        var netError = Panel("NetworkErrorPanel", canvas, "No network..!");
        // The lambda reads Networkmanager.nm when the button is pressed, not when the scene is
        // built.
        Button("Reconnect", netError.transform, "RECONNECT", () => Networkmanager.nm.Reconnect());
        Set(ui, ("exitButton", exit), ("msgButton", msgButton), ("wonAnimPanel", wonAnim), ("wonPanel", won), ("lossPanel", loss),
            ("chatPanel", chat), ("msgPanel", msgPanel), ("confirmQuitPanel", confirm), ("networkErrorIssuePanel", netError),
            ("otherSideIssue", Panel("OtherSideIssue", canvas, "Other side has a network issue..!")),
            ("otherSideleft", Panel("OtherSideLeft", canvas, "Other side left..!")),
            ("otherSideexhaust", Panel("OtherSideExhaust", canvas, "Other side is out of auto moves..!")),
            ("mySideexhaust", Panel("MySideExhaust", canvas, "You are out of auto moves..!")),
            ("woncoinsText", won.transform.GetChild(0).GetComponent<TextMeshProUGUI>()), ("msg", msgField));

        // The places of the turned view (the joiner's): the remote blue's gotis top right, the own yellow's bottom left.
        var handler = Obj("PlayerHandler", null).AddComponent<Playerhandler>();
        // blueGotiPoints and yellowGotiPos swap sides, as the existing comment says. Clone gives
        // the handler its own array, so changes there leave the shared BluePlaces unchanged.
        Set(handler, ("board", board.transform), ("blueGotiPoints", Turned(BluePlaces)), ("yellowGotiPos", BluePlaces.Clone()),
            ("blue_networkDicePos", V(0, 10)), ("blue_youTextPos", V(4.5f, 8.2f)),
            ("yellow_netWorkDicePos", V(0, -10)), ("yellow_youTextPos", V(-4.5f, -8.2f)),
            ("blueHome", nodes[1]), ("blueHomeZone", nodes[48]), ("redHome", nodes[14]), ("redHomeZone", nodes[9]),
            ("yellowHome", nodes[27]), ("yellowHomeZone", nodes[22]), ("greenHome", nodes[40]), ("greenHomeZone", nodes[35]));
        Obj("ScoreHelper", null).AddComponent<ScoreHelper>();
        Obj("RoomHandler", null).AddComponent<RoomHandler>();
    }

    // An inactive panel with a text as its first child.
    static GameObject Panel(string name, Transform parent, string text)
    {
        // The text's name drops "Panel": WonAnimPanel gives WonAnimText. A name without it, such
        // as OtherSideIssue, gives OtherSideIssueText.
        var panel = Ui(name, parent, false);
        Text(name.Replace("Panel", "") + "Text", panel.transform, text);
        return panel;
    }

    static Vector3[] Turned(Vector3[] places)
    {
        var turned = new Vector3[places.Length];
        // Negating both coordinates turns a place 180 degrees about the board's centre: (-5.5,
        // -5.5) becomes (5.5, 5.5).
        for (int i = 0; i < places.Length; i++) turned[i] = V(-places[i].x, -places[i].y);
        return turned;
    }

    // Players/BluePlayer or Players/YellowPlayer: children 0..3 the gotis, then the local dice, the network dice and the YOU text.
    static GameObject Player(bool blue)
    {
        string colour = blue ? "Blue" : "Yellow";
        var root = Obj(colour + "Player", null);
        root.AddComponent<PhotonView>();
        root.AddComponent<AudioSource>();
        var player = root.AddComponent<PlayerInt>();
        // PlayerInt is built disabled. Nothing here turns it on.
        player.enabled = false;
        var setup = root.AddComponent<PlayerSetup>();

        // The gotis are created in place order, so goti i sits at places[i] and _indexID matches
        // that slot.
        var places = blue ? BluePlaces : Turned(BluePlaces);
        var gotis = new Goti[4];
        var gotiTransforms = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            var go = Obj(colour + "Goti" + (i + 1), root.transform, places[i].x, places[i].y);
            go.tag = "GOTI";
            go.transform.localScale = V(0.25f, 0.25f, 1);
            go.AddComponent<CircleCollider2D>().radius = 1.8f; // 0.45 units at the goti's scale
            var goti = gotis[i] = go.AddComponent<Goti>();
            goti._indexID = i;
            // Yellow's locations are blue's plus 26, wrapped at 52. 1 becomes 27, 46 + 26 = 72
            // becomes 20, and 51 + 26 = 77 becomes 25. Yellow runs exactly half a lap behind blue.
            goti._startLocation = blue ? 1 : 27;
            goti._homezoneLoc = blue ? 46 : 20;
            goti._homezoneEndLoc = blue ? 51 : 25;
            Renderer("Body", go.transform, colour.ToLower() + "_goti");
            var ring = Renderer("Ring", go.transform, "ring");
            // The ring starts hidden. The GotiHighlighter on it gets a rotSpeed of 90.
            ring.enabled = false;
            Set(ring.gameObject.AddComponent<GotiHighlighter>(), ("rotSpeed", 90f));
            gotiTransforms[i] = go.transform;
        }

        // The local dice sits at y = -11 under the player root for both colours. Only the network
        // dice changes side with the colour.
        var dice = Dice(colour + "Dice", root.transform, -11);
        dice.tag = "DICE";
        dice.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        Set(dice.AddComponent<DiceEnableTimer>(), ("pt", player));
        // Only blue's local dice starts active.
        dice.SetActive(blue);
        var networkDice = Dice("NetworkDice", root.transform, blue ? -10 : 10);
        networkDice.SetActive(false);
        var youCanvas = Ui("MyTextCnavas", root.transform);
        youCanvas.transform.localPosition = V(blue ? -4.5f : 4.5f, blue ? -8.2f : 8.2f);
        var you = Text("YouText", youCanvas.transform, "YOU");

        // The child indices rely on the order in which Dice builds its children. Reordering Dice
        // would break them: child 2 is the timer text, child 3 / 1 the Auto Move text, child 1 the
        // timer image. player_tag is 1 for blue and 2 for yellow.
        Set(player, ("h", 0), ("dice_pos", V(0.5f, 0.12f, 10)), ("player_tag", blue ? 1 : 2), ("dice_no", DiceSprites()),
            ("dice_sprite", dice.transform.GetChild(0).GetComponent<SpriteRenderer>()), ("dice", dice),
            ("timerText", dice.transform.GetChild(2).GetComponent<TextMeshProUGUI>()),
            ("autoMoveCountText", dice.transform.GetChild(3).GetChild(1).GetComponent<TextMeshProUGUI>()),
            ("timerImage", dice.transform.GetChild(1).GetComponent<Image>()), ("goties", gotis),
            ("diceRollSound", new AudioClip("dice_roll")));
        // The network dice's child 3 / 0 is its NameText, where the other side's name goes.
        Set(setup, ("pv", root.GetComponent<PhotonView>()), ("t", gotiTransforms), ("youText", you.gameObject),
            ("networkDice", networkDice), ("localDice", dice),
            ("networknameText", networkDice.transform.GetChild(3).GetChild(0).GetComponent<TextMeshProUGUI>()));
        return root;
    }

    // A dice: 0 its sprite, 1 the timer image, 2 the timer text, 3 "DiceCanvas" with 0 a name text and 1 the "Auto Move" text.
    static GameObject Dice(string name, Transform parent, float y)
    {
        // The calls below must stay in this order. Player looks up the children by index, and the
        // comment above lists which index holds which child.
        var dice = Obj(name, parent, 0, y);
        Renderer("DiceSprite", dice.transform, "dice6");
        var timer = Ui("Timer", dice.transform).AddComponent<Image>();
        timer.sprite = new Sprite("timer");
        Text("TimerText", dice.transform, "");
        var diceCanvas = Ui("DiceCanvas", dice.transform);
        diceCanvas.AddComponent<DiceCanvas>();
        Text("NameText", diceCanvas.transform, "");
        Text("AutoMoveText", diceCanvas.transform, "Auto Move: 5");
        return dice;
    }
}
