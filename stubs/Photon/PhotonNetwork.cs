// Stand-in for Photon PUN: PhotonNetwork, its TCP connection to the room server (stubs/Servers) and the dispatcher.
// A reader thread queues the server's messages; the hidden object "PhotonMono" (kept across scenes, made on the first
// connect) hands them to the callback targets on the main thread, in its Update. Protocol: see RoomServer.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        static Connection conn;     // null when disconnected
        static bool leaving;        // from LeaveRoom until the server confirms it: the old room's messages are dropped
        static bool waitScene;      // a level is being loaded: nothing is dispatched until it has loaded
        static PhotonHandler handler;
        static readonly Queue<KeyValuePair<Connection, object[]>> inbox = new Queue<KeyValuePair<Connection, object[]>>();
        static readonly List<object> targets = new List<object>();
        static readonly List<GameObject> networked = new List<GameObject>();
        static readonly HashSet<string> roomMessages = new HashSet<string> { "entered", "left", "roomprops", "event", "load", "inst", "destroyall" };

        public static string GameVersion { get; set; }
        /// <summary>
        /// OfflineMode, KeepAliveInBackground and MaxResendsBeforeDisconnect are only stored, and
        /// nothing in this stub reads them. In PUN, setting OfflineMode to true makes the client
        /// run without any server.
        /// </summary>
        public static bool OfflineMode { get; set; }
        public static float KeepAliveInBackground { get; set; }
        public static int MaxResendsBeforeDisconnect { get; set; }
        public static bool AutomaticallySyncScene { get; set; }
        public static string CloudRegion { get; private set; }
        public static Player LocalPlayer { get; } = new Player(-1, "", true);
        public static Room CurrentRoom { get; private set; }

        public static bool IsConnected
        {
            get { return conn != null && conn.Welcomed; }
        }

        public static bool InRoom
        {
            get { return CurrentRoom != null; }
        }

        public static bool IsMasterClient
        {
            get { return InRoom && CurrentRoom.MasterActor == LocalPlayer.ActorNumber; }
        }

        public static Player[] PlayerList
        {
            get { return InRoom ? CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray() : new Player[0]; }
        }

        public static string NickName
        {
            get { return LocalPlayer.NickName; }
            set
            {
                LocalPlayer.NickName = value ?? "";
                Send("nick", LocalPlayer.NickName);
            }
        }

        // Connects to PHOTON_SERVER (host:port, default localhost:5055); ends in OnConnectedToMaster or OnDisconnected.
        public static bool ConnectUsingSettings()
        {
            if (conn != null) return false;
            if (handler == null)
            {
                var go = new GameObject("PhotonMono");
                UnityEngine.Object.DontDestroyOnLoad(go);
                handler = go.AddComponent<PhotonHandler>();
                SceneManager.sceneLoaded -= SceneLoaded;
                SceneManager.sceneLoaded += SceneLoaded;
            }
            // The server address comes from the PHOTON_SERVER environment variable rather than
            // from PUN's PhotonServerSettings asset.
            string server = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            conn = new Connection(string.IsNullOrEmpty(server) ? "localhost:5055" : server, GameVersion, LocalPlayer.NickName);
            return true;
        }

        public static bool Reconnect()
        {
            return ConnectUsingSettings();
        }

        public static void Disconnect()
        {
            if (conn == null) return;
            conn.Close();
            conn = null;
            CurrentRoom = null;
            leaving = false;
            lock (inbox)
            {
                inbox.Clear();
                inbox.Enqueue(new KeyValuePair<Connection, object[]>(null, new object[] { "bye" }));
            }
        }

        public static bool JoinLobby()
        {
            return IsConnected && Send("lobby");
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!IsConnected || InRoom) return false;
            roomOptions = roomOptions ?? new RoomOptions();
            return Send("create", roomName, NickName, roomOptions.MaxPlayers, roomOptions.IsVisible);
        }

        public static bool JoinRoom(string roomName)
        {
            return IsConnected && !InRoom && Send("join", roomName, NickName);
        }

        // Stays connected: no OnConnectedToMaster follows, and the client is not put back in the lobby.
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            // becomeInactive is ignored in this stub. In PUN it decides whether the player may
            // rejoin the room later.
            if (!InRoom) return false;
            CurrentRoom = null;
            leaving = true;
            return Send("leave");
        }

        public static void LoadLevel(string levelName)
        {
            Load(levelName, true);
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom)
            {
                Debug.Log("PhotonNetwork.Instantiate outside a room: " + prefabName);
                return null;
            }
            GameObject go = Spawn(prefabName, position, rotation, LocalPlayer);
            Send("inst", prefabName, position.x, position.y, position.z);
            return go;
        }

        public static void DestroyAll()
        {
            DestroyNetworked();
            if (InRoom) Send("destroyall");
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // Only Receivers == All is read here. TargetActors, InterestGroup, CachingOption and
            // sendOptions have no effect, unlike PUN, which honours them.
            bool all = raiseEventOptions != null && raiseEventOptions.Receivers == ReceiverGroup.All;
            return InRoom && Send("event", eventCode, eventContent, all);
        }

        // Every message is written to the socket when it is sent: nothing waits.
        public static void SendAllOutgoingCommands()
        {
        }

        public static void AddCallbackTarget(object target)
        {
            if (!targets.Contains(target)) targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            targets.Remove(target);
        }

        internal static void SendRoomState(Room room)
        {
            if (room == CurrentRoom) Send("room", room.IsOpen, room.IsVisible);
        }

        static bool Send(params object[] msg)
        {
            if (conn == null) return false;
            conn.Send(msg);
            return true;
        }

        internal static void Receive(Connection from, object[] msg)
        {
            lock (inbox) inbox.Enqueue(new KeyValuePair<Connection, object[]>(from, msg));
        }

        static void Load(object level, bool tell)
        {
            if (tell && IsMasterClient && AutomaticallySyncScene) Send("load", level);
            SceneManager.LoadScene((string)level);
            waitScene = true;
        }

        // Loads happen at the end of the frame, the last one asked for winning: the next scene loaded is that level
        // (or one asked for after it in the same frame, which must not leave the dispatcher waiting for ever).
        static void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            waitScene = false;
        }

        static GameObject Spawn(string path, Vector3 position, Quaternion rotation, Player owner)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.Log("PhotonNetwork: no prefab at Resources/" + path);
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            PhotonView view = go.GetComponent<PhotonView>();
            // A prefab without a PhotonView is given one here. PUN's Instantiate instead refuses
            // such a prefab and logs an error.
            if (view == null) view = go.AddComponent<PhotonView>();
            view.Owner = owner;
            networked.RemoveAll(x => x == null);
            networked.Add(go);
            return go;
        }

        static void DestroyNetworked()
        {
            foreach (GameObject go in networked) if (go != null) UnityEngine.Object.Destroy(go);
            networked.Clear();
        }

        // Called by PhotonMono each frame.
        internal static void Dispatch()
        {
            while (!waitScene)
            {
                KeyValuePair<Connection, object[]> item;
                lock (inbox)
                {
                    if (inbox.Count == 0) return;
                    item = inbox.Dequeue();
                }
                if (item.Key == null || item.Key == conn) Handle(item.Value);
            }
        }

        static void Handle(object[] m)
        {
            string kind = (string)m[0];
            if (roomMessages.Contains(kind) && (leaving || !InRoom)) return;
            Room room = CurrentRoom;
            Player player;
            switch (kind)
            {
                case "welcome":
                    conn.Welcomed = true;
                    CloudRegion = (string)m[1];
                    Call(t => t.OnConnectedToMaster());
                    break;
                case "fail":
                case "lost":
                case "bye":
                    if (kind != "bye")
                    {
                        conn.Close();
                        conn = null;
                        CurrentRoom = null;
                        leaving = false;
                    }
                    var cause = kind == "fail" ? DisconnectCause.ExceptionOnConnect : kind == "lost" ? DisconnectCause.Exception : DisconnectCause.DisconnectByClientLogic;
                    Call(t => t.OnDisconnected(cause));
                    break;
                case "lobby":
                    Call(t => t.OnJoinedLobby());
                    break;
                case "rooms":
                    var list = new List<RoomInfo>();
                    var pairs = (object[])m[1];
                    for (int i = 0; i + 1 < pairs.Length; i += 2) list.Add(new RoomInfo { Name = (string)pairs[i], RemovedFromList = (bool)pairs[i + 1] });
                    Call(t => t.OnRoomListUpdate(list));
                    break;
                case "joined":
                    room = new Room { Name = (string)m[1], MasterActor = (int)m[3], MaxPlayers = (byte)m[4] };
                    room.SetState((bool)m[5], (bool)m[6]);
                    LocalPlayer.ActorNumber = (int)m[2];
                    var players = (object[])m[7];
                    for (int i = 0; i + 1 < players.Length; i += 2)
                    {
                        int actor = (int)players[i];
                        room.Players[actor] = actor == LocalPlayer.ActorNumber ? LocalPlayer : new Player(actor, (string)players[i + 1], false);
                    }
                    CurrentRoom = room;
                    if (players.Length == 2) Call(t => t.OnCreatedRoom()); // alone in the room: this client made it
                    Call(t => t.OnJoinedRoom());
                    break;
                case "joinfail":
                    Call(t => t.OnJoinRoomFailed((short)m[1], (string)m[2]));
                    break;
                case "createfail":
                    Call(t => t.OnCreateRoomFailed((short)m[1], (string)m[2]));
                    break;
                case "leftroom":
                    // Leaving ends silently in this stub: no OnLeftRoom is called, whereas PUN
                    // calls it on the callback targets after LeaveRoom.
                    leaving = false;
                    break;
                case "entered":
                    player = new Player((int)m[1], (string)m[2], false);
                    room.Players[player.ActorNumber] = player;
                    Call(t => t.OnPlayerEnteredRoom(player));
                    break;
                case "left":
                    if (room.Players.TryGetValue((int)m[1], out player)) room.Players.Remove((int)m[1]);
                    else player = new Player((int)m[1], "", false);
                    room.MasterActor = (int)m[2];
                    Call(t => t.OnPlayerLeftRoom(player));
                    break;
                case "roomprops":
                    room.SetState((bool)m[1], (bool)m[2]);
                    break;
                case "event":
                    var data = new EventData { Code = (byte)m[1], CustomData = m[2] };
                    Call(null, t => t.OnEvent(data));
                    break;
                case "load":
                    if (AutomaticallySyncScene) Load(m[1], false);
                    break;
                case "inst":
                    if (!room.Players.TryGetValue((int)m[5], out player)) player = new Player((int)m[5], "", false);
                    Spawn((string)m[1], new Vector3((float)m[2], (float)m[3], (float)m[4]), Quaternion.identity, player);
                    break;
                case "destroyall":
                    DestroyNetworked();
                    break;
            }
        }

        // To a copy of the targets, skipping those removed meanwhile or destroyed; a failing callback is logged.
        static void Call(Action<MonoBehaviourPunCallbacks> call, Action<IOnEventCallback> onEvent = null)
        {
            foreach (object target in targets.ToArray())
            {
                if (!targets.Contains(target)) continue;
                if (target is UnityEngine.Object o && o == null)
                {
                    targets.Remove(target);
                    continue;
                }
                try
                {
                    if (call != null && target is MonoBehaviourPunCallbacks callbacks) call(callbacks);
                    if (onEvent != null && target is IOnEventCallback listener) onEvent(listener);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }
    }

    class PhotonHandler : MonoBehaviour
    {
        void Update()
        {
            PhotonNetwork.Dispatch();
        }
    }

    class Connection
    {
        TcpClient tcp;
        Stream stream;
        volatile bool closed;
        public bool Welcomed;

        public Connection(string server, string version, string nick)
        {
            int colon = server.LastIndexOf(':');
            string host = colon < 0 ? server : server.Substring(0, colon);
            int port = colon < 0 ? 5055 : int.Parse(server.Substring(colon + 1));
            new Thread(() => Run(host, port, version, nick)) { IsBackground = true, Name = "Photon reader" }.Start();
        }

        void Run(string host, int port, string version, string nick)
        {
            var client = new TcpClient { NoDelay = true };
            try
            {
                client.Connect(host, port);
                lock (this)
                {
                    if (closed) throw new IOException("closed");
                    tcp = client;
                    stream = client.GetStream();
                }
            }
            catch (Exception)
            {
                client.Close();
                if (!closed) PhotonNetwork.Receive(this, new object[] { "fail" });
                return;
            }
            Send(new object[] { "hello", version, nick });
            try
            {
                var reader = new BinaryReader(stream);
                while (true) PhotonNetwork.Receive(this, Wire.ReadFrame(reader));
            }
            catch (Exception)
            {
                if (!closed) PhotonNetwork.Receive(this, new object[] { "lost" });
            }
        }

        public void Send(object[] msg)
        {
            byte[] frame = Wire.Frame(msg);
            lock (this)
            {
                if (stream == null || closed) return;
                try
                {
                    stream.Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    // the reader sees the connection go and reports it
                }
            }
        }

        public void Close()
        {
            lock (this)
            {
                closed = true;
                if (tcp == null) return;
                try
                {
                    tcp.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                }
                tcp.Close();
            }
        }
    }
}
