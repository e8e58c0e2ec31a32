// Stand-in for the Unity engine: the player loop (messages, coroutines, InvokeRepeating, Destroy, scene loads) and the host's hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// The host's hooks: in a real build the engine keeps these to itself. Call them on the thread that runs Frame.
public static class Host
{
    // The host's hook: registers a scene builder under the next build index (0, 1, ...).
    public static void AddScene(string name, Action build) => Runtime.scenes.Add((name, build));

    // The host's hook: makes the tree an asset and registers it for Resources.Load(path).
    public static void AddPrefab(string path, GameObject prefab)
    {
        MakeAsset(prefab);
        Runtime.prefabs[path] = prefab;
    }

    // The host's hook: takes a tree out of the scene (a prefab): no messages, not found, kept across loads.
    public static void MakeAsset(GameObject root)
    {
        if (root.transform.parent != null)
        {
            root.transform.SetParent(null, false);
        }
        root.isAsset = true;
        Runtime.Sync(root);
        Runtime.all.RemoveAll(go => go.transform.Root == root.transform);
    }

    // The host's hook: reads PlayerPrefs from that file (null: kept in memory) and loads scene 0 at once.
    public static void Start(string prefsFile)
    {
        PlayerPrefs.Load(prefsFile);
        Runtime.LoadNow(0);
    }

    // The host's hook: runs one frame of deltaTime seconds.
    public static void Frame(float deltaTime) => Runtime.Frame(deltaTime);

    // The host's hook: mouse button 0 goes down at that screen point for the next frame only.
    public static void Touch(Vector3 screenPosition)
    {
        Runtime.touched = true;
        Runtime.touchAt = screenPosition;
    }

    // The host's hook: the live root objects, DontDestroyOnLoad ones too, in creation order.
    public static IEnumerable<GameObject> Roots => Runtime.all.FindAll(go => go.transform.parent == null);

    // The host's hook: destroys every live object at once and forgets scenes, prefabs and pending loads.
    public static void Reset() => Runtime.Reset();
}

