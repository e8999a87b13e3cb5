/*
 * Shows a one-button message panel with the given texts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prototype.NetworkLobby
{
    public class LobbyInfoPanel : MonoBehaviour
    {
        public Text infoText;
        public Text buttonText;
        public Button singleButton;

        public void Display(string info, string buttonInfo, UnityAction buttonClbk)
        {
            infoText.text = info;
            buttonText.text = buttonInfo;
            // Clearing old listeners stops callbacks from earlier displays firing again; the
            // button then runs the given callback, if any, and always hides the panel.
            singleButton.onClick.RemoveAllListeners();
            if (buttonClbk != null)
                singleButton.onClick.AddListener(buttonClbk);
            singleButton.onClick.AddListener(() => { this.gameObject.SetActive(false); });

            this.gameObject.SetActive(true);
        }
    }
}
