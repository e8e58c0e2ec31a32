// Stand-in for Photon PUN: the components (PhotonView, MonoBehaviourPunCallbacks) and the score extension.
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    // The host adds one to each networked prefab; PhotonNetwork.Instantiate sets its owner on every copy.
    public class PhotonView : MonoBehaviour
    {
        public Player Owner { get; internal set; }

        public bool IsMine
        {
            get { return Owner != null ? Owner.IsLocal : !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient; }
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }
}

namespace Photon.Pun.UtilityScripts
{
    public static class ScoreExtensions
    {
        public static void SetScore(this Player player, int newScore)
        {
            // This stub only sets a field on this Player object, while PUN's SetScore stores the
            // score as a custom player property that the room shares with every client.
            player.score = newScore;
        }
    }
}
