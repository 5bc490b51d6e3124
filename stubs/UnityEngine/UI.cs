// Stand-in for the Unity engine's UI, EventSystem and Android JNI types, and for the video plugin's
// MediaPlayer. Text prints "GameObjectName: text" when it changes; MediaPlayer prints what plays.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		string value = "";
		public Color color = Color.white;

		public string text
		{
			get { return value; }
			set
			{
				if (value == this.value) return;
				this.value = value;
				Console.WriteLine(name + ": " + value);
			}
		}
	}

	public class Button : MonoBehaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			Action listeners;
			public void AddListener(Action call) { listeners += call; }
			public void Invoke() { listeners?.Invoke(); }
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseInputModule : MonoBehaviour { }

	/// <summary>Selects firstSelectedGameObject when it starts; Return clicks the selected, visible Button.</summary>
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public GameObject currentSelectedGameObject { get; private set; }
		public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void Awake() { current = this; }
		void Start() { SetSelectedGameObject(firstSelectedGameObject); }

		void Update()
		{
			var button = currentSelectedGameObject ? currentSelectedGameObject.GetComponent<UI.Button>() : null;
			if (Input.GetKeyDown(KeyCode.Return) && button && button.isActiveAndEnabled)
				button.onClick.Invoke();
		}

		public override string ToString() { return "Selected: " + (currentSelectedGameObject ? currentSelectedGameObject.name : "none"); }
	}
}

namespace UnityEngine
{
	/// <summary>There is no Java VM here: every call throws, as Unity's do off Android.</summary>
	public class AndroidJavaObject : IDisposable
	{
		static Exception NoVm() { return AndroidJNI.NoVm(); }

		public AndroidJavaObject(string className, params object[] args) { throw NoVm(); }
		public T Call<T>(string method, params object[] args) { throw NoVm(); }
		public void Call(string method, params object[] args) { throw NoVm(); }
		public T CallStatic<T>(string method, params object[] args) { throw NoVm(); }
		public T GetStatic<T>(string field) { throw NoVm(); }
		public IntPtr GetRawObject() { throw NoVm(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public struct jvalue { public IntPtr l; }

	public static class AndroidJNI
	{
		internal static Exception NoVm() { return new PlatformNotSupportedException("No Java VM on this platform"); }

		public static IntPtr FindClass(string name) { throw NoVm(); }
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { throw NoVm(); }
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { throw NoVm(); }
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { throw NoVm(); }
		public static string GetStaticStringField(IntPtr clazz, IntPtr field) { throw NoVm(); }
		public static IntPtr NewStringUTF(string value) { throw NoVm(); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, jvalue[] args) { throw NoVm(); }
		public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr method, jvalue[] args) { throw NoVm(); }
		public static string CallStringMethod(IntPtr obj, IntPtr method, jvalue[] args) { throw NoVm(); }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return AndroidJNI.GetMethodID(clazz, name, sig); }
	}
}

namespace RenderHeads.Media.AVProVideo
{
	/// <summary>Stand-in for the video plugin's player: prints and records what plays.</summary>
	public class MediaPlayer : UnityEngine.MonoBehaviour
	{
		public enum FileLocation { AbsolutePathOrURL }

		public string playing;

		public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
		{
			playing = path;
			Console.WriteLine("MediaPlayer: playing " + path);
			return true;
		}

		public void CloseVideo()
		{
			playing = null;
			Console.WriteLine("MediaPlayer: closed");
		}
	}
}
