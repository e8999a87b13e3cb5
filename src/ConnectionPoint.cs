/*
 * Base for networked trigger zones that report entering players to subclasses. Start caches the
 * ConnectionManager singleton, so subclasses must call base.Start before they use it.
 */
using UnityEngine;
using NetworkId = UnityEngine.Networking.NetworkInstanceId;
using UnityEngine.Networking;

public class ConnectionPoint : NetworkBehaviour
{
    [SerializeField]
	private Transform _connectionPoint;

	protected ConnectionManager _connectionManager;

	protected virtual void Start()
	{
		_connectionManager = ConnectionManager.Singleton();
	}

	public Transform GetConnection()
	{
		return _connectionPoint;
	}

	private void OnTriggerEnter(Collider col)
	{
		// Only the server reacts, and colliders without a PlayerNetwork component are ignored.
		if (isServer) {
			var player = col.GetComponent<PlayerNetwork>();

			if (player != null) {
				OnPlayerEnter(player.netId);
			}
		}
	}

	protected virtual void OnPlayerEnter(NetworkId playerId)
	{

	}
}
