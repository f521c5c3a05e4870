// Stand-in for Unity (UnityEngine with its UI, Audio and TextMeshPro parts), which can't be had here: a plain
// GameObject/component model, frames driven by PlayerLoop.Frame, box physics, meshes and textures, a screen that
// prints GUI.Label's text to standard output, and audio sources that only keep their state. Not Unity's code.
using System; using System.Collections; using System.Collections.Generic; using System.Linq; using System.Reflection;

namespace UnityEngine {
  public class Object {
    string objectName; internal bool gone;
    public virtual string name { get => objectName; set => objectName = value; }
    public static implicit operator bool(Object o) => o is not null && !o.gone;
    public override string ToString() => name;
    public static void DontDestroyOnLoad(Object o) { }
    /// <summary>
    /// Destroys at once, while Unity waits until the end of the current frame.
    /// </summary>
    public static void Destroy(Object o) => DestroyImmediate(o);
    public static void DestroyImmediate(Object o) {
      if (o is Component c) { c.gameObject.components.Remove(c); c.gone = true; return; }
      if (o is not GameObject g) { if (o is not null) o.gone = true; return; }
      foreach (var t in g.transform.children.ToArray()) DestroyImmediate(t.gameObject);
      foreach (var k in g.components) k.gone = true;
      g.transform.SetParent(null); GameObject.All.Remove(g); g.gone = true;
    }
    // Copies the hierarchy and its components, points references inside the copy at the copy, then calls Awake.
    public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object {
      var map = new Dictionary<Object, Object>();
      var root = original as GameObject ?? ((Component)(object)original).gameObject;
      Copy(root, parent, map);
      var copies = map.Values.OfType<Component>().ToList();
      foreach (var k in copies)
        for (var t = k.GetType(); t != typeof(Component); t = t.BaseType)
          foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (f.GetValue(k) is Object o && map.TryGetValue(o, out var n)) f.SetValue(k, n);
      foreach (var k in copies) k.Send("Awake");
      return (T)map[original];
    }
    static void Copy(GameObject g, Transform parent, Dictionary<Object, Object> map) {
      // A root copied under a parent keeps its name here, while Unity adds "(Clone)" to every
      // instantiated root.
      var c = new GameObject(parent ? g.name : g.name + "(Clone)") { active = g.active };
      map[g] = c; map[g.transform] = c.transform;
      c.transform.localPosition = g.transform.localPosition; c.transform.localScale = g.transform.localScale; c.transform.SetParent(parent, false);
      foreach (var k in g.components.Where(x => x is not Transform)) { var n = (Component)k.MemberwiseClone(); n.gameObject = c; c.components.Add(n); map[k] = n; }
      foreach (var t in g.transform.children.ToArray()) Copy(t.gameObject, c.transform, map);
    }
  }

  public sealed class GameObject : Object {
    internal static readonly List<GameObject> All = new();
    internal readonly List<Component> components = new();
    internal bool active = true;
    public readonly Transform transform = new();
    public GameObject(string name = "GameObject") { this.name = name; transform.gameObject = this; components.Add(transform); All.Add(this); }
    public GameObject gameObject => this;
    public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
    /// <summary>
    /// Only OnDisable is sent here; activating never sends OnEnable, which Unity does.
    /// </summary>
    public void SetActive(bool value) {
      bool was = activeInHierarchy; active = value;
      if (was && !value) foreach (var b in GetComponentsInChildren<Behaviour>(true)) b.Send("OnDisable");
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    /// <summary>
    /// Awake is sent even on an inactive GameObject, and OnEnable never is, unlike in Unity.
    /// </summary>
    public Component AddComponent(Type type) {
      var c = (Component)Activator.CreateInstance(type, true); c.gameObject = this; components.Add(c); c.Send("Awake"); return c;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      !includeInactive && !activeInHierarchy ? new T[0] : components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent ? transform.parent.gameObject.GetComponentInParent<T>() : default);
  }

  public class Component : Object {
    static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    // Unity's messages are found by name, private ones too.
    internal void Send(string message) {
      var key = (GetType(), message);
      if (!Messages.TryGetValue(key, out var m)) Messages[key] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      m?.Invoke(this, null);
    }
  }
  public class Behaviour : Component { public bool enabled = true; }
  public class Coroutine { }
  public class MonoBehaviour : Behaviour {
    // Runs the routine up to its first yield now, then a step each frame.
    public Coroutine StartCoroutine(IEnumerator routine) { if (routine.MoveNext()) PlayerLoop.Routines.Add((this, routine)); return new Coroutine(); }
  }
  public class ScriptableObject : Object { }

