using UnityEngine;

/// <summary>
/// Marker component: PlayerMovement hides and shows the knife mesh through this.
/// </summary>
public class Knife : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
