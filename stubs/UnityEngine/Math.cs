// A plain stand-in for the Unity engine, written for this game's scripts: vectors, rotations, colours and random numbers.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-6f ? this * (1 / m) : zero; } }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d * (maxDistanceDelta / m);
    }

    // Turns the direction and blends the length.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Math.Clamp(t, 0, 1);
        // The direction is a normalized straight blend of the two unit vectors, so the angle does
        // not move evenly with t as it does in Unity, and opposite vectors at t = 0.5 give zero
        // where Unity gives a perpendicular.
        Vector3 direction = (a.normalized * (1 - t) + b.normalized * t).normalized;
        return direction * (a.magnitude + (b.magnitude - a.magnitude) * t);
    }
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    internal Quaternion normalized
    {
        get
        {
            float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return m > 1e-6f ? new Quaternion(x / m, y / m, z / m, w / m) : identity;
        }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        double half = angle * Math.PI / 360;
        axis = axis * (float)Math.Sin(half);
        return new Quaternion(axis.x, axis.y, axis.z, (float)Math.Cos(half));
    }

    // Unity's order: z first, then x, then y.
    public static Quaternion Euler(Vector3 euler) => AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);

    // Each angle in [0, 360).
    public Vector3 eulerAngles
    {
        get
        {
            double ex = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
            double ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
            double ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
        }
    }

    static float Degrees(double radians)
    {
        float d = (float)(radians * 180 / Math.PI);
        d = d < 0 ? d + 360 : d;
        return d >= 360 ? 0 : d;
    }

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        Vector3 from = fromDirection.normalized, to = toDirection.normalized;
        Vector3 axis = Vector3.Cross(from, to);
        float w = 1 + Vector3.Dot(from, to);
        if (w < 1e-6f && to.magnitude > 0) axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up);
        return new Quaternion(axis.x, axis.y, axis.z, w).normalized;
    }
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color red => new Color(1, 0, 0, 1);
}

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public static class Random
{
    static System.Random generator = new System.Random();

    /// <summary>
    /// A seed reproduces the System.Random sequence, not the numbers Unity gives for the same seed.
    /// </summary>
    public static void InitState(int seed) { generator = new System.Random(seed); }

    public static int Range(int min, int max) => generator.Next(min, max);
    /// <summary>
    /// Never returns max, since NextDouble stays below 1, while Unity's float Range can return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);

    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 v;
            do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1);
            return v;
        }
    }

    public static Vector3 onUnitSphere => insideUnitSphere.normalized;
}
