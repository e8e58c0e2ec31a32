// Stand-in for Photon PUN: the realtime types (players, rooms, options, events, disconnect causes).
using System.Collections.Generic;

namespace Photon.Realtime
{
    public class Player
    {
        internal int score;

        internal Player(int actorNumber, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }
        public string NickName { get; internal set; }
        public bool IsLocal { get; }
    }

    public class RoomInfo
    {
        public string Name { get; internal set; }
        public bool RemovedFromList { get; internal set; }
    }

    public class Room : RoomInfo
    {
        bool isOpen = true, isVisible = true;
        internal readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        internal int MasterActor;
        internal byte MaxPlayers;

        // Setting either tells the server, which takes a closed or hidden room off the lobby's list.
        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; Photon.Pun.PhotonNetwork.SendRoomState(this); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; Photon.Pun.PhotonNetwork.SendRoomState(this); }
        }

        internal void SetState(bool open, bool visible)
        {
            isOpen = open;
            isVisible = visible;
        }
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsVisible = true;
        public bool CleanupCacheOnLeave = true;
        public int PlayerTtl;
    }

    /// <summary>
    /// PUN's ReceiverGroup also has MasterClient, which this stub lacks.
    /// </summary>
    public enum ReceiverGroup
    {
        Others,
        All
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    /// <summary>
    /// This stub has only four disconnect causes, while PUN's enum has many more, such as the
    /// timeouts.
    /// </summary>
    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        Exception,
        DisconnectByClientLogic
    }

    public interface IOnEventCallback
    {
        void OnEvent(ExitGames.Client.Photon.EventData photonEvent);
    }
}

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public object CustomData;
    }

    public struct SendOptions
    {
        public bool Reliability;
    }
}
