/*
 * Scrolls level objects toward the player at a speed scaled by the audio controller's modifier.
 * Path tiles move along local Y and ask the parent PathController for the next tile once. Coins,
 * rewinds, health and fast-forward pickups also bob their "Model" child. Trigger contacts decide
 * which object is destroyed.
 */
using UnityEngine;

public class Mover : MonoBehaviour {

	private float speed = -6.25f;
	private float amplitude = 0.15f;
	private float frequency = 1f;
	private Transform innerTrans;
	private float baseY;
	private AudioController aud;
	private bool floating = false;
	private bool spawned = false;

	private void Start () {
		aud = GameObject.Find ("_Audio").GetComponent<AudioController> ();
		if (this.CompareTag("Coin") || this.CompareTag("Rewind") || this.CompareTag("Health") || this.CompareTag("FastForward")) {
			innerTrans = transform.Find ("Model");
			baseY = innerTrans.localPosition.y;
			floating = true;
		}
	}
	
	void Update () {
		float moveDist = Time.deltaTime * speed * aud.getModifier ();
		if (floating) {
			// Time.fixedTime * PI * 1 gives a sine period of two seconds, moving ±0.15 around the
			// starting height.
			float y = baseY + Mathf.Sin (Time.fixedTime * Mathf.PI * frequency) * amplitude;
			innerTrans.localPosition = new Vector2 (innerTrans.localPosition.x, y);
		}
		if (this.CompareTag ("Path")) {
			transform.Translate (0, moveDist, 0);
			// spawned ensures each tile requests exactly one follow-up tile.
			if (transform.position.z <= 6 && !spawned) {
				spawned = true;
				transform.parent.GetComponent<PathController>().spawnNewPath ();
			}
		}
		else {	
			transform.Translate (moveDist, 0, 0);
		}
	}

	private void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Enemy") && !this.CompareTag("Path")) {
			// Each of two touching enemies gets this callback, and in both cases the higher one is
			// destroyed. At equal heights, each destroys the other.
			if (this.CompareTag ("Enemy")) {
				if (other.transform.position.y < transform.position.y) {
					Destroy (this.gameObject);
				}
				else {
					Destroy (other.gameObject);
				}
			}
			else {
				Destroy (this.gameObject);
			}
		}
		if (other.CompareTag ("Boundary") && this.CompareTag("Path")) {
			Destroy (this.gameObject);
		}
		else if((other.CompareTag("Boundary") || other.CompareTag("Player")) && !this.CompareTag("Path")){	
			Destroy (this.gameObject);
		}
	}
}
