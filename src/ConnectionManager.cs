/*
 * Runs the match on the server. After a short delay it starts the game on every peer. Then, once
 * per score interval, it clears the connector lights, traces each player's static wires outward
 * from every generator to count powered points, relights what it reaches and raises scores. New
 * scores go to clients by RPC, and both sides ease toward them with the same interpolation
 * coroutine. The server ends the match when an eased score reaches the cap. Generators and
 * connectors register by network id, while wires are spawned on the server and registered on each
 * client when the creation RPC finds them locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;


/// <summary>
/// RPCs here use channel 0 unless they override it, as the score sync does with channel 1.
/// </summary>
[NetworkSettings(channel = 0)]
public class ConnectionManager : NetworkBehaviour {
    [Header("GameState")]
    [SerializeField]
    private GameState _state;
    [Header("Score")]
    [SerializeField]
    private float _maxScore = 10000;
    [SerializeField]
    private float _scoreInterval = 0.5f;
    [SerializeField]
    private float _scoreMultiplier = 15;
    [Header("Prefabs")]
    [SerializeField]
    private GameObject _staticWire;
    [SerializeField]
    private GameObject _dynamicWire;
    [Header("EndScreen")]
    [SerializeField]
    private EndScreen _endScreen;

    /// <summary>
    /// Shared instance returned by Singleton(); a second component runs Destroy(this) on itself in
    /// Awake.
    /// </summary>
    private static ConnectionManager _instance;
    /// <summary>
    /// Lookup tables keyed by network id. Generators and connectors are added with Add, so
    /// registering the same id twice throws. Wire registration skips ids it already holds.
    /// </summary>
    private Dictionary<NetworkInstanceId, Generator> _generators;
    private Dictionary<NetworkInstanceId, Connector> _connectors;
    private Dictionary<NetworkInstanceId, StaticWire> _staticConnections;
    private Dictionary<NetworkInstanceId, DynamicWire> _dynamicConnections;
    private PlayerList _playerList;

    // Use this for initialization
    void Awake() {
        // The state stays stopped until the server's scoring loop starts the game.
        _state.Stop();
        if (_instance == null) {
            _instance = this;
        }
        else {
            Destroy(this);
        }
        _generators = new Dictionary<NetworkInstanceId, Generator>();
        _connectors = new Dictionary<NetworkInstanceId, Connector>();
        _staticConnections = new Dictionary<NetworkInstanceId, StaticWire>();
        _dynamicConnections = new Dictionary<NetworkInstanceId, DynamicWire>();
    }

    // Use this for initialization
    void Start() {
        _playerList = PlayerList.Singleton();
        if (isServer) {
            // Only the server scores; clients receive the results through RPCs.
            StartCoroutine(CheckConnections());
        }
    }

    [Server]
    IEnumerator CheckConnections() {
        // Waits two seconds, then starts the game on the server and all clients before the first
        // scoring pass.
        yield return new WaitForSeconds(2);
        SetGameState(true);
        while (true) {
            // All new scores are computed from the current values before any easing coroutine
            // starts, so every increment comes from the same snapshot.
            Dictionary<NetworkInstanceId, float> newScore = new Dictionary<NetworkInstanceId, float>();
            List<NetworkInstanceId> players = _playerList.GetAllId();

            // Clearing every connector first means only connectors reached again in this pass stay
            // lit.
            DisableAllConnectors();
            for (int i = 0; i < players.Count; i++) {
                NetworkInstanceId id = players[i];
                int connections = GetPlayerConnections(id);
                float currentScore = _playerList.GetPlayer(id).Score;
                // Example: 2 powered points and a score of 100 give 100 + 2 × 15 × 0.5 = 115.
                newScore.Add(players[i], currentScore + connections * _scoreMultiplier * _scoreInterval);
            }
            for (int i = 0; i < players.Count; i++) {
                NetworkInstanceId id = players[i];
                // Clients and the server ease toward the same target, but only the server's easing
                // can trigger EndGame.
                RpcSyncScores(id, newScore[id]);
                StartCoroutine(IncreaseScore(id, newScore[id]));
            }

            yield return new WaitForSeconds(_scoreInterval);
        }
    }

    //Set the state of the game by :
    // - start the game if the value is true
    // - stop the game if the value if false
    [Server]
    void SetGameState(bool value) {
        if (value) {
            _state.Start();
        }
        else {
            _state.Stop();
        }
        // The server applies the state locally, then mirrors it to the clients.
        RpcSetGameState(value);
    }
    [ClientRpc]
    void RpcSetGameState(bool value) {
        if (value) {
            _state.Start();
        }
        else {
            _state.Stop();
        }
    }

    // Sync and Increase the score from the players
    [ClientRpc(channel = 1)]
    void RpcSyncScores(NetworkInstanceId netId, float targetScore) {
        StartCoroutine(IncreaseScore(netId, targetScore));
    }
    /// <summary>
    /// Eases a player's score from its present value to targetScore over one score interval,
    /// stepping once per frame. Example: going from 100 to 115, after 0.25 s of a 0.5 s interval
    /// the score shows 107.5. The assignment after the loop lands exactly on the target.
    /// </summary>
    IEnumerator IncreaseScore(NetworkInstanceId netId, float targetScore) {
        float timer = 0;
        PlayerData current = _playerList.GetPlayer(netId);
        float previousScore = current.Score;
        while (timer < _scoreInterval) {
            timer += Time.deltaTime;
            float percent = timer / _scoreInterval;
            float currentScore = Mathf.Lerp(previousScore, targetScore, percent);
            // Only the server decides the winner. If the eased score crosses the cap, EndGame runs
            // and the score is clamped. EndGame's StopAllCoroutines keeps this coroutine from
            // resuming after its next yield.
            if (isServer) {
                if (currentScore >= _maxScore) {
                    EndGame(netId);
                    currentScore = _maxScore;
                }
            }
            current.Score = currentScore;
            yield return null;
        }
        current.Score = targetScore;
    }

    // End of the game display all the player's scores and the button to return to the lobby
    [Server]
    void EndGame(NetworkInstanceId winnerId) {
        // StopAllCoroutines halts the scoring loop and every easing coroutine on the server.
        // RpcEndGame does the same on clients after pinning the winner's score.
        SetGameState(false);
        StopAllCoroutines();
        RpcEndGame(winnerId);
        RpcDisplayEndScreen(winnerId);
    }
    [ClientRpc]
    void RpcDisplayEndScreen(NetworkInstanceId netId) {
        DisplayEndScreen(netId);
    }
    /// <summary>
    /// Every peer shows the end screen, but only the server gets the return button, because
    /// ReturnToLobby is server-only.
    /// </summary>
    void DisplayEndScreen(NetworkInstanceId netId) {
        _endScreen.DisplayScreen(netId);
        if (isServer) {
            _endScreen.DisplayReturnButton(ReturnToLobby);
        }
    }

    // Function to return to lobby (only server can call it)
    [Server]
    void ReturnToLobby() {
        Prototype.NetworkLobby.LobbyManager.s_Singleton.ServerReturnToLobby();
    }

    [ClientRpc]
    void RpcEndGame(NetworkInstanceId winnerId) {
        PlayerData winner = _playerList.GetPlayer(winnerId);
        winner.Score = _maxScore;
        StopAllCoroutines();
    }

    // Create wire's prefab (only server can call it)
    [Server]
    public void CreateDynamicConnection(NetworkInstanceId playerId, NetworkInstanceId conn0) {
        // Each player holds at most one dynamic wire; any existing one is destroyed before the new
        // one is made.
        DynamicWire wire = GetPlayerWire(playerId);
        if (wire != null) {
            DestroyDynamicWire(wire.netId);
        }
        GameObject newWire = Instantiate<GameObject>(_dynamicWire, transform);
        DynamicWire wireReference = newWire.GetComponent<DynamicWire>();
        // The wire is spawned before the RPC so clients can resolve it by netId when the RPC
        // arrives.
        NetworkServer.Spawn(newWire);

        RpcCreateDynamicConnection(wireReference.netId, playerId, conn0);
    }
    [ClientRpc]
    public void RpcCreateDynamicConnection(NetworkInstanceId wireId, NetworkInstanceId playerId, NetworkInstanceId conn0) {
        // Finds the spawned wire locally, registers it, then binds it to its owner and first
        // connection point.
        GameObject newWire = ClientScene.FindLocalObject(wireId);
        DynamicWire wireReference = newWire.GetComponent<DynamicWire>();
        RegisterDynamicWire(wireReference.netId, wireReference);
        wireReference.SetWire(playerId, conn0);
    }

    // Create wire's prefab (only server can call it)
    [Server]
    public void CreateStaticConnection(NetworkInstanceId playerId, NetworkInstanceId conn0, NetworkInstanceId conn1) {
        // A wire the same owner already has between the same two points, in either direction, is
        // not created again.
        if (CheckSimilarConnection(conn0, conn1, playerId)) {
            return;
        }

        GameObject newWire = Instantiate<GameObject>(_staticWire, transform);
        StaticWire wireReference = newWire.GetComponent<StaticWire>();
        NetworkServer.Spawn(newWire);
        RpcCreateStaticConnection(wireReference.netId, playerId, conn0, conn1);
    }
    [ClientRpc]
    public void RpcCreateStaticConnection(NetworkInstanceId wireId, NetworkInstanceId playerId, NetworkInstanceId conn0, NetworkInstanceId conn1) {
        GameObject newWire = ClientScene.FindLocalObject(wireId);
        StaticWire wireReference = newWire.GetComponent<StaticWire>();
        RegisterStaticWire(wireReference.netId, wireReference);
        wireReference.SetWire(conn0, conn1, playerId);
    }

    public void RegisterGenerator(NetworkInstanceId netId, Generator generator) {
        _generators.Add(netId, generator);
    }
    public void RegisterConnector(NetworkInstanceId netId, Connector connector) {
        _connectors.Add(netId, connector);
    }
    /// <summary>
    /// Returns null for ids that are not registered generators.
    /// </summary>
    public Generator GetGenerator(NetworkInstanceId netId) {
        if (!_generators.ContainsKey(netId)) {
            return null;
        }
        return _generators[netId];
    }

    public void RegisterStaticWire(NetworkInstanceId netId, StaticWire wire) {
        if (!_staticConnections.ContainsKey(netId)) {
            _staticConnections.Add(netId, wire);
        }
    }
    /// <summary>
    /// Destroys the wire's object and drops its entry; unknown ids are ignored.
    /// </summary>
    [Server]
    public void DestroyStaticWire(NetworkInstanceId netId) {
        if (_staticConnections.ContainsKey(netId)) {
            StaticWire wire = _staticConnections[netId];
            Destroy(wire.gameObject);
            _staticConnections.Remove(netId);
        }
    }

    public void RegisterDynamicWire(NetworkInstanceId netId, DynamicWire wire) {
        if (!_dynamicConnections.ContainsKey(netId)) {
            _dynamicConnections.Add(netId, wire);
        }
    }
    [Server]
    public void DestroyDynamicWire(NetworkInstanceId netId) {
        if (_dynamicConnections.ContainsKey(netId)) {
            DynamicWire wire = _dynamicConnections[netId];
            Destroy(wire.gameObject);
            _dynamicConnections.Remove(netId);
        }
    }

    void RpcDestroy(NetworkInstanceId id) {
        Destroy(ClientScene.FindLocalObject(id));
    }

    /// <summary>
    /// Generators are checked first, so an id found in both tables resolves to the generator.
    /// Unknown ids return null.
    /// </summary>
    public ConnectionPoint GetConnectionPoint(NetworkInstanceId netId) {
        if (_generators.ContainsKey(netId)) {
            return _generators[netId];
        }
        else if (_connectors.ContainsKey(netId)) {
            return _connectors[netId];
        }
        return null;
    }

    public Connector GetConnector(NetworkInstanceId netId) {
        if (!_connectors.ContainsKey(netId)) {
            return null;
        }
        return _connectors[netId];
    }
    /// <summary>
    /// Linear scan that returns the first dynamic wire owned by the player, or null.
    /// </summary>
    public DynamicWire GetPlayerWire(NetworkInstanceId playerId) {
        List<NetworkInstanceId> wires = new List<NetworkInstanceId>(_dynamicConnections.Keys);
        for (int i = 0; i < wires.Count; i++) {
            NetworkInstanceId id = wires[i];
            if (_dynamicConnections[id].GetOwner() == playerId) {
                return _dynamicConnections[id];
            }
        }
        return null;
    }
    bool CheckSimilarConnection(NetworkInstanceId end0, NetworkInstanceId end1, NetworkInstanceId playerId) {
        List<NetworkInstanceId> wires = new List<NetworkInstanceId>(_staticConnections.Keys);
        for (int i = 0; i < wires.Count; i++) {
            StaticWire wire = _staticConnections[wires[i]];
            if (wire.GetStartId() == end0 && wire.GetEndId() == end1 && wire.GetOwner() == playerId) {
                return true;
            }
            if (wire.GetEndId() == end0 && wire.GetStartId() == end1 && wire.GetOwner() == playerId) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Counts the distinct non-generator points this player powers. It narrows the static wires to
    /// the player's own and unlights them, then flood-fills from each generator and counts what it
    /// reached. A point reached from two generators counts once for each. Example: wires G–A and
    /// A–B give the visited list [G, A, B], and since G is a generator the result is 2.
    /// </summary>
    int GetPlayerConnections(NetworkInstanceId playerId) {
        List<NetworkInstanceId> generators = new List<NetworkInstanceId>(_generators.Keys);
        int connections = 0;

        // This list ends up holding the ids of this player's static wires. Walking it backwards
        // keeps RemoveAt from skipping entries.
        List<NetworkInstanceId> playerWires = new List<NetworkInstanceId>(_staticConnections.Keys);
        for (int i = playerWires.Count - 1; i >= 0; i--) {
            if (_staticConnections[playerWires[i]].GetOwner() != playerId) {
                playerWires.RemoveAt(i);
            }
            else {
                // Owned wires are unlit here and lit again only if a generator reaches them below.
                _staticConnections[playerWires[i]].RpcSetCharged(false);
            }
        }
        for (int i = 0; i < generators.Count; i++) {
            NetworkInstanceId gen = generators[i];
            List<NetworkInstanceId> connection = new List<NetworkInstanceId>(playerWires);
            List<NetworkInstanceId> visitList = new List<NetworkInstanceId>();
            visitList = GeneratorConnections(gen, connection, visitList);
            List<NetworkInstanceId> toIgnore = new List<NetworkInstanceId>();
            for (int z = 0; z < visitList.Count; z++) {
                // Generators are skipped and duplicates dropped, so only non-generator points add
                // to the count.
                if (toIgnore.Contains(visitList[z]) || GetGenerator(visitList[z]) != null) {
                    continue;
                }
                toIgnore.Add(visitList[z]);
            }
            connections += toIgnore.Count;
        }
        return connections;
    }
    /// <summary>
    /// Depth-first walk over the given wires. Every wire touching netId is lit, along with any
    /// connector at either end. Each newly seen end is added to the visited list before recursing
    /// from it, which stops cycles. Returns the visited ids, including the starting generator.
    /// </summary>
    List<NetworkInstanceId> GeneratorConnections(NetworkInstanceId netId, List<NetworkInstanceId> connections, List<NetworkInstanceId> visitList) {
        List<NetworkInstanceId> visited = new List<NetworkInstanceId>(visitList);
        for (int i = 0; i < connections.Count; i++) {
            NetworkInstanceId start = _staticConnections[connections[i]].GetStartId();
            NetworkInstanceId end = _staticConnections[connections[i]].GetEndId();
            if (start == netId || end == netId) {
                _staticConnections[connections[i]].RpcSetCharged(true);
                Connector toLit = GetConnector(start);
                if (toLit != null) {
                    toLit.RpcSetCharged(true);
                }
                toLit = GetConnector(end);
                if (toLit != null) {
                    toLit.RpcSetCharged(true);
                }
                if (!visited.Contains(start)) {
                    visited.Add(start);
                    visited = GeneratorConnections(start, connections, visited);
                }
                if (!visited.Contains(end)) {
                    visited.Add(end);
                    visited = GeneratorConnections(end, connections, visited);
                }
            }
        }
        return visited;
    }

    // Turn off all the player connector lights (only server can call it)
    [Server]
    void DisableAllConnectors() {
        // Sends an unlit state to every registered connector, regardless of which player's wires
        // reach it.
        List<NetworkInstanceId> keys = new List<NetworkInstanceId>(_connectors.Keys);
        for (int i = 0; i < keys.Count; i++) {
            _connectors[keys[i]].RpcSetCharged(false);
        }
    }

    // Others
    public static ConnectionManager Singleton() {
        // Returns null until an instance has run Awake.
        return _instance;
    }
}
