// Stand-in for the engine's SimpleTextElement: a text element with optional tooltip, entity and icon.
namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// A text element built from its parts.
    /// </summary>
    public class SimpleTextElement : ITextElement
    {
        /// <summary>
        /// contextObject (an entity view) makes the element a link; image shows an icon.
        /// </summary>
        public SimpleTextElement(string text, LazyText subText = null, object contextObject = null, IImage image = null)
        {
            Text = text ?? string.Empty;
            SubText = subText;
            ContextObject = contextObject;
            Image = image;
        }

        public string Text { get; }

        public LazyText SubText { get; }

        public object ContextObject { get; }

        public IImage Image { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}
