// Stand-in for Unity's Resources, AsyncOperation and the blank asset types (Sprite, Texture2D, AudioClip, Font, Material, TextAsset...).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        internal static void ClearCache() => cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            Type key = wantsPrefab ? typeof(GameObject) : type;
            if (cache.TryGetValue((path.ToLowerInvariant(), key), out Object found) && found)
            {
                return Pick(found, type);
            }
            Object asset = null;
            if (wantsPrefab)
            {
                string file = FindFile(path, ".prefab");
                if (file != null)
                {
                    asset = PrefabLoader.FromFile(file);
                }
                else if (type == typeof(Object))
                {
                    return Load(path, typeof(TextAsset));
                }
            }
            else if (type == typeof(TextAsset))
            {
                string file = FindFile(path, ".bytes", ".txt", ".json");
                if (file != null)
                {
                    asset = new TextAsset(File.ReadAllBytes(file));
                }
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // A blank instance is created and cached for any other concrete asset type whether
                // or not a file exists at the path, whereas Unity's Resources.Load returns null
                // when the path holds no asset.
                asset = (Object)Activator.CreateInstance(type);
            }
            if (asset == null)
            {
                return null;
            }
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            cache[(path.ToLowerInvariant(), key)] = asset;
            return Pick(asset, type);
        }

        private static Object Pick(Object asset, Type type) =>
            typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(path, type);

        internal static string FindFile(string path, params string[] extensions)
        {
            string root = Path.Combine(Application.dataPath, "Resources");
            foreach (string ext in extensions)
            {
                string exact = Path.Combine(root, path + ext);
                if (File.Exists(exact))
                {
                    return exact;
                }
            }
            string dir = root;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                dir = Directory.Exists(dir)
                    ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
                    : null;
            }
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (string ext in extensions)
            {
                string hit = Directory.GetFiles(dir).FirstOrDefault(f =>
                    string.Equals(Path.GetFileName(f), parts[parts.Length - 1] + ext, StringComparison.OrdinalIgnoreCase));
                if (hit != null)
                {
                    return hit;
                }
            }
            return null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly int readyFrame = Time.frameCount + 1;

        public virtual bool isDone => Time.frameCount >= readyFrame;
        public float progress => isDone ? 1f : 0f;
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly string path;
        private readonly Type type;
        private Object loaded;
        private bool hasLoaded;

        internal ResourceRequest(string path, Type type)
        {
            this.path = path;
            this.type = type;
        }

        public Object asset
        {
            get
            {
                if (!hasLoaded)
                {
                    loaded = Resources.Load(path, type);
                    hasLoaded = true;
                }
                return loaded;
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this(new byte[0])
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes => (byte[])data.Clone();
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        private readonly Color32[] pixels;

        public Texture2D() : this(100, 100)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored and no mip chain is kept, unlike Unity, which builds one
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[width * height];
        }

        public TextureFormat format { get; }

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = c;
            }
        }

        /// <summary>
        /// Fills the destination area with black instead of copying pixels from the active render
        /// target as Unity does, and source.x and source.y are ignored.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>
        /// Empty here, whereas Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a });
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)width);
            WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBE(Stream s, uint v) =>
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = Encoding.ASCII.GetBytes(type);
            WriteBE(s, (uint)data.Length);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBE(s, ~crc);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Sprite()
        {
            texture = new Texture2D();
            rect = new Rect(0f, 0f, texture.width, texture.height);
            pivot = rect.size / 2f;
        }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
        {
            texture = texture,
            rect = rect,
            pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            pixelsPerUnit = pixelsPerUnit,
            name = texture != null ? texture.name : ""
        };
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// A fixed one-second length, where Unity reports the clip's real duration.
        /// </summary>
        public float length { get; internal set; } = 1f;
    }

    public class Font : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        [SerializeField]
        private int m_RenderQueue = -1;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        public int renderQueue
        {
            // An unset queue reports 2000 whatever the shader is, where Unity falls back to the
            // shader's own render queue.
            get => m_RenderQueue < 0 ? 2000 : m_RenderQueue;
            set => m_RenderQueue = value;
        }
    }
}
