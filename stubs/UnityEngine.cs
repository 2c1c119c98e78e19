// Stand-in for the Unity engine (UnityEngine), which is the host and is not rebuilt here: only what the
// game's scripts call, plus PlayerLoop, the host's part (frames, coroutines, Invoke and application messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in PlayerLoop.objects.ToArray()) {
				T found = go.GetComponent<T>();
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike Unity, which removes the object after the current Update loop, the stub removes
		/// it at once. A Component passed here throws InvalidCastException instead of being
		/// destroyed alone.
		/// </summary>
		public static void Destroy(Object obj) {
			PlayerLoop.objects.Remove((GameObject)obj);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			PlayerLoop.Call(component, "Awake");
			return component;
		}

		public T GetComponent<T>() where T : Object {
			foreach (Component component in components) {
				if (component is T) {
					return component as T;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Object { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Returns void here, while Unity returns a Coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			PlayerLoop.Routine r = new PlayerLoop.Routine { owner = this, steps = routine };
			PlayerLoop.routines.Add(r);
			PlayerLoop.Step(r);
		}

		public void StartCoroutine(string methodName) {
			StartCoroutine((IEnumerator)PlayerLoop.Call(this, methodName));
		}

		public void Invoke(string methodName, float time) {
			StartCoroutine(PlayerLoop.InvokeLater(this, methodName, time));
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return parentTransform; }
			// Unlike Unity, a null parent throws NullReferenceException, and the old parent keeps
			// this transform among its children.
			set {
				parentTransform = value;
				value.children.Add(this);
			}
		}

		public Transform Find(string path) {
			Transform found = this;
			foreach (string part in path.Split('/')) {
				found = found.children.Find(child => child.gameObject.name == part);
				if (found == null) {
					return null;
				}
			}
			return found;
		}

		/// <summary>
		/// Adds the angles to localEulerAngles as they are, while Unity's Rotate works through a
		/// quaternion and reads back angles in 0–360.
		/// </summary>
		public void Rotate(Vector3 eulers) {
			localEulerAngles = localEulerAngles + eulers;
		}
	}

	public class Camera : Behaviour { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>The build target; the host sets it.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Unlike Unity, the process keeps running; only HasQuit records the quit.
		/// </summary>
		public static void Quit() {
			Debug.Log("Application.Quit");
			PlayerLoop.Send("OnApplicationQuit");
			PlayerLoop.HasQuit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		internal static KeyCode keyUp;
		public static bool GetKeyUp(KeyCode key) { return key == keyUp; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Keeps ints and strings; Save() writes them to a file of the user's, read back on first use.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> prefs;

		private static string FilePath {
			get {
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d");
				return Path.Combine(folder, Assembly.GetEntryAssembly().GetName().Name + ".prefs");
			}
		}

		private static Dictionary<string, object> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							string[] parts = line.Split('\t', 3);
							prefs[parts[0]] = parts[1] == "i" ? (object)int.Parse(parts[2]) : parts[2];
						}
					}
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue) {
			object value;
			return Prefs.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			object value;
			return Prefs.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void DeleteAll() { Prefs.Clear(); }

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pref in Prefs) {
				lines.Add(pref.Key + "\t" + (pref.Value is int ? "i" : "s") + "\t" + pref.Value);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class AudioClip : Object
	{
		/// <summary>A blank clip made in code.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name };
		}
	}

	/// <summary>There is no sound device: a played clip is logged.</summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + clip.name); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/path.txt beside the assembly.</summary>
		public static T Load<T>(string path) where T : TextAsset, new() {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new T { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	/// <summary>
	/// Not Unity API: the host's part. Frame() plays one frame (Start before a component's first Update, Update,
	/// coroutines and Invokes), Send() an application message to every component, Reload() starts the player
	/// afresh as a new process would (every static field of the given assemblies and of this one set anew).
	/// </summary>
	public static class PlayerLoop
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int resumeFrame;
			public float resumeAt;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		private static int frameCount;
		public static bool HasQuit;

		public static void Frame(float deltaTime, KeyCode keyUp = KeyCode.None) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			frameCount++;
			Input.keyUp = keyUp;
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (!behaviour.started) {
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.enabled) {
					Call(behaviour, "Update");
				}
			}
			foreach (Routine routine in routines.ToArray()) {
				if (frameCount >= routine.resumeFrame && Time.time >= routine.resumeAt) {
					Step(routine);
				}
			}
			Input.keyUp = KeyCode.None;
		}

		public static void Send(string message, params object[] value) {
			foreach (MonoBehaviour behaviour in Behaviours()) {
				Call(behaviour, message, value);
			}
		}

		public static void Reload(params Assembly[] assemblies) {
			List<Assembly> all = new List<Assembly>(assemblies);
			all.Add(typeof(PlayerLoop).Assembly);
			foreach (Assembly assembly in all) {
				foreach (Type type in assembly.GetTypes()) {
					if (type.ContainsGenericParameters) {
						continue;
					}
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!field.IsLiteral && !field.IsInitOnly) {
							field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
						}
					}
					if (type.TypeInitializer != null) {
						// --- Runs the static initializer again
						DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
						ILGenerator il = rerun.GetILGenerator();
						il.Emit(OpCodes.Call, type.TypeInitializer);
						il.Emit(OpCodes.Ret);
						rerun.Invoke(null, null);
					}
				}
			}
		}

		private static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) {
				foreach (Component component in go.components.ToArray()) {
					if (component is MonoBehaviour) {
						behaviours.Add((MonoBehaviour)component);
					}
				}
			}
			return behaviours;
		}

		internal static void Step(Routine routine) {
			if (!objects.Contains(routine.owner.gameObject) || !routine.steps.MoveNext()) {
				routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
			routine.resumeFrame = frameCount + 1;
			routine.resumeAt = Time.time + (wait != null ? wait.seconds : 0f);
		}

		internal static IEnumerator InvokeLater(MonoBehaviour owner, string methodName, float time) {
			yield return new WaitForSeconds(time);
			Call(owner, methodName);
		}

		/// <summary>Calls a component's method by name, as Unity sends its messages, if it has one.</summary>
		internal static object Call(Component component, string methodName, params object[] args) {
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return null;
			}
			try {
				return method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
		}
	}
}
