// Stand-in for the engine (UnityEngine): materials, shaders, textures, meshes and the renderers. They keep the
// values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        private static readonly HashSet<string> s_Keywords = new HashSet<string>();

        internal Shader(string name) { this.name = name; }

        /// <summary>The engine's shaders are built into the player; each name gives one shader object.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Found)
            {
                Shader s;
                // Any non-null name gives a shader here, made on first request and then reused;
                // Unity returns null for a name that no shader has.
                if (!s_Found.TryGetValue(name, out s) || s == null) s_Found[name] = s = new Shader(name);
                return s;
            }
        }

        public static void SetGlobalColor(string propertyName, Color color) { lock (s_Globals) s_Globals[propertyName] = color; }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { lock (s_Globals) s_Globals[propertyName] = vec; }
        public static void SetGlobalFloat(string propertyName, float value) { lock (s_Globals) s_Globals[propertyName] = value; }
        public static void SetGlobalTexture(string propertyName, Texture tex) { lock (s_Globals) s_Globals[propertyName] = tex; }
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { lock (s_Globals) s_Globals[propertyName] = mat; }
        public static void EnableKeyword(string keyword) { lock (s_Keywords) s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { lock (s_Keywords) s_Keywords.Remove(keyword); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        /// <summary>A material from shader source: the shader takes the name the source gives it.</summary>
        public Material(string contents)
        {
            string name = contents;
            int q = contents.IndexOf('"');
            int e = q >= 0 ? contents.IndexOf('"', q + 1) : -1;
            // Only the text between the first two double quotes becomes the name, or the whole
            // text when there is no such pair; no shader is built from the source, whereas Unity
            // compiles it.
            if (e > q) name = contents.Substring(q + 1, e - q - 1);
            shader = new Shader(name);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// True only for properties set on this material or copied into it; Unity answers from the
        /// shader's property list, whether or not a value was set.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }

        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
        public void SetVector(string propertyName, Vector4 vector) { m_Props[propertyName] = vector; }
        public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_Props[propertyName] = matrix; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "@offset"] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Props[propertyName + "@scale"] = scale; }

        // A colour read as a vector and a vector read as a colour, as the engine stores both as four floats.
        public float GetFloat(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is float f ? f : 0f; }
        public Color GetColor(string propertyName)
        {
            object v;
            if (!m_Props.TryGetValue(propertyName, out v)) return new Color(0f, 0f, 0f, 0f);
            if (v is Vector4 w) return new Color(w.x, w.y, w.z, w.w);
            return v is Color c ? c : new Color(0f, 0f, 0f, 0f);
        }
        public Vector4 GetVector(string propertyName)
        {
            object v;
            if (!m_Props.TryGetValue(propertyName, out v)) return new Vector4(0f, 0f, 0f, 0f);
            if (v is Color c) return new Vector4(c.r, c.g, c.b, c.a);
            return v is Vector4 w ? w : new Vector4(0f, 0f, 0f, 0f);
        }
        public Texture GetTexture(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) ? v as Texture : null; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
        }

        /// <summary>Nothing is drawn: no pass is ever set up.</summary>
        public bool SetPass(int pass) { return false; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipmap is ignored and a single level of pixels is kept; Unity builds a mip chain when it
        /// is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            base.width = width;
            base.height = height;
            this.format = format;
            m_Pixels = new Color[Math.Max(width, 0) * Math.Max(height, 0)];
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        /// <summary>Row by row from the bottom row up.</summary>
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>
        /// Does nothing here; in Unity, pixel changes reach rendering only after Apply uploads them
        /// to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>A real PNG (8-bit RGBA) of the pixels, top row first as PNG wants.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = m_Pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            PutInt(ihdr, 0, width); PutInt(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f) { return (byte)Math.Round(Math.Min(Math.Max(f, 0f), 1f) * 255f); }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFF));
            s.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class Texture3D : Texture
    {
        private Color[] m_Pixels;

        /// <summary>
        /// format and mipmap are ignored and no format is kept; Unity's Texture3D stores its
        /// format.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipmap)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            m_Pixels = new Color[width * height * depth];
        }

        public int depth { get; private set; }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height*depth");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void Apply() { }
    }

    public class Cubemap : Texture { }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isCubemap { get; set; }
        public static RenderTexture active { get; set; }

        // Made on first use; nothing renders into a texture here, so only GetTemporary's textures are made.
        private bool m_Created;
        internal void Create() { m_Created = true; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }

        /// <summary>Hands out a released texture of the same shape when there is one, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            lock (s_Temporary)
            {
                // Matching looks only at width, height, depth and format, and released textures
                // stay listed until reused; Unity also drops pool entries that go unused for a few
                // frames.
                for (int i = 0; i < s_Temporary.Count; i++)
                {
                    var t = s_Temporary[i];
                    if (t.width == width && t.height == height && t.depth == depthBuffer && t.format == format)
                    {
                        s_Temporary.RemoveAt(i);
                        return t;
                    }
                }
            }
            var r = new RenderTexture(width, height, depthBuffer, format);
            r.Create();
            return r;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (s_Temporary) if (!s_Temporary.Contains(temp)) s_Temporary.Add(temp);
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are returned and stored as they are, not copied; Unity hands out a fresh
        /// copy on each read, so there an edit to a returned array has no effect until it is
        /// assigned back.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        /// <summary>
        /// Assigned with no check and no bounds update; Unity rejects indices past the vertex count
        /// and recalculates the bounds when triangles are set.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount { get { return vertices.Length; } }

        /// <summary>One index list (the triangles) per mesh here.</summary>
        public int subMeshCount { get { return 1; } }

        /// <summary>The triangles of sub-mesh 0 (the only one); none for another index.</summary>
        public int[] GetTriangles(int submesh) { return submesh == 0 ? (int[])triangles.Clone() : new int[0]; }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            var vs = vertices;
            if (vs.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vs[0], new Vector3(0f, 0f, 0f));
            foreach (var v in vs) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Does nothing here; Unity reorders the mesh data for rendering.
        /// </summary>
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>The first read gives this filter its own copy of the shared mesh, as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Owned)
                {
                    // The copy takes the shared mesh's arrays themselves, so changing an element
                    // in one shows in both; Unity's instance holds its own data.
                    var m = new Mesh { name = m_Mesh.name + " Instance", vertices = m_Mesh.vertices, normals = m_Mesh.normals, tangents = m_Mesh.tangents, uv = m_Mesh.uv, uv2 = m_Mesh.uv2, colors = m_Mesh.colors, colors32 = m_Mesh.colors32, triangles = m_Mesh.triangles, bounds = m_Mesh.bounds };
                    m_Mesh = m;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
        private bool m_Owned;
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        /// <summary>Nothing is drawn, so nothing is seen by a camera.</summary>
        public bool isVisible { get { return false; } }

        /// <summary>Where the renderer's object is; a renderer has no mesh extent here.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, new Vector3(0f, 0f, 0f)); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>The first read gives this renderer its own copies of its materials, as the engine does.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        private void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null)
                    m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(count, 0)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
            m_Positions[index] = position;
        }

        private Color m_StartColor, m_EndColor;
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        /// <summary>The working lights of that type whose object is on that layer.</summary>
        public static Light[] GetLights(LightType type, int layer)
        {
            var r = new List<Light>();
            foreach (Light l in FindObjectsOfType<Light>())
                if (l.type == type && l.gameObject.layer == layer && l.isActiveAndEnabled) r.Add(l);
            return r.ToArray();
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public LightType type { get; set; } = LightType.Point;
        public LightShadows shadows { get; set; }
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; } = 10f;

        /// <summary>The older name of orthographicSize.</summary>
        public float orthoGraphicSize { get { return orthographicSize; } set { orthographicSize = value; } }
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }

    public struct LOD
    {
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }

        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        private LOD[] m_Lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public void SetLODS(LOD[] lods) { m_Lods = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }
        /// <summary>
        /// Does nothing here; Unity recomputes the group's bounding region from its renderers.
        /// </summary>
        public void RecalculateBounds() { }
    }

    /// <summary>Drawing calls: nothing is drawn.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    /// <summary>Immediate-mode drawing: nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static bool wireframe { get; set; }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public partial class WWW
    {
        private Texture2D m_Texture;

        /// <summary>
        /// The download as a texture of the image's size (read from a PNG or JPEG header; the pixels are not
        /// decoded, as nothing draws them), or the engine's 8x8 stand-in when the bytes are no such image.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture != null || !isDone) return m_Texture;
                int w, h;
                if (!ImageSize(bytes, out w, out h)) { w = 8; h = 8; }
                // Its pixels stay all zero (transparent black), so GetPixels shows none of the
                // image; Unity's texture holds the decoded picture.
                m_Texture = new Texture2D(w, h, TextureFormat.ARGB32, false);
                return m_Texture;
            }
        }

        private static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length >= 24 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71)
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return w > 0 && h > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                byte m = b[i + 1];
                int len = (b[i + 2] << 8) | b[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (b[i + 5] << 8) | b[i + 6];
                    w = (b[i + 7] << 8) | b[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }
    }
}
