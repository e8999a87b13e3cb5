/*
 * Builds a fixed physics chain of wire pieces between two connection points for an owning player,
 * colored in that player's color. SetWire resolves both points, spawns a jointed connector
 * parented to each point, lays evenly spaced pieces between them under this object, and links the
 * chain through SetAnchors. Nothing here changes the piece count after SetWire runs. Breaks
 * reported by any piece go through Break, and RpcSetCharged toggles an outline on every piece.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

public class StaticWire : NetworkBehaviour {
    [SerializeField, Header("Prefabs")] private GameObject _wirePrefab;
    [SerializeField] private GameObject _connectPrefab;

    // --
    private ConnectionManager _connectionManager;
    private PlayerList _playerList;
    /// <summary>
    /// _startId and _endId name the connection points; _playerId is the owner, whose own contact
    /// Break ignores.
    /// </summary>
    private NetworkInstanceId _startId, _endId, _playerId;

    // --
    [SerializeField, Header("Connect Values")] private float _maxDistance = 1f;
    /// <summary>
    /// Joints of the current chain. SetWire sizes the chain as Ceil(distance / _maxDistance).
    /// </summary>
    private WireData _currentData = new WireData();

    /// <summary>
    /// Receives the id of the breaking player before the wire is destroyed.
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

    public NetworkInstanceId GetStartId() {
        return _startId;
    }

    public NetworkInstanceId GetEndId() {
        return _endId;
    }

    #region Wire Methods
    // --
    void Break(NetworkInstanceId playerId) {
        if(playerId == _playerId)
            return;
        if(OnBreak != null) {
            OnBreak(playerId);
        }
        // Removal is requested from the ConnectionManager using this wire's network id.
        _connectionManager.DestroyStaticWire(netId);
    }

    // --
    [ClientRpc]
    public void RpcSetCharged(bool value) {
        // Runs on every client. The shader int is 1 when charged and 0 otherwise, and it is
        // applied to the material of every current piece.
        int state = 0;
        if(value)
            state = 1;
        for(int i = 0; i < _currentData.Count(); i++) {
            _currentData.PartJoints[i].GetComponent<MeshRenderer>().material.SetInt("_OutlineState", state);
        }
    }

    public void SetWire(NetworkInstanceId startId, NetworkInstanceId endId, NetworkInstanceId playerId) {
        _startId = startId;
        _endId = endId;
        _playerId = playerId;

        // The owner, start and end ids must all resolve in PlayerList and ConnectionManager.
        Color playerColor = _playerList.GetPlayer(_playerId).Color;

        ConnectionPoint start = _connectionManager.GetConnectionPoint(startId);
        ConnectionPoint end = _connectionManager.GetConnectionPoint(endId);

        Vector3 startPos = start.GetConnection().position;
        Vector3 endPos = end.GetConnection().position;

        // Clear old data
        _currentData.Clear();

        // Distance
        float distance = Vector3.Distance(startPos, endPos);
        // Example: points 4.5 apart with _maxDistance 2 give Ceil(2.25) = 3 pieces, placed at
        // deltas 0, 0.5 and 1.
        int wireCount = (int)Mathf.Ceil(distance / _maxDistance);

        // Start
        GameObject startObj = Instantiate(_connectPrefab, startPos, Quaternion.identity, start.GetConnection());
        // Each connector follows the connection point it is parented to.
        ConfigurableJoint startJoint = startObj.GetComponent<ConfigurableJoint>();
        _currentData.StartJoint = startJoint;

        // End
        GameObject endObj = Instantiate(_connectPrefab, endPos, Quaternion.identity, end.GetConnection());
        ConfigurableJoint endJoint = endObj.GetComponent<ConfigurableJoint>();
        _currentData.EndJoint = endJoint;

        for(int i = 0; i < wireCount; i++) {

            // A wire of a single piece sits halfway along.
            float delta = wireCount > 1 ? (float)i / (wireCount - 1) : .5f;
            Vector3 pos = Vector3.Lerp(startPos, endPos, delta);
            Vector3 forward = (endPos - startPos).normalized;

            GameObject wireObj = Instantiate(_wirePrefab, pos, Quaternion.identity, transform);
            wireObj.GetComponent<MeshRenderer>().material.color = playerColor;
            wireObj.transform.forward = forward;

            // Each piece reports its breaks to this wire.
            wireObj.GetComponent<WirePiece>().OnBreak += Break;

            ConfigurableJoint wireJoint = wireObj.GetComponent<ConfigurableJoint>();
            _currentData.PartJoints.Add(wireJoint);
        }
        SetAnchors(_currentData);
    }

    // --
    void SetAnchors(WireData data) {
        // A zero distance yields zero pieces, and in that case no joints are linked.
        if(data.Count() <= 0) return;

        data.StartJoint.connectedBody = data.PartJoints[0].GetComponent<Rigidbody>();
        data.StartJoint.anchor = Vector3.zero;
        // Chain order is start connector, pieces 0..n-1, end connector. Each piece's +0.5 z anchor
        // meets the next body's -0.5 z anchor.
        data.StartJoint.connectedAnchor = new Vector3(0, 0, -.5f);

        for(int i = 0; i < data.Count(); i++) {
            ConfigurableJoint joint = data.PartJoints[i];
            if(i == data.Count() - 1) {
                joint.connectedBody = data.EndJoint.GetComponent<Rigidbody>();
                joint.anchor = new Vector3(0, 0, .5f);
                joint.connectedAnchor = Vector3.zero;
            } else {
                joint.connectedBody = data.PartJoints[i +1].GetComponent<Rigidbody>();
                joint.anchor = new Vector3(0, 0, .5f);
                joint.connectedAnchor = new Vector3(0, 0, -.5f);
            }
        }
    }
    #endregion

    // --
    void OnDestroy() {
        // This also removes the connectors, which live under the connection points rather than
        // under this object.
        _currentData.Clear();
    }
}
