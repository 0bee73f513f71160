/*
 * Stand-in for the Unity engine's built-in components and assets (UnityEngine, UnityEngine.Audio):
 * an orthographic Camera, canvases, renderers, lights, particles, animators, audio, textures,
 * and 2D/3D box colliders with the raycasts the scripts use. There is no renderer: each keeps the
 * state that the scripts set (sprite, state played, clips played, parameters) for the host to show.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Material : Object { }
    public class RuntimeAnimatorController : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        internal int blits;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Texture
    {
        internal bool read, applied;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) => read = true;
        public void Apply() => applied = true;
    }

    public static class Graphics
    {
        /// <summary>Copies the source image into the destination through the material.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => dest.blits++;
    }

    /// <summary>Orthographic only, looking along +z with no rotation.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        RenderTexture sourceImage, targetImage;
        internal RenderTexture source => sourceImage ??= new RenderTexture(Screen.width, Screen.height, 24);
        internal RenderTexture target => targetImage ??= new RenderTexture(Screen.width, Screen.height, 24);

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var d = p - transform.position;
            return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3((s.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect + c.x,
                (s.y / Screen.height - 0.5f) * 2 * orthographicSize + c.y, c.z + s.z);
        }

        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), Vector3.forward);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint));
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Light : Behaviour { }

    public class ParticleSystem : Component
    {
        internal int plays;
        public void Play() => plays++;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        internal string state;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        internal readonly List<string> played = new List<string>();
        public void PlayOneShot(AudioClip clip) => played.Add(clip?.name);
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector2 center = transform.TransformPoint(offset);
            var half = Vector2.Scale(size, transform.lossyScale) / 2;
            return Mathf.Abs(point.x - center.x) <= Mathf.Abs(half.x) && Mathf.Abs(point.y - center.y) <= Mathf.Abs(half.y);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>With a zero direction: the first enabled collider whose box holds the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            new RaycastHit2D
            {
                collider = Engine.Live<Collider2D>().FirstOrDefault(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(origin))
            };
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box (axis-aligned, in world space) that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Engine.Live<BoxCollider>().Where(b => b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                var c = box.transform.TransformPoint(box.center);
                var half = Vector3.Scale(box.size, box.transform.lossyScale) / 2;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { c.x - half.x, c.y - half.y, c.z - half.z }, hi = { c.x + half.x, c.y + half.y, c.z + half.z };
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (d[i] == 0) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (!miss && near <= far && far >= 0 && Mathf.Max(near, 0) < best)
                {
                    best = Mathf.Max(near, 0);
                    hitInfo = new RaycastHit { collider = box, distance = best };
                }
            }
            return hitInfo.collider != null;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }
}
