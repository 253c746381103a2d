// Stand-in for the engine's LazyText append helpers (neutral values, tooltipped words).
namespace Telmetra.StarDynasties.Engine.Text
{
    public static class LazyTextAppendExtensions
    {
        /// <summary>
        /// Appends a value marked as neutral (&lt;v&gt;), shown in the neutral value colour.
        /// </summary>
        public static LazyText AppendNeutral(this LazyText text, object value)
        {
            return text.Append("<v>").Append(value).Append("</v>");
        }

        /// <summary>
        /// Appends a word that shows the tooltip when hovered.
        /// </summary>
        public static LazyText AppendWithTooltipText(this LazyText text, string word, LazyText tooltip)
        {
            return text.Append(new SimpleTextElement(word, tooltip));
        }
    }
}
