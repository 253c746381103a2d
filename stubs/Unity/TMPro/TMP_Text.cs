// Stand-in for TextMeshPro text (TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo): keeps text and style, parses rich-text links and estimates sizes from character count and font size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        private readonly string Id;
        private readonly string Text;
        internal readonly int FirstCharacter;

        internal TMP_LinkInfo(string id, string text, int firstCharacter)
        {
            Id = id;
            Text = text;
            FirstCharacter = firstCharacter;
        }

        internal int Length => Text?.Length ?? 0;

        public string GetLinkID()
        {
            return Id;
        }

        public string GetLinkText()
        {
            return Text;
        }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string TextValue;
        private TextLayout Parsed;

        public string text
        {
            get { return TextValue; }
            set { TextValue = value; Parsed = null; }
        }

        public bool richText { get; set; } = true;

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36;

        public float fontSizeMin { get; set; } = 18;

        public float fontSizeMax { get; set; } = 72;

        public bool enableAutoSizing { get; set; }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public TextOverflowModes overflowMode { get; set; }

        public TMP_SpriteAsset spriteAsset { get; set; }

        public float lineSpacing { get; set; }

        /// <summary>Extra space between characters, in em/100; the size estimate adds it to each character.</summary>
        public float characterSpacing { get; set; }

        /// <summary>Extra space between words, in em/100.</summary>
        public float wordSpacing { get; set; }

        public bool extraPadding { get; set; }

        /// <summary>Left, top, right, bottom.</summary>
        public Vector4 margin { get; set; }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(StringBuilder sourceText)
        {
            text = sourceText?.ToString();
        }

        /// <summary>Sizes are estimated when read, so there is nothing to rebuild.</summary>
        public void ForceMeshUpdate()
        {
        }

        private TextLayout Layout => Parsed ?? (Parsed = TextLayout.Parse(TextValue, richText));

        /// <summary>The text as shown: rich-text tags removed.</summary>
        internal string VisibleText => Layout.Visible;

        public TMP_TextInfo textInfo
        {
            get
            {
                TextLayout layout = Layout;
                return new TMP_TextInfo
                {
                    linkInfo = layout.Links.ToArray()
                };
            }
        }

        /// <summary>True when the overflow mode cuts text and the lines need more height than the rect has.</summary>
        public bool isTextTruncated
        {
            get
            {
                if (overflowMode == TextOverflowModes.Overflow || overflowMode == TextOverflowModes.Masking || overflowMode == TextOverflowModes.ScrollRect)
                {
                    return false;
                }

                return !Fits(EffectiveFontSize);
            }
        }

        public Bounds bounds
        {
            get
            {
                Rect r = rectTransform.rect;
                Vector2 size = Measure(VisibleText, r.width, EffectiveFontSize);
                return new Bounds { extents = new Vector3(size.x / 2, size.y / 2, 0) };
            }
        }

        /// <summary>Width on one line per paragraph; height wrapped at the current width.</summary>
        public Vector2 GetPreferredValues()
        {
            return new Vector2(Measure(VisibleText, 0, fontSize).x, Measure(VisibleText, rectTransform.rect.width, fontSize).y);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return Measure(VisibleText, width, fontSize);
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            return Measure(TextLayout.Parse(text, richText).Visible, width, fontSize);
        }

        private float CharacterWidth(float size) => 0.5f * size + characterSpacing / 100f * size;

        private float LineHeight(float size) => 1.2f * size + lineSpacing / 100f * size;

        /// <summary>Size of the text wrapped at the given width (margins included; no wrapping when width is not positive).</summary>
        private Vector2 Measure(string visible, float width, float size)
        {
            if (string.IsNullOrEmpty(visible))
            {
                return new Vector2(margin.x + margin.z, margin.y + margin.w);
            }

            float inner = width > 0 ? width - margin.x - margin.z : 0;
            List<(int, int)> lines = TextLayout.Lines(visible, inner > 0 ? inner / CharacterWidth(size) : 0);
            float longest = lines.Max(l => l.Item2) * CharacterWidth(size);
            return new Vector2(longest + margin.x + margin.z, lines.Count * LineHeight(size) + margin.y + margin.w);
        }

        private List<(int, int)> LinesInRect(string visible, float size)
        {
            float inner = rectTransform.rect.width - margin.x - margin.z;
            return TextLayout.Lines(visible, inner > 0 ? inner / CharacterWidth(size) : 0);
        }

        private bool Fits(float size)
        {
            Rect r = rectTransform.rect;

            if (r.height <= 0 || r.width <= 0 || VisibleText.Length == 0)
            {
                return true;
            }

            return Measure(VisibleText, r.width, size).y <= r.height + 0.01f;
        }

        /// <summary>With auto-sizing, the largest whole size from fontSizeMax down to fontSizeMin that fits.</summary>
        private float EffectiveFontSize
        {
            get
            {
                if (!enableAutoSizing)
                {
                    return fontSize;
                }

                float size = fontSizeMax;

                while (size > fontSizeMin && !Fits(size))
                {
                    size = Math.Max(fontSizeMin, size - 1);
                }

                return size;
            }
        }

        /// <summary>Screen position of the centre of the link's first character, from the estimated layout (left and top aligned).</summary>
        internal Vector2 LinkPosition(int link)
        {
            return CharacterBox(Layout.Links[link].FirstCharacter).center;
        }

        /// <summary>The index of the link whose characters hold the screen point, or -1.</summary>
        internal int LinkAt(Vector2 screenPoint)
        {
            List<TMP_LinkInfo> links = Layout.Links;

            for (int link = 0; link < links.Count; link++)
            {
                for (int c = links[link].FirstCharacter; c < links[link].FirstCharacter + links[link].Length; c++)
                {
                    if (CharacterBox(c).Contains(screenPoint))
                    {
                        return link;
                    }
                }
            }

            return -1;
        }

        internal int LinkIndex(string linkText)
        {
            return Layout.Links.FindIndex(l => l.GetLinkText().Trim() == linkText);
        }

        private Rect CharacterBox(int index)
        {
            float size = EffectiveFontSize;
            List<(int, int)> lines = LinesInRect(VisibleText, size);
            int line = Math.Max(0, lines.FindLastIndex(l => l.Item1 <= index));
            int column = index - lines[line].Item1;
            Rect r = rectTransform.rect;
            Vector3 origin = rectTransform.WorldOrigin();
            Vector3 scale = rectTransform.WorldScale();
            float left = r.xMin + margin.x + column * CharacterWidth(size);
            float top = r.yMax - margin.y - line * LineHeight(size);
            return new Rect(origin.x + left * scale.x, origin.y + (top - LineHeight(size)) * scale.y, CharacterWidth(size) * scale.x, LineHeight(size) * scale.y);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_FontAsset : UnityEngine.Object
    {
        internal TMP_FontAsset()
        {
        }
    }

    public class TMP_SpriteAsset : UnityEngine.Object
    {
        internal TMP_SpriteAsset()
        {
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under the position (screen pixels; a null camera means an overlay canvas), or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return text.LinkAt(new Vector2(position.x, position.y));
        }
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
        MidlineLeft = 4097,
        Midline = 4098,
        MidlineRight = 4100,
        MidlineJustified = 4104
    }

    public enum TextOverflowModes
    {
        Overflow,
        Ellipsis,
        Masking,
        Truncate,
        ScrollRect,
        Page,
        Linked
    }
}
