// A stand-in for the Unity engine, not Unity itself: only the members that the game, the example
// and the tests call. It renders nothing; it runs frames, plain physics, clicks and sound.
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

    public static implicit operator bool(Object o)
    {
      // A destroyed object still converts to true in this stub, since only null gives false; in
      // Unity a destroyed object converts to false.
      return o != null;
    }

    /// <summary>
    /// Clones a GameObject with copies of its components, each pointing at the new object.
    /// </summary>
    public static Object Instantiate(Object original)
    {
      // Anything but a GameObject throws InvalidCastException in this stub, where Unity also
      // clones from a component. No Awake or other message is sent to the clone here.
      GameObject source = (GameObject)original;
      GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
      copy.components.Clear();
      foreach (Component c in source.components)
      {
        Component clone = (Component)c.MemberwiseClone();
        clone.gameObject = copy;
        copy.components.Add(clone);
      }
      return copy;
    }

    // Removed at the end of the frame
    public static void Destroy(Object o)
    {
      // Only GameObjects can be passed in this stub; a component throws InvalidCastException,
      // where Unity removes just that component.
      Host.destroyed.Add((GameObject)o);
    }

    public static T[] FindObjectsOfType<T>() where T : Component
    {
      // Each object gives at most its first matching component in this stub, where Unity returns
      // every matching component.
      return Host.scene.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    }
  }

  public class GameObject : Object
  {
    public string tag = "Untagged";
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
      this.name = name;
      AddComponent<Transform>();
      Host.scene.Add(this);
    }

    public Transform transform { get { return GetComponent<Transform>(); } }

    public T AddComponent<T>() where T : Component, new()
    {
      T c = new T { gameObject = this };
      components.Add(c);
      return c;
    }

    public T GetComponent<T>() where T : Component
    {
      return components.OfType<T>().FirstOrDefault();
    }

    public static GameObject Find(string name)
    {
      return Host.scene.FirstOrDefault(g => g.name == name);
    }
  }

  public class Component : Object
  {
    public GameObject gameObject;

    public Transform transform { get { return gameObject.transform; } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }

    public T GetComponent<T>() where T : Component
    {
      return gameObject.GetComponent<T>();
    }

    // Objects have no children here, so this is the object's own component
    public T GetComponentInChildren<T>() where T : Component
    {
      return GetComponent<T>();
    }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour { }

  public class Transform : Component
  {
    public Vector3 position, localScale = Vector3.one, eulerAngles;

    public Quaternion rotation
    {
      get { return new Quaternion { eulerAngles = eulerAngles }; }
      set { eulerAngles = value.eulerAngles; }
    }
  }

  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }

    public static Vector3 operator *(Vector3 a, float d)
    {
      return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
      return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static float Distance(Vector3 a, Vector3 b)
    {
      float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
      return (float)Math.Sqrt(x * x + y * y + z * z);
    }
  }

  // A rotation, kept as its Euler angles
  public struct Quaternion
  {
    public Vector3 eulerAngles;
  }

  public static class Mathf
  {
    public static float Sin(float f)
    {
      return (float)Math.Sin(f);
    }
  }

  public static class Random
  {
    private static readonly System.Random _random = new System.Random();

    public static int Range(int min, int max)
    {
      return _random.Next(min, max);
    }
  }

  public enum RigidbodyConstraints { None, FreezePositionX }

  public class Rigidbody : Component
  {
    public Vector3 velocity, angularVelocity;
    public bool useGravity = true, detectCollisions = true;
    public RigidbodyConstraints constraints;
    public float mass = 1;
    internal Vector3 force;
    internal HashSet<GameObject> contacts = new HashSet<GameObject>();

    public void AddForce(Vector3 f)
    {
      force = force + f;
    }

    public void AddTorque(float x, float y, float z)
    {
      // The torque changes angularVelocity at once, divided by mass only, and Host.move never
      // turns the transform by it. Unity's default mode scales by the time step and the inertia
      // tensor, and rotates the body.
      angularVelocity = angularVelocity + new Vector3(x, y, z) * (1 / mass);
    }
  }

  // A box of the transform's localScale around its position
  public class Collider : Component
  {
    public bool enabled = true;
  }

  public class MeshCollider : Collider { }

  public class Collision
  {
    public GameObject gameObject;
  }

  public class Texture : Object { }

  public class Material
  {
    public Texture mainTexture;
  }

  public class Renderer : Component
  {
    public bool enabled = true;
    public Material[] materials = { new Material() };
  }

  public class AudioClip : Object { }

  public class AudioSource : Behaviour
  {
    // The stand-in's speaker
    public void PlayOneShot(AudioClip clip, float volume = 1)
    {
      // The volume argument is ignored in this stub.
      if (enabled)
        Console.WriteLine("sound: " + clip.name);
    }
  }

  public class Light : Behaviour { }

  public class TextMesh : Component
  {
    public string text = string.Empty;
  }

  public static class Time
  {
    public static float time { get; internal set; }
    // Unscaled: it runs on while timeScale is 0
    public static float realtimeSinceStartup { get; internal set; }
    public static float timeScale = 1;
  }

  public enum KeyCode { Escape }

  public static class Input
  {
    internal static bool fire, escape;

    public static string inputString { get; internal set; } = string.Empty;

    public static bool GetButton(string buttonName)
    {
      // Every name but Fire1 gives false in this stub, where Unity throws ArgumentException for a
      // button not set up in the input manager.
      return buttonName == "Fire1" && fire;
    }

    public static bool GetKeyDown(KeyCode key)
    {
      return key == KeyCode.Escape && escape;
    }
  }

  public static class Application
  {
    // DoNotVerify: the folder may not exist yet, and FileOps.Save makes it
    public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(
      Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "climb");

    public static void Quit()
    {
      Host.Quitting = true;
    }
  }

  public static class Resources
  {
    public static Object Load(string path)
    {
      // A path never given to Host.AddPrefab throws KeyNotFoundException in this stub, where Unity
      // returns null.
      return Host.prefabs[path];
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Console.WriteLine(message);
    }
  }

  /// <summary>
  /// The host's part: the scene, its frames with plain physics, and clicks.
  /// </summary>
  public static class Host
  {
    // Each frame is 0.02 seconds of game time at timeScale 1
    private const float FRAME = 0.02f;

    internal static List<GameObject> scene = new List<GameObject>();
    internal static List<GameObject> destroyed = new List<GameObject>();
    internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    private static HashSet<Component> _started = new HashSet<Component>();

    // Set by Application.Quit
    public static bool Quitting;

    // Starts an empty scene at time 0
    public static void Clear()
    {
      scene.Clear();
      prefabs.Clear();
      _started.Clear();
      Time.time = Time.realtimeSinceStartup = 0;
      Time.timeScale = 1;
      Quitting = false;
    }

    // Takes the object out of the scene and keeps it for Resources.Load
    public static void AddPrefab(string path, GameObject prefab)
    {
      scene.Remove(prefab);
      prefabs[path] = prefab;
    }

    public static void Frame(bool fire = false, bool escape = false, string typed = "")
    {
      Input.fire = fire;
      Input.escape = escape;
      Input.inputString = typed;
      float dt = FRAME * Time.timeScale;
      Time.time += dt;
      Time.realtimeSinceStartup += FRAME;

      foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        move(body, dt);

      List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
      foreach (MonoBehaviour b in behaviours.Where(b => b.enabled && _started.Add(b)))
        send(b, "Start");
      foreach (MonoBehaviour b in behaviours.Where(b => b.enabled))
        send(b, "Update");

      scene.RemoveAll(destroyed.Contains);
      destroyed.Clear();
      Input.fire = Input.escape = false;
      Input.inputString = string.Empty;
    }

    // Holds Fire1 for a frame and sends OnMouseUp, only where the object has an enabled collider
    public static bool Click(GameObject target)
    {
      Collider c = target == null ? null : target.GetComponent<Collider>();
      if (c == null || !c.enabled)
        return false;

      Input.fire = true;
      sendAll(target, "OnMouseUp");
      Frame(true);
      return true;
    }

    private static void move(Rigidbody body, float dt)
    {
      if (body.useGravity)
        body.velocity = body.velocity + Vector3.up * (-9.81f * dt);
      body.velocity = body.velocity + body.force * (dt / body.mass);
      body.force = Vector3.zero;
      if (body.constraints == RigidbodyConstraints.FreezePositionX)
        body.velocity.x = 0;
      Transform t = body.transform;
      float oldY = t.position.y;
      t.position = t.position + body.velocity * dt;

      if (!body.detectCollisions || body.collider == null)
      {
        body.contacts.Clear();
        return;
      }

      // The box swept from its old height to the new one, so a fast body does not pass through
      float low = Math.Min(oldY, t.position.y), high = Math.Max(oldY, t.position.y);
      foreach (Collider other in Object.FindObjectsOfType<Collider>())
      {
        Transform o = other.transform;
        float half = (t.localScale.y + o.localScale.y) / 2;
        if (other.gameObject == body.gameObject || !other.enabled ||
            !near(t.position.x, o.position.x, (t.localScale.x + o.localScale.x) / 2) ||
            !near(t.position.z, o.position.z, (t.localScale.z + o.localScale.z) / 2) ||
            !near(Math.Max(low, Math.Min(high, o.position.y)), o.position.y, half))
        {
          body.contacts.Remove(other.gameObject);
          continue;
        }

        // Stops at the face on the side it came from
        if (low < o.position.y + half && high > o.position.y - half)
        {
          float side = oldY >= o.position.y ? 1 : -1;
          t.position = new Vector3(t.position.x, o.position.y + side * half, t.position.z);
          body.velocity.y = 0;
        }

        if (body.contacts.Add(other.gameObject))
        {
          sendAll(body.gameObject, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
          sendAll(other.gameObject, "OnCollisionEnter", new Collision { gameObject = body.gameObject });
        }
      }
    }

    // Whether a and b are at most d apart, so boxes that touch count
    private static bool near(float a, float b, float d)
    {
      return Math.Abs(a - b) <= d + 0.001f;
    }

    private static void sendAll(GameObject target, string method, params object[] args)
    {
      foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>())
        send(b, method, args);
    }

    // Unity calls these methods by name, public or private
    private static void send(MonoBehaviour b, string method, params object[] args)
    {
      MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (m != null)
        m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
  }
}
