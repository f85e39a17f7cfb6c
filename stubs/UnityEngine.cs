// Stand-in for the Unity engine, not Unity itself: only what the two scripts and the ad stand-ins call,
// and Host, a small loop that plays the engine's part (scene loads and frames on a simulated clock).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool (Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        /// <summary>
        /// Unity defers destruction to the end of the frame and also calls OnDestroy; this stub
        /// destroys at once, calls only OnDisable, and takes only a GameObject, so a component
        /// fails the cast.
        /// </summary>
        public static void Destroy (Object obj)
        {
            var gameObject = (GameObject) obj;
            gameObject.destroyed = true;
            Host.scene.Remove (gameObject);
            foreach (var component in gameObject.components)
            {
                component.destroyed = true;
                component.Call ("OnDisable");
            }
        }

        /// <summary>
        /// Unity also accepts a component here and keeps its GameObject; this stub's cast throws
        /// for one.
        /// </summary>
        public static void DontDestroyOnLoad (Object target)
        {
            ((GameObject) target).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component> ();
        internal bool kept;

        public GameObject (string name)
        {
            this.name = name;
            Host.scene.Add (this);
        }

        public static GameObject Find (string name)
        {
            return Host.scene.Find (gameObject => gameObject.name == name);
        }

        public T AddComponent<T> () where T : Component, new ()
        {
            var component = new T { gameObject = this };
            components.Add (component);
            component.Call ("Awake");
            component.Call ("OnEnable");
            return component;
        }

        public T GetComponent<T> ()
        {
            return components.OfType<T> ().FirstOrDefault ();
        }

        /// <summary>
        /// A method that no component has is skipped silently here, while Unity by default logs an
        /// error when a message finds no receiver.
        /// </summary>
        public void SendMessage (string methodName, object value)
        {
            foreach (var component in components)
            {
                component.Call (methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal void Call (string methodName, params object[] parameters)
        {
            GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, parameters);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal Dictionary<string, (float next, float repeat)> invokes = new Dictionary<string, (float next, float repeat)> ();

        public void InvokeRepeating (string methodName, float time, float repeatRate)
        {
            invokes[methodName] = (Host.time + time, repeatRate);
        }

        public void CancelInvoke (string methodName)
        {
            invokes.Remove (methodName);
        }
    }

    public static class Debug
    {
        public static void Log (object message)
        {
            Console.WriteLine ($"{Host.time,5}s  {message}");
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random ();

        public static int Range (int min, int max)
        {
            return random.Next (min, max);
        }
    }

    public static class Host
    {
        internal static float time;
        internal static List<GameObject> scene = new List<GameObject> ();
        private static List<Action> later = new List<Action> ();

        // Destroys each object that DontDestroyOnLoad did not keep, then builds the scene's objects.
        public static void LoadScene (Action build)
        {
            scene.Where (gameObject => !gameObject.kept).ToList ().ForEach (Object.Destroy);
            build ();
        }

        // One frame: Start where it is due, the invokes that are due, then the ad stand-ins' answers to the frame before.
        public static void Frame (float length)
        {
            var answers = later;
            later = new List<Action> ();
            var behaviours = scene.SelectMany (gameObject => gameObject.components).OfType<MonoBehaviour> ().ToList ();
            foreach (var behaviour in behaviours.Where (behaviour => !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Call ("Start");
            }
            foreach (var behaviour in behaviours)
            {
                foreach (var invoke in behaviour.invokes.Where (invoke => invoke.Value.next <= time).ToList ())
                {
                    behaviour.invokes[invoke.Key] = (invoke.Value.next + invoke.Value.repeat, invoke.Value.repeat);
                    behaviour.Call (invoke.Key);
                }
            }
            answers.ForEach (answer => answer ());
            time += length;
        }

        internal static void Later (Action answer)
        {
            later.Add (answer);
        }
    }
}
