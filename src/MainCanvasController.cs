/*
 * Drives the menu canvas: it switches between the main, levels, music, options and credits panels,
 * and lists each level's songs with their saved per-difficulty results. Player data and difficulty
 * are read from gamesave.save through a BinaryFormatter restricted by SaveBinder, and are written
 * back when leaving the options panel. Clips come from Resources in Awake, and LoadAudio may
 * append more later. The static curLevel, levelAudio and dif carry the chosen level, song and
 * difficulty into the "Main" scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainCanvasController : MonoBehaviour {

	[HideInInspector]
	public enum difficulty {CASUAL, NORMAL, EXPERT};

	private GameObject main, levels, music, button, options, credits;
	private Text description;
	private GameObject confirmation;
	/// <summary>
	/// Holds the object written by SaveGame. It is replaced whenever a save file is loaded.
	/// </summary>
	private Save save = new Save();

	public static int curLevel;
	/// <summary>
	/// Index 0 to 3 holds the clips for Resources folders "Audio/Level 1" to "Level 4".
	/// </summary>
	private List<List<AudioClip>> audioclips;
	private List<Button> buttons;
	public static AudioClip levelAudio;
	/// <summary>
	/// Maps a clip name to its results: bools at indexes 0, 2 and 4 with values at 1, 3 and 5.
	/// </summary>
	private Dictionary<string,ArrayList> playerData;
	public static difficulty dif;
		
	private void Awake () {
		loadPlayerData ();
		button = Resources.Load<GameObject> ("Prefabs/All/Music Button");
		audioclips = new List<List<AudioClip>> {
			convToList(Resources.LoadAll("Audio/Level 1", typeof(AudioClip))),
			convToList(Resources.LoadAll("Audio/Level 2", typeof(AudioClip))),
			convToList(Resources.LoadAll("Audio/Level 3", typeof(AudioClip))),
			convToList(Resources.LoadAll("Audio/Level 4", typeof(AudioClip)))
		};
		main = transform.Find ("Main").gameObject;
		levels = transform.Find ("Levels").gameObject;
		music = transform.Find ("Music").gameObject;
		options = transform.Find ("Options").gameObject;
		credits = transform.Find ("Credits").gameObject;
		description = options.transform.Find ("Description").Find("Text").GetComponent<Text> ();
		confirmation = options.transform.Find ("Confirmation").gameObject;
		buttons = new List<Button> {
			options.transform.Find ("Casual").GetComponent<Button> (),
			options.transform.Find ("Normal").GetComponent<Button> (),
			options.transform.Find ("Expert").GetComponent<Button> ()
		};
		// Runs last because it needs both the buttons list and dif, which loadPlayerData has set.
		updateButtons ();
	}
		
	/// <summary>
	/// Without a save file, dif falls back to CASUAL and playerData becomes empty, but save keeps
	/// its current contents.
	/// </summary>
	private void loadPlayerData () {
		if (File.Exists(Application.persistentDataPath + "/gamesave.save")) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SaveBinder ();
			using (FileStream file = File.Open (Application.persistentDataPath + "/gamesave.save", FileMode.Open)) {
				save = (Save)bf.Deserialize (file);
			}
			dif = save.setDifficulty;
			playerData = save.Data;
		}
		else {
			dif = difficulty.CASUAL;
			playerData = new Dictionary<string, ArrayList>();
		}
	}

	/// <summary>
	/// Writes the whole save object, including the setDifficulty value stored by setDifficulty.
	/// </summary>
	public void SaveGame() {
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/gamesave.save");
		bf.Serialize (file, save);
		file.Close ();
	}

	/// <summary>
	/// Limits deserialization to the Save class, the difficulty enum, strings, primitives, arrays
	/// of these, and core-library collection types whose generic arguments also pass.
	/// </summary>
	public sealed class SaveBinder : SerializationBinder {
		public override System.Type BindToType (string assemblyName, string typeName) {
			// Type.GetType returns null for an unknown name, which ends in the exception below.
			System.Type type = System.Type.GetType (typeName + ", " + assemblyName);
			if (type != null && isAllowed (type)) {
				return type;
			}
			throw new SerializationException ("Unexpected type in save file: " + typeName);
		}

		/// <summary>
		/// For example, Dictionary&lt;string,ArrayList&gt; passes because it sits in the core
		/// assembly under System.Collections.Generic and both of its arguments pass.
		/// </summary>
		private static bool isAllowed (System.Type type) {
			if (type.IsArray) {
				return isAllowed (type.GetElementType ());
			}
			if (type == typeof(Save) || type == typeof(difficulty) || type == typeof(string) || type.IsPrimitive) {
				return true;
			}
			if (type.Assembly != typeof(object).Assembly || type.Namespace == null || !type.Namespace.StartsWith ("System.Collections")) {
				return false;
			}
			if (type.IsGenericType) {
				foreach (System.Type arg in type.GetGenericArguments ()) {
					if (!isAllowed (arg)) {
						return false;
					}
				}
			}
			return true;
		}
	}
		
	/// <summary>
	/// Resources.LoadAll was called with typeof(AudioClip), so each cast is to the type that was
	/// loaded.
	/// </summary>
	private List<AudioClip> convToList (Object[] objects) {
		List<AudioClip> list = new List<AudioClip> ();
		foreach (Object c in objects) {
			list.Add ((AudioClip)c);
		}
		return list;
	}

	private void Start () {
		main.SetActive (true);
		levels.SetActive (false);
		music.SetActive (false);
		options.SetActive (false);
	}

	/// <summary>
	/// pos is 1-based, so pos 1 appends to index 0.
	/// </summary>
	public void addToAudioClips(int pos, List<AudioClip> clips) {
		this.audioclips [pos - 1].AddRange (clips);
	}
		
	/// <summary>
	/// The panels are checked in order, so coming back from music reactivates levels only after the
	/// levels check has already run. This lands on levels instead of falling through to main.
	/// </summary>
	public void back () {
		if (levels.activeSelf) {
			main.SetActive (true);
			levels.SetActive (false);

		}
		if (music.activeSelf) {
			music.SetActive (false);
			levels.SetActive (true);
			// Removes the song buttons that level created so that the next level call starts
			// empty.
			Transform content = music.transform.Find ("Music List").Find ("Viewport").Find ("Content");
			foreach (Transform t in content) {
				Destroy (t.gameObject);
			}
		}
		if (options.activeSelf) {			
			// While the confirmation prompt is open, Back only closes it and stays on options.
			if (confirmation.activeSelf) {
				confirmation.SetActive (false);
				return;
			}
			else {
				SaveGame ();
				options.SetActive (false);
				main.SetActive (true);
			}
		}
		if (credits.activeSelf) {
			credits.SetActive (false);
			main.SetActive (true);
		}
	}

	public void credit () {
		credits.SetActive (true);
		main.SetActive (false);
	}

	public void play () {
		main.SetActive (false);
		levels.SetActive(true);
	}

	/// <summary>
	/// Reloads from disk so the difficulty buttons show the saved choice. Clear is enabled only
	/// when a save file exists.
	/// </summary>
	public void option () {
		main.SetActive (false);
		options.SetActive (true);
		Button clear = options.transform.Find ("Clear").GetComponent<Button> ();
		if (File.Exists(Application.persistentDataPath + "/gamesave.save")) {
			loadPlayerData ();
			updateButtons ();
			clear.interactable = true;
		} else {
			clear.interactable = false;
		}
	}

	public void confirmations () {
		confirmation.SetActive (true);
	}

	/// <summary>
	/// playerData itself is not cleared here; it is rebuilt empty on the next loadPlayerData, which
	/// level calls.
	/// </summary>
	public void clearData () {
		if (File.Exists (Application.persistentDataPath + "/gamesave.save")) {
			File.Delete (Application.persistentDataPath + "/gamesave.save");
		}
		save.Data = new Dictionary<string, ArrayList> ();
		save.setDifficulty = difficulty.CASUAL;
		dif = difficulty.CASUAL;
		updateButtons ();
		options.transform.Find ("Clear").GetComponent<Button> ().interactable = false;
		confirmation.SetActive (false);
	}

	/// <summary>
	/// levelnum is used directly as the list index (0 to 3), and it becomes curLevel, which
	/// PathController also uses as an index.
	/// </summary>
	public void level (int levelnum) {
		loadPlayerData ();

		music.SetActive (true);
		levels.SetActive (false);
		curLevel = levelnum;
		foreach (AudioClip a in this.audioclips [levelnum]) {
			// Each button is named after its clip, and MusicController passes that name to
			// loadLevel. The button is created under the canvas and then moved into the list's
			// Content.
			GameObject songButton = Instantiate (button, transform);
			songButton.name = a.name;
			songButton.transform.Find ("Text").GetComponent<Text> ().text = a.name;
			if (playerData.ContainsKey (a.name)) {
				ArrayList data = playerData [a.name];
				setData (songButton, data, 0);
				setData (songButton, data, 2);
				setData (songButton, data, 4);
			} else {
				songButton.transform.Find ("Casual").GetComponent<Image> ().color = Color.gray;
				songButton.transform.Find ("Casual").Find ("Text").GetComponent<Text> ().text = "---";
				songButton.transform.Find ("Normal").GetComponent<Image> ().color = Color.gray;
				songButton.transform.Find ("Normal").Find ("Text").GetComponent<Text> ().text = "---";
				songButton.transform.Find ("Expert").GetComponent<Image> ().color = Color.gray;
				songButton.transform.Find ("Expert").Find ("Text").GetComponent<Text> ().text = "---";
			}
			songButton.transform.SetParent (music.transform.Find ("Music List").Find ("Viewport").Find ("Content"));
		}
	}

	/// <summary>
	/// num selects a pair: 0 Casual in green, 2 Normal in blue, 4 Expert in red. data[num] says
	/// whether there is a result, and data[num+1] is the text shown.
	/// </summary>
	private void setData (GameObject songButton, ArrayList data, int num) {
		string diff = string.Empty;
		Color col = Color.gray;
		switch (num) {
			case 0:
				diff = "Casual";
				col = Color.green;
				break;
			case 2:
				diff = "Normal";
				col = Color.blue;
				break;
			case 4:
				diff = "Expert";
				col = Color.red;
				break;
		}
		if((bool)data[num]){
			songButton.transform.Find(diff).GetComponent<Image>().color = col;
			songButton.transform.Find(diff).Find("Text").GetComponent<Text>().text = data[num+1].ToString ();
		}
		else {
			songButton.transform.Find(diff).GetComponent<Image>().color = Color.gray;
			songButton.transform.Find(diff).Find("Text").GetComponent<Text>().text = "---";
		}
	}

	/// <summary>
	/// levelAudio is static, so it survives the scene load. It is null if no clip of the current
	/// level has that name.
	/// </summary>
	public void loadLevel (string audioName) {	
		levelAudio = getAudio (audioName);
		SceneManager.LoadScene ("Main");
	}

	private AudioClip getAudio(string name) {
		foreach (AudioClip a in audioclips[curLevel]) {
			if (a.name.Equals (name)) {
				return a;
			}
		}
		return null;
	}

	/// <summary>
	/// Values outside 0 to 2 leave dif unchanged but still store it. The choice reaches disk only
	/// when back() calls SaveGame.
	/// </summary>
	public void setDifficulty (int x) {
		switch (x) {
		case 0:
			dif = difficulty.CASUAL;
			description.text = "For Casual Players:\n\n Standard Bob and Weave.";
			break;
		case 1:
			dif = difficulty.NORMAL;
			description.text = "For Experienced Players:\n\n More challenging experience with health drain overtime.";
			break;
		case 2:
			dif = difficulty.EXPERT;
			description.text = "For Daring Players:\n\n Extremely challenging experience with increased health drain.";
			break;
		default:
			break;
		}
		save.setDifficulty = dif;
		updateButtons ();
	}

	/// <summary>
	/// Uses the same colours as setData for each difficulty.
	/// </summary>
	public static Color getDifficultyColor() {
		if (dif == difficulty.CASUAL) {
			return Color.green;
		}
		else if (dif == difficulty.NORMAL) {
			return Color.blue;
		}
		return Color.red;
	}

	/// <summary>
	/// Disables the button whose name matches the current difficulty, ignoring case, so NORMAL
	/// greys out "Normal".
	/// </summary>
	private void updateButtons() {
		foreach (Button b in buttons) {
			if (b.name.ToLower ().Equals (dif.ToString ().ToLower ())) {
				b.interactable = false;
			} else {
				b.interactable = true;
			}
		}
	}
}

/// <summary>
/// The serializable record kept in gamesave.save. Data starts empty.
/// </summary>
[System.Serializable]
public class Save {
	public MainCanvasController.difficulty setDifficulty;
	public Dictionary<string,ArrayList> Data = new Dictionary<string, ArrayList> ();
}
