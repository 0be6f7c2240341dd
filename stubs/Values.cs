// Stand-in for the Unity engine, not Unity: its value types, maths and audio, only the members
// that the game's scripts call. Audio hands on to NAudio: it decodes the .wav and does the FFT.
using System;
using NAudio.Dsp;
using NAudio.Wave;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Rotates about z, then x, then y, in degrees.
		/// </summary>
		public static Quaternion Euler (float x, float y, float z) => axis (0, 1, 0, y) * axis (1, 0, 0, x) * axis (0, 0, 1, z);

		static Quaternion axis (float ax, float ay, float az, float degrees) {
			float half = degrees * Mathf.PI / 360, s = MathF.Sin (half);
			return new Quaternion (ax * s, ay * s, az * s, MathF.Cos (half));
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3 (v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color green => new Color (0, 1, 0, 1);
		public static Color red => new Color (1, 0, 0, 1);
		public static Color blue => new Color (0, 0, 1, 1);
		public static Color gray => new Color (0.5f, 0.5f, 0.5f, 1);
		public static Color white => new Color (1, 1, 1, 1);
		public override string ToString () => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
	}

	public static class Mathf {
		public const float PI = MathF.PI;

		public static float Sin (float f) => MathF.Sin (f);
		public static float Ceil (float f) => MathF.Ceiling (f);
		public static float Max (float a, float b) => Math.Max (a, b);
		public static float Clamp (float value, float min, float max) => Math.Clamp (value, min, max);
	}

	public static class Random {
		static System.Random random = new System.Random ();

		/// <summary>
		/// max is excluded.
		/// </summary>
		public static int Range (int min, int max) => random.Next (min, max);
	}

	public enum AudioDataLoadState { Loaded, Failed }

	public enum FFTWindow { BlackmanHarris }

	public class AudioClip : Object {
		internal float[] data;
		public int frequency;
		public AudioDataLoadState loadState = AudioDataLoadState.Loaded;
		public float length => data.Length / (float)frequency;
	}

	public class WWW : IDisposable {
		string path;

		public WWW (string url) {
			path = url.Replace ("file://", string.Empty);
		}

		/// <summary>
		/// Decodes the whole .wav at once, mixed down to one channel; a file that does not decode
		/// gives a clip in the Failed state.
		/// </summary>
		public AudioClip GetAudioClip (bool threeD, bool stream) {
			try {
				using WaveFileReader reader = new WaveFileReader (path);
				ISampleProvider samples = reader.WaveFormat.Channels == 2 ? reader.ToSampleProvider ().ToMono () : reader.ToSampleProvider ();
				AudioClip clip = new AudioClip { data = new float [reader.SampleCount], frequency = reader.WaveFormat.SampleRate };
				for (int read = 0, n; read < clip.data.Length && (n = samples.Read (clip.data, read, clip.data.Length - read)) > 0; read += n) {
				}
				return clip;
			}
			catch (Exception) {
				return new AudioClip { loadState = AudioDataLoadState.Failed };
			}
		}

		/// <summary>
		/// The host's request holds nothing once the clip is decoded.
		/// </summary>
		public void Dispose () {
		}
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = clip != null;
		}

		public void Pause () {
			isPlaying = false;
		}

		public void UnPause () {
			isPlaying = clip != null;
		}

		internal void advance (float dt) {
			time += dt;
			isPlaying = time < clip.length;
		}

		/// <summary>
		/// Fills samples with the magnitudes of an FFT of twice as many of the clip's samples from
		/// the current time.
		/// </summary>
		public void GetSpectrumData (float[] samples, int channel, FFTWindow window) {
			int n = samples.Length * 2, start = (int)(time * clip.frequency);
			Complex[] fft = new Complex [n];
			for (int i = 0; i < n && start + i < clip.data.Length; i++) {
				fft [i].X = clip.data [start + i] * (float)FastFourierTransform.BlackmannHarrisWindow (i, n);
			}
			FastFourierTransform.FFT (true, (int)Math.Log2 (n), fft);
			for (int i = 0; i < samples.Length; i++) {
				samples [i] = MathF.Sqrt (fft [i].X * fft [i].X + fft [i].Y * fft [i].Y);
			}
		}
	}
}
