// Stand-in for the Unity engine: Object (fake null, Instantiate, Destroy), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine;

public class Object
{
    string objectName = "";
    internal bool dying, destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, Quaternion.identity);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position, rotation);

    // At the end of the frame: a GameObject with all its children, or one component.
    public static void Destroy(Object obj)
    {
        if (!IsNull(obj) && !Runtime.doomed.Contains(obj))
        {
            Runtime.doomed.Add(obj);
        }
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target is Component c ? c.gameObject : target as GameObject;
        if (go != null && go.transform.parent != null)
        {
            Console.Error.WriteLine("DontDestroyOnLoad only works for root GameObjects: " + go.name);
        }
        else if (go != null)
        {
            go.keep = true;
        }
    }

    // On active objects, in creation order; disabled components too.
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        List<T> found = new List<T>();
        foreach (GameObject go in Runtime.all.ToArray())
        {
            if (go.activeInHierarchy)
            {
                found.AddRange(go.components.FindAll(c => c is T).ConvertAll(c => (T)(Object)c));
            }
        }
        return found.ToArray();
    }

    // A deep copy of the tree: new components with their serialized fields copied, references into the tree
    // pointing at the copy; woken at once.
    static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object
    {
        GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
        if (source == null)
        {
            throw new ArgumentException("Instantiate: the stand-in copies only GameObjects and components");
        }
        Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject copy = CopyTree(source, map);
        foreach (KeyValuePair<Object, Object> pair in map)
        {
            if (pair.Key is Component c && !(c is Transform))
            {
                CopyFields(c, (Component)pair.Value, map);
            }
        }
        copy.transform.localPosition = position ?? source.transform.position;
        copy.transform.angle = position.HasValue ? rotation.z : source.transform.WorldAngle;
        copy.name = source.name + "(Clone)";
        Runtime.Sync(copy);
        return (T)map[original];
    }

    static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
    {
        GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.activeSelf };
        Transform s = source.transform;
        Transform t = s is RectTransform ? copy.UseTransform(new RectTransform()) : copy.transform;
        t.localPosition = s.localPosition;
        t.angle = s.angle;
        t.localScale = s.localScale;
        map[source] = copy;
        map[s] = t;
        foreach (Component c in source.components)
        {
            if (!(c is Transform))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
        }
        foreach (Transform child in s.children)
        {
            Transform ct = CopyTree(child.gameObject, map).transform;
            ct.parentT = t;
            t.children.Add(ct);
        }
        return copy;
    }

    // Public and [SerializeField] instance fields (of the engine's own components: all), base classes up to MonoBehaviour.
    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
    {
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(flags))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly;
                if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }
        if (from is Behaviour b)
        {
            ((Behaviour)to).on = b.on;
        }
    }

    static object CopyValue(object value, Dictionary<Object, Object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            case Array a:
                Array array = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    array.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return array;
            case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in l)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            // Unity does not serialize delegate fields, so its copy keeps whatever the field
            // initializer gives; here every listener is carried over.
            case Delegate d:
                // A listener that is a method of a copied component calls the copy's method.
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    bool moved = part.Target is Object target && map.ContainsKey(target);
                    result = Delegate.Combine(result, moved ? Delegate.CreateDelegate(part.GetType(), map[(Object)part.Target], part.Method) : part);
                }
                return result;
            case Button.ButtonClickedEvent e:
                return new Button.ButtonClickedEvent { listeners = (List<Action>)CopyValue(e.listeners, map) };
            default:
                // Other reference values, such as plain class instances, end up shared between
                // original and copy here; Unity deep-copies fields of [Serializable] classes.
                return value;
        }
    }
}

public sealed class GameObject : Object
{
    static long created;
    internal readonly long id = ++created;
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true, isAsset, keep;
    Transform t;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        this.name = name;
        t = (Transform)Attach(new Transform());
        Runtime.all.Add(this);
    }

    public Transform transform => t;
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (t.parent == null ? !isAsset : t.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active != value)
        {
            active = value;
            Runtime.Sync(this);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // A script added here wakes at the next wake point (the end of a scene builder, or the next frame).
    // AddComponent<RectTransform>() puts one in place of the plain Transform.
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return type.IsInstanceOfType(t) ? t : UseTransform((Transform)Activator.CreateInstance(type, true));
        }
        Component c = Attach((Component)Activator.CreateInstance(type, true));
        if (c is MonoBehaviour mb)
        {
            // Unity runs Awake and OnEnable inside AddComponent itself on an active object; here
            // they wait, so code right after AddComponent sees a script not yet woken.
            mb.pending = true;
            Runtime.pending.Add(mb);
        }
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in components)
        {
            if (c is T found)
            {
                return found;
            }
        }
        return default;
    }

    // Self first, then the descendants depth first, active or not.
    public T GetComponentInChildren<T>()
    {
        T found = GetComponent<T>();
        // Unity's parameterless GetComponentInChildren skips inactive objects; this one searches
        // them too.
        for (int i = 0; found == null && i < t.children.Count; i++)
        {
            found = t.children[i].gameObject.GetComponentInChildren<T>();
        }
        return found;
    }

    // The first active object of that name.
    public static GameObject Find(string name) => Runtime.all.Find(go => go.name == name && go.activeInHierarchy);

    internal Component Attach(Component c)
    {
        c.go = this;
        components.Add(c);
        return c;
    }

    internal Transform UseTransform(Transform n)
    {
        Transform old = t;
        n.go = this;
        n.localPosition = old.localPosition;
        n.angle = old.angle;
        n.localScale = old.localScale;
        n.parentT = old.parentT;
        if (old.parentT != null)
        {
            old.parentT.children[old.parentT.children.IndexOf(old)] = n;
        }
        old.children.ForEach(child => child.parentT = n);
        n.children.AddRange(old.children);
        components[components.IndexOf(old)] = n;
        old.destroyed = true;
        return t = n;
    }
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    internal bool on = true;

    public bool enabled
    {
        get => on;
        set
        {
            if (on != value)
            {
                on = value;
                if (this is MonoBehaviour mb)
                {
                    Runtime.SyncOne(mb);
                }
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    // pending: added, not yet woken; isOn: OnEnable sent and no OnDisable since.
    internal bool pending, awoken, isOn, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
    public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutine(this, routine);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.InvokeRepeating(this, methodName, time, repeatRate);
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HeaderAttribute : Attribute
{
    /// <summary>
    /// The header text is dropped here; Unity keeps it in a public header field.
    /// </summary>
    public HeaderAttribute(string header)
    {
    }
}
