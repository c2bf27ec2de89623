using System;
using System.Collections.Generic;
using UnityEngine;

namespace ixreLia.UI
{
    /// <summary>
    /// One glyph of a TextureFont. xadvance and kerning are in font pixels; spritePositionDelta
    /// (local units at scale 1) moves the sprite from the pen position (top of the line).
    /// </summary>
    public class SymbolInfoBase
    {
        public int charId;
        public Sprite sprite;
        public Vector3 spritePositionDelta;
        public float spriteScale = 1.0f;
        public float xadvance;
        /// <summary>Next character code to kerning in font pixels; null when the glyph has none.</summary>
        public Dictionary<int, int> kerningInfoDict;
    }

    /// <summary>Glyph cut from the font texture.</summary>
    public class SymbolInfoTextureFont : SymbolInfoBase
    {
    }

    /// <summary>Inline image written as &lt;img&gt;path&lt;/img&gt;, loaded from Resources and scaled to the line height.</summary>
    public class SymbolInfoCustomSprite : SymbolInfoBase
    {
        public string path;
    }

    /// <summary>Glyph of the dynamic fallback font: a quad (local units at scale 1) with its texture coordinates.</summary>
    public class SymbolInfoFallbackFont : SymbolInfoBase
    {
        public Vector3[] vertices;
        public Vector2[] uvs;
    }
}
