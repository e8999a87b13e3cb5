/*
 * Moves the local player on the horizontal plane from raw axis input while the shared GameState is
 * running, turns the player to face the move direction, and tells PlayerSync whether the player is
 * walking.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {
    [SerializeField, Header("GameState")] private GameState _state;

    [SerializeField, Header("Movement Data")] private float _moveSpeed;

    // --
    private PlayerSync _playerSync;

	// --
	void Start () {
        _playerSync = GetComponent<PlayerSync>();
	}

	// --
	void Update () {
        // While the game is stopped, no input is read and the walk flag keeps its last value.
        if(!_state.Running)
            return;
        CheckInput();
	}

    // --
    void CheckInput() {
        float xMove = Input.GetAxisRaw("Horizontal");
        float zMove = Input.GetAxisRaw("Vertical");

        Vector3 move = new Vector3(xMove, 0, zMove);

        DoMovement(move);
    }

    #region Movement Methods
    // -- 
    void DoMovement(Vector3 direction) {

        // Check for no movement
        if(direction == Vector3.zero) {
            _playerSync.SetWalk(false);
            return;
        }
        _playerSync.SetWalk(true);

        // Perform rotation
        DoRotation(direction);

        // Perform movement
        Vector3 velocity = direction.normalized * _moveSpeed * Time.deltaTime;
        // Normalizing keeps diagonal speed equal to straight speed: input (1,0,1) still moves
        // _moveSpeed units per second.
        transform.position += velocity;
    }
    
    // --
    void DoRotation(Vector3 direction) {
        transform.forward = direction.normalized;
    }
    #endregion
}
