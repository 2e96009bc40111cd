using UnityEngine;

public class AppQuitHandler : MonoBehaviour {
	
	// Update is called once per frame
	public void Update () {
		if (Input.GetKeyDown("escape")) {
			// Application.Quit has no effect when playing in the editor.
			Application.Quit();
		}
	}	
}
