// Stand-in for the engine's MapModeView: one way of labelling the galaxy map (factions, wealth, unrest, rulers, opinions).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Simulation.Map
{
    /// <summary>
    /// A map mode: its button icon (text, tooltip and image), and for each star system the text
    /// and symbols it shows under the system's name.
    /// </summary>
    public class MapModeView
    {
        private readonly Func<StarSystemView, EntityView, LazyText> Text;
        private readonly Func<StarSystemView, EntityView, IEnumerable<ITextElement>> Icons;

        private MapModeView(string name, string iconID, string tooltip, Func<StarSystemView, EntityView, LazyText> text, Func<StarSystemView, EntityView, IEnumerable<ITextElement>> icons)
        {
            Icon = new SimpleTextElement(name, LazyText.Get(tooltip), null, new SimpleImage(iconID, ColorLibrary.TextNormal));
            Text = text;
            Icons = icons;
        }

        public ITextElement Icon { get; }

        /// <summary>The text under a system's name; focus is the entity in the left panel, or null.</summary>
        public LazyText GetText(StarSystemView starSystem, EntityView focus)
        {
            return starSystem.IsVisible ? Text(starSystem, focus) : LazyText.Get();
        }

        public IEnumerable<ITextElement> GetIcons(StarSystemView starSystem, EntityView focus)
        {
            return starSystem.IsVisible ? Icons(starSystem, focus) : new ITextElement[0];
        }

        internal static IList<MapModeView> CreateList(World world)
        {
            return new List<MapModeView>
            {
                new MapModeView("Factions", "diplomacy", "Who holds each system; a crown marks a faction's capital.",
                    (s, f) => s.Faction == null ? LazyText.Get() : LazyText.Get(World.Link(s.Faction)),
                    (s, f) => s.IsCapitalSystem
                        ? new[] { (ITextElement)new SimpleTextElement("Capital", LazyText.Get("Capital of ", World.Link(s.Faction)), s.Faction, new SimpleImage("icon_vassals", ColorLibrary.Yellow)) }
                        : new ITextElement[0]),
                new MapModeView("Rulers", "people", "Who rules each system.",
                    (s, f) => s.CurrentRuler == null ? LazyText.Get() : LazyText.Get(World.Link(s.CurrentRuler)),
                    (s, f) => s.CurrentRuler != null && s.CurrentRuler.House.IsPlayerHouse
                        ? new[] { (ITextElement)new SimpleTextElement("Your house", LazyText.Get(World.Link(s.CurrentRuler.House), " rules here."), s.CurrentRuler.House, new SimpleImage(s.CurrentRuler.House.Flag.EmblemID, s.CurrentRuler.House.Flag.PrimaryColor)) }
                        : new ITextElement[0]),
                new MapModeView("Wealth", "balance", "The credits each system yields a turn.",
                    (s, f) => s.IsPopulated ? LazyText.Get(GalaxyView.MoneyIcon, " ", s.BaseWealthGenerated.ToString("n0")) : LazyText.Get(),
                    (s, f) => new ITextElement[0]),
                new MapModeView("Unrest", "security", "How restless each system is; a mark over 50.",
                    (s, f) => s.IsPopulated ? LazyText.Get(s.Unrest.ToString("n0")) : LazyText.Get(),
                    (s, f) => s.Unrest > 50f
                        ? new[] { (ITextElement)new SimpleTextElement("Unrest", LazyText.Get("Unrest is high: ", s.Unrest.ToString("n0")), null, new SimpleImage("icon_mapnotification", ColorLibrary.Negative)) }
                        : new ITextElement[0]),
                new MapModeView("Opinions", "people", "What each ruler thinks of the character in focus (or of you).",
                    (s, f) => s.CurrentRuler == null ? LazyText.Get() : LazyText.Get().AppendColorCoded((float)Math.Round(s.CurrentRuler.ApprovalTo(f as CharacterView ?? world.PlayerCharacter) * 100f)),
                    (s, f) => new ITextElement[0]),
            };
        }
    }
}
