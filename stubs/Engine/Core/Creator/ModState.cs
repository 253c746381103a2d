// Stand-in for the engine's ModState: where a mod stands (local only, or its Steam Workshop status).
namespace Telmetra.StarDynasties.Engine.Creator
{
    public enum ModState
    {
        Invalid,
        Local,
        Unsubscribed,
        SubscribedUpdated,
        SubscribedPending
    }
}
