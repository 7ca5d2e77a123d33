// Stand-in for the engine's modules (UnityEngine): physics against box colliders, input that the
// host feeds for one frame, the cursor, audio, animation and rendering components, and gizmos.
// Nothing is drawn or heard: the components keep their state so that the host can show it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates engine physics with axis-aligned boxes centred on each collider's transform, plus
    /// input the host feeds for one frame and components that only record their state.
    /// </summary>
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;

        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0) { if (o[i] < lo[i] || o[i] > hi[i]) far = -1; continue; }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near <= far;
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        /// <summary>
        /// The box ignores rotation and any center offset, while the engine's bounds enclose the
        /// rotated, scaled collider.
        /// </summary>
        public Bounds bounds => new(transform.position, size);
    }

    public class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// A ray that starts inside a box hits it at distance 0 here, while engine raycasts skip
        /// colliders that contain the origin.
        /// </summary>
        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Object.FindObjectsOfType<Collider>()
                .Where(c => (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => new RaycastHit { collider = c, distance = c.bounds.IntersectRay(new Ray(origin, direction), out var d) ? d : float.PositiveInfinity })
                .Where(h => h.distance <= maxDistance);

        /// <summary>The nearest collider on the mask that the ray meets within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Hits(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider is not null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) =>
            Hits(start, end - start, (end - start).magnitude, layerMask).Any();
    }

    public enum KeyCode { E, H, Q, Tab }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new();
        static float scroll;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Any other axis name reads 0 here, while the engine throws for an axis that is not set
        /// up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;

        /// <summary>The host's input for the next frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
        public static void Scroll(float amount) => scroll = amount;
        internal static void Clear() { down.Clear(); scroll = 0; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        /// <summary>The triggers set so far, in order (what the engine would animate).</summary>
        public readonly List<string> triggers = new();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Animation : Component
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new();
        readonly HashSet<string> keywords = new();
        public void SetColor(string name, Color value) => colors[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Renderer : Component { public Material material; }
    public class MeshRenderer : Renderer { }
    public class Sprite : Object { }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
