using UnityEngine;

/// <summary>
/// Empty component; it has no fields or behaviour.
/// </summary>
public class PowerUp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
