/*
 * Power source registered with the ConnectionManager by netId; on server-side player entry it
 * follows the same wire rules as Connector.
 */
using UnityEngine;
using NetworkId = UnityEngine.Networking.NetworkInstanceId;

public class Generator : ConnectionPoint
{
	protected override void Start()
	{
		base.Start();

		_connectionManager.RegisterGenerator(netId, this);
	}

	protected override void OnPlayerEnter(NetworkId playerId)
	{
		base.OnPlayerEnter(playerId);

		//Check if player already has connection.
		var wire = _connectionManager.GetPlayerWire(playerId);

		// An existing wire is anchored here before a fresh one starts from this point.
		if (wire == null) {
			_connectionManager.CreateDynamicConnection (playerId, netId);
		} else {
			_connectionManager.CreateStaticConnection (playerId, wire.GetEndId (), netId);
			_connectionManager.CreateDynamicConnection (playerId, netId);
		}
	}
}
