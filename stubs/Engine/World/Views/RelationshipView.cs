// Stand-in for the engine's relationship of one character to another: the opinion and what it is made of.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Simulation.OpinionSys
{
    /// <summary>
    /// How one character feels about another: their own opinion, plus what reputation and
    /// kinship add.
    /// </summary>
    public class RelationshipView : ViewBase
    {
        private readonly CharacterView From;
        private readonly CharacterView To;

        internal RelationshipView(World world, CharacterView from, CharacterView to) : base(world)
        {
            From = from;
            To = to;
        }

        /// <summary>The parts of the opinion, largest first.</summary>
        public IEnumerable<Feeling> GetOpinionHierarchy()
        {
            var list = new List<Feeling>();
            float opinion;
            if (From.Data.Opinions.TryGetValue(To.Data.ID, out opinion))
            {
                list.Add(new Feeling("Personal opinion", opinion));
            }
            list.Add(new Feeling("Reputation", To.GeneralOpinion * 0.5f));
            if (From.House == To.House)
            {
                list.Add(new Feeling("Same house", 0.2f));
            }
            list.Sort((a, b) => System.Math.Abs(b.Value).CompareTo(System.Math.Abs(a.Value)));
            return list;
        }
    }
}
