// Stand-in for the engine's MoralActOutcomeView: how a character's act is judged morally.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Morality
{
    public class MoralActOutcomeView
    {
        /// <summary>The tokens the front end shows for each kind of act; Balance is an act that weighs nothing.</summary>
        public static readonly ITextElement ThouShaltNotElement = new SimpleTextElement("Thou Shalt Not", LazyText.Get("Broke a rule everyone holds."), null, new SimpleImage("moral_thoushaltnot", ColorLibrary.Red3));
        public static readonly ITextElement CrimeElement = new SimpleTextElement("Crime", LazyText.Get("Wronged someone."), null, new SimpleImage("moral_crime", ColorLibrary.Negative));
        public static readonly ITextElement FavourElement = new SimpleTextElement("Favour", LazyText.Get("Did someone good."), null, new SimpleImage("moral_favour", ColorLibrary.Positive));
        public static readonly ITextElement ThouShaltElement = new SimpleTextElement("Thou Shalt", LazyText.Get("Kept a duty everyone expects."), null, new SimpleImage("moral_thoushalt", ColorLibrary.Yellow));
        public static readonly ITextElement BalanceElement = new SimpleTextElement("Balance", LazyText.Get("Neither good nor bad."), null, new SimpleImage("moral_balance", ColorLibrary.NeutralValue));

        /// <param name="initialStrength">How much the act weighs; its sign says for or against the actor.</param>
        public MoralActOutcomeView(MoralActType actType, int initialStrength, CharacterView actor, LazyText analysis)
        {
            ActType = actType;
            InitialStrength = initialStrength;
            Actor = actor;
            Analysis = analysis;
        }

        public MoralActType ActType { get; }

        public int InitialStrength { get; }

        public CharacterView Actor { get; }

        /// <summary>Why the act counts so, for tooltips.</summary>
        public LazyText Analysis { get; }

        /// <summary>The token that stands for this outcome.</summary>
        internal ITextElement Element
        {
            get
            {
                if (InitialStrength == 0)
                {
                    return BalanceElement;
                }

                switch (ActType)
                {
                    case MoralActType.Crime:
                        return CrimeElement;
                    case MoralActType.Favour:
                        return FavourElement;
                    case MoralActType.ThouShalt:
                        return ThouShaltElement;
                    default:
                        return ThouShaltNotElement;
                }
            }
        }
    }
}
