// Stand-in for the engine's outcome preview of a choice: what it would do to the actor's honour and standing.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    internal static class ChoiceOutcomes
    {
        public static IEnumerable<MoralActOutcomeView> GetMoralActOutcomes(World world, VisibleUpdate decision, ChoiceData choice)
        {
            if (decision.Data.FollowUp == UpdateRules.Petition)
            {
                bool isGranted = choice.Effect == UpdateRules.Grant;
                yield return new MoralActOutcomeView(isGranted ? MoralActType.ThouShalt : MoralActType.ThouShaltNot, 10, world.PlayerCharacter,
                    LazyText.Get(isGranted ? "Helping the needy is expected of a noble." : "Turning petitioners away is frowned upon."));
            }
        }

        public static IEnumerable<SocialStatusEventView> GetStatusEvents(World world, VisibleUpdate decision, ChoiceData choice)
        {
            if (choice.Effect == UpdateRules.Marry)
            {
                yield return new SocialStatusEventView(world.PlayerCharacter, 5, LazyText.Get("A good match raises the house's standing."));
            }
        }
    }
}
