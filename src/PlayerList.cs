/*
 * Keeps one scene-wide registry that maps each network instance id to its player data, reached
 * through the static accessor. Callers use it to look up a player by id or to list all ids. The
 * first instance becomes the singleton, and any later one removes this component.
 */
using UnityEngine;
using UnityEngine.Networking;

using System.Collections.Generic;

public class PlayerList : MonoBehaviour {

	private static PlayerList _instance;

	[SerializeField]
	private Transform _uiPanel;

	private Dictionary <NetworkInstanceId, PlayerData> _players;

	private void Awake () {
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy (this);
		}

		_players = new Dictionary <NetworkInstanceId, PlayerData> ();
	}

	public void RegisterPlayer (NetworkInstanceId netId, Color playerColor, string playerName, GameObject localObject) {
		PlayerData data = new PlayerData ();
		data.NetId = netId;
		data.Color = playerColor;
		data.PlayerName = playerName;
		data.LocalObject = localObject;

		// Add throws if the id is already registered, so each player must be registered only once.
		_players.Add (netId, data);
	}

	public void RegisterPlayer (NetworkInstanceId netId, PlayerData data) {
		_players.Add (netId, data);
	}

	private void UnRegisterPlayer (NetworkInstanceId netId) {
		_players.Remove (netId);
	}

	public PlayerData GetPlayer (NetworkInstanceId netId) {
		// Throws when the id was never registered.
		return _players [netId];
	}

	public static PlayerList Singleton () {
		return _instance;
	}

	public List <NetworkInstanceId> GetAllId () {
		return new List <NetworkInstanceId> (_players.Keys);
	}

	public Transform GetUiPanel () {
		return _uiPanel;
	}

}
