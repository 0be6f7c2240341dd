// The start: does the Unity host's part for the game's scripts. It builds the scenes and prefabs in
// code (blank placeholders for the art), runs the frames and turns typed lines into clicks and keys.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scenes.register adds the two scene builders and the prefabs to Host, and Program.Main and the
/// tests both call it before any scene loads. Each builder runs only when its scene is loaded, so
/// every load gets fresh objects. The loop at 106 runs each typed command and then one frame.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Registers the scenes "Menu" and "Main" and the prefabs that the scripts load.
	/// </summary>
	public static void register () {
		Host.scene ("Menu", menu);
		Host.scene ("Main", main);
		// The song-list entry prefab has a Text child for its title and an Image for each
		// difficulty, and each Image holds a Text for that difficulty's score.
		GameObject button = make ("Music Button", null, typeof(MusicController));
		make ("Text", button, typeof(Text));
		foreach (string d in new[] { "Casual", "Normal", "Expert" }) {
			make ("Text", make (d, button, typeof(Image)), typeof(Text));
		}
		// Host.prefab takes the button and its whole subtree out of the live scene, so only clones
		// of it ever get frames or collisions.
		Host.prefab ("Prefabs/All/Music Button", button);
		Host.prefab ("Sprites/Heart_Img", make ("Heart_Img", null, typeof(Image)));
		foreach (string p in new[] { "Sand", "Jungle", "Snow", "Ocean" }) {
			// Turned so that Mover's Translate along its y runs along -z.
			GameObject path = mover (p + "_Path", "Path", Quaternion.Euler (90, 0, 0));
			// A box of 10 by 1 by 15, turned with the path. Host's overlap test uses the unrotated
			// size, so it spans 15 units along z.
			path.GetComponent<Collider> ().size = new Vector3 (10, 1, 15);
			Host.prefab ("Paths/" + p + "_Path", path);
		}
		foreach (string t in new[] { "Enemy", "Coin", "Health", "Rewind", "FastForward" }) {
			// Every pickup and the enemy spin -90 degrees about y. Every type but Enemy also gets
			// a bare Model child.
			GameObject m = mover (t, t, Quaternion.Euler (0, -90, 0));
			if (t != "Enemy") {
				make ("Model", m);
			}
			Host.prefab ("Prefabs/Main/" + t, m);
		}
		Host.prefab ("Prefabs/Main/Floater", make ("Floater", null, typeof(Text), typeof(Floater)));
	}

	static GameObject make (string name, GameObject parent, params Type[] components) {
		GameObject g = new GameObject (name);
		// With no parent the object stays a root. show walks from roots, and GameObject.Find
		// starts its search at any object's name.
		g.transform.SetParent (parent?.transform);
		foreach (Type c in components) {
			g.AddComponent (c);
		}
		return g;
	}

	static GameObject mover (string name, string tag, Quaternion rotation) {
		GameObject m = make (name, null, typeof(Mover), typeof(Collider));
		m.tag = tag;
		m.transform.localRotation = rotation;
		return m;
	}

	static void menu () {
		GameObject canvas = make ("Canvas", null, typeof(MainCanvasController));
		make ("Main", canvas);
		make ("Levels", canvas);
		make ("Content", make ("Viewport", make ("Music List", make ("Music", canvas))));
		GameObject options = make ("Options", canvas);
		make ("Text", make ("Description", options), typeof(Text));
		// Inactive objects are left out of GameObject.Find and show until a script turns them on.
		make ("Confirmation", options).SetActive (false);
		foreach (string b in new[] { "Casual", "Normal", "Expert", "Clear" }) {
			make (b, options, typeof(Button));
		}
		make ("Credits", canvas).SetActive (false);
		make ("LoadAudio", null, typeof(LoadAudio)).GetComponent<LoadAudio> ().canvas = canvas.GetComponent<MainCanvasController> ();
	}

	static void main () {
		GameObject canvas = make ("Canvas", null, typeof(CanvasController));
		make ("Score", canvas, typeof(Text));
		make ("Hearts", make ("HeartBar", canvas, typeof(HeartBarController)));
		make ("Pause", canvas).SetActive (false);
		GameObject over = make ("GameOver", canvas);
		make ("Text", over, typeof(Text));
		over.SetActive (false);
		GameObject audio = make ("_Audio", null, typeof(AudioSource), typeof(AudioController));
		// Eight cubes, one for each of AudioController's eight bands.
		for (int i = 0; i < 8; i++) {
			make ("Param_" + i, audio, typeof(ParamCube));
		}
		make ("Threshold", audio, typeof(ThresholdMover));
		make ("Player", null, typeof(PlayerController), typeof(Collider)).tag = "Player";
		make ("Path", null, typeof(PathController));
		GameObject boundary = make ("Boundary", null, typeof(Collider));
		boundary.tag = "Boundary";
		boundary.GetComponent<Collider> ().size = new Vector3 (30, 10, 1);
		// The boundary sits 20 units behind the origin. It is 30 wide, so it reaches every lane
		// from -4 to 4.
		boundary.transform.localPosition = new Vector3 (0, 0, -20);
	}
}

