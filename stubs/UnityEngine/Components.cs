// A plain stand-in for the Unity engine, written for this game's scripts: camera, physics, navigation, animation, lights and UI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct RaycastHit
{
    public Transform transform;
    public Vector3 point;
}

public struct Plane
{
    Vector3 normal;
    float distance;

    public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

    public bool Raycast(Ray ray, out float enter)
    {
        float d = Vector3.Dot(ray.direction, normal);
        enter = Math.Abs(d) < 1e-6f ? 0 : -(Vector3.Dot(ray.origin, normal) + distance) / d;
        return enter > 0;
    }
}

public class BoxCollider : Component
{
    public bool enabled = true;
    public Vector3 center, size = Vector3.one;
}

// Boxes only, around their object and not turned with it.
public static class Physics
{
    public static bool Raycast(Ray ray, float maxDistance, LayerMask layerMask) => Cast(ray, out RaycastHit hit, maxDistance, layerMask);
    /// <summary>
    /// This overload tests every layer, while Unity's default mask leaves out the Ignore Raycast
    /// layer.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray, out hitInfo, maxDistance, -1);

    static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
    {
        hit = new RaycastHit();
        float nearest = maxDistance;
        foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & 1 << b.gameObject.layer) != 0))
        {
            Vector3 min = box.transform.position + box.center - box.size * 0.5f, max = min + box.size;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far);
            Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far);
            Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far);
            if (near <= far && near > 0 && near <= nearest)
            {
                nearest = near;
                hit.transform = box.transform;
                hit.point = ray.GetPoint(near);
            }
        }
        return hit.transform != null;
    }

    static void Slab(float origin, float direction, float min, float max, ref float near, ref float far)
    {
        if (Math.Abs(direction) < 1e-9f)
        {
            if (origin < min || origin > max) far = float.NegativeInfinity;
            return;
        }
        float a = (min - origin) / direction, b = (max - origin) / direction;
        near = Math.Max(near, Math.Min(a, b));
        far = Math.Min(far, Math.Max(a, b));
    }
}

// Orthographic only.
public class Camera : Behaviour
{
    public float fieldOfView = 60, orthographicSize = 5;
    public int pixelWidth = 800, pixelHeight = 600;

    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

    float halfWidth => orthographicSize * pixelWidth / pixelHeight;

    public Ray ScreenPointToRay(Vector3 position)
    {
        var offset = new Vector3((position.x * 2 / pixelWidth - 1) * halfWidth, (position.y * 2 / pixelHeight - 1) * orthographicSize, 0);
        return new Ray(transform.position + transform.rotation * offset, transform.forward);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3((local.x / halfWidth + 1) * pixelWidth / 2, (local.y / orthographicSize + 1) * pixelHeight / 2, local.z);
    }
}

// The walkable area is a rectangle on y = 0 that the host sets.
public static class NavMesh
{
    public const int AllAreas = -1;
    public static float xMin, xMax, zMin, zMax;

    public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
    {
        // The source and path are ignored: success only means the target already lies inside the
        // rectangle, and the path stays empty, unlike Unity, which fills it with corners.
        return SamplePosition(targetPosition, out NavMeshHit hit, 0, areaMask);
    }

    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
    {
        hit = new NavMeshHit { position = new Vector3(Math.Clamp(sourcePosition.x, xMin, xMax), 0, Math.Clamp(sourcePosition.z, zMin, zMax)) };
        return Vector3.Distance(hit.position, sourcePosition) <= maxDistance;
    }
}

public class NavMeshPath { }

public struct NavMeshHit
{
    public Vector3 position;
}

public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f;
    Vector3 destination;
    bool moving;

    public bool SetDestination(Vector3 target)
    {
        moving = NavMesh.SamplePosition(target, out NavMeshHit hit, float.MaxValue, -1);
        destination = hit.position;
        return moving;
    }

    public void Stop() { moving = false; }

    void Update()
    {
        // Moves in a straight line at full speed, with none of the acceleration, turning or
        // avoidance that Unity's agent has.
        if (moving) transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
    }
}

public class Animator : Behaviour
{
    public float speed = 1;
    public string state;
    Dictionary<string, int> integers;

    /// <summary>
    /// Only records the name; no animation plays, unlike Unity.
    /// </summary>
    public void Play(string stateName) { state = stateName; }
    public void SetInteger(string name, int value) { (integers ??= new Dictionary<string, int>())[name] = value; }
    public int GetInteger(string name) => integers != null && integers.TryGetValue(name, out int value) ? value : 0;
}

public class Material : Object
{
    public Material(string name) { this.name = name; }
}

public class Renderer : Component
{
    public Material material;
}

public class Light : Component
{
    public float intensity = 1;
}

public class AudioSource : Behaviour
{
    /// <summary>
    /// Plays no sound here.
    /// </summary>
    public void Play() { }
}
