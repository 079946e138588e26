// Stand-in of the Unity engine, not the engine: only the members that the game's scripts, the example
// and the tests call, and a frame loop as the engine runs one. Members marked "stand-in only" are not
// Unity's: through them the host (example, tests) runs frames and presses keys.
// GetComponent on a GameObject that lacks the component adds one, so a blank placeholder model answers
// for its Animator and SkinnedMeshRenderer. Rotation is kept, not applied; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static void Destroy (Object obj)
		{
			// Only a flag is set here, and the object stays in every list; Unity removes it after
			// the current frame's updates.
			obj.destroyed = true;
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			// Only a GameObject can be copied here, unlike Unity, which also instantiates
			// components and other objects.
			GameObject copy = ((GameObject)(Object)original).Copy ();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return (T)(Object)copy;
		}
	}

	public class GameObject : Object
	{
		public int layer;
		bool active = true;
		List<Component> components = new List<Component> ();

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			AddComponent<Transform> ();
		}

		public Transform transform { get { return (Transform)components [0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			active = value;
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			return Attach (new T ());
		}

		T Attach<T> (T component) where T : Component
		{
			component.gameObject = this;
			components.Add (component);
			if (component is MonoBehaviour) {
				MonoBehaviour.live.Add (component as MonoBehaviour);
			}
			return component;
		}

		public T GetComponent<T> () where T : Component, new ()
		{
			return Find<T> (false) ?? AddComponent<T> ();
		}

		public T GetComponentInChildren<T> () where T : Component, new ()
		{
			return Find<T> (true) ?? AddComponent<T> ();
		}

		T Find<T> (bool children) where T : Component
		{
			T found = (T)components.FirstOrDefault (c => c is T && !c.destroyed);
			for (int i = 0; children && found == null && i < transform.children.Count; i++) {
				found = transform.children [i].gameObject.Find<T> (true);
			}
			return found;
		}

		// copies the components and the children
		internal GameObject Copy ()
		{
			GameObject copy = new GameObject (name + "(Clone)") { active = active, layer = layer };
			copy.components.Clear ();
			foreach (Component c in components) {
				copy.Attach (c.Copy ());
			}
			foreach (Transform child in transform.children.ToArray ()) {
				child.gameObject.Copy ().transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () where T : Component, new ()
		{
			return gameObject.GetComponent<T> ();
		}

		internal virtual Component Copy ()
		{
			return (Component)MemberwiseClone ();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public void Translate (float x, float y, float z)
		{
			position = new Vector3 (position.x + x, position.y + y, position.z + z);
		}

		internal override Component Copy ()
		{
			Transform copy = (Transform)base.Copy ();
			copy.parentTransform = null;
			copy.children = new List<Transform> ();
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static List<MonoBehaviour> live = new List<MonoBehaviour> ();
		static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>> ();
		static float now;
		bool started;

		public void Invoke (string methodName, float time)
		{
			invokes.Add (Tuple.Create (this, methodName, now + time));
		}

		public void CancelInvoke (string methodName)
		{
			invokes.RemoveAll (i => i.Item1 == this && i.Item2 == methodName);
		}

		// stand-in only: one frame of step seconds; Start once, then Update, then the invokes that fall due
		public static void Frame (float step)
		{
			Time.deltaTime = step * Time.timeScale;
			now += Time.deltaTime;
			MonoBehaviour[] running = live.ToArray ();
			foreach (MonoBehaviour b in running) {
				if (!b.started && b.Running ()) {
					b.started = true;
					b.Call ("Start");
				}
			}
			foreach (MonoBehaviour b in running) {
				if (b.started && b.Running ()) {
					b.Call ("Update");
				}
			}
			Tuple<MonoBehaviour, string, float> due;
			while ((due = invokes.Where (i => i.Item3 <= now).OrderBy (i => i.Item3).FirstOrDefault ()) != null) {
				invokes.Remove (due);
				if (!due.Item1.destroyed && !due.Item1.gameObject.destroyed) {
					due.Item1.Call (due.Item2);
				}
			}
			Input.keys.Clear ();
		}

		// a level load leaves the old scene's behaviours and invokes behind
		internal static void Unload ()
		{
			live.Clear ();
			invokes.Clear ();
		}

		internal override Component Copy ()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy ();
			copy.started = false;
			return copy;
		}

		bool Running ()
		{
			return enabled && !destroyed && gameObject.activeInHierarchy;
		}

		void Call (string method)
		{
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator * (Vector3 v, float f)
		{
			return new Vector3 (v.x * f, v.y * f, v.z * f);
		}
	}

	public struct Quaternion
	{
	}

	public struct Color
	{
	}

	public static class Mathf
	{
		public static float Cos (float f)
		{
			return (float)Math.Cos (f);
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1.0f;
	}

	public enum KeyCode { Escape = 27, Mouse0 = 323 }

	public static class Input
	{
		internal static List<KeyCode> keys = new List<KeyCode> ();

		// stand-in only: the key (KeyCode.Mouse0 for the mouse button) is down during the next frame
		public static void Press (KeyCode key)
		{
			keys.Add (key);
		}

		public static bool GetMouseButtonDown (int button)
		{
			return keys.Contains (KeyCode.Mouse0 + button);
		}

		public static bool GetKey (KeyCode key)
		{
			return keys.Contains (key);
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName;
		// stand-in only: Quit was called
		public static bool quit;

		public static void Quit ()
		{
			quit = true;
		}

		public static void LoadLevel (string name)
		{
			// Here the name changes and the old behaviours and invokes stop at once. Unity
			// finishes the load at the end of the frame and destroys the old scene's objects.
			loadedLevelName = name;
			MonoBehaviour.Unload ();
		}
	}

	public static class Resources
	{
		// the file under Resources/ beside the program, by its extension; null when there is none
		public static Object Load (string path)
		{
			string dir = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
			string name = Path.GetFileName (path);
			string file = Directory.Exists (dir) ? Directory.GetFiles (dir, name + ".*").FirstOrDefault () : null;
			switch (file == null ? null : Path.GetExtension (file)) {
			case null:
				return null;
			case ".mat":
				return new Material { name = name };
			case ".prefab":
				return new GameObject (name);
			default:
				return new AudioClip { name = name };
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");

		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, string> ();
					foreach (string line in File.Exists (file) ? File.ReadAllLines (file) : new string[0]) {
						prefs [line.Split ('\t') [0]] = line.Substring (line.IndexOf ('\t') + 1);
					}
				}
				return prefs;
			}
		}

		public static bool HasKey (string key)
		{
			return Prefs.ContainsKey (key);
		}

		public static int GetInt (string key)
		{
			return HasKey (key) ? int.Parse (Prefs [key]) : 0;
		}

		public static string GetString (string key, string defaultValue = "")
		{
			return HasKey (key) ? Prefs [key] : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Prefs [key] = value.ToString ();
		}

		public static void SetFloat (string key, float value)
		{
			Prefs [key] = value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void SetString (string key, string value)
		{
			Prefs [key] = value;
		}

		public static void DeleteAll ()
		{
			Prefs.Clear ();
		}

		public static void Save ()
		{
			// Prefs are written as key, tab, value lines to PlayerPrefs.txt beside the program,
			// not to Unity's per-platform store, and are read back from there on first use.
			File.WriteAllLines (file, Prefs.Select (p => p.Key + "\t" + p.Value));
		}
	}

	public class Material : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class MeshRenderer : Component
	{
		public Material material;
	}

	public class SkinnedMeshRenderer : Component
	{
	}

	public class Animator : Behaviour
	{
		// stand-in only: the state last played
		public string state;

		public void Play (string stateName)
		{
			state = stateName;
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		// stand-in only: every clip this source has played, in order
		public List<string> played = new List<string> ();

		public void Play ()
		{
			played.Add (clip.name);
		}

		public void PlayOneShot (AudioClip oneShot)
		{
			played.Add (oneShot.name);
		}
	}

	public struct LayerMask
	{
		// the project's layer "Player" is user layer 8
		public static int NameToLayer (string layerName)
		{
			// Every name but Player gives 0 here; Unity gives each defined layer its own index and
			// -1 for a name that is not defined.
			return layerName == "Player" ? 8 : 0;
		}
	}
}
