// Stand-in for the engine's TextBuilder: a pooled string builder the front end fills with rich text.
using System;
using System.Collections.Concurrent;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// A pooled StringBuilder wrapper: Get takes one from the pool, Dispose clears it and returns it.
    /// </summary>
    public class TextBuilder : IDisposable
    {
        private static readonly ConcurrentBag<TextBuilder> Pool = new ConcurrentBag<TextBuilder>();

        private bool IsInPool;

        private TextBuilder()
        {
        }

        public static TextBuilder Get()
        {
            TextBuilder builder;
            if (!Pool.TryTake(out builder))
            {
                builder = new TextBuilder();
            }

            builder.IsInPool = false;
            return builder;
        }

        /// <summary>
        /// The characters built so far.
        /// </summary>
        public StringBuilder Buffer { get; } = new StringBuilder();

        public int Length => Buffer.Length;

        public char this[int index] => Buffer[index];

        public TextBuilder Append(string text)
        {
            Buffer.Append(text);
            return this;
        }

        public TextBuilder Append(StringBuilder text)
        {
            Buffer.Append(text);
            return this;
        }

        /// <summary>
        /// Appends count characters of another builder, from start.
        /// </summary>
        public TextBuilder Append(TextBuilder text, int start, int count)
        {
            Buffer.Append(text.Buffer, start, count);
            return this;
        }

        public TextBuilder Remove(int start, int length)
        {
            Buffer.Remove(start, length);
            return this;
        }

        public TextBuilder Clear()
        {
            Buffer.Clear();
            return this;
        }

        public override string ToString()
        {
            return Buffer.ToString();
        }

        public void Dispose()
        {
            if (!IsInPool)
            {
                IsInPool = true;
                Buffer.Clear();
                Pool.Add(this);
            }
        }
    }
}
