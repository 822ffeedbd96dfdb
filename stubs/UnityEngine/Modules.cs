// Stand-in for the Unity engine, which can't be had here: physics, maths, input, sound, particles,
// animation, scenes and UI, with what src/ calls and what a host needs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public record struct Vector3(float x, float y, float z)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;

        public static float Atan(float f) => MathF.Atan(f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static Dictionary<string, float> held = new(), last = new();

        internal static void Next(Dictionary<string, float> now) => (last, held) = (held, now);

        public static bool GetButtonDown(string buttonName) => held.ContainsKey(buttonName) && !last.ContainsKey(buttonName);

        public static bool GetButtonUp(string buttonName) => last.ContainsKey(buttonName) && !held.ContainsKey(buttonName);

        /// <summary>
        /// Gives the value named in the frame's line at once, or 0 when it is absent, where Unity's
        /// keyboard axes ease toward the pressed value.
        /// </summary>
        public static float GetAxis(string axisName) => held.GetValueOrDefault(axisName);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static bool isQuitting { get; private set; }

        /// <summary>
        /// Only sets the flag that Program.Main checks before reading its next line, whereas
        /// Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public RigidbodyConstraints2D constraints;

        // Mass 1, so the force over one frame is the change of velocity.
        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
        public Transform transform => gameObject.transform;
    }

    public class Animator : Component
    {
        public string state;

        public void Play(string stateName) => state = stateName;

        // With no controller here, a trigger goes straight to the state of its name.
        public void SetTrigger(string name) => state = name;
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Prints the object's name instead of playing a clip, which is how the tests find sounds
        /// in the output.
        /// </summary>
        public void Play() => Console.WriteLine("sound: " + name);
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Prints the position instead of emitting particles.
        /// </summary>
        public void Play(bool withChildren = true) => Console.WriteLine("particles at " + transform.position);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host's scenes by build index, each built by its own code.
        public static readonly List<Action> scenes = new();
        internal static int? loading;

        public static void LoadScene(int sceneBuildIndex)
        {
            loading = sceneBuildIndex;
            Engine.LoadScene();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
    }
}
