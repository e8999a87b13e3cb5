/*
 * Registers itself with the ConnectionManager by netId, joins entering players' wires to it on the
 * server, and shows a charged state on clients through its material.
 */
using UnityEngine;
using NetworkId = UnityEngine.Networking.NetworkInstanceId;
using UnityEngine.Networking;

public class Connector : ConnectionPoint
{
    [SerializeField]
    private MeshRenderer _renderer;
	private Material _material;

	protected override void Start()
	{
		base.Start();

		_connectionManager.RegisterConnector(netId, this);
		_material = _renderer.material;
	}

	protected override void OnPlayerEnter(NetworkId playerId)
	{
		base.OnPlayerEnter(playerId);

		//Check if player already has connection.
		var wire = _connectionManager.GetPlayerWire(playerId);

		// With no wire, the player starts one here; otherwise the held wire's end is fixed to this
		// connector first, then a new one starts.
		if (wire == null) {
			_connectionManager.CreateDynamicConnection (playerId, netId);
		} else {
			_connectionManager.CreateStaticConnection (playerId, wire.GetEndId (), netId);
			_connectionManager.CreateDynamicConnection (playerId, netId);
		}
	}

	[ClientRpc]
    public void RpcSetCharged(bool value)
	{
		int val = 0;
		if (value) {
			val = 1;
		}

		_material.SetInt("_ActiveStatus", val);
	}
}