internal static class Runtime
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
    internal static readonly List<Object> doomed = new List<Object>();
    internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
    internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<Repeat> repeats = new List<Repeat>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static int sceneToLoad = -1;
    internal static int frame;
    internal static double now;
    internal static bool touched;
    internal static Vector3 touchAt;

    sealed class Repeat
    {
        internal MonoBehaviour owner;
        internal MethodInfo method;
        internal double next;
        internal float rate;
        internal bool done;
    }

    internal static void Frame(float deltaTime)
    {
        frame++;
        now += deltaTime;
        Time.deltaTime = deltaTime;
        Input.down = touched;
        Input.mousePosition = touched ? touchAt : Input.mousePosition;
        touched = false;
        Wake();
        // Start before the first Update, also for scripts that another's Start enabled or made.
        for (int pass = 0; pass < 10 && Behaviours().Exists(mb => mb.isOn && !mb.started); pass++)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.isOn && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }
        foreach (MonoBehaviour mb in Behaviours())
        {
            if (mb.isOn && mb.started)
            {
                Send(mb, "Update");
            }
        }
        foreach (Coroutine c in coroutines.ToArray())
        {
            if (!c.done && c.Ready())
            {
                c.Step();
            }
        }
        coroutines.RemoveAll(c => c.done);
        foreach (Repeat r in repeats.ToArray())
        {
            if (!r.done && now >= r.next)
            {
                r.next += r.rate;
                r.done = r.rate <= 0;
                Call(r.owner, r.method);
            }
        }
        repeats.RemoveAll(r => r.done);
        Flush();
        if (sceneToLoad >= 0)
        {
            int index = sceneToLoad;
            sceneToLoad = -1;
            LoadNow(index);
        }
        Input.down = false;
    }

    static List<MonoBehaviour> Behaviours() => all.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

    // Scripts added since the last wake point: Awake then OnEnable, object by object in creation order.
    internal static void Wake()
    {
        while (pending.Count > 0)
        {
            MonoBehaviour[] woken = pending.ToArray();
            pending.Clear();
            foreach (IGrouping<GameObject, MonoBehaviour> group in woken.GroupBy(mb => mb.gameObject).OrderBy(g => g.Key.id))
            {
                foreach (MonoBehaviour mb in group)
                {
                    mb.pending = false;
                }
                group.Key.components.OfType<MonoBehaviour>().ToList().ForEach(SyncOne);
            }
        }
    }

    // Brings a tree's scripts in line with its state: Awake once active, OnEnable / OnDisable as (enabled and
    // active) changes; the coroutines and invokes of an inactive or destroyed object end.
    internal static void Sync(GameObject go)
    {
        go.components.OfType<MonoBehaviour>().ToList().ForEach(SyncOne);
        go.transform.children.ToList().ForEach(child => Sync(child.gameObject));
    }

    internal static void SyncOne(MonoBehaviour mb)
    {
        if (mb.pending || mb.destroyed || mb.gameObject.destroyed)
        {
            return;
        }
        if (Live(mb) && !mb.awoken)
        {
            mb.awoken = true;
            Send(mb, "Awake");
        }
        bool on = Live(mb) && mb.awoken && mb.enabled;
        if (on != mb.isOn)
        {
            mb.isOn = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }
        if (!Live(mb))
        {
            coroutines.ForEach(c => c.done |= c.owner == (object)mb);
            repeats.ForEach(r => r.done |= r.owner == (object)mb);
        }
    }

    static bool Live(MonoBehaviour mb) => !mb.dying && !mb.gameObject.dying && mb.gameObject.activeInHierarchy;

    // A method by name without parameters, whatever its visibility, on the script's class or a base class.
    static MethodInfo Method(Type type, string name)
    {
        if (!methods.TryGetValue((type, name), out MethodInfo m))
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            }
            methods[(type, name)] = m;
        }
        return m;
    }

    static void Send(MonoBehaviour mb, string message)
    {
        MethodInfo m = Method(mb.GetType(), message);
        if (m != null)
        {
            Call(mb, m);
        }
    }

    // As in the engine, a script's exception is logged and the frame goes on.
    static void Call(object target, MethodInfo m)
    {
        try
        {
            m.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            Report(e.InnerException);
        }
    }

    internal static void Report(Exception e) => Console.Error.WriteLine(e);

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner || !owner.gameObject.activeInHierarchy)
        {
            Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine(owner, routine);
        coroutines.Add(c);
        c.Step();
        return c;
    }

    // Only the running coroutine started with that very enumerator.
    internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) =>
        coroutines.ForEach(c => c.done |= c.owner == (object)owner && c.routine == routine);

    internal static void InvokeRepeating(MonoBehaviour owner, string name, float time, float rate)
    {
        MethodInfo m = Method(owner.GetType(), name);
        if (m == null)
        {
            Console.Error.WriteLine("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
            return;
        }
        repeats.Add(new Repeat { owner = owner, method = m, next = now + time, rate = rate });
    }

    // The end of the frame: what Destroy asked for.
    static void Flush()
    {
        while (doomed.Count > 0)
        {
            Object[] list = doomed.ToArray();
            doomed.Clear();
            Array.ForEach(list, DestroyNow);
        }
    }

    static void DestroyNow(Object o)
    {
        if (o.destroyed)
        {
            return;
        }
        if (o is GameObject go)
        {
            Mark(go, g => g.dying = true);
            Sync(go);
            Mark(go, g => g.components.ForEach(c => c.destroyed = true));
            Mark(go, g => g.destroyed = true);
            go.transform.parent?.children.Remove(go.transform);
            all.RemoveAll(g => g.destroyed);
        }
        else if (o is Component c && !(c is Transform))
        {
            c.dying = true;
            if (c is MonoBehaviour mb)
            {
                SyncOne(mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }
    }

    static void Mark(GameObject go, Action<GameObject> action)
    {
        action(go);
        go.transform.children.ForEach(child => Mark(child.gameObject, action));
    }

    internal static void RequestLoad(int index)
    {
        if (index < 0 || index >= scenes.Count)
        {
            Console.Error.WriteLine("Scene couldn't be loaded: it was not added (index " + index + ").");
            return;
        }
        sceneToLoad = index;
    }

    // Destroys what is not kept, builds the scene, wakes it, then raises sceneLoaded.
    internal static void LoadNow(int index)
    {
        all.FindAll(go => go.transform.parent == null && !go.keep).ForEach(DestroyNow);
        Flush();
        scenes[index].build();
        Wake();
        SceneManager.Loaded(new Scene(scenes[index].name, index));
    }

    internal static void Reset()
    {
        all.FindAll(go => go.transform.parent == null).ForEach(DestroyNow);
        all.Clear();
        pending.Clear();
        doomed.Clear();
        scenes.Clear();
        prefabs.Clear();
        coroutines.Clear();
        repeats.Clear();
        sceneToLoad = -1;
        frame = 0;
        now = 0;
        Time.deltaTime = 0;
        touched = Input.down = false;
        AudioListener.volume = 1;
        PlayerPrefs.Load(null);
    }
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class AsyncOperation : YieldInstruction
{
    internal volatile bool done;

    public bool isDone => done;
}

// A running coroutine; a yielded IEnumerator runs nested inside it.
public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal bool done;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    object wait;
    int frame;
    double until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
        stack.Push(routine);
    }

    internal bool Ready() => wait switch
    {
        WaitForSeconds => Runtime.now >= until,
        AsyncOperation op => op.isDone,
        Coroutine c => c.done,
        _ => Runtime.frame >= frame
    };

    internal void Step()
    {
        while (!done)
        {
            IEnumerator top = stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Runtime.Report(e);
                done = true;
                return;
            }
            if (!more)
            {
                stack.Pop();
                done = stack.Count == 0;
                continue;
            }
            wait = top.Current;
            if (wait is IEnumerator inner)
            {
                stack.Push(inner);
                continue;
            }
            until = Runtime.now + (wait is WaitForSeconds w ? w.seconds : 0);
            frame = Runtime.frame + 1;
            return;
        }
    }
}

public static class Resources
{
    // A prefab registered with Host.AddPrefab.
    public static T Load<T>(string path) where T : Object => Runtime.prefabs.GetValueOrDefault(path) as T;
}
