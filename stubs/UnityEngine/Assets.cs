// Stand-in for Unity's asset types (the Unity engine is not available outside Unity): blank placeholders that keep the values set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T) CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject) Activator.CreateInstance(type, true);
            ObjectCloner.InitializeSerializedFields(instance, 0);
            instance.name = type.Name;
            return instance;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;

        public virtual int height { get; set; } = 1;

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels = new Color[1];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        private Texture2D() : this(1, 1)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
            _pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return _pixels[y * width + x];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            return new byte[0];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        private RenderTexture() : this(1, 1, 0)
        {
        }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D(1, 1);

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Bounds bounds { get; set; }

        public Vector2 pivot { get; set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite {texture = texture, rect = rect, pivot = pivot};
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader {name = name};
        }

        public static int PropertyToID(string name)
        {
            return name.GetHashCode();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, object> pair in source._properties)
            {
                _properties[pair.Key] = pair.Value;
            }
        }

        private Material()
        {
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }

        public int renderQueue { get; set; }

        public void SetColor(string name, Color value)
        {
            _properties[name] = value;
        }

        public Color GetColor(string name)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? (Color) value : Color.white;
        }

        public void SetFloat(string name, float value)
        {
            _properties[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? (float) value : 0f;
        }

        public void SetInt(string name, int value)
        {
            _properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _properties[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            _properties[name] = value;
        }

        public bool HasProperty(string name)
        {
            return true;
        }

        public void EnableKeyword(string keyword)
        {
        }

        public void DisableKeyword(string keyword)
        {
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int[] triangles { get; set; } = new int[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Vector3[] normals { get; set; } = new Vector3[0];

        public Color[] colors { get; set; } = new Color[0];

        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 vertex in vertices)
            {
                b.Encapsulate(vertex);
            }
            bounds = b;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }

        public byte[] bytes
        {
            get { return System.Text.Encoding.UTF8.GetBytes(_text); }
        }
    }

    public class Font : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }

        public float averageDuration
        {
            get { return length; }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return _overrides.TryGetValue(name, out clip) ? clip : null;
            }
            set { _overrides[name] = value; }
        }
    }

    public sealed class AssetBundle : Object
    {
        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }

        public Texture2D lightmapDir { get; set; }

        public Texture2D lightmapLight
        {
            get { return lightmapColor; }
            set { lightmapColor = value; }
        }

        public Texture2D lightmapFar
        {
            get { return lightmapColor; }
            set { lightmapColor = value; }
        }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }

        public static Color ambientLight { get; set; } = Color.gray;

        public static bool fog { get; set; }
    }
}
