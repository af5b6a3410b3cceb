// Stand-in for the Unity engine's built-in components and physics: Camera, AudioSource (plays
// nothing, keeps its state), AudioListener, Animator, Collider/BoxCollider with trigger messages,
// LayerMask, and Physics.Raycast answering the object the current tap is aimed at.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public bool orthographic;

        /// <summary>
        /// Returns an empty Ray here, whereas Unity builds a ray from the camera through the given
        /// screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Plays no sound. isPlaying turns true whenever a clip is set and stays true until Stop or
        /// Pause, whereas Unity's turns false once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public sealed class AudioListener : Behaviour { }

    [Stubs.MadeOnGet]
    public sealed class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void SetTrigger(string name) { }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Vector3 Extents { get { return Vector3.zero; } }
        internal virtual Vector3 Center { get { return transform.position; } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Extents { get { return size * 0.5f; } }
        internal override Vector3 Center { get { return transform.position + center; } }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "TapBox", "TapBlock" };

        public static int NameToLayer(string name) { return System.Array.IndexOf(s_Names, name); }
    }

    public static class Physics
    {
        static readonly Dictionary<Collider, Vector3> s_LastPositions = new Dictionary<Collider, Vector3>();
        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            s_LastPositions.Clear();
            s_Touching.Clear();
        }

        /// <summary>Hits the active object the current tap is aimed at when its layer is in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            // Ignores the ray and maxDistance, unlike Unity, which casts along the ray. The hit is
            // the first active object whose name is the tap target.
            hitInfo = new RaycastHit();
            if (!Input.Device.Tapped) return false;
            GameObject target = Stubs.Engine.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == Input.Device.TapTarget
                && (layerMask & (1 << o.layer)) != 0);
            if (target == null) return false;
            hitInfo.transform = target.transform;
            hitInfo.point = target.transform.position;
            return true;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.Center - b.Center, e = a.Extents + b.Extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
        }

        /// <summary>Each frame: a collider that moved and now reaches another gets OnTriggerEnter once.</summary>
        internal static void CheckTriggers()
        {
            List<Collider> live = Stubs.Engine.Components.OfType<Collider>()
                .Where(c => !c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList();
            foreach (Collider key in s_LastPositions.Keys.Where(k => !live.Contains(k)).ToList()) s_LastPositions.Remove(key);
            s_Touching.RemoveWhere(p => !live.Contains(p.Item1) || !live.Contains(p.Item2) || !Overlap(p.Item1, p.Item2));
            foreach (Collider mover in live)
            {
                Vector3 now = mover.Center;
                bool moved = s_LastPositions.TryGetValue(mover, out Vector3 last) && last != now;
                s_LastPositions[mover] = now;
                if (!moved) continue;
                foreach (Collider other in live)
                {
                    if (other.transform.root == mover.transform.root || !Overlap(mover, other)) continue;
                    if (s_Touching.Contains((mover, other)) || s_Touching.Contains((other, mover))) continue;
                    s_Touching.Add((mover, other));
                    mover.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
