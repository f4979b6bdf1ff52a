/*
 * Stands in for the Unity player itself, not for an API of Unity: it holds the one scene, loads it
 * (Awake and OnEnable for every active script), and runs frames of 0.02 s (Start once before a
 * script's first Update, then physics, then Update on active objects). Messages reach the
 * scripts' private methods by name, as Unity sends them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Host
    {
        public const float FRAME_TIME = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static int frameCount;

        /// <summary>
        /// Set by Application.Quit; the host stops running frames.
        /// </summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Empties the scene and the input actions and sets the clock back to 0.
        /// </summary>
        public static void NewScene()
        {
            objects.Clear();
            InputAction.all.Clear();
            frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            quitRequested = false;
        }

        /// <summary>
        /// What loading the scene does once its objects exist and their fields are set.
        /// </summary>
        public static void Load()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.gameObject.activeInHierarchy))
            {
                Enable(behaviour);
            }
        }

        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * FRAME_TIME;
            Time.deltaTime = FRAME_TIME;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            Physics2D.Step(objects, FRAME_TIME);

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// Sends a message to every script of an active object.
        /// </summary>
        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (target.activeInHierarchy)
                {
                    Send(behaviour, message, argument);
                }
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
