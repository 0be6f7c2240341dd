using UnityEngine;

/// <summary>
/// Plays the chosen song, splits its spectrum into eight bands for the visualiser, and spawns an
/// enemy or a pickup in a band's lane whenever that band's buffer rises above the cut-off.
/// </summary>
public class AudioController : MonoBehaviour {

	private AudioSource source;
	private CanvasController canvas;
	private float[] samples = new float[512];
	private float[] bandBuffer = new float[8];
	private bool[] aboveCutOff = new bool[8];
	private float cutOff;
	private float _cutOffFactor = 1.5f;
	private bool playing = true;

	void Start () {
		source = GetComponent<AudioSource> ();
		canvas = GameObject.Find ("Canvas").GetComponent<CanvasController> ();
		source.clip = MainCanvasController.levelAudio;
		source.Play ();
	}

	void Update () {
		if (!playing) {
			return;
		}
		if (!source.isPlaying) {
			canvas.gameover ("Level Complete!");
			return;
		}
		source.GetSpectrumData (samples, 0, FFTWindow.BlackmanHarris);
		float mean = 0;
		for (int band = 0, bin = 0; band < 8; band++) {
			// Band n sums 2^(n+1) bins and the last one takes the two left over, so the eight
			// bands cover all 512.
			float sum = 0;
			for (int end = band == 7 ? samples.Length : bin + (2 << band); bin < end; bin++) {
				sum += samples [bin];
			}
			// Buffers rise at once and fall gradually.
			bandBuffer [band] = Mathf.Max (sum, bandBuffer [band] * 0.8f);
			mean += bandBuffer [band] / 8;
		}
		// The cut-off follows the bands' mean a factor above it, lagging so that beats cross it.
		cutOff += (mean * _cutOffFactor - cutOff) * 0.1f;
		for (int band = 0; band < 8; band++) {
			if (bandBuffer [band] > cutOff && !aboveCutOff [band]) {
				spawn (band);
			}
			aboveCutOff [band] = bandBuffer [band] > cutOff;
		}
	}

	/// <summary>
	/// Bands 0 to 4 spawn an enemy, 5 a coin, 6 a health or a rewind, 7 a fast-forward, in lane
	/// x = (band % 5) * 2 - 4 at z 21.
	/// </summary>
	private void spawn (int band) {
		string prefab = "Enemy";
		if (band == 5) {
			prefab = "Coin";
		}
		else if (band == 6) {
			prefab = Random.Range (0, 2) == 0 ? "Health" : "Rewind";
		}
		else if (band == 7) {
			prefab = "FastForward";
		}
		GameObject spawned = Instantiate (Resources.Load<GameObject> ("Prefabs/Main/" + prefab));
		spawned.transform.localPosition = new Vector3 ((band % 5) * 2 - 4, 0, 21);
	}

	public float[] GetBandBuffer () {
		return bandBuffer;
	}

	public float GetCutOff () {
		return cutOff;
	}

	/// <summary>
	/// 1 while the song plays, 0 once setAudioState (false) stopped it; movers scale their speed by it.
	/// </summary>
	public float getModifier () {
		return playing ? 1 : 0;
	}

	public void setAudioState (bool state) {
		playing = state;
		if (state) {
			source.UnPause ();
		}
		else {
			source.Pause ();
		}
	}

	public void rewindAudio (int seconds) {
		source.time = Mathf.Clamp (source.time - seconds, 0, source.clip.length);
	}

	public void fastForwardAudio (int seconds) {
		source.time = Mathf.Clamp (source.time + seconds, 0, source.clip.length);
	}
}
