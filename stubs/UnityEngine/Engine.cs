// A stand-in for the Unity engine: scenes, frames, time, input, physics and the host's side of them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: the scene's objects, the scenes that can be loaded and the frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool settingUp;
        internal static string nextScene;

        public static IReadOnlyList<GameObject> Objects => objects;

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// setUp makes the scene's objects; it runs each time the scene is loaded.
        /// </summary>
        public static void AddScene(string name, Action setUp)
        {
            scenes[name] = setUp;
        }

        /// <summary>
        /// Loads a pending scene, then calls Start on behaviours new to the frame and Update on all
        /// of active objects; the input counts for this frame only.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            if (nextScene != null)
            {
                Load();
            }

            var behaviours = Behaviours();
            foreach (var behaviour in behaviours.Where(b => !b.started && Live(b)))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }

            foreach (var behaviour in behaviours.Where(Live))
            {
                behaviour.Call("Update");
            }

            Input.mouseButtonDown = -1;
            Input.keyDown = KeyCode.None;
        }

        private static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

        private static bool Live(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.gameObject.activeSelf;

        private static void Load()
        {
            objects.ToList().ForEach(Object.Destroy);
            var setUp = scenes[nextScene];
            nextScene = null;
            settingUp = true;
            try
            {
                setUp();
            }
            finally
            {
                settingUp = false;
            }

            foreach (var behaviour in Behaviours())
            {
                behaviour.Wake();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        /// <summary>
        /// Set by the host; the button and the key below count for one frame.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static int mouseButtonDown = -1;
        public static KeyCode keyDown;

        public static bool GetMouseButtonDown(int button) => button == mouseButtonDown;

        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public class Collider : Component
    {
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest sphere collider of an active object that the ray meets from outside.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var collider in Object.FindObjectsOfType<SphereCollider>())
            {
                var toCenter = collider.transform.position - ray.origin;
                var along = Vector3.Dot(toCenter, ray.direction);
                var square = collider.radius * collider.radius - (toCenter.sqrMagnitude - along * along);
                var distance = along - (float)Math.Sqrt(Math.Max(square, 0f));
                if (square >= 0f && distance >= 0f && distance <= maxDistance && (hitInfo.collider is null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
                }
            }

            return !(hitInfo.collider is null);
        }
    }

    /// <summary>
    /// Looks straight down: screen point (x, y) is the world point (camera x + x, camera z + y).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public Ray ScreenPointToRay(Vector3 position)
        {
            var eye = transform.position;
            return new Ray(new Vector3(eye.x + position.x, eye.y, eye.z + position.y), Vector3.down);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.nextScene = sceneName;
        }
    }
}