public static class Program {

	const float frame = 1 / 60f;

	/// <summary>
	/// Loads the menu, then runs one command a line until the input ends, a frame after each:
	/// PATH:METHOD [ARG], key NAME, wait SECONDS, show.
	/// </summary>
	public static void Main () {
		// Registering must come before LoadScene. LoadScene only records the name, and the
		// following Host.frame looks up the builder and runs it.
		Scenes.register ();
		SceneManager.LoadScene ("Menu");
		Host.frame (frame);
		// Each command, known or not, is followed by one frame, so its effects (new objects,
		// Start, key release) show up before the next line is read.
		for (string line; (line = Console.ReadLine ()) != null; Host.frame (frame)) {
			// The limit of 2 keeps everything after the first space as one argument.
			string[] words = line.Trim ().Split (' ', 2);
			int colon = line.IndexOf (':');
			if (words [0] == "key") {
				Host.press (Enum.Parse<KeyCode> (words [1]));
			}
			else if (words [0] == "wait") {
				// The frame after the command completes the wait. For example, wait 0.05 runs two
				// frames here, at t 0.05 and 0.0333, and the loop adds the third.
				for (float t = float.Parse (words [1]); t > frame; t -= frame) {
					Host.frame (frame);
				}
			}
			else if (words [0] == "show") {
				foreach (GameObject root in Host.objects.Where (o => o.transform.parent == null)) {
					show (root.transform, string.Empty);
				}
			}
			else if (colon > 0) {
				GameObject target = GameObject.Find (line.Substring (0, colon));
				string[] call = line.Substring (colon + 1).Split (' ', 2);
				// A whole-number argument is passed as int, so "level 1" reaches an int parameter.
				// Any other text stays a string, and a missing argument passes null.
				object arg = call.Length < 2 ? null : int.TryParse (call [1], out int n) ? n : call [1];
				if (target == null) {
					Console.WriteLine ("no active object " + line.Substring (0, colon));
				}
				else {
					target.SendMessage (call [0], arg);
				}
			}
			else {
				Console.WriteLine ("commands: PATH:METHOD [ARG], key NAME, wait SECONDS, show");
			}
		}
	}

	static void show (Transform t, string indent) {
		// An inactive object is skipped together with all of its children, even active ones.
		if (!t.gameObject.activeSelf) {
			return;
		}
		Text text = t.GetComponent<Text> ();
		Image image = t.GetComponent<Image> ();
		Button button = t.GetComponent<Button> ();
		// Each line shows the name, then a Text's text and color, an Image's color, a disabled
		// Button, and a world position for anything with a Collider.
		Console.WriteLine (indent + t.name
			+ (text != null ? $" \"{text.text}\" {text.color}" : string.Empty)
			+ (image != null ? " " + image.color : string.Empty)
			+ (button != null && !button.interactable ? " (disabled)" : string.Empty)
			+ (t.GetComponent<Collider> () != null ? " at " + t.position : string.Empty));
		foreach (Transform child in t) {
			show (child, indent + "  ");
		}
	}
}
