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
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        private Texture2D() : this(1, 1)
        {
        }
    }

    public class RenderTexture : Texture
    {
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

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader {name = name};
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
        }

        private Material()
        {
        }

        public Color color { get; set; } = Color.white;

        public void SetColor(string name, Color value)
        {
            _properties[name] = value;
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
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class AudioClip : Object
    {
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

    public sealed class AssetBundle : Object
    {
        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }

        public Texture2D lightmapDir { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
