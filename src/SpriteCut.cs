/*
 * Passes horizontal and vertical fill fractions to a SpriteRenderer through a
 * MaterialPropertyBlock and, when the renderer uses the "Sprites/SpriteCut" shader, writes the
 * sprite's bounds inside its texture to the material. Awake caches the renderer and block, then
 * runs both updates; the property setters rerun only the block update.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[ExecuteInEditMode]
public class SpriteCut : MonoBehaviour 
{

    private MaterialPropertyBlock _block;
    private SpriteRenderer _sr;

    [Range(0f, 1f)][SerializeField] private float _fullnessHoriz = 1;
    public float fullnessHoriz {
        get{ return _fullnessHoriz; }
        set{ _fullnessHoriz = value; UpdateBlock(); }
    }
    [Range(0f, 1f)][SerializeField] private float _fullnessVert = 1;
    public float fullnessVert {
        get{ return _fullnessVert; }
        set{ _fullnessVert = value; UpdateBlock(); }
    }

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

    /// <summary>
    /// Bounds are normalized to 0–1 of the whole texture, e.g. textureRect.x 128, offset 0,
    /// rect.width 64 on a 256-wide texture gives min 0.5 and max 0.75. GUIButton2D calls this after
    /// swapping sprites.
    /// </summary>
    public void UpdateSpriteInSheedPosition(){
        if (_sr.material.shader.name == "Sprites/SpriteCut") {
            float texWidth = _sr.sprite.texture.width;
            float texHeigth = _sr.sprite.texture.height;
            _sr.material.SetFloat ("_SpriteInSheetMinX", (_sr.sprite.textureRect.x - _sr.sprite.textureRectOffset.x) / texWidth);
            _sr.material.SetFloat ("_SpriteInSheetMaxX", (_sr.sprite.textureRect.x - _sr.sprite.textureRectOffset.x + _sr.sprite.rect.width) / texWidth);
            _sr.material.SetFloat ("_SpriteInSheetMinY", (_sr.sprite.textureRect.y - _sr.sprite.textureRectOffset.y) / texHeigth);
            _sr.material.SetFloat ("_SpriteInSheetMaxY", (_sr.sprite.textureRect.y - _sr.sprite.textureRectOffset.y + _sr.sprite.rect.height) / texHeigth);
        }
    }

    private void UpdateBlock()
    {
        // Lazy setup repeats Awake's so the property setters also work when called before Awake
        // has run.
        if (_sr == null) {
            _sr = GetComponent<SpriteRenderer> ();
        }
        if (_block == null) {
            _block = new MaterialPropertyBlock ();
        }
        // Reading the current block first keeps any other values already stored on the renderer's
        // block.
        _sr.GetPropertyBlock (_block);
        _block.SetFloat ("_FullnessHoriz", _fullnessHoriz);
        _block.SetFloat ("_FullnessVert", _fullnessVert);
        _sr.SetPropertyBlock (_block);
    }

}
