// Stand-in for Unity's assets (Sprite, Texture2D, AudioClip, Font, Material, animation controllers) and Resources:
// blank assets that carry their name; Resources.Load answers a blank asset named after its path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 64;
        public int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object { }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source?.name ?? ""; color = source?.color ?? Color.white; }
        public Color color { get; set; } = Color.white;
    }

    public class AnimationClip : Object
    {
        /// <summary>A placeholder clip's fixed short length, in seconds.</summary>
        public const float PlaceholderLength = 0.5f;
        public float length { get; set; } = PlaceholderLength;
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> _clips = new List<AnimationClip>();
        public AnimationClip[] animationClips => _clips.ToArray();

        /// <summary>A blank controller has a clip for every state it is asked to play.</summary>
        internal void Ensure(string state)
        {
            if (!_clips.Exists(c => c.name == state)) _clips.Add(new AnimationClip { name = state });
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (type == typeof(GameObject) || type == typeof(Object)) asset = StandIn.Engine.Asset(path);
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path;
            return asset;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
