/*
 * Draws a row of small token images summarising a set of moral act outcomes, one token per point
 * of strength, plus a tooltip listing each outcome's analysis. Set counts tokens per act type and
 * positions them left-to-right or right-to-left. It then assigns images in a fixed type order and
 * rebuilds the tooltip. Token images are kept between calls: extra ones are created when needed
 * and surplus ones are hidden rather than destroyed. InitializeSimpleOutcomeControl must run
 * before Set, since it supplies the size and spacing Set lays out with.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class SimpleOutcomeControl : PooledBehaviour {
	private TooltipController TooltipController;
	private List<Image> TokenImageList = new List<Image>();
	private Vector2 Size;
	private float MaxTokenSpacing;
	private bool AddTooltipTitle;
	/// <summary>
	/// When false, tokens are laid out from the right edge toward the left.
	/// </summary>
	private bool IsLeftToRight;

	public SimpleOutcomeControl() {
	}

	private void Awake() {
		name = "Simple Outcome (Uninitialized)";
		if (gameObject.GetComponent<RectTransform>() == null) {
			gameObject.AddComponent<RectTransform>();
		}
		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeSimpleOutcomeControl(GameManager gameManager, Vector2 size, float maxTokenSpacing, bool addTooltipTitle, bool isLeftToRight = true) {
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		AddTooltipTitle = addTooltipTitle;
		IsLeftToRight = isLeftToRight;
		TooltipController.InitializeTooltipController(gameManager);
	}

	public void Set(IEnumerable<MoralActOutcomeView> outcomes) {
		// Each type's strengths are summed first and the absolute value taken afterwards. Outcomes
		// of strength 0 each add one balance token. For example, a Crime of -2 and a Favour of 1
		// give 3 tokens.
		int thouShaltNot = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.ThouShaltNot).Sum(o => o.InitialStrength));
		int crime = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.Crime).Sum(o => o.InitialStrength));
		int favour = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.Favour).Sum(o => o.InitialStrength));
		int thouShalt = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.ThouShalt).Sum(o => o.InitialStrength));
		int balance = outcomes.Count(o => o.InitialStrength == 0);
		int numTokens = thouShaltNot + crime + favour + thouShalt + balance;
		// If outcomes exist but yield no tokens, one balance token is shown. An empty sequence
		// yields zero tokens, so every token is hidden.
		if (numTokens == 0 && outcomes.Any()) {
			balance = 1;
			numTokens = 1;
		}
		// With Size (100, 20), MaxTokenSpacing 16 and 5 tokens, (100 - 20) / 4 = 20 is capped to
		// 16. Tokens then overlap when space is short and sit at most 16 apart otherwise. With one
		// token the spacing is never multiplied by a non-zero index.
		float spacing = (numTokens <= 1) ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (numTokens - 1));
		// Existing images are reactivated and repositioned first, then missing ones are created,
		// then any surplus is hidden.
		for (int i = 0; i < Math.Min(TokenImageList.Count, numTokens); i++) {
			TokenImageList[i].gameObject.SetActive(true);
			if (IsLeftToRight) {
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing, 0, Size.y, Size.y));
			} else {
				// Right-to-left puts token i at Size.x - i * spacing - Size.y. With the numbers
				// above, token 0 sits at 80 and token 1 at 64.
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(Size.x - i * spacing - Size.y, 0, Size.y, Size.y));
			}
		}
		for (int i = TokenImageList.Count; i < numTokens; i++) {
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
			if (IsLeftToRight) {
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing, 0, Size.y, Size.y));
			} else {
				UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(Size.x - i * spacing - Size.y, 0, Size.y, Size.y));
			}
		}
		for (int i = numTokens; i < TokenImageList.Count; i++) {
			TokenImageList[i].gameObject.SetActive(false);
		}
		// Images are filled in a fixed order: ThouShaltNot, Crime, Favour, ThouShalt, then
		// balance. The offset is the running total of the earlier groups.
		int offset = 0;
		for (int i = 0; i < thouShaltNot; i++) {
			TokenImageList[i + offset].SetConcise(MoralActOutcomeView.ThouShaltNotElement.Image);
		}
		offset += thouShaltNot;
		for (int i = 0; i < crime; i++) {
			TokenImageList[i + offset].SetConcise(MoralActOutcomeView.CrimeElement.Image);
		}
		offset += crime;
		for (int i = 0; i < favour; i++) {
			TokenImageList[i + offset].SetConcise(MoralActOutcomeView.FavourElement.Image);
		}
		offset += favour;
		for (int i = 0; i < thouShalt; i++) {
			TokenImageList[i + offset].SetConcise(MoralActOutcomeView.ThouShaltElement.Image);
		}
		offset += thouShalt;
		for (int i = 0; i < balance; i++) {
			TokenImageList[i + offset].SetConcise(MoralActOutcomeView.BalanceElement.Image);
		}

		LazyText toolTipText = LazyText.Get();
		List<MoralActOutcomeView> outcomeList = outcomes.ToList();
		// The header appears only when enabled and there is at least one outcome. Outcomes are
		// separated by a blank line, and actor names are added only when the actors differ.
		if (AddTooltipTitle && outcomeList.Count > 0) {
			toolTipText.AppendInColor(UIFactory._TextFixedColor, Parameters.GetString("OutcomeStatusControl.OutcomeHeader"), Environment.NewLine, Environment.NewLine);
		}
		bool allSameActor = AreAllOutcomesSameActor(outcomeList);
		for (int i = 0; i < outcomeList.Count; i++) {
			toolTipText.Append(i == 0 ? string.Empty : Environment.NewLine + Environment.NewLine);
			if (!allSameActor) {
				toolTipText.Append(outcomeList[i].Actor, ": ");
			}
			toolTipText.Append(outcomeList[i].Analysis);
		}
		TooltipController.SetTooltipText(gameObject, toolTipText);
	}

	/// <summary>
	/// Returns true for an empty or single-item list. Actors are compared with !=.
	/// </summary>
	private static bool AreAllOutcomesSameActor(List<MoralActOutcomeView> outcomeList) {
		if (outcomeList.Count > 0) {
			CharacterView firstActor = outcomeList[0].Actor;
			for (int i = 1; i < outcomeList.Count; i++) {
				if (outcomeList[i].Actor != firstActor) {
					return false;
				}
			}
		}
		return true;
	}
}
