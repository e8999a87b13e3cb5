/*
 * Exposes the text element that the lobby countdown panel writes to.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Prototype.NetworkLobby
{
    public class LobbyCountdownPanel : MonoBehaviour
    {
        public Text UIText;
    }
}
