/*
 * Turns text into Text2D glyph metrics. OnEnable builds symbolsInfoDict from the description, and
 * TryGetChar adds fallback, blank and image characters to it as they are first met. The measuring
 * methods lay out a text with those advances to get its size in local units. The public entry
 * points call OnEnable first while symbolsInfoDict is still null, so they work before Unity has
 * enabled the asset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using ixreLia.UI;

/// <summary>
/// Bitmap font of Text2D. fontDescription is a BMFont text description (common, char and kerning
/// lines, in font pixels) whose glyphs are cut from fontTexture; characters it lacks come from
/// fallbackFont. Without a description every character is a blank glyph half a line wide.
/// &lt;img&gt;path&lt;/img&gt; in a text becomes one private-use character drawn as that Resources sprite.
/// </summary>
public class TextureFont : ScriptableObject
{
    /// <summary>
    /// Slack allowed past maxWidth before wrapping, so rounding in summed advances does not break a
    /// line that exactly fits.
    /// </summary>
    public static float widthEpsilon = 0.001f;

    /// <summary>
    /// Line height in font pixels, used when there is no description or it has no common
    /// lineHeight.
    /// </summary>
    private const float blankLineHeight = 48.0f;
    /// <summary>
    /// Fraction of the line height from the top of the line down to the baseline that fallback
    /// glyphs sit on.
    /// </summary>
    private const float baselineFromTop = 0.8f;

    public TextAsset fontDescription;
    public Texture2D fontTexture;
    public Font fallbackFont;
    public int fallbackFontSize = 32;
    /// <summary>
    /// Font pixels per local unit; every pixel metric is divided by it.
    /// </summary>
    public float pixelsToUnit = 100.0f;
    /// <summary>Line step in font pixels; 0 takes the description's line height.</summary>
    public float lineHeight;
    /// <summary>Line height of the description in font pixels.</summary>
    [NonSerialized] public float origLineHeight;

    [NonSerialized] public Dictionary<char, SymbolInfoBase> symbolsInfoDict;
    /// <summary>
    /// Maps each image path to its private-use character, so a path keeps the same character until
    /// the next OnEnable.
    /// </summary>
    [NonSerialized] private Dictionary<string, char> _customSymbolChars;
    /// <summary>
    /// True when a non-empty description was given; then characters it lacks get no blank glyph.
    /// </summary>
    [NonSerialized] private bool _hasDescription;

    /// <summary>
    /// Rebuilds every table from scratch, dropping cached fallback and image characters and
    /// restarting image numbering.
    /// </summary>
    public void OnEnable()
    {
        symbolsInfoDict = new Dictionary<char, SymbolInfoBase>();
        _customSymbolChars = new Dictionary<string, char>();
        origLineHeight = blankLineHeight;
        _hasDescription = fontDescription != null && !string.IsNullOrEmpty(fontDescription.text);
        if (_hasDescription)
            ParseDescription(fontDescription.text);
        if (lineHeight <= 0)
            lineHeight = origLineHeight;
    }

    private void ParseDescription(string description)
    {
        // Each line is a keyword followed by key=value pairs. A value that does not parse as an
        // invariant-culture float, such as a quoted face name, is dropped, and a repeated key
        // keeps its last value.
        foreach (string line in description.Split('\n'))
        {
            string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            Dictionary<string, float> values = new Dictionary<string, float>();
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                float value;
                if (eq > 0 && float.TryParse(parts[i].Substring(eq + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    values[parts[i].Substring(0, eq)] = value;
            }
            if (parts[0] == "common" && values.ContainsKey("lineHeight"))
            {
                origLineHeight = values["lineHeight"];
            }
            else if (parts[0] == "char" && values.ContainsKey("id"))
            {
                AddGlyph(values);
            }
            else if (parts[0] == "kerning" && values.ContainsKey("first") && values.ContainsKey("second") && values.ContainsKey("amount"))
            {
                SymbolInfoBase first;
                // A kerning pair whose first character has no char line yet is ignored, so kerning
                // lines take effect only after the char lines they refer to.
                if (symbolsInfoDict.TryGetValue((char)values["first"], out first))
                {
                    if (first.kerningInfoDict == null)
                        first.kerningInfoDict = new Dictionary<int, int>();
                    // Keyed by the second character's code; a repeated pair keeps the last amount,
                    // truncated to int.
                    first.kerningInfoDict[(int)values["second"]] = (int)values["amount"];
                }
            }
        }
    }

    private void AddGlyph(Dictionary<string, float> values)
    {
        // A key missing from the line reads as 0.
        Func<string, float> get = key => values.ContainsKey(key) ? values[key] : 0;
        SymbolInfoTextureFont info = new SymbolInfoTextureFont();
        info.charId = (int)get("id");
        info.xadvance = get("xadvance");
        // BMFont offsets grow downward while Unity y grows upward, hence the negated yoffset.
        info.spritePositionDelta = new Vector3(get("xoffset") / pixelsToUnit, -get("yoffset") / pixelsToUnit, 0);
        float width = get("width"), height = get("height");
        // Glyphs with no size, such as a space, keep only their advance. The texture's origin is
        // bottom-left while BMFont y counts from the top, so on a 512-pixel texture a 40-pixel
        // glyph at y=100 starts at 512-100-40 = 372; pivot (0,1) puts the sprite's top-left corner
        // at the pen plus offset.
        if (fontTexture != null && width > 0 && height > 0)
            info.sprite = Sprite.Create(fontTexture, new Rect(get("x"), fontTexture.height - get("y") - height, width, height), new Vector2(0, 1), pixelsToUnit);
        symbolsInfoDict[(char)info.charId] = info;
    }

    public bool TryGetChar(char c, out SymbolInfoBase symbolInfo)
    {
        if (symbolsInfoDict == null)
            OnEnable();
        if (symbolsInfoDict.TryGetValue(c, out symbolInfo))
            return true;
        // Order is description, then fallback font, then blank. With a fallback font, a character
        // it cannot render fails; with a description and no fallback, a missing character fails
        // too.
        if (fallbackFont != null)
        {
            symbolInfo = FallbackSymbol(c);
        }
        else if (!_hasDescription)
        {
            // Any character gets an invisible glyph half a line wide, e.g. 24 pixels with the
            // default 48-pixel line.
            SymbolInfoTextureFont blank = new SymbolInfoTextureFont();
            blank.charId = c;
            blank.xadvance = origLineHeight / 2;
            symbolInfo = blank;
        }
        if (symbolInfo == null)
            return false;
        // Cached, so the fallback font is asked only once per character.
        symbolsInfoDict[c] = symbolInfo;
        return true;
    }

    private SymbolInfoBase FallbackSymbol(char c)
    {
        CharacterInfo ci;
        // Asks the font to put the glyph in its texture before its metrics and UVs are read.
        fallbackFont.RequestCharactersInTexture(c.ToString(), fallbackFontSize);
        if (!fallbackFont.GetCharacterInfo(c, out ci, fallbackFontSize))
            return null;
        // Fallback pixels are scaled so that its size matches the line height, then put on the baseline.
        float toFontPixels = origLineHeight / fallbackFontSize;
        // Example: with a 48-pixel line and size-32 fallback, one fallback pixel is 1.5 font
        // pixels, or 0.015 units at 100 pixels per unit, and the baseline lies 0.384 units below
        // the pen.
        float toUnits = toFontPixels / pixelsToUnit;
        float baseline = baselineFromTop * origLineHeight / pixelsToUnit;
        SymbolInfoFallbackFont info = new SymbolInfoFallbackFont();
        info.charId = c;
        info.xadvance = ci.advance * toFontPixels;
        // Corners run top-left, top-right, bottom-left, bottom-right to match the uvs; minY and
        // maxY are measured from the fallback baseline, which is moved down onto ours.
        info.vertices = new Vector3[] {
            new Vector3(ci.minX * toUnits, ci.maxY * toUnits - baseline, 0),
            new Vector3(ci.maxX * toUnits, ci.maxY * toUnits - baseline, 0),
            new Vector3(ci.minX * toUnits, ci.minY * toUnits - baseline, 0),
            new Vector3(ci.maxX * toUnits, ci.minY * toUnits - baseline, 0)
        };
        info.uvs = new Vector2[] { ci.uvTopLeft, ci.uvTopRight, ci.uvBottomLeft, ci.uvBottomRight };
        return info;
    }

    /// <summary>Replaces each &lt;img&gt;path&lt;/img&gt; with the private-use character of that image.</summary>
    public string ProcessCustomSymbols(string text)
    {
        if (symbolsInfoDict == null)
            OnEnable();
        if (string.IsNullOrEmpty(text) || text.IndexOf("<img>", StringComparison.Ordinal) < 0)
            return text;
        StringBuilder result = new StringBuilder();
        int pos = 0;
        while (true)
        {
            int start = text.IndexOf("<img>", pos, StringComparison.Ordinal);
            // An <img> with no closing tag ends the scan, and the rest is copied unchanged.
            int end = start < 0 ? -1 : text.IndexOf("</img>", start + 5, StringComparison.Ordinal);
            if (end < 0)
                break;
            result.Append(text, pos, start - pos);
            result.Append(CustomSymbolChar(text.Substring(start + 5, end - start - 5)));
            // 5 and 6 are the lengths of <img> and </img>.
            pos = end + 6;
        }
        result.Append(text, pos, text.Length - pos);
        return result.ToString();
    }

    private char CustomSymbolChar(string path)
    {
        char c;
        if (_customSymbolChars.TryGetValue(path, out c))
            return c;
        // Characters count up from U+E000, the start of the Unicode Private Use Area, so the first
        // image gets U+E000 and the second U+E001.
        c = (char)(0xE000 + _customSymbolChars.Count);
        _customSymbolChars[path] = c;
        SymbolInfoCustomSprite info = new SymbolInfoCustomSprite();
        info.charId = c;
        info.path = path;
        info.sprite = Resources.Load<Sprite>(path);
        // A path that loads no sprite keeps a square advance of one line height and no scaling.
        info.xadvance = origLineHeight;
        if (info.sprite != null && info.sprite.bounds.size.y > 0)
        {
            // Scaled to the line height, with its top-left corner at the pen.
            Bounds bounds = info.sprite.bounds;
            // Example: a sprite 0.64 units tall, with a 48-pixel line at 100 pixels per unit, gets
            // scale 0.48 / 0.64 = 0.75; if it is 0.32 units wide, its advance is 0.32 * 0.75 * 100
            // = 24 pixels.
            info.spriteScale = origLineHeight / pixelsToUnit / bounds.size.y;
            info.xadvance = bounds.size.x * info.spriteScale * pixelsToUnit;
            // Moves the sprite so the left and top edges of its bounds land on the pen, whatever
            // its pivot.
            info.spritePositionDelta = new Vector3(-bounds.min.x * info.spriteScale, -bounds.max.y * info.spriteScale, 0);
        }
        symbolsInfoDict[c] = info;
        return c;
    }

    #region Measuring (local units)

    private float Advance(string text, int i, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        SymbolInfoBase info;
        // A character that no source can supply takes no width.
        if (!TryGetChar(text[i], out info))
            return 0;
        // Fixed width replaces every advance with charWidth pixels and ignores kerning.
        float pixels = isFixedCharWidth ? charWidth : info.xadvance;
        int kerning;
        // Kerning is looked up by the next character's code in the already processed text.
        if (!isFixedCharWidth && info.kerningInfoDict != null && i + 1 < text.Length && info.kerningInfoDict.TryGetValue(text[i + 1], out kerning))
            pixels += kerning;
        return pixels * scaleFactor / pixelsToUnit;
    }

    /// <summary>
    /// Lays the text out as Text2D does: breaks at \r\n, \r and \n, and wraps before a word that
    /// would pass maxWidth unless the word starts its line. Returns the line count.
    /// </summary>
    private int Layout(string text, float maxWidth, float scaleFactor, bool isFixedCharWidth, int charWidth, out float widestLine)
    {
        // Images become single characters first, so each measures as one glyph.
        text = ProcessCustomSymbols(text);
        widestLine = 0;
        int lines = 1, lineStart = 0, wordStart = 0;
        float x = 0, wordStartX = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\r' || c == '\n')
            {
                // A \r\n pair counts as one break.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                widestLine = Mathf.Max(widestLine, x);
                lines++;
                x = wordStartX = 0;
                lineStart = wordStart = i + 1;
                continue;
            }
            bool whitespace = char.IsWhiteSpace(c);
            // A word starts at a non-space character after whitespace; wordStartX keeps where on
            // the line it began.
            if (i > 0 && !whitespace && char.IsWhiteSpace(text[i - 1]))
            {
                wordStart = i;
                wordStartX = x;
            }
            float width = Advance(text, i, scaleFactor, isFixedCharWidth, charWidth);
            // Wraps by moving the current word to a new line: the old line's width is wordStartX,
            // including spaces before the word, and x keeps only the word's width so far. With
            // maxWidth 1 and 0.3 per character, "ab cd" wraps at c (0.9 + 0.3 > 1), giving 2 lines
            // with widest 0.9. Spaces never wrap, and a word that began its line overflows
            // instead.
            if (!whitespace && x + width > maxWidth + widthEpsilon && lineStart != wordStart)
            {
                widestLine = Mathf.Max(widestLine, wordStartX);
                lines++;
                x -= wordStartX;
                wordStartX = 0;
                lineStart = wordStart;
            }
            x += width;
        }
        widestLine = Mathf.Max(widestLine, x);
        return lines;
    }

    private float LinesHeight(string text, int lines, float scaleFactor)
    {
        if (string.IsNullOrEmpty(text))
            return 0;
        // The first line counts origLineHeight and each further line lineHeight; 3 lines with
        // lineHeight 50, origLineHeight 48, scale 1 and 100 pixels per unit give (2*50 + 48) / 100
        // = 1.48. An empty text is 0 tall, though Layout counts one line for it.
        return ((lines - 1) * lineHeight + origLineHeight) * scaleFactor / pixelsToUnit;
    }

    public Vector2 MeasureString(string text, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        float width;
        // No wrapping, so only explicit breaks add lines.
        int lines = Layout(text, float.MaxValue, scaleFactor, isFixedCharWidth, charWidth, out width);
        return new Vector2(width, LinesHeight(text, lines, scaleFactor));
    }

    public float MeasureStringWidth(string text, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        return MeasureString(text, scaleFactor, isFixedCharWidth, charWidth).x;
    }

    public float MeasureStringHeight(string text, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        return MeasureString(text, scaleFactor, isFixedCharWidth, charWidth).y;
    }

    public float MeasureStringHeight(string text, float maxWidth, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        float widestLine;
        return MeasureStringHeight(text, maxWidth, out widestLine, scaleFactor, isFixedCharWidth, charWidth);
    }

    /// <summary>Height of the text wrapped at maxWidth; widestLine gets its widest line (wider than maxWidth when a single word is).</summary>
    public float MeasureStringHeight(string text, float maxWidth, out float widestLine, float scaleFactor, bool isFixedCharWidth, int charWidth)
    {
        int lines = Layout(text, maxWidth, scaleFactor, isFixedCharWidth, charWidth, out widestLine);
        return LinesHeight(text, lines, scaleFactor);
    }

    #endregion
}
