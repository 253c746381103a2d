// Stand-in for the engine's SocialStatusEventView: a gain or loss of respect for a character.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.SocialStatus
{
    public class SocialStatusEventView
    {
        public static readonly ITextElement StatusEventPositiveElement = new SimpleTextElement("Respect", LazyText.Get("Gains respect."), null, new SimpleImage("status_respect", ColorLibrary.Positive));
        public static readonly ITextElement StatusEventNegativeElement = new SimpleTextElement("Disrespect", LazyText.Get("Loses respect."), null, new SimpleImage("status_disrespect", ColorLibrary.Negative));

        /// <summary>Small icons written into tooltip text, one per point of strength.</summary>
        public static readonly IImage EmbeddedRespectIcon = new SimpleImage("status_respect_small", ColorLibrary.Positive);
        public static readonly IImage EmbeddedDisrespectIcon = new SimpleImage("status_disrespect_small", ColorLibrary.Negative);

        /// <param name="strength">Points of respect gained, or lost when negative.</param>
        public SocialStatusEventView(CharacterView character, int strength, LazyText description)
        {
            Character = character;
            Strength = strength;
            Description = description;
        }

        public CharacterView Character { get; }

        public int Strength { get; }

        public LazyText Description { get; }
    }
}
