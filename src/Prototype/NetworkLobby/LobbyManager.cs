/*
 * Runs the lobby. Hands each lobby/game player pair to the hook, counts down on the countdown panel
 * once every player is ready and then loads the play scene, and tells the client on the info panel
 * when its connection ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public class LobbyManager : NetworkLobbyManager
    {
        public static LobbyManager s_Singleton;

        [SerializeField] private LobbyHook _lobbyHook;
        [SerializeField] private LobbyCountdownPanel _countdownPanel;
        [SerializeField] private LobbyInfoPanel _infoPanel;
        [SerializeField] private int _countdownSeconds = 3;

        void Start()
        {
            s_Singleton = this;
        }

        public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            if (_lobbyHook)
                _lobbyHook.OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer, gamePlayer);
            return true;
        }

        public override void OnLobbyServerPlayersReady()
        {
            StartCoroutine(ServerCountdown());
        }

        // Writes the seconds left each second, then loads the play scene.
        IEnumerator ServerCountdown()
        {
            _countdownPanel.gameObject.SetActive(true);
            for (int i = _countdownSeconds; i > 0; i--)
            {
                _countdownPanel.UIText.text = "Match starts in " + i;
                yield return new WaitForSeconds(1);
            }
            _countdownPanel.gameObject.SetActive(false);
            ServerChangeScene(playScene);
        }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            _infoPanel.Display("Connection to the host ended", "Close", StopClient);
        }
    }
}
