// Stand-in for the engine's LazyText formatting extensions (values in a given colour).
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Text
{
    public static class LazyTextAppendFormattedExtensions
    {
        /// <summary>
        /// Appends the values inside one colour tag.
        /// </summary>
        public static LazyText AppendInColor(this LazyText text, RGBColor color, params object[] values)
        {
            return text.Append("<#" + color.ToHex() + ">").Append(values).Append("</color>");
        }
    }
}
