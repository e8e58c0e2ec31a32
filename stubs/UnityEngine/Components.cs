// Stand-in for the Unity engine: Transform, Camera, 2D colliders and Physics2D, renderers, audio, sprites.
using System;
using System.Collections.Generic;

namespace UnityEngine;

// Position, turn about z (degrees) and scale, relative to the parent.
public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal float angle;

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Transform parent => parentT;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Vector3 position
    {
        get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
        set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
    }

    internal float WorldAngle => angle + (parentT == null ? 0 : parentT.WorldAngle);
    internal Vector3 LossyScale => parentT == null ? localScale : Vector3.Scale(parentT.LossyScale, localScale);
    internal Transform Root => parentT == null ? this : parentT.Root;

    // A child by name (or a path "a/b"), active or not.
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
        {
            t = t?.children.Find(c => c.name == part);
        }
        return t;
    }

    // The stand-in is flat: only the turn about z counts.
    public void Rotate(float xAngle, float yAngle, float zAngle) => angle = (angle + zAngle) % 360f;

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        Vector3 pos = position, scale = LossyScale;
        float a = WorldAngle;
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            Vector3 ps = p == null ? Vector3.one : p.LossyScale;
            position = pos;
            angle = a - (p == null ? 0 : p.WorldAngle);
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }
        Runtime.Sync(gameObject);
    }

    // From this transform's space to the world, and back.
    internal Vector3 TransformPoint(Vector3 p)
    {
        Vector3 q = Vector3.Turn(Vector3.Scale(p, localScale), angle) + localPosition;
        return parentT == null ? q : parentT.TransformPoint(q);
    }

    internal Vector3 InverseTransformPoint(Vector3 p)
    {
        p = Vector3.Turn((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition, -angle);
        return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
    }
}

public class RectTransform : Transform
{
}

// Orthographic, looking along +z from its position, aspect Screen.width / Screen.height. Screen points are pixels
// from the bottom left; a point's z is its distance from the camera.
public class Camera : Behaviour
{
    public float orthographicSize { get; set; } = 5f;

    // The enabled Camera on the first active object tagged "MainCamera".
    public static Camera main
    {
        get
        {
            GameObject go = Runtime.all.Find(g => g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled);
            return go?.GetComponent<Camera>();
        }
    }

    float HalfWidth => orthographicSize * Screen.width / Screen.height;

    public Vector3 ViewportToWorldPoint(Vector3 v)
    {
        Vector3 c = transform.position;
        return new Vector3(c.x + (v.x - 0.5f) * 2 * HalfWidth, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));

    public Vector3 WorldToScreenPoint(Vector3 w)
    {
        Vector3 c = transform.position;
        return new Vector3(((w.x - c.x) / (2 * HalfWidth) + 0.5f) * Screen.width, ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
    }
}

public class Collider2D : Behaviour
{
    internal virtual bool Contains(Vector3 local) => false;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size { get; set; } = new Vector2(1, 1);

    internal override bool Contains(Vector3 local) => Math.Abs(local.x) <= size.x / 2 && Math.Abs(local.y) <= size.y / 2;
}

public class CircleCollider2D : Collider2D
{
    public float radius { get; set; } = 0.5f;

    internal override bool Contains(Vector3 local) => local.x * local.x + local.y * local.y <= radius * radius;
}

public struct RaycastHit2D
{
    internal RaycastHit2D(Collider2D hit) => collider = hit;

    public Collider2D collider { get; }
    public Transform transform => collider != null ? collider.transform : null;
}

public static class Physics2D
{
    // The scripts cast with a zero direction, so this is a point test against the enabled colliders on active
    // objects, in their objects' space (parents' turns and scales count). Of several: the lowest z, then the newest.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
    {
        Collider2D best = null;
        float bestZ = float.PositiveInfinity;
        foreach (GameObject go in Runtime.all.FindAll(g => g.activeInHierarchy))
        {
            foreach (Component c in go.components)
            {
                if (c is Collider2D col && col.enabled && col.Contains(go.transform.InverseTransformPoint(origin)) && go.transform.position.z <= bestZ)
                {
                    best = col;
                    bestZ = go.transform.position.z;
                }
            }
        }
        return new RaycastHit2D(best);
    }
}

public class SpriteRenderer : Behaviour
{
    public Sprite sprite { get; set; }
    public Vector2 size { get; set; } = new Vector2(1, 1);
}

// Plays nothing.
public class AudioSource : Behaviour
{
    public void PlayOneShot(AudioClip clip)
    {
    }
}

public class AudioListener : Behaviour
{
    public static float volume { get; set; } = 1f;
}

// Art and sound are placeholders with a name.
public class Sprite : Object
{
    public Sprite(string name) => this.name = name;
}

public class AudioClip : Object
{
    public AudioClip(string name) => this.name = name;
}
