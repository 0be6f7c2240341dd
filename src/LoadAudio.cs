/*
 * A coroutine that loads .wav files from StreamingAssets "Audio/Level 1" to "Level 4" as
 * AudioClips. Each file is copied into a temp folder, loaded from there through WWW, and waited on
 * until it is loaded or has failed. Each level's loaded clips are then handed to the canvas, keyed
 * by the 1-based level number.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using UnityEngine;

public class LoadAudio : MonoBehaviour {

	public MainCanvasController canvas;

	public IEnumerator Start() {
		for (int count = 1; count < 5; count++) {
			var files = Directory.GetFiles (Application.streamingAssetsPath + "/Audio/Level " + count + "/", "*.*", SearchOption.AllDirectories)
				.Where(s => s.EndsWith (".wav")).ToList ();

			var clips = new List<AudioClip> ();

			foreach (var fpath in files) {	
				// Takes the text after the last '/' minus its last four characters, so ".../Level
				// 1/Song.wav" gives "Song".
				string name = fpath.Substring(fpath.LastIndexOf ('/') + 1, fpath.Length - 5 - fpath.LastIndexOf ('/'));

				Directory.CreateDirectory (Path.GetTempPath() + "\\Temp_Music");
				File.WriteAllBytes (Path.GetTempPath () + "\\Temp_Music\\" + name + ".wav", File.ReadAllBytes (fpath));

				using WWW www = new WWW ("file://" + Path.GetTempPath () + "\\Temp_Music\\" + name + ".wav");
				AudioClip clip = www.GetAudioClip (true, false);
				clip.name = name;
				// Yields until the clip data is ready, so clips are added one at a time; a file that
				// fails to decode is left out.
				while (!clip.loadState.Equals (AudioDataLoadState.Loaded) && !clip.loadState.Equals (AudioDataLoadState.Failed)) {
					yield return www;
				}
				if (clip.loadState.Equals (AudioDataLoadState.Loaded)) {
					clips.Add (clip);
				}
			}
			// count runs 1 to 4, and addToAudioClips subtracts one to reach the list index.
			canvas.addToAudioClips(count, clips);
		}
	}
}
