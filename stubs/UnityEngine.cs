// Stand-in for the Unity engine (namespace UnityEngine), so that the app's scripts build and run
// without Unity: only the members that the scripts call, and the frame loop that player/ drives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>The frame loop: Start once, then Update, on every enabled behaviour of an active object.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

		public static IEnumerable<GameObject> Roots { get { return roots; } }

		public static void Frame()
		{
			float now = (float)_clock.Elapsed.TotalSeconds;
			Time.deltaTime = now - Time.time;
			Time.time = now;
			foreach (MonoBehaviour behaviour in roots.ToArray().SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>()).ToArray())
			{
				if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start", null);
				}
				Call(behaviour, "Update", null);
			}
			iTween.Tick(Time.deltaTime);
			UI.Graphic.Tick(Time.deltaTime);
			Input.EndFrame();
		}

		/// <summary>Calls the named method, private or on a base class, with or without the arg as it takes it; errors are logged as Unity does.</summary>
		internal static void Call(object target, string method, object arg)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
				if (info == null) continue;
				try
				{
					info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { arg });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogError(e.InnerException);
				}
				return;
			}
		}
	}

	public class Object
	{
		public string name { get; set; }

		/// <summary>
		/// Only a null reference is false here, whereas Unity's also reports false for a destroyed
		/// object.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null);
		}

		public static Object Instantiate(Object original)
		{
			Component component = original as Component;
			if (component != null) return component.gameObject.Clone().GetComponent(component.GetType());
			return ((GameObject)original).Clone();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool _active = true;
		internal bool inScene = true;

		public bool isStatic { get; set; }
		public RectTransform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<RectTransform>();
			Engine.roots.Add(this);
		}

		public bool activeSelf { get { return _active; } }

		public bool activeInHierarchy
		{
			get { return _active && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// Only the flag changes: no OnEnable or OnDisable is called, unlike Unity.
			_active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// No Awake or OnEnable runs when a component is added, unlike Unity; Start waits for
			// the next Frame.
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		/// <summary>Skips inactive objects, the same as Unity's default.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			if (!_active) return found.ToArray();
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		/// <summary>Walks up through inactive parents too, so that hidden pages can be resized.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A method that no component has is skipped silently, whereas Unity's SendMessage by
			// default logs an error when nothing receives it.
			foreach (Component component in components.ToArray()) Engine.Call(component, methodName, value);
		}

		/// <summary>Finds an active object by name, or by a path whose first part is found that way.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, 2);
			foreach (GameObject root in Engine.roots.ToArray())
			{
				GameObject found = FindActive(root, parts[0]);
				if (found != null) return parts.Length == 1 ? found : found.transform.Find(parts[1])?.gameObject;
			}
			return null;
		}

		private static GameObject FindActive(GameObject gameObject, string name)
		{
			if (!gameObject.activeInHierarchy) return null;
			if (gameObject.name == name) return gameObject;
			foreach (Transform child in gameObject.transform.children)
			{
				GameObject found = FindActive(child.gameObject, name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Copies the hierarchy: new components of the same types with the same settings,
		/// references inside the hierarchy pointed at the copies, and events of their own.</summary>
		internal GameObject Clone()
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(this, null, map);
			copy.name = name + "(Clone)";
			foreach (Component component in map.Values.OfType<Component>()) component.Remap(map);
			return copy;
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy._active = source._active;
			copy.isStatic = source.isStatic;
			if (parent != null) copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.rotation = source.transform.rotation;
			copy.transform.sizeDelta = source.transform.sizeDelta;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component component in source.components)
			{
				if (component is Transform) continue;
				Component clone = component.Copy();
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public RectTransform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		internal Component Copy()
		{
			return (Component)MemberwiseClone();
		}

		internal void Remap(Dictionary<object, object> map)
		{
			if (this is Transform) return;
			gameObject = (GameObject)map[gameObject];
			for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(this);
					if (value is Events.UnityEventBase) field.SetValue(this, Activator.CreateInstance(value.GetType()));
					else if (value is Delegate) field.SetValue(this, null);
					else if (value != null && !value.GetType().IsValueType && map.ContainsKey(value)) field.SetValue(this, map[value]);
				}
			}
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation;

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>The parent's position plus localPosition.</summary>
		public Vector3 position
		{
			// Parent rotation and scale are ignored, so the world position is only the sum of
			// local positions up the chain; Unity applies them too.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Vector3 e = rotation.eulerAngles;
			rotation = Quaternion.Euler(e.x + axis.x * angle, e.y + axis.y * angle, e.z + axis.z * angle);
		}

		/// <summary>A child by name, or by a path a/b; inactive children included.</summary>
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.FirstOrDefault(c => c.gameObject.name == part);
				if (current == null) return null;
			}
			return current;
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 world = position;
			if (parent != null) parent.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			parent = newParent;
			if (parent != null) parent.children.Add(this);
			else Engine.roots.Add(gameObject);
			if (worldPositionStays) position = world;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// The rect equals sizeDelta centred on the object, as if the pivot were the middle,
		/// whereas Unity's rect follows the real pivot and anchors.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height)
		{
			this.x = x; this.y = y; this.width = width; this.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	/// <summary>Kept as Euler angles in degrees, 0 to 360: the scripts only set and read headings.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
		}

		private static float Wrap(float angle)
		{
			angle %= 360f;
			return angle < 0 ? angle + 360f : angle;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static int Clamp(int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	/// <summary>The mouse as the player sets it before each frame; down and up are true for one frame.</summary>
	public static class Input
	{
		private static bool _held;
		private static bool _wasHeld;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// The button number is ignored, so every button reports the one mouse state the player
		/// sets.
		/// </summary>
		public static bool GetMouseButton(int button) { return _held; }
		public static bool GetMouseButtonDown(int button) { return _held && !_wasHeld; }
		public static bool GetMouseButtonUp(int button) { return !_held && _wasHeld; }

		public static void SetMouse(Vector3 position, bool held)
		{
			mousePosition = position;
			_held = held;
		}

		internal static void EndFrame() { _wasHeld = _held; }
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Application
	{
		/// <summary>Set by the player's --data.</summary>
		public static string persistentDataPath { get; set; }

		/// <summary>The device's browser is not rebuilt: the address is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	/// <summary>Kept in a file under Application.persistentDataPath, so that a second start remembers the first.</summary>
	public static class PlayerPrefs
	{
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, string> Read()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		private static void Write(string key, string value)
		{
			Dictionary<string, string> prefs = Read();
			if (value == null) prefs.Remove(key);
			else prefs[key] = value;
			// Every change rewrites the whole file at once, whereas Unity keeps changes in memory
			// and writes them on Save or when the app quits.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static void DeleteKey(string key) { Write(key, null); }
		public static int GetInt(string key) { string value; return Read().TryGetValue(key, out value) ? int.Parse(value) : 0; }
		public static string GetString(string key) { string value; return Read().TryGetValue(key, out value) ? value : string.Empty; }
		public static void SetInt(string key, int value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Write(key, value); }
	}

	/// <summary>Files under Resources/ beside the program: TextAsset from .json, Sprite from .png; prefabs registered by the player.</summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

		public static void Register(string path, GameObject prefab)
		{
			prefab.inScene = false;
			Engine.roots.Remove(prefab);
			_registered[path] = prefab;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object found;
			if (_registered.TryGetValue(path, out found)) return found as T;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".json")) return (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file + ".json") };
			if (typeof(T).IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png")) return (T)(Object)new Sprite { name = path };
			return null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		/// <summary>Nothing is drawn: true for a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the PNG signature is checked, so JPEG data gives false here, whereas Unity's
			// LoadImage accepts JPG as well.
			return data.Length > 8 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
		}
	}

	public class Font : Object
	{
		public CharacterInfo[] characterInfo;
	}

	public struct CharacterInfo
	{
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class AudioClip : Object
	{
		private readonly WWW _loader;

		internal AudioClip(WWW loader) { _loader = loader; }

		/// <summary>Follows the download.</summary>
		public AudioDataLoadState loadState
		{
			get { return !_loader.isDone ? AudioDataLoadState.Loading : _loader.error == null ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed; }
		}
	}

	/// <summary>No sound is made: the source keeps its clip, volume and state for the player's screen.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public string state = "STOPPED";

		public bool isPlaying { get { return state == "PLAYING"; } }
		public void Play() { state = "PLAYING"; }
		public void Pause() { if (isPlaying) state = "PAUSED"; }
		public void UnPause() { if (state == "PAUSED") state = "PLAYING"; }
		public void Stop() { state = "STOPPED"; }
	}

	/// <summary>Downloads http(s) and file addresses in the background.</summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient _client = new HttpClient();
		private readonly string _url;
		private volatile bool _isDone;
		private long _read;
		private long _length = -1;
		private byte[] _bytes = new byte[0];
		private string _error;
		private AudioClip _audioClip;

		public WWW(string url)
		{
			_url = url;
			Task.Run(Load);
		}

		private void Load()
		{
			try
			{
				if (_url.StartsWith("file://"))
				{
					_bytes = File.ReadAllBytes(new Uri(_url).LocalPath);
				}
				else
				{
					using (HttpResponseMessage response = _client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						if ((int)response.StatusCode >= 400) throw new Exception((int)response.StatusCode + " " + response.ReasonPhrase);
						_length = response.Content.Headers.ContentLength ?? -1;
						using (Stream stream = response.Content.ReadAsStream())
						using (var memory = new MemoryStream())
						{
							byte[] buffer = new byte[65536];
							int n;
							while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
							{
								memory.Write(buffer, 0, n);
								_read += n;
							}
							_bytes = memory.ToArray();
						}
					}
				}
			}
			catch (Exception e)
			{
				_error = e.GetBaseException().Message;
			}
			_isDone = true;
		}

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1 : _length > 0 ? (float)_read / _length : 0; } }
		public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }
		public string error { get { return _isDone ? _error : null; } }
		public AudioClip audioClip { get { return _audioClip ?? (_audioClip = new AudioClip(this)); } }

		/// <summary>
		/// Disposing neither stops the download nor frees anything here, whereas Unity's Dispose
		/// aborts a request still in progress.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// A space becomes %20 here, whereas Unity's EscapeURL turns it into +.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	/// <summary>Only java/util/Locale: getDefault().toString() answers the host's current culture, e.g. en_US.</summary>
	public class AndroidJavaObject
	{
		protected readonly string value;

		public AndroidJavaObject(string value) { this.value = value; }

		public T Call<T>(string methodName) { return (T)(object)value; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T CallStatic<T>(string methodName)
		{
			return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture.Name.Replace('-', '_'));
		}
	}
}
