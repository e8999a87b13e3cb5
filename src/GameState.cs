/*
 * A shared asset that records whether the game is running and raises an event whenever Start or
 * Stop sets that flag.
 */
using UnityEngine;
using UnityEngine.Networking;

[CreateAssetMenu(fileName = "newGameState")]
public class GameState : ScriptableObject {
    public System.Action OnStarted;
    public System.Action OnStopped;

    /// <summary>
    /// PlayerControl reads this every frame to gate input.
    /// </summary>
    public bool Running;

    // --
    public void Stop() {
        Running = false;
        if(OnStopped != null) {
            OnStopped();
        }
    }

    // --
    public void Start() {
        Running = true;
        if(OnStarted != null) {
            OnStarted();
        }
    }
}
