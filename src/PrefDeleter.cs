using UnityEngine;

public class PrefDeleter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Wipes every saved setting before anything else in this scene runs, then jumps to the
		// title scene.
		PlayerPrefs.DeleteAll();
		Debug.LogWarning("Deleted player prefs");
		Application.LoadLevel("PreTitleAnimationScene");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
