// Stand-in for the Photon cloud: a plain room server over TCP (rooms, lobby list, events, scene sync, instantiation).
// Protocol: stubs/Photon/Wire.cs, compiled into this program too. Everything is handled under one lock, so all
// members of a room see their messages in one order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Photon.Pun;

public static class RoomServer
{
    class Client
    {
        public int Id;
        public TcpClient Tcp;
        public Stream Stream;
        public string Nick = "";
        public Room Room;
        public int Actor;
        public bool InLobby;
    }

    class Room
    {
        public string Name;
        public int MaxPlayers;
        public bool IsOpen = true, IsVisible = true, Listed;
        public int Master, NextActor = 1;
        public List<Client> Players = new List<Client>();
        public Dictionary<string, int> Former = new Dictionary<string, int>();
    }

    const short GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758, GameIdAlreadyExists = 32766;
    static readonly object gate = new object();
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static readonly List<Client> clients = new List<Client>();
    static int nextId = 1;

    public static void Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("room server listening on 127.0.0.1:" + port);
        var accept = new Thread(() =>
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        });
        accept.IsBackground = true;
        accept.Start();
    }

    static void Serve(TcpClient tcp)
    {
        tcp.NoDelay = true;
        tcp.SendTimeout = 5000;
        var c = new Client { Tcp = tcp, Stream = tcp.GetStream() };
        lock (gate)
        {
            c.Id = nextId++;
            clients.Add(c);
            Console.WriteLine("connection " + c.Id + " opened from " + tcp.Client.RemoteEndPoint);
        }
        var reader = new BinaryReader(c.Stream);
        try
        {
            while (true)
            {
                object[] msg = Wire.ReadFrame(reader);
                lock (gate) Handle(c, msg);
            }
        }
        catch (Exception)
        {
        }
        lock (gate)
        {
            if (c.Room != null) Leave(c);
            c.InLobby = false;
            clients.Remove(c);
            Console.WriteLine("connection " + c.Id + " closed" + (c.Nick != "" ? " (" + c.Nick + ")" : ""));
        }
        tcp.Close();
    }

    static void Handle(Client c, object[] m)
    {
        Room r = c.Room;
        switch ((string)m[0])
        {
            case "hello":
                c.Nick = (string)m[2] ?? "";
                Console.WriteLine("connection " + c.Id + " says hello, game version " + m[1]);
                Send(c, "welcome", "local");
                break;
            case "nick":
                c.Nick = (string)m[1] ?? "";
                break;
            case "lobby":
                c.InLobby = true;
                Console.WriteLine("connection " + c.Id + " (" + c.Nick + ") joined the lobby");
                Send(c, "lobby");
                // The lobby list carries only each listed room's name and a false removed flag,
                // while Photon's room list also reports player counts, maximum players and whether
                // the room is open.
                Send(c, "rooms", rooms.Values.Where(x => x.Listed).SelectMany(x => new object[] { x.Name, false }).ToArray());
                break;
            case "create":
                Create(c, (string)m[1], (string)m[2], (byte)m[3], (bool)m[4]);
                break;
            case "join":
                Join(c, (string)m[1], (string)m[2]);
                break;
            case "leave":
                if (r != null) Leave(c);
                Send(c, "leftroom");
                break;
            case "room":
                if (r == null) break;
                r.IsOpen = (bool)m[1];
                r.IsVisible = (bool)m[2];
                Console.WriteLine("room " + r.Name + ": open " + r.IsOpen + ", visible " + r.IsVisible);
                foreach (Client p in r.Players) if (p != c) Send(p, "roomprops", r.IsOpen, r.IsVisible);
                Relist(r);
                break;
            case "event":
                if (r == null) break;
                bool all = (bool)m[3];
                foreach (Client p in r.Players.ToArray()) if (all || p != c) Send(p, "event", m[1], m[2], c.Actor);
                break;
            case "load":
            case "inst":
            case "destroyall":
                if (r == null) break;
                if ((string)m[0] == "load") Console.WriteLine("room " + r.Name + ": " + c.Nick + " loads level " + m[1]);
                var relay = m.Concat(new object[] { c.Actor }).ToArray();
                // These messages go only to players in the room now, so a later joiner never gets
                // an earlier instantiation; PUN keeps instantiation events in the room cache and
                // sends them to players who join later.
                foreach (Client p in r.Players.ToArray()) if (p != c) Send(p, relay);
                break;
        }
    }

    static void Create(Client c, string name, string nick, byte maxPlayers, bool visible)
    {
        c.Nick = nick ?? c.Nick;
        if (name == null || rooms.ContainsKey(name) || c.Room != null)
        {
            Console.WriteLine(c.Nick + " failed to create room " + name);
            Send(c, "createfail", GameIdAlreadyExists, "A game with the name " + name + " exists already");
            return;
        }
        var r = new Room { Name = name, MaxPlayers = maxPlayers, IsVisible = visible };
        rooms[name] = r;
        Console.WriteLine("room " + name + " created by " + c.Nick + " (max players " + maxPlayers + ")");
        Enter(c, r);
    }

    static void Join(Client c, string name, string nick)
    {
        c.Nick = nick ?? c.Nick;
        Room r = null;
        if (c.Room != null) Leave(c);
        short code = 0;
        string why = null;
        if (name == null || !rooms.TryGetValue(name, out r)) { code = GameDoesNotExist; why = "Game does not exist"; }
        else if (r.MaxPlayers > 0 && r.Players.Count >= r.MaxPlayers) { code = GameFull; why = "Game full"; }
        else if (!r.IsOpen && !r.Former.ContainsKey(c.Nick)) { code = GameClosed; why = "Game closed"; }
        if (why != null)
        {
            Console.WriteLine(c.Nick + " failed to join room " + name + ": " + why);
            Send(c, "joinfail", code, why);
            return;
        }
        Enter(c, r);
    }

    static void Enter(Client c, Room r)
    {
        c.InLobby = false;
        c.Room = r;
        // A nickname that was in this room before gets its old actor number back, however long it
        // was gone; in Photon a player who joins again gets a new actor number unless it rejoins
        // by user ID within the player TTL.
        if (!r.Former.TryGetValue(c.Nick, out c.Actor)) c.Actor = r.NextActor++;
        r.Former[c.Nick] = c.Actor;
        if (r.Players.Count == 0) r.Master = c.Actor;
        r.Players.Add(c);
        Console.WriteLine("room " + r.Name + ": " + c.Nick + " joined as actor " + c.Actor + ", " + r.Players.Count + " player(s)");
        var list = r.Players.SelectMany(p => new object[] { p.Actor, p.Nick }).ToArray();
        Send(c, "joined", r.Name, c.Actor, r.Master, (byte)r.MaxPlayers, r.IsOpen, r.IsVisible, list);
        foreach (Client p in r.Players) if (p != c) Send(p, "entered", c.Actor, c.Nick);
        Relist(r);
    }

    static void Leave(Client c)
    {
        Room r = c.Room;
        c.Room = null;
        r.Players.Remove(c);
        Console.WriteLine("room " + r.Name + ": " + c.Nick + " left, " + r.Players.Count + " player(s)");
        if (r.Players.Count == 0)
        {
            rooms.Remove(r.Name);
            Console.WriteLine("room " + r.Name + " removed");
        }
        else
        {
            if (r.Master == c.Actor)
            {
                // The new master is the first remaining player in join order, while Photon's
                // server gives the role to the active player with the lowest actor number.
                r.Master = r.Players[0].Actor;
                Console.WriteLine("room " + r.Name + ": " + r.Players[0].Nick + " is the master now");
            }
            foreach (Client p in r.Players.ToArray()) Send(p, "left", c.Actor, r.Master);
        }
        Relist(r);
    }

    // The lobby hears of a room when it is listed (open, visible, not empty) and when it stops being listed.
    static void Relist(Room r)
    {
        bool listed = r.IsOpen && r.IsVisible && r.Players.Count > 0 && rooms.ContainsKey(r.Name);
        if (listed == r.Listed) return;
        r.Listed = listed;
        foreach (Client p in clients.ToArray()) if (p.InLobby) Send(p, "rooms", new object[] { r.Name, !listed });
    }

    static void Send(Client c, params object[] msg)
    {
        try
        {
            byte[] frame = Wire.Frame(msg);
            c.Stream.Write(frame, 0, frame.Length);
        }
        catch (Exception)
        {
            c.Tcp.Close();
        }
    }
}
