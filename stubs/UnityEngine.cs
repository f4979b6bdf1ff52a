/*
 * Stands in for Unity's core (UnityEngine): objects and components in one scene with its
 * hierarchy, the script attributes, math types, Mathf, Time, Debug and Application. Only the
 * members that the game's scripts and the example call are here. Host runs Unity's life cycle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The header text is dropped in this stub; Unity keeps it and shows it above the field in the
    /// Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are dropped in this stub; Unity uses them to draw a slider in the Inspector,
        /// and neither Unity nor this stub clamps the field's value in code.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// Comparing with null here is plain reference equality; Unity's Object overloads == so that a
    /// destroyed object also compares equal to null.
    /// </summary>
    public class Object
    {
        // The first active object of the scene with a component of type T; inactive ones are skipped.
        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform
        {
            get { return GetComponent<Transform>(); }
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable is sent here in this stub; Unity sends them at once when the
            // component is added to an active object.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>
        /// Sends OnEnable (with Awake the first time) to the scripts of this object and its
        /// children that become active, and OnDisable to those that become inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            List<MonoBehaviour> behaviours = Behaviours().ToList();
            List<bool> wasActive = behaviours.Select(b => b.gameObject.activeInHierarchy).ToList();
            activeSelf = value;
            for (int i = 0; i < behaviours.Count; i++)
            {
                bool isActive = behaviours[i].gameObject.activeInHierarchy;
                if (isActive && !wasActive[i])
                {
                    Host.Enable(behaviours[i]);
                }
                else if (!isActive && wasActive[i])
                {
                    Host.Send(behaviours[i], "OnDisable");
                }
            }
        }

        private IEnumerable<MonoBehaviour> Behaviours()
        {
            return components.OfType<MonoBehaviour>().Concat(transform.children.SelectMany(child => child.gameObject.Behaviours()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }

    /// <summary>
    /// Position is kept in world space; a parent only groups its children.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 up
        {
            get { return new Vector2(0f, 1f); }
        }

        public static Vector2 operator *(Vector2 vector, float factor)
        {
            return new Vector2(vector.x * factor, vector.y * factor);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator +(Color first, Color second)
        {
            return new Color(first.r + second.r, first.g + second.g, first.b + second.b, first.a + second.a);
        }

        public static Color operator *(float factor, Color color)
        {
            return new Color(factor * color.r, factor * color.g, factor * color.b, factor * color.a);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Interpolates linearly between its keys and holds the first and last values outside them.
    /// </summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys.OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            // A curve with no keys throws here in this stub, where Unity returns 0. Keys made with
            // Keyframe(time, value) get flat tangents in Unity, so Unity eases between them, while
            // this stub draws straight lines.
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float share = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + share * (keys[i].value - keys[i - 1].value);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Time
    {
        // Game seconds since the scene was loaded, set by Host each frame.
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    public static class Application
    {
        // Ends the host's frame loop.
        public static void Quit()
        {
            Host.quitRequested = true;
        }
    }
}
