// Stand-in for the engine's MoralityStatusConsequences: the tooltip text for moral outcomes and status events.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Morality
{
    public static class MoralityStatusConsequences
    {
        /// <summary>
        /// One line per outcome (its token and analysis) and per status event (a respect or
        /// disrespect icon per point and its description). Each line names its character when
        /// asked to, or when the lines are about more than one character.
        /// </summary>
        public static LazyText Get(IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList = null, bool forceShowActor = false)
        {
            bool showActor = forceShowActor || HasSeveralCharacters(outcomeList, eventList);
            LazyText text = LazyText.Get();
            for (int i = 0; i < outcomeList.Count; i++)
            {
                StartLine(text, showActor ? outcomeList[i].Actor : null);
                text.Append(outcomeList[i].Element, " ", outcomeList[i].Analysis);
            }

            if (eventList != null)
            {
                for (int i = 0; i < eventList.Count; i++)
                {
                    StartLine(text, showActor ? eventList[i].Character : null);
                    IImage icon = eventList[i].Strength < 0 ? SocialStatusEventView.EmbeddedDisrespectIcon : SocialStatusEventView.EmbeddedRespectIcon;
                    for (int j = 0; j < Math.Abs(eventList[i].Strength); j++)
                    {
                        text.Append(icon);
                    }

                    text.Append(" ", eventList[i].Description);
                }
            }

            return text;
        }

        private static void StartLine(LazyText text, CharacterView character)
        {
            if (!text.IsEmpty)
            {
                text.Append(Environment.NewLine);
            }

            if (character != null)
            {
                text.Append(character, ": ");
            }
        }

        private static bool HasSeveralCharacters(IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList)
        {
            CharacterView first = null;
            foreach (MoralActOutcomeView outcome in outcomeList)
            {
                first = first ?? outcome.Actor;
                if (outcome.Actor != first)
                {
                    return true;
                }
            }

            if (eventList != null)
            {
                foreach (SocialStatusEventView statusEvent in eventList)
                {
                    first = first ?? statusEvent.Character;
                    if (statusEvent.Character != first)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
