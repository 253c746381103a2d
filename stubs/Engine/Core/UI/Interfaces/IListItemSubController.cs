// Stand-in for the engine's IListItemSubController: the engine-side logic behind one row of a list.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IListItemSubController : IControlSubController
    {
    }
}
