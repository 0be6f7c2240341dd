/*
 * Sets a cube's height each frame from one audio band. The band index is parsed from the object
 * name starting at its seventh character. The new height is the band buffer value times 1.25, plus
 * the starting height.
 */
using UnityEngine;

public class ParamCube : MonoBehaviour {

	private int band;
	private AudioController aud;
	private float _startScale;
	private float _scaleMultiplier = 1.25f;

	// Use this for initialization
	void Start () {
		band = int.Parse (transform.name.Substring (6));
		aud = transform.parent.GetComponent<AudioController> ();
		_startScale = transform.localScale.y;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localScale = new Vector3 (transform.localScale.x, (aud.GetBandBuffer () [band] * _scaleMultiplier) + _startScale, transform.localScale.z);
	}
}
