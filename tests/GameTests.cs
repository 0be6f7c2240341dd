using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// One test a feature, through the example's scenes; each test has its own songs and save folder.
/// </summary>
public class GameTests {

	const string content = "Canvas/Music/Music List/Viewport/Content/";
	static string save => Application.persistentDataPath + "/gamesave.save";

	/// <summary>
	/// Registration is static and outlives every test, so it runs once. Each LoadScene still
	/// rebuilds its scene from the registered builder.
	/// </summary>
	static GameTests () {
		Scenes.register ();
	}

	public GameTests () {
		// Songs and the save file share this folder, so each test starts with no save and only the
		// songs it writes.
		Application.persistentDataPath = Application.streamingAssetsPath = Directory.CreateTempSubdirectory ().FullName;
		for (int level = 1; level < 5; level++) {
			Directory.CreateDirectory (Application.streamingAssetsPath + "/Audio/Level " + level);
		}
		// A test that ends paused leaves timeScale at 0, which would freeze the next test's
		// deltaTime.
		Time.timeScale = 1;
	}

	static void run (float seconds) {
		// The do-while always runs at least one frame, so run (0) is a single frame. run (0.5f) is
		// about 30 frames.
		do {
			Host.frame (1 / 60f);
		} while ((seconds -= 1 / 60f) > 0);
	}

	static void load (string scene) {
		SceneManager.LoadScene (scene);
		run (0);
	}

	static void send (string path, string method, object arg = null) {
		GameObject.Find (path).SendMessage (method, arg);
		run (0);
	}

	/// <summary>
	/// Each key gets its own frame. Keys pressed before one frame form a set, so a repeated key
	/// would collapse into one press.
	/// </summary>
	static void keys (params KeyCode[] list) {
		foreach (KeyCode key in list) {
			Host.press (key);
			run (0);
		}
	}

	static T get<T> (string path) => GameObject.Find (path).GetComponent<T> ();

	static Transform[] hearts () => GameObject.Find ("Canvas/HeartBar/Hearts").transform.Cast<Transform> ().ToArray ();

	/// <summary>
	/// A 16-bit .wav at 8 kHz of sine tones; silence without any.
	/// </summary>
	static void song (string name, int level, float seconds, params float[] tones) {
		// Without ReadFully the mixer returns no samples once it has no inputs. With it, a song
		// without tones comes out as silence of the asked length.
		MixingSampleProvider mix = new MixingSampleProvider (WaveFormat.CreateIeeeFloatWaveFormat (8000, 1)) { ReadFully = true };
		foreach (float f in tones) {
			mix.AddMixerInput (new SignalGenerator (8000, 1) { Frequency = f, Gain = 0.3 });
		}
		// Take cuts the endless generators to the length, and CreateWaveFile16 turns the float
		// samples into 16-bit PCM.
		WaveFileWriter.CreateWaveFile16 (Application.streamingAssetsPath + "/Audio/Level " + level + "/" + name + ".wav", mix.Take (System.TimeSpan.FromSeconds (seconds)));
	}

	/// <summary>
	/// Starts a level 1 song from the menu at a difficulty, as its button does.
	/// </summary>
	static void play (int difficulty, float seconds, params float[] tones) {
		song ("Song", 1, seconds, tones);
		load ("Menu");
		// Going back from the options saves the difficulty, and level 0 lists the songs in the
		// "Level 1" folder.
		send ("Canvas", "option");
		send ("Canvas", "setDifficulty", difficulty);
		send ("Canvas", "back");
		send ("Canvas", "level", 0);
		send (content + "Song", "updateAudio");
	}

	static GameObject place (string tag, float x, float y, float z) {
		GameObject o = Object.Instantiate (Resources.Load<GameObject> ("Prefabs/Main/" + tag));
		o.transform.localPosition = new Vector3 (x, y, z);
		return o;
	}

	/// <summary>
	/// Places a pickup or an enemy just ahead of the player and lets it come.
	/// </summary>
	static void drop (string tag) {
		// The object is placed at the player's x and z 2, so it meets the player and not the
		// boundary.
		place (tag, GameObject.Find ("Player").transform.position.x, 0, 2);
		run (0.5f);
	}

	[Fact]
	public void menuPanelsOpenAndBackReturnsToMain () {
		load ("Menu");
		send ("Canvas", "play");
		// GameObject.Find returns null for an inactive panel, so null here means the panel is
		// hidden.
		Assert.Null (GameObject.Find ("Canvas/Main"));
		Assert.NotNull (GameObject.Find ("Canvas/Levels"));
		send ("Canvas", "back");
		send ("Canvas", "credit");
		Assert.NotNull (GameObject.Find ("Canvas/Credits"));
		send ("Canvas", "back");
		Assert.NotNull (GameObject.Find ("Canvas/Main"));
		Assert.Null (GameObject.Find ("Canvas/Credits"));
	}

