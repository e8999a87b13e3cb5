/*
 * Passes the breaking player's id to any attached handler, and otherwise does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WirePiece : MonoBehaviour {

	public System.Action <NetworkInstanceId> OnBreak;

	public void Break (NetworkInstanceId playerId) {
		if (OnBreak != null)
			OnBreak.Invoke (playerId);
	}

}
