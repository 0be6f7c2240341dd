using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Game scene UI: score with popups, hearts, pause and game over; records the best score per
/// difficulty in the save file that MainCanvasController reads.
/// </summary>
public class CanvasController : MonoBehaviour {

	private Text score;
	private HeartBarController heartBar;
	private GameObject pausePanel, gameOverPanel, floater;
	private AudioController aud;
	private PlayerController player;

	private void Awake () {
		score = transform.Find ("Score").GetComponent<Text> ();
		heartBar = transform.Find ("HeartBar").GetComponent<HeartBarController> ();
		pausePanel = transform.Find ("Pause").gameObject;
		gameOverPanel = transform.Find ("GameOver").gameObject;
		floater = Resources.Load<GameObject> ("Prefabs/Main/Floater");
		aud = GameObject.Find ("_Audio").GetComponent<AudioController> ();
		player = GameObject.Find ("Player").GetComponent<PlayerController> ();
	}

	/// <summary>
	/// NORMAL drains health every 2 seconds and EXPERT every second; CASUAL never.
	/// </summary>
	private void Start () {
		score.color = MainCanvasController.getDifficultyColor ();
		if (MainCanvasController.dif == MainCanvasController.difficulty.NORMAL) {
			StartCoroutine (player.decrementHP (2));
		}
		else if (MainCanvasController.dif == MainCanvasController.difficulty.EXPERT) {
			StartCoroutine (player.decrementHP (1));
		}
	}

	/// <summary>
	/// Shows the score and spawns a popup for amt, even when amt is zero.
	/// </summary>
	public void updateScore (int s, int amt) {
		score.text = "Score: " + s;
		Instantiate (floater, transform).GetComponent<Floater> ().setAmount (amt);
	}

	public void healthUpdate (float health) {
		heartBar.barUpdate (health);
	}

	public void pause () {
		pausePanel.SetActive (true);
		Time.timeScale = 0;
		aud.setAudioState (false);
	}

	public void unPause () {
		pausePanel.SetActive (false);
		Time.timeScale = 1;
		aud.setAudioState (true);
	}

	public void gameover (string msg) {
		gameOverPanel.SetActive (true);
		gameOverPanel.transform.Find ("Text").GetComponent<Text> ().text = msg;
		aud.setAudioState (false);
		saveScore ();
	}

	public void menu () {
		Time.timeScale = 1;
		SceneManager.LoadScene ("Menu");
	}

	/// <summary>
	/// Keeps the higher score for the song at the current difficulty, in the same pairs that
	/// MainCanvasController.setData reads: a bool for whether it was played, then the score.
	/// </summary>
	private void saveScore () {
		string path = Application.persistentDataPath + "/gamesave.save";
		BinaryFormatter bf = new BinaryFormatter ();
		Save save = new Save ();
		if (File.Exists (path)) {
			bf.Binder = new MainCanvasController.SaveBinder ();
			using (FileStream file = File.Open (path, FileMode.Open)) {
				save = (Save)bf.Deserialize (file);
			}
		}
		save.setDifficulty = MainCanvasController.dif;
		string song = MainCanvasController.levelAudio.name;
		if (!save.Data.ContainsKey (song)) {
			save.Data [song] = new ArrayList { false, 0, false, 0, false, 0 };
		}
		ArrayList data = save.Data [song];
		int num = (int)MainCanvasController.dif * 2;
		if (!(bool)data [num] || (int)data [num + 1] < player.getScore ()) {
			data [num] = true;
			data [num + 1] = player.getScore ();
		}
		FileStream output = File.Create (path);
		bf.Serialize (output, save);
		output.Close ();
	}
}
