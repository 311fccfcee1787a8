// Stand-in for the Unity engine so that the scripts in src/ run here: the frame loop, time, input,
// the cursor, the log and gizmos. Engine is the stand-in's own driver, which the example calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The length of one frame, and of one physics step, in seconds.</summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// One frame: Start for the behaviours that have not started, then (unless time stands)
        /// FixedUpdate and the physics step, then Update, the agents' moves and the due destroys.
        /// </summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started && Runs(b)))
                {
                    behaviour.started = any = true;
                    Send(behaviour, "Start");
                }
            }
            if (Time.timeScale != 0f)
            {
                foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, "FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, "Update");
            foreach (NavMeshAgent agent in Components<NavMeshAgent>()) agent.Step(Time.deltaTime);
            foreach (var due in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(due);
                Remove(due.target);
            }
        }

        /// <summary>Sends a message to the enabled scripts of an active object, as the engine and the editor do.</summary>
        public static void SendToObject(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, args);
        }

        /// <summary>Takes a built object out of the scene, so that it serves only as a prefab.</summary>
        public static void Prefab(GameObject original)
        {
            objects.Remove(original);
            foreach (Transform child in original.transform) Prefab(child.gameObject);
        }

        /// <summary>Empties the scene and sets time, input, cursor and quit flag as at launch.</summary>
        public static void Reset()
        {
            Clear();
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.SetFrame(new KeyCode[0]);
            Input.SetFrame(new KeyCode[0]);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Application.quitRequested = false;
        }

        internal static void Clear()
        {
            foreach (GameObject gameObject in objects.ToList()) Remove(gameObject);
            destroys.Clear();
            Physics.Clear();
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (!Runs(behaviour)) return;
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static bool Runs(Behaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours() => Components<MonoBehaviour>();

        /// <summary>The components of type T on the scene's active objects, in scene order.</summary>
        internal static List<T> Components<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Destroy(Object target, float delay) => destroys.Add((target, Time.time + delay));

        static void Remove(Object target)
        {
            if (target.destroyed) return;
            target.destroyed = true;
            if (target is GameObject gameObject)
            {
                objects.Remove(gameObject);
                foreach (Transform child in gameObject.transform) Remove(child.gameObject);
                foreach (Component component in gameObject.components) component.destroyed = true;
                gameObject.transform.destroyed = true;
                gameObject.transform.Attach(null);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>Copies an object, its components' fields and its children into the scene.</summary>
        internal static GameObject Copy(GameObject original, Transform parent, string name)
        {
            GameObject copy = new GameObject(name) { tag = original.tag, layer = original.layer };
            Transform from = original.transform, to = copy.transform;
            to.Attach(parent);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component component in original.components)
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(clone, field.GetValue(component));
                    }
                }
                copy.components.Add(clone);
            }
            foreach (Transform child in from) Copy(child.gameObject, to, child.name);
            return copy;
        }

        /// <summary>Awakes a new copy: its effects set to play on awake start.</summary>
        internal static GameObject Awake(GameObject copy)
        {
            foreach (ParticleSystem system in copy.GetComponentsInChildren<ParticleSystem>()) if (system.playOnAwake) system.Play();
            return copy;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum KeyCode { A, D, E, Q, R, S, W, Space, Escape, LeftShift, LeftControl, Alpha1, Alpha2, Alpha3, Alpha4, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0 }

    /// <summary>Keys, mouse and wheel as the example sets them for each frame; axes without smoothing.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static float mouseX, mouseY, wheel;

        static readonly Dictionary<string, Func<float>> axes = new Dictionary<string, Func<float>>
        {
            ["Horizontal"] = () => Mathf.Clamp(Keys(KeyCode.A, KeyCode.D) + Keys(KeyCode.LeftArrow, KeyCode.RightArrow), -1f, 1f),
            ["Vertical"] = () => Mathf.Clamp(Keys(KeyCode.S, KeyCode.W) + Keys(KeyCode.DownArrow, KeyCode.UpArrow), -1f, 1f),
            ["Mouse X"] = () => mouseX,
            ["Mouse Y"] = () => mouseY,
            ["Mouse ScrollWheel"] = () => wheel,
        };

        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            ["Jump"] = new[] { KeyCode.Space },
            ["Fire1"] = new[] { KeyCode.Mouse0, KeyCode.LeftControl },
        };

        /// <summary>The input of the next frame: the keys held, the mouse's and the wheel's deltas.</summary>
        public static void SetFrame(IEnumerable<KeyCode> keys, float mouseDeltaX = 0f, float mouseDeltaY = 0f, float scroll = 0f)
        {
            previous = held;
            held = new HashSet<KeyCode>(keys);
            mouseX = mouseDeltaX;
            mouseY = mouseDeltaY;
            wheel = scroll;
        }

        /// <summary>Adds an axis of the project's input settings.</summary>
        public static void DefineAxis(string axisName, KeyCode negative, KeyCode positive) => axes[axisName] = () => Keys(negative, positive);

        public static float GetAxis(string axisName)
        {
            if (!axes.TryGetValue(axisName, out Func<float> axis)) throw new ArgumentException("Input Axis " + axisName + " is not set up.");
            return axis();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetButton(string buttonName) => buttons[buttonName].Any(GetKey);
        public static bool GetButtonDown(string buttonName) => buttons[buttonName].Any(GetKeyDown);

        static float Keys(KeyCode negative, KeyCode positive) => (GetKey(positive) ? 1f : 0f) - (GetKey(negative) ? 1f : 0f);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>Set by Quit; the example's loop ends on it.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;
    }

    /// <summary>Writes the log on standard output, a line a message.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Prints each shape drawn, with its place, size and colour.</summary>
    public static class Gizmos
    {
        public static Color color = new Color(1f, 1f, 1f, 1f);

        public static void DrawCube(Vector3 center, Vector3 size) => Draw($"cube at {center} size {size}");
        public static void DrawWireSphere(Vector3 center, float radius) => Draw(FormattableString.Invariant($"wire sphere at {center} radius {radius:F2}"));
        public static void DrawLine(Vector3 from, Vector3 to) => Draw($"line from {from} to {to}");

        static void Draw(string shape) => Console.WriteLine("Gizmo: " + shape + " " + color);
    }
}