	[Fact]
	public void optionsSaveTheDifficultyOnBackAndClearOnlyBehindTheConfirmation () {
		load ("Menu");
		send ("Canvas", "option");
		// Before any save exists, Clear starts disabled. Once back has written the save, it is
		// enabled at 1050.
		Assert.False (get<Button> ("Canvas/Options/Clear").interactable);
		send ("Canvas", "setDifficulty", 2);
		Assert.False (get<Button> ("Canvas/Options/Expert").interactable);
		Assert.True (get<Button> ("Canvas/Options/Casual").interactable);
		send ("Canvas", "back");
		Assert.True (File.Exists (save));
		send ("Canvas", "option");
		Assert.True (get<Button> ("Canvas/Options/Clear").interactable);
		send ("Canvas", "confirmations");
		send ("Canvas", "back");
		Assert.Null (GameObject.Find ("Canvas/Options/Confirmation"));
		Assert.NotNull (GameObject.Find ("Canvas/Options"));
		send ("Canvas", "confirmations");
		send ("Canvas", "clearData");
		Assert.False (File.Exists (save));
		Assert.False (get<Button> ("Canvas/Options/Casual").interactable);
	}

	[Fact]
	public void saveFileKeepsTheDifficultyAndRefusesOtherTypes () {
		load ("Menu");
		send ("Canvas", "option");
		send ("Canvas", "setDifficulty", 1);
		send ("Canvas", "back");
		load ("Menu");
		Assert.Equal (MainCanvasController.difficulty.NORMAL, MainCanvasController.dif);
		Save bad = new Save ();
		bad.Data ["Song"] = new ArrayList { new System.Version (1, 0) };
		using (FileStream file = File.Create (save)) {
			new BinaryFormatter ().Serialize (file, bad);
		}
		// The save holds a type outside the ones SaveBinder allows, so loading the menu is
		// expected to throw rather than read it.
		Assert.Throws<SerializationException> (() => load ("Menu"));
	}

	[Fact]
	public void levelListsItsOwnSongsWithDashesAfterTheFirstSave () {
		song ("First", 1, 1);
		song ("Second", 2, 1);
		load ("Menu");
		send ("Canvas", "option");
		send ("Canvas", "setDifficulty", 1);
		send ("Canvas", "back");
		send ("Canvas", "play");
		send ("Canvas", "level", 0);
		Assert.Equal ("---", get<Text> (content + "First/Normal/Text").text);
		Assert.Null (GameObject.Find (content + "Second"));
		send ("Canvas", "back");
		send ("Canvas", "level", 1);
		Assert.NotNull (GameObject.Find (content + "Second"));
		Assert.Null (GameObject.Find (content + "First"));
	}

	[Fact]
	public void songButtonLoadsTheGameWithThatClipOnTheLevelsPath () {
		song ("Second", 2, 1);
		load ("Menu");
		send ("Canvas", "level", 1);
		send (content + "Second", "updateAudio");
		Assert.Equal ("Second", get<AudioSource> ("_Audio").clip.name);
		Assert.True (get<AudioSource> ("_Audio").isPlaying);
		// Level index 1 picks Jungle, the second path registered in Scenes.
		Assert.Equal ("Jungle_Path", GameObject.Find ("Path").transform.Cast<Transform> ().First ().name);
	}

	[Fact]
	public void playerKeepsToFiveLanesAndEscapeTogglesThePause () {
		play (0, 60);
		Transform player = GameObject.Find ("Player").transform;
		// From lane 0, three right presses stop at 4. The five left presses that follow stop at
		// -4, so lanes run from -4 to 4 in steps of 2.
		keys (KeyCode.RightArrow, KeyCode.D, KeyCode.D);
		Assert.Equal (4, player.position.x);
		keys (KeyCode.LeftArrow, KeyCode.A, KeyCode.A, KeyCode.A, KeyCode.A);
		Assert.Equal (-4, player.position.x);
		// D is pressed while paused, and the player's x must stay at -4.
		keys (KeyCode.Escape, KeyCode.D);
		Assert.NotNull (GameObject.Find ("Canvas/Pause"));
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (0, get<AudioController> ("_Audio").getModifier ());
		Assert.Equal (-4, player.position.x);
		keys (KeyCode.Escape);
		Assert.Null (GameObject.Find ("Canvas/Pause"));
		Assert.Equal (1, Time.timeScale);
		Assert.True (get<AudioSource> ("_Audio").isPlaying);
	}

	[Fact]
	public void pickupsScoreHealAndMoveTheSongAndEnemiesEndTheGame () {
		play (0, 60);
		drop ("Coin");
		Assert.Equal ("Score: 10", get<Text> ("Canvas/Score").text);
		drop ("Enemy");
		drop ("Health");
		drop ("Health");
		drop ("Enemy");
		// Five hearts, minus one, plus one, plus one, minus one would give five. Expecting four
		// means healing stops at five hearts.
		Assert.Equal (4, hearts ().Length);
		AudioSource source = get<AudioSource> ("_Audio");
		float before = source.time;
		drop ("FastForward");
		Assert.True (source.time >= before + 3);
		before = source.time;
		drop ("Rewind");
		Assert.True (source.time < before);
		Assert.Contains (get<Text> ("Canvas/Score").text, new[] { "Score: 0", "Score: -10" });
		// Four more enemies take the four hearts left, which ends the game.
		for (int i = 0; i < 4; i++) {
			drop ("Enemy");
		}
		Assert.Equal ("Game Over!", get<Text> ("Canvas/GameOver/Text").text);
	}

