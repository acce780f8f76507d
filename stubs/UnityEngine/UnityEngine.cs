// Stand-in for the Unity engine, which is not on this machine: only the members that src/, example/ and tests/ use.
// It draws nothing and detects no contacts; Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }
    public enum KeyCode { Space, D }
    public enum TouchPhase { Began, Ended }

    public class SerializeField : Attribute { }

    public struct Touch { public TouchPhase phase; }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public record struct Vector2(float x, float y);

    public record struct Color(float r, float g, float b, float a = 1f);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        const float Rad = MathF.PI / 180f;

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            float cx = MathF.Cos(x * Rad / 2), sx = MathF.Sin(x * Rad / 2), cy = MathF.Cos(y * Rad / 2);
            float sy = MathF.Sin(y * Rad / 2), cz = MathF.Cos(z * Rad / 2), sz = MathF.Sin(z * Rad / 2);
            return new(sx * cy * cz + cx * sy * sz, cx * sy * cz - sx * cy * sz,
                cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t, u = 1 - t;
            var q = new Quaternion(u * a.x + s * b.x, u * a.y + s * b.y, u * a.z + s * b.z, u * a.w + s * b.w);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 eulerAngles => new(Deg(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
            Deg(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Deg(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static float Deg(float radians) => (radians / Rad % 360 + 360) % 360;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new();
        internal static readonly List<Touch> touches = new();
        public static int touchCount => touches.Count;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static Touch GetTouch(int index) => touches[index];
    }

    public class Object
    {
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Destroy takes effect at once, where Unity waits until the end of the frame. Children
            // of a destroyed GameObject stay in the scene, whereas Unity destroys them too.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.objects.Remove(go);
                go.components.ForEach(c => c.destroyed = true);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }

        // One scene only: there is no scene load to survive.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Inactive objects count here, whereas Unity's FindObjectOfType skips them.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        // As in Unity, a destroyed object equals null.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => (object)a == b || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.pending.Add(behaviour);
            }
            return component;
        }

        public void SendMessage(string methodName, object value = null) =>
            components.OfType<MonoBehaviour>().ToList().ForEach(b => Engine.Call(b, methodName, value));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Console.WriteLine(message);
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new(0, 0, 0, 1);
        public Vector3 localScale = new(1, 1, 1);
        /// <summary>
        /// A plain field here: unlike in Unity, a child keeps its own world position and does not
        /// move with its parent.
        /// </summary>
        public Transform parent;
        public Vector3 eulerAngles => rotation.eulerAngles;

        // In world space: the scene's pieces are never turned.
        public void Translate(Vector3 translation) => position += translation;
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public float gravityScale = 1f;
        public Vector2 velocity;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new(1, 1, 1);
    }

    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Nothing is heard here: the clip's name is printed, where Unity would play the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }
}
