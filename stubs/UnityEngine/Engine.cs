// Stand-in for the Unity engine's player loop, not a Unity API: the scene's objects, the frames, coroutines and
// invokes, Instantiate and Destroy, and the input and scene changes that the host (example/) hands in and reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour m_owner;
			public IEnumerator m_steps;
			public string m_method;
			public int m_frame;
			public float m_time;
			public float m_repeatRate;
		}

		internal static List<GameObject> s_objects = new List<GameObject>();
		static List<Routine> s_routines = new List<Routine>();

		// Game time advances a fixed step a frame, so runs are quick and repeatable.
		public const float s_frameTime = 0.02f;
		public static int s_frame;

		// Input for the next frame, set by the host; the presses last one frame.
		public static Vector3 s_mousePosition;
		public static bool s_bMouseDown, s_bMouseUp;
		public static List<KeyCode> s_keysDown = new List<KeyCode>();

		// The scene that Application.LoadLevel asked for, for the host to load after the frame.
		public static string s_levelToLoad;

		internal static List<GameObject> Active() { return s_objects.FindAll(o => o.activeInHierarchy); }

		public static void Frame()
		{
			s_frame++;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject o in Active())
				foreach (Component component in o.m_components)
					if (component is MonoBehaviour)
						behaviours.Add((MonoBehaviour)component);
			foreach (MonoBehaviour behaviour in behaviours)
				if (!behaviour.m_bStarted && !behaviour.m_bDestroyed)
				{
					behaviour.m_bStarted = true;
					Call(behaviour, "Start", null);
				}
			foreach (MonoBehaviour behaviour in behaviours)
				if (!behaviour.m_bDestroyed && behaviour.gameObject.activeInHierarchy)
					Call(behaviour, "Update", null);
			foreach (Routine routine in s_routines.ToArray())
				if (s_routines.Contains(routine) && routine.m_frame <= s_frame && routine.m_time <= Time.time)
				{
					if (routine.m_steps != null)
						Step(routine);
					else
					{
						if (routine.m_repeatRate < 0)
							s_routines.Remove(routine);
						routine.m_time += routine.m_repeatRate;
						Call(routine.m_owner, routine.m_method, null);
					}
				}
			s_bMouseDown = s_bMouseUp = false;
			s_keysDown.Clear();
		}

		// Removes every object, coroutine and invoke, as loading a scene does.
		public static void Clear()
		{
			foreach (GameObject o in s_objects.ToArray())
				Destroy(o);
			s_routines.Clear();
			s_levelToLoad = null;
		}

		// Takes an object and its children out of the scene: they are neither updated, found nor hit.
		public static void MakePrefab(GameObject prefab)
		{
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>())
				s_objects.Remove(t.gameObject);
		}

		// Calls a method by name, private ones too; null when the object has none.
		public static object Call(object target, string methodName, object value)
		{
			MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void Awake(Component component)
		{
			if (component is MonoBehaviour)
			{
				Call(component, "Awake", null);
				Call(component, "OnEnable", null);
			}
		}

		// Runs to the first yield at once; null waits a frame, WaitForSeconds waits game time.
		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
		{
			Routine routine = new Routine { m_owner = owner, m_steps = steps };
			s_routines.Add(routine);
			Step(routine);
		}

		static void Step(Routine routine)
		{
			if (!routine.m_steps.MoveNext())
			{
				s_routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.m_steps.Current as WaitForSeconds;
			routine.m_frame = s_frame + 1;
			routine.m_time = wait == null ? 0 : Time.time + wait.m_seconds;
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			s_routines.Add(new Routine { m_owner = owner, m_method = methodName, m_time = Time.time + time, m_repeatRate = repeatRate });
		}

		// Copies the object with its children, names, tags, transforms and components. A component is copied as Unity's
		// serializer does: public fields copied, others fresh, and a reference into the copied hierarchy points at its copy.
		internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, copies);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component)
					foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					{
						object value = field.GetValue(pair.Key);
						if (value is ICollection && !(value is Array))
							continue; // Unity doesn't serialize an ArrayList: each copy keeps its own
						if (value is Object && copies.ContainsKey((Object)value))
							value = copies[(Object)value];
						field.SetValue(pair.Value, value);
					}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Object component in copies.Values)
				if (component is Component)
					Awake((Component)component);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.m_bActive = original.m_bActive;
			copy.transform.m_parent = parent;
			if (parent != null)
				parent.m_children.Add(copy.transform);
			copies[original] = copy;
			foreach (Component component in original.m_components)
				copies[component] = component is Transform ? copy.transform : copy.Add((Component)Activator.CreateInstance(component.GetType()));
			foreach (Transform child in original.transform.m_children)
				CopyTree(child.gameObject, copy.transform, copies);
			return copy;
		}

		// Removes the object and its children with their coroutines and invokes.
		internal static void Destroy(GameObject target)
		{
			if (target.transform.m_parent != null)
				target.transform.m_parent.m_children.Remove(target.transform);
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
			{
				s_objects.Remove(t.gameObject);
				t.gameObject.m_bDestroyed = true;
				foreach (Component component in t.gameObject.m_components)
				{
					component.m_bDestroyed = true;
					s_routines.RemoveAll(r => r.m_owner == component);
				}
			}
		}
	}

	public static class Time
	{
		public static float time { get { return Engine.s_frame * Engine.s_frameTime; } }
	}

	public class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public enum KeyCode { Escape, Menu }

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector3 position;
	}

	// Mouse only: there are no touches on the desktop.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.s_mousePosition; } }
		public static int touchCount { get { return 0; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.s_bMouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.s_bMouseUp; }
		public static bool GetKeyDown(KeyCode key) { return Engine.s_keysDown.Contains(key); }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WP8Player }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void LoadLevel(string name) { Engine.s_levelToLoad = name; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	// Reads src/Assets/Resources, which the build copies beside the program.
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".txt");
			return System.IO.File.Exists(file) ? new TextAsset { name = path, text = System.IO.File.ReadAllText(file) } : null;
		}
	}
}
