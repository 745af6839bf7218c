// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which cannot be had here. It holds
// only the members that the game's scripts and the example call, and does the engine's part plainly:
// a scene of GameObjects, a player loop (Awake, Start, Update, coroutines, Invoke), saved PlayerPrefs.
// No rendering, physics or sound device.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>A live component of that type on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Behaviours().OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Calls the method of that name, private too, on every component that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                Engine.Call(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        public Vector3 eulerAngles => rotation.eulerAngles;

        /// <summary>Turns the forward (+z) axis toward the point: yaw about y, pitch about x.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            float dx = worldPosition.x - position.x, dy = worldPosition.y - position.y, dz = worldPosition.z - position.z;
            float yaw = (float)(System.Math.Atan2(dx, dz) * 180 / System.Math.PI);
            float pitch = (float)(-System.Math.Atan2(dy, System.Math.Sqrt(dx * dx + dz * dz)) * 180 / System.Math.PI);
            rotation = Quaternion.Euler(new Vector3(pitch, yaw, 0));
        }
    }

    public class Collider : Component { }

    public class Animator : Component
    {
        /// <summary>The state last asked to play.</summary>
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Sound: " + clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot) => Debug.Log("Sound: " + oneShot.name);
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public class MonoBehaviour : Component
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float due)> invokes = new List<(string, float)>();

        /// <summary>Runs the routine to its first yield now; the player loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            Engine.Resume(this, coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => coroutines.Clear();

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Not Unity's API: the engine's own part, which the example drives. A GameObject made after
    /// NewScene belongs to the scene; Load calls Awake and then Start, Frame runs one frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        /// <summary>An empty scene at time 0, as at a fresh start; PlayerPrefs are read again.</summary>
        public static void NewScene()
        {
            scene.Clear();
            Time.frameCount = 0;
            PlayerPrefs.Forget();
        }

        public static void Load()
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Call(behaviour, "Awake");
            foreach (MonoBehaviour behaviour in Behaviours()) Call(behaviour, "Start");
        }

        /// <summary>Advances the time, calls Update, resumes due coroutines and calls due Invokes.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            foreach (MonoBehaviour behaviour in Behaviours()) Call(behaviour, "Update");
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToList())
                {
                    if (behaviour.coroutines.Contains(coroutine) && Time.frameCount > coroutine.frame && Time.time >= coroutine.resumeAt)
                    {
                        Resume(behaviour, coroutine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                foreach (var invoke in behaviour.invokes.Where(i => Time.time >= i.due).ToList())
                {
                    behaviour.invokes.Remove(invoke);
                    Call(behaviour, invoke.method);
                }
            }
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            return scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Resume(MonoBehaviour owner, Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                owner.coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = Time.frameCount;
            coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void Call(object target, string methodName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                method.Invoke(target, args);
            }
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>A power of two, so that time sums stay exact.</summary>
        public static float deltaTime => 1f / 64;
        public static float time => frameCount * deltaTime;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)System.Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            if (distance <= maxDistanceDelta) return target;
            float f = maxDistanceDelta / distance;
            return new Vector3(current.x + (target.x - current.x) * f, current.y + (target.y - current.y) * f, current.z + (target.z - current.z) * f);
        }
    }

    /// <summary>Keeps the Euler angles it was made from, each in [0, 360).</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { eulerAngles = new Vector3((euler.x % 360 + 360) % 360, (euler.y % 360 + 360) % 360, (euler.z % 360 + 360) % 360) };
        }
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)System.Math.Floor(f);
        public static int RoundToInt(float f) => (int)System.Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is exclusive.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    /// <summary>Whole-number values kept in playerprefs.txt (key=value lines) in the working directory.</summary>
    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(file))
                    {
                        foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('=')).Where(p => p.Length == 2))
                        {
                            values[pair[0].Trim()] = int.Parse(pair[1]);
                        }
                    }
                }
                return values;
            }
        }

        internal static void Forget() => values = null;
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllLines(file, Values.Select(v => v.Key + "=" + v.Value));
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
