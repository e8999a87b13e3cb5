/*
 * Mirrors a player's position, rotation and walk flag across the network. While the game runs, the
 * owning client sends its transform and walk flag to the server every frame. The server stores
 * them in synced fields, whose hooks apply them on the other clients. The owner ignores its own
 * hooks, so its local movement and animation stay in control.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings (channel=2, sendInterval=0.033f)]
public class PlayerSync : NetworkBehaviour {

	[SerializeField]
	[Header ("GameState")]
	private GameState _state;

	[SerializeField]
	private Animator _animControl;

	[SyncVar (hook = "UpdatePosition")]
	private Vector3 localPos;

	[SyncVar (hook = "UpdateRotation")]
	private Quaternion localRot;

	[SyncVar (hook = "UpdateWalk")]
	private bool localWalk;

	private void Start () {
		localPos = transform.position;
		localRot = transform.rotation;
		localWalk = false;
	}

	private void Update () {

		if (isLocalPlayer == false)
			return;

		if (_state.Running == false)
			return;

		localPos = transform.position;
		localRot = transform.rotation;
		CmdServerUpdate (localPos, localRot, localWalk);
	}

	
	[Command]
	private void CmdServerUpdate (Vector3 clientPos, Quaternion clientRot, bool clientWalk) {
		localPos = clientPos;
		localRot = clientRot;
		localWalk = clientWalk;
	}

	private void UpdatePosition (Vector3 serverPos) {
		if (isLocalPlayer)
			return;

		transform.position = serverPos;
	}

	private void UpdateRotation (Quaternion serverRot) {
		if (isLocalPlayer)
			return;

		transform.rotation = serverRot;
	}

	private void UpdateWalk (bool value) {
		if (isLocalPlayer)
			return;

		_animControl.SetBool ("Walk", value);
	}

	/// <summary>
	/// The early return means the animator is only set when the flag actually changes; the new
	/// value reaches the server with the next per-frame update.
	/// </summary>
	public void SetWalk (bool value) {
		if (localWalk == value)
			return;

		localWalk = value;

		_animControl.SetBool ("Walk", value);
	}
}
