/*
 * Remaps a mesh's texture coordinates into the region of one atlas sprite at runtime. Setting
 * spriteName or atlas calls RecalculateUVs, which acts only while playing with an atlas texture
 * and a non-empty sprite name. It derives an offset and scale from the sprite's pixel rectangle,
 * normalizes the mesh's original UVs once through InitializeUVs, and writes scaled, offset copies
 * to the renderer's mesh.
 */
using UnityEngine;

public class TUUIAdjustUV : MonoBehaviour {

    [SerializeField]
    [HideInInspector]
    private string _spriteName;
    [SerializeField]
    [HideInInspector]
    private UIAtlas _atlas;
    private Vector2 _offset;
    private Vector2 _scale = new Vector2(1, 1);

    private Mesh _mesh;
    private Vector2[] _InitialUVs;

    public string spriteName
    {
        get
        {
            return _spriteName;
        }
        set
        {
            _spriteName = value;

            RecalculateUVs();
        }
    }
    public UIAtlas atlas
    {
        get
        {
            return _atlas;
        }
        set
        {
            _atlas = value;

            RecalculateUVs();
        }
    }
    public Vector2 offset
    {
        get
        {
            return _offset;
        }
    }
    public Vector2 scale
    {
        get
        {
            return _scale;
        }
    }

    /// <summary>
    /// Stretches the mesh's UVs so their bounding box spans 0 to 1 and caches them: with x ranging
    /// from 0.2 to 0.6 the factor is 2.5, so 0.4 becomes 0.5. A zero width or height uses factor 1.
    /// </summary>
    void InitializeUVs()
    {
        _InitialUVs = new Vector2[_mesh.uv.Length];
        if(_InitialUVs.Length > 0)
        {
            //Calculate max & min u/v ranges
            Vector2[] minMax = new Vector2[4];
            // The slots hold the points with the lowest x, highest x, lowest y and highest y, all
            // seeded from the first UV.
            for (int i = 0; i < minMax.Length; ++i)
            {
                minMax[i] = _mesh.uv[0];
            }

            foreach(Vector2 uv in _mesh.uv)
            {
                if(uv.x < minMax[0].x)
                    minMax[0] = uv;

                if(uv.x > minMax[1].x)
                    minMax[1] = uv;

                if(uv.y < minMax[2].y)
                    minMax[2] = uv;

                if(uv.y > minMax[3].y)
                    minMax[3] = uv;
            }

            //Calculate new ranges to scale our UVs to
            float uWidth = minMax[1].x - minMax[0].x;
            float vWidth = minMax[3].y - minMax[2].y;

            // This rectangle's width and height carry the reciprocal scale factors, not sizes.
            Rect uvScaleRect = new Rect(minMax[0].x, minMax[2].y, 1.0f/((uWidth > 0)?uWidth:1.0f), 1.0f/((vWidth > 0)?vWidth:1.0f));

            int index = 0;
            foreach(Vector2 uv in _mesh.uv)
            {
                _InitialUVs[index].Set((uv.x - uvScaleRect.xMin) * uvScaleRect.width, (uv.y - uvScaleRect.yMin) * uvScaleRect.height);
                ++index;
            }
        }
    }

    void RecalculateUVs()
    {
        if (Application.isPlaying && _atlas != null && _atlas.texture != null && _spriteName != string.Empty)
        {
            UISpriteData sprite = _atlas.GetSprite(_spriteName);
            if (sprite != null)
            {
                float width = _atlas.texture.width;
                float height = _atlas.texture.height;

                Rect rect = new Rect(sprite.x, sprite.y, sprite.width, sprite.height);
                // With a 1024 by 1024 texture and a sprite at x 256, y 0, 128 wide and 64 high,
                // offset x is 0.25, scale is 0.125 by 0.0625, and offset y is 0.9375.
                _offset.x = rect.xMin / width;
                _scale.x = rect.width / width;
                _scale.y = rect.height / height;
                // The sprite's y counts from the texture's top edge while v grows upward, so the
                // bottom edge is flipped into UV space.
                _offset.y = (height - (rect.yMin + rect.height)) / height;

                MeshFilter mf = GetComponent<MeshFilter>();
                if(mf != null)
                {
                    _mesh = mf.sharedMesh;
                    // The normalized UVs are captured only on the first call and reused
                    // afterwards.
                    if(_InitialUVs == null)
                        InitializeUVs();

                    if(_mesh != null)
                    {
                        //Recalaculate our UVs
                        Vector2[] uvs = _mesh.uv;
                        for(int i=0; i<_mesh.uv.Length && i < mf.sharedMesh.uv.Length; i++)
                        {
                            uvs[i] = Vector2.Scale(_InitialUVs[i], _scale) + _offset;
                        }

                        // MeshFilter.mesh gives this renderer its own mesh instance, so the shared
                        // asset's UVs are left as they were.
                        mf.mesh.uv = uvs;
                    }
                }
            }
        }
    }

	// Use this for initialization
	void Start () {
	    
	}
}
