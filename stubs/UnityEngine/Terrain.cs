// Stand-in for the engine (UnityEngine): terrains and their data. A terrain's data holds a height map (0..1 per
// sample, scaled by size.y; flat, as no terrain asset is loaded) and splat weights, and answers height, normal
// and weight queries from them with real interpolation; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
    }

    public sealed class TerrainData : Object
    {
        private float[,] m_Heights = new float[33, 33];
        private float[,,] m_Alpha = new float[16, 16, 1];

        public Vector3 size { get; set; } = new Vector3(2000f, 600f, 2000f);

        internal int heightmapWidth { get { return m_Heights.GetLength(1); } }
        internal int heightmapHeight { get { return m_Heights.GetLength(0); } }
        public int alphamapWidth { get { return m_Alpha.GetLength(1); } }
        public int alphamapHeight { get { return m_Alpha.GetLength(0); } }
        internal int alphamapLayers { get { return m_Alpha.GetLength(2); } }

        public SplatPrototype[] splatPrototypes { get; set; } = new SplatPrototype[0];

        /// <summary>The height (in world units above the terrain) of the sample at column x, row y.</summary>
        public float GetHeight(int x, int y)
        {
            x = Math.Min(Math.Max(x, 0), heightmapWidth - 1);
            y = Math.Min(Math.Max(y, 0), heightmapHeight - 1);
            return m_Heights[y, x] * size.y;
        }

        /// <summary>Bilinear height (world units) at x, y from 0 to 1 across the terrain.</summary>
        internal float GetInterpolatedHeight(float x, float y)
        {
            float fx = Math.Min(Math.Max(x, 0f), 1f) * (heightmapWidth - 1);
            float fy = Math.Min(Math.Max(y, 0f), 1f) * (heightmapHeight - 1);
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            int x1 = Math.Min(x0 + 1, heightmapWidth - 1), y1 = Math.Min(y0 + 1, heightmapHeight - 1);
            float tx = fx - x0, ty = fy - y0;
            float a = m_Heights[y0, x0] + (m_Heights[y0, x1] - m_Heights[y0, x0]) * tx;
            float b = m_Heights[y1, x0] + (m_Heights[y1, x1] - m_Heights[y1, x0]) * tx;
            return (a + (b - a) * ty) * size.y;
        }

        /// <summary>The surface normal at x, y from 0 to 1, from the height slopes around it.</summary>
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float dx = 1f / Math.Max(heightmapWidth - 1, 1), dy = 1f / Math.Max(heightmapHeight - 1, 1);
            float hl = GetInterpolatedHeight(x - dx, y), hr = GetInterpolatedHeight(x + dx, y);
            float hd = GetInterpolatedHeight(x, y - dy), hu = GetInterpolatedHeight(x, y + dy);
            var n = new Vector3((hl - hr) / (2f * dx * size.x), 1f, (hd - hu) / (2f * dy * size.z));
            return n.normalized;
        }

        /// <summary>Weights as [row, column, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > alphamapWidth || y + height > alphamapHeight)
                throw new ArgumentException("Invalid argument for GetAlphaMaps");
            var r = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++)
                        r[j, i, l] = m_Alpha[y + j, x + i, l];
            return r;
        }
    }

    public sealed class Terrain : Behaviour
    {
        /// <summary>The first working terrain in the scene.</summary>
        public static Terrain activeTerrain
        {
            get
            {
                foreach (var t in FindObjectsOfType<Terrain>()) if (t.enabled) return t;
                return null;
            }
        }

        public TerrainData terrainData { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public float basemapDistance { get; set; } = 1000f;
        public bool castShadows { get; set; } = true;
        public float detailObjectDistance { get; set; } = 80f;
        public float detailObjectDensity { get; set; } = 1f;
        public float treeDistance { get; set; } = 5000f;
        public float treeBillboardDistance { get; set; } = 50f;
        public float treeCrossFadeLength { get; set; } = 5f;
        public int treeMaximumFullLODCount { get; set; } = 50;

        /// <summary>The terrain's height (above its own position) under a world position.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 p = worldPosition - transform.position, s = terrainData.size;
            return terrainData.GetInterpolatedHeight(s.x != 0f ? p.x / s.x : 0f, s.z != 0f ? p.z / s.z : 0f);
        }
    }
}
