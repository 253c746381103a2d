// Stand-in for the engine's ITextElement: one piece of game text, optionally a link to an entity or a tooltip.
namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// One element of a LazyText. The front end renders an element with a ContextObject or a
    /// SubText as a link (entity) or a tooltipped word; an element with an Image as an icon.
    /// </summary>
    public interface ITextElement
    {
        /// <summary>The text shown for this element (may carry markup).</summary>
        string Text { get; }

        /// <summary>Tooltip text for this element, or null.</summary>
        LazyText SubText { get; }

        /// <summary>The entity view (or other object) this element refers to, or null.</summary>
        object ContextObject { get; }

        /// <summary>An icon shown instead of the text, or null.</summary>
        IImage Image { get; }
    }
}
