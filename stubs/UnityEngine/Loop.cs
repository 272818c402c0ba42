// Stand-in for the Unity engine (UnityEngine): the frame loop (Start, Update, coroutines, OnGUI) that a host drives; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // One call of Frame() is one frame: Input.Step, Start (once, for behaviours not yet started),
    // Update, coroutines, then OnGUI (GUI.labels is cleared just before). Message methods are found by
    // reflection whatever their access. Exceptions are logged and counted, as Unity does, unless
    // throwExceptions is set.
    public static class Engine
    {
        sealed class Entry { public MonoBehaviour mb; public bool started; }
        static readonly List<Entry> behaviours = new List<Entry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static int frameCount { get; private set; }
        public static int exceptionCount { get; private set; }
        public static bool throwExceptions { get; set; }
        // Told of each exception in game code as it is logged: the exception and where ("Type.Method").
        public static event Action<Exception, string> exceptionLogged;

        // Behaviours added with AddComponent come here by themselves; one made otherwise gets a GameObject.
        public static void Add(MonoBehaviour mb)
        {
            if ((object)mb == null) return;
            foreach (Entry e in behaviours) if (ReferenceEquals(e.mb, mb)) return;
            if (mb.owner == null)
            {
                var go = new GameObject(mb.GetType().Name);
                mb.owner = go;
                go.components.Add(mb);
            }
            behaviours.Add(new Entry { mb = mb });
        }
        internal static void Remove(MonoBehaviour mb)
        {
            behaviours.RemoveAll(e => ReferenceEquals(e.mb, mb));
            StopCoroutines(mb);
        }

        public static void Frame()
        {
            frameCount++;
            // A frame lasts a little while a download is in flight, as on a device.
            for (int i = 0; i < 20 && WWW.pending > 0; i++) System.Threading.Thread.Sleep(1);
            Input.Step();
            foreach (Entry e in behaviours.ToArray())
                if (!e.started && Runs(e.mb))
                {
                    e.started = true;
                    if (Call(e.mb, "Start") is IEnumerator routine) StartCoroutine(e.mb, routine);
                }
            foreach (Entry e in behaviours.ToArray()) if (e.started && Runs(e.mb)) Call(e.mb, "Update");
            StepCoroutines();
            GUI.labels.Clear();
            foreach (Entry e in behaviours.ToArray()) if (e.started && Runs(e.mb)) Call(e.mb, "OnGUI");
        }

        // The application goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            foreach (Entry e in behaviours.ToArray()) if (!e.mb.destroyed) Call(e.mb, "OnApplicationPause", paused);
        }

        // Forget every object, behaviour, coroutine and input state (e.g. between tests).
        public static void Reset()
        {
            coroutines.Clear();
            behaviours.Clear();
            GameObject.ClearAll();
            Input.Reset();
            GUI.labels.Clear();
            Application.quitRequested = false;
            frameCount = 0;
            exceptionCount = 0;
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;

        static object Call(MonoBehaviour mb, string method, params object[] args)
        {
            Type[] sig = Array.ConvertAll(args, a => a.GetType());
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, Any | BindingFlags.DeclaredOnly, null, sig, null);
                if (m == null) continue;
                try { return m.Invoke(mb, args); }
                catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex, mb.GetType().Name + "." + method); }
                return null;
            }
            return null;
        }

        static void Report(Exception ex, string where)
        {
            exceptionCount++;
            Console.Error.WriteLine("[UnityEngine] exception in " + where + ": " + ex);
            exceptionLogged?.Invoke(ex, where);
            if (throwExceptions) throw new Exception("exception in " + where, ex);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb };
            if (routine == null) { co.finished = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, mb)) co.finished = true;
            coroutines.RemoveAll(co => co.finished);
        }

        // Resume every coroutine that yielded in an earlier frame and whose wait is over:
        // null or a number = next frame, WWW = when done, Coroutine = when finished.
        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || co.lastStepFrame >= frameCount) continue;
                object w = co.waitingFor;
                if (w is WWW www && !www.isDone) continue;
                if (w is Coroutine other && !other.finished) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.finished);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Advance(Coroutine co)
        {
            co.lastStepFrame = frameCount;
            co.waitingFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { co.finished = true; Report(ex, (co.owner?.GetType().Name ?? "?") + " coroutine"); return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                return;
            }
            co.finished = true;
        }
    }
}
