// Stand-in for the engine's hints: what the player might look at next, from the state of their house.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    internal static class SuggestionRules
    {
        public static IEnumerable<IPlayerSuggestion> GetSuggestions(World world)
        {
            var list = new List<IPlayerSuggestion>();
            CharacterView pc = world.PlayerCharacter;

            CharacterView heir = pc.House.Heir;
            if (heir != null && heir.IsAlive && heir.IsAdult && !heir.IsMarried)
            {
                list.Add(new Suggestion("UnmarriedHeir", "people", "Your heir " + heir.GetName() + " is of age and unmarried.", typeof(FamilySubPanel), heir));
            }

            List<StarSystemView> restless = pc.GetFaction().Systems.Where(s => s.Unrest > 50f).ToList();
            if (restless.Count > 0)
            {
                list.Add(new Suggestion("HighUnrest", "security", "Unrest is high in " + string.Join(", ", restless.Select(s => s.GetName())) + ".", typeof(RebellionRiskSubPanel), restless.ToArray()));
            }

            List<StarSystemView> unsettled = world.Systems.Where(s => !s.IsColonized && s.LinkedSystems.Any(l => l.Faction == pc.GetFaction())).ToList();
            if (unsettled.Count > 0 && pc.Wealth >= 100f)
            {
                list.Add(new Suggestion("ColonySite", "balance", "You can afford to settle a free system next to yours.", null, unsettled.ToArray()));
            }

            if (pc.ActionPoints > 0)
            {
                list.Add(new Suggestion("UnusedActionPoints", "contexttree", "You have " + pc.ActionPoints + " action points left this turn.", null, pc));
            }
            return list;
        }

        /// <summary>
        /// A hint by key, pointing at one or more entities, and at the sub-panel of theirs to open if
        /// any; the first entity is where the camera goes.
        /// </summary>
        private sealed class Suggestion : IPlayerSuggestion
        {
            private readonly EntityView[] Entities;
            private readonly System.Type[] InfoSequence;

            public Suggestion(string key, string iconID, string tooltip, System.Type subPanel, params EntityView[] entities)
            {
                Key = key;
                Entities = entities;
                InfoSequence = subPanel == null ? new System.Type[0] : new[] { subPanel };
                Icon = new SimpleTextElement(key, LazyText.Get(tooltip), entities[0], new SimpleImage(iconID, ColorLibrary.UIHighlighted));
            }

            public string Key { get; }

            public ITextElement Icon { get; }

            public IEnumerable<SuggestedInfoView> SuggestedInfos => Entities.Select(e => new SuggestedInfoView(e, InfoSequence)).ToList();
        }
    }
}
