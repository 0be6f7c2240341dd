/*
 * A song button handler: it passes this object's name, which level set to the clip name, to the
 * canvas, which picks the clip and loads the "Main" scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MusicController : MonoBehaviour {

	private MainCanvasController canvas;

	// Use this for initialization
	void Start () {
		canvas = GameObject.Find ("Canvas").GetComponent<MainCanvasController> ();
	}

	public void updateAudio () {
		canvas.loadLevel (name);
	}
}
