using UnityEngine;
using System;

/// <summary>
/// One tile of the scanner map. Shows the prefab's sprite as placeholder until its loader delivers the tile's texture.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class MapTile : MonoBehaviour
{
    public MapTilesLoader loader;

    [NonSerialized]
    public int x = -1;
    [NonSerialized]
    public int y = -1;
    [NonSerialized]
    public int zoomLevel = -1;

    private SpriteRenderer _spriteRenderer;
    private Sprite _placeholder;
    private Sprite _tileSprite;

    void Awake() {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _placeholder = _spriteRenderer.sprite;
    }

    /// <summary>
    /// The texture shown for the current tile id, or null while it is not loaded.
    /// </summary>
    public Texture2D loadedTexture {
        get {
            if (_tileSprite != null && _spriteRenderer.sprite == _tileSprite) {
                return _tileSprite.texture;
            }
            return null;
        }
    }

    public void SetTileId(int x, int y, int zoomLevel) {
        bool sameTile = x == this.x && y == this.y && zoomLevel == this.zoomLevel;
        if (sameTile && loadedTexture != null) {
            return;
        }
        this.x = x;
        this.y = y;
        this.zoomLevel = zoomLevel;
        if (!sameTile) {
            _tileSprite = null;
            _spriteRenderer.sprite = _placeholder;
        }
        loader.RequestTile(this);
    }

    public void ShowTile(Sprite sprite) {
        _tileSprite = sprite;
        _spriteRenderer.sprite = sprite;
    }
}
