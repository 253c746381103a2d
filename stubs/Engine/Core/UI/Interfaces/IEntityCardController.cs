// Stand-in for the engine's IEntityCardController: an entity's card, as the front end shows it for engine code.
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IEntityCardController : IControlController
    {
        void Set(EntityView entity, CharacterView contrastCharacter, WorldTime atTime);
    }
}
