// Stand-in for the Unity engine: the frame loop, life cycle, coroutines, and the host API (Engine) that
// the player and the tests drive; Engine is the stand-in's own, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<GameObject> s_Destroyed = new List<GameObject>();
        static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static volatile bool s_StopSound;
        internal static int s_Frame;

        /// <summary>Where playing sound goes: a WAV file, or nowhere when null.</summary>
        public static string AudioOutputPath;

        /// <summary>Forgets every object, coroutine and setting: a new run of the player.</summary>
        public static void Reset()
        {
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Destroyed.Clear();
            AudioSource.s_Sources.Clear();
            AudioDevice.Close();
            Time.time = 0; Time.deltaTime = 0; s_Frame = 0;
            Input.s_Down = Input.s_Up = Input.s_PendingDown = Input.s_PendingUp = false;
            s_StopSound = false;
            PlayerPrefs.s_Values = null;
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetPersistentDataPath(string path) { Application.persistentDataPath = path; PlayerPrefs.s_Values = null; }
        public static void SetLanguage(SystemLanguage language) { Application.systemLanguage = language; }
        public static void SetPointer(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
        public static void Press(float x, float y) { SetPointer(x, y); Input.s_PendingDown = true; }
        public static void Release() { Input.s_PendingUp = true; }
        /// <summary>The device stops all playing sound (the phone's sleep timer ran out); from any thread, in the next frame.</summary>
        public static void StopSound() { s_StopSound = true; }

        /// <summary>One frame of deltaTime seconds: Start, Update, coroutines, sound, then destruction.</summary>
        public static void Step(float deltaTime)
        {
            s_Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();
            // Start and Update run behaviour by behaviour, so a behaviour later in the list gets
            // Start after earlier ones have already had Update in the same frame. Unity runs every
            // pending Start before any Update of that frame.
            foreach (MonoBehaviour b in s_Behaviours.ToList())
            {
                if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                if (!b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                    if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                }
                Send(b, "Update");
            }
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (!co.m_Done && Ready(co)) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            if (s_StopSound)
            {
                s_StopSound = false;
                foreach (AudioSource s in AudioSource.s_Sources) s.Stop();
            }
            AudioSource.Tick(deltaTime);
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>The end of a frame, or of the frame in which the host ran a handler: what was destroyed leaves the scene.</summary>
        public static void EndOfFrame()
        {
            foreach (GameObject go in s_Destroyed)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    b.StopAllCoroutines();
                    // No OnDisable or OnDestroy is sent here, unlike Unity, which calls them on
                    // each destroyed script.
                    b.m_Destroyed = true;
                }
                MarkDestroyed(go);
                go.transform.Attach(null);
                Forget(go);
            }
            s_Destroyed.Clear();
        }

        static void Forget(GameObject go)
        {
            s_Objects.Remove(go);
            s_Behaviours.RemoveAll(b => b.gameObject == go);
            foreach (Transform c in go.transform.m_Children) Forget(c.gameObject);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) s_Behaviours.Add(b);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
        }

        /// <summary>Wakes what became active; stops the coroutines of what went inactive.</summary>
        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            // Becoming active only sends Awake, and going inactive only stops coroutines. Unity
            // also sends OnEnable and OnDisable.
            if (!before && after) Activated(go);
            if (before && !after)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true)) b.StopAllCoroutines();
            }
        }

        internal static void Activated(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToList()) Awake(c);
            foreach (Transform child in go.transform.m_Children.ToList()) Activated(child.gameObject);
        }

        internal static void Destroy(GameObject go)
        {
            if (!s_Destroyed.Contains(go)) s_Destroyed.Add(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Transform c in go.transform.m_Children) MarkDestroyed(c.gameObject);
        }

        /// <summary>Calls a message method such as Start or Update, of any visibility; errors are logged.</summary>
        internal static void Send(Component c, string method, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string method)
        {
            if (s_Methods.TryGetValue((type, method), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method);
            }
            s_Methods[(type, method)] = found;
            return found;
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            if (w is WaitForSeconds) return Time.time >= co.m_ResumeTime;
            if (w is Coroutine inner) return inner.m_Done;
            if (w is WWW www) return www.isDone;
            return s_Frame >= co.m_ResumeFrame;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        internal static void Advance(Coroutine co)
        {
            try
            {
                while (!co.m_Done)
                {
                    IEnumerator top = co.m_Stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.m_Stack.Pop();
                        if (co.m_Stack.Count == 0) co.m_Done = true;
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                    co.m_Wait = y;
                    if (y is WaitForSeconds s) co.m_ResumeTime = Time.time + s.m_Seconds;
                    co.m_ResumeFrame = s_Frame + 1;
                    return;
                }
            }
            catch (Exception e)
            {
                co.m_Done = true;
                Debug.LogException(e);
            }
        }
    }
}
