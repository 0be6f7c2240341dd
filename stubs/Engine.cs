// Stand-in for the Unity engine, not Unity: only the members that the game's scripts call, plain,
// and Host, which does the engine's part (scenes, prefabs, the frame loop and input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		/// <summary>
		/// Clones the object with its children; the clone is awake at once.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Transform parent = null) {
			// Unlike Unity, where a clone is named with "(Clone)" appended, this clone keeps the
			// original's name, so tests can find popups by the name "Floater".
			GameObject clone = original.copy (parent);
			Host.behaviours (clone.tree ()).ForEach (Host.awake);
			return clone;
		}

		/// <summary>
		/// The object goes at the end of the frame.
		/// </summary>
		public static void Destroy (GameObject obj) {
			obj.destroyed = true;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool active = true, destroyed;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Host.objects.Add (this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value) {
			active = value;
		}

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof(T));

		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		/// <summary>
		/// An active object by name, or by a path that starts at an object's name.
		/// </summary>
		public static GameObject Find (string path) {
			string[] part = path.Split ('/', 2);
			Transform t = Host.objects.FirstOrDefault (o => o.name == part [0] && o.activeInHierarchy)?.transform;
			if (part.Length > 1) {
				t = t?.Find (part [1]);
			}
			return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}

		public void SendMessage (string method, object value = null) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour> ().ToList ()) {
				// A method that no behaviour has is skipped silently here. Unity's SendMessage
				// with its default options reports an error when there is no receiver.
				Host.call (b, method, value);
			}
		}

		internal IEnumerable<GameObject> tree () => transform.children.SelectMany (c => c.gameObject.tree ()).Prepend (this);

		internal GameObject copy (Transform parent) {
			GameObject g = new GameObject (name) { tag = tag, active = active };
			g.components = components.Select (c => c.copy (g)).ToList ();
			g.transform = g.GetComponent<Transform> ();
			g.transform.SetParent (parent);
			foreach (Transform child in transform) {
				child.gameObject.copy (g.transform);
			}
			return g;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag => gameObject.tag;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		public bool CompareTag (string t) => tag == t;

		internal virtual Component copy (GameObject owner) {
			Component c = (Component)MemberwiseClone ();
			c.gameObject = owner;
			return c;
		}
	}

	public class Transform : Component, IEnumerable {
		internal List<Transform> children = new List<Transform> ();
		public Transform parent { get; private set; }
		public Vector3 localPosition, localScale = new Vector3 (1, 1, 1);
		public Quaternion localRotation = new Quaternion (0, 0, 0, 1);
		public Vector3 position => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
		public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

		/// <summary>
		/// Keeps the local position, rotation and scale.
		/// </summary>
		public void SetParent (Transform p) {
			parent?.children.Remove (this);
			// Unity's one-argument SetParent keeps the world position and changes the local values
			// instead. This stub moves the child with its new parent.
			parent = p;
			p?.children.Add (this);
		}

		public Transform Find (string path) {
			Transform t = this;
			foreach (string n in path.Split ('/')) {
				t = t?.children.FirstOrDefault (c => c.name == n);
			}
			return t;
		}

		/// <summary>
		/// Moves along the object's own axes.
		/// </summary>
		public void Translate (float x, float y, float z) {
			localPosition = localPosition + localRotation * new Vector3 (x, y, z);
		}

		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();

		internal override Component copy (GameObject owner) {
			Transform t = (Transform)base.copy (owner);
			t.children = new List<Transform> ();
			t.parent = null;
			return t;
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		public void Invoke (string method, float delay) {
			Host.routines.Add (new Host.Routine { owner = this, method = method, due = Time.time + delay });
		}

		/// <summary>
		/// Runs the routine up to its first yield at once.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) {
			Host.step (new Host.Routine { owner = this, routine = routine });
		}
	}

	public class Collider : Component {
		/// <summary>
		/// A box of this size around the world position.
		/// </summary>
		public Vector3 size = new Vector3 (1, 1, 1);

		internal bool overlaps (Collider other) {
			// Any two colliders that overlap get OnTriggerEnter here. In Unity this needs
			// isTrigger on one collider and a Rigidbody on at least one of them, and Collider is
			// abstract, with size living on BoxCollider.
			Vector3 d = transform.position - other.transform.position, s = size + other.size;
			return Math.Abs (d.x) * 2 < s.x && Math.Abs (d.y) * 2 < s.y && Math.Abs (d.z) * 2 < s.z;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	[AttributeUsage (AttributeTargets.All)]
	public class HideInInspector : Attribute {
	}

	public static class Time {
		public static float deltaTime, time, fixedTime, timeScale = 1;
	}

	public enum KeyCode { A, D, LeftArrow, RightArrow, Escape }

	public static class Input {
		public static bool GetKeyUp (KeyCode key) => Host.keys.Contains (key);
	}

	public static class Application {
		public static string streamingAssetsPath = Path.GetFullPath ("StreamingAssets");
		public static string persistentDataPath = Directory.CreateDirectory (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".local/share/rhythm-game")).FullName;
	}

	public static class Resources {
		public static T Load<T> (string path) where T : Object => Host.resources.GetValueOrDefault (path) as T;

		public static Object[] LoadAll (string folder, Type type) =>
			Host.resources.Where (r => r.Key.StartsWith (folder + "/") && type.IsInstanceOfType (r.Value)).Select (r => r.Value).ToArray ();
	}

	/// <summary>
	/// The host's side: scenes and prefabs are registered here, keys queued, and frames run.
	/// </summary>
	public static class Host {
		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			public string method;
			public float due;
		}

		public static readonly List<GameObject> objects = new List<GameObject> ();
		internal static List<Routine> routines = new List<Routine> ();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object> ();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		internal static string pending;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static HashSet<KeyCode> queued = new HashSet<KeyCode> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		public static void scene (string name, Action build) {
			scenes [name] = build;
		}

		/// <summary>
		/// Makes obj a resource at path; a GameObject leaves the scene to become a prefab.
		/// </summary>
		public static void prefab (string path, Object obj) {
			resources [path] = obj;
			if (obj is GameObject g) {
				objects.RemoveAll (g.tree ().Contains);
			}
		}

		/// <summary>
		/// The key counts as released in the next frame.
		/// </summary>
		public static void press (KeyCode key) {
			queued.Add (key);
		}

		public static void frame (float dt) {
			if (pending != null) {
				objects.Clear ();
				routines.Clear ();
				touching.Clear ();
				scenes [pending] ();
				pending = null;
			}
			(keys, queued) = (queued, new HashSet<KeyCode> ());
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.fixedTime = Time.time;
			List<MonoBehaviour> live = behaviours (objects);
			live.ForEach (awake);
			foreach (MonoBehaviour b in live.Where (b => !b.started)) {
				b.started = true;
				if (call (b, "Start") is IEnumerator routine) {
					b.StartCoroutine (routine);
				}
			}
			live.ForEach (b => call (b, "Update"));
			foreach (Routine r in routines.Where (r => Time.time >= r.due).ToList ()) {
				routines.Remove (r);
				if (r.method != null) {
					call (r.owner, r.method);
				}
				else {
					step (r);
				}
			}
			foreach (AudioSource s in objects.SelectMany (o => o.components.OfType<AudioSource> ()).Where (s => s.isPlaying)) {
				s.advance (dt);
			}
			List<Collider> colliders = objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Collider> ()).ToList ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < colliders.Count; i++) {
				foreach (Collider other in colliders.Skip (i + 1).Where (colliders [i].overlaps)) {
					now.Add ((colliders [i], other));
					// Only a pair that was not overlapping in the previous frame fires, like
					// Unity's enter event. There is no stay or exit event here.
					if (!touching.Contains ((colliders [i], other))) {
						trigger (colliders [i], other);
						trigger (other, colliders [i]);
					}
				}
			}
			touching = now;
			foreach (GameObject gone in objects.Where (o => o.destroyed).ToList ()) {
				gone.transform.SetParent (null);
				objects.RemoveAll (gone.tree ().Contains);
			}
			// Coroutines end only when their object is destroyed. Unity also stops them when the
			// GameObject is deactivated.
			routines.RemoveAll (r => !objects.Contains (r.owner.gameObject));
		}

		internal static List<MonoBehaviour> behaviours (IEnumerable<GameObject> list) =>
			list.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();

		internal static void awake (MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				call (b, "Awake");
			}
		}

		/// <summary>
		/// Runs a coroutine to its next yield and schedules the rest: after a WaitForSeconds in
		/// scaled time, else in the next frame.
		/// </summary>
		internal static void step (Routine r) {
			if (r.routine.MoveNext ()) {
				r.due = Time.time + (r.routine.Current is WaitForSeconds w ? w.seconds : 0);
				routines.Add (r);
			}
		}

		static void trigger (Collider self, Collider other) {
			foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour> ()) {
				call (b, "OnTriggerEnter", other);
			}
		}

		internal static object call (object target, string method, object value = null) {
			MethodInfo m = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m?.Invoke (target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Length == 0 ? null : new[] { value }, null);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>
		/// The scene is built at the start of the next frame.
		/// </summary>
		public static void LoadScene (string name) {
			Host.pending = name;
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Component {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = string.Empty;
	}

	public class Image : Graphic {
	}

	public class Button : Component {
		public bool interactable = true;
	}
}
