// Plain stand-in for the Unity engine's player loop and services (not Unity). `Engine` is the
// stand-in's own face to the host program: it runs one frame per call (Start, Update, coroutines,
// Invoke, then deferred Destroy and a pending scene load) and builds scenes the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static Action<string> Print = Console.WriteLine;
		public static bool QuitRequested;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static string activeScene = "", pendingScene;
		static long frames;
		static readonly List<(Object target, float due)> doomed = new List<(Object, float)>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
		static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Every live object of the scene, inactive ones too, in creation order.
		public static IEnumerable<GameObject> Objects => objects.ToArray();

		public static void Reset(int width, int height)
		{
			foreach (var o in objects.ToArray()) Kill(o);
			doomed.Clear(); routines.Clear(); invokes.Clear();
			PlayerPrefs.prefs.Clear();
			QualitySettings.level = 0;
			frames = 0; Time.time = 0;
			(Screen.width, Screen.height) = (width, height);
			Input.Clear();
			EventSystem.current = new EventSystem();
			QuitRequested = false; pendingScene = null;
		}

		public static void Load(string scene)
		{
			foreach (var o in objects.ToArray()) Kill(o);
			activeScene = scene;
			Scenes[scene]();
			Print("scene loaded: " + scene);
		}

		// Returns whether a scene was loaded at the end of the frame.
		public static bool Frame()
		{
			var behaviours = objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).ToArray();
			// A Start can activate others of the frame's behaviours; they start before the Updates too.
			for (bool again = true; again;)
			{
				again = false;
				foreach (var b in behaviours)
					if (b && !b.started && b.isActiveAndEnabled)
					{
						b.started = again = true;
						Call(b, "Start");
					}
			}
			foreach (var b in behaviours)
				if (b && b.started && b.isActiveAndEnabled)
					Call(b, "Update");

			foreach (var r in routines.ToArray())
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
					routines.Remove(r);
				else if (Due(r.due))
				{
					routines.Remove(r);
					Step(r.owner, r.routine);
				}
			foreach (var i in invokes.ToArray())
				if (Due(i.due))
				{
					invokes.Remove(i);
					if (i.owner) Call(i.owner, i.method);
				}
			foreach (var d in doomed.ToArray())
				if (Due(d.due))
				{
					doomed.Remove(d);
					Kill(d.target);
				}

			Time.time = ++frames * Time.deltaTime;
			var scene = pendingScene;
			pendingScene = null;
			if (scene != null) Load(scene);
			return scene != null;
		}

		static bool Due(float due) => Time.time + 1e-4f >= due;

		// Runs a coroutine to its next yield; null waits a frame, WaitForSeconds its time.
		internal static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			try
			{
				if (routine.MoveNext())
					routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime)));
			}
			catch (Exception e) { Report(owner, "coroutine", e); }
		}

		internal static void Later(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

		internal static void Destroy(Object target, float delay)
		{
			if (target) doomed.Add((target, Time.time + delay));
		}

		static void Kill(Object target)
		{
			if (!target || target is Transform) return;
			target.destroyed = true;
			if (target is Component c)
				c.go.components.Remove(c);
			if (target is GameObject g)
			{
				objects.Remove(g);
				g.transform.SetParentRaw(null);
				foreach (var c2 in g.components) c2.destroyed = true;
				foreach (var child in g.transform.children.ToArray()) Kill(child.gameObject);
			}
		}

		internal static void Enable(GameObject g)
		{
			foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
				if (m.enabled) Call(m, "OnEnable");
			foreach (var child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf) Enable(child.gameObject);
		}

		// Calls a message by name on every component of the object that has it (any access level).
		internal static void Send(GameObject g, string method, object arg)
		{
			foreach (var c in g.components.ToArray()) Call(c, method, arg);
		}

		internal static void Call(Component target, string method, params object[] args)
		{
			var key = (target.GetType(), method, args.Length);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				methods[key] = m;
			}
			try { m?.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(target, method, e.InnerException); }
		}

		public static void Report(Object source, string method, Exception e) =>
			Print($"exception in {source?.GetType().Name}.{method}: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime = 1 / 60f;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public enum TouchPhase { Began, Moved, Ended }

	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	// The host sets the state of each frame: the mouse follows the first finger, as on a phone.
	public static class Input
	{
		public static bool mouseDown, mouseUp, mouseHeld;
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		public static KeyCode keyDown;

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKeyDown(KeyCode key) => keyDown == key;

		public static void Clear()
		{
			mouseDown = mouseUp = mouseHeld = false;
			touches = new Touch[0];
			keyDown = KeyCode.None;
		}
	}

	public enum RuntimePlatform { LinuxPlayer, WebGLPlayer }

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		// No browser here: the URL is printed.
		public static void OpenURL(string url) => Engine.Print("URL opened: " + url);

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.Print("app quit");
		}
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int>();
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static int GetInt(string key) => prefs.TryGetValue(key, out var v) ? v : 0;
		public static void SetInt(string key, int value) => prefs[key] = value;
	}

	public static class QualitySettings
	{
		internal static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Math.Clamp(index, 0, 1);
		public static int GetQualityLevel() => level;
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	// Reads the Resources folder that ships beside the scripts' assembly.
	public static class Resources
	{
		public static Object Load(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (var ext in new[] { ".xml", ".txt" })
				if (File.Exists(file + ext))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
			if (!File.Exists(file + ".prefab"))
				return null;
			// The prefab's art is a blank placeholder: an empty object kept out of the scene.
			var prefab = new GameObject(Path.GetFileName(path));
			Engine.objects.Remove(prefab);
			return prefab;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
	}
}

namespace UnityEngine.EventSystems
{
	// The host sets whether the pointer is over a control and which control was clicked last.
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();
		public GameObject currentSelectedGameObject;
		public bool pointerOverUI;
		public bool IsPointerOverGameObject() => pointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
	}
}
