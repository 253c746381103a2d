// Stand-in for the engine's IDelayedText: text that takes time to build and is built on a worker thread.
namespace Telmetra.StarDynasties.Engine.Text
{
    public interface IDelayedText
    {
        /// <summary>
        /// Starts building the text on a worker thread; GeneratedText is set when it is done.
        /// </summary>
        void GenerateAsync();

        /// <summary>
        /// The built text, or null until it is ready.
        /// </summary>
        LazyText GeneratedText { get; }
    }
}
