// Stand-in for the engine's LazyText: pooled game text made of elements (plain text, links, tooltips, icons).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// Game text as a list of elements. Plain strings and values become plain elements; entity
    /// views, tooltipped words and icons keep their own elements so that the front end can make
    /// links of them. Get takes one from the pool, Dispose returns it.
    /// </summary>
    public class LazyText : IDisposable
    {
        private static readonly ConcurrentBag<LazyText> Pool = new ConcurrentBag<LazyText>();

        private readonly List<ITextElement> Elements = new List<ITextElement>();

        private bool IsInPool;

        private LazyText()
        {
        }

        /// <summary>
        /// A pooled text holding the given parts in order; null parts are skipped.
        /// </summary>
        public static LazyText Get(params object[] parts)
        {
            LazyText text;
            if (!Pool.TryTake(out text))
            {
                text = new LazyText();
            }

            text.IsInPool = false;

            text.Append(parts);
            return text;
        }

        /// <summary>
        /// A new empty text (a fresh one each time, so a caller appending to it changes no other).
        /// </summary>
        public static LazyText Empty => Get();

        public IList<ITextElement> ElementList => Elements;

        public bool IsEmpty
        {
            get
            {
                for (int i = 0; i < Elements.Count; i++)
                {
                    if (Elements[i].Image != null || !string.IsNullOrEmpty(Elements[i].Text))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public LazyText Append(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Consecutive plain strings share one element, which keeps element lists short.
                int last = Elements.Count - 1;
                if (last >= 0 && Elements[last] is PlainElement plain)
                {
                    Elements[last] = new PlainElement(plain.Text + text);
                }
                else
                {
                    Elements.Add(new PlainElement(text));
                }
            }

            return this;
        }

        public LazyText Append(ITextElement element)
        {
            if (element != null)
            {
                Elements.Add(element);
            }

            return this;
        }

        public LazyText Append(LazyText text)
        {
            if (text != null)
            {
                // A copy first, so that appending a text to itself terminates.
                ITextElement[] elements = text.Elements.ToArray();
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i] is PlainElement plain)
                    {
                        Append(plain.Text);
                    }
                    else
                    {
                        Elements.Add(elements[i]);
                    }
                }
            }

            return this;
        }

        public LazyText Append(object part)
        {
            switch (part)
            {
                case null:
                    return this;
                case string s:
                    return Append(s);
                case LazyText text:
                    return Append(text);
                case ITextElement element:
                    return Append(element);
                case IImage image:
                    return Append(new SimpleTextElement(image.ID, null, null, image));
                case StringBuilder builder:
                    return Append(builder.ToString());
                default:
                    return Append(part.ToString());
            }
        }

        public LazyText Append(params object[] parts)
        {
            if (parts != null)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    Append(parts[i]);
                }
            }

            return this;
        }

        /// <summary>
        /// Appends a number marked as colour-coded: the front end colours it by its sign.
        /// </summary>
        public LazyText AppendColorCoded(float value)
        {
            return Append("<cv>", (value > 0 ? "+" : string.Empty) + value.ToString("0.##"), "</cv>");
        }

        /// <summary>
        /// The plain text of all elements, markup included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < Elements.Count; i++)
            {
                builder.Append(Elements[i].Text);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Clears the text and returns it to the pool; the caller must not use it afterwards.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose must not put the same text in the pool twice.
            if (!IsInPool)
            {
                IsInPool = true;
                Elements.Clear();
                Pool.Add(this);
            }
        }

        /// <summary>
        /// A run of plain text.
        /// </summary>
        private sealed class PlainElement : ITextElement
        {
            public PlainElement(string text)
            {
                Text = text;
            }

            public string Text { get; }

            public LazyText SubText => null;

            public object ContextObject => null;

            public IImage Image => null;
        }
    }
}
