/*
 * Each frame, places this object above its starting local Y by the parent AudioController's cutoff
 * value times 1.1.
 */
using UnityEngine;

public class ThresholdMover : MonoBehaviour {

	private float _startPosition;
	private AudioController aud;
	private float _scaleMultiplier = 1.1f;

	void Start () {
		aud = transform.parent.GetComponent<AudioController> ();
		_startPosition = transform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition = new Vector3 (transform.localPosition.x, (aud.GetCutOff () * _scaleMultiplier) + _startPosition, transform.localPosition.z);
	}
}
