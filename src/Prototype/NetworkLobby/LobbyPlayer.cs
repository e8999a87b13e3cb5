/*
 * The lobby's player: the name and colour chosen in the lobby, synced to every peer.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public class LobbyPlayer : NetworkLobbyPlayer
    {
        [SyncVar]
        public string playerName = "";
        [SyncVar]
        public Color playerColor = Color.black;
    }
}
