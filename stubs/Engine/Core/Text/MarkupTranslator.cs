// Stand-in for the engine's MarkupTranslator: turns the game's own text tags into TextMeshPro rich text.
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine.UI;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// Game text marks values with short tags; this rewrites them as colour tags:
    /// &lt;v&gt; a neutral value, &lt;av&gt; a gain, &lt;nv&gt; a loss or warning, &lt;h&gt; a
    /// highlighted name, &lt;cv&gt; a number coloured by its sign. &lt;help&gt;...&lt;/help&gt;
    /// holds help text, kept only while help tooltips are on.
    /// </summary>
    public static class MarkupTranslator
    {
        private static readonly Regex ColorCodedValue = new Regex("<cv>(.*?)</cv>", RegexOptions.Singleline);

        private static readonly Regex HelpSection = new Regex("<help>(.*?)</help>", RegexOptions.Singleline);

        private static readonly Regex Tags = new Regex("</?(v|av|nv|h)>");

        public static void Modify(TextBuilder textBuilder, bool showHelpTooltips)
        {
            string text = textBuilder.ToString();
            if (text.IndexOf('<') < 0)
            {
                return;
            }

            string result = HelpSection.Replace(text, m => showHelpTooltips ? m.Groups[1].Value : string.Empty);
            result = ColorCodedValue.Replace(result, m => "<#" + SignColor(m.Groups[1].Value).ToHex() + ">" + m.Groups[1].Value + "</color>");
            result = Tags.Replace(result, m => m.Value[1] == '/' ? "</color>" : "<#" + TagColor(m.Groups[1].Value).ToHex() + ">");

            if (result != text)
            {
                textBuilder.Clear().Append(result);
            }
        }

        private static Utility.RGBColor TagColor(string tag)
        {
            switch (tag)
            {
                case "av":
                    return ColorLibrary.Positive;
                case "nv":
                    return ColorLibrary.Negative;
                case "h":
                    return ColorLibrary.TextHighlighted;
                default:
                    return ColorLibrary.NeutralValue;
            }
        }

        /// <summary>
        /// Negative numbers in the loss colour, zero neutral, the rest in the gain colour.
        /// </summary>
        private static Utility.RGBColor SignColor(string value)
        {
            string plain = Regex.Replace(value, "<[^>]*>", string.Empty).Trim();
            if (plain.StartsWith("-") || plain.StartsWith("\u2212"))
            {
                return ColorLibrary.Negative;
            }

            double number;
            if (double.TryParse(plain.TrimStart('+'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number) && number == 0)
            {
                return ColorLibrary.NeutralValue;
            }

            return ColorLibrary.Positive;
        }
    }
}
