/*
 * Keeps a row of heart images under the child "Hearts" in step with a fractional health value.
 * Start fills a stack with five hearts from a resource prefab, so barUpdate must not run before
 * it. Each barUpdate call moves the count toward the rounded-up health, resets every heart to
 * white, and then fades the top heart by the fractional part.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeartBarController : MonoBehaviour {

	private GameObject Heart;
	private Stack<GameObject> hearts;
	private int MAX = 5;

	private void Start () {
		Heart = Resources.Load<GameObject>("Sprites/Heart_Img");
		hearts = new Stack<GameObject> ();
		for (int i = 0; i < MAX; ++i) {
			GameObject h = Instantiate (Heart);
			h.transform.SetParent (transform.Find ("Hearts"));
			h.name = i.ToString ();
			hearts.Push (h);
		}
	}

	public void fadeHeart(float amt) {
		if (amt > 0) {
			GameObject h = hearts.Peek ();
			Image img = h.GetComponent<Image> ();
			img.color = new Color (img.color.r, img.color.g, img.color.b, img.color.a * amt);
		}	
	}

	public void barUpdate (float num) {
		// At most one heart is added or removed per call. For example, 5 hearts with num 3.7 gives
		// Ceil 4, so one heart is popped.
		if (hearts.Count > Mathf.Ceil (num)) {
			GameObject h = hearts.Pop ();
			Destroy (h);
		}
		else if (hearts.Count < Mathf.Ceil (num)) {
			GameObject h = Instantiate (Heart);
			h.transform.SetParent (transform.Find ("Hearts"));
			hearts.Push (h);
		}
		cleanHearts ();
		// For num 4.3, the top heart's alpha becomes 0.3 after cleanHearts reset it. Whole numbers
		// give 0, which skips the fade.
		fadeHeart (num % 1);
	}

	private void cleanHearts () {
		foreach(GameObject h in hearts) {
			Image img = h.GetComponent<Image> ();	
			img.color = Color.white;
		}
	}
}
