/*
 * A plain record of one player's network id, name, color, scene object and score.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerData {
    public NetworkInstanceId NetId;

    public string PlayerName;
    public Color Color;

    // --
    public GameObject LocalObject;

    // --
    public float Score;
}
