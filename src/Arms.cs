using UnityEngine;

/// <summary>
/// Marker component: MotoMovement and PlayerMovement locate the arms object through this.
/// </summary>
public class Arms : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
