// Stand-in for Unity's player loop: runs frames on game time, feeds input, and clears the scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> pending = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> waiting = new();
        static float time;

        public static void Press(KeyCode key) => Input.keys.Add(key);

        public static void Touch(TouchPhase phase) => Input.touches.Add(new Touch { phase = phase });

        /// <summary>
        /// One frame: Awake then Start of behaviours added since the last frame, physics, Update,
        /// due coroutines, LateUpdate; then the frame's input ends.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            var added = pending.ToList();
            pending.Clear();
            // Unity sends Awake during AddComponent and never to an inactive object. Here Awake
            // waits for the next Step and reaches every queued behaviour, active or not.
            added.ForEach(b => Call(b, "Awake"));
            added.ForEach(b => Call(b, "Start"));
            foreach (var body in Live<Rigidbody2D>().Where(r => r.simulated))
            {
                body.velocity = new Vector2(body.velocity.x, body.velocity.y - 9.81f * body.gravityScale * deltaTime);
                body.transform.position += new Vector3(body.velocity.x, body.velocity.y, 0) * deltaTime;
            }
            Live<MonoBehaviour>().ForEach(b => Call(b, "Update"));
            // A routine started during this frame's Update that yields null resumes in this same
            // frame; Unity would wait for the next frame.
            foreach (var due in waiting.Where(w => w.at <= time && !w.owner.destroyed).ToList())
            {
                waiting.Remove(due);
                Run(due.owner, due.routine);
            }
            Live<MonoBehaviour>().ForEach(b => Call(b, "LateUpdate"));
            Input.keys.Clear();
            Input.touches.Clear();
        }

        public static void Clear()
        {
            objects.ToList().ForEach(Object.Destroy);
            pending.Clear();
            waiting.Clear();
            Input.keys.Clear();
            Input.touches.Clear();
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        internal static void Call(MonoBehaviour behaviour, string method, object value = null)
        {
            var m = behaviour.destroyed ? null : behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(behaviour, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
            .Where(c => c is not Behaviour b || b.enabled).OfType<T>().ToList();
    }
}
