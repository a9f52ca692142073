// Stand-in for UnityEngine.Camera, Canvas, CanvasGroup and ParticleSystem (the Unity engine is not available outside Unity): real projection math, no rendering.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public Color backgroundColor { get; set; }

        public CameraClearFlags clearFlags { get; set; }

        public RenderTexture targetTexture { get; set; }

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return (float) pixelWidth / pixelHeight; }
        }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>(); }
        }

        public void Render()
        {
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            Vector3 through = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, through - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public float scaleFactor { get; set; } = 1f;

        public int sortingOrder { get; set; }

        public bool overrideSorting { get; set; }

        public float planeDistance { get; set; } = 100f;

        public Canvas rootCanvas
        {
            get { return GetComponentsInParent<Canvas>().LastOrDefault() ?? this; }
        }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public void SetAlpha(float alpha)
        {
        }

        public float GetAlpha()
        {
            return 1f;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public Gradient gradient { get; set; }

            public MinMaxGradient(Color color)
            {
                this.color = color;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                color = gradient.Evaluate(0f);
                this.gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient color
            {
                get { return _system._colorOverLifetime; }
                set { _system._colorOverLifetime = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }

            public MinMaxCurve startSize
            {
                get { return _system._startSize; }
                set { _system._startSize = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return _system._startSpeed; }
                set { _system._startSpeed = value; }
            }

            public float duration
            {
                get { return _system.duration; }
                set { _system.duration = value; }
            }

            public bool loop
            {
                get { return _system.loop; }
                set { _system.loop = value; }
            }

            public float simulationSpeed
            {
                get { return _system._simulationSpeed; }
                set { _system._simulationSpeed = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return _system._rateOverTime; }
                set { _system._rateOverTime = value; }
            }
        }

        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve _startSize = new MinMaxCurve(1f);
        [SerializeField] private MinMaxCurve _startLifetime = new MinMaxCurve(1f);
        [SerializeField] private MinMaxCurve _startSpeed = new MinMaxCurve(1f);
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
        [SerializeField] private float _simulationSpeed = 1f;
        [SerializeField] private MinMaxGradient _colorOverLifetime = new MinMaxGradient(new Gradient());
        private float _playStarted = -1f;

        public float duration { get; set; } = 1f;

        public bool loop { get; set; }

        public Color startColor
        {
            get { return _startColor.color; }
            set { _startColor = new MinMaxGradient(value); }
        }

        public float startSize
        {
            get { return _startSize.constant; }
            set { _startSize = new MinMaxCurve(value); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get { return _playStarted >= 0f && (loop || Time.time - _playStarted < duration); }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            _playStarted = Time.time;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>().Where(p => p != this))
                {
                    child.Play(false);
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            _playStarted = -1f;
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }

        public void Pause()
        {
        }

        public void Emit(int count)
        {
        }

        public bool IsAlive()
        {
            return isPlaying;
        }

        public bool IsAlive(bool withChildren)
        {
            return isPlaying;
        }

        public void Simulate(float t)
        {
        }
    }
}
