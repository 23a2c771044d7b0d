// Stand-in for the Unity engine: vectors, rotations, time, random numbers and Mathf.
using System;

namespace UnityEngine;

public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { return magnitude == 0 ? this : this * (1 / magnitude); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b) {
        return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator *(Vector3 a, float d) {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }
}

/// <summary>
/// Euler angles apply Z, then X, then Y; Euler(0, 90, 0) turns forward into right.
/// </summary>
public struct Quaternion {
    System.Numerics.Quaternion value;

    Quaternion(System.Numerics.Quaternion value) {
        this.value = value;
    }

    public static Quaternion identity { get { return new Quaternion(System.Numerics.Quaternion.Identity); } }

    public static Quaternion Euler(float x, float y, float z) {
        return new Quaternion(Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z));
    }

    static System.Numerics.Quaternion Axis(float x, float y, float z, float degrees) {
        return System.Numerics.Quaternion.CreateFromAxisAngle(new System.Numerics.Vector3(x, y, z), degrees * (float)Math.PI / 180);
    }

    // Each angle in 0..360.
    public Vector3 eulerAngles {
        get {
            Vector3 right = this * Vector3.right, up = this * new Vector3(0, 1, 0);
            return Angles(this * Vector3.forward, Math.Atan2(right.y, up.y));
        }
    }

    static Vector3 Angles(Vector3 forward, double roll) {
        return new Vector3(Degrees(Math.Asin(Math.Clamp(-forward.y, -1, 1))), Degrees(Math.Atan2(forward.x, forward.z)), Degrees(roll));
    }

    static float Degrees(double radians) {
        return (float)((radians * 180 / Math.PI + 360) % 360);
    }

    public static Quaternion LookRotation(Vector3 forward) {
        if (forward.magnitude == 0) return identity;
        var angles = Angles(forward.normalized, 0);
        return Euler(angles.x, angles.y, 0);
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
        return new Quaternion(System.Numerics.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0, 1)));
    }

    public static Quaternion Inverse(Quaternion rotation) {
        return new Quaternion(System.Numerics.Quaternion.Inverse(rotation.value));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(a.value * b.value);
    }

    public static Vector3 operator *(Quaternion rotation, Vector3 point) {
        var rotated = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(point.x, point.y, point.z), rotation.value);
        return new Vector3(rotated.X, rotated.Y, rotated.Z);
    }
}

public static class Time {
    public static float time { get; internal set; }
    // A fixed step a frame.
    public static float deltaTime { get { return 0.02f; } }
}

public static class Random {
    static readonly System.Random random = new System.Random();

    // The top is excluded.
    public static int Range(int min, int max) {
        return random.Next(min, max);
    }

    /// <summary>
    /// NextDouble never returns 1 in this stub, unlike Unity's Random.value, which can return 1.
    /// </summary>
    public static float value { get { return (float)random.NextDouble(); } }
}

public static class Mathf {
    public static float Abs(float f) {
        return Math.Abs(f);
    }
}
