/*
 * A hidden end-of-game panel that shows one player's name on that player's color, with a return
 * button that is revealed and wired up separately.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

public class EndScreen : MonoBehaviour {
    [SerializeField, Header("Display")] private Image _namePanel;
    [SerializeField] private Text _nameText;

    [SerializeField] private Button _returnButton;

    // --
    void Awake() {
        // Starts hidden along with the return button; the two display methods reveal them.
        gameObject.SetActive(false);
        _returnButton.gameObject.SetActive(false);
    }

    // --
    public void DisplayScreen(NetworkInstanceId netId) {
        // The id must be registered in PlayerList.
        PlayerData data = PlayerList.Singleton().GetPlayer(netId);
        _namePanel.color = data.Color;
        _nameText.text = data.PlayerName;
        gameObject.SetActive(true);
    }

    // --
    public void DisplayReturnButton(UnityAction call) {
        _returnButton.gameObject.SetActive(true);
        // Listeners accumulate, so every call adds one more callback to the button.
        _returnButton.onClick.AddListener(call);
    }
}
