/*
 * Sizes a sprite to a given width and height in world units by setting localScale, and hands four
 * edge fractions plus the resulting scale to a sliced-sprite shader through a
 * MaterialPropertyBlock. For the "Sprites/Sprite Sliced" shader it also writes the sprite's
 * normalized bounds within its texture to the material. Awake caches the renderer and block, then
 * runs both updates; each property setter reruns only the block update, which also rewrites the
 * transform.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteSliced : MonoBehaviour 
{

    private MaterialPropertyBlock _block;
    private SpriteRenderer _sr;

    /// <summary>
    /// Target size in world units, not a scale factor; UpdateBlock converts it using the sprite's
    /// bounds.
    /// </summary>
    [SerializeField] private float _width = 1;
    [SerializeField] private float _height = 1;
    [Range(0f, 1f)][SerializeField] private float _leftEdge = 1;
    [Range(0f, 1f)][SerializeField] private float _rightEdge = 1;
    [Range(0f, 1f)][SerializeField] private float _bottomEdge = 1;
    [Range(0f, 1f)][SerializeField] private float _topEdge = 1;

    public float width {
        get{ return _width; }
        set{ _width = value; UpdateBlock (); }
    }
    public float height {
        get{ return _height; }
        set{ _height = value; UpdateBlock (); }
    }
    public float leftEdge {
        get{ return _leftEdge; }
        set{ _leftEdge = value; UpdateBlock (); }
    }
    public float rightEdge {
        get{ return _rightEdge; }
        set{ _rightEdge = value; UpdateBlock (); }
    }
    public float bottomEdge {
        get{ return _bottomEdge; }
        set{ _bottomEdge = value; UpdateBlock (); }
    }
    public float topEdge {
        get{ return _topEdge; }
        set{ _topEdge = value; UpdateBlock (); }
    }

    /// <summary>
    /// Reciprocal of the sprite's bounds size; keeps its last value, 1 at start, when there is no
    /// sprite or a bound size is zero.
    /// </summary>
    private Vector2 _sizeMultipliers = Vector2.one;

    void Awake () 
    {
        if (_sr == null) {
            _sr = GetComponent<SpriteRenderer> ();
        }
        if (_block == null) {
            _block = new MaterialPropertyBlock ();
        }
        UpdateSpriteInSheedPosition ();
        UpdateBlock ();
    }

    public void UpdateSpriteInSheedPosition(){
        if (_sr.material.shader.name == "Sprites/Sprite Sliced") {
            float texWidth = _sr.sprite.texture.width;
            float texHeigth = _sr.sprite.texture.height;
            // Example: textureRect.x 64, offset 0, rect.width 32, texture width 128 gives min 0.5
            // and max 0.75.
            _sr.material.SetFloat ("_SpriteInSheetMinX", (_sr.sprite.textureRect.x - _sr.sprite.textureRectOffset.x) / texWidth);
            _sr.material.SetFloat ("_SpriteInSheetMaxX", (_sr.sprite.textureRect.x - _sr.sprite.textureRectOffset.x + _sr.sprite.rect.width) / texWidth);
            _sr.material.SetFloat ("_SpriteInSheetMinY", (_sr.sprite.textureRect.y - _sr.sprite.textureRectOffset.y) / texHeigth);
            _sr.material.SetFloat ("_SpriteInSheetMaxY", (_sr.sprite.textureRect.y - _sr.sprite.textureRectOffset.y + _sr.sprite.rect.height) / texHeigth);
        }
    }

    private void UpdateBlock()
    {
        if (_sr == null) {
            _sr = GetComponent<SpriteRenderer> ();
        }
        if (_block == null) {
            _block = new MaterialPropertyBlock ();
        }

        _sr.GetPropertyBlock (_block);

        _block.SetFloat ("_LeftEdge", _leftEdge);
        _block.SetFloat ("_RightEdge", _rightEdge);
        _block.SetFloat ("_TopEdge", _topEdge);
        _block.SetFloat ("_BottomEdge", _bottomEdge);

        // Example: sprite bounds 2 by 0.5 with width 4 and height 1 give multipliers 0.5 and 2, so
        // localScale becomes (2, 2, 1).
        if (_sr.sprite != null) {
            Bounds bound = _sr.sprite.bounds;
            if (bound.size.x > 0) {
                _sizeMultipliers.x = 1 / bound.size.x;
            }
            if (bound.size.y > 0) {
                _sizeMultipliers.y = 1 / bound.size.y;
            }
        }

        // Overwrites any scale set elsewhere on this transform, including z, and runs in edit mode
        // as well.
        transform.localScale = new Vector3(width*_sizeMultipliers.x, height*_sizeMultipliers.y, 1);

        // The scale is read back from the transform, so the shader receives exactly the values
        // just applied.
        _block.SetFloat ("_ScaleX", transform.localScale.x);
        _block.SetFloat ("_ScaleY", transform.localScale.y);
        _sr.SetPropertyBlock (_block);
    }

}