  public sealed class Transform : Component {
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition, localScale = Vector3.one;
    /// <summary>
    /// Parent rotation and scale are ignored: a world position is only the sum of the local
    /// positions up the chain, unlike in Unity.
    /// </summary>
    public Vector3 position { get => parent ? parent.position + localPosition : localPosition; set => localPosition = parent ? value - parent.position : value; }
    public void SetParent(Transform p, bool worldPositionStays = true) {
      var at = position; parent?.children.Remove(this); parent = p; p?.children.Add(this);
      if (worldPositionStays) position = at;
    }
    /// <summary>
    /// Only direct children are matched, by whole name; Unity's Find also takes a path such as
    /// "a/b".
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(t => t.name == n);
  }

  // One frame: Update, LateUpdate and OnGUI on every enabled behaviour of an active GameObject, then coroutines.
  public static class PlayerLoop {
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> Routines = new();
    public static void Frame(float deltaTime = 1 / 60f) {
      Time.deltaTime = deltaTime; Time.time += deltaTime;
      foreach (var message in new[] { "Update", "LateUpdate", "OnGUI" })
        foreach (var b in GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToArray())
          if (b && b.enabled && b.gameObject.activeInHierarchy) b.Send(message);
      // Coroutines step after LateUpdate and OnGUI here, while Unity resumes yield-null coroutines
      // after Update and before LateUpdate.
      foreach (var r in Routines.ToArray()) if (!r.owner || !r.routine.MoveNext()) Routines.Remove(r);
    }
  }
  public static class Time { public static float time, deltaTime; }
  public static class Application { public static void Quit(int exitCode) => Environment.Exit(exitCode); }
  public static class Screen { public static int width = 1920, height = 1080; }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
  }
  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }
  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1);
    public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
  }
  public struct Rect { public float x, y, width, height; public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; } }
  public struct Bounds { public Vector3 center, size; }
  public static class Mathf {
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Abs(float f) => Math.Abs(f);
    public static float Clamp(float v, float min, float max) => Math.Min(max, Math.Max(min, v));
    public static int Clamp(int v, int min, int max) => Math.Min(max, Math.Max(min, v));
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static int RoundToInt(float f) => (int)Math.Round(f);
  }
  public static class Random {
    static System.Random random = new();
    public static void InitState(int seed) => random = new System.Random(seed);
    /// <summary>
    /// Gives 0 up to just below 1, while Unity's Random.value can also return 1.
    /// </summary>
    public static float value => (float)random.NextDouble();
    public static int Range(int min, int max) => random.Next(min, max);
    public static Vector2 insideUnitCircle { get { double r = Math.Sqrt(random.NextDouble()), t = random.NextDouble() * 2 * Math.PI; return new((float)(r * Math.Cos(t)), (float)(r * Math.Sin(t))); } }
  }

  public class Texture : Object { public int width, height; public FilterMode filterMode; }
  public enum FilterMode { Point, Bilinear }
  public sealed class Texture2D : Texture {
    Color[] pixels = new Color[0];
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
    /// <summary>
    /// Coordinates out of range throw here; Unity clamps or repeats them by the texture's wrap
    /// mode.
    /// </summary>
    public Color GetPixel(int x, int y) => pixels[y * width + x];
    // Decodes a PNG (StbImageSharp); row 0 is the bottom row, as in Unity.
    public bool LoadImage(byte[] data) {
      var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
      width = image.Width; height = image.Height; pixels = new Color[width * height];
      for (int i = 0; i < pixels.Length; i++) {
        int source = ((height - 1 - i / width) * width + i % width) * 4;
        pixels[i] = new Color(image.Data[source] / 255f, image.Data[source + 1] / 255f, image.Data[source + 2] / 255f, image.Data[source + 3] / 255f);
      }
      return true;
    }
  }
  public sealed class Mesh : Object {
    public Vector3[] vertices = new Vector3[0];
    public int[] triangles = new int[0];
    public Vector2[] uv = new Vector2[0];
    public Bounds bounds { get {
      if (vertices.Length == 0) return default;
      Vector3 min = new(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z)), max = new(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));
      return new Bounds { center = (min + max) * .5f, size = max - min };
    } }
    public void RecalculateNormals() { } // lighting only: nothing here draws
  }
  /// <summary>
  /// Always gives a new shader with that name, while Unity returns null for a shader it can't find.
  /// </summary>
  public sealed class Shader : Object { public static Shader Find(string name) => new() { name = name }; }
  public sealed class Material : Object { public Shader shader; public Texture mainTexture; public Color color = Color.white; public Material(Shader shader) => this.shader = shader; }
  public sealed class MeshFilter : Component { public Mesh sharedMesh; }
  public sealed class MeshRenderer : Component { public Material sharedMaterial; }
  public sealed class Animator : Behaviour { }
  public class Rigidbody : Component { }

  public class Collider : Component { public bool isTrigger; }
  public sealed class BoxCollider : Collider {
    public Vector3 center, size = Vector3.one;
    internal Vector3 Min => transform.position + center - Vector3.Scale(size, transform.localScale) * .5f;
    internal Vector3 Max => transform.position + center + Vector3.Scale(size, transform.localScale) * .5f;
  }
  public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
  public struct RaycastHit { public Vector3 point, normal; public Rigidbody rigidbody; }
  // Box colliders of active GameObjects, as axis-aligned boxes.
  public static class Physics {
    static IEnumerable<BoxCollider> Boxes(QueryTriggerInteraction query) => GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(b => !b.isTrigger || query != QueryTriggerInteraction.Ignore);
    /// <summary>
    /// layerMask is ignored here and in OverlapCapsule; Unity skips colliders outside the mask.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query) {
      hit = default; float best = maxDistance; bool found = false;
      float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
      foreach (var box in Boxes(query)) {
        float[] lo = { box.Min.x, box.Min.y, box.Min.z }, hi = { box.Max.x, box.Max.y, box.Max.z };
        float enter = 0, exit = best; int axis = -1;
        for (int i = 0; i < 3 && enter <= exit; i++) {
          if (d[i] == 0) { if (o[i] < lo[i] || o[i] > hi[i]) exit = -1; continue; }
          float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
          if (Math.Min(a, b) > enter) { enter = Math.Min(a, b); axis = i; }
          exit = Math.Min(exit, Math.Max(a, b));
        }
        if (enter > exit || axis < 0) continue;
        var n = new float[3]; n[axis] = -Math.Sign(d[axis]);
        hit = new RaycastHit { point = origin + direction * enter, normal = new Vector3(n[0], n[1], n[2]), rigidbody = box.GetComponentInParent<Rigidbody>() };
        best = enter; found = true;
      }
      return found;
    }
    // The capsule is taken as its bounding box.
    public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction query) {
      Vector3 r = Vector3.one * radius, min = new Vector3(Math.Min(point0.x, point1.x), Math.Min(point0.y, point1.y), Math.Min(point0.z, point1.z)) - r, max = new Vector3(Math.Max(point0.x, point1.x), Math.Max(point0.y, point1.y), Math.Max(point0.z, point1.z)) + r;
      return Boxes(query).Where(b => b.Min.x < max.x && b.Max.x > min.x && b.Min.y < max.y && b.Max.y > min.y && b.Min.z < max.z && b.Max.z > min.z).ToArray<Collider>();
    }
  }

  public sealed class Font : Object { public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new() { name = fontname }; }
  public sealed class GUIStyleState { public Color textColor; }
  public sealed class GUIContent { public string text; public GUIContent(string text) => this.text = text; }
  public sealed class GUIStyle {
    public bool richText, wordWrap; public Font font; public int fontSize = 14; public GUIStyleState normal = new();
    public GUIStyle() { }
    /// <summary>
    /// The normal state is not copied, while Unity's copy constructor copies it too.
    /// </summary>
    public GUIStyle(GUIStyle other) { richText = other.richText; wordWrap = other.wordWrap; font = other.font; fontSize = other.fontSize; }
    public float CalcHeight(GUIContent content, float width) => content.text.Split('\n').Length * fontSize * 1.2f;
  }
  public sealed class GUISkin { public GUIStyle label = new(); }
  // The stand-in screen: what a label shows is written to standard output.
  public static class GUI {
    public static GUISkin skin = new();
    public static void Label(Rect position, string text, GUIStyle style) => Console.WriteLine("[GUI] " + text);
  }

  public sealed class AudioClip : Object {
    public int samples, channels, frequency;
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new() { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
  }
  public sealed class AudioSource : Behaviour {
    public AudioClip clip; public bool playOnAwake = true, loop; public float spatialBlend, volume = 1, pitch = 1;
    public Audio.AudioMixerGroup outputAudioMixerGroup;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// isPlaying stays true until Stop, as nothing plays; in Unity it turns false when a
    /// non-looping clip ends.
    /// </summary>
    public void Play() => isPlaying = clip;
    public void Stop() => isPlaying = false;
  }
}
namespace UnityEngine.Audio { public sealed class AudioMixerGroup : Object { } }
namespace UnityEngine.UI { public sealed class RawImage : Behaviour { public Texture texture; public Color color = Color.white; } }
namespace TMPro { public sealed class TextMeshProUGUI : UnityEngine.Behaviour { public string text { get; set; } } }
