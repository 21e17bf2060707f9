using UnityEngine;

public class RotateOverTime : MonoBehaviour {

	public float deltaY = 0.3f;
	
	// Update is called once per frame
	void Update () {
		transform.eulerAngles += Vector3.forward * deltaY;
	}
}
