// Stand-in for Unity's rendering types, textures and Resources: state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [NonSerialized] bool instanced;

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get; set; }

        /// <summary>As Unity's: the first read swaps sharedMaterial for a copy of its own.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                instanced = true;
                return sharedMaterial;
            }
            set { instanced = true; sharedMaterial = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        static readonly Material spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };

        SpriteRenderer() { sharedMaterial = spritesDefault; }
    }

    public class Material : Object
    {
        readonly HashSet<string> keywords = new HashSet<string>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            keywords.UnionWith(source.keywords);
            floats = new Dictionary<int, float>(source.floats);
        }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { float v; floats.TryGetValue(nameID, out v); return v; }
    }

    /// <summary>There are no shader files: Find makes one Shader per name and always finds it.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public void WarmUp() { }
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels { TexCoord1 = 1 }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public float scaleFactor { get; set; } = 1;
        public Camera worldCamera { get; set; }
        /// <summary>An overlay canvas: it covers the screen.</summary>
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public sealed class CanvasRenderer : Component
    {
        /// <summary>Stand-in only: what SetAlphaTexture last set.</summary>
        public Texture alphaTexture { get; private set; }
        public void SetAlphaTexture(Texture texture) { alphaTexture = texture; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Player.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera"); }
        }

        public RenderTexture targetTexture { get; set; }

        /// <summary>There is no renderer: nothing is drawn.</summary>
        public void Render() { }

        /// <summary>Orthographic, a world unit a pixel, the camera's localPosition at the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position - transform.localPosition + new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>A rect's screen position is the sum of localPosition up its parent chain; cam is not needed for that.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = Vector3.zero;
            for (Transform t = rect; t != null; t = t.parent) origin += t.localPosition;
            localPoint = screenPoint - (Vector2)origin;
            return true;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>There are no pixels: the texture takes the read rect's size.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            width = (int)source.width;
            height = (int)source.height;
        }

        public void Apply() { }

        /// <summary>Sized from the PNG header (width and height big-endian at bytes 16 to 23); null when data is not a PNG.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return null;
            Func<int, int> at = i => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
            return new Texture2D(at(16), at(20));
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>Settable here.</summary>
        public Texture2D associatedAlphaSplitTexture { get; set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect }; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A file under dataPath/Resources, any extension, loaded once as a blank asset of its kind.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            if (file == null) return null;
            Object asset;
            if (loaded.TryGetValue(file, out asset) && asset) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".mat": asset = new Material(Shader.Find("Standard")); break;
                default: asset = new Object(); break;
            }
            asset.name = name;
            return loaded[file] = asset;
        }

        /// <summary>Load keeps what it loaded, as Unity does for what is still referenced.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
