// Stand-in for Unity's rendering, physics, animation and audio components (the Unity engine is not available outside Unity): they keep the values set and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] _materials = {new Material((Shader) null)};
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material material
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] {value}; }
        }

        public Material sharedMaterial
        {
            get { return material; }
            set { material = value; }
        }

        public Material[] materials
        {
            get { return _materials; }
            set { _materials = value; }
        }

        public Material[] sharedMaterials
        {
            get { return _materials; }
            set { _materials = value; }
        }

        public int lightmapIndex { get; set; } = -1;

        public Vector4 lightmapScaleOffset { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];

        public Transform rootBone { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh _mesh;

        public Mesh mesh
        {
            get { return _mesh ?? (_mesh = new Mesh()); }
            set { _mesh = value; }
        }

        public Mesh sharedMesh
        {
            get { return mesh; }
            set { _mesh = value; }
        }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        [SerializeField] private bool _isTrigger;

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float distance;
            hitInfo = new RaycastHit();
            if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit {point = ray.GetPoint(distance), distance = distance, collider = this};
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f * transform.lossyScale.x); }
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public sealed class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }

        public Vector3 center { get; set; }

        public float skinWidth { get; set; } = 0.08f;

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; set; }

        public float normalizedTime { get; set; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private int _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 23;
                foreach (char c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        public void SetTrigger(string name)
        {
            _parameters[StringToHash(name)] = true;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            object value;
            return _parameters.TryGetValue(StringToHash(name), out value) && value is bool && (bool) value;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[StringToHash(name)] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return _parameters.TryGetValue(StringToHash(name), out value) && value is float ? (float) value : 0f;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            _state = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo {fullPathHash = _state, normalizedTime = 1f};
        }
    }

    public sealed class AnimationState
    {
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = false;
            return true;
        }

        public bool Play(string animation)
        {
            isPlaying = false;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Rewind()
        {
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _states.Values.GetEnumerator();
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null && loop;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
