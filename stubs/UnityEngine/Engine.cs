// Stand-in for the Unity engine (not served by any registry): objects, components, the player loop
// and coroutines, run in plain .NET. Host is the stand-in's own API for the example and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static Object FindObjectOfType(Type type)
		{
			return Host.components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		public Transform transform;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Host.gameObjects.Add(this);
			transform = (Transform)AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (var t in types.Where(t => t != typeof(RectTransform)))
				AddComponent(t);
		}

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			if (value)
				Host.AwakePending();
			else
				Host.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Host.components.Add(c);
			Host.AwakePending();
			return c;
		}
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localEulerAngles;

		// Positions are not modelled: every object sits at its parent's centre, where LookAt keeps the rotation.
		public void LookAt(Transform target) { }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool awoken, started;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			Host.coroutines.Add(c);
			c.Advance();
			return c;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		int waitFrame;
		float waitUntil;

		internal bool Ready()
		{
			if (wait is Coroutine c) return c.done;
			if (wait is WWW w) return w.isDone;
			return Host.frame > waitFrame && Time.time >= waitUntil;
		}

		internal void Advance()
		{
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
				wait = routine.Current;
				if (wait is IEnumerator nested)
					wait = owner.StartCoroutine(nested);
				waitFrame = Host.frame;
				waitUntil = wait is WaitForSeconds s ? Time.time + s.seconds : 0;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
			}
			if (done) Host.coroutines.Remove(this);
		}
	}

	/// <summary>
	/// Stand-in only: the host's part that Unity's player and scene serializer play. It starts the
	/// loop, steps frames, feeds input and sets serialized fields.
	/// </summary>
	public static class Host
	{
		internal static List<GameObject> gameObjects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
		internal static Vector2? click, pendingClick;
		internal static TouchScreenKeyboard keyboard;
		internal static int frame;
		static bool running;
		static string lastDrawn = "";
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static bool quitRequested;
		public static List<string> openedUrls = new List<string>();

		/// <summary>Drops the scene and all per-run state, as loading a new scene and player would.</summary>
		public static void Reset()
		{
			foreach (var o in gameObjects.Cast<Object>().Concat(components)) o.destroyed = true;
			gameObjects.Clear(); components.Clear(); coroutines.Clear(); keys.Clear(); pendingKeys.Clear(); openedUrls.Clear();
			click = pendingClick = null;
			keyboard = null;
			running = quitRequested = false;
			frame = 0;
			lastDrawn = "";
			Time.time = Time.deltaTime = 0;
			Input.location = new LocationService();
			Application.platform = RuntimePlatform.LinuxPlayer;
			UnityEngine.EventSystems.EventSystem.current = null;
		}

		public static void StartLoop()
		{
			running = true;
			AwakePending();
		}

		internal static void AwakePending()
		{
			if (!running) return;
			foreach (var b in components.OfType<Behaviour>().ToList())
				if (!b.awoken && b.gameObject.activeInHierarchy)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
		}

		public static void Step(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			keys = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
			click = pendingClick;
			pendingClick = null;

			foreach (var b in Live())
				if (!b.started)
				{
					b.started = true;
					if (Send(b, "Start") is IEnumerator e) ((MonoBehaviour)b).StartCoroutine(e);
				}
			foreach (var b in Live()) Send(b, "Update");

			for (bool moved = true; moved; )
			{
				moved = false;
				foreach (var c in coroutines.ToList())
					if (!c.done && c.owner.isActiveAndEnabled && c.Ready())
					{
						c.Advance();
						moved = true;
					}
			}

			GUI.drawn.Clear();
			foreach (var b in Live())
			{
				GUI.matrix = Matrix4x4.identity;
				Send(b, "OnGUI");
			}
			var drawn = string.Join(" | ", GUI.drawn);
			if (drawn != lastDrawn) Console.WriteLine("GUI: " + (lastDrawn = drawn));
		}

		static List<Behaviour> Live()
		{
			return components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();
		}

		static object Send(Behaviour b, string message)
		{
			var key = (b.GetType(), message);
			if (!messages.TryGetValue(key, out var method))
			{
				for (var t = b.GetType(); method == null && t != null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				messages[key] = method;
			}
			try
			{
				return method?.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
		public static void Click(float x, float y) { pendingClick = new Vector2(x, y); }

		/// <summary>Types a line into the open on-screen keyboard and closes it.</summary>
		public static bool Type(string text)
		{
			if (keyboard == null) return false;
			keyboard.text = text;
			keyboard.done = true;
			keyboard = null;
			return true;
		}

		public static GameObject Find(string name)
		{
			return gameObjects.FirstOrDefault(g => g.name == name);
		}

		/// <summary>Clicks the Button on the named GameObject, when it is visible.</summary>
		public static bool Press(string name)
		{
			var button = Find(name)?.GetComponent<UI.Button>();
			if (button == null || !button.isActiveAndEnabled) return false;
			button.onClick.Invoke();
			return true;
		}

		/// <summary>Sets a serialized or public field by name, as the scene file would.</summary>
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		public static void SetLocation(float latitude, float longitude)
		{
			Input.location.fix = new LocationInfo { latitude = latitude, longitude = longitude, timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		}
	}
}
