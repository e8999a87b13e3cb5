/*
 * Builds and maintains a physics chain of wire pieces running from a player's object to a
 * connection point, and lengthens the chain as the two ends move apart. SetWire resolves both
 * ends, spawns a jointed connector at each end, lays pieces evenly between them and links
 * everything through SetAnchors. It then starts CheckWire once. CheckWire runs every frame,
 * appends pieces through AddAnchor when the span needs more, and on the server removes the wire
 * when an end disappears. Breaks reported by any WirePiece go through Break, which ignores the
 * owner, raises OnBreak and asks the ConnectionManager to destroy this wire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class DynamicWire : NetworkBehaviour {
    [SerializeField, Header("Prefabs")] private GameObject _wirePrefab;
    [SerializeField] private GameObject _connectPrefab;
    private ConnectionManager _connectionManager;
    private PlayerList _playerList;
    /// <summary>
    /// _playerId is the owner, whose own contact never breaks the wire; _endId identifies the
    /// connection point that attach1 comes from.
    /// </summary>
    private NetworkInstanceId _playerId, _endId;

    // --
    [SerializeField, Header("Connect Values")] private float _maxDistance = 1f;
    /// <summary>
    /// Joints of the current chain. Each frame its piece count is compared with Ceil(distance /
    /// _maxDistance), where _maxDistance is the longest span a single piece covers.
    /// </summary>
    private WireData _currentData = new WireData();
    private Transform attach0, attach1;
    private Color _playerColor = Color.black;

    /// <summary>
    /// Kept so that repeated SetWire calls start the check loop only once.
    /// </summary>
    private Coroutine _wireCheck;

    /// <summary>
    /// Receives the id of the player who broke the wire, or NetworkInstanceId.Invalid when an end
    /// was destroyed.
    /// </summary>
    public Action<NetworkInstanceId> OnBreak;

    void Awake() {
        _connectionManager = ConnectionManager.Singleton();
        _playerList = PlayerList.Singleton();
    }

    // --
    public NetworkInstanceId GetOwner() {
        return _playerId;
    }

    public NetworkInstanceId GetEndId() {
        return _endId;
    }

    // --
    IEnumerator CheckWire() {
        while(true) {

            // End has been destroyed
            if(attach0 == null || attach1 == null) {
                // Unity's null check becomes true once either end's object is destroyed. Only the
                // server requests removal, but every instance ends the loop.
                if(isServer) {
                    Break(NetworkInstanceId.Invalid);
                }
                break;
            }

            float distance = Vector3.Distance(attach0.position, attach1.position);
            // Example: a distance of 2.3 with _maxDistance 1 gives Ceil(2.3) = 3 pieces.
            int wireCount = (int)Mathf.Ceil(distance / _maxDistance);

            // When distance goes up, add wires
            if(wireCount > _currentData.Count()) {
                // Only growth is handled here; when the ends move closer, the existing pieces
                // stay.
                int addWires = wireCount - _currentData.Count();
                for(int i = 0; i < addWires; i++) {
                    AddAnchor(_currentData);
                }
            }
            // Resumes on the next frame.
            yield return null;
        }
    }

    #region Wire Methods
    // --
    void Break(NetworkInstanceId playerId) {
        // Contact by the owning player is ignored, so the wire breaks only on other ids.
        if(playerId == _playerId)
            return;
        if(OnBreak != null) {
            OnBreak(playerId);
        }
        // Removal is requested through the ConnectionManager using this wire's network id.
        _connectionManager.DestroyDynamicWire(netId);
    }

    // --
    public void SetWire(NetworkInstanceId playerId, NetworkInstanceId endId) {
        _playerId = playerId;
        _endId = endId;

        _playerColor = _playerList.GetPlayer(_playerId).Color;

        attach0 = _playerList.GetPlayer(playerId).LocalObject.transform;
        attach1 = _connectionManager.GetConnectionPoint(_endId).GetConnection();

        // Destroys the connectors and pieces from any earlier call before rebuilding.
        _currentData.Clear();

        // Distance
        float distance = Vector3.Distance(attach0.position, attach1.position);
        int wireCount = (int)Mathf.Ceil(distance / _maxDistance);

        // Start
        GameObject start = Instantiate(_connectPrefab, attach0.position, Quaternion.identity, attach0);
        // Each connector is parented to its end object so it follows that object; the pieces are
        // parented to this wire instead.
        ConfigurableJoint startJoint = start.GetComponent<ConfigurableJoint>();
        _currentData.StartJoint = startJoint;

        // End
        GameObject end = Instantiate(_connectPrefab, attach1.position, Quaternion.identity, attach1);
        ConfigurableJoint endJoint = end.GetComponent<ConfigurableJoint>();
        _currentData.EndJoint = endJoint;

        for(int i = 0; i < wireCount; i++) {
            // A single piece sits halfway along.
            float delta = wireCount > 1 ? (float)i / (wireCount - 1) : .5f;
            // Example: with 3 pieces the deltas are 0, 0.5 and 1, so the first and last pieces sit
            // exactly at the two ends.
            Vector3 pos = Vector3.Lerp(attach0.position, attach1.position, delta);
            Vector3 forward = (attach1.position - attach0.position).normalized;

            GameObject wireObj = Instantiate(_wirePrefab, pos, Quaternion.identity, transform);
            wireObj.GetComponent<MeshRenderer>().material.color = _playerColor;
            wireObj.transform.forward = forward;

            // Every piece reports its breaks to this wire.
            wireObj.GetComponent<WirePiece>().OnBreak += Break;

            ConfigurableJoint wireJoint = wireObj.GetComponent<ConfigurableJoint>();
            _currentData.PartJoints.Add(wireJoint);
        }
        // The chain is linked only after all pieces exist, because each joint points at the next
        // piece.
        SetAnchors(_currentData);

        if(_wireCheck == null) {
            _wireCheck = StartCoroutine(CheckWire());
        }


    }

    // --
    void SetAnchors(WireData data) {
        // A zero distance yields zero pieces, and in that case nothing is linked.
        if(data.Count() <= 0) return;

        data.StartJoint.connectedBody = data.PartJoints[0].GetComponent<Rigidbody>();
        data.StartJoint.anchor = Vector3.zero;
        // Chain order is start connector, pieces 0..n-1, end connector. Each piece's +0.5 z anchor
        // meets the next body's -0.5 z anchor.
        data.StartJoint.connectedAnchor = new Vector3(0, 0, -.5f);

        for(int i = 0; i < data.Count(); i++) {
            ConfigurableJoint joint = data.PartJoints[i];
            if(i == data.Count() - 1) {
                // The last piece joins the end connector at the connector's origin.
                joint.connectedBody = data.EndJoint.GetComponent<Rigidbody>();
                joint.anchor = new Vector3(0, 0, .5f);
                joint.connectedAnchor = Vector3.zero;
            }
            else {
                joint.connectedBody = data.PartJoints[i + 1].GetComponent<Rigidbody>();
                joint.anchor = new Vector3(0, 0, .5f);
                joint.connectedAnchor = new Vector3(0, 0, -.5f);
            }
        }
    }

    // --
    void AddAnchor(WireData data) {
        // The new piece spawns at attach1, aimed along the start-to-end connector direction, and
        // is appended after the current last piece. SetAnchors then relinks the whole chain, so
        // the old last piece now joins the new piece and the new piece joins the end connector.
        Vector3 dir = data.EndJoint.transform.position - data.StartJoint.transform.position;

        GameObject wireObj = Instantiate(_wirePrefab, attach1.position, Quaternion.identity, transform);
        wireObj.GetComponent<MeshRenderer>().material.color = _playerColor;
        wireObj.transform.forward = dir.normalized;

        wireObj.GetComponent<WirePiece>().OnBreak += Break;

        ConfigurableJoint wireJoint = wireObj.GetComponent<ConfigurableJoint>();
        _currentData.PartJoints.Add(wireJoint);

        if(_playerColor != Color.black) {
            wireObj.GetComponent<MeshRenderer>().material.color = _playerColor;
        }
        SetAnchors(data);
    }
    #endregion

    // --
    void OnDestroy() {
        // This also removes the connectors, which are parented to the end objects and not to this
        // object.
        _currentData.Clear();
    }
}
