/*
 * The host program's loop: loads the lobby, turns each typed command into key presses, clicks,
 * remote clients' messages and frames at a fixed 1/30 s, and prints what the screen shows.
 */
using System;
using System.Globalization;
using System.Text;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Session {
    public const float FrameTime = 1 / 30f;

    public readonly Scenes Scenes;

    public Session() {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Scenes = new Scenes();
        SceneManager.LoadScene(Scenes.Lobby);
        Engine.Frame(FrameTime);
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public string Run(string line) {
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            return word.Length == 0 ? "" : Command(word);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
            return "bad arguments: " + line + "\n";
        }
    }

    string Command(string[] word) {
        LobbyManager lobby = LobbyManager.s_Singleton;
        switch (word[0]) {
            case "host":
            case "join":
                Color color = new Color(float.Parse(word[2]), float.Parse(word[3]), float.Parse(word[4]));
                bool join = word[0] == "join";
                if (lobby.isNetworkActive != join) return join ? "no host to join\n" : "already started\n";
                if (join) lobby.OnServerAddPlayer(new NetworkConnection { connectionId = lobby.lobbySlots.Count }, 0);
                else lobby.StartHost();
                LobbyPlayer player = (LobbyPlayer)lobby.lobbySlots[lobby.lobbySlots.Count - 1];
                player.playerName = word[1];
                player.playerColor = color;
                return "";
            case "client":
                lobby.StartClient();
                return "";
            case "ready":
                foreach (NetworkLobbyPlayer slot in lobby.lobbySlots.ToArray()) slot.SendReadyToBeginMessage();
                return "";
            case "keys":
                float seconds = float.Parse(word[2]);
                Engine.Axes["Horizontal"] = Key(word[1], 'd') - Key(word[1], 'a');
                Engine.Axes["Vertical"] = Key(word[1], 'w') - Key(word[1], 's');
                Wait(seconds);
                Engine.Axes.Clear();
                return "";
            case "put":
                return Put(word[1], new Vector3(float.Parse(word[2]), 0, float.Parse(word[3])));
            case "wait":
                Wait(float.Parse(word[1]));
                return "";
            case "click":
                GameObject button = GameObject.Find(word[1] == "return" ? "Return" : word[1] == "info" ? "InfoButton" : "");
                if (button == null) return "no " + word[1] + " button on the screen\n";
                button.GetComponent<Button>().onClick.Invoke();
                return "";
            case "drag":
                Vector2 delta = new Vector2(float.Parse(word[1]), float.Parse(word[2]));
                DraggablePanel panel = Object.FindObjectOfType<DraggablePanel>();
                if (panel == null) return "no panel to drag\n";
                panel.OnDrag(new PointerEventData(Object.FindObjectOfType<EventSystem>()) { delta = delta });
                return "";
            case "show":
                return ConnectionManager.Singleton() == null ? ShowLobby(lobby) : ShowMatch();
            default:
                return "unknown command: " + word[0] + "\n";
        }
    }

    static float Key(string keys, char key) {
        return keys.IndexOf(key) >= 0 ? 1 : 0;
    }

    static void Wait(float seconds) {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) {
            Engine.Frame(FrameTime);
        }
    }

    // A remote client sends its player's position, facing where it walked, and a frame runs.
    static string Put(string name, Vector3 position) {
        PlayerData player = Player(name);
        PlayerSync sync = player == null ? null : player.LocalObject.GetComponent<PlayerSync>();
        if (sync == null || sync.isLocalPlayer) return "no remote player " + name + "\n";
        Vector3 walked = position - sync.transform.position;
        Quaternion facing = walked == Vector3.zero ? sync.transform.rotation : Quaternion.LookRotation(walked);
        sync.connectionToClient.InvokeCommand(sync, "CmdServerUpdate", position, facing, true);
        Wait(FrameTime);
        return "";
    }

    /// <summary>The game player of that name, or null.</summary>
    public static PlayerData Player(string name) {
        PlayerList list = PlayerList.Singleton();
        if (list == null) return null;
        foreach (NetworkInstanceId id in list.GetAllId()) {
            if (list.GetPlayer(id).PlayerName == name) return list.GetPlayer(id);
        }
        return null;
    }

    // -- The screen
    static string ShowLobby(LobbyManager lobby) {
        StringBuilder screen = new StringBuilder();
        foreach (LobbyPlayer player in lobby.lobbySlots) {
            screen.AppendLine($"lobby player {player.playerName} {player.playerColor} {(player.readyToBegin ? "ready" : "not ready")}");
        }
        LobbyCountdownPanel countdown = Object.FindObjectOfType<LobbyCountdownPanel>();
        if (countdown != null) screen.AppendLine("countdown: " + countdown.UIText.text);
        Transform info = lobby.transform.Find("Info");
        LobbyInfoPanel panel = info.GetComponent<LobbyInfoPanel>();
        screen.AppendLine($"info panel {(info.gameObject.activeSelf ? "shown" : "hidden")}: \"{panel.infoText.text}\" [{panel.buttonText.text}] at {info.position}");
        screen.AppendLine("event systems: " + Object.FindObjectsOfType<EventSystem>().Length);
        return screen.ToString();
    }

    string ShowMatch() {
        StringBuilder screen = new StringBuilder();
        PlayerList list = PlayerList.Singleton();
        screen.AppendLine("match " + (Scenes.State.Running ? "running" : "not running"));
        foreach (NetworkInstanceId id in list.GetAllId()) {
            PlayerData data = list.GetPlayer(id);
            Transform player = data.LocalObject.transform;
            Transform panel = Panel(list, data.PlayerName);
            screen.AppendLine($"player {data.PlayerName} {data.Color} at {player.position} facing {player.forward} walk {player.GetComponent<Animator>().GetBool("Walk")}"
                + $" label facing {player.Find("Label").forward}, score {panel.Find("Score").GetComponent<Text>().text} bar {panel.Find("Bar").localScale.x:0.####}"
                + $" {panel.Find("Bar").GetComponent<Image>().color}, controls {(player.GetComponent<PlayerControl>().enabled ? "on" : "off")}"
                + $", camera {(player.Find("Camera").gameObject.activeSelf ? "on" : "off")}");
        }
        foreach (StaticWire wire in Object.FindObjectsOfType<StaticWire>()) {
            screen.AppendLine($"wire {Name(wire.GetOwner())} {Name(wire.GetStartId())} - {Name(wire.GetEndId())}, {Pieces(wire)}"
                + (wire.transform.childCount > 0 && wire.transform.GetChild(0).GetComponent<MeshRenderer>().material.GetInt("_OutlineState") == 1 ? ", charged" : ", not charged"));
        }
        foreach (DynamicWire wire in Object.FindObjectsOfType<DynamicWire>()) {
            screen.AppendLine($"wire {Name(wire.GetOwner())} carried from {Name(wire.GetEndId())}, {Pieces(wire)}");
        }
        foreach (Connector connector in Object.FindObjectsOfType<Connector>()) {
            screen.AppendLine($"{connector.gameObject.name} {(connector.GetComponent<MeshRenderer>().material.GetInt("_ActiveStatus") == 1 ? "lit" : "dark")}");
        }
        if (Camera.main != null) screen.AppendLine($"camera at {Camera.main.transform.position} facing {Camera.main.transform.forward}");
        EndScreen end = Object.FindObjectOfType<EndScreen>();
        if (end != null) {
            screen.AppendLine($"end screen: {end.transform.Find("Name").GetComponent<Text>().text} wins on {end.transform.Find("NamePanel").GetComponent<Image>().color}"
                + (GameObject.Find("Return") != null ? ", return button" : ""));
        }
        return screen.ToString();
    }

    static Transform Panel(PlayerList list, string playerName) {
        Transform panels = list.GetUiPanel();
        for (int i = 0; i < panels.childCount; i++) {
            if (panels.GetChild(i).Find("Name").GetComponent<Text>().text == playerName) return panels.GetChild(i);
        }
        return null;
    }

    static string Pieces(Component wire) {
        Transform t = wire.transform;
        return t.childCount + " pieces" + (t.childCount > 0 ? " in " + t.GetChild(0).GetComponent<MeshRenderer>().material.color : "");
    }

    static string Name(NetworkInstanceId id) {
        GameObject found = ClientScene.FindLocalObject(id);
        return found.GetComponent<PlayerSetup>() != null ? found.GetComponent<PlayerSetup>().PlayerName : found.name;
    }
}