	[Fact]
	public void heartBarShowsFractionalHealthAsAFadedTopHeart () {
		play (2, 60);
		drop ("Enemy");
		run (6);
		for (int i = 0; i < 3; i++) {
			run (0);
			Assert.Equal (4, hearts ().Length);
			Assert.Equal (0.4f, hearts ().Last ().GetComponent<Image> ().color.a, 2);
		}
	}

	[Fact]
	public void scorePopupsRiseGreenOrFallRedAndGoAfterThreeSeconds () {
		play (0, 60);
		// Waiting past three seconds lets any earlier popups expire, so the first two Floaters
		// found belong to the coin and the rewind.
		run (3.1f);
		drop ("Coin");
		drop ("Rewind");
		Text[] popups = Host.objects.Where (o => o.name == "Floater").Select (o => o.GetComponent<Text> ()).ToArray ();
		Assert.Equal ("+10", popups [0].text);
		Assert.Equal (Color.green, popups [0].color);
		Assert.True (popups [0].transform.position.y > 0);
		Assert.StartsWith ("-", popups [1].text);
		Assert.Equal (Color.red, popups [1].color);
		Assert.True (popups [1].transform.position.y < 0);
		run (3);
		Assert.DoesNotContain (Host.objects, o => o.name == "Floater");
	}

	[Theory]
	[InlineData (0, 1f)]
	[InlineData (1, 0.9f)]
	[InlineData (2, 0.8f)]
	public void healthDrainsEveryTwoSecondsOnNormalAndEverySecondOnExpert (int difficulty, float alpha) {
		play (difficulty, 60);
		// After 2.1 seconds Normal has drained once and Expert twice. A top heart at 0.9 or 0.8
		// alpha therefore means each drain removes a tenth of a heart.
		run (2.1f);
		Assert.Equal (5, hearts ().Length);
		Assert.Equal (alpha, hearts ().Last ().GetComponent<Image> ().color.a, 2);
	}

	[Fact]
	public void bandsDriveTheCubesAndMarkerAndCrossingsSpawnInTheirLanes () {
		// At 8 kHz, 78 Hz falls in band 2 (lane 0) and 700 Hz in band 5 (a coin in lane -4).
		play (0, 60, 78.125f, 700);
		// Spectrum bins are 8000 / 1024 = 7.8125 Hz wide. 78.125 Hz is bin 10, inside band 2 (bins
		// 6 to 13). 700 Hz is near bin 90, inside band 5 (bins 62 to 125).
		run (0.2f);
		Assert.True (GameObject.Find ("_Audio/Param_2").transform.localScale.y > GameObject.Find ("_Audio/Param_0").transform.localScale.y);
		Assert.True (GameObject.Find ("_Audio/Threshold").transform.localPosition.y > 0);
		Assert.Contains (Host.objects, o => o.tag == "Enemy" && o.transform.position.x == 0);
		Assert.Contains (Host.objects, o => o.tag == "Coin" && o.transform.position.x == -4);
		Assert.DoesNotContain (Host.objects, o => o.tag == "Enemy" && o.transform.position.x != 0);
	}

	[Fact]
	public void pathGoesOnAndMoversComeAndGoAtTheBoundary () {
		play (0, 60);
		GameObject first = GameObject.Find ("Path").transform.Cast<Transform> ().First ().gameObject;
		// Both enemies start at z 15 in lane 4. One sits level with the player's height and the
		// other half a unit higher.
		GameObject low = place ("Enemy", 4, 0, 15), high = place ("Enemy", 4, 0.5f, 15);
		run (1);
		Assert.DoesNotContain (high, Host.objects);
		Assert.InRange (low.transform.position.z, 8, 9.5f);
		run (6);
		Assert.DoesNotContain (low, Host.objects);
		Assert.DoesNotContain (first, Host.objects);
		Assert.InRange (GameObject.Find ("Path").transform.Cast<Transform> ().Count (), 2, 3);
	}

	[Fact]
	public void finishedSongShowsLevelCompleteAndItsBestScoreInTheList () {
		play (0, 1.5f);
		// The 0.5 seconds of the coin drop plus 1.2 more run past the 1.5-second song, so the
		// audio stops and the level ends with a score of 10.
		drop ("Coin");
		run (1.2f);
		Assert.Equal ("Level Complete!", get<Text> ("Canvas/GameOver/Text").text);
		send ("Canvas", "menu");
		send ("Canvas", "level", 0);
		// After the game is saved, the Casual entry shows the best score and turns green.
		Assert.Equal ("10", get<Text> (content + "Song/Casual/Text").text);
		Assert.Equal (Color.green, get<Image> (content + "Song/Casual").color);
	}
}
