// Stand-in for the engine's Feeling: one line of a feelings breakdown (opinion, happiness, emotions).
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;

namespace Telmetra.StarDynasties.Engine.Simulation.Emotion
{
    /// <summary>
    /// A named value from -1 to 1, made of the feelings in Children. As a text element it is the
    /// feeling's name with its value as tooltip and a token for its sign.
    /// </summary>
    public class Feeling : ITextElement
    {
        private static readonly IImage PositiveImage = new SimpleImage("feeling_positive", ColorLibrary.Positive);
        private static readonly IImage NegativeImage = new SimpleImage("feeling_negative", ColorLibrary.Negative);

        public Feeling(string text, float value, params Feeling[] children)
        {
            Text = LazyText.Get(text);
            Value = value;
            Children = children;
        }

        public LazyText Text { get; }

        public float Value { get; }

        public IList<Feeling> Children { get; }

        string ITextElement.Text => Text.ToString();

        LazyText ITextElement.SubText => LazyText.Get().AppendColorCoded((int)System.Math.Round(Value * 100f));

        object ITextElement.ContextObject => null;

        IImage ITextElement.Image => Value < 0f ? NegativeImage : PositiveImage;

        public override string ToString()
        {
            return Text.ToString();
        }
    }
}
