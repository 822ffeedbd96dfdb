// Stand-in for the Unity engine, which can't be had here: objects, components and the frame loop,
// with what src/ calls and what a host needs to build a scene and run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            // Unlike Unity's Instantiate, a script copied from one that has started stays marked
            // started, so its Start is never called, and list and array fields are shared with the
            // original rather than copied.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer, active = original.active };
            copy.transform.position = original.transform.position;
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.active).SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool active = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Only sets the flag, while Unity's SetActive also calls OnEnable or OnDisable on the
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// The transform is not in this list, so asking for a Transform gives null here, unlike
        /// Unity.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        // Calls the method of that name, private ones too, on each script of the object, as Unity's
        // messages do.
        internal void SendMessage(string methodName, params object[] args)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Call(methodName, args);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public new string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;

        /// <summary>
        /// Only records the parent, so a child's position does not follow its parent as it does in
        /// Unity.
        /// </summary>
        public void SetParent(Transform parent) => this.parent = parent;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string methodName, params object[] args) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The host's side: the loaded scene's objects and one frame as the engine runs it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        static readonly List<(IEnumerator routine, double until)> coroutines = new();
        static readonly HashSet<(CircleCollider2D, CircleCollider2D)> touching = new();
        static double time;
        static bool running;

        public static void Frame(float deltaTime, Dictionary<string, float> held)
        {
            running = true;
            Time.deltaTime = deltaTime;
            time += deltaTime;
            Input.Next(held);
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            Physics(deltaTime);
            foreach (var behaviour in Behaviours().Where(b => b.started))
                behaviour.Call("Update");
            // A small margin so that waits summed from float frame times still end on their frame.
            foreach (var coroutine in coroutines.Where(c => c.until <= time + 1e-4).ToList())
            {
                coroutines.Remove(coroutine);
                Resume(coroutine.routine);
            }
            running = false;
            LoadScene();
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        // Inside a frame the load waits for the frame's end; the host's own load is at once.
        internal static void LoadScene()
        {
            if (running || SceneManager.loading is not int index) return;
            SceneManager.loading = null;
            objects.Clear();
            coroutines.Clear();
            touching.Clear();
            SceneManager.scenes[index]();
        }

        static void Physics(float deltaTime)
        {
            var live = objects.Where(o => o.active).ToList();
            foreach (var body in live.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                var position = body.transform.position;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) == 0) position.x += body.velocity.x * deltaTime;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) == 0) position.y += body.velocity.y * deltaTime;
                body.transform.position = position;
            }
            var colliders = live.SelectMany(o => o.components.OfType<CircleCollider2D>()).ToList();
            foreach (var a in colliders)
                foreach (var b in colliders.Where(b => b.gameObject != a.gameObject && !b.isTrigger))
                {
                    bool overlap = Vector2.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;
                    // Only a change of overlap sends anything.
                    if (overlap ? !touching.Add((a, b)) : !touching.Remove((a, b))) continue;
                    // Only the trigger's own object gets the message here, while Unity sends it to
                    // the other object too.
                    if (a.isTrigger)
                        a.gameObject.SendMessage(overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D", b);
                    else if (overlap)
                    {
                        // The bodies are left overlapping with their velocities, where Unity's
                        // solver would push them apart.
                        var point = a.transform.position + (b.transform.position - a.transform.position) * (a.radius / (a.radius + b.radius));
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, contacts = new[] { new ContactPoint2D { point = point } } });
                    }
                }
        }
    }
}
