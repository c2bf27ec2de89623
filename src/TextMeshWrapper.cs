using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures text as a TextMesh draws it: glyph advances of its font at its font size, times
/// characterSize / 10 and the x scale of its transform (local units of its parent).
/// </summary>
public class TextMeshWrapper
{
    private const int defaultFontSize = 16;

    private readonly TextMesh _textMesh;
    private readonly Dictionary<char, float> _advances = new Dictionary<char, float>();

    public TextMeshWrapper(TextMesh textMesh)
    {
        _textMesh = textMesh;
    }

    /// <summary>Width of the widest line of the TextMesh's current text.</summary>
    public float width
    {
        get { return MeasureWidth(_textMesh.text); }
    }

    /// <summary>The text itself when it fits maxWidth, else its longest start that fits with replacement appended.</summary>
    public string SubstringWithReplacedEnd(string text, float maxWidth, string replacement)
    {
        if (string.IsNullOrEmpty(text) || MeasureWidth(text) <= maxWidth)
            return text;
        for (int length = text.Length - 1; length > 0; length--)
        {
            string candidate = text.Substring(0, length).TrimEnd() + replacement;
            if (MeasureWidth(candidate) <= maxWidth)
                return candidate;
        }
        return replacement;
    }

    private float MeasureWidth(string text)
    {
        if (string.IsNullOrEmpty(text))
            return 0;
        float widest = 0, line = 0;
        foreach (char c in text)
        {
            if (c == '\n')
            {
                widest = Mathf.Max(widest, line);
                line = 0;
            }
            else
            {
                line += Advance(c);
            }
        }
        widest = Mathf.Max(widest, line);
        return widest * _textMesh.characterSize * 0.1f * _textMesh.transform.localScale.x;
    }

    private float Advance(char c)
    {
        float advance;
        if (_advances.TryGetValue(c, out advance))
            return advance;
        Font font = _textMesh.font;
        int size = _textMesh.fontSize > 0 ? _textMesh.fontSize : font != null ? font.fontSize : defaultFontSize;
        advance = size * 0.55f;
        CharacterInfo info;
        if (font != null)
        {
            font.RequestCharactersInTexture(c.ToString(), size, _textMesh.fontStyle);
            if (font.GetCharacterInfo(c, out info, size, _textMesh.fontStyle))
                advance = info.advance;
        }
        _advances[c] = advance;
        return advance;
    }
}
