/*
 * Abstract base with one overridable method that takes the manager and both player objects; by
 * default it does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public abstract class LobbyHook : MonoBehaviour
    {
        public virtual void OnLobbyServerSceneLoadedForPlayer(UnityEngine.Networking.NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {}
    }
}
