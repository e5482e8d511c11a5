// A plain stand-in for the Unity engine, written for this game's scripts: objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    public string name;
    internal bool destroyed;

    static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static implicit operator bool(Object o) => Alive(o);
    public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => base.GetHashCode();

    internal virtual void Kill() { destroyed = true; }

    public static void Destroy(Object obj) { Destroy(obj, 0); }
    public static void Destroy(Object obj, float t) { Application.destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t)); }

    public static T[] FindObjectsOfType<T>() where T : Object => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    // A new copy of the prefab in the scene; references to the prefab's own parts point at the copy's parts.
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        // Only a GameObject can be copied here, because the original is cast to one and a
        // component throws; Unity's Instantiate also accepts a component and returns the copy's
        // matching component.
        var copy = ((GameObject)original).Clone(null, map);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach (var c in map.Values.OfType<MonoBehaviour>())
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object part)) f.SetValue(c, part);
        return copy;
    }
}

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public int layer;
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        transform = AddComponent<Transform>();
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) { activeSelf = value; }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

    internal override void Kill()
    {
        if (destroyed) return;
        destroyed = true;
        all.Remove(this);
        foreach (var c in components) c.Kill();
        foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
        transform.SetParent(null);
    }

    // Resources are kept out of the scene: they don't run and aren't found.
    internal void MakeAsset()
    {
        all.Remove(this);
        foreach (var child in transform.children) child.gameObject.MakeAsset();
    }

    internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(name) { layer = layer, tag = tag, activeSelf = activeSelf };
        map[this] = copy;
        map[transform] = copy.transform;
        copy.transform.SetParent(parent);
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        copy.transform.localScale = transform.localScale;
        foreach (var c in components.Where(c => !(c is Transform)))
        {
            var k = c.Copy();
            k.gameObject = copy;
            copy.components.Add(k);
            map[c] = k;
        }
        foreach (var child in transform.children) child.gameObject.Clone(copy.transform, map);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    internal Component Copy() => (Component)MemberwiseClone();
}

public class Behaviour : Component
{
    public bool enabled = true;
    internal bool started;

    internal bool running => enabled && !destroyed && gameObject.activeInHierarchy;

    // Messages are found on the class or any base class, private ones too.
    internal void Send(string message)
    {
        for (var t = GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
            if (m != null)
            {
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

    public void InvokeRepeating(string methodName, float time, float repeatRate) { Repeat(methodName, Time.now + time, repeatRate); }

    void Repeat(string methodName, double at, float repeatRate)
    {
        Application.Schedule(this, at, () =>
        {
            Send(methodName);
            if (repeatRate > 0) Repeat(methodName, at + repeatRate, repeatRate);
        });
    }

    public void StartCoroutine(IEnumerator routine)
    {
        if (!routine.MoveNext()) return;
        var wait = routine.Current as WaitForSeconds;
        Application.Schedule(this, Time.now + (wait != null ? wait.seconds : 0), () => StartCoroutine(routine));
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class HideInInspector : Attribute { }

public class Transform : Component
{
    internal Transform parent;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    /// <summary>
    /// World position here combines only parent positions and rotations. Unity also applies each
    /// parent's scale, but in this stub localScale never changes a child's world position.
    /// </summary>
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value.normalized : Quaternion.Inverse(parent.rotation) * value.normalized;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;

    public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
    /// <summary>
    /// Turns forward onto the target by the shortest arc and leaves the roll around that line free.
    /// Unity's LookAt also keeps the object's up axis as close to world up as it can.
    /// </summary>
    public void LookAt(Transform target) { rotation = Quaternion.FromToRotation(Vector3.forward, target.position - position); }

    // Keeps the world position and rotation.
    public void SetParent(Transform newParent)
    {
        Vector3 p = position;
        Quaternion r = rotation;
        if (parent != null) parent.children.Remove(this);
        parent = newParent;
        if (parent != null) parent.children.Add(this);
        position = p;
        rotation = r;
    }
}
