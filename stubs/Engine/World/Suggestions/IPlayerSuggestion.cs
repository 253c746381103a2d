// Stand-in for the engine's IPlayerSuggestion: a hint for the player, with the entities it points at.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Suggestions
{
    public interface IPlayerSuggestion
    {
        /// <summary>Stays the same for the same hint across turns.</summary>
        string Key { get; }

        /// <summary>The hint's icon, tooltip and the entity to move the camera to.</summary>
        ITextElement Icon { get; }

        IEnumerable<SuggestedInfoView> SuggestedInfos { get; }
    }
}
