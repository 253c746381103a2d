/*
 * Shows moral act outcomes and social status events as one row of token images with a shared
 * tooltip. Set counts tokens of each kind with the two static Calculate methods and sizes the
 * TokenRow to the total. It then writes the moral tokens from index 0 and the status tokens
 * directly after them. Awake builds the tooltip controller and the token row, so
 * InitializeCombinedOutcomeStatusEventControl has to run after it and before Set.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.OpinionSys;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using UnityEngine;

    // A combined outcome and event control that takes the tokens from those sources, and combines them into a single list.
    internal class CombinedOutcomeStatusEventControl : PooledBehaviour
    {
        private TooltipController TooltipController;
        private bool ForceShowActor;

        private TokenRow TokenRow;

        public CombinedOutcomeStatusEventControl()
        {
        }

        private void Awake()
        {
            name = "Combined Outcome and Status Event Control";

            // Adds a RectTransform only when the object has none, so the stretched child TokenRow
            // has a UI rect to fill.
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            TooltipController = gameObject.AddComponent<TooltipController>();

            TokenRow = UIFactory.CreateWithComponent<TokenRow>(gameObject);
            // Stretches the token row over the whole of this control.
            UIFactory.SetCustomStretch(TokenRow.gameObject, 0f, 0f, 1f, 1f);
        }

        public void InitializeCombinedOutcomeStatusEventControl(GameManager gameManager, Vector2 size, float maxTokenSpacing, bool forceShowActor, TokenRow.AlignmentType align = TokenRow.AlignmentType.Left)
        {
            ForceShowActor = forceShowActor;
            
            TooltipController.InitializeTooltipController(gameManager);
            TokenRow.InitializeTokenRow(size, maxTokenSpacing, align, false);
        }
        
        public void Set(IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList)
        {
            int numShaltNot, numCrime, numFavour, numShalt, numBalance, numMoralTokens;
            CalculateNumMoralTokens(outcomeList, out numShaltNot, out numCrime, out numFavour, out numShalt, out numBalance, out numMoralTokens);

            int numRespect, numDisrespect, numStatusTokens;
            CalculateNumStatusTokens(eventList, out numRespect, out numDisrespect, out numStatusTokens);

            var totalTokens = numMoralTokens + numStatusTokens;
            // The row is sized once for both groups. Moral tokens take indices 0 to
            // numMoralTokens-1, and status tokens start at numMoralTokens.
            TokenRow.PrepTokens(totalTokens);
            SetMoralTokens(numShaltNot, numCrime, numFavour, numShalt, numBalance, 0);
            SetStatusTokens(numRespect, numDisrespect, numMoralTokens);
            // The tooltip is built from the same two lists, so its text covers exactly what the
            // tokens count.
            var tooltipText = MoralityStatusConsequences.Get(outcomeList, eventList, ForceShowActor);
            TooltipController.SetTooltipText(gameObject, tooltipText);
        }

        /// <summary>
        /// A zero-strength outcome adds one balance token. Any other outcome adds |InitialStrength|
        /// tokens of its act type, and an act type outside the four branches adds nothing. Example:
        /// ThouShaltNot -2, Favour 3 and one zero-strength outcome give numShaltNot 2, numFavour 3,
        /// numBalance 1 and numMoralTokens 6.
        /// </summary>
        public static void CalculateNumMoralTokens(IList<MoralActOutcomeView> outcomeList, out int numShaltNot, out int numCrime, out int numFavour, out int numShalt, out int numBalance, out int numMoralTokens)
        {
            numShaltNot = 0;
            numCrime = 0;
            numFavour = 0;
            numShalt = 0;
            numBalance = 0;
            for (var i = 0; i < outcomeList.Count; i++)
            {
                var outcome = outcomeList[i];
                if (outcome.InitialStrength == 0)
                {
                    numBalance++;
                }
                else if (outcome.ActType == MoralActType.ThouShaltNot)
                {
                    numShaltNot += Math.Abs(outcome.InitialStrength);
                }
                else if (outcome.ActType == MoralActType.Crime)
                {
                    numCrime += Math.Abs(outcome.InitialStrength);
                }
                else if (outcome.ActType == MoralActType.Favour)
                {
                    numFavour += Math.Abs(outcome.InitialStrength);
                }
                else if (outcome.ActType == MoralActType.ThouShalt)
                {
                    numShalt += Math.Abs(outcome.InitialStrength);
                }
            }

            numMoralTokens = numShaltNot + numCrime + numFavour + numShalt + numBalance;

            // If the list has entries but counted no tokens, which happens only when every outcome
            // has a nonzero strength and an act type outside the four branches, one balance token
            // is still shown. An empty list stays at zero.
            if (numMoralTokens == 0 && outcomeList.Count > 0)
            {
                numBalance = numMoralTokens = 1;
            }
        }

        /// <summary>
        /// Negative strengths count as disrespect tokens by magnitude, and zero or positive
        /// strengths count as respect tokens, so a zero adds nothing. Example: strengths -2, 1 and
        /// 0 give numRespect 1, numDisrespect 2 and numStatusTokens 3.
        /// </summary>
        public static void CalculateNumStatusTokens(IList<SocialStatusEventView> eventList, out int numRespect, out int numDisrespect, out int numStatusTokens)
        {
            numRespect = 0;
            numDisrespect = 0;
            for (var i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].Strength < 0)
                {
                    numDisrespect += Math.Abs(eventList[i].Strength);
                }
                else
                {
                    numRespect += eventList[i].Strength;
                }

            }
            numStatusTokens = numRespect + numDisrespect;
        }

        /// <summary>
        /// Writes consecutive runs starting at imageOffset, in the fixed order ShaltNot, Crime,
        /// Favour, Shalt, Balance. Example from offset 0 with 2 ShaltNot, 3 Favour and 1 Balance:
        /// indices 0-1 get ShaltNot, 2-4 Favour and 5 Balance.
        /// </summary>
        private void SetMoralTokens(int numShaltNot, int numCrime, int numFavour, int numShalt, int numBalance, int imageOffset)
        {
            var index = imageOffset;

            for (var i = 0; i < numShaltNot; i++)
            {
                TokenRow.SetToken(i+index, MoralActOutcomeView.ThouShaltNotElement.Image);
            }

            index = index + numShaltNot;
            for (var i = 0; i < numCrime; i++)
            {
                TokenRow.SetToken(i+index, MoralActOutcomeView.CrimeElement.Image);
            }

            index = index + numCrime;
            for (var i = 0; i < numFavour; i++)
            {
                TokenRow.SetToken(i+index, MoralActOutcomeView.FavourElement.Image);
            }

            index = index + numFavour;
            for (var i = 0; i < numShalt; i++)
            {
                TokenRow.SetToken(i+index, MoralActOutcomeView.ThouShaltElement.Image);
            }

            index = index + numShalt;
            for (var i = 0; i < numBalance; i++)
            {
                TokenRow.SetToken(i + index, MoralActOutcomeView.BalanceElement.Image);
            }
            
            index = index + numBalance;
        }

        /// <summary>
        /// Same run scheme as SetMoralTokens: respect tokens first from imageOffset, then
        /// disrespect tokens.
        /// </summary>
        private void SetStatusTokens(int numRespect, int numDisrespect, int imageOffset)
        {
            var index = imageOffset;

            for (var i = 0; i < numRespect; i++)
            {
                TokenRow.SetToken(i+index, SocialStatusEventView.StatusEventPositiveElement.Image);
            }

            index = index + numRespect;
            for (var i = 0; i < numDisrespect; i++)
            {
                TokenRow.SetToken(i+index, SocialStatusEventView.StatusEventNegativeElement.Image);
            }

            index = index + numDisrespect;
        }
    }
