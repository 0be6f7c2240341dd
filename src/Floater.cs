/*
 * Shows a signed amount as coloured floating text that drifts up when positive and down when
 * negative, then destroys its object three seconds after setAmount.
 */
using UnityEngine;
using UnityEngine.UI;

public class Floater : MonoBehaviour {

	private Text t;
	private int modifier = 1;

	private void Awake() {
		t = GetComponent<Text> ();
	}

	public void setAmount(int amt) {
		if (amt > 0) {
			t.color = Color.green;
			t.text = "+" + amt;
			modifier = 1;
		}
		else if (amt < 0) {
			t.color = Color.red;
			t.text = amt.ToString ();
			modifier = -1;
		}
		// An amount of zero changes neither text nor direction, but removal is still scheduled.
		Invoke ("kill", 3);
	}

	void Update () {
		transform.Translate (0, Time.deltaTime * 10 * modifier, 0);
	}

	void kill() {
		Destroy (this.gameObject);
	}
}
