// Stand-in for the engine's ExtraText: small sentence-building helpers.
using System.Collections.Generic;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Text
{
    public static class ExtraText
    {
        /// <summary>
        /// Joins items as a sentence series: "a", "a and b", "a, b and c". The word "and" is the
        /// text parameter Text.Series.And.
        /// </summary>
        public static string CreateSeriesSentencePart(IList<string> items)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(i == items.Count - 1 ? " " + Parameters.GetString("Text.Series.And") + " " : ", ");
                }

                builder.Append(items[i]);
            }

            return builder.ToString();
        }
    }
}
