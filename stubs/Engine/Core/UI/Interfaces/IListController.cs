// Stand-in for the engine's IListController: a scrolling list whose rows the engine fills, as the front end shows it for engine code.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IListController : IControlController
    {
        void ReloadData();

        float GetIndexOfTopRow();

        void ScrollToRow(float index);
    }
}
