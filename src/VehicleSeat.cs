using UnityEngine;

/// <summary>
/// Marker component: a ray hit on an object with this child lets the player mount the bike.
/// </summary>
public class VehicleSeat : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
