// Stand-in for the Unity player loop (host only): a main-thread SynchronizationContext and a frame loop that runs
// posted continuations, Start, Update, coroutines and due invokes in real time, logging what throws as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> roots = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static MainThreadContext context = new MainThreadContext();
        static Stopwatch clock = Stopwatch.StartNew();
        static int frameCount;
        internal static float time;

        // A new scene with its data folder; PlayerPrefs are read again from it.
        public static void Reset(string dataPath)
        {
            roots = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            clock = Stopwatch.StartNew();
            time = 0;
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Load();
        }

        public static IEnumerable<GameObject> Roots => roots.ToList();

        public static IEnumerable<GameObject> All()
        {
            return Roots.SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            return new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - time;
            time = now;
            frameCount++;
            context.RunPosted();
            foreach (MonoBehaviour behaviour in behaviours.ToList().Where(b => b.gameObject.activeInHierarchy))
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", false);
                }
                Call(behaviour, "Update", false);
            }
            // Coroutines and repeating invokes are stepped for every behaviour, active or not, so
            // deactivating an object does not stop its coroutines as it does in Unity.
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToList().Where(c => !c.stopped && c.frame < frameCount && c.Ready()))
                {
                    Step(behaviour, coroutine);
                }
                foreach (Invocation invocation in behaviour.invocations.ToList().Where(i => i.due <= time))
                {
                    invocation.due = time + invocation.rate;
                    if (behaviour.invocations.Contains(invocation))
                    {
                        Call(behaviour, invocation.method, true);
                    }
                }
            }
        }

        public static void RunFor(float seconds)
        {
            float end = time + seconds;
            while (time < end)
            {
                Frame();
                Thread.Sleep(10);
            }
        }

        internal static void Step(MonoBehaviour owner, Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Log(e);
                more = false;
            }
            if (!more || coroutine.stopped)
            {
                coroutine.stopped = true;
                owner.coroutines.Remove(coroutine);
                return;
            }
            object current = coroutine.routine.Current;
            // WaitForSeconds counts unscaled real seconds here, and WaitForEndOfFrame, like any
            // other yielded value, resumes on the next frame, where Unity resumes it at the end of
            // the current frame.
            coroutine.resumeAt = current is WaitForSeconds wait ? time + wait.seconds : 0f;
            coroutine.waiting = current is AsyncOperation operation ? () => operation.isDone : null;
        }

        internal static void AddRoot(GameObject gameObject)
        {
            roots.Add(gameObject);
        }

        internal static void RemoveRoot(GameObject gameObject)
        {
            roots.Remove(gameObject);
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviours.Contains(behaviour))
            {
                behaviours.Add(behaviour);
                // Awake runs here as soon as the component is added, even on an inactive object,
                // where Unity defers Awake until the object first becomes active.
                Call(behaviour, "Awake", false);
                if (behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "OnEnable", false);
                }
            }
        }

        internal static void Enabled(GameObject gameObject)
        {
            foreach (GameObject active in Tree(gameObject).Where(g => g.activeInHierarchy))
            {
                foreach (MonoBehaviour behaviour in active.components.OfType<MonoBehaviour>().Where(behaviours.Contains))
                {
                    Call(behaviour, "OnEnable", false);
                }
            }
        }

        internal static void Remove(GameObject gameObject)
        {
            roots.Remove(gameObject);
            foreach (GameObject removed in Tree(gameObject))
            {
                behaviours.RemoveAll(b => b.gameObject == removed);
            }
        }

        static void Call(MonoBehaviour behaviour, string methodName, bool required)
        {
            MethodInfo method = null;
            for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                if (required)
                {
                    Debug.Log("Trying to Invoke method: " + behaviour.GetType().Name + "." + methodName + " couldn't be called.");
                }
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
            }
        }

        internal static void Log(Exception e)
        {
            // Unity logs an exception as an error with its stack trace, while this writes only the
            // type name and message as a plain log line.
            Debug.Log(e.GetType().Name + ": " + e.Message);
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void RunPosted()
            {
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out (SendOrPostCallback callback, object state) item); n--)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Log(e);
                    }
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal bool stopped;
        internal int frame;
        internal float resumeAt;
        internal Func<bool> waiting;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool Ready()
        {
            return Engine.time >= resumeAt && (waiting == null || waiting());
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }
}
