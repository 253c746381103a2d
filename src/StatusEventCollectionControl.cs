/*
 * Draws a row of respect and disrespect tokens for a list of social status events, with a tooltip
 * giving each event's icons and description. Set sums positive and negative strengths into a token
 * count, then lays the tokens out left to right. Existing images are reused, extras are created,
 * and surplus ones are hidden. Positive tokens are coloured first, then negative ones.
 * InitializeStatusEventCollectionControl must run before Set to supply the size, spacing and title
 * flag.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class StatusEventCollectionControl : PooledBehaviour {
	private TooltipController TooltipController;
	private List<Image> TokenImageList = new List<Image>();
	private Vector2 Size;
	private float MaxTokenSpacing;
	private bool AddTooltipTitle;

	public StatusEventCollectionControl() {
	}

	private void Awake() {
		name = "Status Event Control (Uninitialized)";
		if (gameObject.GetComponent<RectTransform>() == null) {
			gameObject.AddComponent<RectTransform>();
		}
		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeStatusEventCollectionControl(GameManager gameManager, Vector2 size, float maxTokenSpacing, bool addTooltipTitle) {
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		AddTooltipTitle = addTooltipTitle;
		TooltipController.InitializeTooltipController(gameManager);
	}

	public void Set(IList<SocialStatusEventView> eventList) {
		int positiveStrength = 0;
		int negativeStrength = 0;
		// Negative strengths add their magnitude to negativeStrength. Zero counts as positive but
		// adds nothing. For example, strengths +2, -1 and +1 give 3 positive and 1 negative token,
		// 4 in all.
		for (int i = 0; i < eventList.Count; i++) {
			if (eventList[i].Strength < 0) {
				negativeStrength -= eventList[i].Strength;
			} else {
				positiveStrength += eventList[i].Strength;
			}
		}
		int numTokens = positiveStrength + negativeStrength;
		// Spacing is capped at MaxTokenSpacing and shrinks so the last token still ends within
		// Size.x. For example, width 68, height 32 and 4 tokens give (68 - 32) / 3 = 12.
		float spacing = (numTokens <= 1) ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (numTokens - 1));
		for (int i = 0; i < Math.Min(TokenImageList.Count, numTokens); i++) {
			TokenImageList[i].gameObject.SetActive(true);
			UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing, 0, Size.y, Size.y));
		}
		for (int i = TokenImageList.Count; i < numTokens; i++) {
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
			UIFactory.SetPositionInFixedParent(TokenImageList[i].gameObject, new Rect(i * spacing, 0, Size.y, Size.y));
		}
		// Surplus images stay in the list for later calls and are only deactivated.
		for (int i = numTokens; i < TokenImageList.Count; i++) {
			TokenImageList[i].gameObject.SetActive(false);
		}
		int offset = 0;
		for (int i = 0; i < positiveStrength; i++) {
			TokenImageList[i + offset].SetConcise(SocialStatusEventView.StatusEventPositiveElement.Image);
		}
		offset += positiveStrength;
		for (int i = 0; i < negativeStrength; i++) {
			TokenImageList[i + offset].SetConcise(SocialStatusEventView.StatusEventNegativeElement.Image);
		}
		offset += negativeStrength;
		
		LazyText toolTipText = LazyText.Get();
		// Unlike the outcome tooltip, the header and the events are separated by single newlines.
		if (AddTooltipTitle && eventList.Count > 0) {
			toolTipText.AppendInColor(UIFactory._TextFixedColor, Parameters.GetString("OutcomeStatusControl.StatusHeader"), Environment.NewLine);
		}
		bool allSameCharacter = AreAllEventsSameCharacter(eventList);
		for (int i = 0; i < eventList.Count; i++) {
			toolTipText.Append(i == 0 ? string.Empty : Environment.NewLine);
			if (!allSameCharacter) {
				toolTipText.Append(eventList[i].Character, ": ");
			}
			// Only one of these two loops runs per event. A strength of -2 appends two disrespect
			// icons, a strength of 3 appends three respect icons, and 0 appends none.
			for (int j = eventList[i].Strength; j < 0; j++) {
				toolTipText.Append(SocialStatusEventView.EmbeddedDisrespectIcon);
			}
			for (int j = 0; j < eventList[i].Strength; j++) {
				toolTipText.Append(SocialStatusEventView.EmbeddedRespectIcon);
			}
			toolTipText.Append(": ");
			toolTipText.Append(eventList[i].Description);
		}
		TooltipController.SetTooltipText(gameObject, toolTipText);
	}

	/// <summary>
	/// Returns true for an empty or single-event list. Characters are compared with !=.
	/// </summary>
	private bool AreAllEventsSameCharacter(IList<SocialStatusEventView> eventList) {
		if (eventList.Count > 0) {
			CharacterView firstCharacter = eventList[0].Character;
			for (int i = 1; i < eventList.Count; i++) {
				if (eventList[i].Character != firstCharacter) {
					return false;
				}
            }
        }
        return true;
    }
}
