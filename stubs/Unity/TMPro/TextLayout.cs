// Stand-in for TextMeshPro's text parsing and layout: strips rich-text tags, finds links, and estimates line breaks and sizes (0.5 em per character, 1.2 em per line).
using System;
using System.Collections.Generic;
using System.Text;

namespace TMPro
{
    internal sealed class TextLayout
    {
        internal string Visible = string.Empty;
        internal readonly List<TMP_LinkInfo> Links = new List<TMP_LinkInfo>();

        /// <summary>Visible text with its links: tags are dropped, &lt;br&gt; becomes a line break.</summary>
        internal static TextLayout Parse(string text, bool richText)
        {
            TextLayout layout = new TextLayout();

            if (string.IsNullOrEmpty(text))
            {
                return layout;
            }

            if (!richText)
            {
                layout.Visible = text;
                return layout;
            }

            StringBuilder visible = new StringBuilder();
            string openId = null;
            int openStart = 0;

            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                int nextOpen = text.IndexOf('<', i + 1);

                if (close < 0 || (nextOpen >= 0 && nextOpen < close))
                {
                    visible.Append(text[i]);
                    continue;
                }

                string tag = text.Substring(i + 1, close - i - 1).Trim();
                i = close;

                // Every tag is dropped whether or not it is known, and only link and br take
                // effect; TextMesh Pro shows a tag it does not recognize as text and applies style
                // tags such as b.
                if (tag == "link" || tag.StartsWith("link="))
                {
                    openId = tag.Length > 5 ? tag.Substring(5).Trim('"', '\'') : string.Empty;
                    openStart = visible.Length;
                }
                else if (tag == "/link" && openId != null)
                {
                    layout.Links.Add(new TMP_LinkInfo(openId, visible.ToString(openStart, visible.Length - openStart), openStart));
                    openId = null;
                }
                else if (tag == "br")
                {
                    visible.Append('\n');
                }
            }

            layout.Visible = visible.ToString();
            return layout;
        }

        /// <summary>Greedy word wrap at the width in characters (none when it is not positive): start and length of each line.</summary>
        internal static List<(int, int)> Lines(string visible, float widthInCharacters)
        {
            List<(int, int)> lines = new List<(int, int)>();
            int maxColumns = widthInCharacters > 0 && !float.IsInfinity(widthInCharacters) ? Math.Max(1, (int)Math.Floor(widthInCharacters + 0.001f)) : int.MaxValue;
            int start = 0;

            while (start <= visible.Length)
            {
                int end = visible.IndexOf('\n', start);
                end = end < 0 ? visible.Length : end;

                int lineStart = start;

                while (end - lineStart > maxColumns)
                {
                    int breakAt = visible.LastIndexOf(' ', lineStart + maxColumns, maxColumns);
                    int length = breakAt > lineStart ? breakAt - lineStart : maxColumns;
                    lines.Add((lineStart, length));
                    lineStart += length;

                    while (lineStart < end && visible[lineStart] == ' ')
                    {
                        lineStart++;
                    }
                }

                lines.Add((lineStart, end - lineStart));
                start = end + 1;
            }

            return lines;
        }
    }
}
