using UnityEngine;

/// <summary>
/// Marker component: MotoMovement finds the engine AudioSource on the child carrying this.
/// </summary>
public class MotoSound : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
