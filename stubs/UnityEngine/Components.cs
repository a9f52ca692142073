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

        public bool isVisible
        {
            get { return _enabled && gameObject.activeInHierarchy; }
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

        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; }

        public int lightmapIndex { get; set; } = -1;

        public Vector4 lightmapScaleOffset { get; set; }

        public bool receiveShadows { get; set; }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }

    public sealed class MaterialPropertyBlock
    {
        public void SetColor(string name, Color value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public Transform[] bones { get; set; } = new Transform[0];

        public Transform rootBone { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public Color startColor { get; set; }

        public Color endColor { get; set; }

        public float startWidth { get; set; }

        public float endWidth { get; set; }

        public bool useWorldSpace { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            _positions = positions.ToArray();
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; }

        public void Clear()
        {
        }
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

        public Color color { get; set; } = Color.white;

        public int fontSize { get; set; }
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

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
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

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public bool convex { get; set; }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public RigidbodyConstraints constraints { get; set; }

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

        public void AddForce(Vector3 force)
        {
            velocity += force / mass;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? force : force / mass;
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public sealed class CharacterController : Collider
    {
        public bool isGrounded
        {
            get { return true; }
        }

        public Vector3 velocity { get; private set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public Vector3 center { get; set; }

        public float skinWidth { get; set; } = 0.08f;

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }

        public bool SimpleMove(Vector3 speed)
        {
            Move(speed * Time.deltaTime);
            return true;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return collider == null ? null : collider.attachedRigidbody; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, AllLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, AllLayers);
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

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, AllLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, AllLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Raycast(ray, out hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, float.PositiveInfinity, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; set; }

        public int shortNameHash { get; set; }

        public float normalizedTime { get; set; }

        public float length { get; set; }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == shortNameHash || Animator.StringToHash(name) == fullPathHash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private int _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        public Avatar avatar { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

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

        public void SetTrigger(int id)
        {
            _parameters[id] = true;
        }

        public void ResetTrigger(string name)
        {
            _parameters[StringToHash(name)] = false;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value;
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

        public void SetFloat(int id, float value)
        {
            _parameters[id] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            _parameters[StringToHash(name)] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return _parameters.TryGetValue(StringToHash(name), out value) && value is float ? (float) value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
        }

        public int GetInteger(string name)
        {
            object value;
            return _parameters.TryGetValue(StringToHash(name), out value) && value is int ? (int) value : 0;
        }

        public void Play(string stateName)
        {
            _state = StringToHash(stateName);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(stateName);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            _state = stateNameHash;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            Play(stateName);
        }

        public void Rebind()
        {
            _parameters.Clear();
        }

        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo {fullPathHash = _state, shortNameHash = _state, normalizedTime = 1f};
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public class Avatar : Object
    {
    }

    public sealed class AnimationState
    {
        public string name { get; set; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public float normalizedTime { get; set; }

        public float length { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimationClip clip { get; set; }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public bool playAutomatically { get; set; } = true;

        public WrapMode wrapMode { get; set; }

        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new AnimationState {name = name};
                    _states[name] = state;
                }
                return state;
            }
        }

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

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Stop(string name)
        {
            isPlaying = false;
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            this[newName].clip = clip;
        }

        public void Rewind()
        {
        }

        public void Sample()
        {
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _states.Values.GetEnumerator();
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float time { get; set; }

        public float spatialBlend { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null && loop;
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void UnPause()
        {
            Play();
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public LightType type { get; set; }

        public LightShadows shadows { get; set; }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static Matrix4x4 matrix { get; set; }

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

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }
}
