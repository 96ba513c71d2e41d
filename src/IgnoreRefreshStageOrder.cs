using UnityEngine;

/// <summary>
/// Has no behaviour of its own; its presence on an object works as a marker.
/// </summary>
public class IgnoreRefreshStageOrder : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
