/*
 * Stand-in for Unity's UNet in host mode, with no transport: ids, spawning, behaviours, the
 * network manager and the lobby manager. On the host a ClientRpc or Command is a plain call; a
 * hooked SyncVar calls its hook once a frame when it has changed. A remote client is a
 * connection of the host's whose commands the host program delivers; a client started alone
 * reaches no host, so its connection ends at once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId {
        readonly uint m_Value;

        public NetworkInstanceId(uint value) {
            m_Value = value;
        }

        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);

        public uint Value { get { return m_Value; } }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }

        public override bool Equals(object other) { return other is NetworkInstanceId id && id == this; }
        public override int GetHashCode() { return (int)m_Value; }
        public override string ToString() { return m_Value.ToString(); }
    }

    public sealed class NetworkSettingsAttribute : Attribute {
        public int channel;
        public float sendInterval;
    }

    public sealed class SyncVarAttribute : Attribute {
        public string hook;
    }

    public sealed class ClientRpcAttribute : Attribute {
        public int channel;
    }

    public sealed class CommandAttribute : Attribute { }

    public sealed class ServerAttribute : Attribute { }

    /// <summary>Added by spawning: the object's id and the connection that owns it.</summary>
    public class NetworkIdentity : Component {
        public NetworkInstanceId netId { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour {
        static readonly Dictionary<Type, List<FieldInfo>> s_HookedFields = new Dictionary<Type, List<FieldInfo>>();
        readonly Dictionary<FieldInfo, object> m_SyncValues = new Dictionary<FieldInfo, object>();

        NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }

        /// <summary>
        /// Any object that has a NetworkIdentity counts as server here; in UNet, isServer is true
        /// only while the object is spawned on an active server.
        /// </summary>
        public bool isServer { get { return identity != null; } }
        public bool isLocalPlayer { get { return isServer && identity.isLocalPlayer; } }
        public NetworkInstanceId netId { get { return isServer ? identity.netId : new NetworkInstanceId(); } }
        public NetworkConnection connectionToClient { get { return isServer ? identity.connectionToClient : null; } }

        internal void CheckSyncVars() {
            if (!isServer) return;
            foreach (FieldInfo field in HookedFields(GetType())) {
                object value = field.GetValue(this), old;
                bool known = m_SyncValues.TryGetValue(field, out old);
                m_SyncValues[field] = value;
                if (known && !Equals(old, value)) Send(field.GetCustomAttribute<SyncVarAttribute>().hook, value);
            }
        }

        static List<FieldInfo> HookedFields(Type type) {
            List<FieldInfo> fields;
            if (!s_HookedFields.TryGetValue(type, out fields)) {
                fields = new List<FieldInfo>();
                for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        SyncVarAttribute sync = f.GetCustomAttribute<SyncVarAttribute>();
                        if (sync != null && sync.hook != null) fields.Add(f);
                    }
                }
                s_HookedFields[type] = fields;
            }
            return fields;
        }
    }

    public class NetworkConnection {
        /// <summary>0 is the host's own client.</summary>
        public int connectionId;

        /// <summary>Delivers this client's command to an object it owns; false when it may not.</summary>
        public bool InvokeCommand(NetworkBehaviour target, string cmdName, params object[] args) {
            MethodInfo method = Engine.FindMethod(target.GetType(), cmdName);
            if (target.connectionToClient != this || method == null || !method.IsDefined(typeof(CommandAttribute))) return false;
            target.Send(cmdName, args);
            return true;
        }
    }

    public class NetworkServer {
        internal static uint s_NextId;
        internal static readonly Dictionary<NetworkInstanceId, GameObject> s_Objects = new Dictionary<NetworkInstanceId, GameObject>();

        public static void Spawn(GameObject obj) {
            Spawn(obj, null);
        }

        /// <summary>
        /// Always returns true. Unlike UNet, which refuses an object without a NetworkIdentity and
        /// returns false, this stub adds one.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) {
            Spawn(player, conn).isLocalPlayer = conn.connectionId == 0;
            return true;
        }

        /// <summary>Spawns the active objects of a loaded scene that have a NetworkBehaviour.</summary>
        public static bool SpawnObjects() {
            foreach (GameObject go in Object.s_Objects.ToArray()) {
                if (go.activeInHierarchy && go.GetComponent<NetworkBehaviour>() != null && go.GetComponent<NetworkIdentity>() == null) Spawn(go);
            }
            return true;
        }

        static NetworkIdentity Spawn(GameObject obj, NetworkConnection conn) {
            // Spawning adds a missing NetworkIdentity where UNet rejects the object; an object
            // already spawned keeps its id but takes the new owner.
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            if (identity.netId.Value == 0) {
                identity.netId = new NetworkInstanceId(++s_NextId);
                s_Objects[identity.netId] = obj;
            }
            identity.connectionToClient = conn;
            return identity;
        }
    }

    public class ClientScene {
        public static GameObject FindLocalObject(NetworkInstanceId netId) {
            GameObject obj;
            NetworkServer.s_Objects.TryGetValue(netId, out obj);
            return obj;
        }
    }

    /// <summary>One manager lives at a time: a later one destroys itself on waking.</summary>
    public class NetworkManager : MonoBehaviour {
        public static NetworkManager singleton;
        internal static readonly List<Transform> s_StartPositions = new List<Transform>();
        static int s_StartPositionIndex;

        public bool isNetworkActive;

        void Awake() {
            if (singleton != null && singleton != this) {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>Server and local client: the local connection adds its player.</summary>
        public void StartHost() {
            isNetworkActive = true;
            OnServerAddPlayer(new NetworkConnection(), 0);
        }

        public void StartClient() {
            isNetworkActive = true;
            OnClientDisconnect(new NetworkConnection());
        }

        public void StopClient() {
            isNetworkActive = false;
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) {
            StopClient();
        }

        /// <summary>
        /// The body is empty here, so a plain NetworkManager adds no player. UNet's default
        /// instantiates playerPrefab at a start position and adds it for the connection.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }

        public virtual void ServerChangeScene(string newSceneName) {
            // Start positions are cleared before the load, rather than being unregistered by each
            // NetworkStartPosition as UNet does when it is destroyed.
            s_StartPositions.Clear();
            s_StartPositionIndex = 0;
            SceneManager.LoadScene(newSceneName);
            NetworkServer.SpawnObjects();
        }

        public static void RegisterStartPosition(Transform start) {
            s_StartPositions.Add(start);
        }

        public Transform GetStartPosition() {
            // Always picks round-robin, and with no positions registered the modulo by zero
            // throws; UNet picks by its spawn method and returns null when there are none.
            return s_StartPositions[s_StartPositionIndex++ % s_StartPositions.Count];
        }
    }

    public class NetworkStartPosition : MonoBehaviour {
        void Awake() {
            NetworkManager.RegisterStartPosition(transform);
        }
    }

    /// <summary>
    /// Each connection gets a lobby player, kept across scenes; when all are ready the play scene
    /// loads and each gets a game player; the lobby scene brings them back not ready.
    /// </summary>
    public class NetworkLobbyManager : NetworkManager {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene;
        public string playScene;
        public List<NetworkLobbyPlayer> lobbySlots = new List<NetworkLobbyPlayer>();

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) {
            NetworkLobbyPlayer player = Instantiate(lobbyPlayerPrefab);
            DontDestroyOnLoad(player.gameObject);
            lobbySlots.Add(player);
            NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
        }

        public virtual void OnLobbyServerPlayersReady() {
            ServerChangeScene(playScene);
        }

        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) {
            return true;
        }

        public override void ServerChangeScene(string newSceneName) {
            base.ServerChangeScene(newSceneName);
            foreach (NetworkLobbyPlayer player in lobbySlots) {
                if (newSceneName == lobbyScene) {
                    player.readyToBegin = false;
                }
                else if (newSceneName == playScene) {
                    Transform start = GetStartPosition();
                    GameObject gamePlayer = Instantiate(gamePlayerPrefab, start.position, start.rotation);
                    if (OnLobbyServerSceneLoadedForPlayer(player.gameObject, gamePlayer)) {
                        NetworkServer.AddPlayerForConnection(player.connectionToClient, gamePlayer, 0);
                    }
                }
            }
        }

        public void ServerReturnToLobby() {
            ServerChangeScene(lobbyScene);
        }

        internal void CheckReadyToBegin() {
            foreach (NetworkLobbyPlayer player in lobbySlots) {
                if (!player.readyToBegin) return;
            }
            OnLobbyServerPlayersReady();
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour {
        public bool readyToBegin { get; set; }

        public void SendReadyToBeginMessage() {
            if (readyToBegin) return;
            readyToBegin = true;
            ((NetworkLobbyManager)NetworkManager.singleton).CheckReadyToBegin();
        }
    }
}
