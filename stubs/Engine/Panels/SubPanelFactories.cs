// Stand-in for the engine's list of entity sub-panels: the tabs of the character, house, star-system, faction and league panels.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal static class SubPanelFactories
    {
        /// <summary>
        /// New factories for a game's UIManager, in tab order. The names are the ones the front end
        /// and its tutorial select tabs by.
        /// </summary>
        public static IEnumerable<EntitySubPanelFactory> CreateList()
        {
            return new List<EntitySubPanelFactory>
            {
                new SubPanelFactory("Family", "people", "SubPanel.Family.Tooltip", typeof(CharacterView), typeof(FamilySubPanel)),
                new SubPanelFactory("Accounts", "balance", "SubPanel.Accounts.Tooltip", typeof(HouseView), typeof(AccountsSubPanel)),
                new SubPanelFactory("Claimants", "icon_importanceconcept", "SubPanel.Claimants.Tooltip", typeof(StarSystemView), typeof(ClaimantsSubPanel)),
                new SubPanelFactory("Rebellion Risk", "security", "SubPanel.RebellionRisk.Tooltip", typeof(StarSystemView), typeof(RebellionRiskSubPanel)),
                new SubPanelFactory("Systems", "icon_vassals", "SubPanel.Systems.Tooltip", typeof(FactionView), typeof(FactionSystemsSubPanel)),
                new SubPanelFactory("Factions", "diplomacy", "SubPanel.Factions.Tooltip", typeof(LeagueView), typeof(LeagueFactionsSubPanel)),
            };
        }
    }
}
