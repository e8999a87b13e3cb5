/*
 * Each frame, places the camera at a fixed world-space offset from its target and turns it to face
 * the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    [SerializeField] private Transform _cameraTarget;
    [SerializeField] private Vector3 _posOffset;

	// --
	void Update () {
        transform.position = _cameraTarget.position + _posOffset;
        transform.LookAt(_cameraTarget);
	}
}
