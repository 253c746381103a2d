// Stand-in for the engine's SecretView: a secret the player knows, who did it, to whom, and how hard it is to reveal.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A secret: a misdeed of its perpetrators against its victims. Revealing it is a favour to
    /// the victims and a blow to the perpetrators; a perpetrator cannot reveal their own secret.
    /// </summary>
    public class SecretView : ViewBase
    {
        public static readonly ITextElement CannotBeRevealedElement = new SimpleTextElement("[Unrevealable]", LazyText.Get("Nobody can reveal this secret any more."));

        public static readonly ITextElement CannotBeRevealedByYouElement = new SimpleTextElement("[Not by you]", LazyText.Get("You are among its perpetrators, so you cannot reveal it."));

        internal SecretView(World world, SecretData data) : base(world)
        {
            Data = data;
        }

        internal SecretData Data { get; }

        /// <summary>The player knows secrets they took part in or suffered, and those found out.</summary>
        internal bool IsKnown => Data.IsRevealed || Perpetrators.Concat(Victims).Any(c => c.House == World.PlayerCharacter.House) || Data.Difficulty < 0.5f;

        public IEnumerable<CharacterView> Perpetrators => Data.PerpetratorIDs.Select(World.Character).Where(c => c != null);

        public IEnumerable<CharacterView> Victims => Data.VictimIDs.Select(World.Character).Where(c => c != null);

        public bool IsRevealable => !Data.IsRevealed && Perpetrators.Any(c => c.IsAlive);

        public bool CanReveal(CharacterView character)
        {
            return IsRevealable && !Perpetrators.Contains(character);
        }

        public bool IsUnrevealedAndVisibleToAnyNonPerpetrator => !Data.IsRevealed && Victims.Any();

        public LazyText GetAwarenessReport()
        {
            LazyText text = LazyText.Get("Known to:");
            foreach (CharacterView victim in Victims)
            {
                text.Append(System.Environment.NewLine, World.Link(victim));
            }
            return text;
        }

        /// <summary>What revealing the secret does to a perpetrator's standing.</summary>
        public void AppendOutcomes(CharacterView perpetrator, IList<MoralActOutcomeView> list)
        {
            if (Perpetrators.Contains(perpetrator))
            {
                list.Add(new MoralActOutcomeView(MoralActType.Crime, (int)(Data.Difficulty * 50f) + 10, perpetrator, World.Expand(Data.Description)));
            }
        }

        public LazyText DifficultyRules => Data.Difficulty > 0.7f ? LazyText.Get("Its perpetrators guard it well: revealing it takes a skilled spymaster.") : null;

        public ITextElement EffectiveDiscoveryDifficulty
        {
            get
            {
                string level = Data.Difficulty > 0.7f ? "Hard" : Data.Difficulty > 0.4f ? "Moderate" : "Easy";
                return new SimpleTextElement(level, LazyText.Get("Discovery difficulty: ", (Data.Difficulty * 100f).ToString("n0"), "%"));
            }
        }

        public LazyText ChanceText => LazyText.Get(((1f - Data.Difficulty) * 100f).ToString("n0"), "%");

        /// <summary>The secret in words, with its characters' names.</summary>
        public override string ToString()
        {
            return World.Expand(Data.Description).ToString();
        }
    }
}
