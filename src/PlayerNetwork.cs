/*
 * On the server, tells any wire piece that enters this player's trigger to break, crediting this
 * player's network id.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerNetwork : NetworkBehaviour {
    private ConnectionManager _connectionManager;

    public string GetNetId() {
        return netId.ToString();
    }

    // --
    void OnTriggerEnter(Collider col) {
        if(!isServer) return;

        WirePiece wire = col.GetComponent<WirePiece>();
        if(wire != null) {
            wire.Break(netId);
        }
    }
}
