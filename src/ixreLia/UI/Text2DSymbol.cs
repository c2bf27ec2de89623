/*
 * Components for the per-symbol objects Text2D creates. Each subclass keeps the glyph info it was
 * built from and exposes it through symbolInfo, and color pushes the colour to whatever draws the
 * symbol. Texture-font and image symbols draw through a SpriteRenderer. Fallback-font symbols
 * build their own quad mesh in Initialize, tint it through vertex colours and destroy the mesh
 * with the object.
 */
using UnityEngine;

namespace ixreLia.UI
{
    /// <summary>Component of one symbol object created by Text2D.</summary>
    public class Text2DSymbolBase : MonoBehaviour
    {
        public SpriteRenderer sr;
        /// <summary>Whether the symbol takes the text colour (images may keep their own).</summary>
        public bool colorize;

        protected Color _color = Color.white;

        public virtual SymbolInfoBase symbolInfo
        {
            // The base class has no glyph info, so this is null unless a subclass supplies it.
            get { return null; }
        }

        public virtual Color color
        {
            get { return _color; }
            set
            {
                // The colour is kept even while sr is null, so a later read returns it.
                _color = value;
                if (sr != null)
                    sr.color = value;
            }
        }
    }

    public class Text2DSymbolFromTextureFont : Text2DSymbolBase
    {
        public SymbolInfoTextureFont symbolInfoTextureFont;

        public override SymbolInfoBase symbolInfo
        {
            get { return symbolInfoTextureFont; }
        }
    }

    public class Text2DSymbolFromCustomSprite : Text2DSymbolBase
    {
        public SymbolInfoCustomSprite symbolInfoCustomSprite;

        public override SymbolInfoBase symbolInfo
        {
            get { return symbolInfoCustomSprite; }
        }
    }

    /// <summary>Fallback-font glyph drawn as a mesh quad; the colour goes to the vertex colours.</summary>
    public class Text2DSymbolFromFallbackFont : Text2DSymbolBase
    {
        public SymbolInfoFallbackFont symbolInfoFallbackFont;
        public MeshRenderer mr;

        private Mesh _mesh;

        public override SymbolInfoBase symbolInfo
        {
            get { return symbolInfoFallbackFont; }
        }

        public void Initialize(SymbolInfoFallbackFont info)
        {
            symbolInfoFallbackFont = info;
            MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
            mr = gameObject.AddComponent<MeshRenderer>();
            _mesh = new Mesh();
            _mesh.vertices = info.vertices;
            _mesh.uv = info.uvs;
            // Two triangles share the edge between vertices 1 and 2, so info.vertices and info.uvs
            // must each hold the quad's four corners in that order.
            _mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
            meshFilter.mesh = _mesh;
            // Re-applies a colour set before Initialize, when there was no mesh to take it.
            color = _color;
        }

        /// <summary>
        /// Replaces the base setter entirely, so sr is never touched for these symbols.
        /// </summary>
        public override Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                // Before Initialize only _color is kept. Afterwards one colour is written per quad
                // vertex.
                if (_mesh != null)
                    _mesh.colors = new Color[] { value, value, value, value };
            }
        }

        void OnDestroy()
        {
            // A mesh made with new is not freed along with its GameObject, so it is destroyed
            // here.
            if (_mesh != null)
                Destroy(_mesh);
        }
    }
}
