// Stand-in for Unity's UnityEngine (not Unity's code): MonoBehaviour, coroutines, attributes and the host-side Engine
// that runs the life cycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live; // live: OnEnable ran and OnDisable has not

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null || m.GetParameters().Length != 0 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in Engine.coroutines) if (co.owner == this && co.routine == routine) Engine.Stop(co);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) Engine.Stop(routine); }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.coroutines) if (co.owner == this && co.methodName == methodName) Engine.Stop(co);
        }
        public void StopAllCoroutines() { Engine.StopAll(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, Fixed, EndOfFrame, Other }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal int frame, fixedStep;
        internal double until;
        internal Coroutine() { }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    // host-side: the game loop. Scene objects, prefabs (assets), coroutines, destroy queue and level loads.
    public static class Engine
    {
        public static float frameTime = 1f / 60f; // host-side: unscaled seconds per Frame()
        public static readonly List<string> errors = new List<string>(); // host-side: exceptions thrown by scripts

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Renderer> renderers = new List<Renderer>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static double fixedAccumulator;
        static int fixedSteps;

        // host-side: builds a scene; Awake/OnEnable wait until build returns, then run in creation order
        public static void BuildScene(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c.gameObject.InScene && c.gameObject.activeInHierarchy) Wake(c);
        }

        // host-side: marks a root as an asset (prefab): no life cycle, not found, not unloaded; Instantiate makes scene copies
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            go.transform.SetParent(null, true);
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) { StopAll(mb); mb.live = false; }
            return go;
        }

        // host-side: one frame
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.realtime += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                FixedStep();
            }
            CallAll("Update");
            int frame = Time.frameCount;
            Resume(co => co.frame < frame && (co.wait == Coroutine.Wait.NextFrame ||
                                               (co.wait == Coroutine.Wait.Seconds && Time.now >= co.until - 1e-5)));
            CallAll("LateUpdate");
            UpdateVisibility();
            Resume(co => co.wait == Coroutine.Wait.EndOfFrame);
            RunDestroyQueue();
            if (Application.pendingLoad) LoadPendingLevel();
            Input.EndFrame();
            Purge();
        }

        // host-side: runs frames until that much unscaled time has passed (at least one frame)
        public static void Step(float seconds)
        {
            double end = Time.realtime + seconds - 1e-5;
            do Frame(); while (Time.realtime < end);
        }

        // host-side: destroys and forgets everything and resets the engine's static state
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            foreach (Coroutine co in coroutines) co.done = true;
            objects.Clear(); components.Clear(); behaviours.Clear(); cameras.Clear(); renderers.Clear();
            bodies.Clear(); colliders.Clear(); coroutines.Clear(); destroyQueue.Clear();
            deferDepth = 0; fixedAccumulator = 0; fixedSteps = 0;
            frameTime = 1f / 60f;
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Screen.width = 720; Screen.height = 1280;
            Resources.registry.Clear();
            Application.Reset();
            Debug.logs.Clear();
            EventSystems.EventSystem.pointerOverUI = false;
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Random.InitState(0);
            errors.Clear();
            global::SdkReset.Reset();
        }

        // ---- registration and life cycle ----
        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Camera cam) cameras.Add(cam);
            else if (c is Renderer r) renderers.Add(r);
            else if (c is Rigidbody2D rb) bodies.Add(rb);
            else if (c is Collider2D col) colliders.Add(col);
        }

        internal static void Wake(Component c)
        {
            if (deferDepth > 0 || !(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabledField && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.live = true; Send(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject go)
        {
            if (deferDepth == 0 && go.InScene) ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        // go (and its descendants that were active) stopped being active in hierarchy
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopAll(mb);
                if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy || !mb.gameObject.InScene) return;
            if (mb.enabledField && !mb.live) { mb.live = true; Send(mb, "OnEnable"); }
            else if (!mb.enabledField && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.live || mb.destroyed) continue;
                    mb.started = true;
                    any = true;
                    Send(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.live && !mb.destroyed) Send(mb, message);
        }

        static void FixedStep()
        {
            fixedSteps++;
            float delta = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            CallAll("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);
            int step = fixedSteps;
            Resume(co => co.wait == Coroutine.Wait.Fixed && co.fixedStep < step);
            Time.deltaTime = delta;
        }

        static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in renderers.ToArray())
            {
                if (r.destroyed) continue;
                if (cam == null || !r.enabled || !r.gameObject.activeInHierarchy || !r.gameObject.InScene) { r.visibilityKnown = false; continue; }
                bool visible = r.VisibleFrom(cam);
                bool changed = r.visibilityKnown && visible != r.lastVisible;
                r.visibilityKnown = true;
                r.lastVisible = visible;
                if (changed) r.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        static void Purge()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            renderers.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }

        // Calls a message on a behaviour (caught like Unity does); an IEnumerator result is started as a coroutine
        internal static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
            }
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb, name); return true; }
            catch (ArgumentException e) { Report(e, mb, name); return true; }
            if (result is IEnumerator routine && !mb.destroyed) mb.StartCoroutine(routine);
            return true;
        }

        static void Report(Exception e, MonoBehaviour mb, string where)
        {
            string message = e.GetType().Name + ": " + e.Message + " (in " + mb.GetType().Name + "." + where + " on '" + mb.name + "')";
            errors.Add(message);
            Debug.LogError(message + "\n" + e.StackTrace);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e, co.owner, "coroutine " + top.GetType().Name); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (Coroutine w in co.waiters.ToArray())
                        if (!w.done && w.wait == Coroutine.Wait.Other) { w.wait = Coroutine.Wait.None; Step(w); }
                    return;
                }
                object y = top.Current;
                co.frame = Time.frameCount;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    other.waiters.Add(co);
                    co.wait = Coroutine.Wait.Other;
                }
                else if (y is WaitForSeconds ws) { co.wait = Coroutine.Wait.Seconds; co.until = Time.now + ws.seconds; }
                else if (y is WaitForFixedUpdate) { co.wait = Coroutine.Wait.Fixed; co.fixedStep = fixedSteps; }
                else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
                else co.wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static void Resume(Predicate<Coroutine> due)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && due(co)) { co.wait = Coroutine.Wait.None; Step(co); }
        }

        internal static void Stop(Coroutine co) { co.done = true; }
        internal static void StopAll(MonoBehaviour mb) { foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.done = true; }

        // ---- destruction and level loads ----
        internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + t)); }

        static void RunDestroyQueue()
        {
            for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            {
                var due = destroyQueue.FindAll(e => e.Value <= Time.now + 1e-5);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(e => e.Value <= Time.now + 1e-5);
                foreach (var e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                    StopAll(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live) { mb.live = false; StopAll(mb); Send(mb, "OnDisable"); }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) StopAll(mb); }
            }
            Transform t = go.transform;
            if (t.parentT != null) { t.parentT.children.Remove(t); t.parentT = null; }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        static void LoadPendingLevel()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.isPrefab && !go.dontDestroyOnLoad) DestroyGameObject(go);
            Application.FinishLoad();
            Time.levelLoad = Time.now;
        }
    }
}
