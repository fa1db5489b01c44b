// Stand-in for Unity's built-in components the game calls: renderers, Animator, AudioSource, Camera, colliders.
// State only, no drawing or sound; an Animator's state lasts the length of its clip.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public Material material { get; set; } = new Material();
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        /// <summary>The state last played, for the host's screen.</summary>
        public string state { get; private set; } = "";

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            runtimeAnimatorController?.Ensure(stateName);
        }
        public void Stop() => state = "";
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        /// <summary>
        /// The delay is ignored and the source counts as playing at once, whereas Unity starts the
        /// clip only after the given number of seconds.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>An orthographic camera: world and screen points convert through its size and position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }
}

namespace UnityEngine
{
    public class TrailRenderer : Renderer { }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        /// <summary>
        /// Only x and y are tested, so a point at any depth falls inside; Unity's Bounds.Contains
        /// checks the z extent as well.
        /// </summary>
        public bool Contains(Vector3 p) =>
            Mathf.Abs(p.x - center.x) <= size.x / 2 && Mathf.Abs(p.y - center.y) <= size.y / 2;
    }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
    }

    /// <summary>A box around its object's position, scaled with it; picking by point ignores depth.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Bounds bounds => new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale));
    }
}
