// Stand-in for the Unity engine: behaviours, colliders and rays, animation, particles, sound and renderers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    // Calls the method, private ones too, once the delay has passed.
    public void Invoke(string methodName, float time) {
        Engine.Invoke(this, methodName, time);
    }
}

public class Collider : Component {
    public bool enabled = true;
}

// An upright cylinder around the object's position.
public class CharacterController : Collider {
    public float radius = 0.5f;
    public float height = 2;

    public void Move(Vector3 motion) {
        transform.position = transform.position + motion;
    }

    public void SimpleMove(Vector3 speed) {
        Move(new Vector3(speed.x, 0, speed.z) * Time.deltaTime);
    }
}

public struct RaycastHit {
    public float distance;
    public Collider collider;
}

public static class Physics {
    /// <summary>
    /// Finds the nearest enabled collider that the ray meets; a collider that holds the origin is not met.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
        hitInfo = new RaycastHit { distance = float.MaxValue };
        var d = direction.normalized;
        foreach (var collider in Engine.Live().SelectMany(o => o.components.OfType<CharacterController>())) {
            // Where the ray meets the cylinder's side: from + t * d at the radius, seen from above.
            var from = origin - collider.transform.position;
            float a = d.x * d.x + d.z * d.z, b = from.x * d.x + from.z * d.z;
            float c = from.x * from.x + from.z * from.z - collider.radius * collider.radius;
            bool inside = c <= 0 && Math.Abs(from.y) <= collider.height / 2;
            if (!collider.enabled || inside || a == 0 || b * b - a * c < 0) continue;
            float t = (-b - (float)Math.Sqrt(b * b - a * c)) / a;
            if (t >= 0 && t < hitInfo.distance && Math.Abs(from.y + t * d.y) <= collider.height / 2) {
                hitInfo = new RaycastHit { distance = t, collider = collider };
            }
        }
        return hitInfo.collider != null;
    }
}

public enum WrapMode { Once, Loop }

public class AnimationState {
    public WrapMode wrapMode;
    public float speed = 1;
}

public class Animation : Behaviour {
    Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
    string playing;

    public AnimationState this[string name] { get { return states.GetValueOrDefault(name); } }

    public void AddClip(string name) {
        states[name] = new AnimationState();
    }

    public void Play(string name) {
        if (states.ContainsKey(name)) playing = name;
    }

    public void Stop() {
        playing = null;
    }

    public bool IsPlaying(string name) {
        return playing == name;
    }

    internal override Component Clone() {
        var copy = (Animation)base.Clone();
        copy.states = states.ToDictionary(s => s.Key, s => new AnimationState { wrapMode = s.Value.wrapMode, speed = s.Value.speed });
        return copy;
    }
}

public class ParticleSystem : Component {
    public bool loop = true;
    public bool isPlaying { get; private set; }

    public void Play() {
        isPlaying = true;
    }

    public void Stop() {
        isPlaying = false;
    }

    // No particles are drawn, so there are none to clear.
    public void Clear() {
    }
}

// The speaker records the name of the object whose sound played.
public class AudioSource : Behaviour {
    public void Play() {
        Engine.Sounds.Add(gameObject.name);
    }
}

public class Renderer : Component {
    public bool enabled = true;
}

public class MeshRenderer : Renderer { }

public class SkinnedMeshRenderer : Renderer { }

public class Camera : Behaviour { }

// A blank placeholder.
public class Font : Object { }
