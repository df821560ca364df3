/*
 * Plays a sprite sheet of _uvTieX by _uvTieY frames at _fps by setting one texture's offset and
 * scale on the renderer's material, touching it only when the frame changes.
 */
using UnityEngine;

public class VFX_SpriteSheet : MonoBehaviour {
    public int _uvTieX = 1;
    public int _uvTieY = 1;
    public float _fps = 10;

    private Vector2 _size;
    private Renderer _myRenderer;
    private int _lastIndex = -1;

    public string texChannel = "_MainTex";

	// Use this for initialization
	void Start() {
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
        _myRenderer = renderer;
        if (_myRenderer == null) {
            enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update() {
        // Frames run left to right and rows top down: 4 by 2 tiles at 10 fps and 0.57 s give index
        // 5, column 1, row 1, offset (0.25, 0).
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);
        if (index != _lastIndex) {
            int uIndex = index % _uvTieX;
            int vIndex = index / _uvTieX;
            Vector2 offset = new Vector2(uIndex * _size.x, (1.0f - _size.y) - vIndex * _size.y);
            _myRenderer.material.SetTextureOffset(texChannel, offset);
            _myRenderer.material.SetTextureScale(texChannel, _size);
            _lastIndex = index;
        }
    }
}
