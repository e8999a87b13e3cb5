using UnityEngine;

public class Billboard : MonoBehaviour
{
	private Transform _mainCamera;

	// Use this for initialization
	void Start () {
		_mainCamera = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Matches the camera's facing, keeping text readable.
		transform.forward = _mainCamera.forward;
	}
}
