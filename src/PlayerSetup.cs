/*
 * When a player object starts, registers it in PlayerList with its synced name and color, disables
 * the listed components and objects on copies that are not the local player, and spawns a UI panel
 * bound to the player's data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlayerSetup : NetworkBehaviour {
    [SerializeField] private List<Behaviour> _disableBehaviours;
    [SerializeField] private List<GameObject> _disableObjects;

    [SerializeField, Header("UI")] private GameObject _uiPrefab;

    // --
    private PlayerList _playerList;

    // --
    [SyncVar, HideInInspector]
    public string PlayerName = "Geheimpie";
    /// <summary>
    /// These values are synced from the server, and whatever they hold at Start is what gets
    /// registered.
    /// </summary>
    [SyncVar, HideInInspector]
    public Color PlayerColor = Color.black;

    // --
    void Start() {
        _playerList = PlayerList.Singleton();
        // Registration must happen before SpawnUI, which looks the player up by netId.
        _playerList.RegisterPlayer(netId, PlayerColor, PlayerName, gameObject);

        if(isLocalPlayer) {
            OnLocalPlayer();
        }
        else {
            OnRemotePlayer();
        }
        SpawnUI();
    }

    void OnLocalPlayer() {
    }

    void OnRemotePlayer() {

        // Turn off all needed components
        for(int i = 0; i < _disableBehaviours.Count; i++) {
            // Every listed behaviour and object is switched off on copies of other players.
            _disableBehaviours[i].enabled = false;
        }
        for(int i = 0; i < _disableObjects.Count; i++) {
            _disableObjects[i].SetActive(false);
        }
    }

    // --
    void SpawnUI() {
        GameObject uiPanel = Instantiate(_uiPrefab, _playerList.GetUiPanel());
        PlayerUI ui = uiPanel.GetComponent<PlayerUI>();

        PlayerData data = _playerList.GetPlayer(netId);
        ui.AssignPlayer(data);
    }
}
