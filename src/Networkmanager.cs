/*
 * Keeps one Photon connection alive across scenes and runs a two-player online dice board game: it
 * connects, joins the lobby, lists open challenge rooms, creates or joins a room and starts the
 * match once two players are in. Room names carry the match settings as
 * host_gotiChallenge_matchCoins, which the list and the joiner parse back out. During play the
 * Send methods raise numbered events and OnEvent decodes each code into board, dice and panel
 * changes, so codes and payload order must match on both ends. The flags gameStarted, won, loss
 * and other_exit are shared by the event handler and the leave path.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Networkmanager : MonoBehaviourPunCallbacks, IOnEventCallback
{
    /// <summary>
    /// Challenge entries now shown in the lobby list, matched to rooms by full room name so later
    /// updates can remove or skip them.
    /// </summary>
    List<ListElement> roomNames = new List<ListElement>();

    [SerializeField] GameObject waitingPanel, challengItemPrefab, listHolder;

    [HeaderAttribute("DICE")]
    [SerializeField]
    Sprite[] dice_no;

    /// <summary>
    /// Static handle set in Awake; other scripts reach this manager through it, and the last
    /// instance to wake replaces it.
    /// </summary>
    public static Networkmanager nm;

    Player[] players;

   PhotonView pv;

    int playersInRoom;

    /// <summary>
    /// 1 for the room creator and 2 for the joiner; set from the player count on joining and read
    /// by Playerhandler to choose blue or yellow.
    /// </summary>
    [HideInInspector] public int myIndex = 1;

    [HideInInspector] public bool gameStarted;

    [HideInInspector] public string myName;


    /// <summary>
    /// Value received through event 7 and passed on to the end-of-match panels.
    /// </summary>
    [HideInInspector] public int enteredRoomIndex;

    int playerTurn = 2;



    [HideInInspector] public string roomName;
    int maxPlayers = 2;
    /// <summary>
    /// Match settings: the creator sets them in CreateRoom, the joiner parses them from the room
    /// name in OnJoinedRoom.
    /// </summary>
    [HideInInspector] public int gotiChallenge = 1;
    [HideInInspector] public int matchCoins = 100;





    public bool reconn;

    public bool won;

    public bool loss;

    /// <summary>
    /// Set by event 8; true when value 1 arrived, and it chooses which panel OnPlayerLeftRoom
    /// shows.
    /// </summary>
    public bool other_exit;



    void Awake()
    {
        nm = this;
        // Persists across scene loads so the room, the flags and the event handler carry over from
        // the lobby into the game scene.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Reconnect();

        }
        PhotonNetwork.GameVersion = "1.0";
        PhotonNetwork.OfflineMode = false;
        // Keeps the connection alive for up to 120 seconds while the app is in the background, and
        // allows more resends before Photon gives up and disconnects.
        PhotonNetwork.KeepAliveInBackground = 120;
        PhotonNetwork.MaxResendsBeforeDisconnect = 10;
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
       
       

        for (int i = 0; i < roomList.Count; i++)
        {

            // Photon sends changes only: removed rooms come flagged, so just the entry with that
            // room name is destroyed, and a name not in the list is ignored.
            if (roomList[i].RemovedFromList == true)
            {
                int index = roomNames.FindIndex(x => x.RoomName() == roomList[i].Name);

                if (index != -1)
                {
                    Destroy(roomNames[index].gameObject);
                    roomNames.RemoveAt(index);
                }
            }
            else
            {
                // Skips rooms this player created, judged by the name part before the first
                // underscore, and rooms already listed, so repeated updates add no duplicates.
                if (myName.Equals(roomList[i].Name.ToString().Split('_')[0])) continue;
                if (roomNames.Exists(x => x.RoomName() == roomList[i].Name)) continue;

                GameObject listItem = Instantiate(challengItemPrefab);
                listItem.transform.SetParent(listHolder.transform, false);
                ListElement le = listItem.GetComponent<ListElement>();

                // Example: room host_1_100 gives host name host, challenge 1 and coins 100; the
                // player count shown is fixed at 2.
                string n = roomList[i].Name.ToString().Split('_')[0];
                string c = (roomList[i].Name.ToString().Split('_')[1]);
                string mc = (roomList[i].Name.ToString().Split('_')[2]);
                le.SetChallengeText(roomList[i].Name, n, "2", c, mc);
                roomNames.Add(le);
            }
            
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        // Any disconnect sends the app back to the first scene and destroys this persisted
        // manager, so its room state and flags do not carry over.
        SceneManager.LoadScene(0);      
        Debug.Log(cause);
        Destroy(gameObject);
    }

    public void Reconnect()
    {
        StartCoroutine(DelayInReConnect());
    }

    IEnumerator DelayInReConnect()
    {
        // Waits 10 seconds, leaves the room as inactive (true) so the slot is kept, then tries to
        // rejoin the same room by its stored name.
        yield return new WaitForSeconds(10f);
        PhotonNetwork.LeaveRoom(true);
        PhotonNetwork.JoinRoom(roomName);

        StopCoroutine(DelayInReConnect());
    }

    public void DisconnectPlayer(int cancel)
    {
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom(true);
        }


        PhotonNetwork.Disconnect();
       
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("CONN TO MASTER");
        // With scene sync on, the other client follows the master client's LoadLevel call in
        // StartGame.
        PhotonNetwork.AutomaticallySyncScene = true;

        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby() {

        LoginUIManager.loginUI.SetInfo("");
        // The nickname comes from the login screen; myName is later compared with room-name
        // prefixes and with the nicknames of newcomers.
        PhotonNetwork.NickName = LoginUIManager.loginUI.username;
        myName = PhotonNetwork.NickName;
     
        LoginUIManager.loginUI.ConnectedToTheLobby(PhotonNetwork.CloudRegion);
       
     
    }

    public void CreateRoom(int mp, int coins, int gotiC)
    {

        // PlayerTtl -1 keeps a player who leaves as an inactive member of the room with no time
        // limit.
        RoomOptions options = new RoomOptions { MaxPlayers = (byte)mp, IsVisible = true };

        options.CleanupCacheOnLeave = true;
        options.PlayerTtl = -1;
        
        maxPlayers = mp;
        matchCoins = coins;
        gotiChallenge = gotiC;

       // The name joins username, challenge and coins with underscores; a false return means the
       // request could not be sent, while a refusal from the server arrives in OnCreateRoomFailed.
       if( PhotonNetwork.CreateRoom(LoginUIManager.loginUI.username + "_" + gotiChallenge + "_" + matchCoins, options) 
            == false){
            LoginUIManager.loginUI.RoomCreateFailed();
        }

    }

    public override void OnCreatedRoom()
    {
        // Reports the new challenge to the backend only after Photon confirms that the room
        // exists.
        UserAPI.api.UpdateChallenge(LoginUIManager.loginUI.username, maxPlayers, gotiChallenge, matchCoins);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        LoginUIManager.loginUI.RoomCreateFailed();
    }

    public void JoinRoom(string n, int _c)
    {


        // Checks the entry fee on this client before joining; the caller passes in the room's coin
        // value.
        if (int.Parse(LoginUIManager.loginUI.currCoins) < _c)
        {
            LoginUIManager.loginUI.SetInfo("Not Enough Coins..!!");
            return;
        }
        LoginUIManager.loginUI.SetInfo("Processing..!!");
        PhotonNetwork.JoinRoom(n);
    }



    public override void OnJoinedRoom()
    {
        Debug.Log("JOINED");
        players = PhotonNetwork.PlayerList;
        playersInRoom = players.Length;
        // The player count at join time sets the seat: the creator joins an empty room and gets 1,
        // the second player gets 2.
        myIndex = playersInRoom;

       

        waitingPanel.SetActive(true);
        roomName = PhotonNetwork.CurrentRoom.Name;

        // Only the joiner sees two players here; it closes and hides the room so no third player
        // finds it, and reads the settings from the name, e.g. host_1_100 sets gotiChallenge 1 and
        // matchCoins 100.
        if (playersInRoom == 2)
        {
            gameStarted = true;
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
          
            gotiChallenge = int.Parse(roomName.Split('_')[1]);
            matchCoins = int.Parse(roomName.Split('_')[2]);

            StartGame();
            waitingPanel.SetActive(false);
           
        }


        
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        LoginUIManager.loginUI.RoomCreateFailed();
    }



    public override void OnPlayerEnteredRoom(Player newPlayer)
    {      
        // Once a match has started, later arrivals are ignored.
        if (gameStarted) return;
        if(GameUIManager.ui != null) GameUIManager.ui.otherSideIssue.SetActive(false);
        PhotonNetwork.SendAllOutgoingCommands();

        players = PhotonNetwork.PlayerList;

        playersInRoom++;

        // Sends this client's enteredRoomIndex to every client, this one included, through event
        // 7.
        SendTheRoomIndex(enteredRoomIndex);

        if (playersInRoom == maxPlayers)
        {
            // If the newcomer has the same nickname as this client, this client clears its network
            // objects and disconnects instead of starting the match.
            if(myName == newPlayer.NickName)
            {
                PhotonNetwork.DestroyAll();
                DisconnectPlayer(0);
                gameStarted = false;
                return;
            }


            gameStarted = true;
            StartGame();
            PhotonNetwork.CurrentRoom.IsOpen = false;

            waitingPanel.SetActive(false);
        }

    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {


        // Acts only during a match, and clears gameStarted at once so a second leave event does
        // nothing.
        if (!gameStarted) return;
        gameStarted = false;

        // While no result is known, the event 8 flag picks the panel: otherSideleft for an
        // announced exit, otherSideIssue otherwise.
        if (!won && !loss){

            if (!other_exit)
            {
                GameUIManager.ui.otherSideIssue.SetActive(true);
            }
            else
            {
                GameUIManager.ui.otherSideleft.SetActive(true);
            }


            StartCoroutine(WaitTillReconnect());
        }





    }


    /// <summary>
    /// After a 3 second grace period the panels are hidden and the player count drops by one; if
    /// only this client is left, the result event is sent for both clients.
    /// </summary>
    IEnumerator WaitTillReconnect()
    {
        yield return new WaitForSeconds(3f);
        GameUIManager.ui.otherSideIssue.SetActive(false);
        GameUIManager.ui.otherSideleft.SetActive(false);

        players = PhotonNetwork.PlayerList;

        playersInRoom--;

     
       


        if (playersInRoom == 1)
        {
            if (!gameStarted) yield return null;
            gameStarted = false;

            PlayerInt[] playerInts =  FindObjectsOfType<PlayerInt>();
            byte r = 0;
            foreach(PlayerInt p in playerInts)
            {
                if (p.enabled)
                {
                    // Takes the tag of the first enabled PlayerInt and sends the opposite one: 1
                    // becomes 2, and any other value, including 0 when none is enabled, becomes 1.
                    r = (byte)p.player_tag;
                    break;
                }
            }

            if (r == (byte)1) r = 2;
            else  r = 1;

            Debug.Log("MY PT: " + r);

            SendLastPlayerWonData(matchCoins,r);
            
           
        }
      
        StopCoroutine(WaitTillReconnect());
    }


    void StartGame()
    {
        // Only the master client loads the game scene, and AutomaticallySyncScene moves the other
        // client; queued commands are flushed at once.
        gameStarted = true;
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.LoadLevel("gamescene");
        }
        PhotonNetwork.SendAllOutgoingCommands();

        

    }

    public void SendPlayerMovement(byte pt, byte output, byte goti_index)
    {

       
        // Event 0 goes to the other client only: player tag, dice result and the child index of
        // the moved piece.
        object[] content = new object[] {pt,  output, goti_index };
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(0, content, raiseEventOptions, new SendOptions { Reliability = true });

    }


    public void SendPlayerTurn(byte s)
    {
        // Passes the turn: tag 1 becomes 2 and 2 becomes 1, other values pass unchanged; the event
        // goes to all clients, the sender included, so both apply the same turn.
        if (s == 2) s = 1;
        else if (s == 1) s = 2;
        Debug.Log("OLD PLAYER TURN: " + s);
        object content = s;
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(1, content, raiseEventOptions, new SendOptions { Reliability = true });

        Debug.Log("NEW PLAYER TURN: " + s);
    }


    public void DiceRollSync(byte r, byte pt)
    {
        object[] content = new object[] { r, pt};
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(2, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public void SendLastPlayerWonData(int c, byte l_pt)
    {
        object[] content = new object[] { c, l_pt };
        // Event 3 reaches every client, so both open the result panel with the same coins and tag.
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(3, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public void SendCutGotiData(int index, int pt)
    {
        object[] content = new object[] { index, pt };
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions {Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(4, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public void SendMsg(string msg)
    {
        object[] content = new object[] { msg }; ;
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(5, content, raiseEventOptions, new SendOptions { Reliability = true });
    }


    public void SendIWonData(string s)
    {

       
        // Clears gameStarted before telling the other client, which marks itself lost in event 6,
        // so the leave that follows does not start the reconnect wait here.
        gameStarted = false;
        object[] content = new object[] { s};
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(6, content, raiseEventOptions, new SendOptions { Reliability = true });
    }


    public void SendTheRoomIndex(int index)
    {
        object content = index;
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(7, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public void SendExitStatus(byte v)
    {
        object content = v;
        // Sent to all; value 1 sets other_exit on each client, which OnPlayerLeftRoom uses to
        // choose its panel.
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(8, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public void SendAutoMove(byte pt, byte v)
    {
        // Payload order is count first, then tag; the event 9 branch reads them in that order.
        object[] content = new object[] {v,pt  };
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(9, content, raiseEventOptions, new SendOptions { Reliability = true });
    }

    public override void OnEnable()
    {
        // Registers for OnEvent; without it, raised events are not delivered to this object.
        PhotonNetwork.AddCallbackTarget(this);
    }

    public override void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    public void OnEvent(EventData photonEvent)
    {

        // Dispatches on the event code; each branch casts CustomData to the exact types its sender
        // packed, so a payload change needs both ends updated.
        if (photonEvent.Code == 0)
        {
        
            PhotonNetwork.SendAllOutgoingCommands();

            object[] data = (object[])photonEvent.CustomData;

            byte pt = (byte)data[0];
            byte output = (byte)data[1];
            byte goti_index = (byte)data[2];


            // Tag 1 is the blue player object and 2 the yellow one; its NetworkDice animates to
            // the result, and the piece at child goti_index moves by it.
            if(pt == 1)
            {
                SpriteRenderer dicechild =  GameObject.Find("BluePlayer(Clone)").transform.Find("NetworkDice").GetChild(0).GetComponent<SpriteRenderer>();
            
                StartCoroutine(RollAnim(dicechild, output));
                Transform cutGoti =  GameObject.Find("BluePlayer(Clone)").transform.GetChild(goti_index);
                GameManager.gm.MoveGoti(cutGoti, pt, output);
            }
            else if (pt == 2)
            {

                SpriteRenderer dicechild = GameObject.Find("YellowPlayer(Clone)").transform.Find("NetworkDice").GetChild(0).GetComponent<SpriteRenderer>();

                StartCoroutine(RollAnim(dicechild, output));
                Transform cutGoti = GameObject.Find("YellowPlayer(Clone)").transform.GetChild(goti_index);
                GameManager.gm.MoveGoti(cutGoti, pt, output);
            }
        }
        //player turn
        if (photonEvent.Code == 1)
        {
            PhotonNetwork.SendAllOutgoingCommands();

            byte t = (byte)photonEvent.CustomData;

            // A client acts only if that turn's player object is its own: it enables its own
            // colour's dice and the other colour's NetworkDice and hides the rest; the other
            // client changes nothing here.
            if (t == 1)
            {
                if (GameObject.Find("BluePlayer(Clone)").GetComponent<PhotonView>().IsMine)
                {

                    GameObject.Find("BluePlayer(Clone)").transform.Find("BlueDice").gameObject.SetActive(true);
                    GameObject.Find("BluePlayer(Clone)").transform.Find("NetworkDice").gameObject.SetActive(false);


                    GameObject.Find("YellowPlayer(Clone)").transform.Find("YellowDice").gameObject.SetActive(false);
                    GameObject.Find("YellowPlayer(Clone)").transform.Find("NetworkDice").gameObject.SetActive(true);
                }
            }
            else if (t == 2)
            {
                PhotonNetwork.SendAllOutgoingCommands();
                if (GameObject.Find("YellowPlayer(Clone)").GetComponent<PhotonView>().IsMine)
                {
              

                    GameObject.Find("BluePlayer(Clone)").transform.Find("BlueDice").gameObject.SetActive(false);
                    GameObject.Find("YellowPlayer(Clone)").transform.Find("YellowDice").gameObject.SetActive(true);


                    GameObject.Find("BluePlayer(Clone)").transform.Find("NetworkDice").gameObject.SetActive(true);
                    GameObject.Find("YellowPlayer(Clone)").transform.Find("NetworkDice").gameObject.SetActive(false);





                }
            }
        }

        if (photonEvent.Code == 2)
        {

            PhotonNetwork.SendAllOutgoingCommands();

            object[] data = (object[])photonEvent.CustomData;

            byte no_rolled = (byte)data[0];

            byte pt = (byte)data[1];
            if(pt == 1)
            {
                StartCoroutine(RollAnim(GameObject.Find("BluePlayer(Clone)").transform.Find("NetworkDice").GetChild(0)
                    .GetComponent<SpriteRenderer>(), no_rolled));
            }else if (pt == 2)
            {
                StartCoroutine(RollAnim(GameObject.Find("YellowPlayer(Clone)").transform.Find("NetworkDice").GetChild(0)
                  .GetComponent<SpriteRenderer>(), no_rolled));
            }
        }


        if(photonEvent.Code == 3)
        {

            PhotonNetwork.SendAllOutgoingCommands();

            object[] data = (object[])photonEvent.CustomData;

            int c = (int)data[0];
            byte ipt = (byte)data[1];

            // Both clients get the same coins and tag; the panel also receives the local nickname
            // and room index.
            GameUIManager.ui.WonPanel(c,PhotonNetwork.NickName, enteredRoomIndex, ipt);


        
        }

        if(photonEvent.Code == 4)
        {
            PhotonNetwork.SendAllOutgoingCommands();
            object[] data = (object[])photonEvent.CustomData;
            int index = (int)data[0];
            int pt = (int)data[1];
            if (pt == 1)
            {
                Transform cutGoti = GameObject.Find("BluePlayer(Clone)").transform.GetChild(index);
                GameManager.gm.MoveGotiToInit(cutGoti);
            }else if (pt == 2)
            {
                Transform cutGoti = GameObject.Find("YellowPlayer(Clone)").transform.GetChild(index);
                GameManager.gm.MoveGotiToInit(cutGoti);
            }
        }

        if(photonEvent.Code == 5)
        {

            PhotonNetwork.SendAllOutgoingCommands();
            object[] data = (object[])photonEvent.CustomData;
            string msg = (string)data[0];
            GameUIManager.ui.ShowMsg(msg);
        }

        if(photonEvent.Code == 6)
        {
            PhotonNetwork.SendAllOutgoingCommands();
            object[] data = (object[])photonEvent.CustomData;
            string s = (string)data[0];
            // Event 6 means the opponent has won, so this client stops the match and marks itself
            // lost before showing the panel.
            gameStarted = false;
            loss = true;
            GameUIManager.ui.LossPanel(s);
            
        }

        if(photonEvent.Code == 7)
        {
            PhotonNetwork.SendAllOutgoingCommands();
            object data = photonEvent.CustomData;

            // The last value received is kept; the sender receives it too, since event 7 goes to
            // all clients.
            enteredRoomIndex = (int)data;
            Debug.Log(data);
        }

        if(photonEvent.Code == 8)
        {
            PhotonNetwork.SendAllOutgoingCommands();
            byte s = (byte)photonEvent.CustomData;

            if (s == 1) other_exit = true;
            else other_exit = false;

        }

        if(photonEvent.Code == 9)
        {

            PhotonNetwork.SendAllOutgoingCommands();
            object[] data = (object[])photonEvent.CustomData;
            byte c = (byte)data[0];
            byte pt = (byte)data[1];

            Debug.Log("AUTO MOVE CVAS: " + c + " " + pt);
            // A count of 0 means the opponent's auto moves ran out, so this client ends the match
            // as winner; every count is also shown under that colour's NetworkDice.
            if(c == 0)
            {
                gameStarted = false;
                won = true;

                GameUIManager.ui.OtherSIdeExhuast(matchCoins, myName, enteredRoomIndex, pt);

            }

            if (pt == 1)
            {
                GameObject.Find("BluePlayer(Clone)").transform.Find("NetworkDice").GetChild(3).transform.GetChild(1).GetComponent<TextMeshProUGUI>().text =
                    "Auto Move: " + c;
            }
            else if (pt == 2)
            {
                GameObject.Find("YellowPlayer(Clone)").transform.Find("NetworkDice").GetChild(3).transform.GetChild(1).GetComponent<TextMeshProUGUI>().text =
                    "Auto Move: " + c;
            }
        }
    }

    IEnumerator RollAnim(SpriteRenderer sr, byte dice_output)
    {
        // Shows 15 random faces 0.05 seconds apart, about 0.75 seconds, then the real one; results
        // 1 to 6 map to indexes 0 to 5, so dice_no must hold the faces in order.
        for (int i = 0; i < 15; i++)
        {
            sr.sprite = dice_no[UnityEngine.Random.Range(0, dice_no.Length)];

            yield return new WaitForSeconds(0.05f);
        }

        sr.sprite = dice_no[dice_output - 1];

        StopCoroutine(RollAnim(sr, 0));
    }





   

}
