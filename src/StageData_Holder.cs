using UnityEngine;

/// <summary>
/// Component that carries one stage's data in a scene.
/// </summary>
public class StageData_Holder : MonoBehaviour {

    public StageData StageData;

    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
