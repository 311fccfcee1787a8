// Stand-in for the Unity engine so that the scripts in src/ run here: its navigation, UI, scene
// and TextMesh Pro parts. Navigation has no baked navmesh: an agent walks straight to its target.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public float stoppingDistance;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public Vector3 velocity { get; private set; }

        /// <summary>The distance left on the ground to the destination; 0 once reached.</summary>
        public float remainingDistance => hasPath ? Flat(destination - transform.position).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        internal void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!enabled || isStopped || !hasPath || deltaTime <= 0f) return;
            Vector3 toGo = Flat(destination - transform.position);
            Vector3 move = toGo.magnitude <= speed * deltaTime ? toGo : toGo.normalized * speed * deltaTime;
            hasPath = move != toGo;
            transform.position += move;
            velocity = move / deltaTime;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static string active;

        /// <summary>Registers how the scene of this name is built.</summary>
        public static void AddScene(string sceneName, Action build) => builds[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Empties the scene and builds it anew.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.Clear();
            active = sceneName;
            builds[sceneName]();
        }
    }
}

namespace UnityEngine.Events
{
    // The scripts only import this namespace; it holds this one type so that it exists.
    public delegate void UnityAction();
}
