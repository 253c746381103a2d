// Stand-in for the engine's DisposableEventHandler: an event handler whose pooled arguments the raiser disposes afterwards.
namespace Telmetra.StarDynasties.Engine.Memory
{
    /// <summary>
    /// Handlers must not keep the arguments: the raiser may dispose them (back to their pool)
    /// once every handler has run.
    /// </summary>
    public delegate void DisposableEventHandler<in T>(object sender, T eventArgs);
}
