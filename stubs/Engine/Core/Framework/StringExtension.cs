// Stand-in for the framework's string extensions (Telmetra.Framework.Engine.Extension).
namespace Telmetra.Framework.Engine.Extension
{
    public static class StringExtension
    {
        /// <summary>
        /// The text with its first character in upper case.
        /// </summary>
        public static string UpperFirst(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
