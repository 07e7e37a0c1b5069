// Stand-in for the rest of Unity the game touches: screen, input, camera, rendering, audio, animation, particles,
// colliders and the Android/iPhone bridges, as plain headless objects (art is blank, sound and animation do nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless stand-in"; } }
		public static string operatingSystem { get { return "Android (stand-in)"; } }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string>();
		public static int NameToLayer(string layerName)
		{
			if (!names.Contains(layerName)) names.Add(layerName);
			return 8 + names.IndexOf(layerName);
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 384f;
		public RenderTexture targetTexture { get; set; }
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				Camera cam = go != null ? go.GetComponent<Camera>() : null;
				if (cam != null) return cam;
				go = new GameObject("Main Camera") { tag = "MainCamera" };
				return go.AddComponent<Camera>();
			}
		}
		public static Camera mainCamera { get { return main; } }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Bounds bounds { get; set; }
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; } = new Mesh();
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; } = new Texture2D(64, 64);
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; } = 64;
		public virtual int height { get; protected set; } = 64;
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		Color[] Pixels { get { return pixels ?? (pixels = new Color[Math.Max(1, width * height)]); } }
		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public enum RenderTextureFormat { ARGB32 = 0 }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public void Play() { }
		public void Stop() { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationState
	{
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode { get; set; }
		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : states[name] = new AnimationState(); } }
		public bool Play() { return true; }
		public bool Play(string animation) { return true; }
		public void Stop() { }
		public void Rewind() { }
	}

	public struct Particle
	{
		public Vector3 position { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public Particle[] particles { get; set; } = new Particle[0];
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		static T Answer<T>(string what)
		{
			Debug.Log("JNI stand-in: " + what);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default(T);
		}
		public void Call(string methodName, params object[] args) { Answer<object>(className + "." + methodName); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(className + "." + methodName); }
		public void CallStatic(string methodName, params object[] args) { Answer<object>(className + "." + methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(className + "." + methodName); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(className + "." + fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static int PushLocalFrame(int capacity) { return 0; }
		public static IntPtr PopLocalFrame(IntPtr result) { return IntPtr.Zero; }
	}

	public enum iPhoneMovieControlMode { Full = 0, Minimal = 1, CancelOnTouch = 2, Hidden = 3 }

	public static class iPhoneUtils
	{
		public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode) { Debug.Log("iPhoneUtils.PlayMovie: " + path); }
	}
}
