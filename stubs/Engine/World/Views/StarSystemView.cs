// Stand-in for the engine's StarSystemView: a star system on the map, its lanes, ruler and economy.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A star system: where it lies, which systems its lanes reach, who rules it and what it yields.
    /// </summary>
    public class StarSystemView : EntityView
    {
        internal StarSystemView(World world, StarSystemData data) : base(world)
        {
            Data = data;
        }

        internal StarSystemData Data { get; }

        #region EntityView

        public override string GetName(bool simple = false)
        {
            return Data.Name;
        }

        /// <summary>Known systems and those next to one the player's faction holds.</summary>
        public override bool IsVisible => Data.IsKnown || LinkedSystems.Any(s => s.Data.IsKnown && s.FactionEvenIfEmpty == World.PlayerCharacter.GetFaction());

        public override HouseView GetHouse() => CurrentRuler?.House;

        public override StarSystemView GetStarSystem() => this;

        public override FactionView GetFaction() => Faction;

        public override LeagueView GetLeague() => League;

        #endregion

        #region Map

        /// <summary>The system's place on the galaxy map, in map units (x right, y up).</summary>
        public System.Numerics.Vector2 Position => new System.Numerics.Vector2(Data.X, Data.Y);

        public IEnumerable<StarSystemView> LinkedSystems => Data.LinkedIDs.Select(World.System);

        /// <summary>Whether the update may show as a notification badge over this system.</summary>
        public bool CanShowMapNotification(VisibleUpdate update)
        {
            return update != null && Data.NotificationIDs.Contains(update.Data.ID);
        }

        public void ClearNotifications(IEnumerable<VisibleUpdate> updates)
        {
            foreach (VisibleUpdate update in updates.ToList())
            {
                Data.NotificationIDs.Remove(update.Data.ID);
            }
        }

        #endregion

        #region Rule

        public bool IsPopulated => Data.IsPopulated;

        public bool IsColonized => Data.IsColonized;

        /// <summary>The faction holding the system, null while it is not colonised.</summary>
        public FactionView Faction => Data.IsColonized ? FactionEvenIfEmpty : null;

        /// <summary>The faction whose territory the system lies in, colonised or not.</summary>
        public FactionView FactionEvenIfEmpty => World.Faction(Data.FactionID);

        public LeagueView League => FactionEvenIfEmpty?.League;

        /// <summary>The capital of the faction holding it: the first system the faction held.</summary>
        public bool IsCapitalSystem => Faction != null && Faction.Data.CapitalSystemID == Data.ID;

        public CharacterView CurrentRuler => World.Character(Data.RulerID);

        public CharacterView LegalRuler => CurrentRuler;

        public CharacterView Heir => World.Character(Data.HeirID);

        public CharacterView CurrentLeader => Faction?.CurrentLeader;

        #endregion

        #region Economy

        public int NumFunctionalInstallations => Data.Installations.Count(i => i.IsFunctional);

        public void AppendInstallations(IList<InstallationView> list)
        {
            foreach (InstallationData installation in Data.Installations)
            {
                list.Add(new InstallationView(installation));
            }
        }

        public float Unrest => Data.Unrest;

        public float BaseWealthGenerated => Data.IsPopulated ? Data.BaseWealth + 2f * NumFunctionalInstallations : 0f;

        public LazyText BaseWealthGeneratedTooltip => LazyText.Get("Base wealth ", Data.BaseWealth.ToString("n1"), ", plus 2 per working installation (", NumFunctionalInstallations.ToString(), ").");

        public float EffectiveTaxRate => Data.TaxRate;

        #endregion
    }
}
