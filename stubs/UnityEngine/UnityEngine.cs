// A stand-in for the Unity engine, which can't run here: only the members that the scripts in src/
// and the start in example/ call, written from those callers. It keeps the scene (the objects that
// `new GameObject` makes and Instantiate copies), axis-aligned box colliders for rays and the
// physics step, and the input, time and device state that the start sets each frame. There is no
// renderer and no sound: AudioSource.Play prints "play NAME".
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine {

#pragma warning disable 660, 661 // == and != stand for "destroyed or null", as the scripts expect; Equals stays
public class Object {
    static readonly List<Object> doomed = new List<Object>();
    bool destroyed;

    public virtual string name { get; set; }

    // A destroyed object compares equal to null.
    static Object Alive(Object o) { return o is null || o.destroyed ? null : o; }
    public static bool operator ==(Object a, Object b) { return ReferenceEquals(Alive(a), Alive(b)); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }

    // A copy of a prefab or scene object, put into the scene as NAME(Clone), with copies of its components.
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        GameObject source = (GameObject) original;
        GameObject copy = new GameObject(source.name + "(Clone)");
        foreach (Component c in source.components.Skip(1)) copy.Add(c.Copy());
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    public static void Destroy(Object obj) { doomed.Add(obj); }

    // The host calls this at the end of each frame: only then do Destroy calls take effect.
    public static void EndFrame() {
        foreach (Object o in doomed) {
            o.destroyed = true;
            GameObject.scene.Remove(o as GameObject);
        }
        doomed.Clear();
    }

    // The scene's objects, or their components, of the type, in an array of that type.
    public static Object[] FindObjectsOfType(Type type) {
        Object[] found = GameObject.scene.SelectMany(o => o.components.Prepend<Object>(o)).Where(type.IsInstanceOfType).ToArray();
        Object[] typed = (Object[]) Array.CreateInstance(type, found.Length);
        Array.Copy(found, typed, found.Length);
        return typed;
    }
}
#pragma warning restore 660, 661

public class GameObject : Object {
    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();

    // A prefab is kept out of the scene: only its copies are found, hit by rays and run.
    public GameObject(string name, bool prefab = false) {
        this.name = name;
        AddComponent<Transform>();
        if (!prefab) scene.Add(this);
    }

    public Transform transform { get { return (Transform) components[0]; } }
    public Rigidbody rigidbody { get { return (Rigidbody) GetComponent(typeof(Rigidbody)); } }
    public Collider collider { get { return (Collider) GetComponent(typeof(Collider)); } }

    internal void Add(Component c) { c.gameObject = this; components.Add(c); }
    public T AddComponent<T>() where T : Component, new() { T c = new T(); Add(c); return c; }
    public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
    public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
    public static GameObject Find(string name) { return scene.FirstOrDefault(o => o.name == name); }

    // Calls the method of that name, with the value if it takes one, on each behaviour of this object.
    public void SendMessage(string methodName, object value = null) {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
            var method = b.GetType().GetMethod(methodName);
            if (method != null) method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}

public class Component : Object {
    public GameObject gameObject;
    public Transform transform { get { return gameObject.transform; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    internal Component Copy() { return (Component) MemberwiseClone(); }
}

public class MonoBehaviour : Component { }

public enum Space { World }

public class Transform : Component {
    public Vector3 position;
    public Quaternion rotation = Quaternion.Euler(0, 0, 0);

    public Vector3 TransformDirection(Vector3 direction) { return N.Vector3.Transform(direction, rotation.value); }
    public void Translate(Vector3 translation, Space relativeTo) { position = (N.Vector3) position + translation; }

    // Turns forward (+z) towards the target, keeping up towards world up.
    public void LookAt(Transform target) {
        N.Vector3 forward = N.Vector3.Normalize((N.Vector3) target.position - position);
        rotation = new Quaternion(N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(N.Vector3.Zero, -forward, N.Vector3.UnitY)));
    }
}

public class Rigidbody : Component {
    public Vector3 velocity;
    // Unit mass: the force acts for one frame.
    public void AddForce(float x, float y, float z) { velocity = (N.Vector3) velocity + new N.Vector3(x, y, z) * Time.deltaTime; }
}

public class PhysicMaterial : Object { }

// A box, centred on its transform and aligned with the world axes.
public class Collider : Component {
    public PhysicMaterial material;
    public Vector3 size;
    internal N.Vector3 Min(N.Vector3 centre) { return centre - (N.Vector3) size / 2; }
    internal N.Vector3 Max(N.Vector3 centre) { return centre + (N.Vector3) size / 2; }
}

public class Camera : Component {
    public static Camera main { get { return (Camera) FindObjectsOfType(typeof(Camera)).FirstOrDefault(); } }

    // A perspective ray through the screen point, with a vertical field of view of 60 degrees.
    public Ray ScreenPointToRay(Vector3 position) {
        float t = MathF.Tan(MathF.PI / 6);
        Vector3 local = new Vector3((2 * position.x / Screen.width - 1) * t * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * t, 1);
        return new Ray(transform.position, transform.TransformDirection(local));
    }
}

public class TextMesh : Component { public string text; }

public class AudioSource : Component {
    public void Play() { Console.WriteLine("play " + name); }
    public void Stop() { }
}

public class Collision {
    public GameObject gameObject;
    internal Collision(GameObject other) { gameObject = other; }
}

public struct Ray {
    internal N.Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = N.Vector3.Normalize(direction); }
}

public struct RaycastHit { public Collider collider; }

public static class Physics {
    static HashSet<(Rigidbody, Collider)> contacts = new HashSet<(Rigidbody, Collider)>();

    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance); }

    // Every collider box in the scene that the ray enters within the distance.
    public static RaycastHit[] RaycastAll(Ray ray, float distance) {
        var hits = new List<RaycastHit>();
        foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
            N.Vector3 t1 = (c.Min(c.transform.position) - ray.origin) / ray.direction, t2 = (c.Max(c.transform.position) - ray.origin) / ray.direction;
            N.Vector3 near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
            float enter = Math.Max(near.X, Math.Max(near.Y, near.Z)), leave = Math.Min(far.X, Math.Min(far.Y, far.Z));
            if (enter >= 0 && enter <= leave && enter <= distance) hits.Add(new RaycastHit { collider = c });
        }
        return hits.ToArray();
    }

    // Moves each body by its velocity under gravity, one axis at a time; an axis whose move would
    // overlap another collider is not moved and its velocity becomes 0. A collider that a body
    // touches this step and did not touch the step before gets OnCollisionEnter on both objects.
    public static void Simulate(float step) {
        Collider[] colliders = (Collider[]) Object.FindObjectsOfType(typeof(Collider));
        var touched = new HashSet<(Rigidbody, Collider)>();
        foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody))) {
            N.Vector3 velocity = body.velocity - new N.Vector3(0, 9.81f, 0) * step;
            Collider own = body.gameObject.collider;
            foreach (N.Vector3 axis in new[] { N.Vector3.UnitX, N.Vector3.UnitY, N.Vector3.UnitZ }) {
                N.Vector3 moved = (N.Vector3) body.transform.position + axis * N.Vector3.Dot(velocity, axis) * step;
                Collider blocker = colliders.FirstOrDefault(c => c != own && Overlap(own, moved, c));
                if (blocker == null) {
                    body.transform.position = moved;
                } else {
                    velocity -= axis * N.Vector3.Dot(velocity, axis);
                    touched.Add((body, blocker));
                }
            }
            body.velocity = velocity;
        }
        foreach (var (body, other) in touched.Except(contacts)) {
            body.gameObject.SendMessage("OnCollisionEnter", new Collision(other.gameObject));
            other.gameObject.SendMessage("OnCollisionEnter", new Collision(body.gameObject));
        }
        contacts = touched;
    }

    static bool Overlap(Collider a, N.Vector3 at, Collider b) {
        N.Vector3 lo = N.Vector3.Max(a.Min(at), b.Min(b.transform.position)), hi = N.Vector3.Min(a.Max(at), b.Max(b.transform.position));
        return lo.X < hi.X && lo.Y < hi.Y && lo.Z < hi.Z;
    }
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public static Vector3 back { get { return new Vector3(0, 0, -1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 down { get { return new Vector3(0, -1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
    public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
    public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
    public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
}

public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static float Distance(Vector2 a, Vector2 b) { return N.Vector2.Distance(new N.Vector2(a.x, a.y), new N.Vector2(b.x, b.y)); }
}

public struct Quaternion {
    internal readonly N.Quaternion value;
    internal Quaternion(N.Quaternion value) { this.value = value; }
    // Turns z degrees about z, then x about x, then y about y.
    public static Quaternion Euler(float x, float y, float z) {
        const float toRadians = MathF.PI / 180;
        return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * toRadians, x * toRadians, z * toRadians));
    }
    public override string ToString() { return $"({value.X:F2}, {value.Y:F2}, {value.Z:F2}, {value.W:F2})"; }
}

public static class Random {
    static readonly System.Random generator = new System.Random();
    // The upper bound is exclusive.
    public static int Range(int min, int max) { return generator.Next(min, max); }
    public static float Range(float min, float max) { return min + (float) generator.NextDouble() * (max - min); }
    public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
}

public static class Mathf {
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Round(float f) { return MathF.Round(f); }
    public static float Pow(float f, float p) { return MathF.Pow(f, p); }
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
}

public enum TouchPhase { Began, Moved }
public struct Touch { public TouchPhase phase; public Vector2 position; }
public enum KeyCode { Escape }

// The input of this frame, as the host sets it.
public static class Input {
    public static Vector3 acceleration;
    public static Touch[] touches = new Touch[0];
    public static Vector3 mousePosition;
    public static bool mouseButtonDown, mouseButton, mouseButtonUp;
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
    public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
    public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
}

public static class Time {
    public static float deltaTime;
    public static float realtimeSinceStartup;
}

public static class SleepTimeout { public const int NeverSleep = -1; }

public static class Screen {
    public static int sleepTimeout, width, height;
    public static bool fullScreen;
}

public enum RuntimePlatform { IPhonePlayer, Android }

public static class Application {
    public static RuntimePlatform platform;
    public static bool quitRequested { get; private set; }
    public static void Quit() { quitRequested = true; }
}

public enum iPhoneGeneration { iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen }
public static class iPhoneSettings { public static iPhoneGeneration generation; }

}
