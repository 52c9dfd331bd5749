// Stand-in for Unity's meshes, materials, textures, bundles and the plain components around them;
// nothing is drawn or played (there is no renderer or audio device).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];

        public Rendering.IndexFormat indexFormat { get; set; }
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                if (value.Length > 65535 && indexFormat == Rendering.IndexFormat.UInt16)
                {
                    Debug.LogError("Mesh.vertices is too large for a 16-bit index format.");
                    return;
                }
                m_Vertices = (Vector3[])value.Clone();
            }
        }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        /// <summary>
        /// Unity's Mesh.tangents can also be assigned by callers; here only RecalculateTangents
        /// changes it.
        /// </summary>
        public Vector4[] tangents { get; private set; } = new Vector4[0];
        /// <summary>
        /// Unity lets callers assign Mesh.bounds; here only RecalculateBounds sets it.
        /// </summary>
        public Bounds bounds { get; private set; }
        public int vertexCount => m_Vertices.Length;
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                if (value.Length % 3 != 0 || Array.Exists(value, i => i < 0 || i >= m_Vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                m_Triangles = (int[])value.Clone();
            }
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds { center = (min + max) * 0.5f, size = max - min };
        }

        // Per-triangle tangent along the U direction, as far as normals and UVs allow.
        public void RecalculateTangents()
        {
            var t = new Vector4[m_Vertices.Length];
            if (m_Uv.Length == m_Vertices.Length)
                for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
                {
                    int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                    Vector3 e1 = m_Vertices[b] - m_Vertices[a], e2 = m_Vertices[c] - m_Vertices[a];
                    Vector2 d1 = m_Uv[b] - m_Uv[a], d2 = m_Uv[c] - m_Uv[a];
                    float r = d1.x * d2.y - d2.x * d1.y;
                    Vector3 dir = (r == 0 ? e1 : (e1 * d2.y - e2 * d1.y) / r).normalized;
                    // Each vertex keeps the direction of the last triangle that uses it, and w is
                    // always 1; Unity combines the triangles that share a vertex and gives w as -1
                    // where the UVs are mirrored.
                    foreach (int k in new[] { a, b, c }) t[k] = new Vector4(dir.x, dir.y, dir.z, 1f);
                }
            tangents = t;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader, made on the first request and shared after that; Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object> { ["_Color"] = Color.white };
        readonly HashSet<string> keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) ? (Color)v : default;
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? Convert.ToSingle(v) : 0f;
        public void SetInt(string name, int value) => properties[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal void Resize(int w, int h) { width = w; height = h; }
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG's header chunk; there are no pixels to decode without a renderer.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG data is accepted, so JPEG bytes give false here, while Unity's LoadImage
            // decodes JPEG as well.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int Read(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
            tex.Resize(Read(16), Read(20));
            return true;
        }
    }

    public sealed class Sprite : Object { }
    public class Font : Object { }
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Collider : Component { }
    public sealed class Canvas : Behaviour { }
    public sealed class Camera : Behaviour { }

    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            // Any stream gives a bundle here, whatever its bytes; Unity returns null when the data
            // is not an asset bundle.
            return new AssetBundle { name = stream.Length + " bytes" };
        }

        // The art is not here: each asset is a blank one of the asked type, named as asked.
        public T LoadAsset<T>(string name) where T : Object
        {
            // This never gives null, even for a name the bundle lacks; Unity's LoadAsset returns
            // null in that case.
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}
