// A stand-in for the Unity engine: vectors, sound, animation, sprites, colliders, UI and pointer
// events. Sound is only timed on the DSP clock; sprites are named blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public static class AudioSettings
    {
        // Runs on unscaled time: the host adds each frame's length.
        public static double dspTime { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool on;
        // The DSP time at which the clip starts, and at which it was paused (-1: not paused).
        double start;
        double pausedAt = -1;

        // True from Play or PlayScheduled until the clip has played, Stop or Pause.
        public bool isPlaying { get { return on && pausedAt < 0 && clip != null && (loop || AudioSettings.dspTime < start + clip.length); } }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        public void PlayScheduled(double time)
        {
            on = true;
            start = time;
            pausedAt = -1;
        }

        public void SetScheduledStartTime(double time)
        {
            if (AudioSettings.dspTime < start) start = time;
        }

        public void Stop() { on = false; }

        public void Pause()
        {
            if (isPlaying) pausedAt = AudioSettings.dspTime;
        }

        // Goes on with the time that was left when paused.
        public void UnPause()
        {
            if (pausedAt >= 0) start += AudioSettings.dspTime - pausedAt;
            pausedAt = -1;
        }

        public override string Shows()
        {
            if (pausedAt >= 0) return clip.name + " paused";
            if (!isPlaying) return null;
            return AudioSettings.dspTime < start ? string.Format("{0} scheduled at {1:0.00}", clip.name, start) : clip.name + " playing";
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Any parameter name is stored and read here, with false or 0 for one never set; Unity
        /// only knows the parameters of the Animator's controller and logs a warning for another
        /// name.
        /// </summary>
        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public bool GetBool(string name) { return values.TryGetValue(name, out object v) && (bool)v; }
        public int GetInteger(string name) { return values.TryGetValue(name, out object v) ? (int)v : 0; }

        public override string Shows()
        {
            return values.Count == 0 ? null : string.Join(" ", values.Select(v => v.Key + "=" + v.Value));
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        public override string Shows() { return enabled && sprite != null ? sprite.name : null; }
    }

    // Its box is the RectTransform's.
    public class Collider2D : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;

        public override string Shows() { return enabled && sprite != null ? sprite.name : null; }
    }

    public class Text : Behaviour
    {
        public string text;

        public override string Shows() { return text == null ? null : "\"" + text.Replace("\n", " ") + "\""; }
    }

    public class Button : Behaviour
    {
        /// <summary>
        /// A plain delegate here, called as onClick(); Unity's Button.onClick is a UnityEvent,
        /// given listeners with AddListener and run with Invoke.
        /// </summary>
        public Action onClick;

        public override string Shows() { return "[button]"; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Made here without arguments; Unity's PointerEventData constructor takes the EventSystem.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
