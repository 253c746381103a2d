// Stand-in for the engine's TextContext: the situation a piece of game text is written for.
namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// Passed to the engine's Append...To methods; Default is text read outside any particular
    /// entity's point of view.
    /// </summary>
    public sealed class TextContext
    {
        public static readonly TextContext Default = new TextContext();

        private TextContext()
        {
        }
    }
}
