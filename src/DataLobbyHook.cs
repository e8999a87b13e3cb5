/*
 * When the lobby moves a player into the game scene on the server, copies the name and colour
 * chosen in the lobby onto that player's game object.
 */
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;

public class DataLobbyHook : LobbyHook {
    public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer) {
        LobbyPlayer lobby = lobbyPlayer.GetComponent<LobbyPlayer>();
        PlayerSetup game = gamePlayer.GetComponent<PlayerSetup>();

        game.PlayerName = lobby.playerName;
        game.PlayerColor = lobby.playerColor;
    }
}
