/*
 * Handles the player: lane moves of 2 units within x ±4, pausing with Escape, and pickups or hits
 * that change health, score and audio. Health is sent to the canvas each frame. At zero, input
 * stops, the audio state is set to false, and gameover is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour {

	private AudioController aud;
	private CanvasController canvas;

	private int max;
	private int score;
	private float health;
	private float maxHealth;
	public bool paused;
	
	private void Awake () {
		max = 4;
		score = 0;
		maxHealth = 5f;
		health = maxHealth;
		aud = GameObject.Find ("_Audio").GetComponent<AudioController> ();
		canvas = GameObject.Find ("Canvas").GetComponent<CanvasController> ();
	}

	void Start () {
		canvas.updateScore (score, 0);
	}

	void Update () {
		if (health > 0f) {
			canvas.healthUpdate (health);
			if (!paused) {
				// The bound checks compare x exactly against ±max, and moves are in steps of 2.
				if ((Input.GetKeyUp (KeyCode.RightArrow) || Input.GetKeyUp (KeyCode.D)) && transform.position.x != max) {
					transform.Translate (2f, 0, 0);
				}
				else if ((Input.GetKeyUp (KeyCode.LeftArrow) || Input.GetKeyUp (KeyCode.A)) && transform.position.x != -max) {
					transform.Translate (-2f, 0, 0);
				}
			}
			if (Input.GetKeyUp (KeyCode.Escape)) {
				if (!paused) {
					canvas.pause ();
					paused = true;
				} else {
					canvas.unPause ();
					paused = false;
				}
			}
		}
		else {
			aud.setAudioState (false);
		}
	}
		
	private void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("Enemy")) {
			health -= 1;
			// Clamping keeps health within 0 to 5, so the equality check below can fire.
			health = Mathf.Clamp (health, 0f, maxHealth);
			if (health == 0f) {
				canvas.gameover ("Game Over!");
			}
		}
		else if (other.CompareTag ("Coin")) {
			score += 10;
			canvas.updateScore (score, 10);
		}
		else if (other.CompareTag ("Health")) {
			health += 1;
			health = Mathf.Clamp (health, 0f, maxHealth);
		}
		else if (other.CompareTag ("Rewind")) {
			// The integer Random.Range excludes its upper bound, so 10 or 20 is deducted and
			// rewound.
			int modifier = Random.Range (1, 3) * 10;
			score -= modifier;
			canvas.updateScore (score, -modifier);
			aud.rewindAudio (modifier);
		} 
		else if (other.CompareTag ("FastForward")) {
			// Gives 3, 4 or 5.
			int modifier = Random.Range (3, 6);
			aud.fastForwardAudio (modifier);
		}
	}

	public int getScore () {
		return score;
	}

	/// <summary>
	/// Drains 0.1 health every rate seconds by restarting itself. Clamping makes the float land on
	/// exactly 0, and ticks at zero call gameover again.
	/// </summary>
	public IEnumerator decrementHP(float rate) {
		yield return new WaitForSeconds (rate);
		this.health -= 0.1f;
		health = Mathf.Clamp (health, 0f, maxHealth);
		if (health == 0f) {
			canvas.gameover ("Game Over!");
		}
		StartCoroutine (decrementHP (rate));
	}
}
